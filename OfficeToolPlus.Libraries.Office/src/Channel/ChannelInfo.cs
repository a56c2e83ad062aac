namespace OfficeToolPlus.Libraries.Office.Channel
{
    public class ChannelInfo
    {
        /// <summary>
        /// The channel name that the deployment configuration writes, such as PerpetualVL2021.
        /// </summary>
        public string ChannelID { get; set; }
    }
}
