/*
 * Logs the user off, reboots or shuts down the computer.
 */
namespace OfficeToolPlus.Services.Interfaces
{
    public interface IPowerService
    {
        void LogOff();

        void Reboot();

        void Shutdown();
    }
}
