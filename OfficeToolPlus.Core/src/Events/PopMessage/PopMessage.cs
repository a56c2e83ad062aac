/*
 * Payload for PopMessageSentEvent: a caption, the message text, an icon kind and a list of
 * buttons, each pairing label text with an Action delegate.
 */
using System;
using System.Collections.Generic;

namespace OfficeToolPlus.Core.Events.PopMessage
{
    public class PopMessage
    {
        public string Caption { get; set; }

        public string Message { get; set; }

        public PopMessageIcon MessageKind { get; set; }

        public List<PopMessageButton> MessageButton { get; set; }
    }

    public class PopMessageButton
    {
        public string Content { get; set; }

        public Action Actions { get; set; }
    }
}
