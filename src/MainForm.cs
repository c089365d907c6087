/*
 * Connects the window's buttons and menus to the network diagnostic services and streams their
 * results into the log text box. The constructor builds the designer controls first, then creates
 * a configuration, binds the singleton logger to the text box, and builds the services that read
 * that configuration. Every diagnostic handler follows the same cycle: return if a run is already
 * active, set the running flag, create a cancellation source, disable the test buttons, await one
 * service call, log its formatted result, and in a finally block clear the flag, dispose the
 * source and re-enable the buttons. The Stop button cancels whichever source is current. The
 * configuration menu items either replace the configuration and rebuild the services that depend
 * on it, or change it in place and reconfigure the logger.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyvoNex.Configuration;
using SyvoNex.Services;

namespace SyvoNex
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Passed to the NetworkDiagnostics, TcpPingService and MtuService constructors. Opening a
        /// configuration file replaces this object, so those three services are rebuilt at that
        /// point. Setting the log location and using the configuration editor change the existing
        /// object instead of replacing it.
        /// </summary>
        private AppConfig _config;
        private NetworkDiagnostics _networkDiagnostics;
        /// <summary>
        /// Holds Logger.Instance, a shared instance. Its output reaches txtLogOutput only after
        /// SetLogTextBox has been called.
        /// </summary>
        private Logger _logger;
        private EmailService _emailService;
        /// <summary>
        /// Rebuilt with the new configuration whenever a configuration file is opened.
        /// </summary>
        private TcpPingService _tcpPingService;
        /// <summary>
        /// Constructed without the configuration, so it is not rebuilt when a different
        /// configuration file is loaded.
        /// </summary>
        private StunService _stunService;
        /// <summary>
        /// Rebuilt with the new configuration whenever a configuration file is opened.
        /// </summary>
        private MtuService _mtuService;
        /// <summary>
        /// Guard that allows only one diagnostic run at a time. Every diagnostic handler checks it
        /// before doing anything, and UpdateButtonStates derives every button's enabled state from
        /// it. The handlers' awaits resume on the UI thread, so a plain bool is read and written
        /// from that one thread.
        /// </summary>
        private bool _isRunningDiagnostics = false;
        /// <summary>
        /// Non-null only while a run is in progress. A new source is created for each run and
        /// disposed and cleared in that run's finally block. btnStop_Click relies on the null check
        /// to tell whether there is anything to cancel.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// The order of these calls matters. InitializeApplication touches txtLogOutput and the
        /// buttons, so the designer controls must already exist. SetApplicationIcon runs last so
        /// that its error path can log through the logger once the logger has been set up.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            InitializeApplication();
            SetApplicationIcon();
        }

        #region Application Icon

        /// <summary>
        /// If CreateRj45Icon returns null, the form keeps whatever icon it already had. Any
        /// exception is logged instead of being allowed to stop the form from opening.
        /// </summary>
        private void SetApplicationIcon()
        {
            try
            {
                // Try to create a custom RJ45 icon
                var icon = CreateRj45Icon();
                if (icon != null)
                {
                    this.Icon = icon;
                }
            }
            catch (Exception ex)
            {
                // _logger is still null if InitializeApplication failed before assigning it. The
                // null-conditional call skips logging in that case instead of throwing.
                _logger?.LogError($"Failed to set application icon: {ex.Message}");
            }
        }

        /// <summary>
        /// Draws a 32x32 icon with GDI+ in layers, where each later layer paints over the earlier
        /// ones: a gradient disc, white rings, a centre dot, four spokes, four orange dots and a
        /// letter. The bitmap is then converted to an Icon. Any failure returns null.
        /// </summary>
        private Icon CreateRj45Icon()
        {
            try
            {
                // Create a 32x32 bitmap for the icon
                using (Bitmap bitmap = new Bitmap(32, 32))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        // Set up graphics
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                        // Clearing to transparent keeps the area outside the disc transparent in
                        // the finished icon.
                        graphics.Clear(Color.Transparent);

                        // Main connector body (circle)
                        Color primaryColor = Color.FromArgb(0, 120, 215); // Microsoft blue
                        Color secondaryColor = Color.FromArgb(0, 90, 180); // Darker blue
                        Color accentColor = Color.FromArgb(255, 140, 0); // Orange for contact indicators
                        
                        // Main connector shape
                        using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                            new Rectangle(0, 0, 32, 32), 
                            primaryColor, 
                            secondaryColor, 
                            System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                        using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                        {
                            // The ellipse at (4,4) with size 24 spans pixels 4 to 28 on each axis.
                            // This leaves a 4-pixel margin at the edges where the orange dots are
                            // drawn later.
                            path.AddEllipse(4, 4, 24, 24); // Circular connector body
                            
                            // The gradient rectangle covers the whole 32x32 canvas vertically, so
                            // the top of the disc at y=4 is close to the lighter blue and the
                            // bottom at y=28 is close to the darker one.
                            graphics.FillPath(brush, path);
                            using (var outlinePen = new Pen(primaryColor, 1))
                            {
                                graphics.DrawPath(outlinePen, path);
                            }
                        }

                        // Draw concentric rings
                        using (var ringPen = new Pen(Color.White, 2))
                        {
                            // All three rings are centred on (16,16). For example, 8 + 16/2 = 16,
                            // 10 + 12/2 = 16 and 12 + 8/2 = 16, with diameters of 16, 12 and 8.
                            graphics.DrawEllipse(ringPen, 8, 8, 16, 16);
                            graphics.DrawEllipse(ringPen, 10, 10, 12, 12);
                            graphics.DrawEllipse(ringPen, 12, 12, 8, 8);
                        }

                        // Draw center indicator
                        using (var centerBrush = new SolidBrush(Color.White))
                        {
                            // A 4-pixel dot at (14,14) is centred on (16,16), inside the smallest
                            // ring.
                            graphics.FillEllipse(centerBrush, 14, 14, 4, 4);
                        }

                        // Draw connection lines on each side
                        using (var linePen = new Pen(Color.White, 1.5f))
                        {
                            // Each spoke runs from the edge of the disc (4 or 28) inward to 8 or
                            // 24, which is the outer edge of the 16-pixel ring.
                            graphics.DrawLine(linePen, 16, 4, 16, 8);
                            graphics.DrawLine(linePen, 16, 24, 16, 28);
                            graphics.DrawLine(linePen, 4, 16, 8, 16);
                            graphics.DrawLine(linePen, 24, 16, 28, 16);
                        }

                        // Draw connection status lights
                        using (var accentBrush = new SolidBrush(accentColor))
                        {
                            // Each 4-pixel dot is centred on a point where the disc edge crosses
                            // an axis. For example, (14,2) has its centre at (16,4), the top of
                            // the disc, and (26,14) has its centre at (28,16), the right edge.
                            graphics.FillEllipse(accentBrush, 14, 2, 4, 4);
                            graphics.FillEllipse(accentBrush, 14, 26, 4, 4);
                            graphics.FillEllipse(accentBrush, 2, 14, 4, 4);
                            graphics.FillEllipse(accentBrush, 26, 14, 4, 4);
                        }

                        // Add "K" letter in center for SyvoNex branding
                        using (var font = new Font("Arial", 8, FontStyle.Bold))
                        using (var textBrush = new SolidBrush(Color.White))
                        {
                            // The letter is laid out inside the central 8x8 box, from (12,12) to
                            // (20,20), on top of the rings and the centre dot.
                            var textRect = new RectangleF(12, 12, 8, 8);
                            graphics.DrawString("K", font, textBrush, textRect);
                        }

                        // Convert bitmap to icon
                        IntPtr hIcon = bitmap.GetHicon();
                        // GetHicon creates a separate icon handle from the bitmap. The returned
                        // Icon is built from that handle, so it stays usable after the using
                        // blocks dispose the bitmap and the Graphics object.
                        return Icon.FromHandle(hIcon);
                    }
                }
            }
            catch
            {
                // A null result tells SetApplicationIcon to keep the current icon.
                return null;
            }
        }

        #endregion

        #region Application Initialization

        /// <summary>
        /// Creates the shared objects in dependency order. The configuration comes first because
        /// the logger and the services read it. The logger is bound to the text box before anything
        /// is logged. If any step throws, a message box is shown and the form still opens, but the
        /// fields that would have been assigned after the failing step stay null.
        /// </summary>
        private void InitializeApplication()
        {
            try
            {
                // Initialize services
                _config = new AppConfig();
                _logger = Logger.Instance;
                // Must come before the first log call so that the startup messages appear in the
                // window as well as wherever the logger writes them.
                _logger.SetLogTextBox(txtLogOutput);

                // Configure logger with current settings
                _logger.Configure(_config.LogDirectory, _config.LogFileName, _config.EnableDetailedLogging);

                // Initialize network diagnostics
                _networkDiagnostics = new NetworkDiagnostics(_config);

                // Initialize email service
                _emailService = new EmailService();

                // Initialize TCP ping service
                _tcpPingService = new TcpPingService(_config);

                // Initialize STUN service
                _stunService = new StunService();

                // Initialize MTU service
                _mtuService = new MtuService(_config);

                // Setup UI
                SetupUI();

                _logger.LogInfo("K-Network application started");
                // This logs the type name of the configuration object, not a file path.
                _logger.LogInfo($"Configuration loaded from: {_config.GetType().Name}");
                _logger.LogInfo("Ready to perform network diagnostics");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to initialize application: {ex.Message}", "Initialization Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs after InitializeComponent, so these values replace the designer's values. For the
        /// log box, the designer set both scroll bars and no word wrap; this method changes it to a
        /// vertical scroll bar and word wrap. Button labels are also set again here.
        /// </summary>
        private void SetupUI()
        {
            // Set window properties
            this.Text = "K-Network - Network Monitoring Tool";
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.CenterScreen;
            
            // Setup colors
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.Font = new Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            
            // Setup log text area
            txtLogOutput.BackColor = Color.Black;
            txtLogOutput.ForeColor = Color.LimeGreen;
            txtLogOutput.Font = new Font("Consolas", 9F, System.Drawing.FontStyle.Regular);
            txtLogOutput.ReadOnly = true;
            txtLogOutput.ScrollBars = ScrollBars.Vertical;
            txtLogOutput.WordWrap = true;
            
            // Setup buttons
            ConfigureButton(btnStart, "Start All Tests", Color.FromArgb(0, 120, 215));
            ConfigureButton(btnPing, "Ping", Color.FromArgb(107, 107, 107));
            ConfigureButton(btnTraceRoute, "Trace Route", Color.FromArgb(107, 107, 107));
            ConfigureButton(btnDnsCheck, "DNS Check", Color.FromArgb(107, 107, 107));
            ConfigureButton(btnProxyCheck, "Proxy Check", Color.FromArgb(107, 107, 107));
            ConfigureButton(btnConnectivity, "Connectivity", Color.FromArgb(107, 107, 107));
            ConfigureButton(btnTcpPing, "TCP Ping", Color.FromArgb(107, 107, 107));
            ConfigureButton(btnStunTest, "STUN Test", Color.FromArgb(107, 107, 107));
            ConfigureButton(btnMtuTest, "MTU Test", Color.FromArgb(107, 107, 107));
            ConfigureButton(btnSendEmail, "Open Logs", Color.FromArgb(0, 150, 0));
            ConfigureButton(btnStop, "Stop", Color.FromArgb(200, 80, 80));
            ConfigureButton(btnClearLog, "Clear Log", Color.FromArgb(200, 80, 80));
            
            // Update button states
            UpdateButtonStates();
        }

        /// <summary>
        /// Applies flat styling and adds hover handlers. UseVisualStyleBackColor must be false,
        /// otherwise the visual style paints over BackColor. Each call adds one more MouseEnter and
        /// MouseLeave pair to the button.
        /// </summary>
        private void ConfigureButton(Button button, string text, Color backColor)
        {
            button.Text = text;
            button.BackColor = backColor;
            button.ForeColor = Color.White;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.Font = new Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            button.Cursor = Cursors.Hand;
            button.UseVisualStyleBackColor = false;
            
            // Add hover effect
            button.MouseEnter += (s, e) => {
                // Lightens each channel by 20, capped at 255. For example, (0,120,215) becomes
                // (20,140,235), and (200,80,80) becomes (220,100,100).
                button.BackColor = Color.FromArgb(
                    Math.Min(255, backColor.R + 20),
                    Math.Min(255, backColor.G + 20),
                    Math.Min(255, backColor.B + 20));
            };
            
            button.MouseLeave += (s, e) => {
                // Restores the exact base colour captured when ConfigureButton was called, not
                // whatever colour the button shows at that moment.
                button.BackColor = backColor;
            };
        }

        /// <summary>
        /// While a run is active, every test button and the Open Logs button are disabled, Stop is
        /// enabled, and Clear Log stays usable. Because the flag is shared by all handlers, the
        /// Start button shows "Running..." during any single test as well as during a full run.
        /// </summary>
        private void UpdateButtonStates()
        {
            bool isEnabled = !_isRunningDiagnostics;
            
            btnStart.Enabled = isEnabled;
            btnPing.Enabled = isEnabled;
            btnTraceRoute.Enabled = isEnabled;
            btnDnsCheck.Enabled = isEnabled;
            btnProxyCheck.Enabled = isEnabled;
            btnConnectivity.Enabled = isEnabled;
            btnTcpPing.Enabled = isEnabled;
            btnStunTest.Enabled = isEnabled;
            btnMtuTest.Enabled = isEnabled;
            btnSendEmail.Enabled = isEnabled;
            btnStop.Enabled = _isRunningDiagnostics;
            btnClearLog.Enabled = true;
            
            // Update button text based on state
            btnStart.Text = _isRunningDiagnostics ? "Running..." : "Start All Tests";
        }

        #endregion

        #region Event Handlers

        private async void btnStart_Click(object sender, EventArgs e)
        {
            // The buttons are disabled during a run, but the menu items are not. Menu clicks reach
            // the same handlers, so this check is what prevents a second run from starting.
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            // The source is created before UpdateButtonStates enables Stop, so Stop never sees a
            // null source while it is enabled for this run.
            _cancellationTokenSource = new CancellationTokenSource();
            
            _logger.LogInfo("Setting _isRunningDiagnostics = true, updating button states...");
            UpdateButtonStates();
            // Logs the Stop button's state right after the button states are refreshed.
            _logger.LogInfo($"Stop button enabled: {btnStop.Enabled}, visible: {btnStop.Visible}");

            try
            {
                _logger.LogInfo("Starting comprehensive network diagnostics...");
                
                // Run all diagnostics
                var result = await _networkDiagnostics.RunAllDiagnosticsAsync(_cancellationTokenSource.Token);
                
                // Log summary
                _logger.LogInfo("=== DIAGNOSTIC SUMMARY ===");
                // GetSummary produces a text block, which is written as a single log entry.
                _logger.LogInfo(result.GetSummary());
                
                // Failures reported inside the result without an exception are logged here with
                // the result's ErrorMessage. Failures that throw go to the catch blocks below.
                if (result.Success)
                {
                    _logger.LogSuccess("All diagnostics completed successfully");
                }
                else
                {
                    _logger.LogError($"Diagnostics completed with errors: {result.ErrorMessage}");
                }
            }
            catch (OperationCanceledException)
            {
                // OperationCanceledException is a subclass of Exception, so this catch must come
                // before the general one. Otherwise a user cancellation would be logged as a
                // failure.
                _logger.LogWarning("Diagnostics cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Diagnostics failed: {ex.Message}");
            }
            finally
            {
                // Runs after success, cancellation or error. The source is cleared so that Stop
                // can tell nothing is running, and the buttons are re-enabled last, once the flag
                // is false.
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Logs a banner, then one line per host: round-trip milliseconds on success, or the
        /// failure status otherwise. It uses the same guard, cancellation and cleanup cycle as
        /// btnStart_Click.
        /// </summary>
        private async void btnPing_Click(object sender, EventArgs e)
        {
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateButtonStates();

            try
            {
                _logger.LogInfo("===========================================");
                _logger.LogInfo("           PING SERVICE STARTING");
                _logger.LogInfo("===========================================");
                var pingResults = await _networkDiagnostics.RunPingDiagnosticsAsync(_cancellationTokenSource.Token);
                
                foreach (var result in pingResults)
                {
                    if (result.Success)
                    {
                        _logger.LogSuccess($"Ping to {result.Hostname}: {result.RoundTripTime}ms");
                    }
                    else
                    {
                        _logger.LogError($"Ping to {result.Hostname} failed: {result.Status}");
                    }
                }
                _logger.LogInfo("===========================================");
                _logger.LogInfo("           PING SERVICE COMPLETED");
                _logger.LogInfo("===========================================");
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("Ping diagnostics cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Ping diagnostics failed: {ex.Message}");
            }
            finally
            {
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// For each target, logs the hostname, then each hop on its own indented line, then Success
        /// or Failed.
        /// </summary>
        private async void btnTraceRoute_Click(object sender, EventArgs e)
        {
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateButtonStates();

            try
            {
                _logger.LogInfo("===========================================");
                _logger.LogInfo("        TRACE ROUTE SERVICE STARTING");
                _logger.LogInfo("===========================================");
                var traceResults = await _networkDiagnostics.RunTraceRouteDiagnosticsAsync(_cancellationTokenSource.Token);
                
                foreach (var result in traceResults)
                {
                    _logger.LogInfo($"Traceroute to {result.Hostname}:");
                    foreach (var hop in result.Hops)
                    {
                        _logger.LogInfo($"  {hop}");
                    }
                    _logger.LogInfo($"Result: {(result.Success ? "Success" : "Failed")}");
                }
                _logger.LogInfo("===========================================");
                _logger.LogInfo("        TRACE ROUTE SERVICE COMPLETED");
                _logger.LogInfo("===========================================");
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("Traceroute diagnostics cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Traceroute diagnostics failed: {ex.Message}");
            }
            finally
            {
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Logs the number of system DNS servers and each server with its interface name. The
        /// domain name is shown only when the machine is a domain member. Then it logs the count of
        /// resolution tests and whether forward resolution succeeded for each server.
        /// </summary>
        private async void btnDnsCheck_Click(object sender, EventArgs e)
        {
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateButtonStates();

            try
            {
                _logger.LogInfo("Starting DNS diagnostics...");
                var dnsResult = await _networkDiagnostics.RunDnsDiagnosticsAsync(_cancellationTokenSource.Token);
                
                _logger.LogInfo("=== DNS DIAGNOSTIC RESULTS ===");
                _logger.LogInfo($"System DNS Servers: {dnsResult.SystemDnsServers.Count}");
                foreach (var dns in dnsResult.SystemDnsServers)
                {
                    _logger.LogInfo($"  {dns.Address} ({dns.InterfaceName})");
                }
                
                _logger.LogInfo($"Domain Membership: {(dnsResult.DomainMembership.IsDomainMember ? "Yes" : "No")}");
                if (dnsResult.DomainMembership.IsDomainMember)
                {
                    _logger.LogInfo($"  Domain: {dnsResult.DomainMembership.DomainName}");
                }
                
                _logger.LogInfo($"DNS Resolution Tests: {dnsResult.DnsResolutionTests.Count}");
                foreach (var test in dnsResult.DnsResolutionTests)
                {
                    _logger.LogInfo($"  {test.DnsServer}: {(test.ForwardResolutionSuccess ? "Success" : "Failed")}");
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("DNS diagnostics cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"DNS diagnostics failed: {ex.Message}");
            }
            finally
            {
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Reports three separate proxy sources: system settings, Internet Options and the registry
        /// PAC entry. The address, server or URL is shown only when that source is enabled.
        /// </summary>
        private async void btnProxyCheck_Click(object sender, EventArgs e)
        {
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateButtonStates();

            try
            {
                _logger.LogInfo("Starting proxy diagnostics...");
                var proxyResult = await _networkDiagnostics.RunProxyDiagnosticsAsync(_cancellationTokenSource.Token);
                
                _logger.LogInfo("=== PROXY DIAGNOSTIC RESULTS ===");
                _logger.LogInfo($"System Proxy: {(proxyResult.SystemProxySettings.IsProxyEnabled ? "Enabled" : "Disabled")}");
                if (proxyResult.SystemProxySettings.IsProxyEnabled)
                {
                    _logger.LogInfo($"  Address: {proxyResult.SystemProxySettings.ProxyAddress}");
                }
                
                _logger.LogInfo($"Internet Options Proxy: {(proxyResult.InternetOptionsProxy.IsEnabled ? "Enabled" : "Disabled")}");
                if (proxyResult.InternetOptionsProxy.IsEnabled)
                {
                    _logger.LogInfo($"  Server: {proxyResult.InternetOptionsProxy.ProxyServer}");
                }
                
                _logger.LogInfo($"PAC File: {(proxyResult.RegistryProxySettings.IsPacEnabled ? "Enabled" : "Disabled")}");
                if (proxyResult.RegistryProxySettings.IsPacEnabled)
                {
                    _logger.LogInfo($"  URL: {proxyResult.RegistryProxySettings.PacFileUrl}");
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("Proxy diagnostics cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Proxy diagnostics failed: {ex.Message}");
            }
            finally
            {
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Logs each interface with its IPv4 addresses in address/prefix form, each default gateway
        /// with its reachability, and the DHCP state with its servers joined by commas when DHCP is
        /// enabled. It then logs the hosts file text and the ipconfig output, each as one entry.
        /// </summary>
        private async void btnConnectivity_Click(object sender, EventArgs e)
        {
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateButtonStates();

            try
            {
                _logger.LogInfo("Starting connectivity diagnostics...");
                var connectivityResult = await _networkDiagnostics.RunConnectivityDiagnosticsAsync(_cancellationTokenSource.Token);
                
                _logger.LogInfo("=== CONNECTIVITY DIAGNOSTIC RESULTS ===");
                _logger.LogInfo($"Network Interfaces: {connectivityResult.IpConfiguration.Count}");
                foreach (var iface in connectivityResult.IpConfiguration)
                {
                    _logger.LogInfo($"  {iface.Name}: {iface.Type}");
                    foreach (var ip in iface.Ipv4Addresses)
                    {
                        _logger.LogInfo($"    IPv4: {ip.Address}/{ip.PrefixLength}");
                    }
                }
                
                _logger.LogInfo($"Default Gateways: {connectivityResult.DefaultGateways.Count}");
                foreach (var gateway in connectivityResult.DefaultGateways)
                {
                    _logger.LogInfo($"  {gateway.Address} ({(gateway.IsReachable ? "Reachable" : "Unreachable")})");
                }
                
                _logger.LogInfo($"DHCP: {(connectivityResult.DhcpConfiguration.IsDhcpEnabled ? "Enabled" : "Disabled")}");
                if (connectivityResult.DhcpConfiguration.IsDhcpEnabled)
                {
                    _logger.LogInfo($"  Servers: {string.Join(", ", connectivityResult.DhcpConfiguration.DhcpServers)}");
                }
                
                _logger.LogInfo("=== HOSTS FILE CONTENT ===");
                _logger.LogInfo(connectivityResult.HostsFileContent);
                
                _logger.LogInfo("=== IPCONFIG /ALL OUTPUT ===");
                _logger.LogInfo(connectivityResult.IpConfigAllOutput);
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("Connectivity diagnostics cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Connectivity diagnostics failed: {ex.Message}");
            }
            finally
            {
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Uses _tcpPingService instead of _networkDiagnostics. Successful targets are logged with
        /// host, port and response time. Failed targets are logged with the status and the error
        /// message.
        /// </summary>
        private async void btnTcpPing_Click(object sender, EventArgs e)
        {
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateButtonStates();

            try
            {
                _logger.LogInfo("Starting TCP ping diagnostics...");
                var tcpResults = await _tcpPingService.TcpPingConfiguredTargetsAsync(_cancellationTokenSource.Token);
                
                _logger.LogInfo("=== TCP PING RESULTS ===");
                foreach (var result in tcpResults)
                {
                    if (result.Success)
                    {
                        _logger.LogSuccess($"TCP {result.Hostname}:{result.Port} - Connected ({result.ResponseTime}ms)");
                    }
                    else
                    {
                        _logger.LogError($"TCP {result.Hostname}:{result.Port} - {result.Status}: {result.ErrorMessage}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("TCP ping diagnostics cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"TCP ping diagnostics failed: {ex.Message}");
            }
            finally
            {
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Logs the public address from STUN and from the web service side by side, the NAT type,
        /// and the local addresses joined by commas. Then it logs one line per STUN server.
        /// </summary>
        private async void btnStunTest_Click(object sender, EventArgs e)
        {
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateButtonStates();

            try
            {
                _logger.LogInfo("Starting STUN analysis...");
                var stunResult = await _stunService.PerformStunAnalysisAsync(_cancellationTokenSource.Token);
                
                _logger.LogInfo("=== STUN ANALYSIS RESULTS ===");
                _logger.LogInfo($"Public IP Address: {stunResult.PublicIpAddress}");
                _logger.LogInfo($"Public IP (Web Service): {stunResult.PublicIpWebService}");
                _logger.LogInfo($"NAT Type: {stunResult.NatType}");
                _logger.LogInfo($"Local Addresses: {string.Join(", ", stunResult.LocalAddresses.Select(ip => ip.ToString()))}");
                _logger.LogInfo("STUN Server Tests:");
                
                foreach (var test in stunResult.StunTests)
                {
                    if (test.Success)
                    {
                        // The F0 format rounds the response time to whole milliseconds. For
                        // example, 23.6 is shown as 24.
                        _logger.LogSuccess($"  {test.Server} - {test.ResponseTime:F0}ms - Mapped: {test.MappedAddress}");
                    }
                    else
                    {
                        _logger.LogError($"  {test.Server} - Failed: {test.ErrorMessage}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("STUN analysis cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"STUN analysis failed: {ex.Message}");
            }
            finally
            {
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Logs the overall optimal MTU, then for each interface either the largest MTU that worked
        /// and the first one that failed, along with the targets tested, or the error message.
        /// </summary>
        private async void btnMtuTest_Click(object sender, EventArgs e)
        {
            if (_isRunningDiagnostics)
                return;

            _isRunningDiagnostics = true;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateButtonStates();

            try
            {
                _logger.LogInfo("Starting MTU analysis...");
                var mtuResult = await _mtuService.PerformMtuAnalysisAsync(_cancellationTokenSource.Token);
                
                _logger.LogInfo("=== MTU ANALYSIS RESULTS ===");
                _logger.LogInfo($"Optimal MTU: {mtuResult.OptimalMtu}");
                
                foreach (var test in mtuResult.MtuTests)
                {
                    if (test.Success)
                    {
                        _logger.LogSuccess($"Interface {test.InterfaceName}: Max working MTU = {test.MaxWorkingMtu}, First failing = {test.FirstFailingMtu}");
                        _logger.LogInfo($"  Test targets: {string.Join(", ", test.TestTargets)}");
                    }
                    else
                    {
                        _logger.LogError($"Interface {test.InterfaceName}: Failed - {test.ErrorMessage}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("MTU analysis cancelled by user");
            }
            catch (Exception ex)
            {
                _logger.LogError($"MTU analysis failed: {ex.Message}");
            }
            finally
            {
                _isRunningDiagnostics = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Cancel only signals the token. The running handler finishes its cleanup in its own
        /// finally block once the awaited service call returns or throws. When no run is active the
        /// source is null, so only a warning is logged.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            _logger.LogInfo("Stop button clicked!");
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _logger.LogInfo("Stop requested by user - cancellation token triggered");
            }
            else
            {
                _logger.LogWarning("Stop button clicked but no cancellation token available");
            }
        }

        /// <summary>
        /// Opens the log directory in Explorer and shows instructions in a message box. If the
        /// directory does not exist, it is created first, then opened. Any exception is both logged
        /// and shown to the user.
        /// </summary>
        private void btnSendEmail_Click(object sender, EventArgs e)
        {
            try
            {
                _logger.LogInfo("Opening log files for email sharing...");

                // Open log directory in Explorer for easy file access
                string logDirectory = _config?.LogDirectory ?? Path.Combine(Application.StartupPath, "Logs");
                
                if (Directory.Exists(logDirectory))
                {
                    System.Diagnostics.Process.Start("explorer.exe", logDirectory);
                    _logger.LogSuccess($"Log directory opened: {logDirectory}");
                    _logger.LogInfo("You can now copy the log files and paste them into your email client");
                    
                    MessageBox.Show(
                        $"Log directory opened in Windows Explorer!\n\n" +
                        $"Location: {logDirectory}\n\n" +
                        $"You can now:\n" +
                        $"1. Select the log files you want to share\n" +
                        $"2. Copy them (Ctrl+C)\n" +
                        $"3. Open your email client\n" +
                        $"4. Paste the files as attachments\n\n" +
                        $"This method is more reliable than direct email sending.",
                        "Log Files Ready for Email",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information
                    );
                }
                else
                {
                    _logger.LogWarning("Log directory not found. Creating it now...");
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(logDirectory);
                    System.Diagnostics.Process.Start("explorer.exe", logDirectory);
                    _logger.LogSuccess($"Log directory created and opened: {logDirectory}");
                    
                    MessageBox.Show(
                        $"Log directory created and opened!\n\n" +
                        $"Location: {logDirectory}\n\n" +
                        $"Log files will appear here as you run diagnostics.",
                        "Log Directory Created",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information
                    );
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to open log directory: {ex.Message}");
                MessageBox.Show(
                    $"Failed to open log directory:\n\n{ex.Message}",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }

        /// <summary>
        /// The clear happens first, so the confirmation message becomes the first entry of the
        /// emptied log.
        /// </summary>
        private void btnClearLog_Click(object sender, EventArgs e)
        {
            _logger.ClearLog();
            _logger.LogInfo("Log display and log file cleared by user");
        }

        /// <summary>
        /// Loads a configuration from the chosen file, reconfigures the logger, and rebuilds the
        /// three services that take the configuration. If the AppConfig constructor throws, the
        /// previous configuration stays in place. If a later step throws, _config has already been
        /// replaced. Cancelling the dialog changes nothing.
        /// </summary>
        private void openConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "XML Configuration Files|*.xml|All Files|*.*";
                openFileDialog.Title = "Open Configuration File";
                
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        _config = new AppConfig(openFileDialog.FileName);
                        _logger.Configure(_config.LogDirectory, _config.LogFileName, _config.EnableDetailedLogging);
                        _networkDiagnostics = new NetworkDiagnostics(_config);
                        _tcpPingService = new TcpPingService(_config);
                        _mtuService = new MtuService(_config);
                        _logger.LogInfo($"Configuration loaded from: {openFileDialog.FileName}");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Failed to load configuration: {ex.Message}", "Configuration Error", 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void saveConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "XML Configuration Files|*.xml|All Files|*.*";
                saveFileDialog.Title = "Save Configuration File";
                // Suggests config.xml as the file name. The user can choose any path, and the
                // current _config is written there.
                saveFileDialog.FileName = "config.xml";
                
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        _config.SaveConfiguration(saveFileDialog.FileName);
                        _logger.LogInfo($"Configuration saved to: {saveFileDialog.FileName}");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Failed to save configuration: {ex.Message}", "Configuration Error", 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Changes LogDirectory on the existing configuration object and reconfigures the logger to
        /// use it. This does not write the configuration to disk; that happens only through Save
        /// Configuration or the configuration editor.
        /// </summary>
        private void setLogLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "Select Log Directory";
                // Preselects the current log directory so the dialog opens at that location.
                folderBrowserDialog.SelectedPath = _config.LogDirectory;
                
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    _config.LogDirectory = folderBrowserDialog.SelectedPath;
                    _logger.Configure(_config.LogDirectory, _config.LogFileName, _config.EnableDetailedLogging);
                    _logger.LogInfo($"Log directory changed to: {folderBrowserDialog.SelectedPath}");
                }
            }
        }

        /// <summary>
        /// The editor receives the same _config instance. On OK, that instance is saved with the
        /// parameterless SaveConfiguration overload, so the destination is whatever that method
        /// chooses. Cancelling the editor skips the save.
        /// </summary>
        private void configurationEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (var configEditor = new ConfigEditor(_config))
                {
                    var result = configEditor.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        // Save the updated configuration
                        _config.SaveConfiguration();
                        _logger.LogInfo("Configuration updated successfully");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to open configuration editor: {ex.Message}", "Configuration Editor Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows a fixed information box with the tool's name and description.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show(
                "K-Network - Network Monitoring Tool\n\n" +
                "By: Alex Morgan\n" +
                "Website: https://www.amorgan.example\n\n" +
                "A comprehensive network diagnostics tool for Windows.\n" +
                "Open source and free to use.\n\n" +
                "Built with .NET Framework 4.8",
                "About K-Network",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
            );
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close goes through the form's normal closing path, which ends in the Dispose
            // override of the designer half of this class.
            this.Close();
        }

        #endregion

        #region Menu Event Handlers

        private void clearLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shares the Clear Log button's handler, so the menu item and the button behave the
            // same way.
            this.btnClearLog_Click(sender, e);
        }

        private void pingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Forwards to the async handler without awaiting it, so this method returns at the
            // handler's first await. The handler's own running-flag check is what blocks a second
            // run, because menu items are not disabled during a run.
            this.btnPing_Click(sender, e);
        }

        private void traceRouteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.btnTraceRoute_Click(sender, e);
        }

        private void dnsCheckToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.btnDnsCheck_Click(sender, e);
        }

        private void proxyCheckToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.btnProxyCheck_Click(sender, e);
        }

        private void connectivityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.btnConnectivity_Click(sender, e);
        }

        #endregion
    }
}
