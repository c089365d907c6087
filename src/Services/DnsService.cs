/*
 * Collects a DNS health snapshot for the local machine. It gathers the DNS servers reported by
 * each active, non-loopback adapter and checks whether the logged-on account belongs to a domain.
 * It then runs forward and reverse lookups against each configured server, and reverse lookups
 * through the system resolver for three fixed addresses. PerformDnsDiagnosticsAsync runs these
 * four checks in that order, awaiting each before the next, and stores every outcome in one
 * DnsDiagnosticResult. Each check catches its own failures and records them in its own entries, so
 * one failing check does not skip the rest. The configuration supplies the server list and the
 * per-query timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using DnsClient;
using SyvoNex.Configuration;

namespace SyvoNex.Services
{
    /// <summary>
    /// Holds no state beyond the configuration and the shared logger, so one instance can run the
    /// diagnostics repeatedly.
    /// </summary>
    public class DnsService
    {
        /// <summary>
        /// Supplies DnsServers, a list of strings that must parse as IP addresses, and DnsTimeout
        /// in milliseconds; both are read only in TestDnsResolutionAsync.
        /// </summary>
        private readonly AppConfig _config;
        private readonly Logger _logger;

        public DnsService(AppConfig config)
        {
            _config = config;
            _logger = Logger.Instance;
        }

        /// <summary>
        /// Cancellation is observed only between configured servers in the resolution test. The
        /// exception filter lets OperationCanceledException pass out to the caller. Any other
        /// exception is logged and kept in ErrorMessage, and the result is returned with whatever
        /// steps had already been filled.
        /// </summary>
        public async Task<DnsDiagnosticResult> PerformDnsDiagnosticsAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo("Starting comprehensive DNS diagnostics");
            var result = new DnsDiagnosticResult();

            try
            {
                // Check system DNS servers
                result.SystemDnsServers = await GetSystemDnsServersAsync();
                
                // Check domain membership
                result.DomainMembership = await CheckDomainMembershipAsync();
                
                // Test DNS resolution
                result.DnsResolutionTests = await TestDnsResolutionAsync(cancellationToken);
                
                // Test reverse DNS
                result.ReverseDnsTests = await TestReverseDnsAsync();

                _logger.LogSuccess("DNS diagnostics completed successfully");
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                _logger.LogError($"DNS diagnostics failed: {ex.Message}");
                result.ErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Adds one entry per DNS address per adapter that is up and not loopback, so a server used
        /// by two adapters appears twice. If enumeration throws, the entries gathered so far are
        /// still returned and the error is only logged.
        /// </summary>
        private async Task<List<DnsServerInfo>> GetSystemDnsServersAsync()
        {
            _logger.LogNetwork("DNS", "Retrieving system DNS servers");
            var dnsServers = new List<DnsServerInfo>();

            try
            {
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up && 
                                ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                foreach (var ni in networkInterfaces)
                {
                    var ipProps = ni.GetIPProperties();
                    foreach (var dns in ipProps.DnsAddresses)
                    {
                        dnsServers.Add(new DnsServerInfo
                        {
                            Address = dns.ToString(),
                            InterfaceName = ni.Name,
                            InterfaceDescription = ni.Description
                        });
                    }
                }

                _logger.LogInfo($"Found {dnsServers.Count} DNS servers configured on the system");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to retrieve system DNS servers: {ex.Message}");
            }

            return dnsServers;
        }

        /// <summary>
        /// Treats the account as domain-joined when its domain name is non-empty and differs from
        /// the machine name, because a local account reports the machine name as its domain.
        /// Example: on machine PC01, a UserDomainName of PC01 gives false, while CORP gives true.
        /// </summary>
        private async Task<DomainMembershipInfo> CheckDomainMembershipAsync()
        {
            _logger.LogNetwork("DNS", "Checking domain membership");
            
            try
            {
                var computerName = Environment.MachineName;
                var domainName = Environment.UserDomainName;
                var userName = Environment.UserName;

                var isDomainJoined = !string.IsNullOrEmpty(domainName) && 
                                   !domainName.Equals(computerName, StringComparison.OrdinalIgnoreCase);

                var result = new DomainMembershipInfo
                {
                    IsDomainMember = isDomainJoined,
                    ComputerName = computerName,
                    DomainName = domainName,
                    UserName = userName
                };

                if (isDomainJoined)
                {
                    _logger.LogSuccess($"System is member of domain: {domainName}");
                }
                else
                {
                    _logger.LogInfo("System is not a domain member (workgroup)");
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check domain membership: {ex.Message}");
                // The failure result leaves ComputerName, DomainName and UserName null, which
                // tells it apart from a genuine workgroup answer.
                return new DomainMembershipInfo { IsDomainMember = false, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Produces a result per configured server by querying that server directly rather than
        /// through the system resolver. A server string that is not an IP address makes
        /// IPAddress.Parse throw, which lands in the catch and records a failed entry carrying the
        /// parse error.
        /// </summary>
        private async Task<List<DnsResolutionTest>> TestDnsResolutionAsync(CancellationToken cancellationToken)
        {
            _logger.LogNetwork("DNS", "Testing DNS resolution with configured servers");
            var tests = new List<DnsResolutionTest>();

            foreach (var dnsServer in _config.DnsServers)
            {
                // This check sits outside the per-server try, so a cancellation ends the loop
                // instead of being recorded as a failed server.
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    var test = new DnsResolutionTest
                    {
                        DnsServer = dnsServer,
                        TestHostname = "google.com"
                    };

                    // Test forward resolution, asking this server itself
                    var lookup = new LookupClient(new LookupClientOptions(IPAddress.Parse(dnsServer)) { Timeout = TimeSpan.FromMilliseconds(_config.DnsTimeout) });
                    // Only A records are taken from the answers, so a reply holding nothing but
                    // CNAME or AAAA records yields an empty array and counts as a failed forward
                    // test.
                    var addresses = (await lookup.QueryAsync(test.TestHostname, QueryType.A)).Answers.ARecords().Select(a => a.Address).ToArray();
                    test.ForwardResolutionSuccess = addresses.Length > 0;
                    test.ResolvedAddresses = addresses.Select(ip => ip.ToString()).ToList();

                    // Test reverse resolution if forward succeeded
                    if (addresses.Length > 0)
                    {
                        // The reverse lookup goes to the same server for the first resolved
                        // address only. Any failure here is swallowed, so it cannot turn a passed
                        // forward test into an error entry; ReverseResolvedName then stays null.
                        try
                        {
                            var hostEntry = await lookup.GetHostEntryAsync(addresses[0]);
                            test.ReverseResolutionSuccess = !string.IsNullOrEmpty(hostEntry.HostName);
                            test.ReverseResolvedName = hostEntry.HostName;
                        }
                        catch
                        {
                            test.ReverseResolutionSuccess = false;
                        }
                    }

                    tests.Add(test);
                    
                    if (test.ForwardResolutionSuccess)
                    {
                        _logger.LogSuccess($"DNS resolution test passed for server {dnsServer}");
                    }
                    else
                    {
                        _logger.LogError($"DNS resolution test failed for server {dnsServer}");
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError($"DNS resolution test failed for server {dnsServer}: {ex.Message}");
                    // The fallback entry keeps the same server and test hostname, so a server
                    // whose test throws still appears in the results alongside the others.
                    tests.Add(new DnsResolutionTest
                    {
                        DnsServer = dnsServer,
                        TestHostname = "google.com",
                        ForwardResolutionSuccess = false,
                        ErrorMessage = ex.Message
                    });
                }
            }

            return tests;
        }

        /// <summary>
        /// Uses the system resolver instead of a configured server: passing an IP address string to
        /// Dns.GetHostEntryAsync performs a reverse lookup. An empty host name is logged as a
        /// warning. A thrown exception is logged as an error and recorded with its message.
        /// </summary>
        private async Task<List<ReverseDnsTest>> TestReverseDnsAsync()
        {
            _logger.LogNetwork("DNS", "Testing reverse DNS lookup");
            var tests = new List<ReverseDnsTest>();

            // Test some common IP addresses
            var testIps = new[] { "8.8.8.8", "1.1.1.1", "208.67.222.222" };

            foreach (var ip in testIps)
            {
                try
                {
                    var test = new ReverseDnsTest { IpAddress = ip };
                    
                    var hostEntry = await Dns.GetHostEntryAsync(ip);
                    test.Success = !string.IsNullOrEmpty(hostEntry.HostName);
                    test.HostName = hostEntry.HostName;
                    
                    tests.Add(test);
                    
                    if (test.Success)
                    {
                        _logger.LogSuccess($"Reverse DNS lookup successful for {ip}: {hostEntry.HostName}");
                    }
                    else
                    {
                        _logger.LogWarning($"Reverse DNS lookup failed for {ip}");
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError($"Reverse DNS lookup failed for {ip}: {ex.Message}");
                    tests.Add(new ReverseDnsTest { IpAddress = ip, Success = false, ErrorMessage = ex.Message });
                }
            }

            return tests;
        }
    }

    /// <summary>
    /// One DNS address as reported by one network adapter; Address holds the IPAddress text form.
    /// </summary>
    public class DnsServerInfo
    {
        public string Address { get; set; }
        public string InterfaceName { get; set; }
        public string InterfaceDescription { get; set; }
    }

    /// <summary>
    /// IsDomainMember is false both for a workgroup machine and when the check throws; only the
    /// thrown case sets ErrorMessage.
    /// </summary>
    public class DomainMembershipInfo
    {
        public bool IsDomainMember { get; set; }
        public string ComputerName { get; set; }
        public string DomainName { get; set; }
        public string UserName { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// ReverseResolutionSuccess stays false when forward resolution found nothing, since the
    /// reverse step is then skipped. ResolvedAddresses starts empty, so it is never null even for
    /// failed entries.
    /// </summary>
    public class DnsResolutionTest
    {
        public string DnsServer { get; set; }
        public string TestHostname { get; set; }
        public bool ForwardResolutionSuccess { get; set; }
        public bool ReverseResolutionSuccess { get; set; }
        public List<string> ResolvedAddresses { get; set; } = new List<string>();
        public string ReverseResolvedName { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ReverseDnsTest
    {
        public string IpAddress { get; set; }
        public bool Success { get; set; }
        public string HostName { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The lists start empty, so a consumer sees an empty list rather than null for a step that did
    /// not fill them. DomainMembership has no default and stays null until its step returns.
    /// </summary>
    public class DnsDiagnosticResult
    {
        public List<DnsServerInfo> SystemDnsServers { get; set; } = new List<DnsServerInfo>();
        public DomainMembershipInfo DomainMembership { get; set; }
        public List<DnsResolutionTest> DnsResolutionTests { get; set; } = new List<DnsResolutionTest>();
        public List<ReverseDnsTest> ReverseDnsTests { get; set; } = new List<ReverseDnsTest>();
        public string ErrorMessage { get; set; }
    }
}
