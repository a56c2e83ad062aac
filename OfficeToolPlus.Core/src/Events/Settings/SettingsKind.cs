/*
 * Tells SettingsUpdatedEvent subscribers which group of settings changed; Unknow is the zero
 * default.
 */
namespace OfficeToolPlus.Core.Events.Settings
{
    public enum SettingsKind
    {
        Unknow = 0,
        Language = 1,
        Theme = 2,
        Display = 3,
        Background = 4,
        Advanced = 5,
        LanguageFormat = 6,
        Office = 7,
        SaveSettings = 8
    }
}
