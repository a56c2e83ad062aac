/*
 * Prism event announcing a settings change, with a SettingsKind naming the area.
 */
using Prism.Events;

namespace OfficeToolPlus.Core.Events.Settings
{
    public class SettingsUpdatedEvent : PubSubEvent<SettingsKind>
    {
    }
}
