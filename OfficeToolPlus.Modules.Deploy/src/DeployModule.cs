/*
 * Prism module that registers the deploy content view so the app can navigate to it.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.Deploy;

public class DeployModule : IModule
{
    public void OnInitialized(IContainerProvider containerProvider)
    {
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // With no name given, the view is registered under its type name, "DeployContent".
        containerRegistry.RegisterForNavigation<Views.DeployContent>();
    }
}
