/*
 * Runs a set of network checks (ICMP ping, traceroute, DNS, proxy, connectivity, TCP ping, STUN
 * and MTU) through one object and gathers their outputs into a single result record. The
 * constructor builds one instance of each service and passes the shared configuration to those
 * that take it. Every call logs through the process-wide Logger singleton. RunAllDiagnosticsAsync
 * starts the eight checks together on the thread pool, each storing into its own property of one
 * shared NetworkDiagnosticResult, then records timing and a success flag. The other public methods
 * call a single service directly without that wrapper, and GetSummary turns a finished result into
 * a short multi-line text report.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SyvoNex.Configuration;
using System.Net.NetworkInformation;

namespace SyvoNex.Services
{
    /// <summary>
    /// Comprehensive network diagnostics service.
    /// Combines all network testing capabilities into a unified interface.
    /// </summary>
    public class NetworkDiagnostics
    {
        private readonly AppConfig _config;
        private readonly Logger _logger;
        /// <summary>
        /// Each service field is created once in the constructor and reused by every later call, so
        /// overlapping calls on the same NetworkDiagnostics share these instances.
        /// </summary>
        private readonly PingService _pingService;
        private readonly TraceRouteService _traceRouteService;
        private readonly DnsService _dnsService;
        private readonly ProxyService _proxyService;
        private readonly ConnectivityService _connectivityService;
        private readonly TcpPingService _tcpPingService;
        private readonly StunService _stunService;
        private readonly MtuService _mtuService;

        /// <summary>
        /// Initialize network diagnostics service.
        /// </summary>
        /// <param name="config">Application configuration.</param>
        public NetworkDiagnostics(AppConfig config)
        {
            _config = config;
            _logger = Logger.Instance;
            _pingService = new PingService(config);
            _traceRouteService = new TraceRouteService(config);
            _dnsService = new DnsService(config);
            // ProxyService, ConnectivityService and StunService are built without the AppConfig,
            // so host lists and timeouts from the configuration are not handed to them here.
            _proxyService = new ProxyService();
            _connectivityService = new ConnectivityService();
            _tcpPingService = new TcpPingService(config);
            _stunService = new StunService();
            _mtuService = new MtuService(config);
        }

        /// <summary>
        /// Run comprehensive network diagnostics including ping and traceroute.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for long-running operations.</param>
        /// <returns>Combined diagnostic results.</returns>
        public async Task<NetworkDiagnosticResult> RunAllDiagnosticsAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo("Starting comprehensive network diagnostics");

            // The result is created before the try so every exit path returns this same object
            // with StartTime set, including cancellation and failure; properties whose task never
            // assigned them keep their defaults, which are empty arrays or null.
            var result = new NetworkDiagnosticResult
            {
                StartTime = DateTime.Now
            };

            try
            {
                // Checked once up front so that an already-cancelled token skips all eight tasks
                // and goes straight to the cancellation branch.
                cancellationToken.ThrowIfCancellationRequested();

                // Run all diagnostic tests in parallel for better performance
                _logger.LogInfo("Starting 8 diagnostic tests in parallel...");
                
                // WhenAll completes only after every task has finished. If any task faulted or was
                // cancelled, the await rethrows and a catch block below runs, but properties set
                // by tasks that did finish stay on result. Because the tasks run at once, their
                // log lines, banners included, can interleave.
                await Task.WhenAll(
                    Task.Run(async () => {
                        // The token is also passed to Task.Run, so a task that has not started
                        // when cancellation is requested ends as cancelled without running its
                        // body; this check covers a task that has already started.
                        cancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("           PING SERVICE STARTING");
                        _logger.LogInfo("===========================================");
                        // Each task writes a different property of result, so no two tasks assign
                        // the same member; the ping service checks the token before each
                        // configured host.
                        result.PingResults = await _pingService.PingAllConfiguredHostsAsync(cancellationToken);
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("           PING SERVICE COMPLETED");
                        _logger.LogInfo("===========================================");
                    }, cancellationToken),
                    
                    Task.Run(async () => {
                        cancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("        TRACE ROUTE SERVICE STARTING");
                        _logger.LogInfo("===========================================");
                        // The token is forwarded so traceroute can stop between hosts and between
                        // hops; cancellation inside it still propagates because TraceRouteAsync's
                        // catch filters out OperationCanceledException.
                        result.TraceRouteResults = await _traceRouteService.TraceRouteAllConfiguredHostsAsync(cancellationToken);
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("        TRACE ROUTE SERVICE COMPLETED");
                        _logger.LogInfo("===========================================");
                    }, cancellationToken),
                    
                    Task.Run(async () => {
                        cancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("           DNS SERVICE STARTING");
                        _logger.LogInfo("===========================================");
                        result.DnsResults = await _dnsService.PerformDnsDiagnosticsAsync(cancellationToken);
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("           DNS SERVICE COMPLETED");
                        _logger.LogInfo("===========================================");
                    }, cancellationToken),
                    
                    Task.Run(async () => {
                        cancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("          PROXY SERVICE STARTING");
                        _logger.LogInfo("===========================================");
                        // The proxy call takes no token, so once it starts it runs to completion
                        // even if the run is cancelled meanwhile.
                        result.ProxyResults = await _proxyService.PerformProxyDiagnosticsAsync();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("          PROXY SERVICE COMPLETED");
                        _logger.LogInfo("===========================================");
                    }, cancellationToken),
                    
                    Task.Run(async () => {
                        cancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("       CONNECTIVITY SERVICE STARTING");
                        _logger.LogInfo("===========================================");
                        // Like the proxy call, this receives no token; after it returns, its
                        // details are written to the log here.
                        result.ConnectivityResults = await _connectivityService.PerformConnectivityDiagnosticsAsync();
                        
                        // Log connectivity results in detailed format
                        if (result.ConnectivityResults != null)
                        {
                            // This block reads IpConfiguration, DefaultGateways, DhcpConfiguration
                            // and their members directly, so an exception raised while reading
                            // them faults this task and the whole run is reported as failed.
                            _logger.LogInfo("=== CONNECTIVITY DIAGNOSTIC RESULTS ===");
                            _logger.LogInfo($"Network Interfaces: {result.ConnectivityResults.IpConfiguration.Count}");
                            
                            foreach (var nic in result.ConnectivityResults.IpConfiguration)
                            {
                                _logger.LogInfo($"  {nic.Name}: {nic.Type}");
                                foreach (var ip in nic.Ipv4Addresses)
                                {
                                    _logger.LogInfo($"    IPv4: {ip.Address}/{ip.PrefixLength}");
                                }
                            }
                            
                            _logger.LogInfo($"Default Gateways: {result.ConnectivityResults.DefaultGateways.Count}");
                            foreach (var gw in result.ConnectivityResults.DefaultGateways)
                            {
                                _logger.LogInfo($"  {gw.Address} ({(gw.IsReachable ? "Reachable" : "Unreachable")})");
                            }
                            
                            _logger.LogInfo($"DHCP: {(result.ConnectivityResults.DhcpConfiguration.IsDhcpEnabled ? "Enabled" : "Disabled")}");
                            if (result.ConnectivityResults.DhcpConfiguration.IsDhcpEnabled)
                            {
                                // Servers are listed only when DHCP is enabled, joined with ", ".
                                _logger.LogInfo($"  Servers: {string.Join(", ", result.ConnectivityResults.DhcpConfiguration.DhcpServers)}");
                            }
                            
                            _logger.LogInfo("=== HOSTS FILE CONTENT ===");
                            // The hosts file text and the ipconfig output are each passed as one
                            // message, so the logger stamps a multi-line block with a single
                            // timestamp and level.
                            _logger.LogInfo(result.ConnectivityResults.HostsFileContent);
                            
                            _logger.LogInfo("=== IPCONFIG /ALL OUTPUT ===");
                            _logger.LogInfo(result.ConnectivityResults.IpConfigAllOutput);
                        }
                        
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("       CONNECTIVITY SERVICE COMPLETED");
                        _logger.LogInfo("===========================================");
                    }, cancellationToken),
                    
                    Task.Run(async () => {
                        cancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("         TCP PING SERVICE STARTING");
                        _logger.LogInfo("===========================================");
                        // The token is forwarded so the TCP ping service can observe cancellation
                        // while it runs.
                        result.TcpPingResults = await _tcpPingService.TcpPingConfiguredTargetsAsync(cancellationToken);
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("         TCP PING SERVICE COMPLETED");
                        _logger.LogInfo("===========================================");
                    }, cancellationToken),
                    
                    Task.Run(async () => {
                        cancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("           STUN SERVICE STARTING");
                        _logger.LogInfo("===========================================");
                        // The token is forwarded to the STUN analysis as well.
                        result.StunResults = await _stunService.PerformStunAnalysisAsync(cancellationToken);
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("           STUN SERVICE COMPLETED");
                        _logger.LogInfo("===========================================");
                    }, cancellationToken),
                    
                    Task.Run(async () => {
                        cancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("            MTU SERVICE STARTING");
                        _logger.LogInfo("===========================================");
                        // The token is forwarded to the MTU analysis, the last of the eight tasks.
                        result.MtuResults = await _mtuService.PerformMtuAnalysisAsync(cancellationToken);
                        _logger.LogInfo("===========================================");
                        _logger.LogInfo("            MTU SERVICE COMPLETED");
                        _logger.LogInfo("===========================================");
                    }, cancellationToken)
                );

                // Timing uses local DateTime.Now, so a clock change during the run shifts Duration
                // by the same amount.
                result.EndTime = DateTime.Now;
                result.Duration = result.EndTime - result.StartTime;
                // Success means only that all eight tasks finished without throwing; a service can
                // still report its own failure inside its result, which GetSummary shows per test.
                result.Success = true;

                // Duration is shown with two decimals; 12.3456 seconds logs as "12.35 seconds".
                _logger.LogSuccess($"Network diagnostics completed successfully in {result.Duration.TotalSeconds:F2} seconds");
            }
            catch (OperationCanceledException)
            {
                // Any OperationCanceledException lands here, including a TaskCanceledException
                // from a task cancelled before it started; the message is this fixed text whatever
                // triggered the cancellation.
                result.EndTime = DateTime.Now;
                result.Duration = result.EndTime - result.StartTime;
                result.Success = false;
                result.ErrorMessage = "Operation was cancelled by user";
                _logger.LogWarning("Network diagnostics cancelled by user");
            }
            catch (Exception ex)
            {
                // Only the message of the rethrown exception is kept; result still carries
                // whatever the finished tasks stored before the failure.
                result.EndTime = DateTime.Now;
                result.Duration = result.EndTime - result.StartTime;
                result.Success = false;
                result.ErrorMessage = ex.Message;
                _logger.LogError($"Network diagnostics failed: {ex.Message}");
            }

            // Both catch branches fall through to this return, so callers receive a result instead
            // of an exception and must check Success and ErrorMessage.
            return result;
        }

        /// <summary>
        /// Run ping diagnostics only.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Ping test results.</returns>
        public async Task<PingResult[]> RunPingDiagnosticsAsync(CancellationToken cancellationToken = default)
        {
            // Unlike RunAllDiagnosticsAsync, the single-test methods add no try/catch or timing,
            // so exceptions from the service reach the caller, including
            // OperationCanceledException when the ping loop sees a cancelled token.
            _logger.LogInfo("Running ping diagnostics");
            return await _pingService.PingAllConfiguredHostsAsync(cancellationToken);
        }

        /// <summary>
        /// Run traceroute diagnostics only.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Traceroute test results.</returns>
        public async Task<TraceRouteResult[]> RunTraceRouteDiagnosticsAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo("Running traceroute diagnostics");
            return await _traceRouteService.TraceRouteAllConfiguredHostsAsync(cancellationToken);
        }

        /// <summary>
        /// Run DNS diagnostics only.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>DNS test results.</returns>
        public async Task<DnsDiagnosticResult> RunDnsDiagnosticsAsync(CancellationToken cancellationToken = default)
        {
            // The token goes straight to the DNS service; any exception it throws is not caught
            // here.
            _logger.LogInfo("Running DNS diagnostics");
            return await _dnsService.PerformDnsDiagnosticsAsync(cancellationToken);
        }

        /// <summary>
        /// Run proxy diagnostics only.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Proxy test results.</returns>
        public async Task<ProxyDiagnosticResult> RunProxyDiagnosticsAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo("Running proxy diagnostics");
            // The cancellationToken parameter is accepted but not passed on, so this call cannot
            // be cancelled through it.
            return await _proxyService.PerformProxyDiagnosticsAsync();
        }

        /// <summary>
        /// Run connectivity diagnostics only.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Connectivity diagnostic results.</returns>
        public async Task<ConnectivityDiagnosticResult> RunConnectivityDiagnosticsAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo("Running connectivity diagnostics");
            // As with the proxy method, the token is not forwarded to the connectivity service.
            return await _connectivityService.PerformConnectivityDiagnosticsAsync();
        }

        /// <summary>
        /// Perform a single custom ping test.
        /// </summary>
        /// <param name="hostname">Hostname or IP address to ping.</param>
        /// <returns>Ping test result.</returns>
        public async Task<PingResult> RunCustomPingAsync(string hostname)
        {
            _logger.LogInfo($"Running custom ping test to {hostname}");
            // PingHostAsync catches its own exceptions and returns a failed PingResult with Status
            // "Exception", so an unreachable or invalid host shows up in the result instead of as
            // a thrown exception.
            return await _pingService.PingHostAsync(hostname);
        }

        /// <summary>
        /// Perform a single custom traceroute test.
        /// </summary>
        /// <param name="hostname">Hostname or IP address to trace.</param>
        /// <returns>Traceroute test result.</returns>
        public async Task<TraceRouteResult> RunCustomTraceRouteAsync(string hostname)
        {
            _logger.LogInfo($"Running custom traceroute test to {hostname}");
            // No token is passed, so TraceRouteAsync uses the default token and keeps probing
            // until the destination is matched or TraceRouteMaxHops hops have been sent.
            return await _traceRouteService.TraceRouteAsync(hostname);
        }

        /// <summary>
        /// Start continuous ping monitoring to specific hosts.
        /// </summary>
        /// <param name="hostname">Hostname or IP address to monitor.</param>
        /// <param name="count">Number of ping attempts.</param>
        /// <param name="onResult">Callback for each ping result.</param>
        public async Task StartContinuousPingAsync(string hostname, int count, Action<PingResult> onResult)
        {
            _logger.LogInfo($"Starting continuous ping monitoring to {hostname}");
            // Pings are sent one after another with a one-second pause between them and onResult
            // is invoked after each. For count 3 that is three pings and two pauses; a count of 0
            // or less sends none.
            await _pingService.StartContinuousPingAsync(hostname, count, onResult);
        }
    }

    /// <summary>
    /// Combined network diagnostic result including ping, traceroute, and DNS tests.
    /// </summary>
    public class NetworkDiagnosticResult
    {
        /// <summary>
        /// Test start time.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Test end time.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Total test duration.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Whether the entire test suite completed successfully.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Error message if the test suite failed.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Ping test results.
        /// </summary>
        public PingResult[] PingResults { get; set; } = new PingResult[0];

        /// <summary>
        /// Traceroute test results.
        /// </summary>
        public TraceRouteResult[] TraceRouteResults { get; set; } = new TraceRouteResult[0];

        /// <summary>
        /// DNS diagnostic results.
        /// </summary>
        public DnsDiagnosticResult DnsResults { get; set; }

        /// <summary>
        /// Proxy diagnostic results.
        /// </summary>
        public ProxyDiagnosticResult ProxyResults { get; set; }

        /// <summary>
        /// Connectivity diagnostic results.
        /// </summary>
        public ConnectivityDiagnosticResult ConnectivityResults { get; set; }

        /// <summary>
        /// TCP ping test results.
        /// </summary>
        public TcpPingResult[] TcpPingResults { get; set; } = new TcpPingResult[0];

        /// <summary>
        /// STUN diagnostic results.
        /// </summary>
        public StunResult StunResults { get; set; }

        /// <summary>
        /// MTU diagnostic results.
        /// </summary>
        public MtuResult MtuResults { get; set; }

        /// <summary>
        /// Get a summary string of all test results.
        /// </summary>
        /// <returns>Summary string.</returns>
        public string GetSummary()
        {
            // Lines are separated by a bare newline character; a Duration of 12.3456 seconds gives
            // a header ending "(12.35s)".
            var summary = $"Network Diagnostics Summary ({Duration.TotalSeconds:F2}s)\n";
            // "Failed" here covers cancellation as well as errors, since both leave Success false.
            summary += $"Status: {(Success ? "Completed Successfully" : "Failed")}\n\n";

            // Array sections are skipped when empty, which is their default if the run stopped
            // before that test stored anything; for example, three ping results with two successes
            // print "Ping Tests: 2/3 successful".
            if (PingResults.Length > 0)
            {
                int successfulPings = 0;
                foreach (var pingResult in PingResults)
                {
                    if (pingResult.Success)
                        successfulPings++;
                }
                summary += $"Ping Tests: {successfulPings}/{PingResults.Length} successful\n";
            }

            if (TraceRouteResults.Length > 0)
            {
                int successfulRoutes = 0;
                foreach (var traceResult in TraceRouteResults)
                {
                    if (traceResult.Success)
                        successfulRoutes++;
                }
                summary += $"Traceroute Tests: {successfulRoutes}/{TraceRouteResults.Length} successful\n";
            }

            // Single-object results print "Completed" only when their ErrorMessage is null and are
            // left out entirely when the property itself is null.
            if (DnsResults != null)
            {
                summary += $"DNS Tests: {(DnsResults.ErrorMessage == null ? "Completed" : "Failed")}\n";
            }

            if (ProxyResults != null)
            {
                summary += $"Proxy Tests: {(ProxyResults.ErrorMessage == null ? "Completed" : "Failed")}\n";
            }

            if (ConnectivityResults != null)
            {
                summary += $"Connectivity Tests: {(ConnectivityResults.ErrorMessage == null ? "Completed" : "Failed")}\n";
            }

            // TCP ping follows the same counting pattern as ping and traceroute, using each
            // entry's Success flag.
            if (TcpPingResults.Length > 0)
            {
                int successfulTcpPings = 0;
                foreach (var tcpResult in TcpPingResults)
                {
                    if (tcpResult.Success)
                        successfulTcpPings++;
                }
                summary += $"TCP Ping Tests: {successfulTcpPings}/{TcpPingResults.Length} successful\n";
            }

            if (StunResults != null)
            {
                summary += $"STUN Tests: {(StunResults.ErrorMessage == null ? "Completed" : "Failed")}\n";
            }

            if (MtuResults != null)
            {
                summary += $"MTU Tests: {(MtuResults.ErrorMessage == null ? "Completed" : "Failed")}\n";
            }
            
            return summary;
        }
    }
}
