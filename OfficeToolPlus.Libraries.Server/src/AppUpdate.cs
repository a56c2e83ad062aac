/*
 * Checks for, downloads and applies updates for the running application, using whichever source
 * the first reachable entry in AppHelper.Servers describes. GetLink parses that server's XML
 * descriptor into shared fields: server type, version, links and log URL. CheckUpdate,
 * DownloadUpdate and ApplyUpdate then branch on those fields, so they are meant to be called in
 * that order on one instance. For the Server type, CheckUpdate keeps only files whose local copy
 * is missing or has a different SHA-256 hash. DownloadUpdate stages those files under the temp
 * directory, and ApplyUpdate rehashes them before moving them into place. For GitHub and Web
 * types, the result is a page link that ApplyUpdate opens in the shell, and a named mutex held
 * from construction to Dispose blocks a second concurrent instance.
 */
using OfficeToolPlus.Core;
using OfficeToolPlus.Libraries.Hash;
using OfficeToolPlus.Libraries.Server.Data;
using OfficeToolPlus.Libraries.StringLogger;
using OfficeToolPlus.Services;
using OfficeToolPlus.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

namespace OfficeToolPlus.Libraries.Server
{
    public class AppUpdate : IDisposable
    {
        private readonly ILogger stringLogger = new OfficeToolPlus.Services.Logger();

        /// <summary>
        /// Taken from the Version attribute of an Update element. It is compared exactly with the
        /// running assembly version for the Web type and for the main module in Server mode.
        /// </summary>
        private string NewVersion;

        /// <summary>
        /// For the Server type, this is the file-list URL built from Uri and FileName. For GitHub
        /// and Web, GetLink overwrites it with the raw Uri value.
        /// </summary>
        private string UpdateLink;

        /// <summary>
        /// In Server mode, the base URL that each file's FilePath and FileName are appended to when
        /// downloading. For GitHub and Web, CheckUpdate replaces it with the page that ApplyUpdate
        /// opens.
        /// </summary>
        private string SourceLink;

        private string UpdateLogUrl;

        /// <summary>
        /// Every public method branches on this. It keeps the enum's default value until GetLink
        /// reads a Type attribute or an Enabled="false" attribute.
        /// </summary>
        private ServerType UpdateServerType;

        /// <summary>
        /// Holds files that still need updating. CheckUpdate fills and prunes it, DownloadUpdate
        /// and ApplyUpdate iterate it, and Dispose sets it to null.
        /// </summary>
        private List<UpdateFile> filesList = new List<UpdateFile>(40);

        /// <summary>
        /// Named mutex "ApplicationUpdate", owned by this instance from the constructor until
        /// Dispose closes it.
        /// </summary>
        private readonly Mutex singleInstanceWatcher;

        private bool disposedValue;

        /// <summary>
        /// Set only from the Forced attribute of an Update element; this class never reads it.
        /// </summary>
        public bool IsForced
        {
            get;
            set;
        }

        /// <summary>
        /// Becomes true when CheckUpdate finds a changed main module or a newer GitHub/Web version,
        /// meaning UpdateLog holds text to show.
        /// </summary>
        public bool ShowLog
        {
            get;
            set;
        }

        public string UpdateLog
        {
            get;
            set;
        }

        /// <summary>
        /// Requests initial ownership of the named mutex. If the mutex already existed, createdNew
        /// is false, the handle is closed and construction fails, so only one AppUpdate can be
        /// alive at a time.
        /// </summary>
        public AppUpdate()
        {
            bool createdNew;
            singleInstanceWatcher = new Mutex(true, "ApplicationUpdate", out createdNew);
            if (!createdNew)
            {
                singleInstanceWatcher.Close();
                throw new Exception("Task already running.");
            }
        }

