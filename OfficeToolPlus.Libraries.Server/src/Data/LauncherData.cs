/*
 * Plain mutable record of five nullable strings: app name, icon, tooltip, command and URL.
 */
namespace OfficeToolPlus.Libraries.Server.Data
{
    public class LauncherData
    {
        public string? AppName { get; set; }

        public string? Icon { get; set; }

        public string? ToolTip { get; set; }

        public string? AppCommand { get; set; }

        public string? AppUrl { get; set; }
    }
}
