/*
 * Base class for Prism region view models. It keeps the region manager for subclasses and supplies
 * navigation defaults: leaving is always confirmed, the existing instance is always reused as the
 * target, and arriving or leaving does nothing. Subclasses override the parts they need.
 */
using Prism.Regions;
using System;

namespace OfficeToolPlus.Core.Mvvm
{
    public class RegionViewModelBase : ViewModelBase, INavigationAware, IConfirmNavigationRequest
    {
        public RegionViewModelBase(IRegionManager regionManager)
        {
            RegionManager = regionManager;
        }

        protected IRegionManager RegionManager { get; private set; }

        public virtual void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            continuationCallback(true);
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
