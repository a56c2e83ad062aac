/*
 * Loads the online app configuration for a culture: a notice message, launcher entries, a resource
 * link and background image details. GetLink finds the configuration URL in the first server
 * descriptor that yields one. GetInfo downloads that XML and copies its elements into the public
 * properties. Launcher entries accumulate across calls, and Dispose only drops the list.
 */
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
        /// <summary>
        /// Backing field for LauncherDatas. The getter recreates it when null, so the property
        /// never returns null, even after Dispose.
        /// </summary>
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

        /// <summary>
        /// Set only when a Resource element exists, and its Link attribute is then required.
        /// Otherwise the previous value is kept.
        /// </summary>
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

        /// <summary>
        /// Tries each server with a 5 second timeout and returns the first link that can be built.
        /// Returns an empty string when no server yields one.
        /// </summary>
        private static string GetLink(string culture)
        {
            foreach (string server in AppHelper.Servers)
            {
                if (!ServerRequest.GetStringFromWeb(server, out string resultStr, 5000) || string.IsNullOrEmpty(resultStr))
                {
                    continue;
                }
                string language = string.Empty;
                string uri = string.Empty;
                using IEnumerator<XElement> enumerator = (from el in XElement.Load(new StringReader(resultStr)).Elements("Server")
                                                          select el).GetEnumerator();
                // The language found so far carries over between Server elements of one reply and
                // is reset for each server.
                while (enumerator.MoveNext())
                {
                    using (IEnumerator<XElement> languages = (from p in enumerator.Current.Elements("Language")
                                                                where p.Attribute("ID").Value.Equals(culture, StringComparison.OrdinalIgnoreCase)
                                                                select p).GetEnumerator())
                    {
                        while (languages.MoveNext())
                        {
                            language = languages.Current.Attribute("ID").Value;
                        }
                    }
                    using IEnumerator<XAttribute> attributes = enumerator.Current.Attributes().GetEnumerator();
                    while (attributes.MoveNext())
                    {
                        XAttribute attribute = attributes.Current;
                        // Fallback supplies the language only when no Language element matched the
                        // culture.
                        if (attribute.Name.ToString().Equals("Fallback", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(language))
                        {
                            language = attribute.Value;
                        }
                        else if (attribute.Name.ToString().Equals("Uri", StringComparison.OrdinalIgnoreCase))
                        {
                            uri = attribute.Value;
                        }
                        else if (attribute.Name.ToString().Equals("FileName", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(language))
                        {
                            return string.Format(uri, language, attribute.Value);
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false only when no configuration link was found. Download and XML errors
        /// propagate, and a document without any of the expected elements still returns true.
        /// </summary>
        public bool GetInfo(string culture)
        {
            string configLink = GetLink(culture);
            if (string.IsNullOrEmpty(configLink))
            {
                return false;
            }
            using (WebClient webClient = new WebClient())
            {
                webClient.Encoding = Encoding.UTF8;
                using StringReader reader = new StringReader(webClient.DownloadString(configLink));
                XElement xElement = XElement.Load(reader);
                using (IEnumerator<XElement> enumerator = (from temp in xElement.Elements("Notice")
                                                           select temp).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        // With several Notice elements, the last Message wins; a Notice without a
                        // Message element throws.
                        NoticeContent = enumerator.Current.Element("Message").Value;
                    }
                }
                using (IEnumerator<XElement> launchers = (from temp in xElement.Elements("AppLauncher")
                                                            select temp).GetEnumerator())
                {
                    while (launchers.MoveNext())
                    {
                        XElement launcher = launchers.Current;
                        string appName = string.Empty;
                        string icon = string.Empty;
                        string toolTip = string.Empty;
                        string appCommand = string.Empty;
                        string appUrl = string.Empty;
                        if (launcher.Element("AppName") != null)
                        {
                            appName = launcher.Element("AppName").Value;
                        }
                        // The icon stays empty when the OS version equals 6.3.9600.0 exactly,
                        // since the Version comparison checks all four components.
                        if (launcher.Element("AppIcon") != null && Environment.OSVersion.Version != new Version(6, 3, 9600, 0))
                        {
                            icon = launcher.Element("AppIcon").Value;
                        }
                        if (launcher.Element("AppToolTip") != null)
                        {
                            toolTip = launcher.Element("AppToolTip").Value;
                        }
                        if (launcher.Element("AppCommand") != null)
                        {
                            appCommand = launcher.Element("AppCommand").Value;
                        }
                        if (launcher.Element("AppUrl") != null)
                        {
                            appUrl = launcher.Element("AppUrl").Value;
                        }
                        // Entries are appended and never cleared here, so calling GetInfo twice
                        // lists each launcher twice.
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
                using (IEnumerator<XElement> backgroundImages = (from temp in xElement.Elements("BackgroundImage")
                                                            select temp).GetEnumerator())
                {
                    while (backgroundImages.MoveNext())
                    {
                        // ImageLink comes from the last BackgroundImage. ImageSource and
                        // ImageSourceLink change only when that element has an Info child, so they
                        // can come from an earlier element.
                        ImageLink = backgroundImages.Current.Attribute("Path").Value;
                        if (backgroundImages.Current.Element("Info") != null)
                        {
                            ImageSource = backgroundImages.Current.Element("Info").Attribute("Content").Value;
                            ImageSourceLink = backgroundImages.Current.Element("Info").Attribute("Link").Value;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Only nulls the launcher list; a later LauncherDatas read returns a new empty list.
        /// </summary>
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
