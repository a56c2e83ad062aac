/*
 * Prism event that passes a PopMessage to its subscribers.
 */
using Prism.Events;

namespace OfficeToolPlus.Core.Events.PopMessage
{
    public class PopMessageSentEvent : PubSubEvent<PopMessage>
    {
    }
}
