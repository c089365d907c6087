using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace SyvoNex.Configuration
{
    /// <summary>
    /// Settings are held in properties and mirrored in an XML file. The property initializers are
    /// the values written when the file is missing or cannot be read.
    /// </summary>
    public class AppConfig
    {
        private string _configFilePath;
        private XmlDocument _configDoc;

        // Network test defaults
        public string[] PingHosts { get; set; } = { "8.8.8.8", "1.1.1.1", "google.com" };
        public string[] TraceRouteHosts { get; set; } = { "google.com", "microsoft.com" };
        public string[] DnsServers { get; set; } = { "8.8.8.8", "1.1.1.1", "208.67.222.222" };

        // Timeouts
        public int PingTimeout { get; set; } = 5000; // ms
        public int TraceRouteMaxHops { get; set; } = 30;
        public int DnsTimeout { get; set; } = 5000; // ms

        // Logging
        public string LogDirectory { get; set; } = "logs";
        public string LogFileName { get; set; } = "syvonex.log";
        public bool EnableDetailedLogging { get; set; } = true;

        // TCP ping targets (host:port)
        public string[] TcpPingTargets { get; set; } = { "tcp-target.example:80", "tcp-target.example:443" };

        // MTU test targets, tried after the interface's gateway
        public string[] MtuTestTargets { get; set; } = { "8.8.8.8", "1.1.1.1", "mtu-target.example" };

        public AppConfig()
        {
            _configFilePath = Path.Combine(Application.StartupPath, "config.xml");
            LoadConfiguration();
        }

        public AppConfig(string configFilePath)
        {
            _configFilePath = configFilePath;
            LoadConfiguration();
        }

        /// <summary>
        /// A missing or unreadable file is replaced by one written from the current property
        /// values; on the first load those are the initializers. If that write throws, the catch
        /// writes once more, and the second exception leaves the method and the constructor.
        /// </summary>
        private void LoadConfiguration()
        {
            try
            {
                if (File.Exists(_configFilePath))
                {
                    _configDoc = new XmlDocument();
                    _configDoc.Load(_configFilePath);
                    ParseConfiguration();
                }
                else
                {
                    // Create default configuration file
                    CreateDefaultConfiguration();
                }
            }
            catch (Exception)
            {
                // If configuration loading fails, use defaults and recreate config file
                CreateDefaultConfiguration();
            }
        }

        /// <summary>
        /// Builds a new document from the current properties and saves it, discarding whatever the
        /// file held before.
        /// </summary>
        private void CreateDefaultConfiguration()
        {
            _configDoc = new XmlDocument();
            XmlDeclaration xmlDeclaration = _configDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            _configDoc.AppendChild(xmlDeclaration);

            XmlElement root = _configDoc.CreateElement("SyvoNexConfig");
            _configDoc.AppendChild(root);

            // Network settings
            AddConfigSection("PingHosts", PingHosts);
            AddConfigSection("TraceRouteHosts", TraceRouteHosts);
            AddConfigSection("DnsServers", DnsServers);

            // Timeout settings
            AddConfigValue("PingTimeout", PingTimeout.ToString());
            AddConfigValue("TraceRouteMaxHops", TraceRouteMaxHops.ToString());
            AddConfigValue("DnsTimeout", DnsTimeout.ToString());

            // Logging settings
            AddConfigValue("LogDirectory", LogDirectory);
            AddConfigValue("LogFileName", LogFileName);
            AddConfigValue("EnableDetailedLogging", EnableDetailedLogging.ToString());
            AddConfigSection("TcpPingTargets", TcpPingTargets);
            AddConfigSection("MtuTestTargets", MtuTestTargets);

            SaveConfiguration();
        }

        /// <summary>
        /// Each getter falls back to its own default. A missing or malformed entry therefore resets
        /// that one setting to the built-in value, not to the value held before. These fallbacks
        /// repeat the property initializers and must stay equal to them.
        /// </summary>
        private void ParseConfiguration()
        {
            if (_configDoc == null) return;

            try
            {
                // Parse network settings
                PingHosts = GetStringArray("PingHosts", new string[] { "8.8.8.8", "1.1.1.1", "google.com" });
                TraceRouteHosts = GetStringArray("TraceRouteHosts", new string[] { "google.com", "microsoft.com" });
                DnsServers = GetStringArray("DnsServers", new string[] { "8.8.8.8", "1.1.1.1", "208.67.222.222" });

                // Parse timeout settings
                PingTimeout = GetIntValue("PingTimeout", 5000);
                TraceRouteMaxHops = GetIntValue("TraceRouteMaxHops", 30);
                DnsTimeout = GetIntValue("DnsTimeout", 5000);

                // Parse logging settings
                LogDirectory = GetStringValue("LogDirectory", "logs");
                LogFileName = GetStringValue("LogFileName", "syvonex.log");
                EnableDetailedLogging = GetBoolValue("EnableDetailedLogging", true);
                TcpPingTargets = GetStringArray("TcpPingTargets", new string[] { "tcp-target.example:80", "tcp-target.example:443" });
                MtuTestTargets = GetStringArray("MtuTestTargets", new string[] { "8.8.8.8", "1.1.1.1", "mtu-target.example" });
            }
            catch (Exception)
            {
                // If parsing fails, keep current values
            }
        }

        /// <summary>
        /// Failures propagate to the caller. Lists are removed and appended again, so after a save
        /// they follow the single values in the file. Reading is unaffected because lookups search
        /// by name at any depth.
        /// </summary>
        public void SaveConfiguration()
        {
            try
            {
                if (_configDoc == null)
                {
                    CreateDefaultConfiguration();
                    return;
                }

                // Update config document with current values
                UpdateConfigSection("PingHosts", PingHosts);
                UpdateConfigSection("TraceRouteHosts", TraceRouteHosts);
                UpdateConfigSection("DnsServers", DnsServers);
                UpdateConfigValue("PingTimeout", PingTimeout.ToString());
                UpdateConfigValue("TraceRouteMaxHops", TraceRouteMaxHops.ToString());
                UpdateConfigValue("DnsTimeout", DnsTimeout.ToString());
                UpdateConfigValue("LogDirectory", LogDirectory);
                UpdateConfigValue("LogFileName", LogFileName);
                UpdateConfigValue("EnableDetailedLogging", EnableDetailedLogging.ToString());
                UpdateConfigSection("TcpPingTargets", TcpPingTargets);
                UpdateConfigSection("MtuTestTargets", MtuTestTargets);

                // Ensure directory exists
                string directory = Path.GetDirectoryName(_configFilePath);
                // GetDirectoryName gives an empty string for a bare file name. Nothing is created
                // then, and the file goes to the current directory.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Save configuration file
                _configDoc.Save(_configFilePath);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Save to the given file and keep it as the configuration's file from now on (Save As).
        /// </summary>
        public void SaveConfiguration(string configFilePath)
        {
            // The new path is kept even when the save throws.
            _configFilePath = configFilePath;
            SaveConfiguration();
        }

        /// <summary>
        /// When the file exists, settings absent from it take built-in defaults, not their current
        /// values.
        /// </summary>
        public void ReloadConfiguration()
        {
            LoadConfiguration();
        }

        /// <summary>
        /// Each value becomes one Item child. An empty array writes an empty section, which
        /// GetStringArray reads back as the default list, so an empty list does not survive a save
        /// and reload.
        /// </summary>
        private void AddConfigSection(string name, string[] values)
        {
            XmlElement root = _configDoc.DocumentElement;
            XmlElement section = _configDoc.CreateElement(name);

            foreach (string value in values)
            {
                XmlElement item = _configDoc.CreateElement("Item");
                item.InnerText = value;
                section.AppendChild(item);
            }

            root.AppendChild(section);
        }

        private void AddConfigValue(string name, string value)
        {
            XmlElement root = _configDoc.DocumentElement;
            XmlElement element = _configDoc.CreateElement(name);
            element.InnerText = value;
            root.AppendChild(element);
        }

        /// <summary>
        /// Only the first direct child with this name is removed, and the new section is appended
        /// at the end of the root.
        /// </summary>
        private void UpdateConfigSection(string name, string[] values)
        {
            // Remove existing section
            XmlElement root = _configDoc.DocumentElement;
            XmlElement existingSection = root.SelectSingleNode(name) as XmlElement;
            if (existingSection != null)
            {
                root.RemoveChild(existingSection);
            }

            // Add new section
            AddConfigSection(name, values);
        }

        private void UpdateConfigValue(string name, string value)
        {
            XmlElement root = _configDoc.DocumentElement;
            XmlElement element = root.SelectSingleNode(name) as XmlElement;

            if (element != null)
            {
                element.InnerText = value;
            }
            else
            {
                AddConfigValue(name, value);
            }
        }

        private string[] GetStringArray(string name, string[] defaultValue)
        {
            try
            {
                // Matches Item elements under every element with this name at any depth, in
                // document order, so two sections with the same name are merged. No items at all
                // gives the default.
                XmlNodeList nodes = _configDoc.SelectNodes($"//{name}/Item");
                if (nodes != null && nodes.Count > 0)
                {
                    string[] result = new string[nodes.Count];
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        result[i] = nodes[i].InnerText;
                    }
                    return result;
                }
            }
            catch
            {
                // Return default value if parsing fails
            }

            return defaultValue;
        }

        private string GetStringValue(string name, string defaultValue)
        {
            try
            {
                XmlNode node = _configDoc.SelectSingleNode($"//{name}");
                // An element that exists but is empty yields an empty string, not the default;
                // only a missing element falls back.
                return node?.InnerText ?? defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        private int GetIntValue(string name, int defaultValue)
        {
            try
            {
                string value = GetStringValue(name, defaultValue.ToString());
                // Parses with the current culture. Empty, non-numeric or out-of-range text such as
                // "3000000000" gives the default.
                return int.Parse(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        private bool GetBoolValue(string name, bool defaultValue)
        {
            try
            {
                string value = GetStringValue(name, defaultValue.ToString());
                // Accepts True or False in any case, with surrounding white space. Text such as
                // "1" or "yes" gives the default.
                return bool.Parse(value);
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
