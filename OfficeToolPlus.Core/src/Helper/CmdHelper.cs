/*
 * Handles command-line switches: ParseCommands builds a switch-to-value map, and then
 * ExecuteCommand acts on it. In the self-update flow, the running executable is copied over the
 * target and that copy is started with /UpdateFile pointing back at the source. The copy then
 * closes the source's processes and deletes the source file. /loadconfig starts Office setup with
 * a config file, first rewriting it into a temporary Config.xml when /sourcepath or /edition
 * override its SourcePath or OfficeClientEdition. ExecuteCommand returns false once /loadconfig
 * has been handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace OfficeToolPlus.Core.Helper
{
    public class CMDHelper
    {
        /// <summary>
        /// Created on first access, so the Add calls in ParseCommands never see null.
        /// </summary>
        public Dictionary<string, string> Commands { get => _commands ?? (_commands = new Dictionary<string, string>()); set => _commands = value; }

        private Dictionary<string, string> _commands;

        private string _overridePath = null;

        private string _overrideEdition = null;

        public void ParseCommands(string[] args)
        {
            string optionTmp = string.Empty;
            // Walks backwards and stops before index 0, so args[0] is skipped, and each switch
            // takes the nearest non-switch argument after it. Example: {x, /a, v1, v2, --b} gives
            // "/b" → "" and "/a" → "v1". A repeated switch makes Dictionary.Add throw.
            for (int i = args.Length - 1; i >= 1; i--)
            {
                if (args[i].StartsWith("/") || args[i].StartsWith("--"))
                {
                    // "--name" is rewritten to "/name" and lowercased, so /Edition and --edition
                    // share one key.
                    Commands.Add(args[i].Replace("--", "/").ToLower(), optionTmp);
                    optionTmp = string.Empty;
                }
                else
                {
                    optionTmp = args[i];
                }
            }
        }

        public bool ExecuteCommand()
        {
            // Update cleanup runs before the upgrade, and the override switches are read before
            // /loadconfig, which depends on them.
            if (Commands.ContainsKey("/updatefile"))
            {
                DeleteUpdateFile(Commands["/updatefile"].Replace("\"", string.Empty));
            }

            if (Commands.ContainsKey("/updatepath"))
            {
                UpgradeApp(Commands["/updatepath"].Replace("\"", string.Empty));
            }

            if (Commands.ContainsKey("/sourcepath"))
            {
                // Quotes are stripped from the path; /edition below is taken verbatim.
                _overridePath = Commands["/sourcepath"].Replace("\"", string.Empty);
            }

            if (Commands.ContainsKey("/edition"))
            {
                _overrideEdition = Commands["/edition"];
            }

            if (Commands.ContainsKey("/loadconfig"))
            {
                // Without overrides, the given file goes to setup as is; otherwise it is rewritten
                // first.
                if (string.IsNullOrEmpty(_overridePath) && string.IsNullOrEmpty(_overrideEdition))
                    StartInstallation(Commands["/loadconfig"]);
                else
                    CreateXML(Commands["/loadconfig"].Replace("\"", string.Empty));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies this executable over "Office Tool Plus.exe" in path, starts that copy and exits.
        /// Any exception is shown in a message box and the app exits as well.
        /// </summary>
        private static void UpgradeApp(string path)
        {
            try
            {
                string sourceFile = Process.GetCurrentProcess().MainModule.FileName;

                // Other running instances are closed first, so File.Copy below does not hit a file
                // held by another process.
                CloseMainApp("Office Tool Plus");

                bool doCopy = true;
                string targetPath = Path.Combine(path, "Office Tool Plus.exe");
                // UNC paths skip the drive check. On a CD-ROM target, only the current directory
                // changes and nothing is copied or restarted.
                if (!targetPath.StartsWith("\\") && new DriveInfo(targetPath).DriveType == DriveType.CDRom)
                {
                    Directory.SetCurrentDirectory(Path.GetDirectoryName(targetPath));
                    doCopy = false;
                }

                if (doCopy)
                {
                    File.Copy(sourceFile, targetPath, true);
                    // The new copy gets /UpdateFile with the old path, so its DeleteUpdateFile
                    // closes this process and removes the old executable.
                    Process.Start(targetPath, "/UpdateFile \"" + sourceFile + "\"");
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
        }

        private static void DeleteUpdateFile(string filePath)
        {
            var updateCopy = new FileInfo(filePath);
            try
            {
                // The process name is the file name without its extension, e.g. "Office Tool
                // Plus.exe" → "Office Tool Plus". Any failure here is ignored.
                CloseMainApp(updateCopy.Name.Replace(updateCopy.Extension, string.Empty));
                updateCopy.Delete();
            }
            catch
            { }
        }

        private static void CloseMainApp(string appName)
        {
            var processes = Process.GetProcessesByName(appName);

            foreach (var p in processes)
            {
                try
                {
                    // Skips the current process so the app never closes itself.
                    if (!p.Id.Equals(Environment.ProcessId))
                    {
                        p.CloseMainWindow();
                        // Allows up to five seconds for a graceful close, then kills the process
                        // and waits a further three seconds.
                        p.WaitForExit(5000);

                        if (!p.HasExited)
                        {
                            p.Kill();
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                }
                catch (System.ComponentModel.Win32Exception)
                { }
                catch
                {
                    // Win32Exception is swallowed so one inaccessible process does not stop the
                    // rest; any other exception propagates and ends the loop.
                    throw;
                }
            }
        }

        private void CreateXML(string xmlPath)
        {
            // The rewritten file always goes to %TEMP%\Config.xml, overwriting any earlier one.
            string targetFile = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "Config.xml");
            // UTF-8 with a byte-order mark, indented, and without an XML declaration.
            XmlWriterSettings settings = new()
            {
                Encoding = new UTF8Encoding(true),
                Indent = true,
                OmitXmlDeclaration = true
            };
            using XmlWriter writer = XmlWriter.Create(targetFile, settings);
            var xmlDoc = XElement.Load(xmlPath);
            // Element("Add") looks only among the root's direct children; if there is no Add
            // element it returns null and this call throws.
            if (!string.IsNullOrEmpty(_overridePath)) xmlDoc.Element("Add").SetAttributeValue("SourcePath", _overridePath);
            if (!string.IsNullOrEmpty(_overrideEdition)) xmlDoc.Element("Add").SetAttributeValue("OfficeClientEdition", _overrideEdition);
            xmlDoc.Save(writer);
            // Flushed so the full content is on disk before setup is started.
            writer.Flush();
            StartInstallation(targetFile);
        }

        private static void StartInstallation(string configPath)
        {
            // Runs files\setup.exe, resolved against the current directory, in a hidden window
            // with /configure. The quote-stripped path is wrapped in fresh quotes, and a null path
            // becomes "".
            Process.Start(new ProcessStartInfo()
            {
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = "files\\setup.exe",
                Arguments = $"/configure \"{configPath?.Replace("\"", string.Empty)}\""
            });
        }
    }
}
