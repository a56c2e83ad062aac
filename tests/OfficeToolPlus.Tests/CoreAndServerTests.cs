/*
 * Tests the policy catalogue reader, the command-line helper and the web download helpers.
 * CoreTests write small JSON policy catalogues to temp files and compare what PreferenceReader
 * keeps on a full Load with what it gives on a lookup by name. They also feed argument arrays to
 * CMDHelper and check the parsed options and the Config.xml that ExecuteCommand writes.
 * ServerTests serve a fixed 10000-byte body from a file or from a one-shot local HttpListener and
 * check the copied bytes, the progress callbacks and the errors of ServerRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Base;
using OfficeToolPlus.Core.Base.Preference;
using OfficeToolPlus.Core.Helper;
using OfficeToolPlus.Libraries.Server;
using Xunit;

namespace OfficeToolPlus.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// With $$ in the raw string, single braces are literal JSON and {{...}} interpolates. Each
        /// policy ends with "}," so the catalogue's array always ends in a trailing comma, which
        /// Load and GetPolicyByName are expected to accept.
        /// </summary>
        private static string Policy(string name, string supportedOn, string extra) => $$"""
            {"name":"{{name}}","displayName":"{{name}} shown","explainText":"Explains","application":"word","tags":["a","b"],
             "parentCategory":{"ref":"L_Cat"},"supportedOn":{"ref":"{{supportedOn}}"},"key":"software\\policies","valueName":"v"{{extra}}},
            """;

        /// <summary>
        /// Wraps the policy texts in a {"policies":[...]} object in a new temp file and returns its
        /// path.
        /// </summary>
        private static string Catalogue(params string[] policies)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "{\"policies\":[" + string.Concat(policies) + "]}");
            return path;
        }

        [Fact]
        public void PreferenceReader_LoadKeepsOnlyBaseFields()
        {
            var path = Catalogue(Policy("First", "windows:SUPPORTED_Windows7", ",\"enabledValue\":{\"string\":\"1\"},\"disabledValue\":{\"string\":\"0\"}"),
                Policy("Second", "windows:SUPPORTED_Windows8", ""));
            // PreferenceReader keeps the loaded policies in static state, so the test clears it
            // before and after to stay independent of other tests.
            PreferenceReader.Clear();
            PreferenceReader.Load(path);
            var policies = PreferenceReader.GetPolicies();
            Assert.Equal(new[] { "First", "Second" }, policies.Select(p => p.Name));
            var first = policies[0];
            // MinOSVersion comes from the supportedOn reference: SUPPORTED_Windows7 gives 6.1 here
            // and SUPPORTED_Windows8 gives 6.2 below.
            Assert.Equal(("L_Cat", new Version(6, 1), "First shown", "word"), (first.ParentCategory, first.MinOSVersion, first.DisplayName, first.Application));
            Assert.Equal(new[] { "a", "b" }, first.Tags);
            Assert.Equal(new Version(6, 2), policies[1].MinOSVersion);
            // Load fills only the list fields, so the explain text, the registry key and the input
            // data stay empty, and InputType stays Undefined even though First has enabled and
            // disabled values.
            Assert.Null(first.ExplainText);
            Assert.Null(first.Key);
            Assert.Null(first.InputData);
            Assert.Equal(InputType.Undefined, first.InputType);
            PreferenceReader.Clear();
        }

        [Fact]
        public void PreferenceReader_GetPolicyByNameReadsEachInputKind()
        {
            const string dropdown = ",\"elements\":{\"items\":[{\"inputType\":\"dropdownList\",\"id\":\"d\",\"valueName\":\"dv\",\"item\":[{\"displayName\":\"One\",\"value\":";
            var path = Catalogue(
                Policy("CheckString", "x", ",\"enabledValue\":{\"string\":\"on\"},\"disabledValue\":{\"string\":\"off\"}"),
                Policy("CheckDecimal", "x", ",\"enabledValue\":{\"decimal\":{\"value\":1}},\"disabledValue\":{\"decimal\":{\"value\":0}}"),
                Policy("DropString", "x", dropdown + "{\"string\":\"one\"}},{\"value\":{\"string\":\"two\"}}]}]}"),
                Policy("DropDecimal", "x", dropdown + "{\"decimal\":{\"value\":5}}}]}]}"),
                Policy("Text", "x", ",\"elements\":{\"items\":[{\"inputType\":\"textBox\",\"id\":\"t\",\"valueName\":\"tv\",\"expandableSpecified\":true,\"expandable\":true," +
                    "\"requiredSpecified\":true,\"required\":true,\"maxLengthSpecified\":true,\"maxLength\":255}]}"),
                Policy("Number", "x", ",\"elements\":{\"items\":[{\"inputType\":\"decimalTextBox\",\"id\":\"n\",\"valueName\":\"nv\",\"minValueSpecified\":true,\"minValue\":2," +
                    "\"maxValueSpecified\":true,\"maxValue\":5000000000}]}"));

            // The lower-case "checkstring" finds CheckString, so lookup by name ignores case.
            var checkString = PreferenceReader.GetPolicyByName(path, "checkstring");
            Assert.Equal(("Explains", "software\\policies", "v"), (checkString.ExplainText, checkString.Key, checkString.ValueName));
            Assert.Equal((InputType.CheckBox, RegType.String), (checkString.InputType, checkString.RegType));
            var checkBox = (CheckBoxType)checkString.InputData;
            Assert.Equal(("on", "off"), (checkBox.EnableValue, checkBox.DisableValue));

            var checkDecimal = PreferenceReader.GetPolicyByName(path, "CheckDecimal");
            Assert.Equal((InputType.CheckBox, RegType.DWord), (checkDecimal.InputType, checkDecimal.RegType));
            checkBox = (CheckBoxType)checkDecimal.InputData;
            // Decimal enabled and disabled values make a DWord checkbox whose values compare equal
            // to the integers 1 and 0.
            Assert.Equal((1, 0), (checkBox.EnableValue, checkBox.DisableValue));

            var dropString = PreferenceReader.GetPolicyByName(path, "DropString");
            Assert.Equal((InputType.DropdownList, RegType.String), (dropString.InputType, dropString.RegType));
            // An item without displayName is expected to map to an empty string rather than be
            // dropped.
            Assert.Equal(new Dictionary<object, string> { ["one"] = "One", ["two"] = "" }, ((DropdownListType)dropString.InputData).KeyValues);

            var dropDecimal = PreferenceReader.GetPolicyByName(path, "DropDecimal");
            Assert.Equal(RegType.DWord, dropDecimal.RegType);
            // A decimal dropdown value becomes a uint key (5u), so a key of int 5 would not match.
            Assert.Equal(new Dictionary<object, string> { [5u] = "One" }, ((DropdownListType)dropDecimal.InputData).KeyValues);

            var text = PreferenceReader.GetPolicyByName(path, "Text");
            // expandable true is what turns the text box into an ExpandString value.
            Assert.Equal((InputType.TextBox, RegType.ExpandString), (text.InputType, text.RegType));
            var textBox = (TextBoxType)text.InputData;
            Assert.Equal(("tv", true, 255), (textBox.ValueName, textBox.Required, textBox.MaxLength));

            var number = PreferenceReader.GetPolicyByName(path, "Number");
            Assert.Equal((InputType.Slider, RegType.DWord), (number.InputType, number.RegType));
            var slider = (SliderType)number.InputData;
            // The maximum of 5000000000 is beyond the uint range, so MaxValue must hold a long to
            // keep it.
            Assert.Equal((2, 5000000000L), (slider.MinValue, slider.MaxValue));

            // An unknown name gives null, while a missing file throws rather than giving null.
            Assert.Null(PreferenceReader.GetPolicyByName(path, "Unknown"));
            Assert.Throws<FileNotFoundException>(() => PreferenceReader.GetPolicyByName(path + ".missing", "Text"));
        }

        [Fact]
        public void CMDHelper_ParseCommandsAttachesValuesToTheOptionBefore()
        {
            var cmd = new CMDHelper();
            // The first argument is always dropped, even "/skipped". "stray" comes before any
            // option and is dropped too. Keys are lower-cased, "--" becomes "/", only the first
            // value after an option is kept (so 65 is lost), and an option with no value gets "".
            cmd.ParseCommands(new[] { "/skipped", "stray", "/SourcePath", "C:\\src", "--Edition", "64", "65", "/quiet" });
            Assert.Equal(new Dictionary<string, string> { ["/sourcepath"] = "C:\\src", ["/edition"] = "64", ["/quiet"] = "" }, cmd.Commands);
            // "/edition" and "--EDITION" normalise to the same key, so the second one throws.
            Assert.Throws<ArgumentException>(() => new CMDHelper().ParseCommands(new[] { "app", "/edition", "32", "--EDITION", "64" }));
        }

        [Fact]
        public void CMDHelper_ExecuteCommandRewritesConfigOnlyWithLoadConfig()
        {
            var temp = Directory.CreateTempSubdirectory().FullName;
            var source = Path.Combine(temp, "source.xml");
            File.WriteAllText(source, "<Configuration><Add OfficeClientEdition=\"32\"><Product ID=\"O365ProPlusRetail\" /></Add></Configuration>");
            // TEMP is pointed at the test folder so that the Config.xml the helper writes can be
            // found. The finally block restores it so that later tests see the old value.
            var oldTemp = Environment.GetEnvironmentVariable("TEMP");
            Environment.SetEnvironmentVariable("TEMP", temp);
            try
            {
                var cmd = new CMDHelper();
                // The source path is passed with its quotes; the rewritten config is expected to
                // hold it without them.
                cmd.ParseCommands(new[] { "app", "/sourcepath", "\"D:\\Office\"", "/edition", "64" });
                Assert.True(cmd.ExecuteCommand());
                // Without /loadconfig, ExecuteCommand succeeds but writes no Config.xml.
                Assert.False(File.Exists(Path.Combine(temp, "Config.xml")));

                // The key is added in the lower-case "/" form that ParseCommands stores, so the
                // helper finds it as if it had been parsed.
                cmd.Commands.Add("/loadconfig", "\"" + source + "\"");
                // files\setup.exe is absent here, so starting it may throw once Config.xml is written.
                try { Assert.False(cmd.ExecuteCommand()); } catch (Win32Exception) { }
                var add = XElement.Load(Path.Combine(temp, "Config.xml")).Element("Add");
                // The loaded config keeps its Product element but gets the parsed SourcePath, and
                // its edition 32 is replaced by 64.
                Assert.Equal(("D:\\Office", "64"), ((string)add.Attribute("SourcePath"), (string)add.Attribute("OfficeClientEdition")));
                Assert.NotNull(add.Element("Product"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TEMP", oldTemp);
            }
        }
    }

    public class ServerTests
    {
        /// <summary>
        /// The 10000 bytes run 0..255 and wrap, so a misplaced or missing block shows up in the
        /// byte comparison.
        /// </summary>
        private static readonly byte[] Body = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();

        private static HttpListener Listen(Action<HttpListenerContext> respond)
        {
            // Binding to port 0 lets the OS pick a free port. The probe releases it at once so
            // that HttpListener can take it over on 127.0.0.1.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Only the first request gets an answer. With a null responder the listener never
            // answers, which lets a caller time out. OnlyOnRanToCompletion keeps the responder
            // from running when the context wait fails because the listener is disposed.
            if (respond != null)
                listener.GetContextAsync().ContinueWith(t => respond(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
            return listener;
        }

        [Fact]
        public async Task DownloadFileAsync_CopiesFileUriWithProgress()
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, Body);
            var progress = new List<(long, long)>();
            using var target = new MemoryStream();
            await ServerRequest.DownloadFileAsync(new Uri(path), target, (done, total) => progress.Add((done, total)));
            Assert.Equal(Body, target.ToArray());
            // Progress is expected after each 4096-byte block: 4096, 8192, then the last 1808
            // bytes give 10000, always out of a total of 10000.
            Assert.Equal(new[] { (4096L, 10000L), (8192L, 10000L), (10000L, 10000L) }, progress);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task DownloadFileAsync_FromHttpNeedsContentLengthForProgress(bool chunked)
        {
            using var listener = Listen(context =>
            {
                if (chunked) context.Response.SendChunked = true;
                else context.Response.ContentLength64 = Body.Length;
                context.Response.OutputStream.Write(Body);
                context.Response.Close();
            });
            var progress = new List<(long, long)>();
            using var target = new MemoryStream();
            var download = ServerRequest.DownloadFileAsync(new Uri(listener.Prefixes.Single()), target, (done, total) => progress.Add((done, total)));
            // Without Content-Length the whole body still reaches the target and the last progress
            // total is -1, yet the call is expected to end with HttpRequestException.
            if (chunked)
                await Assert.ThrowsAsync<HttpRequestException>(() => download);
            else
                await download;
            Assert.Equal(Body, target.ToArray());
            Assert.Equal((10000L, chunked ? -1L : 10000L), progress.Last());
        }

        [Fact]
        public async Task DownloadFileAsync_ErrorStatusThrowsWithoutWriting()
        {
            using var listener = Listen(context =>
            {
                context.Response.StatusCode = 404;
                context.Response.OutputStream.Write("Not found"u8);
                context.Response.Close();
            });
            using var target = new MemoryStream();
            await Assert.ThrowsAsync<HttpRequestException>(() => ServerRequest.DownloadFileAsync(new Uri(listener.Prefixes.Single()), target));
            // A 404 throws before any of the error body is copied, so the target stays empty.
            Assert.Equal(0, target.Length);
        }

        [Fact]
        public void GetStringFromWeb_ReturnsServedTextOrFalseOnTimeout()
        {
            using (var listener = Listen(context =>
            {
                context.Response.OutputStream.Write("Grüße"u8);
                context.Response.Close();
            }))
            {
                Assert.True(ServerRequest.GetStringFromWeb(listener.Prefixes.Single(), out var text));
                // The body is sent as UTF-8 bytes with no charset, and the text is expected to
                // decode as UTF-8, umlaut and ß included.
                Assert.Equal("Grüße", text);
            }
            using (var silent = Listen(null))
            {
                // The silent listener never answers, so the 300 timeout runs out; the method then
                // gives false and an empty string, not null.
                Assert.False(ServerRequest.GetStringFromWeb(silent.Prefixes.Single(), out var text, 300));
                Assert.Equal(string.Empty, text);
            }
        }
    }
}
