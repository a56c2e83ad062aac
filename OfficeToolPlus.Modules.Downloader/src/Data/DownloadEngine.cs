namespace OfficeToolPlus.Modules.Downloader.Data
{
    /// <summary>
    /// 下载引擎
    /// </summary>
    public enum DownloadEngine
    {
        /// <summary>
        /// 迅雷引擎
        /// </summary>
        Thunder,

        /// <summary>
        /// OTP引擎
        /// </summary>
        OfficeToolPlus
    }
}
