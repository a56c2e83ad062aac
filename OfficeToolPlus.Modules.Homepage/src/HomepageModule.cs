/*
 * Registers the Home view with the Prism container so regions can navigate to it; initialisation
 * does nothing more.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.Homepage
{
    public class HomepageModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<Views.Home>();
        }
    }
}
