using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SyvoNex.Configuration;
using System.Net.NetworkInformation;

namespace SyvoNex.Services
{
    /// <summary>
    /// Trace route service for network path analysis.
    /// Implements ICMP traceroute functionality.
    /// </summary>
    public class TraceRouteService
    {
        private readonly AppConfig _config;
        private readonly Logger _logger;

        /// <summary>
        /// Initialize trace route service with configuration.
        /// </summary>
        /// <param name="config">Application configuration.</param>
        public TraceRouteService(AppConfig config)
        {
            _config = config;
            _logger = Logger.Instance;
        }

        /// <summary>
        /// Perform traceroute to the specified host.
        /// </summary>
        /// <param name="hostname">Hostname or IP address to trace.</param>
        /// <returns>Trace route result.</returns>
        public async Task<TraceRouteResult> TraceRouteAsync(string hostname, CancellationToken cancellationToken = default)
        {
            _logger.LogNetwork("TRACEROUTE", $"Starting traceroute to {hostname}");

            var hops = new List<TraceRouteHop>();
            var destinationReached = false;

            try
            {
                // Perform traceroute by sending packets with increasing TTL
                for (int ttl = 1; ttl <= _config.TraceRouteMaxHops && !destinationReached; ttl++)
                {
                    // Each iteration sends one echo with TTL equal to the hop number, from 1 up to
                    // TraceRouteMaxHops, and the loop stops early once the destination answers.
                    // Cancellation is checked here and in the delay below; a hop already being
                    // sent runs to its timeout.
                    cancellationToken.ThrowIfCancellationRequested();

                    // TraceHopAsync catches its own exceptions, so a failed hop is recorded as "*"
                    // and the trace continues with the next TTL.
                    var hop = await TraceHopAsync(hostname, ttl);
                    hops.Add(hop);

                    _logger.LogDebug($"Hop {ttl}: {hop}");

                    // Check if we've reached the destination
                    if (hop.Success && hop.Address != null)
                    {
                        // TtlExpired replies also count as successful hops, so the address
                        // comparison is what identifies the destination. A literal match covers IP
                        // input. Otherwise the name is resolved again on each successful hop, and
                        // a failed lookup falls back to comparing against the name itself.
                        if (hop.Address.Equals(hostname, StringComparison.OrdinalIgnoreCase) ||
                            (await ResolveHostnameAsync(hostname)).Contains(hop.Address))
                        {
                            destinationReached = true;
                            _logger.LogSuccess($"Traceroute to {hostname} completed at hop {ttl}");
                        }
                    }

                    // Small delay between hops
                    await Task.Delay(TimeSpan.FromMilliseconds(100), cancellationToken);
                }

                // Success means the destination was reached. TotalHops equals the number of TTLs
                // tried, including unanswered ones.
                var result = new TraceRouteResult
                {
                    Hostname = hostname,
                    Hops = hops,
                    Success = destinationReached,
                    TotalHops = hops.Count
                };

                if (destinationReached)
                {
                    _logger.LogSuccess($"Traceroute to {hostname} successful - {hops.Count} hops");
                }
                else
                {
                    _logger.LogWarning($"Traceroute to {hostname} incomplete - {hops.Count} hops (max reached)");
                }

                return result;
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // The when filter lets OperationCanceledException propagate to the caller. Other
                // errors return the hops gathered so far together with the message.
                _logger.LogError($"Traceroute to {hostname} failed with exception: {ex.Message}");
                
                return new TraceRouteResult
                {
                    Hostname = hostname,
                    Hops = hops,
                    Success = false,
                    TotalHops = hops.Count,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Trace route to a specific hop (TTL).
        /// </summary>
        /// <param name="hostname">Target hostname.</param>
        /// <param name="ttl">Time To Live value (hop number).</param>
        /// <returns>Hop result.</returns>
        private async Task<TraceRouteHop> TraceHopAsync(string hostname, int ttl)
        {
            try
            {
                using (var ping = new Ping())
                {
                    // Routers where the TTL runs out answer with TtlExpired and their own address,
                    // which is why that status counts as a successful hop. The 32-byte zero
                    // payload is sent with don't-fragment set.
                    var options = new PingOptions(ttl, true);
                    // Worst case per trace is TraceRouteMaxHops times (PingTimeout plus the 100 ms
                    // pause); for example, 30 hops at 1000 ms is about 33 s.
                    var reply = await Task.Run(() => ping.Send(hostname, _config.PingTimeout, new byte[32], options));

                    return new TraceRouteHop
                    {
                        HopNumber = ttl,
                        Success = reply.Status == IPStatus.Success || reply.Status == IPStatus.TtlExpired,
                        Address = reply.Address?.ToString() ?? "*",
                        RoundTripTime = reply.RoundtripTime,
                        Status = reply.Status.ToString()
                    };
                }
            }
            catch (Exception ex)
            {
                return new TraceRouteHop
                {
                    HopNumber = ttl,
                    Success = false,
                    Address = "*",
                    RoundTripTime = 0,
                    Status = "Exception",
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Resolve hostname to its IP addresses.
        /// </summary>
        /// <param name="hostname">Hostname to resolve.</param>
        /// <returns>IP addresses.</returns>
        private async Task<string[]> ResolveHostnameAsync(string hostname)
        {
            try
            {
                var addresses = await System.Net.Dns.GetHostAddressesAsync(hostname);
                // An empty address list or a failed lookup yields the hostname itself, so the
                // destination check degrades to a plain string comparison.
                return addresses.Length > 0 ? addresses.Select(a => a.ToString()).ToArray() : new[] { hostname };
            }
            catch
            {
                return new[] { hostname };
            }
        }

        /// <summary>
        /// Perform traceroute to all configured hosts.
        /// </summary>
        /// <returns>Array of traceroute results.</returns>
        public async Task<TraceRouteResult[]> TraceRouteAllConfiguredHostsAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo($"Starting traceroute tests to {_config.TraceRouteHosts.Length} configured hosts");

            // Hosts are traced one after another with the token forwarded, so cancelling takes
            // effect at the next hop rather than the next host.
            var results = new TraceRouteResult[_config.TraceRouteHosts.Length];

            for (int i = 0; i < _config.TraceRouteHosts.Length; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                results[i] = await TraceRouteAsync(_config.TraceRouteHosts[i], cancellationToken);
            }

            var successfulRoutes = 0;
            foreach (var result in results)
            {
                if (result.Success)
                    successfulRoutes++;
            }
            
            _logger.LogInfo($"Traceroute tests completed: {successfulRoutes}/{results.Length} successful");

            return results;
        }
    }

    /// <summary>
    /// Individual hop in a traceroute.
    /// </summary>
    public class TraceRouteHop
    {
        /// <summary>
        /// Hop number (TTL value).
        /// </summary>
        public int HopNumber { get; set; }

        /// <summary>
        /// Whether this hop was successful.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// IP address of the hop (may be "*" if not responding).
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Round-trip time in milliseconds.
        /// </summary>
        public long RoundTripTime { get; set; }

        /// <summary>
        /// Status code as returned by the system.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Error message if the hop failed.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Get formatted hop result string.
        /// </summary>
        /// <returns>Formatted hop result.</returns>
        public override string ToString()
        {
            if (Success)
            {
                // Hop number is right-aligned to 2 characters and the address left-aligned to 15,
                // the longest dotted IPv4 form. Longer IPv6 addresses are not truncated and push
                // the columns right.
                return $"{HopNumber,2}  {Address,-15}  {RoundTripTime,4}ms";
            }
            else
            {
                return $"{HopNumber,2}  {Address,-15}  *";
            }
        }
    }

    /// <summary>
    /// Complete traceroute test result.
    /// </summary>
    public class TraceRouteResult
    {
        /// <summary>
        /// Destination hostname or IP address.
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        /// List of hops in the path.
        /// </summary>
        public List<TraceRouteHop> Hops { get; set; }

        /// <summary>
        /// Whether the traceroute was successful (reached destination).
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Total number of hops traversed.
        /// </summary>
        public int TotalHops { get; set; }

        /// <summary>
        /// Error message if the traceroute failed.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Get formatted traceroute summary.
        /// </summary>
        /// <returns>Formatted traceroute summary.</returns>
        public override string ToString()
        {
            if (Success)
            {
                return $"Traceroute to {Hostname} completed successfully ({TotalHops} hops)";
            }
            else
            {
                return $"Traceroute to {Hostname} failed ({TotalHops} hops)";
            }
        }
    }
}
