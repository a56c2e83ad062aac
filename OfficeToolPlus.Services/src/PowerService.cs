using System.Runtime.Versioning;
using OfficeToolPlus.Services.Interfaces;

using OfficeToolPlus.Libraries.Windows;

namespace OfficeToolPlus.Services
{
    public class PowerService : IPowerService
    {
        [SupportedOSPlatform("windows")]
        public void LogOff()
        {
            PowerControl.LogOff();
        }

        [SupportedOSPlatform("windows")]
        public void Reboot()
        {
            PowerControl.Reboot();
        }

        [SupportedOSPlatform("windows")]
        public void Shutdown()
        {
            PowerControl.Shutdown();
        }
    }
}
