/*
 * Measures elapsed wall-clock time from construction; with reset false the stored start stays
 * DateTime.MinValue, so both results measure from year one. GetTimePassString prints only the
 * minutes and seconds components, so 1 h 05 min 03 s renders as 05:03.
 */
using System;

namespace OfficeToolPlus.Modules.Downloader.Functions
{
    /// <summary>
    /// 自定义计时器
    /// </summary>
    public class CustomTimer
    {
        /// <summary>
        /// 计时器核心
        /// </summary>
        private readonly DateTime dateTime;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="reset">记录时间</param>
        public CustomTimer(bool reset)
        {
            if (reset)
            {
                dateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// 返回当前时间和记录时间的间隔
        /// </summary>
        /// <returns></returns>
        public string GetTimePassString()
        {
            return DateTime.Now.Subtract(dateTime).ToString("mm\\:ss");
        }

        public TimeSpan GetTimeElcaped()
        {
            return DateTime.Now.Subtract(dateTime);
        }
    }
}
