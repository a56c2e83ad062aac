/*
 * Proxy settings that the Thunder download path converts into the engine's own proxy info.
 */
namespace OfficeToolPlus.Modules.Downloader.Data
{
    public class DownloadProxyInfo
    {
        public DownloadProxyType ProxyType { get; set; }

        public string Server { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
