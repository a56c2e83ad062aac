/*
 * Registers the settings panel view with the Prism container so regions can navigate to it by
 * name; initialization does nothing further.
 */
using OfficeToolPlus.Modules.SettingsPage.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.SettingsPage
{
    public class SettingsPageModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<SettingsPanel>();
        }
    }
}
