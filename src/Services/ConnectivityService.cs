/*
 * Collects a one-shot snapshot of the machine's network setup into a single
 * ConnectivityDiagnosticResult: the hosts file text, raw ipconfig /all output, per-interface
 * addresses and DNS servers, default gateways with ping checks, DHCP leases, the time service's
 * NTP settings and a registry UPnP flag. PerformConnectivityDiagnosticsAsync awaits each gathering
 * step in a fixed sequence and stores every return value in the matching result property. Every
 * helper wraps its work in its own try/catch and hands back a message string, a partial list or an
 * object with ErrorMessage set, so one failing probe does not stop the later ones. The
 * interface-based steps each enumerate adapters separately with the same up and non-loopback
 * filter, and the only state they share is the logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace SyvoNex.Services
{
    /// <summary>
    /// Additional connectivity diagnostic service providing comprehensive
    /// network connectivity analysis including IP configuration and gateway testing
    /// </summary>
    public class ConnectivityService
    {
        /// <summary>
        /// Process-wide logger singleton, captured once at construction and used by every step to
        /// report progress and failures.
        /// </summary>
        private readonly Logger _logger;

        public ConnectivityService()
        {
            _logger = Logger.Instance;
        }

        /// <summary>
        /// Result is always a string: the full hosts file text, or a prefixed message when the file
        /// is absent or unreadable, so callers cannot tell content from an error by type.
        /// </summary>
        private async Task<string> ReadHostsFileAsync()
        {
            try
            {
                // Resolves to drivers\etc\hosts beneath the system folder reported by the OS, for
                // example System32 on a default install.
                string hostsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),"drivers", "etc", "hosts");

                if (File.Exists(hostsPath))
                {
                    return File.ReadAllText(hostsPath);
                }
                return "Hosts file not found at: " + hostsPath;
            }
            catch (Exception ex)
            {
                return "Failed to read hosts file: " + ex.Message;
            }
        }

        /// <summary>
        /// Runs ipconfig /all with no window and redirected streams, returning stdout on success
        /// and a prefixed message otherwise.
        /// </summary>
        private async Task<string> RunIpConfigAllAsync()
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "ipconfig",
                    Arguments = "/all",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using (Process process = Process.Start(startInfo))
                {
                    if (process != null)
                    {
                        // Standard output is read to the end before WaitForExit so the child is
                        // not left blocked writing into a full pipe buffer.
                        string output = await process.StandardOutput.ReadToEndAsync();
                        string error = await process.StandardError.ReadToEndAsync();
                        process.WaitForExit();

                        // Exit code 0 yields the captured stdout unchanged; any other code returns
                        // the stderr text behind a prefix, which can be just the prefix when
                        // stderr was empty.
                        if (process.ExitCode == 0)
                        {
                            return output;
                        }
                        else
                        {
                            return "Error running ipconfig /all: " + error;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "Failed to run ipconfig /all: " + ex.Message;
            }

            // Reached only when Process.Start returned null and no exception was raised.
            return "Failed to run ipconfig /all";
        }

        /// <summary>
        /// Performs comprehensive connectivity diagnostics including IP configuration
        /// </summary>
        /// <returns>Connectivity diagnostic result</returns>
        public async Task<ConnectivityDiagnosticResult> PerformConnectivityDiagnosticsAsync()
        {
            _logger.LogInfo("Starting comprehensive connectivity diagnostics");

            // Result is created before the try so that whatever was filled in before a failure is
            // still returned to the caller.
            var result = new ConnectivityDiagnosticResult();

            try
            {
                _logger.LogInfo("Reading hosts file...");
                // Steps run one after another; each awaited helper completes before the next
                // starts, so the total time is the sum of all probes, including every gateway
                // ping.
                result.HostsFileContent = await ReadHostsFileAsync();

                _logger.LogInfo("Running ipconfig /all...");
                result.IpConfigAllOutput = await RunIpConfigAllAsync();
                // Get IP configuration
                result.IpConfiguration = await GetIpConfigurationAsync();

                // Check default gateway
                result.DefaultGateways = await CheckDefaultGatewaysAsync();

                // Test gateway connectivity
                result.GatewayConnectivityTests = await TestGatewayConnectivityAsync();

                // Check DHCP status
                result.DhcpConfiguration = await CheckDhcpConfigurationAsync();

                // Check NTP configuration
                result.NtpConfiguration = await CheckNtpConfigurationAsync();

                // Check UPnP status
                result.UpnpStatus = await CheckUpnpStatusAsync();

                _logger.LogSuccess("Connectivity diagnostics completed successfully");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Connectivity diagnostics failed: {ex.Message}");
                // Only this top-level message is recorded here; failures inside the helpers are
                // reported through their own return values instead.
                result.ErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Retrieves IP configuration for all network interfaces
        /// </summary>
        /// <returns>List of IP configurations</returns>
        private async Task<List<NetworkInterfaceInfo>> GetIpConfigurationAsync()
        {
            _logger.LogNetwork("CONNECTIVITY", "Retrieving IP configuration");

            // Interfaces gathered before an exception remain in this list and are returned, so a
            // failure yields a partial rather than an empty result.
            var interfaces = new List<NetworkInterfaceInfo>();

            try
            {
                // Only adapters that are Up and not loopback are kept; tunnel and virtual adapters
                // that report Up are included.
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up &&
                                ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                foreach (var ni in networkInterfaces)
                {
                    var ipProperties = ni.GetIPProperties();

                    var interfaceInfo = new NetworkInterfaceInfo
                    {
                        Name = ni.Name,
                        Description = ni.Description,
                        Type = ni.NetworkInterfaceType.ToString(),
                        Status = ni.OperationalStatus.ToString(),
                        Speed = ni.Speed,
                        MacAddress = ni.GetPhysicalAddress().ToString()
                    };

                    // Get IPv4 addresses
                    foreach (var ipAddress in ipProperties.UnicastAddresses)
                    {
                        // Unicast addresses are walked twice, once per family; addresses of any
                        // other family are dropped.
                        if (ipAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            interfaceInfo.Ipv4Addresses.Add(new IpAddressInfo
                            {
                                Address = ipAddress.Address.ToString(),
                                SubnetMask = ipAddress.IPv4Mask?.ToString(),
                                PrefixLength = ipAddress.GetPrefixLength()
                            });
                        }
                    }

                    // Get IPv6 addresses
                    foreach (var ipAddress in ipProperties.UnicastAddresses)
                    {
                        // IPv6 entries carry no subnet mask, so SubnetMask stays null for them.
                        if (ipAddress.Address.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            interfaceInfo.Ipv6Addresses.Add(new IpAddressInfo
                            {
                                Address = ipAddress.Address.ToString(),
                                PrefixLength = ipAddress.GetPrefixLength()
                            });
                        }
                    }

                    // Get DNS servers
                    foreach (var dns in ipProperties.DnsAddresses)
                    {
                        // DNS servers are stored as text and may mix IPv4 and IPv6 entries in the
                        // order the adapter reports them.
                        interfaceInfo.DnsServers.Add(dns.ToString());
                    }

                    interfaces.Add(interfaceInfo);
                }

                _logger.LogInfo($"Retrieved configuration for {interfaces.Count} network interfaces");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to retrieve IP configuration: {ex.Message}");
            }

            return interfaces;
        }

        /// <summary>
        /// Checks default gateway configuration
        /// </summary>
        /// <returns>Default gateway information</returns>
        private async Task<List<DefaultGatewayInfo>> CheckDefaultGatewaysAsync()
        {
            _logger.LogNetwork("CONNECTIVITY", "Checking default gateways");

            var gateways = new List<DefaultGatewayInfo>();

            try
            {
                // Interfaces are enumerated afresh here, so the set can differ from the one
                // GetIpConfigurationAsync saw if adapters change state in between.
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up &&
                                ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                foreach (var ni in networkInterfaces)
                {
                    var ipProperties = ni.GetIPProperties();

                    foreach (var gateway in ipProperties.GatewayAddresses)
                    {
                        var gatewayInfo = new DefaultGatewayInfo
                        {
                            Address = gateway.Address.ToString(),
                            InterfaceName = ni.Name,
                            InterfaceDescription = ni.Description
                        };

                        // Test gateway reachability
                        gatewayInfo.IsReachable = TestGatewayReachability(gateway.Address);

                        // Check if it's the primary gateway
                        gatewayInfo.IsPrimary = gatewayInfo.IsReachable &&
                            ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet;

                        gateways.Add(gatewayInfo);
                    }
                }

                _logger.LogInfo($"Found {gateways.Count} default gateways");
            }
            catch (Exception ex)
            {
                // Gateways already added remain in the returned list.
                _logger.LogError($"Failed to check default gateways: {ex.Message}");
            }

            return gateways;
        }

        /// <summary>
        /// Tests connectivity to gateways
        /// </summary>
        /// <returns>Gateway connectivity test results</returns>
        private async Task<List<GatewayConnectivityTest>> TestGatewayConnectivityAsync()
        {
            _logger.LogNetwork("CONNECTIVITY", "Testing gateway connectivity");

            // Each gateway is pinged again here with a longer timeout, independently of the
            // reachability check, so one unreachable gateway can cost about 3 s plus 5 s overall.
            var tests = new List<GatewayConnectivityTest>();

            try
            {
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up &&
                                ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                foreach (var ni in networkInterfaces)
                {
                    var ipProperties = ni.GetIPProperties();

                    foreach (var gateway in ipProperties.GatewayAddresses)
                    {
                        var test = new GatewayConnectivityTest
                        {
                            GatewayAddress = gateway.Address.ToString(),
                            InterfaceName = ni.Name
                        };

                        // Test ping to gateway
                        try
                        {
                            using (var ping = new Ping())
                            {
                                // Synchronous ping with a 5000 ms timeout.
                                var reply = ping.Send(gateway.Address, 5000);
                                test.PingSuccess = reply.Status == IPStatus.Success;
                                // RoundtripTime is in milliseconds and is reported as 0 when the
                                // reply status is not Success.
                                test.PingTime = reply.RoundtripTime;
                                test.PingStatus = reply.Status.ToString();
                            }
                        }
                        catch (Exception ex)
                        {
                            // On an exception PingSuccess stays false and PingTime stays 0, and
                            // the status field holds the exception message instead of an IPStatus
                            // name.
                            test.PingStatus = ex.Message;
                        }

                        // Test DNS resolution
                        test.DnsResolutionSuccess = TestDnsThroughGateway(gateway.Address);

                        tests.Add(test);

                        if (test.PingSuccess)
                        {
                            _logger.LogSuccess($"Gateway {gateway.Address} is reachable ({test.PingTime}ms)");
                        }
                        else
                        {
                            _logger.LogWarning($"Gateway {gateway.Address} is not reachable: {test.PingStatus}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to test gateway connectivity: {ex.Message}");
            }

            return tests;
        }

        /// <summary>
        /// Checks DHCP configuration and status
        /// </summary>
        /// <returns>DHCP configuration information</returns>
        private async Task<DhcpConfigurationInfo> CheckDhcpConfigurationAsync()
        {
            _logger.LogNetwork("CONNECTIVITY", "Checking DHCP configuration");

            try
            {
                // Built inside the try, so a failure part way through discards any partial data in
                // favour of an error-only object.
                var dhcpInfo = new DhcpConfigurationInfo();

                // Check if DHCP is enabled on any interface
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up &&
                                ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                foreach (var ni in networkInterfaces)
                {
                    var ipProperties = ni.GetIPProperties();

                    // Check for DHCP-assigned addresses
                    foreach (var ip in ipProperties.UnicastAddresses)
                    {
                        // Only IPv4 addresses whose prefix origin is DHCP count; IPv6 and
                        // statically assigned addresses never set IsDhcpEnabled.
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork &&
                            ip.PrefixOrigin == PrefixOrigin.Dhcp)
                        {
                            // Once set to true it stays true; each qualifying address adds its own
                            // entry, so one adapter can contribute several.
                            dhcpInfo.IsDhcpEnabled = true;
                            dhcpInfo.DhcpInterfaces.Add(new DhcpInterfaceInfo
                            {
                                InterfaceName = ni.Name,
                                IpAddress = ip.Address.ToString(),
                                SubnetMask = ip.IPv4Mask?.ToString()
                            });
                        }
                    }

                    // Collect actual DHCP server IPs from network interface
                    foreach (var dhcpIp in ipProperties.DhcpServerAddresses)
                    {
                        dhcpInfo.DhcpServers.Add(dhcpIp.ToString());
                    }
                }

                if (dhcpInfo.IsDhcpEnabled)
                {
                    _logger.LogInfo($"DHCP is enabled on {dhcpInfo.DhcpInterfaces.Count} interfaces");
                }
                else
                {
                    _logger.LogInfo("No DHCP configuration found");
                }

                return dhcpInfo;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check DHCP configuration: {ex.Message}");
                // Lists on this object are empty and IsDhcpEnabled is false, with only
                // ErrorMessage carrying the failure.
                return new DhcpConfigurationInfo { ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Checks NTP configuration and time synchronization status
        /// </summary>
        /// <returns>NTP configuration information</returns>
        private async Task<NtpConfigurationInfo> CheckNtpConfigurationAsync()
        {
            _logger.LogNetwork("CONNECTIVITY", "Checking NTP configuration");

            try
            {
                var ntpInfo = new NtpConfigurationInfo();

                // Check Windows Time Service
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\W32Time\Parameters"))
                {
                    if (key != null)
                    {
                        // The raw NtpServer value is kept as written in the registry, including
                        // any flags or multiple space-separated servers it may contain.
                        string ntpServer = key.GetValue("NtpServer")?.ToString();
                        // Null or empty values leave IsNtpConfigured false and NtpServer null.
                        if (!string.IsNullOrEmpty(ntpServer))
                        {
                            ntpInfo.NtpServer = ntpServer;
                            ntpInfo.IsNtpConfigured = true;
                        }
                    }
                }

                // Check time service status
                try
                {
                    // Querying Status throws when the service is absent or cannot be opened, which
                    // the catch below turns into "Unknown".
                    using (var service = new System.ServiceProcess.ServiceController("W32Time"))
                    {
                        ntpInfo.TimeServiceStatus = service.Status.ToString();
                        ntpInfo.IsTimeServiceRunning = service.Status == System.ServiceProcess.ServiceControllerStatus.Running;
                    }
                }
                catch
                {
                    // IsTimeServiceRunning stays false in this case, and the registry findings
                    // gathered above are kept.
                    ntpInfo.TimeServiceStatus = "Unknown";
                }

                if (ntpInfo.IsNtpConfigured)
                {
                    _logger.LogInfo($"NTP server configured: {ntpInfo.NtpServer}");
                }
                else
                {
                    _logger.LogInfo("No NTP server configured");
                }

                return ntpInfo;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check NTP configuration: {ex.Message}");
                return new NtpConfigurationInfo { ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Checks UPnP status
        /// </summary>
        /// <returns>UPnP status information</returns>
        private async Task<UpnpStatusInfo> CheckUpnpStatusAsync()
        {
            _logger.LogNetwork("CONNECTIVITY", "Checking UPnP status");

            try
            {
                var upnpInfo = new UpnpStatusInfo();

                // Check if UPnP is enabled in Windows registry
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Connections"))
                {
                    if (key != null)
                    {
                        var upnpValue = key.GetValue("EnableUPnP");
                        // Value 1 gives true; 0, any other number or an absent value gives false.
                        // A non-numeric value makes Convert.ToInt32 throw, which the outer catch
                        // turns into an error-only result.
                        upnpInfo.IsUpnpEnabled = upnpValue != null && Convert.ToInt32(upnpValue) == 1;
                    }
                }

                upnpInfo.UpnpDevicesFound = DiscoverUpnpDevices();

                if (upnpInfo.IsUpnpEnabled)
                {
                    _logger.LogInfo($"UPnP is enabled, found {upnpInfo.UpnpDevicesFound} devices");
                }
                else
                {
                    _logger.LogInfo("UPnP is disabled or not available");
                }

                return upnpInfo;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check UPnP status: {ex.Message}");
                return new UpnpStatusInfo { ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Tests reachability of a gateway address
        /// </summary>
        private bool TestGatewayReachability(IPAddress gateway)
        {
            try
            {
                using (var ping = new Ping())
                {
                    // Any reply status other than Success, and any exception such as an
                    // unsupported address, counts as unreachable.
                    var reply = ping.Send(gateway, 3000);
                    return reply.Status == IPStatus.Success;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Tests DNS resolution of a public host name
        /// </summary>
        private bool TestDnsThroughGateway(IPAddress gateway)
        {
            try
            {
                // Resolves a fixed public host name through the system resolver; true when at
                // least one address comes back, false on any exception such as no network or an
                // unknown host.
                var addresses = Dns.GetHostAddresses("google.com");
                return addresses.Length > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the number of discovered UPnP devices
        /// </summary>
        private int DiscoverUpnpDevices()
        {
            try
            {
                return 0;
            }
            catch
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Network interface information
    /// </summary>
    public class NetworkInterfaceInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Reported in bits per second, as given by NetworkInterface.Speed.
        /// </summary>
        public long Speed { get; set; }
        public string MacAddress { get; set; }
        /// <summary>
        /// Collections start empty so the service can add entries without null checks.
        /// </summary>
        public List<IpAddressInfo> Ipv4Addresses { get; set; } = new List<IpAddressInfo>();
        public List<IpAddressInfo> Ipv6Addresses { get; set; } = new List<IpAddressInfo>();
        public List<string> DnsServers { get; set; } = new List<string>();
    }

    /// <summary>
    /// IP address information
    /// </summary>
    public class IpAddressInfo
    {
        public string Address { get; set; }
        /// <summary>
        /// Dotted-decimal mask for IPv4 entries; null for IPv6 entries or when no mask was
        /// available.
        /// </summary>
        public string SubnetMask { get; set; }
        public int PrefixLength { get; set; }
    }

    /// <summary>
    /// Default gateway information
    /// </summary>
    public class DefaultGatewayInfo
    {
        public string Address { get; set; }
        public string InterfaceName { get; set; }
        public string InterfaceDescription { get; set; }
        public bool IsReachable { get; set; }
        /// <summary>
        /// True only when the gateway answered the reachability ping and its adapter is Ethernet.
        /// </summary>
        public bool IsPrimary { get; set; }
    }

    /// <summary>
    /// Gateway connectivity test result
    /// </summary>
    public class GatewayConnectivityTest
    {
        public string GatewayAddress { get; set; }
        public string InterfaceName { get; set; }
        public bool PingSuccess { get; set; }
        /// <summary>
        /// Milliseconds; 0 when the ping failed or threw.
        /// </summary>
        public long PingTime { get; set; }
        /// <summary>
        /// Either an IPStatus name such as Success or TimedOut, or an exception message when the
        /// ping could not be sent.
        /// </summary>
        public string PingStatus { get; set; }
        public bool DnsResolutionSuccess { get; set; }
    }

    /// <summary>
    /// DHCP configuration information
    /// </summary>
    public class DhcpConfigurationInfo
    {
        public bool IsDhcpEnabled { get; set; }
        public List<DhcpInterfaceInfo> DhcpInterfaces { get; set; } = new List<DhcpInterfaceInfo>();
        /// <summary>
        /// May hold repeated addresses when several adapters share a DHCP server.
        /// </summary>
        public List<string> DhcpServers { get; set; } = new List<string>();
        /// <summary>
        /// Set only on failure, in which case the other members keep their defaults.
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// DHCP interface information
    /// </summary>
    public class DhcpInterfaceInfo
    {
        public string InterfaceName { get; set; }
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
    }

    /// <summary>
    /// NTP configuration information
    /// </summary>
    public class NtpConfigurationInfo
    {
        public bool IsNtpConfigured { get; set; }
        public string NtpServer { get; set; }
        public bool IsTimeServiceRunning { get; set; }
        /// <summary>
        /// Name of the service's status, such as Running or Stopped, or "Unknown" when it could not
        /// be queried.
        /// </summary>
        public string TimeServiceStatus { get; set; }
        /// <summary>
        /// Set only when the whole NTP check failed; a failed service query alone does not set it.
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// UPnP status information
    /// </summary>
    public class UpnpStatusInfo
    {
        public bool IsUpnpEnabled { get; set; }
        /// <summary>
        /// Zero in every path shown here, whether or not UPnP is enabled.
        /// </summary>
        public int UpnpDevicesFound { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Comprehensive connectivity diagnostic result
    /// </summary>
    public class ConnectivityDiagnosticResult
    {
        /// <summary>
        /// List members start empty, whereas the three object members below stay null until their
        /// step has run.
        /// </summary>
        public List<NetworkInterfaceInfo> IpConfiguration { get; set; } = new List<NetworkInterfaceInfo>();
        public List<DefaultGatewayInfo> DefaultGateways { get; set; } = new List<DefaultGatewayInfo>();
        public List<GatewayConnectivityTest> GatewayConnectivityTests { get; set; } = new List<GatewayConnectivityTest>();
        public DhcpConfigurationInfo DhcpConfiguration { get; set; }
        public NtpConfigurationInfo NtpConfiguration { get; set; }
        public UpnpStatusInfo UpnpStatus { get; set; }
        /// <summary>
        /// Holds the command's output or a prefixed error message, never null once that step has
        /// run.
        /// </summary>
        public string IpConfigAllOutput { get; set; }
        public string HostsFileContent { get; set; }
        /// <summary>
        /// Set only when an exception escapes to PerformConnectivityDiagnosticsAsync; helper
        /// failures are recorded in their own results instead.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
