using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.IO;
using OfficeToolPlus.Core;

namespace OfficeToolPlus.Libraries.Server
{
    public class BingWallpaper
    {
        /// <summary>
        /// 从 Bing 获取最新一天的壁纸.
        /// </summary>
        public static string GetWallpaper()
        {
            using var webClient = new WebClient();
            webClient.Encoding = Encoding.UTF8;
            var resultXml = webClient.DownloadString($"https://www.bing.com/HPImageArchive.aspx?idx=0&n=1");
            using var reader = new StringReader(resultXml);
            // The loop returns on its first pass, so only the first image element is used.
            foreach (var picture in from el in XElement.Load(reader).Elements("image") select el)
            {
                ApplicationSettings.BackgroundPictureInfo = picture.Element("copyright").Value;
                ApplicationSettings.BackgroundPictureLink = picture.Element("copyrightlink").Value;
                // The url value is appended to the Bing host to form an absolute address.
                return "https://www.bing.com/" + picture.Element("url").Value;
            }
            return null;
        }
    }
}
