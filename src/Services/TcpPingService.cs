/*
 * Checks whether a TCP connection to a host and port opens within a time limit, and how long the
 * attempt took. TcpPingAsync makes one attempt by racing the connect against a delay, and it
 * records the outcome in a TcpPingResult instead of throwing. The other three public methods call
 * it one target at a time: for configured "host:port" strings, for a fixed number of repeats, or
 * for a list of ports. Every outcome is logged through the shared Logger instance.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SyvoNex.Configuration;

namespace SyvoNex.Services
{
    public class TcpPingService
    {
        private readonly AppConfig _config;
        private readonly Logger _logger;

        /// <summary>
        /// The config is read only by TcpPingConfiguredTargetsAsync; the other methods take their
        /// targets as arguments.
        /// </summary>
        public TcpPingService(AppConfig config)
        {
            _config = config;
            _logger = Logger.Instance;
        }

        /// <summary>
        /// TCP Ping a specific hostname and port
        /// </summary>
        public async Task<TcpPingResult> TcpPingAsync(string hostname, int port, int timeoutMs = 5000)
        {
            _logger.LogNetwork("TCP PING", $"Starting TCP ping to {hostname}:{port}");
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            
            var result = new TcpPingResult
            {
                Hostname = hostname,
                Port = port,
                StartTime = DateTime.Now
            };

            try
            {
                using (var client = new TcpClient())
                {
                    // The connect and the delay run together, and WhenAny resumes when the first
                    // one finishes. If the delay wins, the connect task is not awaited any
                    // further, and leaving the using block disposes the client.
                    var connectTask = client.ConnectAsync(hostname, port);
                    var timeoutTask = Task.Delay(timeoutMs);
                    
                    var completedTask = await Task.WhenAny(connectTask, timeoutTask);
                    stopwatch.Stop();
                    
                    // This is the time until the first task finished, so a timeout reports about
                    // timeoutMs, for example roughly 5000 with the default.
                    result.ResponseTime = stopwatch.ElapsedMilliseconds;
                    
                    // A connect that finished first but faulted goes to the else branch, not the
                    // success branch.
                    if (completedTask == connectTask && !connectTask.IsFaulted)
                    {
                        result.Success = true;
                        result.Status = "Connected";
                        result.ErrorMessage = null;
                        
                        // The endpoint fields are filled only when the socket reports connected;
                        // otherwise LocalAddress stays null and LocalPort stays 0.
                        if (client.Connected)
                        {
                            // Get local endpoint info
                            if (client.Client.LocalEndPoint is IPEndPoint localEndPoint)
                            {
                                result.LocalAddress = localEndPoint.Address.ToString();
                                result.LocalPort = localEndPoint.Port;
                            }

                            // Get remote endpoint info
                            if (client.Client.RemoteEndPoint is IPEndPoint remoteEndPoint)
                            {
                                result.RemoteAddress = remoteEndPoint.Address.ToString();
                            }
                        }
                        
                        _logger.LogSuccess($"TCP ping to {hostname}:{port} successful - {result.ResponseTime}ms");
                    }
                    else
                    {
                        result.Success = false;
                        result.Status = "Timeout";
                        result.ErrorMessage = "Connection timeout";
                        
                        // Status starts as Timeout and becomes Failed only if the connect task has
                        // faulted by this check; the message then comes from the innermost
                        // exception.
                        if (connectTask.IsFaulted)
                        {
                            result.ErrorMessage = connectTask.Exception?.GetBaseException().Message ?? "Connection failed";
                            result.Status = "Failed";
                        }
                        
                        _logger.LogError($"TCP ping to {hostname}:{port} failed - {result.Status}: {result.ErrorMessage}");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception escaping the block above is stored in the result with Status
                // "Exception" instead of being rethrown, so callers get a result on this path too.
                stopwatch.Stop();
                result.ResponseTime = stopwatch.ElapsedMilliseconds;
                result.Success = false;
                result.Status = "Exception";
                result.ErrorMessage = ex.Message;
                
                _logger.LogError($"TCP ping to {hostname}:{port} failed with exception: {ex.Message}");
            }

            // EndTime and StartTime are wall-clock times, while ResponseTime comes from the
            // stopwatch.
            result.EndTime = DateTime.Now;
            return result;
        }

        /// <summary>
        /// TCP Ping all configured targets
        /// </summary>
        public async Task<TcpPingResult[]> TcpPingConfiguredTargetsAsync(CancellationToken cancellationToken = default)
        {
            // A null or empty target list gives an empty array, not an exception.
            if (_config.TcpPingTargets == null || _config.TcpPingTargets.Length == 0)
            {
                _logger.LogWarning("No TCP ping targets configured");
                return new TcpPingResult[0];
            }

            _logger.LogInfo($"Starting TCP ping to {_config.TcpPingTargets.Length} configured targets");
            var results = new System.Collections.Generic.List<TcpPingResult>();

            foreach (var target in _config.TcpPingTargets)
            {
                // This check sits outside the try, so a cancellation propagates to the caller and
                // drops the partial results; a ping already running is not cancelled.
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    // "db:5432" gives host db and port 5432, and "db" alone gives port 80. "db:x"
                    // makes int.Parse throw, which is caught below.
                    var parts = target.Split(':');
                    string hostname = parts[0];
                    int port = parts.Length > 1 ? int.Parse(parts[1]) : 80; // Default to port 80 if not specified
                    
                    var result = await TcpPingAsync(hostname, port);
                    results.Add(result);
                }
                catch (Exception ex)
                {
                    _logger.LogError($"Invalid TCP target '{target}': {ex.Message}");
                    // A bad entry still adds one result, so the array has one result per
                    // configured entry, in order. Hostname holds the whole raw string, Port is 0,
                    // and the times are left at their defaults.
                    results.Add(new TcpPingResult
                    {
                        Hostname = target,
                        Port = 0,
                        Success = false,
                        Status = "Invalid Target",
                        ErrorMessage = ex.Message
                    });
                }
            }

            int successful = 0;
            foreach (var r in results)
            {
                if (r.Success) successful++;
            }
            _logger.LogInfo($"TCP ping completed: {successful}/{results.Count} successful");
            
            return results.ToArray();
        }

        /// <summary>
        /// Continuous TCP ping with custom interval
        /// </summary>
        public async Task StartContinuousTcpPingAsync(string hostname, int port, int count, 
            Action<TcpPingResult> onResult)
        {
            _logger.LogInfo($"Starting continuous TCP ping to {hostname}:{port} ({count} attempts)");

            // If count is 0 or less, no ping is sent, but both log lines are still written. A
            // count of 3 gives three pings with two one-second pauses, each ping using the default
            // 5000 ms timeout.
            for (int i = 0; i < count; i++)
            {
                var result = await TcpPingAsync(hostname, port);
                // onResult may be null; the ping still runs and is logged.
                onResult?.Invoke(result);

                if (i < count - 1) // Don't wait after the last ping
                {
                    await Task.Delay(1000); // 1 second between pings
                }
            }

            _logger.LogInfo($"Continuous TCP ping to {hostname}:{port} completed");
        }

        /// <summary>
        /// TCP Ping specific services
        /// </summary>
        public async Task<TcpPingResult[]> TestServicePortsAsync(string hostname, int[] ports)
        {
            _logger.LogInfo($"Testing specific service ports on {hostname}");
            var results = new System.Collections.Generic.List<TcpPingResult>();

            // Ports are tried one after another with the default timeout, so waits add up: four
            // ports that all time out take about 20 seconds. An empty array returns an empty
            // result.
            foreach (var port in ports)
            {
                var result = await TcpPingAsync(hostname, port);
                results.Add(result);
            }

            return results.ToArray();
        }
    }

    /// <summary>
    /// Result of a TCP Ping operation
    /// </summary>
    public class TcpPingResult
    {
        public string Hostname { get; set; }
        public int Port { get; set; }
        public bool Success { get; set; }
        /// <summary>
        /// Milliseconds measured by the stopwatch; it is 0 for invalid-target entries, which never
        /// reach TcpPingAsync.
        /// </summary>
        public long ResponseTime { get; set; }
        public string Status { get; set; }
        public string ErrorMessage { get; set; }
        public string LocalAddress { get; set; }
        public int LocalPort { get; set; }
        public string RemoteAddress { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>
        /// A success line shows the local endpoint, which may be empty if it was not captured; a
        /// failure line shows Status and ErrorMessage instead.
        /// </summary>
        public override string ToString()
        {
            if (Success)
            {
                return $"TCP {Hostname}:{Port} - Connected ({ResponseTime}ms) - Local: {LocalAddress}:{LocalPort}";
            }
            else
            {
                return $"TCP {Hostname}:{Port} - {Status} - {ErrorMessage}";
            }
        }
    }
}
