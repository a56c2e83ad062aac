/*
 * Prism module that registers the converter view for region navigation and does nothing when
 * initialized.
 */
using Prism.Ioc;
using Prism.Modularity;
using OfficeToolPlus.Modules.DocumentConverter.Views;

namespace OfficeToolPlus.Modules.DocumentConverter;

public class DocumentConverterModule : IModule
{
    public void OnInitialized(IContainerProvider containerProvider)
    {
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterForNavigation<DocumentConverterControl>();
    }
}
