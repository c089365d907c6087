using System;
using System.IO;
using System.Windows.Forms;

namespace SyvoNex.Services
{
    /// <summary>
    /// Logger service for SyvoNex application.
    /// Provides structured logging with file output and UI integration.
    /// </summary>
    public class Logger
    {
        private static Logger _instance;
        private static readonly object _lock = new object();

        private string _logDirectory;
        private string _logFileName;
        private TextBox _logTextBox;
        private bool _enableDetailedLogging;

        /// <summary>
        /// Private constructor for singleton pattern.
        /// </summary>
        private Logger()
        {
            _logDirectory = "logs";
            _logFileName = "syvonex.log";
            _enableDetailedLogging = true;
        }

        /// <summary>
        /// Get the singleton instance of the logger.
        /// </summary>
        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new Logger();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set the UI log text box for real-time log display.
        /// </summary>
        /// <param name="textBox">The text box to display log messages.</param>
        public void SetLogTextBox(TextBox textBox)
        {
            _logTextBox = textBox;
        }

        /// <summary>
        /// Configure the logger with custom settings.
        /// </summary>
        /// <param name="logDirectory">Directory for log files.</param>
        /// <param name="logFileName">Name of the log file.</param>
        /// <param name="enableDetailedLogging">Whether to enable detailed logging.</param>
        public void Configure(string logDirectory, string logFileName, bool enableDetailedLogging)
        {
            _logDirectory = logDirectory;
            _logFileName = logFileName;
            _enableDetailedLogging = enableDetailedLogging;
        }

        /// <summary>
        /// Log an informational message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void LogInfo(string message)
        {
            LogMessage("INFO", message);
        }

        /// <summary>
        /// Log a warning message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void LogWarning(string message)
        {
            LogMessage("WARN", message);
        }

        /// <summary>
        /// Log an error message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void LogError(string message)
        {
            LogMessage("ERROR", message);
        }

        /// <summary>
        /// Log a debug message (only shown if detailed logging is enabled).
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void LogDebug(string message)
        {
            if (_enableDetailedLogging)
            {
                LogMessage("DEBUG", message);
            }
        }

        /// <summary>
        /// Log a success message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void LogSuccess(string message)
        {
            LogMessage("SUCCESS", message);
        }

        /// <summary>
        /// Log a network operation with detailed information.
        /// </summary>
        /// <param name="operation">The network operation being performed.</param>
        /// <param name="details">Additional details about the operation.</param>
        public void LogNetwork(string operation, string details)
        {
            LogMessage("NETWORK", $"{operation}: {details}");
        }

        /// <summary>
        /// Internal method to handle log message output.
        /// </summary>
        /// <param name="level">Log level (INFO, WARN, ERROR, DEBUG, etc.)</param>
        /// <param name="message">The message to log.</param>
        private void LogMessage(string level, string message)
        {
            var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            var logEntry = $"[{timestamp}] [{level}] {message}";

            // Output to UI TextBox if available
            if (_logTextBox != null)
            {
                try
                {
                    if (_logTextBox.InvokeRequired)
                    {
                        _logTextBox.Invoke(new Action(() => AppendToLogTextBox(logEntry)));
                    }
                    else
                    {
                        AppendToLogTextBox(logEntry);
                    }
                }
                catch (Exception)
                {
                }
            }

            // Write to file
            WriteToLogFile(logEntry);
        }

        /// <summary>
        /// Append log entry to the UI text box with auto-scroll.
        /// </summary>
        /// <param name="logEntry">The formatted log entry.</param>
        private void AppendToLogTextBox(string logEntry)
        {
            try
            {
                // Limit log text box size to prevent memory issues
                if (_logTextBox.TextLength > 100000) // About 100KB limit
                {
                    _logTextBox.Text = _logTextBox.Text.Substring(50000); // Keep last 50KB
                }

                _logTextBox.AppendText(logEntry + Environment.NewLine);
                _logTextBox.SelectionStart = _logTextBox.TextLength;
                _logTextBox.ScrollToCaret();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Write log entry to file.
        /// </summary>
        /// <param name="logEntry">The formatted log entry.</param>
        private void WriteToLogFile(string logEntry)
        {
            try
            {
                // Ensure log directory exists
                if (!Directory.Exists(_logDirectory))
                {
                    Directory.CreateDirectory(_logDirectory);
                }

                var logFilePath = Path.Combine(_logDirectory, _logFileName);
                
                // Use lock to prevent concurrent file access issues
                lock (_lock)
                {
                    using (var streamWriter = new StreamWriter(logFilePath, true, System.Text.Encoding.UTF8))
                    {
                        streamWriter.WriteLine(logEntry);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clear the log text box.
        /// </summary>
        public void ClearLog()
        {
            if (_logTextBox != null)
            {
                try
                {
                    if (_logTextBox.InvokeRequired)
                    {
                        _logTextBox.Invoke(new Action(() => _logTextBox.Clear()));
                    }
                    else
                    {
                        _logTextBox.Clear();
                    }
                }
                catch (Exception)
                {
                }
            }

            // Also clear the log file
            ClearLogFile();
        }
        
        /// <summary>
        /// Clear the log file by truncating it.
        /// </summary>
        private void ClearLogFile()
        {
            try
            {
                if (!string.IsNullOrEmpty(_logDirectory) && !string.IsNullOrEmpty(_logFileName))
                {
                    var logFilePath = Path.Combine(_logDirectory, _logFileName);
                    if (File.Exists(logFilePath))
                    {
                        File.WriteAllText(logFilePath, string.Empty);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get the full path of the current log file.
        /// </summary>
        /// <returns>Full path to the log file.</returns>
        public string GetLogFilePath()
        {
            return Path.Combine(_logDirectory, _logFileName);
        }

        /// <summary>
        /// Create a new log file (rotation).
        /// </summary>
        public void CreateNewLogFile()
        {
            var timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            _logFileName = $"syvonex_{timestamp}.log";
            LogInfo($"Created new log file: {_logFileName}");
        }
    }
}
