using OfficeToolPlus.Core;
using OfficeToolPlus.Libraries.Server.Data;
using OfficeToolPlus.Services;
using OfficeToolPlus.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace OfficeToolPlus.Libraries.Server
{
    public class AppWebConfig : IDisposable
    {
        private List<LauncherData> _launcherDatas;

        private bool disposedValue;

        public string NoticeContent
        {
            get;
            set;
        }

        public List<LauncherData> LauncherDatas
        {
            get
            {
                return _launcherDatas ?? (_launcherDatas = new List<LauncherData>());
            }
            set
            {
                _launcherDatas = value;
            }
        }

        public string OnlineResouce
        {
            get;
            set;
        }

        public string ImageLink
        {
            get;
            set;
        }

        public string ImageSource
        {
            get;
            set;
        }

        public string ImageSourceLink
        {
            get;
            set;
        }

        private static string GetLink(string culture)
        {
            foreach (string server in AppHelper.Servers)
            {
                if (!ServerRequest.GetStringFromWeb(server, out string resultStr, 5000) || string.IsNullOrEmpty(resultStr))
                {
                    continue;
                }
                string text = string.Empty;
                string text2 = string.Empty;
                using IEnumerator<XElement> enumerator = (from el in XElement.Load(new StringReader(resultStr)).Elements("Server")
                                                          select el).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    using (IEnumerator<XElement> enumerator3 = (from p in enumerator.Current.Elements("Language")
                                                                where p.Attribute("ID").Value.Equals(culture, StringComparison.OrdinalIgnoreCase)
                                                                select p).GetEnumerator())
                    {
                        while (enumerator3.MoveNext())
                        {
                            text = enumerator3.Current.Attribute("ID").Value;
                        }
                    }
                    using IEnumerator<XAttribute> enumerator4 = enumerator.Current.Attributes().GetEnumerator();
                    while (enumerator4.MoveNext())
                    {
                        XAttribute current2 = enumerator4.Current;
                        if (current2.Name.ToString().Equals("Fallback", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(text))
                        {
                            text = current2.Value;
                        }
                        else if (current2.Name.ToString().Equals("Uri", StringComparison.OrdinalIgnoreCase))
                        {
                            text2 = current2.Value;
                        }
                        else if (current2.Name.ToString().Equals("FileName", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(text))
                        {
                            return string.Format(text2, text, current2.Value);
                        }
                    }
                }
            }
            return string.Empty;
        }

        public bool GetInfo(string culture)
        {
            string xmlString = GetLink(culture);
            if (string.IsNullOrEmpty(xmlString))
            {
                return false;
            }
            using (WebClient webClient = new WebClient())
            {
                webClient.Encoding = Encoding.UTF8;
                using StringReader reader = new StringReader(webClient.DownloadString(xmlString));
                XElement xElement = XElement.Load(reader);
                using (IEnumerator<XElement> enumerator = (from temp in xElement.Elements("Notice")
                                                           select temp).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        NoticeContent = enumerator.Current.Element("Message").Value;
                    }
                }
                using (IEnumerator<XElement> enumerator3 = (from temp in xElement.Elements("AppLauncher")
                                                            select temp).GetEnumerator())
                {
                    while (enumerator3.MoveNext())
                    {
                        XElement current3 = enumerator3.Current;
                        string appName = string.Empty;
                        string icon = string.Empty;
                        string toolTip = string.Empty;
                        string appCommand = string.Empty;
                        string appUrl = string.Empty;
                        if (current3.Element("AppName") != null)
                        {
                            appName = current3.Element("AppName").Value;
                        }
                        if (current3.Element("AppIcon") != null && Environment.OSVersion.Version != new Version(6, 3, 9600, 0))
                        {
                            icon = current3.Element("AppIcon").Value;
                        }
                        if (current3.Element("AppToolTip") != null)
                        {
                            toolTip = current3.Element("AppToolTip").Value;
                        }
                        if (current3.Element("AppCommand") != null)
                        {
                            appCommand = current3.Element("AppCommand").Value;
                        }
                        if (current3.Element("AppUrl") != null)
                        {
                            appUrl = current3.Element("AppUrl").Value;
                        }
                        LauncherDatas.Add(new LauncherData
                        {
                            AppName = appName,
                            Icon = icon,
                            ToolTip = toolTip,
                            AppCommand = appCommand,
                            AppUrl = appUrl
                        });
                    }
                }
                if (xElement.Element("Resource") != null)
                {
                    OnlineResouce = xElement.Element("Resource").Attribute("Link").Value;
                }
                using (IEnumerator<XElement> enumerator4 = (from temp in xElement.Elements("BackgroundImage")
                                                            select temp).GetEnumerator())
                {
                    while (enumerator4.MoveNext())
                    {
                        ImageLink = enumerator4.Current.Attribute("Path").Value;
                        if (enumerator4.Current.Element("Info") != null)
                        {
                            ImageSource = enumerator4.Current.Element("Info").Attribute("Content").Value;
                            ImageSourceLink = enumerator4.Current.Element("Info").Attribute("Link").Value;
                        }
                    }
                }
                return true;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                LauncherDatas = null;
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
