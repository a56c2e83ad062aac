/*
 * Prism event that publishes a TaskMessage to its subscribers.
 */
using Prism.Events;

namespace OfficeToolPlus.Core.Events.TaskMessage
{
    public class TaskSettedEvent : PubSubEvent<TaskMessage>
    {
    }
}
