/*
 * Registers the PreferenceControl view with Prism so region navigation can create it; the module
 * needs no setup once initialized.
 */
using OfficeToolPlus.Modules.PreferenceEditor.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.PreferenceEditor
{
    public class PreferenceEditorModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<PreferenceControl>();
        }
    }
}