        private void GetLink()
        {
            using (IEnumerator<string> enumerator = AppHelper.Servers.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string server = enumerator.Current;
                    if (!ServerRequest.GetStringFromWeb(server, out string resultStr, 10000) || string.IsNullOrEmpty(resultStr))
                    {
                        continue;
                    }
                    string language = string.Empty;
                    string uri = string.Empty;
                    XElement xElement = XElement.Load(new StringReader(resultStr));
                    using (IEnumerator<XElement> updates = (from el in xElement.Elements("Update")
                                                                select el).GetEnumerator())
                    {
                        while (updates.MoveNext())
                        {
                            using IEnumerator<XAttribute> attributes = updates.Current.Attributes().GetEnumerator();
                            while (attributes.MoveNext())
                            {
                                XAttribute attribute = attributes.Current;
                                // Enabled="true" just moves on to the next attribute.
                                // Enabled="false" sets the type to Unknown and stops reading this
                                // element's remaining attributes, although a later Update element
                                // can still set Type again.
                                if (attribute.Name.ToString().Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (Convert.ToBoolean(attribute.Value))
                                    {
                                        continue;
                                    }
                                    UpdateServerType = ServerType.Unknown;
                                    break;
                                }
                                if (attribute.Name.ToString().Equals("Forced", StringComparison.OrdinalIgnoreCase))
                                {
                                    IsForced = Convert.ToBoolean(attribute.Value);
                                }
                                else if (attribute.Name.ToString().Equals("Type", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Enum.Parse is case-sensitive here and throws when the value
                                    // is not a ServerType member.
                                    UpdateServerType = (ServerType)Enum.Parse(typeof(ServerType), attribute.Value);
                                }
                                else if (attribute.Name.ToString().Equals("Version", StringComparison.OrdinalIgnoreCase))
                                {
                                    NewVersion = attribute.Value;
                                }
                                else if (attribute.Name.ToString().Equals("Uri", StringComparison.OrdinalIgnoreCase))
                                {
                                    uri = attribute.Value;
                                }
                                else if (attribute.Name.ToString().Equals("FileName", StringComparison.OrdinalIgnoreCase))
                                {
                                    UpdateLink = string.Format(uri, attribute.Value);
                                }
                                else if (attribute.Name.ToString().Equals("FilePath", StringComparison.OrdinalIgnoreCase))
                                {
                                    SourceLink = string.Format(uri, attribute.Value);
                                }
                            }
                        }
                    }
                    // For GitHub, the raw Uri becomes the release API URL that CheckUpdate reads,
                    // and the server search ends.
                    if (UpdateServerType == ServerType.GitHub)
                    {
                        UpdateLink = uri;
                        break;
                    }
                    // For Web, the raw Uri becomes the download page. The Server elements are
                    // still read below to build the update-log URL.
                    if (UpdateServerType == ServerType.Web)
                    {
                        UpdateLink = uri;
                    }
                    // Server and Web both build UpdateLogUrl and then stop the search at this
                    // server. Any other type, including Unknown, falls through and the next server
                    // is tried.
                    if (UpdateServerType == ServerType.Server || UpdateServerType == ServerType.Web)
                    {
                        using (IEnumerator<XElement> serverElements = (from el in xElement.Elements("Server")
                                                                    select el).GetEnumerator())
                        {
                            while (serverElements.MoveNext())
                            {
                                // Picks a Language ID that matches the UI culture, ignoring case;
                                // if several match, the last one wins. Because language is not
                                // reset between Server elements, a match from an earlier element
                                // carries over.
                                using (IEnumerator<XElement> languages = (from p in serverElements.Current.Elements("Language")
                                                                            where p.Attribute("ID").Value.Equals(AppHelper.GetString("Culture"), StringComparison.OrdinalIgnoreCase)
                                                                            select p).GetEnumerator())
                                {
                                    while (languages.MoveNext())
                                    {
                                        language = languages.Current.Attribute("ID").Value;
                                    }
                                }
                                using IEnumerator<XAttribute> attributes = serverElements.Current.Attributes().GetEnumerator();
                                while (attributes.MoveNext())
                                {
                                    XAttribute attribute = attributes.Current;
                                    // Fallback applies only while no culture match has been found.
                                    // Uri here overwrites the uri taken from the Update element.
                                    if (attribute.Name.ToString().Equals("Fallback", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(language))
                                    {
                                        language = attribute.Value;
                                    }
                                    else if (attribute.Name.ToString().Equals("Uri", StringComparison.OrdinalIgnoreCase))
                                    {
                                        uri = attribute.Value;
                                    }
                                    else if (attribute.Name.ToString().Equals("LogName", StringComparison.OrdinalIgnoreCase))
                                    {
                                        UpdateLogUrl = string.Format(uri, language, attribute.Value);
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs GetLink, then decides by server type whether anything needs updating. Download and
        /// parse exceptions are not caught here; only GetUpdateLog swallows its own errors.
        /// </summary>
        public bool CheckUpdate()
        {
            GetLink();
            if (UpdateServerType == ServerType.Server)
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Encoding = Encoding.UTF8;
                    // Each FileList element of the downloaded XML describes one file. The
                    // FilePath, FileName and FileHash child elements are read unconditionally.
                    using (StringReader reader = new StringReader(webClient.DownloadString(UpdateLink)))
                    {
                        using (IEnumerator<XElement> enumerator = (from el in XElement.Load(reader).Elements("FileList")
                                                                   select el).GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                XElement current = enumerator.Current;
                                // These optional boolean attributes default to false when absent.
                                // The explicit XAttribute cast parses their text as a boolean.
                                bool isMainModule = current.Attribute("IsMainModule") != null && (bool)current.Attribute("IsMainModule");
                                bool isCompressed = current.Attribute("IsCompressed") != null && (bool)current.Attribute("IsCompressed");
                                string filePath = current.Element("FilePath").Value;
                                string fileName = current.Element("FileName").Value;
                                // An entry is kept only if its install path under the current
                                // directory and its staging path under TempDirectory both resolve
                                // inside those folders; a FilePath such as "..\\" is logged and
                                // skipped. The install path joins FilePath and FileName without a
                                // separator, while the staging path inserts one.
                                if (!IsInsideDirectory(Directory.GetCurrentDirectory(), filePath + fileName) || !IsInsideDirectory(ApplicationSettings.TempDirectory.FullName, ApplicationSettings.TempDirectory.FullName + "\\" + filePath + "\\" + fileName))
                                {
                                    stringLogger.LogMessage(OfficeToolPlus.Libraries.StringLogger.Logger.LogLevel.Warning, "Update", "Invalid file path. File: " + filePath + fileName);
                                    continue;
                                }
                                filesList.Add(new UpdateFile
                                {
                                    FilePath = filePath,
                                    FileName = fileName,
                                    FileHash = current.Element("FileHash").Value,
                                    IsMainModule = isMainModule,
                                    IsCompressed = isCompressed
                                });
                            }
                        }
                    }
                }
                // Walks backwards because entries are removed inside the loop, and removing from
                // the end keeps index i valid for the entries not yet visited.
                for (int i = filesList.Count - 1; i >= 0; i--)
                {
                    UpdateFile updateFile = filesList[i];
                    // The main module is dropped when the running assembly version exactly equals
                    // NewVersion. A malformed NewVersion makes the Version constructor throw.
                    if (updateFile.IsMainModule && !string.IsNullOrEmpty(NewVersion) && Application.ResourceAssembly.GetName().Version.Equals(new Version(NewVersion)))
                    {
                        filesList.Remove(updateFile);
                        continue;
                    }
                    // For the main module, the running executable is hashed instead of the path
                    // listed in the file list.
                    string path = updateFile.IsMainModule ? Process.GetCurrentProcess().MainModule.FileName : (updateFile.FilePath + updateFile.FileName);
                    string currentDirectory = Directory.GetCurrentDirectory();
                    // UNC paths are excluded before a DriveInfo is built from the directory. On a
                    // CD-ROM drive, every file except the main module is dropped from the list.
                    if (!currentDirectory.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase) && new DriveInfo(currentDirectory).DriveType == DriveType.CDRom && !updateFile.IsMainModule)
                    {
                        filesList.Remove(updateFile);
                        continue;
                    }
                    // A matching SHA-256 hash means the file is current, so its entry is removed.
                    // A mismatched or missing file keeps its entry and, for the main module,
                    // fetches the update log into UpdateLog.
                    if (File.Exists(path))
                    {
                        Hash.HashChecker hashChecker = new Hash.HashChecker(path, Hash.HashKind.SHA256);
                        if (hashChecker.CheckVaule(filesList[i].FileHash))
                        {
                            filesList.Remove(updateFile);
                        }
                        else
                        {
                            if (updateFile.IsMainModule)
                            {
                                ShowLog = true;
                                UpdateLog = GetUpdateLog() + "\n\n" + AppHelper.GetString("QuesUpdateNow");
                            }
                            stringLogger.LogMessage(OfficeToolPlus.Libraries.StringLogger.Logger.LogLevel.Info, "Update", "Update available. File: " + updateFile.FileName + ", hash: " + updateFile.FileHash);
                        }
                    }
                    else
                    {
                        if (updateFile.IsMainModule)
                        {
                            ShowLog = true;
                            UpdateLog = GetUpdateLog() + "\n\n" + AppHelper.GetString("QuesUpdateNow");
                        }
                        stringLogger.LogMessage(OfficeToolPlus.Libraries.StringLogger.Logger.LogLevel.Info, "Update", "File missing: " + updateFile.FileName + ", hash: " + updateFile.FileHash);
                    }
                }
                // True when at least one file is left to download.
                return filesList.Count != 0;
            }
            // Reads the release JSON from UpdateLink. The User-Agent header is set because the
            // GitHub API rejects requests without one.
            if (UpdateServerType == ServerType.GitHub)
            {
                string tagName = string.Empty;
                string htmlUrl = string.Empty;
                string publishedAt = string.Empty;
                bool isDraft = false;
                bool isPrerelease = false;
                JsonDocumentOptions options = new JsonDocumentOptions
                {
                    AllowTrailingCommas = true
                };
                using WebClient webClient = new WebClient();
                webClient.Encoding = Encoding.UTF8;
                webClient.Headers.Add("User-Agent", "request");
                using (JsonElement.ObjectEnumerator objectEnumerator = JsonDocument.Parse(webClient.DownloadString(UpdateLink), options).RootElement.EnumerateObject())
                {
                    while (objectEnumerator.MoveNext())
                    {
                        JsonProperty property = objectEnumerator.Current;
                        if (property.NameEquals("tag_name"))
                        {
                            tagName = property.Value.GetString();
                        }
                        else if (property.NameEquals("html_url"))
                        {
                            htmlUrl = property.Value.GetString();
                        }
                        else if (property.NameEquals("draft"))
                        {
                            isDraft = property.Value.GetBoolean();
                        }
                        else if (property.NameEquals("prerelease"))
                        {
                            isPrerelease = property.Value.GetBoolean();
                        }
                        else if (property.NameEquals("published_at"))
                        {
                            // GetDateTime parses the ISO 8601 timestamp, and ToString formats it
                            // in the current culture.
                            publishedAt = property.Value.GetDateTime().ToString();
                        }
                    }
                }
                webClient.Dispose();
                if (!isDraft && !isPrerelease && Application.ResourceAssembly.GetName().Version.CompareTo(new Version(tagName)) < 0)
                {
                    SourceLink = htmlUrl;
                    ShowLog = true;
                    UpdateLog = $"{AppHelper.GetString("Version")} {Application.ResourceAssembly.GetName().Version} -> {tagName}\n{AppHelper.GetString("CheckVersionCreatedTimeUTC")} {publishedAt}\n\n{AppHelper.GetString("QuesUpdateAvailable")}";
                    return true;
                }
                return false;
            }
            // For the Web type, any version difference, older or newer, reports an update as
            // available.
            if (UpdateServerType == ServerType.Web)
            {
                if (!Application.ResourceAssembly.GetName().Version.Equals(new Version(NewVersion)))
                {
                    SourceLink = UpdateLink;
                    ShowLog = true;
                    UpdateLog = GetUpdateLog() + "\n\n" + AppHelper.GetString("QuesUpdateAvailable");
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Only acts for the Server type. For each remaining file it creates the install and
        /// staging folders, downloads into staging and blocks on each download. An existing staged
        /// copy whose hash already matches is reused instead of downloaded again.
        /// </summary>
        public void DownloadUpdate()
        {
            if (UpdateServerType == ServerType.Server)
            {
                foreach (UpdateFile updateFile in filesList)
                {
                    if (!string.IsNullOrEmpty(updateFile.FilePath) && !Directory.Exists(updateFile.FilePath))
                    {
                        Directory.CreateDirectory(updateFile.FilePath);
                    }
                    if (!string.IsNullOrEmpty(ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath) && !Directory.Exists(ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath))
                    {
                        Directory.CreateDirectory(ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath);
                    }
                    string tempFile = ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath + "\\" + updateFile.FileName;
                    if (!File.Exists(tempFile) || !new Hash.HashChecker(tempFile, Hash.HashKind.SHA256).CheckVaule(updateFile.FileHash))
                    {
                        // The using block closes the stream before the compressed branch, which
                        // has to move the file.
                        using (FileStream destination = File.Create(tempFile))
                            ServerRequest.DownloadFileAsync(new Uri(SourceLink + updateFile.FilePath + updateFile.FileName), destination).Wait();
                        if (updateFile.IsCompressed)
                        {
                            // A compressed download is renamed to a fixed tmp.file, extracted into
                            // its staging folder and then deleted. ExtractToDirectory without an
                            // overwrite flag throws if an extracted file already exists.
                            File.Move(tempFile, ApplicationSettings.TempDirectory.FullName + "\\tmp.file", overwrite: true);
                            ZipFile.ExtractToDirectory(ApplicationSettings.TempDirectory.FullName + "\\tmp.file", ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath);
                            File.Delete(ApplicationSettings.TempDirectory.FullName + "\\tmp.file");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In Server mode, each staged file's hash is checked again. Non-main files replace the
        /// installed file. When restart is true, the staged main module is started with /UpdateFile
        /// set to the current executable and /UpdatePath set to the current directory. For GitHub
        /// and Web, SourceLink is opened only when restart is true.
        /// </summary>
        public void ApplyUpdate(bool restart = true)
        {
            if (UpdateServerType == ServerType.Server)
            {
                foreach (UpdateFile updateFile in filesList)
                {
                    string tempFile = ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath + "\\" + updateFile.FileName;
                    if (new Hash.HashChecker(tempFile, Hash.HashKind.SHA256).CheckVaule(updateFile.FileHash))
                    {
                        if (!updateFile.IsMainModule)
                        {
                            // The target is relative to the current working directory, the same
                            // base that CheckUpdate checked against.
                            File.Move(tempFile, updateFile.FilePath + updateFile.FileName, overwrite: true);
                        }
                        else if (restart)
                        {
                            Process.Start(tempFile, "/UpdateFile \"" + Process.GetCurrentProcess().MainModule.FileName + "\" /UpdatePath \"" + Directory.GetCurrentDirectory() + "\"");
                        }
                    }
                    else
                    {
                        // A staged file that fails the hash check is logged and deleted, so the
                        // next DownloadUpdate fetches it again.
                        stringLogger.LogMessage(OfficeToolPlus.Libraries.StringLogger.Logger.LogLevel.Warning, "Update", "Hash value check failure. File: " + updateFile.FileName + ", hash: " + updateFile.FileHash);
                        File.Delete(tempFile);
                    }
                }
                return;
            }
            if (restart)
            {
                if (UpdateServerType == ServerType.GitHub)
                {
                    // With UseShellExecute, the OS opens the URL in its default handler instead of
                    // treating it as an executable path.
                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = SourceLink,
                        UseShellExecute = true
                    };
                    Process.Start(startInfo);
                }
                else if (UpdateServerType == ServerType.Web)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = SourceLink,
                        UseShellExecute = true
                    };
                    Process.Start(startInfo);
                }
            }
        }

        /// <summary>
        /// Both paths are made absolute, and a separator is appended to the base, so "C:\\App"
        /// matches "C:\\App\\x" but not "C:\\AppOther\\x". The check is then a case-insensitive
        /// prefix test, and relative paths resolve against the current directory.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            string basePath = Path.GetFullPath(baseDirectory);
            if (!Path.EndsInDirectorySeparator(basePath))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Downloads the update-log text. Any exception, including a null UpdateLogUrl, is logged
        /// and yields an empty string, so CheckUpdate still builds UpdateLog with only the question
        /// appended.
        /// </summary>
        private string GetUpdateLog()
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.Encoding = Encoding.UTF8;
                try
                {
                    return webClient.DownloadString(UpdateLogUrl);
                }
                catch (Exception ex)
                {
                    stringLogger.LogMessage(OfficeToolPlus.Libraries.StringLogger.Logger.LogLevel.Warning, "Update", "Network error: Can't get update log from server. Detail: " + ex.Message);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The disposedValue guard makes repeat calls do nothing. The mutex handle is closed only
        /// when disposing, while the file list is cleared either way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing && singleInstanceWatcher != null)
                {
                    singleInstanceWatcher.Close();
                }
                filesList = null;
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
