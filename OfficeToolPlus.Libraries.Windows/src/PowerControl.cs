/*
 * Logs off, reboots or shuts down the machine through WMI, with each public method passing one
 * flag to a shared helper that calls Win32Shutdown.
 */
using System.Management;
using System.Runtime.Versioning;

namespace OfficeToolPlus.Libraries.Windows
{
    public class PowerControl
    {
        [SupportedOSPlatform("windows")]
        private static void PowerControlSet(int flag)
        {
            var systemClass = new ManagementClass("Win32_OperatingSystem");
            systemClass.Get();
            // Privileges are enabled before the instances are fetched, since Win32Shutdown needs
            // the shutdown privilege on this connection.
            systemClass.Scope.Options.EnablePrivileges = true;
            var param = systemClass.GetMethodParameters("Win32Shutdown");
            param["Flags"] = flag;
            param["Reserved"] = 0;
            // The same parameter object is reused for each returned operating system instance.
            foreach (var o in systemClass.GetInstances())
            {
                var obj = (ManagementObject) o;
                obj.InvokeMethod("Win32Shutdown", param, null);
            }
        }

        [SupportedOSPlatform("windows")]
        public static void LogOff()
        {
            PowerControlSet(0);
        }

        [SupportedOSPlatform("windows")]
        public static void Reboot()
        {
            PowerControlSet(2);
        }

        [SupportedOSPlatform("windows")]
        public static void Shutdown()
        {
            PowerControlSet(1);
        }
    }
}
