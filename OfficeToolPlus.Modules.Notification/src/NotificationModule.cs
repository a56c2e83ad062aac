/*
 * Prism module whose only work is to place the notification panel into a named region when
 * initialized.
 */
using OfficeToolPlus.Modules.Notification.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace OfficeToolPlus.Modules.Notification
{
    public class NotificationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            var regionManager = containerProvider.Resolve<IRegionManager>();
            // Prism adds the view once a region with exactly this name is created.
            regionManager.RegisterViewWithRegion("NotificationRegion", typeof(NotificationPanel));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
