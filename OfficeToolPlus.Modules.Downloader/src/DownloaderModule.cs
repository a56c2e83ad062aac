/*
 * Prism module whose only setup registers DownloaderControl for region navigation by name;
 * initialization does nothing further.
 */
using OfficeToolPlus.Modules.Downloader.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.Downloader
{
    public class DownloaderModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<DownloaderControl>();
        }
    }
}
