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

        private string NewVersion;

        private string UpdateLink;

        private string SourceLink;

        private string UpdateLogUrl;

        private ServerType UpdateServerType;

        private List<UpdateFile> filesList = new List<UpdateFile>(40);

        private readonly Mutex singleInstanceWatcher;

        private bool disposedValue;

        public bool IsForced
        {
            get;
            set;
        }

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

        public AppUpdate()
        {
            bool flag;
            singleInstanceWatcher = new Mutex(true, "ApplicationUpdate", out flag);
            if (!flag)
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
                    string xmlString = enumerator.Current;
                    if (!ServerRequest.GetStringFromWeb(xmlString, out string resultStr, 10000) || string.IsNullOrEmpty(resultStr))
                    {
                        continue;
                    }
                    string empty = string.Empty;
                    string empty2 = string.Empty;
                    XElement xElement = XElement.Load(new StringReader(resultStr));
                    using (IEnumerator<XElement> enumerator2 = (from el in xElement.Elements("Update")
                                                                select el).GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            using IEnumerator<XAttribute> enumerator3 = enumerator2.Current.Attributes().GetEnumerator();
                            while (enumerator3.MoveNext())
                            {
                                XAttribute current2 = enumerator3.Current;
                                if (current2.Name.ToString().Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (Convert.ToBoolean(current2.Value))
                                    {
                                        continue;
                                    }
                                    UpdateServerType = ServerType.Unknown;
                                    break;
                                }
                                if (current2.Name.ToString().Equals("Forced", StringComparison.OrdinalIgnoreCase))
                                {
                                    IsForced = Convert.ToBoolean(current2.Value);
                                }
                                else if (current2.Name.ToString().Equals("Type", StringComparison.OrdinalIgnoreCase))
                                {
                                    UpdateServerType = (ServerType)Enum.Parse(typeof(ServerType), current2.Value);
                                }
                                else if (current2.Name.ToString().Equals("Version", StringComparison.OrdinalIgnoreCase))
                                {
                                    NewVersion = current2.Value;
                                }
                                else if (current2.Name.ToString().Equals("Uri", StringComparison.OrdinalIgnoreCase))
                                {
                                    empty2 = current2.Value;
                                }
                                else if (current2.Name.ToString().Equals("FileName", StringComparison.OrdinalIgnoreCase))
                                {
                                    UpdateLink = string.Format(empty2, current2.Value);
                                }
                                else if (current2.Name.ToString().Equals("FilePath", StringComparison.OrdinalIgnoreCase))
                                {
                                    SourceLink = string.Format(empty2, current2.Value);
                                }
                            }
                        }
                    }
                    if (UpdateServerType == ServerType.GitHub)
                    {
                        UpdateLink = empty2;
                        break;
                    }
                    if (UpdateServerType == ServerType.Web)
                    {
                        UpdateLink = empty2;
                    }
                    ServerType updateServerType = UpdateServerType;
                    if (updateServerType == ServerType.Server || updateServerType == ServerType.Web)
                    {
                        using (IEnumerator<XElement> enumerator4 = (from el in xElement.Elements("Server")
                                                                    select el).GetEnumerator())
                        {
                            while (enumerator4.MoveNext())
                            {
                                using (IEnumerator<XElement> enumerator5 = (from p in enumerator4.Current.Elements("Language")
                                                                            where p.Attribute("ID").Value.Equals(AppHelper.GetString("Culture"), StringComparison.OrdinalIgnoreCase)
                                                                            select p).GetEnumerator())
                                {
                                    while (enumerator5.MoveNext())
                                    {
                                        empty = enumerator5.Current.Attribute("ID").Value;
                                    }
                                }
                                using IEnumerator<XAttribute> enumerator6 = enumerator4.Current.Attributes().GetEnumerator();
                                while (enumerator6.MoveNext())
                                {
                                    XAttribute current3 = enumerator6.Current;
                                    if (current3.Name.ToString().Equals("Fallback", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(empty))
                                    {
                                        empty = current3.Value;
                                    }
                                    else if (current3.Name.ToString().Equals("Uri", StringComparison.OrdinalIgnoreCase))
                                    {
                                        empty2 = current3.Value;
                                    }
                                    else if (current3.Name.ToString().Equals("LogName", StringComparison.OrdinalIgnoreCase))
                                    {
                                        UpdateLogUrl = string.Format(empty2, empty, current3.Value);
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        public bool CheckUpdate()
        {
            GetLink();
            if (UpdateServerType == ServerType.Server)
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Encoding = Encoding.UTF8;
                    using (StringReader reader = new StringReader(webClient.DownloadString(UpdateLink)))
                    {
                        using (IEnumerator<XElement> enumerator = (from el in XElement.Load(reader).Elements("FileList")
                                                                   select el).GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                XElement current = enumerator.Current;
                                bool isMainModule = current.Attribute("IsMainModule") != null && (bool)current.Attribute("IsMainModule");
                                bool isCompressed = current.Attribute("IsCompressed") != null && (bool)current.Attribute("IsCompressed");
                                string filePath = current.Element("FilePath").Value;
                                string fileName = current.Element("FileName").Value;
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
                for (int i = filesList.Count - 1; i >= 0; i--)
                {
                    UpdateFile updateFile = filesList[i];
                    if (updateFile.IsMainModule && !string.IsNullOrEmpty(NewVersion) && Application.ResourceAssembly.GetName().Version.Equals(new Version(NewVersion)))
                    {
                        filesList.Remove(updateFile);
                        continue;
                    }
                    string path = updateFile.IsMainModule ? Process.GetCurrentProcess().MainModule.FileName : (updateFile.FilePath + updateFile.FileName);
                    string currentDirectory = Directory.GetCurrentDirectory();
                    if (!currentDirectory.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase) && new DriveInfo(currentDirectory).DriveType == DriveType.CDRom && !updateFile.IsMainModule)
                    {
                        filesList.Remove(updateFile);
                        continue;
                    }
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
                return filesList.Count != 0;
            }
            if (UpdateServerType == ServerType.GitHub)
            {
                string text = string.Empty;
                string text2 = string.Empty;
                string text3 = string.Empty;
                bool flag = false;
                bool flag2 = false;
                JsonDocumentOptions options = new JsonDocumentOptions
                {
                    AllowTrailingCommas = true
                };
                using WebClient webClient2 = new WebClient();
                webClient2.Encoding = Encoding.UTF8;
                webClient2.Headers.Add("User-Agent", "request");
                using (JsonElement.ObjectEnumerator objectEnumerator = JsonDocument.Parse(webClient2.DownloadString(UpdateLink), options).RootElement.EnumerateObject())
                {
                    while (objectEnumerator.MoveNext())
                    {
                        JsonProperty current4 = objectEnumerator.Current;
                        if (current4.NameEquals("tag_name"))
                        {
                            text = current4.Value.GetString();
                        }
                        else if (current4.NameEquals("html_url"))
                        {
                            text2 = current4.Value.GetString();
                        }
                        else if (current4.NameEquals("draft"))
                        {
                            flag = current4.Value.GetBoolean();
                        }
                        else if (current4.NameEquals("prerelease"))
                        {
                            flag2 = current4.Value.GetBoolean();
                        }
                        else if (current4.NameEquals("published_at"))
                        {
                            text3 = current4.Value.GetDateTime().ToString();
                        }
                    }
                }
                webClient2.Dispose();
                if (!flag && !flag2 && Application.ResourceAssembly.GetName().Version.CompareTo(new Version(text)) < 0)
                {
                    SourceLink = text2;
                    ShowLog = true;
                    UpdateLog = $"{AppHelper.GetString("Version")} {Application.ResourceAssembly.GetName().Version} -> {text}\n{AppHelper.GetString("CheckVersionCreatedTimeUTC")} {text3}\n\n{AppHelper.GetString("QuesUpdateAvailable")}";
                    return true;
                }
                return false;
            }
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
                    string text = ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath + "\\" + updateFile.FileName;
                    if (!File.Exists(text) || !new Hash.HashChecker(text, Hash.HashKind.SHA256).CheckVaule(updateFile.FileHash))
                    {
                        using (FileStream destination = File.Create(text))
                            ServerRequest.DownloadFileAsync(new Uri(SourceLink + updateFile.FilePath + updateFile.FileName), destination).Wait();
                        if (updateFile.IsCompressed)
                        {
                            File.Move(text, ApplicationSettings.TempDirectory.FullName + "\\tmp.file", overwrite: true);
                            ZipFile.ExtractToDirectory(ApplicationSettings.TempDirectory.FullName + "\\tmp.file", ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath);
                            File.Delete(ApplicationSettings.TempDirectory.FullName + "\\tmp.file");
                        }
                    }
                }
            }
        }

        public void ApplyUpdate(bool restart = true)
        {
            if (UpdateServerType == ServerType.Server)
            {
                foreach (UpdateFile updateFile in filesList)
                {
                    string text = ApplicationSettings.TempDirectory.FullName + "\\" + updateFile.FilePath + "\\" + updateFile.FileName;
                    if (new Hash.HashChecker(text, Hash.HashKind.SHA256).CheckVaule(updateFile.FileHash))
                    {
                        if (!updateFile.IsMainModule)
                        {
                            File.Move(text, updateFile.FilePath + updateFile.FileName, overwrite: true);
                        }
                        else if (restart)
                        {
                            Process.Start(text, "/UpdateFile \"" + Process.GetCurrentProcess().MainModule.FileName + "\" /UpdatePath \"" + Directory.GetCurrentDirectory() + "\"");
                        }
                    }
                    else
                    {
                        stringLogger.LogMessage(OfficeToolPlus.Libraries.StringLogger.Logger.LogLevel.Warning, "Update", "Hash value check failure. File: " + updateFile.FileName + ", hash: " + updateFile.FileHash);
                        File.Delete(text);
                    }
                }
                return;
            }
            if (restart)
            {
                if (UpdateServerType == ServerType.GitHub)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = SourceLink,
                        UseShellExecute = true
                    };
                    Process.Start(startInfo);
                }
                else if (UpdateServerType == ServerType.Web)
                {
                    ProcessStartInfo startInfo2 = new ProcessStartInfo
                    {
                        FileName = SourceLink,
                        UseShellExecute = true
                    };
                    Process.Start(startInfo2);
                }
            }
        }

        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            string basePath = Path.GetFullPath(baseDirectory);
            if (!Path.EndsInDirectorySeparator(basePath))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private string GetUpdateLog()
        {
            string empty = string.Empty;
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
                    return empty;
                }
            }
        }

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
