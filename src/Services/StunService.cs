/*
 * Discovers the host's public IPv4 address and labels its NAT behaviour by sending STUN Binding
 * Requests over UDP to a fixed list of servers, one at a time, and reading the mapped address each
 * reply reports. PerformStunAnalysisAsync gathers local IPv4 addresses, runs the server probes,
 * derives a NAT label and a public IP from the successful replies, and finally asks an HTTP
 * IP-echo service for a second opinion. All probes share one local UDP port, held in a field and
 * set by the first bind, so mappings from different servers can be compared. Per-server failures
 * are recorded rather than thrown; only cancellation escapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SyvoNex.Configuration;

namespace SyvoNex.Services
{
    /// <summary>
    /// _localPort survives between analyses, so later runs on the same instance reuse the port
    /// chosen by the first probe.
    /// </summary>
    public class StunService
    {
        private readonly Logger _logger;
        /// <summary>
        /// Entries are host:port strings parsed in TestStunServerAsync. They are probed in array
        /// order, and the first one that returns a mapping decides PublicIpAddress.
        /// </summary>
        private readonly string[] _stunServers = {
            "stun.l.google.com:19302",
            "stun1.l.google.com:19302",
            "stun2.l.google.com:19302",
            "stun3.l.google.com:19302",
            "stun4.l.google.com:19302",
            "stun.ekiga.net:3478",
            "stun.ideasip.com:3478",
            "stun.schlund.de:3478",
            "stun.stunprotocol.org:3478",
            "stun.voiparound.com:3478",
            "stun.voipbuster.com:3478",
            "stun.voipstunt.com:3478",
            "stun.counterpath.com:3478",
            "stun.1und1.de:3478",
            "stun.gmx.net:3478",
            "stun.voiparound.com:3478",
            "stun.voipbuster.com:3478",
            "stun.voipstunt.com:3478",
            "stun.counterpath.com:3478",
            "stun.1und1.de:3478",
            "stun.gmx.net:3478"
        };
        /// <summary>
        /// Starts at 0, which lets the first UdpClient take an OS-chosen port that
        /// TestStunServerAsync then records here.
        /// </summary>
        private int _localPort; // every server is asked from this one local port, so that their mappings compare

        public StunService()
        {
            _logger = Logger.Instance;
        }

        /// <summary>
        /// Steps run in a fixed order because the NAT label and the public IP are both computed
        /// from StunTests. A failed web lookup yields "Unknown" without failing the analysis, and
        /// the HTTP request does not observe the cancellation token.
        /// </summary>
        public async Task<StunResult> PerformStunAnalysisAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInfo("Starting STUN analysis for public IP and NAT detection");
            
            var result = new StunResult
            {
                StartTime = DateTime.Now
            };

            try
            {
                // Get local network interfaces
                result.LocalAddresses = GetLocalAddresses();
                
                // Test multiple STUN servers
                result.StunTests = await TestStunServersAsync(cancellationToken);
                
                // Determine NAT type
                result.NatType = AnalyzeNatType(result.StunTests);
                // Takes the mapped IP of the first successful server in list order, dropping the
                // port.
                result.PublicIpAddress = GetPublicIpFromStunResults(result.StunTests);
                
                // Get IP from web service
                result.PublicIpWebService = await GetPublicIpFromWebServiceAsync();
                
                result.Success = true;
                result.EndTime = DateTime.Now;
                
                _logger.LogSuccess($"STUN analysis completed - Public IP: {result.PublicIpAddress}, NAT Type: {result.NatType}");
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                result.Success = false;
                result.ErrorMessage = ex.Message;
                result.EndTime = DateTime.Now;
                _logger.LogError($"STUN analysis failed: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// Returns one entry per array element, in order, including failures.
        /// </summary>
        private async Task<List<StunTestResult>> TestStunServersAsync(CancellationToken cancellationToken)
        {
            var results = new List<StunTestResult>();

            foreach (var server in _stunServers)
            {
                // Checked only between servers; a probe already running continues until its own 5
                // s timeout.
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    var testResult = await TestStunServerAsync(server);
                    results.Add(testResult);
                    
                    if (testResult.Success)
                    {
                        _logger.LogSuccess($"STUN server {server} responded successfully");
                    }
                    else
                    {
                        _logger.LogWarning($"STUN server {server} failed: {testResult.ErrorMessage}");
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError($"STUN server {server} error: {ex.Message}");
                    // Keeps the one-entry-per-server shape if the probe throws instead of
                    // reporting failure itself; StartTime and EndTime stay at their defaults here.
                    results.Add(new StunTestResult
                    {
                        Server = server,
                        Success = false,
                        ErrorMessage = ex.Message
                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Probes one server: it parses host:port, binds the shared local port, resolves the host
        /// to its first IPv4 address, sends one Binding Request and waits up to 5 s for a single
        /// datagram. A malformed server string, a DNS failure, no IPv4 address, a busy port or a
        /// timeout all reach the catch and produce a failed result, with ResponseTime still
        /// measured.
        /// </summary>
        private async Task<StunTestResult> TestStunServerAsync(string server)
        {
            var result = new StunTestResult
            {
                Server = server,
                StartTime = DateTime.Now
            };

            try
            {
                var parts = server.Split(':');
                var host = parts[0];
                // A server string without a colon makes parts[1] throw, and the catch turns that
                // into a failure.
                var port = int.Parse(parts[1]);

                // With _localPort at 0 the OS picks a free port; later probes bind that same
                // number after the previous client has been disposed by this using.
                using (var client = new UdpClient(_localPort))
                {
                    // Records the port actually bound so the next probe reuses it.
                    _localPort = ((IPEndPoint)client.Client.LocalEndPoint).Port;
                    // These socket timeouts apply to blocking Send/Receive; the async receive
                    // below is bounded by the Task.Delay race instead.
                    client.Client.ReceiveTimeout = 5000;
                    client.Client.SendTimeout = 5000;
                    
                    // Send STUN binding request
                    var request = CreateStunBindingRequest();
                    // First throws if DNS returns no IPv4 address, so an IPv6-only host fails the
                    // probe.
                    var serverEndPoint = new IPEndPoint(Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork), port);
                    
                    await client.SendAsync(request, request.Length, serverEndPoint);
                    
                    // Receive response
                    var receiveTask = client.ReceiveAsync();
                    // Races the receive against a 5000 ms delay; if the delay finishes first, the
                    // probe throws TimeoutException.
                    if (await Task.WhenAny(receiveTask, Task.Delay(5000)) != receiveTask)
                    {
                        throw new TimeoutException("STUN request timed out");
                    }
                    var response = await receiveTask;
                    // Measured from StartTime, so it includes DNS resolution and socket setup as
                    // well as the network round trip.
                    result.ResponseTime = (DateTime.Now - result.StartTime).TotalMilliseconds;
                    
                    // Parse STUN response
                    var stunResponse = ParseStunResponse(response.Buffer);
                    // A non-null parse means the header was a valid success response;
                    // MappedAddress can still be null if no address attribute was recognized.
                    if (stunResponse != null)
                    {
                        result.Success = true;
                        result.MappedAddress = stunResponse.MappedAddress;
                        result.SourceAddress = stunResponse.SourceAddress;
                        result.ChangedAddress = stunResponse.ChangedAddress;
                        result.ChangedPort = stunResponse.ChangedPort;
                        result.NatType = stunResponse.NatType;
                    }
                    else
                    {
                        result.Success = false;
                        result.ErrorMessage = "Invalid STUN response";
                    }
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorMessage = ex.Message;
                result.ResponseTime = (DateTime.Now - result.StartTime).TotalMilliseconds;
            }

            result.EndTime = DateTime.Now;
            return result;
        }

        /// <summary>
        /// Builds a bare 20-byte header with no attributes, hence the zero message length; bytes 8
        /// to 19 are the 12-byte transaction ID.
        /// </summary>
        private byte[] CreateStunBindingRequest()
        {
            // STUN binding request (simplified)
            var request = new byte[20];
            
            // Message type (Binding Request)
            request[0] = 0x00;
            request[1] = 0x01;
            
            // Message length
            request[2] = 0x00;
            request[3] = 0x00;
            
            // Magic cookie
            request[4] = 0x21;
            request[5] = 0x12;
            request[6] = 0xA4;
            request[7] = 0x42;
            
            // Transaction ID (random)
            var random = new Random();
            for (int i = 8; i < 20; i++)
            {
                request[i] = (byte)random.Next(256);
            }
            
            return request;
        }

        /// <summary>
        /// Accepts only a Binding success response (type 0x0101) carrying the magic cookie, then
        /// walks the attributes in order and fills the IPv4 endpoints it knows, skipping unknown
        /// types by their length. Returns null on a short or mismatched header or on any exception,
        /// and a StunResponse with null fields if no known attribute was found. When both
        /// MAPPED-ADDRESS and XOR-MAPPED-ADDRESS appear, whichever comes later wins.
        /// </summary>
        private StunResponse ParseStunResponse(byte[] response)
        {
            try
            {
                if (response.Length < 20) return null;
                
                // Check if it's a binding response
                if (response[0] != 0x01 || response[1] != 0x01) return null;
                
                // Check magic cookie
                if (response[4] != 0x21 || response[5] != 0x12 || response[6] != 0xA4 || response[7] != 0x42) return null;
                
                var result = new StunResponse();
                
                // Parse attributes
                int offset = 20;
                // Each attribute starts with a 4-byte type/length header, so more than 4 bytes
                // must remain to read one. Example with a 32-byte reply: the header at 20
                // announces length 8, the value spans bytes 24 to 31, and offset moves to 32,
                // which ends the loop.
                while (offset < response.Length - 4)
                {
                    var attrType = (response[offset] << 8) | response[offset + 1];
                    var attrLength = (response[offset + 2] << 8) | response[offset + 3];
                    
                    // A length that runs past the buffer stops parsing and keeps whatever
                    // attributes were already read.
                    if (offset + 4 + attrLength > response.Length) break;
                    
                    switch (attrType)
                    {
                        case 0x0001: // MAPPED-ADDRESS
                            // Byte offset+4 is reserved and offset+5 is the address family, where
                            // 0x01 means IPv4; other families are ignored. The port is big-endian
                            // at +6..+7 and the address sits at +8..+11.
                            if (attrLength >= 8 && response[offset + 5] == 0x01)
                            {
                                var port = (response[offset + 6] << 8) | response[offset + 7];
                                var ip = new IPAddress(new byte[] 
                                {
                                    response[offset + 8], response[offset + 9], 
                                    response[offset + 10], response[offset + 11]
                                });
                                result.MappedAddress = new IPEndPoint(ip, port);
                            }
                            break;
                            
                        case 0x0020: // XOR-MAPPED-ADDRESS: port and address XORed with the magic cookie
                            if (attrLength >= 8 && response[offset + 5] == 0x01)
                            {
                                // 0x2112 is the top half of the magic cookie. Example: wire bytes
                                // E1 3A give 0xE13A ^ 0x2112 = 0xC028, which is port 49192.
                                var port = ((response[offset + 6] << 8) | response[offset + 7]) ^ 0x2112;
                                var ip = new IPAddress(new byte[] 
                                {
                                    (byte)(response[offset + 8] ^ 0x21), (byte)(response[offset + 9] ^ 0x12), 
                                    (byte)(response[offset + 10] ^ 0xA4), (byte)(response[offset + 11] ^ 0x42)
                                });
                                result.MappedAddress = new IPEndPoint(ip, port);
                            }
                            break;
                            
                        case 0x0004: // SOURCE-ADDRESS
                            if (attrLength >= 8 && response[offset + 5] == 0x01)
                            {
                                var port = (response[offset + 6] << 8) | response[offset + 7];
                                var ip = new IPAddress(new byte[] 
                                {
                                    response[offset + 8], response[offset + 9], 
                                    response[offset + 10], response[offset + 11]
                                });
                                result.SourceAddress = new IPEndPoint(ip, port);
                            }
                            break;
                            
                        case 0x0005: // CHANGED-ADDRESS
                            if (attrLength >= 8 && response[offset + 5] == 0x01)
                            {
                                var port = (response[offset + 6] << 8) | response[offset + 7];
                                var ip = new IPAddress(new byte[] 
                                {
                                    response[offset + 8], response[offset + 9], 
                                    response[offset + 10], response[offset + 11]
                                });
                                result.ChangedAddress = new IPEndPoint(ip, port);
                            }
                            break;
                    }
                    
                    // Values are padded to a multiple of 4: a length-6 attribute moves offset by 4
                    // + 6 = 10, then by 2 more, landing 12 bytes further on.
                    offset += 4 + attrLength;
                    
                    // Align to 4-byte boundary
                    if (attrLength % 4 != 0)
                    {
                        offset += 4 - (attrLength % 4);
                    }
                }
                
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Collects the IPv4 unicast addresses of Up, non-loopback interfaces; on an exception it
        /// logs and returns what was gathered so far. AnalyzeNatType calls it again, so the
        /// comparison there uses a fresh snapshot.
        /// </summary>
        private List<IPAddress> GetLocalAddresses()
        {
            var result = new List<IPAddress>();
            
            try
            {
                var networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
                                 ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback);
                
                foreach (var networkInterface in networkInterfaces)
                {
                    var ipProperties = networkInterface.GetIPProperties();
                    
                    foreach (var address in ipProperties.UnicastAddresses)
                    {
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            result.Add(address.Address);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to get local addresses: {ex.Message}");
            }
            
            return result;
        }

        /// <summary>
        /// Assigns a label from the successful probes alone. If the first successful server's
        /// mapped IP equals a local address, it reports no NAT. Otherwise it compares mappings as
        /// ip:port strings: one distinct value gives the full-cone label and several give the
        /// symmetric one, so the same IP seen with ports 50000 and 50001 counts as two. The
        /// restricted label is reached only when every successful probe lacks a mapped address.
        /// </summary>
        private string AnalyzeNatType(List<StunTestResult> stunTests)
        {
            var successfulTests = stunTests.Where(t => t.Success).ToList();
            if (successfulTests.Count == 0)
            {
                return "Unknown - No STUN responses";
            }
            
            // Simple NAT type detection based on mapped address
            var firstTest = successfulTests.First();
            var localAddresses = GetLocalAddresses();
            
            // Check if behind NAT
            if (localAddresses.Any(addr => addr.Equals(firstTest.MappedAddress?.Address)))
            {
                return "No NAT - Direct Internet Connection";
            }
            
            // Check for symmetric NAT (different mapped addresses or ports for different servers)
            var uniqueMappings = successfulTests.Where(t => t.MappedAddress != null)
                                               .Select(t => t.MappedAddress.ToString())
                                               .Distinct()
                                               .ToList();
            
            if (uniqueMappings.Count == 1)
            {
                return "Full Cone NAT - Same public IP and port for all requests";
            }
            else if (uniqueMappings.Count > 1)
            {
                return "Symmetric NAT - Different public IPs or ports for different servers";
            }
            
            return "Restricted NAT - Limited connectivity";
        }

        private string GetPublicIpFromStunResults(List<StunTestResult> stunTests)
        {
            var firstSuccessful = stunTests.FirstOrDefault(t => t.Success && t.MappedAddress != null);
            // The ?. chain plus ?? returns "Unknown" when no probe has a mapping.
            return firstSuccessful?.MappedAddress?.Address?.ToString() ?? "Unknown";
        }

        /// <summary>
        /// Asks a public IP echo service over HTTPS with a 10 s timeout and trims the response
        /// body. Any failure, timeout included, is logged and reported as "Unknown". A new
        /// HttpClient is created and disposed on each call.
        /// </summary>
        private async Task<string> GetPublicIpFromWebServiceAsync()
        {
            try
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(10);
                    var response = await client.GetStringAsync("https://api.ipify.org");
                    return response.Trim();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to get public IP from web service: {ex.Message}");
                return "Unknown";
            }
        }
    }

    // STUN result models
    public class StunResult
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// The label text produced by AnalyzeNatType.
        /// </summary>
        public string NatType { get; set; }
        /// <summary>
        /// The mapped IP from the first successful STUN probe, or "Unknown".
        /// </summary>
        public string PublicIpAddress { get; set; }
        /// <summary>
        /// The IP echoed by the web service, or "Unknown".
        /// </summary>
        public string PublicIpWebService { get; set; }
        public List<IPAddress> LocalAddresses { get; set; } = new List<IPAddress>();
        public List<StunTestResult> StunTests { get; set; } = new List<StunTestResult>();
    }

    public class StunTestResult
    {
        public string Server { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Milliseconds since StartTime, set on both success and failure.
        /// </summary>
        public double ResponseTime { get; set; }
        public IPEndPoint MappedAddress { get; set; }
        public IPEndPoint SourceAddress { get; set; }
        public IPEndPoint ChangedAddress { get; set; }
        public int ChangedPort { get; set; }
        public string NatType { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// Intermediate parse output; a field stays null when the reply lacks the matching attribute.
    /// </summary>
    public class StunResponse
    {
        public IPEndPoint MappedAddress { get; set; }
        public IPEndPoint SourceAddress { get; set; }
        public IPEndPoint ChangedAddress { get; set; }
        public int ChangedPort { get; set; }
        public string NatType { get; set; }
    }
}
