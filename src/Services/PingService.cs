using System;
using System.Threading;
using System.Threading.Tasks;
using SyvoNex.Configuration;
using System.Net.NetworkInformation;

namespace SyvoNex.Services
{
    /// <summary>
    /// Ping service for network connectivity testing.
    /// Implements ICMP ping functionality with configurable parameters.
    /// </summary>
    public class PingService
    {
        private readonly AppConfig _config;
        private readonly Logger _logger;

        /// <summary>
        /// Initialize ping service with configuration.
        /// </summary>
        /// <param name="config">Application configuration.</param>
        public PingService(AppConfig config)
        {
            _config = config;
            _logger = Logger.Instance;
        }

        /// <summary>
        /// Perform a single ping test to the specified host.
        /// </summary>
        /// <param name="hostname">Hostname or IP address to ping.</param>
        /// <returns>Ping test result.</returns>
        public async Task<PingResult> PingHostAsync(string hostname)
        {
            _logger.LogNetwork("PING", $"Starting ping to {hostname}");

            try
            {
                // The await sits inside the using block, so the Ping is disposed only after Send
                // completes. Send is synchronous and runs on a pool thread, with
                // _config.PingTimeout as its timeout in milliseconds.
                using (var ping = new Ping())
                {
                    // Perform ping with timeout
                    var reply = await Task.Run(() => ping.Send(hostname, _config.PingTimeout));

                    // Reply.Address can be null when no host answered, so Address falls back to
                    // "Unknown".
                    var result = new PingResult
                    {
                        Hostname = hostname,
                        Success = reply.Status == IPStatus.Success,
                        RoundTripTime = reply.RoundtripTime,
                        Status = reply.Status.ToString(),
                        Address = reply.Address?.ToString() ?? "Unknown"
                    };

                    if (result.Success)
                    {
                        _logger.LogSuccess($"Ping to {hostname} successful - {result.RoundTripTime}ms");
                    }
                    else
                    {
                        _logger.LogError($"Ping to {hostname} failed - {result.Status}");
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an unresolvable hostname, becomes a failed result with
                // Status "Exception" instead of propagating.
                _logger.LogError($"Ping to {hostname} failed with exception: {ex.Message}");
                
                return new PingResult
                {
                    Hostname = hostname,
                    Success = false,
                    RoundTripTime = 0,
                    Status = "Exception",
                    Address = "Unknown",
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Perform ping tests to all configured hosts.
        /// </summary>
        /// <returns>Array of ping test results.</returns>
        public async Task<PingResult[]> PingAllConfiguredHostsAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo($"Starting ping tests to {_config.PingHosts.Length} configured hosts");

            // Hosts are pinged one after another, and results[i] always belongs to PingHosts[i].
            // Cancellation is checked only between hosts, so a ping in flight runs until reply or
            // timeout. If cancelled, the exception propagates and the partial array is discarded.
            var results = new PingResult[_config.PingHosts.Length];

            for (int i = 0; i < _config.PingHosts.Length; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                results[i] = await PingHostAsync(_config.PingHosts[i]);
            }

            var successfulPings = 0;
            foreach (var result in results)
            {
                if (result.Success)
                    successfulPings++;
            }
            
            _logger.LogInfo($"Ping tests completed: {successfulPings}/{results.Length} successful");

            return results;
        }

        /// <summary>
        /// Start continuous ping monitoring to a specific host.
        /// </summary>
        /// <param name="hostname">Host to monitor.</param>
        /// <param name="count">Number of ping attempts.</param>
        /// <param name="onResult">Callback for each ping result.</param>
        public async Task StartContinuousPingAsync(string hostname, int count, Action<PingResult> onResult)
        {
            _logger.LogInfo($"Starting continuous ping to {hostname} ({count} packets)");

            // A count of zero or less sends nothing. onResult may be null. The pause takes no
            // token and is skipped after the last ping, so the method returns as soon as that
            // reply arrives.
            for (int i = 0; i < count; i++)
            {
                var result = await PingHostAsync(hostname);
                onResult?.Invoke(result);

                // Wait between pings (except for the last one)
                if (i < count - 1)
                {
                    await Task.Delay(1000); // 1 second between pings
                }
            }

            _logger.LogInfo($"Continuous ping to {hostname} completed");
        }
    }

    /// <summary>
    /// Ping test result.
    /// </summary>
    public class PingResult
    {
        /// <summary>
        /// Hostname or IP address that was pinged.
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        /// Whether the ping was successful.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Round-trip time in milliseconds.
        /// </summary>
        public long RoundTripTime { get; set; }

        /// <summary>
        /// Ping status as returned by the system.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// IP address of the target.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Error message if the ping failed.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Get formatted ping result string.
        /// </summary>
        /// <returns>Formatted ping result.</returns>
        public override string ToString()
        {
            if (Success)
            {
                return $"Reply from {Address}: time={RoundTripTime}ms";
            }
            else
            {
                return $"Ping failed to {Hostname}: {Status}";
            }
        }
    }
}
