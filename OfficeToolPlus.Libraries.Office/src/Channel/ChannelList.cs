/*
 * Provides a fixed, shared list of two channels, each given only its ChannelID.
 */
using System.Collections.Generic;

namespace OfficeToolPlus.Libraries.Office.Channel
{
    public static class ChannelList
    {
        public static List<ChannelInfo> ChannelsInfo { get; } = new List<ChannelInfo>
        {
            new ChannelInfo { ChannelID = "PerpetualVL2019" },
            new ChannelInfo { ChannelID = "PerpetualVL2021" }
        };
    }
}
