/*
 * Prism event published when an Office download finishes, carrying a nullable bool.
 */
using Prism.Events;
using System;

namespace OfficeToolPlus.Core.Events
{
    public class OfficeDownloadFinishedEvent : PubSubEvent<Nullable<bool>>
    {
    }
}
