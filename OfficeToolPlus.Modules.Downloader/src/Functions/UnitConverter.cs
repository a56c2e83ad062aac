/*
 * Formats a byte count with binary units, choosing the largest unit the value strictly exceeds and
 * printing two decimals.
 */
namespace OfficeToolPlus.Modules.Downloader.Functions
{
    /// <summary>
    /// 单位转换器
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// 自动单位大小
        /// </summary>
        public static string ConvertSize(double value)
        {
            // Comparisons are strict, so exactly 1024 prints as 1024.00 B, while 1536 becomes 1.50
            // KB and 3221225472 becomes 3.00 GB.
            if (value > Gigabyte)
            {
                return (value / Gigabyte).ToString(GB);
            }
            if (value > Megabyte)
            {
                return (value / Megabyte).ToString(MB);
            }
            if (value > 1024)
            {
                return (value / 1024).ToString(KB);
            }
            return value.ToString(B);
        }

        #region 常量

        private const double Gigabyte = 1024 * 1024 * 1024;
        private const double Megabyte = 1024 * 1024;
        private const string GB = "#0.00 GB";
        private const string MB = "#0.00 MB";
        private const string KB = "#0.00 KB";
        private const string B = "#0.00 B";

        #endregion
    }
}
