/*
 * Runs each diagnostic service against the lab network and checks the outcomes the lab's hosts are
 * set up to give: an answering host, a silent host, a refused port and a gateway with no DNS. Most
 * tests build their service from TestSupport.LabConfig, which fails at once outside the lab. Tests
 * that change process-wide or machine-wide state restore it in finally blocks, because tests run
 * one at a time in a single process. That state is the registry connection settings,
 * WebRequest.DefaultWebProxy, the current directory and the router's nft table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using SyvoNex.Services;
using Xunit;

namespace SyvoNex.Tests
{
    /// <summary>
    /// Each diagnostic job against the lab's hosts (stubs/netlab.sh), through NetworkDiagnostics or the
    /// service MainForm calls, with the lab's settings in stubs/config.xml.
    /// </summary>
    public class LabTests
    {
        [Fact]
        public async Task PingReportsTheHostThatAnswersAndTheOneThatDoesNot()
        {
            var results = await new NetworkDiagnostics(TestSupport.LabConfig()).RunPingDiagnosticsAsync();

            // Single makes the test fail if a host is missing from the results or appears twice.
            Assert.True(results.Single(r => r.Hostname == "203.0.113.1").Success);
            // In the lab, this host name resolves to the far host's address.
            Assert.Equal("203.0.113.1", results.Single(r => r.Hostname == "google.com").Address);
            // This host never replies, so its result must report failure with the TimedOut status.
            var silent = results.Single(r => r.Hostname == "198.51.100.77");
            Assert.False(silent.Success);
            Assert.Equal("TimedOut", silent.Status);
        }

        [Fact]
        public async Task TraceRouteReachesTheFarHostBehindTheGateway()
        {
            var results = await new NetworkDiagnostics(TestSupport.LabConfig()).RunTraceRouteDiagnosticsAsync();

            // The lab config has exactly one trace-route host.
            var trace = Assert.Single(results);
            Assert.True(trace.Success);
            // There are two hops, the gateway and then the far host, so the last hop's address is
            // the far host.
            Assert.Equal(2, trace.TotalHops);
            Assert.Equal("203.0.113.1", trace.Hops.Last().Address);
        }

        [Fact]
        public async Task DnsListsTheLabServerAndResolvesForEachConfiguredServer()
        {
            var config = TestSupport.LabConfig();
            // The gateway serves no DNS: its test fails, whatever the system resolver answers.
            config.DnsServers = new[] { "203.0.113.1", "198.51.100.1" };
            // A 500 ms limit keeps the wait on the non-answering gateway short.
            config.DnsTimeout = 500;

            var dns = await new NetworkDiagnostics(config).RunDnsDiagnosticsAsync();

            Assert.Null(dns.ErrorMessage);
            // The machine's own DNS server list must include the lab server.
            Assert.Contains(dns.SystemDnsServers, s => s.Address == "203.0.113.1");
            Assert.Equal(2, dns.DnsResolutionTests.Count);
            // The resolution tests follow the order of DnsServers: the lab server answers with one
            // address, and the gateway fails.
            Assert.True(dns.DnsResolutionTests[0].ForwardResolutionSuccess);
            Assert.Equal(new[] { "203.0.113.1" }, dns.DnsResolutionTests[0].ResolvedAddresses);
            Assert.False(dns.DnsResolutionTests[1].ForwardResolutionSuccess);
        }

        [Fact]
        public async Task ProxyCheckFetchesDirectlyThroughTheStandIn()
        {
            var diagnostics = new NetworkDiagnostics(TestSupport.LabConfig());
            // The usual connection settings: version 0x46, counter 1, flags 0x01 (direct, no proxy server).
            const string connections = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Connections";
            // This writes under HKEY_LOCAL_MACHINE, so the test process needs permission to create
            // that key.
            using (var key = Registry.LocalMachine.CreateSubKey(connections))
            {
                key.SetValue("DefaultConnectionSettings", new byte[] { 0x46, 0, 0, 0, 1, 0, 0, 0, 0x01, 0, 0, 0, 0, 0, 0, 0 });
            }
            ProxyDiagnosticResult proxy;
            try
            {
                proxy = await diagnostics.RunProxyDiagnosticsAsync();
            }
            finally
            {
                // Runs in finally so the key is removed even when the diagnostics throw.
                Registry.LocalMachine.DeleteSubKey(connections);
            }

            Assert.Null(proxy.ErrorMessage);
            Assert.False(proxy.SystemProxySettings.IsProxyEnabled);
            // With the direct-only flag set, no proxy source should report a proxy.
            Assert.False(proxy.InternetOptionsProxy.IsEnabled);
            Assert.False(proxy.RegistryProxySettings.WinHttpProxyConfigured);
            Assert.True(proxy.ProxyConnectivityTests.Single(t => t.TestName == "Direct Connection").Success);
        }

        [Fact]
        public async Task ProxyCheckFetchesThroughASystemProxy()
        {
            var diagnostics = new NetworkDiagnostics(TestSupport.LabConfig());
            // Keeps the process-wide default proxy so finally can put it back. Otherwise every
            // later web request in the test process would go through the lab host.
            IWebProxy systemProxy = WebRequest.DefaultWebProxy;
            ProxyDiagnosticResult proxy;
            try
            {
                // Passing true for the bypass-on-local flag is what produces the "Local addresses
                // bypassed" text checked below.
                WebRequest.DefaultWebProxy = new WebProxy("http://203.0.113.1:80/", true);
                proxy = await diagnostics.RunProxyDiagnosticsAsync();
            }
            finally
            {
                WebRequest.DefaultWebProxy = systemProxy;
            }

            Assert.True(proxy.SystemProxySettings.IsProxyEnabled);
            Assert.Equal("http://203.0.113.1/", proxy.SystemProxySettings.ProxyAddress);
            Assert.Equal("Local addresses bypassed", proxy.SystemProxySettings.BypassList);
            Assert.True(proxy.ProxyConnectivityTests.Single(t => t.TestName == "System Proxy Connection").Success);
        }

        [Fact]
        public async Task ConnectivityFindsTheGatewayTheHostsFileAndIpconfig()
        {
            var diagnostics = new NetworkDiagnostics(TestSupport.LabConfig());
            // The current directory is process-wide, so it is saved here and restored in finally.
            string startDirectory = Directory.GetCurrentDirectory();
            ConnectivityDiagnosticResult result;
            try
            {
                // Where the lab starts the program: drivers/etc/hosts there is the hosts file in force.
                Directory.SetCurrentDirectory(Environment.GetEnvironmentVariable("KNET_LAB_DIR"));
                // If KNET_LAB_DIR is unset, SetCurrentDirectory on the line above receives null
                // and throws before any diagnostic runs.
                result = await diagnostics.RunConnectivityDiagnosticsAsync();
            }
            finally
            {
                Directory.SetCurrentDirectory(startDirectory);
            }

            Assert.Null(result.ErrorMessage);
            // The lab adapter's address must be reported with a 24-bit prefix.
            Assert.Contains(result.IpConfiguration, nic => nic.Ipv4Addresses.Any(ip => ip.Address == "198.51.100.2" && ip.PrefixLength == 24));
            // The lab has exactly one default gateway, and it must answer.
            var gateway = Assert.Single(result.DefaultGateways);
            Assert.Equal("198.51.100.1", gateway.Address);
            Assert.True(gateway.IsReachable);
            Assert.Contains("tcp-target.example", result.HostsFileContent);
            // The ipconfig output shows the address in prefix form, as "address/24".
            Assert.Contains("198.51.100.2/24", result.IpConfigAllOutput);
        }

        [Fact]
        public async Task TcpPingConnectsIsRefusedAndReportsAMalformedTarget()
        {
            var config = TestSupport.LabConfig();
            // Appends a target whose port is "http", not a number, to the lab's two targets, so
            // three results come back in target order.
            config.TcpPingTargets = config.TcpPingTargets.Concat(new[] { "tcp-target.example:http" }).ToArray();

            var results = await new TcpPingService(config).TcpPingConfiguredTargetsAsync();

            Assert.Equal(3, results.Length);
            Assert.True(results[0].Success);
            Assert.Equal("203.0.113.1", results[0].RemoteAddress);
            Assert.False(results[1].Success);
            // The second lab target is refused, so its status is "Failed" rather than a timeout.
            Assert.Equal("Failed", results[1].Status);
            Assert.Equal("Invalid Target", results[2].Status);
            // A malformed target still gets a result, carrying the raw target text as its
            // Hostname.
            Assert.Equal("tcp-target.example:http", results[2].Hostname);
        }

        [Fact]
        public async Task StunServersAnswerWithTheLabAddressAsPublicIp()
        {
            // StunService is built without LabConfig, so the lab check has to be made here.
            TestSupport.RequireLab();

            var stun = await new StunService().PerformStunAnalysisAsync();

            Assert.True(stun.Success);
            Assert.All(stun.StunTests, t => Assert.True(t.Success, t.Server + ": " + t.ErrorMessage));
            // Port 19302 answers with an XOR-MAPPED-ADDRESS only, 3478 with a MAPPED-ADDRESS.
            Assert.All(stun.StunTests, t => Assert.Equal("198.51.100.2", t.MappedAddress?.Address.ToString()));
            Assert.Equal("198.51.100.2", stun.PublicIpAddress);
            // With no translation, the mapped address equals the machine's own address, which
            // gives the No NAT verdict.
            Assert.Equal("No NAT - Direct Internet Connection", stun.NatType);
            Assert.Equal("198.51.100.2", stun.PublicIpWebService);
        }

        [Fact]
        public async Task StunTellsAConeNatFromASymmetricNat()
        {
            TestSupport.RequireLab();

            // The router keeps the app's UDP port for every server (cone), then picks a random one for each (symmetric).
            Assert.StartsWith("Full Cone NAT", await NatTypeBehindTheRouter("masquerade"));
            Assert.StartsWith("Symmetric NAT", await NatTypeBehindTheRouter("masquerade fully-random"));
        }

        // The STUN analysis while the lab's router translates the app's STUN traffic with this nft statement.
        private static async Task<string> NatTypeBehindTheRouter(string translation)
        {
            // Builds a NAT table whose postrouting rule applies the given translation to UDP
            // leaving far0 for the two STUN ports.
            OnRouter("add table ip knet-nat; add chain ip knet-nat post { type nat hook postrouting priority 100; }; " +
                "add rule ip knet-nat post oifname far0 udp dport { 3478, 19302 } " + translation);
            try
            {
                return (await new StunService().PerformStunAnalysisAsync()).NatType;
            }
            finally
            {
                // Deleting the table in finally leaves other tests' STUN traffic untranslated, as
                // the No NAT test expects.
                OnRouter("delete table ip knet-nat");
            }
        }

        private static void OnRouter(string nftCommands)
        {
            // Runs nft inside the router's knet-gw network namespace. The whole script is quoted
            // as one argument so its semicolon-separated commands reach nft together.
            using (var nft = Process.Start(new ProcessStartInfo("ip", "netns exec knet-gw nft \"" + nftCommands + "\"") { UseShellExecute = false }))
            {
                nft.WaitForExit();
                // A failed nft command fails the test before any STUN traffic is sent.
                Assert.Equal(0, nft.ExitCode);
            }
        }

        [Fact]
        public async Task MtuFindsAWorkingMtuOnTheLabInterface()
        {
            var mtu = await new MtuService(TestSupport.LabConfig()).PerformMtuAnalysisAsync();

            Assert.True(mtu.Success);
            var eth0 = mtu.MtuTests.Single(t => t.InterfaceName == "eth0");
            Assert.True(eth0.Success);
            // 1400 is the largest MTU that works on the lab's eth0, and the analysis must pick it
            // as the optimal value.
            Assert.Equal(1400, eth0.MaxWorkingMtu);
            // The targets in the order they are probed: the gateway, the far host, then the named
            // MTU target.
            Assert.Equal(new[] { "198.51.100.1", "203.0.113.1", "mtu-target.example" }, eth0.TestTargets);
            Assert.Equal(1400, mtu.OptimalMtu);
        }

        [Fact]
        public async Task StartAllRunsEveryDiagnosticAndSummarisesThem()
        {
            // CancellationToken.None lets every stage run to the end.
            var result = await new NetworkDiagnostics(TestSupport.LabConfig()).RunAllDiagnosticsAsync(CancellationToken.None);

            // Passing ErrorMessage as the assertion message shows why the run failed.
            Assert.True(result.Success, result.ErrorMessage);
            string summary = result.GetSummary();
            // The counts match the other tests: two of the three ping hosts answer, and one of the
            // lab's two TCP targets is refused.
            foreach (var line in new[] { "Ping Tests: 2/3 successful", "Traceroute Tests: 1/1 successful", "DNS Tests: Completed",
                "Proxy Tests: Completed", "Connectivity Tests: Completed", "TCP Ping Tests: 1/2 successful",
                "STUN Tests: Completed", "MTU Tests: Completed" })
            {
                Assert.Contains(line, summary);
            }
        }

        [Fact]
        public async Task DiagnosticLogsFallBackFromSmtpToTheClipboard()
        {
            TestSupport.RequireLab();
            string logDirectory = TestSupport.NewTempDir();
            // Logging into a new folder means the log file read at the end holds only this test's
            // lines.
            Logger.Instance.Configure(logDirectory, "syvonex.log", true);
            Logger.Instance.LogInfo("a line for the report");
            // A WinForms timer ticks on the UI thread, so it can find and fill the SMTP dialog
            // while that dialog runs its modal loop. It polls every 100 ms and stops at the first
            // tick that finds the dialog.
            var fillSmtpDialog = new System.Windows.Forms.Timer { Interval = 100 };
            fillSmtpDialog.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<EmailSettingsDialog>().FirstOrDefault();
                if (dialog == null) return;
                fillSmtpDialog.Stop();
                TestSupport.Find<TextBox>(dialog, "txtServer").Text = "tcp-target.example";
                // Port 81 on this host refuses connections, as the port test below shows, so SMTP
                // sending fails and the service falls back to the clipboard.
                TestSupport.Find<NumericUpDown>(dialog, "numPort").Value = 81;
                TestSupport.Find<TextBox>(dialog, "txtUsername").Text = "ops@lab.example";
                TestSupport.Find<Button>(dialog, "btnOK").PerformClick();
            };
            fillSmtpDialog.Start();

            var result = await new EmailService().SendDiagnosticLogsAsync("support@lab.example");
            // The timer is disposed only after the send returns, so it keeps polling for as long
            // as the dialog may still appear.
            fillSmtpDialog.Dispose();

            Assert.Equal("Clipboard", result.Method);
            Assert.True(result.Success);
            string report = Clipboard.GetText();
            Assert.Contains("To: support@lab.example", report);
            Assert.Contains("a line for the report", report);
            Assert.Contains("IPv4: 198.51.100.2/24", report);
            // The log must record the SMTP failure that caused the fallback.
            Assert.Contains("SMTP sending failed", File.ReadAllText(Path.Combine(logDirectory, "syvonex.log")));
        }

        [Fact]
        public async Task SingleHostCallsReachTheGivenHost()
        {
            var config = TestSupport.LabConfig();
            var diagnostics = new NetworkDiagnostics(config);
            var tcp = new TcpPingService(config);
            var pings = new List<PingResult>();
            var tcpPings = new List<TcpPingResult>();

            Assert.True((await diagnostics.RunCustomPingAsync("google.com")).Success);
            Assert.True((await diagnostics.RunCustomTraceRouteAsync("google.com")).Success);
            // Sends two pings and collects each result through the callback.
            await diagnostics.StartContinuousPingAsync("203.0.113.1", 2, pings.Add);
            await tcp.StartContinuousTcpPingAsync("tcp-target.example", 80, 2, tcpPings.Add);
            // Port 80 accepts and port 81 refuses, which gives true then false below.
            var ports = await tcp.TestServicePortsAsync("tcp-target.example", new[] { 80, 81 });

            Assert.Equal(new[] { true, true }, pings.Select(p => p.Success));
            Assert.Equal(new[] { true, true }, tcpPings.Select(p => p.Success));
            Assert.Equal(new[] { true, false }, ports.Select(p => p.Success));
        }
    }
}
