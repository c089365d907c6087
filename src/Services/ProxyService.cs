/*
 * Gathers the proxy setup that applies to this machine and checks whether a web page can be
 * fetched with and without a proxy. PerformProxyDiagnosticsAsync runs four steps in order. The
 * steps read the proxy .NET picks by default, the per-user Internet Options registry values, the
 * machine-wide connection settings together with the per-user PAC address, and finally run two
 * HTTP fetches. Each step records its own errors in an object carrying ErrorMessage, so a failure
 * in one does not skip the rest. The service keeps no state besides the shared logger.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using SyvoNex.Configuration;

namespace SyvoNex.Services
{
    public class ProxyService
    {
        private readonly Logger _logger;

        public ProxyService()
        {
            _logger = Logger.Instance;
        }

        /// <summary>
        /// Unlike the DNS diagnostics, this takes no cancellation token and its catch has no
        /// filter. Any exception reaching here is logged and stored in ErrorMessage, alongside
        /// whatever steps had already completed.
        /// </summary>
        public async Task<ProxyDiagnosticResult> PerformProxyDiagnosticsAsync()
        {
            _logger.LogInfo("Starting proxy diagnostics");
            var result = new ProxyDiagnosticResult();

            try
            {
                // Check system proxy settings
                result.SystemProxySettings = await CheckSystemProxySettingsAsync();
                
                // Check Internet Options proxy
                result.InternetOptionsProxy = await CheckInternetOptionsProxyAsync();
                
                // Check PAC file and registry settings
                result.RegistryProxySettings = await CheckRegistryProxySettingsAsync();
                
                // Test proxy connectivity
                result.ProxyConnectivityTests = await TestProxyConnectivityAsync();

                _logger.LogSuccess("Proxy diagnostics completed successfully");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Proxy diagnostics failed: {ex.Message}");
                result.ErrorMessage = ex.Message;
            }

            return result;
        }

        private async Task<SystemProxySettings> CheckSystemProxySettingsAsync()
        {
            _logger.LogNetwork("PROXY", "Checking system proxy settings");
            
            try
            {
                // Check IE/Windows proxy settings
                var proxy = WebRequest.DefaultWebProxy;
                var result = new SystemProxySettings
                {
                    IsProxyEnabled = proxy != null && !proxy.IsBypassed(new Uri("http://www.google.com")),
                    ProxyAddress = proxy != null ? proxy.GetProxy(new Uri("http://www.google.com"))?.ToString() : null,
                    // Check if proxy bypasses local addresses
                    BypassList = (proxy != null ? proxy.GetProxy(new Uri("http://localhost"))?.ToString() : null) == "http://localhost/"
                        ? "Local addresses bypassed"
                        : "No bypass list"
                };

                if (result.IsProxyEnabled)
                {
                    _logger.LogInfo($"System proxy enabled: {result.ProxyAddress}");
                }
                else
                {
                    _logger.LogInfo("No system proxy configured");
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check system proxy settings: {ex.Message}");
                return new SystemProxySettings { IsProxyEnabled = false, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Reads the current user's Internet Settings key. ProxyEnable counts only when it converts
        /// to exactly 1, and the server, override list and HTTP/1.1 flag are read only in that
        /// case. A missing key returns a default object with IsEnabled false and no error. A value
        /// that cannot convert to an integer throws, and the catch returns a fresh object, dropping
        /// values already read.
        /// </summary>
        private async Task<InternetOptionsProxySettings> CheckInternetOptionsProxyAsync()
        {
            _logger.LogNetwork("PROXY", "Checking Internet Options proxy settings");
            
            try
            {
                var result = new InternetOptionsProxySettings();

                // Check registry for Internet Options proxy settings
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
                {
                    if (key != null)
                    {
                        var proxyEnable = key.GetValue("ProxyEnable");
                        result.IsEnabled = proxyEnable != null && Convert.ToInt32(proxyEnable) == 1;

                        if (result.IsEnabled)
                        {
                            var proxyServer = key.GetValue("ProxyServer")?.ToString();
                            result.ProxyServer = proxyServer;

                            var proxyOverride = key.GetValue("ProxyOverride")?.ToString();
                            result.ProxyOverride = proxyOverride;

                            var useHttp11 = key.GetValue("ProxyHttp1.1")?.ToString();
                            result.UseHttp1_1 = useHttp11 != null && Convert.ToInt32(useHttp11) == 1;

                            _logger.LogInfo($"Internet Options proxy enabled: {proxyServer}");
                        }
                        else
                        {
                            _logger.LogInfo("Internet Options proxy disabled");
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check Internet Options proxy settings: {ex.Message}");
                return new InternetOptionsProxySettings { IsEnabled = false, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Combines two independent registry reads into one object. The machine-wide
        /// DefaultConnectionSettings value is kept only when it is a non-empty byte array, and it
        /// is stored as Base64 text. The PAC address comes from the current user's AutoConfigURL,
        /// and any non-empty value marks PAC as enabled. An exception in either read replaces the
        /// whole result with one holding only ErrorMessage.
        /// </summary>
        private async Task<RegistryProxySettings> CheckRegistryProxySettingsAsync()
        {
            _logger.LogNetwork("PROXY", "Checking registry proxy settings");
            
            try
            {
                var result = new RegistryProxySettings();

                // Check WinHTTP proxy settings for programs/services
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Connections"))
                {
                    if (key != null)
                    {
                        var defaultConnectionSettings = key.GetValue("DefaultConnectionSettings") as byte[];
                        if (defaultConnectionSettings != null && defaultConnectionSettings.Length > 0)
                        {
                            // Byte 8 holds the connection flags; 0x02 is a named proxy server
                            result.WinHttpProxyConfigured = defaultConnectionSettings.Length > 8 && (defaultConnectionSettings[8] & 0x02) != 0;
                            result.DefaultConnectionSettings = Convert.ToBase64String(defaultConnectionSettings);
                        }
                    }
                }

                // Check for PAC file configuration
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
                {
                    if (key != null)
                    {
                        var autoConfigUrl = key.GetValue("AutoConfigURL")?.ToString();
                        result.PacFileUrl = autoConfigUrl;
                        result.IsPacEnabled = !string.IsNullOrEmpty(autoConfigUrl);

                        if (result.IsPacEnabled)
                        {
                            _logger.LogInfo($"PAC file configured: {autoConfigUrl}");
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check registry proxy settings: {ex.Message}");
                return new RegistryProxySettings { ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Returns two entries, direct first and default proxy second. Each test method catches its
        /// own exceptions and still returns its entry, so a failed fetch shows up as Success false
        /// rather than a missing entry.
        /// </summary>
        private async Task<List<ProxyConnectivityTest>> TestProxyConnectivityAsync()
        {
            _logger.LogNetwork("PROXY", "Testing proxy connectivity");
            var tests = new List<ProxyConnectivityTest>();

            // Test direct connection
            tests.Add(await TestDirectConnectionAsync());
            
            // Test system proxy connection
            tests.Add(await TestSystemProxyConnectionAsync());

            return tests;
        }

        private async Task<ProxyConnectivityTest> TestDirectConnectionAsync()
        {
            var test = new ProxyConnectivityTest
            {
                TestName = "Direct Connection",
                ProxyUsed = "None"
            };

            try
            {
                using (var client = new WebClient())
                {
                    // A null Proxy makes WebClient connect straight to the host, ignoring the
                    // default proxy that the second test uses.
                    client.Proxy = null; // No proxy
                    // An HTTP error status or a network failure throws a WebException, which the
                    // catch below handles; success only means a non-empty body came back.
                    var response = await client.DownloadStringTaskAsync("http://www.google.com");
                    test.Success = !string.IsNullOrEmpty(response);
                    // ResponseTime is the local clock time when the download finished, not a
                    // duration. It is set only when no exception occurred; otherwise it keeps
                    // DateTime's default value.
                    test.ResponseTime = DateTime.Now;
                }

                if (test.Success)
                    _logger.LogSuccess("Direct connection test successful");
                else
                    _logger.LogWarning("Direct connection test failed");
            }
            catch (Exception ex)
            {
                test.Success = false;
                test.ErrorMessage = ex.Message;
                _logger.LogError($"Direct connection test failed: {ex.Message}");
            }

            return test;
        }

        private async Task<ProxyConnectivityTest> TestSystemProxyConnectionAsync()
        {
            var test = new ProxyConnectivityTest
            {
                TestName = "System Proxy Connection",
                ProxyUsed = "Default"
            };

            try
            {
                // Proxy is left unset here, so the request goes through the default proxy, the
                // same one CheckSystemProxySettingsAsync inspects. Comparing this result with the
                // direct test shows whether the proxy path behaves differently.
                using (var client = new WebClient())
                {
                    // Use default proxy settings
                    var response = await client.DownloadStringTaskAsync("http://www.google.com");
                    test.Success = !string.IsNullOrEmpty(response);
                    // As in the direct test, this is a completion timestamp taken only on the path
                    // without an exception.
                    test.ResponseTime = DateTime.Now;
                }

                if (test.Success)
                    _logger.LogSuccess("System proxy connection test successful");
                else
                    _logger.LogWarning("System proxy connection test failed");
            }
            catch (Exception ex)
            {
                test.Success = false;
                test.ErrorMessage = ex.Message;
                _logger.LogError($"System proxy connection test failed: {ex.Message}");
            }

            return test;
        }
    }

    /// <summary>
    /// ProxyAddress may hold the destination URL instead of a proxy when the sample address is
    /// bypassed. BypassList is one of two fixed phrases, not the configured list.
    /// </summary>
    public class SystemProxySettings
    {
        public bool IsProxyEnabled { get; set; }
        public string ProxyAddress { get; set; }
        public string BypassList { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Mirrors the Internet Options registry values. ProxyServer and ProxyOverride are the raw
    /// registry strings, unparsed.
    /// </summary>
    public class InternetOptionsProxySettings
    {
        public bool IsEnabled { get; set; }
        public string ProxyServer { get; set; }
        public string ProxyOverride { get; set; }
        public bool UseHttp1_1 { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// DefaultConnectionSettings is the Base64 form of the raw registry bytes, kept so the whole
    /// value can be shown or decoded later.
    /// </summary>
    public class RegistryProxySettings
    {
        public bool WinHttpProxyConfigured { get; set; }
        public string DefaultConnectionSettings { get; set; }
        public bool IsPacEnabled { get; set; }
        public string PacFileUrl { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// ProxyUsed is a label, None or Default, not an address.
    /// </summary>
    public class ProxyConnectivityTest
    {
        public string TestName { get; set; }
        public string ProxyUsed { get; set; }
        public bool Success { get; set; }
        public DateTime ResponseTime { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Only ProxyConnectivityTests has a default. The three settings objects stay null if the run
    /// stops before their step.
    /// </summary>
    public class ProxyDiagnosticResult
    {
        public SystemProxySettings SystemProxySettings { get; set; }
        public InternetOptionsProxySettings InternetOptionsProxy { get; set; }
        public RegistryProxySettings RegistryProxySettings { get; set; }
        public List<ProxyConnectivityTest> ProxyConnectivityTests { get; set; } = new List<ProxyConnectivityTest>();
        public string ErrorMessage { get; set; }
    }
}
