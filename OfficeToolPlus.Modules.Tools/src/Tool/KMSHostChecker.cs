using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;

namespace OfficeToolPlus.Modules.Tools.Tool
{
    public class KMSHostChecker
    {
        /// <summary>
        /// Returns true when the tool reports sending a request, null when the server is only known
        /// to be reachable, and false otherwise; checkTime is -1 when no tool ran.
        /// </summary>
        public static bool? Check(string host, out int checkTime, out string hostAddress)
        {
            bool? successful = false;
            string address = null;
            hostAddress = null;
            if (File.Exists(@"files\activate\vlmcs.exe"))
            {
                using var proc = new Process
                {
                    StartInfo =
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                        FileName = @"files\activate\vlmcs.exe",
                        ArgumentList = { host }
                    }
                };
                proc.OutputDataReceived += (_, args) =>
                {
                    if (string.IsNullOrEmpty(args.Data))
                    {
                        return;
                    }

                    var data = args.Data;
                    if (data.Contains("connecting", StringComparison.OrdinalIgnoreCase))
                    {
                        // Takes the third space-separated word as the address; a line with fewer
                        // than three words throws here.
                        address = data.Split(' ')[2];
                        if (data.Contains("successful", StringComparison.OrdinalIgnoreCase))
                        {
                            // Null marks a connection made without yet seeing a request sent; a
                            // later "sending" line raises it to true.
                            successful = null;
                        }
                    }
                    else if (data.Contains("sending", StringComparison.OrdinalIgnoreCase))
                    {
                        successful = true;
                    }
                };
                var startTime = DateTime.Now;
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                hostAddress = address;
                // Elapsed time includes process start-up, measured from before Start to the tool's
                // exit.
                checkTime = (int) proc.ExitTime.Subtract(startTime).TotalMilliseconds;
            }
            else
            {
                checkTime = -1;
                if (host.Contains(':'))
                {
                    var parts = host.Split(":");
                    // Only the first colon splits host from port; a non-numeric port part, as in
                    // an IPv6 address, gives false.
                    if (!int.TryParse(parts[1], out var port) || !Check(parts[0], port))
                    {
                        return false;
                    }

                    return null;
                }

                // 1688 is used when the host names no port.
                if (!Check(host, 1688))
                {
                    return false;
                }

                return null;
            }

            return successful;
        }

        private static bool Check(string host, int port)
        {
            try
            {
                using var tcpClient = new TcpClient(host, port);
                return tcpClient.Connected;
            }
            catch
            {
                return false;
            }
        }
    }
}
