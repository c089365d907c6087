/*
 * Measures the largest IPv4 packet that can leave each active network interface without
 * fragmentation, then reduces the per-interface figures to one recommended MTU.
 * PerformMtuAnalysisAsync first lists the candidate interfaces. For each one it looks up the IPv4
 * gateway and walks a descending ladder of packet sizes, pinging the gateway and the configured
 * targets with the don't-fragment flag set. The first size that every target answers becomes that
 * interface's working MTU, and the smallest working value across interfaces becomes the overall
 * optimum. Interfaces are probed one after another, and cancellation is let through every catch so
 * the caller sees it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using SyvoNex.Configuration;

namespace SyvoNex.Services
{
    /// <summary>
    /// Holds only the configuration and the shared logger; each analysis call builds fresh result
    /// objects, so one instance can be reused for repeated runs.
    /// </summary>
    public class MtuService
    {
        /// <summary>
        /// Supplies MtuTestTargets, the extra hosts pinged after each interface's gateway at every
        /// ladder size.
        /// </summary>
        private readonly AppConfig _config;
        private readonly Logger _logger;

        public MtuService(AppConfig config)
        {
            _config = config;
            _logger = Logger.Instance;
        }

        /// <summary>
        /// Returns a result object unless cancelled: ordinary exceptions become Success = false
        /// with the message, while OperationCanceledException passes the catch filter to the
        /// caller. Interfaces are tested in sequence, so total time grows with interfaces × sizes
        /// tried × targets, and each ping can wait up to three seconds.
        /// </summary>
        public async Task<MtuResult> PerformMtuAnalysisAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo("Starting MTU analysis");
            
            var result = new MtuResult
            {
                StartTime = DateTime.Now
            };

            try
            {
                // Get network interfaces
                result.NetworkInterfaces = GetNetworkInterfaces();
                // Replaces the list from MtuResult's initializer so each run starts empty.
                result.MtuTests = new List<MtuTestResult>();

                // Test MTU for each interface
                foreach (var iface in result.NetworkInterfaces)
                {
                    // A failing interface does not stop the loop, because TestMtuForInterfaceAsync
                    // reports its own errors in the returned MtuTestResult; only cancellation
                    // escapes it.
                    var mtuResult = await TestMtuForInterfaceAsync(iface, cancellationToken);
                    result.MtuTests.Add(mtuResult);
                }

                // Find optimal MTU
                result.OptimalMtu = FindOptimalMtu(result.MtuTests);
                
                result.Success = true;
                result.EndTime = DateTime.Now;
                _logger.LogSuccess($"MTU analysis completed - Optimal MTU: {result.OptimalMtu}");
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                result.Success = false;
                result.ErrorMessage = ex.Message;
                result.EndTime = DateTime.Now;
                _logger.LogError($"MTU analysis failed: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// Success here means the probing ran, not that a size worked: an interface where nothing
        /// got through still reports Success = true with MaxWorkingMtu 0. Only a missing gateway or
        /// a caught exception yields Success = false.
        /// </summary>
        private async Task<MtuTestResult> TestMtuForInterfaceAsync(NetworkInterfaceInfo iface, CancellationToken cancellationToken)
        {
            var result = new MtuTestResult
            {
                InterfaceName = iface.Name,
                InterfaceDescription = iface.Description,
                StartTime = DateTime.Now
            };

            try
            {
                _logger.LogInfo($"Testing MTU for interface: {iface.Name}");
                
                // The gateway lookup accepts only interfaces whose status is Up, so an interface
                // listed as Dormant or Unknown finds no gateway and ends in the early return
                // below.
                var gateway = GetDefaultGatewayForInterface(iface.Name);
                
                if (gateway == null)
                {
                    result.Success = false;
                    result.ErrorMessage = "No default gateway found for this interface";
                    return result;
                }

                // Test to multiple targets for better accuracy
                var testTargets = new[] { gateway }.Concat(_config.MtuTestTargets).ToArray();
                
                // MTU sizes to test (from largest to smallest)
                var mtuSizes = new[] { 
                    1500, 1492, 1472, 1454, 1436, 1418, 1400, 1382, 1364, 1346, 1328, 1310, 1292, 1274, 1256, 1238, 1220, 1202, 1184, 1166, 1148, 1130, 1112, 1094, 1076, 1058, 1040, 1022, 1004, 986, 968, 950, 932, 914, 896, 878, 860, 842, 824, 806, 788, 770, 752, 734, 716, 698, 680, 662, 644, 626, 608, 590, 572, 554, 536, 518, 500, 482, 464, 446, 428, 410, 392, 374, 356, 338, 320, 302, 284, 266, 248, 230, 212, 194, 176, 158, 140, 122, 104, 86, 68, 50, 32, 28
                };
                
                // Both stay 0 until set: workingMtu is the first size all targets answer, and
                // failedMtu ends as the last size that failed before it, which is the next larger
                // ladder step. Example: 1500 fails and 1492 works, giving 1492 and 1500; if 1500
                // works at once, failedMtu stays 0; if nothing works, they end as 0 and 28.
                int workingMtu = 0;
                int failedMtu = 0;
                
                foreach (var mtu in mtuSizes)
                {
                    // Cancellation is observed only here, between sizes, so a request may wait for
                    // the current size's pings to finish or time out.
                    cancellationToken.ThrowIfCancellationRequested();
                    bool mtuWorks = true;
                    
                    // The gateway comes first, then the configured targets; the break on the first
                    // failure means later targets are not pinged at that size.
                    foreach (var target in testTargets)
                    {
                        var success = await TestMtuSizeAsync(target, mtu);
                        if (!success)
                        {
                            mtuWorks = false;
                            _logger.LogDebug($"MTU {mtu} failed for {iface.Name} to {target}");
                            break;
                        }
                    }
                    
                    if (mtuWorks)
                    {
                        workingMtu = mtu;
                        _logger.LogDebug($"MTU {mtu} works for {iface.Name} to all targets");
                        // Because the ladder descends, the first passing size is the largest that
                        // works, and smaller sizes are never tried.
                        break;
                    }
                    else
                    {
                        failedMtu = mtu;
                        _logger.LogDebug($"MTU {mtu} failed for {iface.Name}");
                    }
                }
                
                result.Success = true;
                result.MaxWorkingMtu = workingMtu;
                result.FirstFailingMtu = failedMtu;
                // When no size worked, 1500 is recommended rather than 0.
                result.RecommendedMtu = workingMtu > 0 ? workingMtu : 1500;
                result.TestTargets = testTargets;
                _logger.LogSuccess($"MTU test for {iface.Name} completed - Max working: {workingMtu}, First failing: {failedMtu}");
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                result.Success = false;
                result.ErrorMessage = ex.Message;
                _logger.LogError($"MTU test for {iface.Name} failed: {ex.Message}");
            }

            // Stamped on both the success path and the caught-exception path.
            result.EndTime = DateTime.Now;
            return result;
        }

        /// <summary>
        /// Sends one ICMP echo whose IP packet is exactly mtu bytes and reports whether it was
        /// answered. Any exception, timeout or non-success status becomes false, so callers cannot
        /// tell an unreachable target from a packet that was too large.
        /// </summary>
        private async Task<bool> TestMtuSizeAsync(string ipAddress, int mtu)
        {
            try
            {
                using (var ping = new Ping())
                {
                    // Create packet with specific size
                    var packetSize = mtu - 28; // IP header (20) + ICMP header (8)
                    // Guards the smallest ladder step: mtu 28 gives a zero-byte payload and counts
                    // as failed without sending a ping.
                    if (packetSize <= 0) return false;
                    
                    var data = new byte[packetSize];
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Fills the payload with a repeating 0..255 byte pattern; for example, the
                        // 1472-byte payload for mtu 1500 holds five full cycles plus 192 bytes.
                        data[i] = (byte)(i % 256);
                    }
                    
                    // Send packet, not to be fragmented, with 3 second timeout
                    var reply = await Task.Run(() => ping.Send(ipAddress, 3000, data, new PingOptions { DontFragment = true }));
                    // Ping.Send is synchronous, so the Task.Run above keeps the 3000 ms wait off
                    // the caller's thread. With DontFragment set, an oversize packet is not split
                    // and shows up as a non-success status or a timeout.
                    return reply.Status == IPStatus.Success;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds NetworkInterfaceInfo entries for interfaces that are Up, Dormant or Unknown and
        /// not loopback, preferring Ethernet and Wi-Fi types. On an exception it logs and returns
        /// whatever entries were added before the failure, possibly none.
        /// </summary>
        private List<NetworkInterfaceInfo> GetNetworkInterfaces()
        {
            var result = new List<NetworkInterfaceInfo>();
            
            try
            {
                // Get active, non-loopback network interfaces
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up || 
                                 ni.OperationalStatus == OperationalStatus.Dormant ||
                                 ni.OperationalStatus == OperationalStatus.Unknown)
                    .Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                // Prefer Ethernet and WiFi interfaces
                var priorityInterfaces = networkInterfaces.Where(ni => 
                    ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                    ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    ni.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet ||
                    ni.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT ||
                    ni.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx);

                // If no priority interfaces found, use all active interfaces
                if (!priorityInterfaces.Any())
                {
                    _logger.LogInfo("No specific network interfaces found, including all active interfaces");
                    // Repeats the same status and loopback filter used for networkInterfaces, so
                    // the fallback is the whole active non-loopback set.
                    priorityInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(ni => ni.OperationalStatus == OperationalStatus.Up || 
                                     ni.OperationalStatus == OperationalStatus.Dormant ||
                                     ni.OperationalStatus == OperationalStatus.Unknown)
                        .Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                }
                
                // These queries are deferred LINQ, so Any, Count and the foreach below each
                // enumerate GetAllNetworkInterfaces afresh.
                _logger.LogInfo($"Found {priorityInterfaces.Count()} network interfaces to test");
                
                foreach (var networkInterface in priorityInterfaces)
                {
                    _logger.LogInfo($"Testing interface: {networkInterface.Name} ({networkInterface.NetworkInterfaceType}) - Status: {networkInterface.OperationalStatus}");
                    
                    var ipProperties = networkInterface.GetIPProperties();
                    var info = new NetworkInterfaceInfo
                    {
                        Name = networkInterface.Name,
                        Description = networkInterface.Description,
                        Type = networkInterface.NetworkInterfaceType.ToString(),
                        Status = networkInterface.OperationalStatus.ToString(),
                        Speed = networkInterface.Speed,
                        MacAddress = networkInterface.GetPhysicalAddress().ToString()
                    };

                    // Get IPv4 addresses
                    foreach (var ip in ipProperties.UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            // IPv4Mask is read with ?. so a missing mask is stored as null instead
                            // of throwing; IPv6 addresses are skipped by the check above.
                            info.Ipv4Addresses.Add(new IpAddressInfo
                            {
                                Address = ip.Address.ToString(),
                                SubnetMask = ip.IPv4Mask?.ToString(),
                                PrefixLength = ip.GetPrefixLength()
                            });
                        }
                    }

                    // Include interface regardless of IP addresses for testing
                    result.Add(info);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to get network interfaces: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// Returns the first IPv4 gateway of the Up, non-loopback interface whose Name matches
        /// exactly. Returns null when no interface matches, when it has only IPv6 gateways, or when
        /// enumeration throws.
        /// </summary>
        private string GetDefaultGatewayForInterface(string interfaceName)
        {
            try
            {
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up)
                    .Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Where(ni => ni.Name == interfaceName);

                foreach (var networkInterface in networkInterfaces)
                {
                    var ipProperties = networkInterface.GetIPProperties();
                    foreach (var gateway in ipProperties.GatewayAddresses)
                    {
                        if (gateway.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            return gateway.Address.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to get default gateway for {interfaceName}: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Interfaces that failed, or found no working size (MaxWorkingMtu 0), are excluded so they
        /// cannot drag the result to 0. For example, working sizes 1500 and 1472 give 1472.
        /// </summary>
        private int FindOptimalMtu(List<MtuTestResult> mtuTests)
        {
            // Find the smallest working MTU across all interfaces (most restrictive)
            var successfulTests = mtuTests.Where(t => t.Success && t.MaxWorkingMtu > 0).ToList();
            
            if (successfulTests.Count == 0)
            {
                return 1500; // Default to standard Ethernet MTU
            }
            
            return successfulTests.Min(t => t.MaxWorkingMtu);
        }
    }

    // MTU result models
    public class MtuResult
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// The minimum of the interfaces' working sizes, or 1500 when none found one.
        /// </summary>
        public int OptimalMtu { get; set; }
        public List<NetworkInterfaceInfo> NetworkInterfaces { get; set; } = new List<NetworkInterfaceInfo>();
        public List<MtuTestResult> MtuTests { get; set; } = new List<MtuTestResult>();
    }

    /// <summary>
    /// One interface's probe outcome, filled by TestMtuForInterfaceAsync and read by
    /// FindOptimalMtu.
    /// </summary>
    public class MtuTestResult
    {
        public string InterfaceName { get; set; }
        public string InterfaceDescription { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// The largest ladder size answered by every target; 0 if none was.
        /// </summary>
        public int MaxWorkingMtu { get; set; }
        /// <summary>
        /// The failing ladder step just above MaxWorkingMtu: 0 if the first size worked, 28 if none
        /// did.
        /// </summary>
        public int FirstFailingMtu { get; set; }
        public int RecommendedMtu { get; set; }
        /// <summary>
        /// The gateway first, then the configured targets, in the order they were pinged; set only
        /// when probing completed.
        /// </summary>
        public string[] TestTargets { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
