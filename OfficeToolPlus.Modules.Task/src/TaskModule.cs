/*
 * Prism module that, on initialization, resolves the region manager and attaches the TaskPanel
 * view to the region named TaskPanelRegion; it registers no types.
 */
using OfficeToolPlus.Modules.Task.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace OfficeToolPlus.Modules.Task
{
    public class TaskModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            var regionManager = containerProvider.Resolve<IRegionManager>();
            regionManager.RegisterViewWithRegion("TaskPanelRegion", typeof(TaskPanel));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
