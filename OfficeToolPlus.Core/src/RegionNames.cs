/*
 * Prism region names. Each constant equals its own identifier through nameof, so code that
 * registers or navigates to a region uses one spelling for it.
 */
namespace OfficeToolPlus.Core
{
    public static class RegionNames
    {
        // content region
        public const string ContentRegion = nameof(ContentRegion);
        public const string DownloaderControlRegion = nameof(DownloaderControlRegion);

        // multi window
        public const string HeaderRegion = nameof(HeaderRegion);
        public const string ToolsRegion = nameof(ToolsRegion);
        public const string NotificationRegion = nameof(NotificationRegion);

        // main window
        public const string TaskPanelRegion = nameof(TaskPanelRegion);
        public const string InputPanelRegion = nameof(InputPanelRegion);
        public const string RightPanelRegion = nameof(RightPanelRegion);
    }
}
