/*
 * One queued download: source link, target file name and save folder.
 */
namespace OfficeToolPlus.Modules.Downloader.Data
{
    public class DownloadInfo
    {
        public string DownloadLink { get; set; }
        public string FileName { get; set; }
        public string SavePath { get; set; }
    }
}
