/*
 * Proxy kinds; the Thunder mapping sends FTP and Unknow to its unknown type.
 */
namespace OfficeToolPlus.Modules.Downloader.Data
{
    public enum DownloadProxyType
    {
        IE,

        HTTP,

        SOCK4,

        SOCK5,

        FTP,

        Unknow = 255
    }
}
