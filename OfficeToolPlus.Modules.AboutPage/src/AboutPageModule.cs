/*
 * Registers the about panel view for region navigation when Prism loads the module; nothing runs
 * after initialization.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;

namespace OfficeToolPlus.Modules.AboutPage
{
    public class AboutPageModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<Views.AboutPanel>();
        }
    }
}
