/*
 * Registers the input panel view so that Prism region navigation can create it by its type name.
 */
using OfficeToolPlus.Modules.PopInputDialog.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.PopInputDialog
{
    public class PopInputDialogModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<PopInputPanel>();
        }
    }
}
