/*
 * Checks the KMS host check against a local TCP port that is first open and then closed, and
 * checks how the deploy content view model takes an install configuration and per-app preferences
 * from navigation parameters.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using OfficeToolPlus.Libraries.Office.Preference;
using OfficeToolPlus.Libraries.Office.XML;
using OfficeToolPlus.Modules.Deploy.ViewModels;
using OfficeToolPlus.Modules.Tools.Tool;
using Prism.Regions;
using Xunit;

namespace OfficeToolPlus.Tests
{
    public class DeployToolsTests
    {
        [Fact]
        public void KMSHostChecker_ReachablePortGivesNull_ClosedPortGivesFalse()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var host = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            // A port that accepts connections gives null rather than true, with a check time of -1
            // and a null address.
            Assert.Null(KMSHostChecker.Check(host, out var checkTime, out var address));
            Assert.Equal(-1, checkTime);
            Assert.Null(address);
            listener.Stop();
            // After Stop the port refuses connections, so the same host now gives false.
            Assert.False(KMSHostChecker.Check(host, out _, out _));
            // A port that is not a number also gives false rather than throwing.
            Assert.False(KMSHostChecker.Check("127.0.0.1:port", out _, out _));
        }

        [Fact]
        public void DeployContent_ShowsInstallConfigAndKeepsOnePreferencePerAppAndID()
        {
            var viewModel = new DeployContentViewModel(null);
            var config = new XMLConfiguration();
            // An "installConfig" parameter sets InstallConfig to the very object passed, not a
            // copy.
            viewModel.OnNavigatedTo(Navigation("installConfig", config));
            Assert.Same(config, viewModel.InstallConfig);

            viewModel.OnNavigatedTo(Navigation("preference", new PreferenceData { App = "word16", ID = "A", Value = "1" }));
            viewModel.OnNavigatedTo(Navigation("preference", new PreferenceData { App = "excel16", ID = "A", Value = "2" }));
            viewModel.OnNavigatedTo(Navigation("preference", new PreferenceData { App = "word16", ID = "A", Value = "3" }));
            // Preferences are matched on App and ID together. Word16 "A" set to 3 replaces the
            // earlier 1, excel16 "A" stays as a separate entry, and the word16 entry stays first.
            Assert.Equal(new[] { "3", "2" }, viewModel.Preferences.Select(p => p.Value));

            viewModel.OnNavigatedTo(Navigation("preference", new PreferenceData { App = "word16", ID = "A" }));
            // A preference with no Value removes the matching App and ID entry instead of adding
            // one, and leaves InstallConfig untouched.
            Assert.Equal(new[] { "2" }, viewModel.Preferences.Select(p => p.Value));
            Assert.Same(config, viewModel.InstallConfig);
        }

        /// <summary>
        /// Builds a context with no navigation service and a single parameter, which is all
        /// OnNavigatedTo reads in these tests.
        /// </summary>
        private static NavigationContext Navigation(string key, object value) => new NavigationContext(null, new NavigationParameters { { key, value } });
    }
}
