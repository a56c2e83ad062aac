/*
 * Holds a channel, a download-first flag and products to add; the product list starts empty, not
 * null.
 */
using System.Collections.Generic;
using OfficeToolPlus.Libraries.Office.Channel;

namespace OfficeToolPlus.Libraries.Office.XML
{
    public class XMLConfiguration
    {
        public bool DownloadFirst { get; set; }

        public ChannelInfo Channel { get; set; }

        public List<ProductData> ProductToAdd { get; set; } = new List<ProductData>();
    }
}
