/*
 * Prism module that makes the tools view available for region navigation.
 */
using OfficeToolPlus.Modules.Tools.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.Tools
{
    public class ToolsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The view is registered under its class name, the default navigation key.
            containerRegistry.RegisterForNavigation<ToolsContent>();
        }
    }
}
