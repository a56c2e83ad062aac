// Stand-in for the Prism library, written from this project's callers.
using Prism.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Regions
{
    /// <summary>
    /// Navigation of one region: the active views confirm leaving (IConfirmNavigationRequest), an existing
    /// view of the target's type is reused when it agrees (IsNavigationTarget), else the container builds
    /// one; the left views get OnNavigatedFrom, the target is activated, recorded in the journal and gets
    /// OnNavigatedTo. A target is named as registered with RegisterForNavigation.
    /// </summary>
    internal sealed class RegionNavigationService : IRegionNavigationService
    {
        private readonly Region _region;
        private readonly UnityContainerExtension _container;
        private readonly RegionNavigationJournal _journal = new RegionNavigationJournal();

        public RegionNavigationService(Region region, UnityContainerExtension container)
        {
            _region = region;
            _container = container;
        }

        public IRegionNavigationJournal Journal => _journal;

        public void RequestNavigate(string target) => RequestNavigate(target, null);

        public void RequestNavigate(string target, NavigationParameters navigationParameters)
        {
            var context = new NavigationContext(this, navigationParameters);
            List<object> leaving = _region.ActiveViews.ToList();
            Confirm(leaving.SelectMany(ViewAndModel.Of<IConfirmNavigationRequest>).ToList(), 0, context, () =>
            {
                Type viewType = _container.NavigationTargets.TryGetValue(target, out Type registered)
                    ? registered
                    : throw new InvalidOperationException("No view is registered for navigation as '" + target + "'.");
                object view = _region.Views.FirstOrDefault(v => v.GetType() == viewType
                    && ViewAndModel.Of<INavigationAware>(v).All(n => n.IsNavigationTarget(context)));
                if (view == null)
                {
                    view = _container.Resolve(viewType);
                    _region.Add(view);
                }
                foreach (object left in leaving.Where(v => v != view))
                    foreach (INavigationAware aware in ViewAndModel.Of<INavigationAware>(left))
                        aware.OnNavigatedFrom(context);
                _region.Activate(view);
                _journal.Record();
                foreach (INavigationAware aware in ViewAndModel.Of<INavigationAware>(view))
                    aware.OnNavigatedTo(context);
            });
        }

        private static void Confirm(List<IConfirmNavigationRequest> confirmers, int index, NavigationContext context, Action proceed)
        {
            if (index == confirmers.Count)
                proceed();
            else
                confirmers[index].ConfirmNavigationRequest(context, canNavigate =>
                {
                    if (canNavigate)
                        Confirm(confirmers, index + 1, context, proceed);
                });
        }
    }

    /// <summary>
    /// Back history of one region's navigation: each navigation after the first since the last Clear can
    /// go back.
    /// </summary>
    internal sealed class RegionNavigationJournal : IRegionNavigationJournal
    {
        private int _entries;

        public bool CanGoBack => _entries > 1;

        public void Clear() => _entries = 0;

        internal void Record() => _entries++;
    }
}
