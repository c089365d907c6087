/*
 * Builds a plain-text diagnostic report (machine details, the tail of the log file and the active
 * network interfaces) and tries to deliver it by three routes in a fixed order.
 * SendDiagnosticLogsAsync first hands a mailto link to the shell, then sends over SMTP with
 * settings typed into a dialog, and finally copies the text to the clipboard. Each route catches
 * its own exceptions and reports the outcome as an EmailResult, so the caller stops at the first
 * result whose Success is true. The one Logger instance records every step, and the settings
 * dialog and clipboard tie the SMTP and clipboard routes to a Windows Forms UI.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Windows.Forms;

namespace SyvoNex.Services
{
    /// <summary>
    /// Service for sending diagnostic information via email
    /// </summary>
    public class EmailService
    {
        /// <summary>
        /// Taken from the Logger singleton once, in the constructor, and used by every method to
        /// record progress and errors.
        /// </summary>
        private readonly Logger _logger;

        public EmailService()
        {
            _logger = Logger.Instance;
        }

        /// <summary>
        /// Send diagnostic logs and system information via email
        /// </summary>
        public async Task<EmailResult> SendDiagnosticLogsAsync(string recipientEmail, string subject = null)
        {
            _logger.LogInfo("Starting email diagnostic logs process");
            
            // Each delivery helper catches its own exceptions, so this catch mainly sees failures
            // raised while the report is built.
            try
            {
                // Generate email content
                var emailContent = await GenerateEmailContentAsync();
                
                // Default subject if not provided
                if (string.IsNullOrEmpty(subject))
                {
                    // Builds the default subject from the machine name and local time, for example
                    // "... - PC01 - 2024-03-05 14:07"; a null or empty subject both take this
                    // path.
                    subject = $"K-Network Diagnostic Report - {Environment.MachineName} - {DateTime.Now:yyyy-MM-dd HH:mm}";
                }

                // Try different email methods in order of preference
                var result = await TrySendViaOutlookAsync(recipientEmail, subject, emailContent);
                // The order is the preference: the first successful route returns at once, so SMTP
                // is tried only when the mail link is not opened.
                if (result.Success) return result;

                result = await TrySendViaSMTPAsync(recipientEmail, subject, emailContent);
                if (result.Success) return result;

                // The clipboard result is returned whether or not it succeeds, so a failed copy is
                // what the caller receives after all three routes fail.
                result = await CopyToClipboardAsync(recipientEmail, subject, emailContent);
                return result;
            }
            catch (Exception ex)
            {
                // Method is set to "Error" here, unlike the route names "Outlook", "SMTP" and
                // "Clipboard" used elsewhere, so callers can tell a build failure from a failed
                // route.
                _logger.LogError("Email sending failed: " + ex.Message);
                return new EmailResult
                {
                    Success = false,
                    Method = "Error",
                    Message = "Failed to send email: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Try to send email via Outlook
        /// </summary>
        private async Task<EmailResult> TrySendViaOutlookAsync(string recipientEmail, string subject, string content)
        {
            try
            {
                _logger.LogInfo("Attempting to send via Outlook");

                // Without a detected install the mail link is not attempted at all and control
                // falls through to SMTP.
                if (!IsOutlookInstalled())
                {
                    return new EmailResult
                    {
                        Success = false,
                        Method = "Outlook",
                        Message = "Outlook is not installed"
                    };
                }

                // Open a pre-filled email via a mailto link
                var mailtoLink = "mailto:" + recipientEmail + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(content);
                // EscapeDataString lengthens the text, since each space becomes "%20" (three
                // characters for one), so a modest report can still exceed the limit and force the
                // SMTP route.
                if (mailtoLink.Length > 2083) // INTERNET_MAX_URL_LENGTH: the shell and mail clients cut longer links
                {
                    return new EmailResult
                    {
                        Success = false,
                        Method = "Outlook",
                        Message = "The report is too long for a mail link"
                    };
                }

                // With UseShellExecute set, the link is opened by whichever program Windows has
                // registered for mailto links, not by a fixed executable.
                var psi = new ProcessStartInfo
                {
                    FileName = mailtoLink,
                    UseShellExecute = true
                };

                Process.Start(psi);
                _logger.LogSuccess("Outlook launched successfully");

                // Success here means only that the link was launched; the user still has to press
                // send, and nothing reports whether the mail went out.
                return new EmailResult
                {
                    Success = true,
                    Method = "Outlook",
                    Message = "Outlook launched with pre-filled email. Please review and send."
                };
            }
            catch (Exception ex)
            {
                _logger.LogError("Outlook sending failed: " + ex.Message);
                return new EmailResult
                {
                    Success = false,
                    Method = "Outlook",
                    Message = "Outlook failed: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Try to send email via SMTP
        /// </summary>
        private async Task<EmailResult> TrySendViaSMTPAsync(string recipientEmail, string subject, string content)
        {
            try
            {
                _logger.LogInfo("Attempting to send via SMTP");

                // Ask the user for SMTP settings
                var smtpSettings = await GetSMTPSettingsAsync();
                // Null comes back when the dialog is cancelled or throws, which makes this route
                // fail and moves on to the clipboard.
                if (smtpSettings == null)
                {
                    return new EmailResult
                    {
                        Success = false,
                        Method = "SMTP",
                        Message = "SMTP settings not provided"
                    };
                }

                // The client and message sit in using blocks so the connection and message
                // resources are released even when SendMailAsync throws.
                using (var client = new SmtpClient(smtpSettings.Server, smtpSettings.Port))
                {
                    client.EnableSsl = smtpSettings.UseSSL;
                    // The username doubles as the sender address below, so it must be a valid mail
                    // address or MailAddress throws and this route fails.
                    client.Credentials = new NetworkCredential(smtpSettings.Username, smtpSettings.Password);

                    using (var message = new MailMessage
                    {
                        From = new MailAddress(smtpSettings.Username),
                        Subject = subject,
                        Body = content,
                        IsBodyHtml = false
                    })
                    {
                        // An invalid recipient string makes this Add throw, which is reported
                        // through the catch as an SMTP failure.
                        message.To.Add(recipientEmail);

                        await client.SendMailAsync(message);
                    }
                }

                _logger.LogSuccess("Email sent via SMTP successfully");

                return new EmailResult
                {
                    Success = true,
                    Method = "SMTP",
                    Message = "Email sent successfully via SMTP"
                };
            }
            catch (Exception ex)
            {
                // Any SMTP error (bad server, port, credentials or address) ends here with Success
                // false, which lets the caller fall back to the clipboard.
                _logger.LogError("SMTP sending failed: " + ex.Message);
                return new EmailResult
                {
                    Success = false,
                    Method = "SMTP",
                    Message = "SMTP failed: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Copy email content to clipboard as fallback
        /// </summary>
        private async Task<EmailResult> CopyToClipboardAsync(string recipientEmail, string subject, string content)
        {
            try
            {
                // The copied text puts To and Subject header lines above the body so the user can
                // paste everything into a mail client by hand.
                _logger.LogInfo("Copying email content to clipboard");

                // Format email content
                var emailText = $"To: {recipientEmail}\n" +
                               $"Subject: {subject}\n\n" +
                               $"{content}\n\n" +
                               "---\n" +
                               "Generated by K-Network Diagnostic Tool\n" +
                               "By: Sam Placeholder\n" +
                               "Website: https://www.toolmaker.example";

                // Copy to clipboard
                Clipboard.SetText(emailText);
                _logger.LogSuccess("Email content copied to clipboard");

                // The clipboard needs a thread in single-threaded apartment mode; when it is
                // unavailable or locked, SetText throws and the catch below reports the failure.
                return new EmailResult
                {
                    Success = true,
                    Method = "Clipboard",
                    Message = "Email content copied to clipboard. Please paste into your email client."
                };
            }
            catch (Exception ex)
            {
                _logger.LogError("Clipboard copy failed: " + ex.Message);
                return new EmailResult
                {
                    Success = false,
                    Method = "Clipboard",
                    Message = "Clipboard failed: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Generate email content with diagnostic information
        /// </summary>
        private async Task<string> GenerateEmailContentAsync()
        {
            // The sections are appended in a fixed order: header, system facts, recent log lines,
            // network interfaces, then the footer.
            var content = new StringBuilder();

            content.AppendLine("K-Network Diagnostic Report");
            content.AppendLine("==========================");
            content.AppendLine();
            content.AppendLine($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            content.AppendLine("Computer: " + Environment.MachineName);
            content.AppendLine("User: " + Environment.UserName);
            content.AppendLine("OS: " + Environment.OSVersion.VersionString);
            content.AppendLine("Domain: " + Environment.UserDomainName);
            content.AppendLine();

            // System information
            content.AppendLine("System Information:");
            content.AppendLine("------------------");
            content.AppendLine($"Processor Count: {Environment.ProcessorCount}");
            // Integer division truncates toward zero, e.g. 157,286,400 bytes gives 150 MB and
            // anything under 1 MB gives 0.
            content.AppendLine($"Working Set: {Environment.WorkingSet / 1024 / 1024} MB");
            content.AppendLine("System Directory: " + Environment.SystemDirectory);
            content.AppendLine();

            // Recent logs
            content.AppendLine("Recent Diagnostic Logs:");
            content.AppendLine("----------------------");
            // Both helpers return a fallback message instead of throwing, so one unreadable source
            // does not stop the rest of the report.
            var logContent = await GetRecentLogContentAsync();
            content.AppendLine(logContent);
            content.AppendLine();

            // Network configuration
            content.AppendLine("Network Configuration:");
            content.AppendLine("---------------------");
            var networkConfig = await GetNetworkConfigurationAsync();
            content.AppendLine(networkConfig);
            content.AppendLine();

            // Footer
            content.AppendLine("---");
            content.AppendLine("This report was generated by K-Network Diagnostic Tool");
            content.AppendLine("For technical support, please include this information.");
            content.AppendLine();
            content.AppendLine("K-Network - Network Monitoring Tool");
            content.AppendLine("By: Sam Placeholder");
            content.AppendLine("Website: https://www.toolmaker.example");

            return content.ToString();
        }

        /// <summary>
        /// Get recent log content for email
        /// </summary>
        private async Task<string> GetRecentLogContentAsync()
        {
            try
            {
                var logFilePath = Logger.Instance.GetLogFilePath();
                if (File.Exists(logFilePath))
                {
                    // Get last 50 lines for email (not too long)
                    var allLines = File.ReadAllLines(logFilePath);
                    // Keeps at most the last 50 lines: with 120 lines it skips 70; with 30 lines
                    // Max gives 0 and all 30 are kept.
                    var recentLines = allLines.Skip(Math.Max(0, allLines.Length - 50));
                    return string.Join(Environment.NewLine, recentLines);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to read log file: " + ex.Message);
            }

            // Reached both when the log file is missing and when reading it throws, so the report
            // always has text in this section.
            return "Log file not available or could not be read.";
        }

        /// <summary>
        /// Get network configuration information
        /// </summary>
        private async Task<string> GetNetworkConfigurationAsync()
        {
            try
            {
                var sb = new StringBuilder();

                // Only interfaces that are up and not loopback are listed; with none left the
                // section is an empty string.
                var interfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up)
                    .Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                foreach (var ni in interfaces)
                {
                    sb.AppendLine("Interface: " + ni.Name);
                    sb.AppendLine($"  Type: {ni.NetworkInterfaceType}");
                    sb.AppendLine($"  Status: {ni.OperationalStatus}");
                    
                    var properties = ni.GetIPProperties();
                    // Only IPv4 unicast addresses are written; IPv6 addresses on the same
                    // interface are skipped.
                    foreach (var ip in properties.UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            sb.AppendLine($"  IPv4: {ip.Address}/{ip.GetPrefixLength()}");
                        }
                    }
                    
                    // Gateways are written without a family filter, so an IPv6 gateway can appear
                    // even though IPv6 addresses do not.
                    foreach (var gateway in properties.GatewayAddresses)
                    {
                        sb.AppendLine($"  Gateway: {gateway.Address}");
                    }
                    sb.AppendLine();
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to get network configuration: " + ex.Message);
                return "Network configuration could not be retrieved.";
            }
        }

        /// <summary>
        /// Check if Outlook is installed
        /// </summary>
        private bool IsOutlookInstalled()
        {
            try
            {
                // Checks two fixed install locations first, then falls back to searching the
                // registry for version keys.
                var outlookPath = @"C:\Program Files\Microsoft Office\root\Office16\OUTLOOK.EXE";
                if (File.Exists(outlookPath))
                    return true;

                outlookPath = @"C:\Program Files (x86)\Microsoft Office\root\Office16\OUTLOOK.EXE";
                if (File.Exists(outlookPath))
                    return true;

                // Check registry for Outlook
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office"))
                {
                    if (key != null)
                    {
                        foreach (var subKeyName in key.GetSubKeyNames())
                        {
                            // Accepts version-style subkey names such as "16.0" and skips names
                            // like "Common" that lack a leading "1" or a dot.
                            if (subKeyName.StartsWith("1") && subKeyName.Contains("."))
                            {
                                using (var outlookKey = key.OpenSubKey(subKeyName + @"\Outlook\InstallRoot"))
                                {
                                    if (outlookKey != null)
                                    {
                                        // A missing Path value yields an empty string instead of
                                        // null, so ToString and Path.Combine do not throw.
                                        var installPath = outlookKey.GetValue("Path", "").ToString();
                                        if (File.Exists(Path.Combine(installPath, "OUTLOOK.EXE")))
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch
            {
                // Any registry or file-system error counts as not installed, which sends the
                // caller on to SMTP rather than failing outright.
                return false;
            }
        }

        /// <summary>
        /// Get SMTP settings from the user via the settings dialog
        /// </summary>
        private async Task<SMTPSettings> GetSMTPSettingsAsync()
        {
            try
            {
                // Show SMTP settings dialog
                using (var smtpDialog = new EmailSettingsDialog())
                {
                    // The dialog is modal, so this call blocks until the user closes it; only an
                    // OK result returns its Settings.
                    if (smtpDialog.ShowDialog() == DialogResult.OK)
                    {
                        return smtpDialog.Settings;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to get SMTP settings: " + ex.Message);
            }

            // Null is the agreed "no settings" signal that TrySendViaSMTPAsync checks for.
            return null;
        }
    }

    /// <summary>
    /// Email sending result
    /// </summary>
    public class EmailResult
    {
        /// <summary>
        /// True when the route completed its step, which for the mail link means launched, not
        /// delivered.
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Names the route that produced this result: "Outlook", "SMTP", "Clipboard" or "Error".
        /// </summary>
        public string Method { get; set; }
        /// <summary>
        /// Text for the user, including the exception message when a route fails.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// SMTP settings
    /// </summary>
    public class SMTPSettings
    {
        public string Server { get; set; }
        /// <summary>
        /// Defaults to 587, the usual mail submission port, when the dialog does not set another.
        /// </summary>
        public int Port { get; set; } = 587;
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Copied to SmtpClient.EnableSsl; it is on by default.
        /// </summary>
        public bool UseSSL { get; set; } = true;
    }
}
