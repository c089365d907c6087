/*
 * Loads the given AppConfig into the form's controls at construction and, on OK, writes the
 * controls back into that same object. Each multiline box becomes a string array through
 * GetEntries.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SyvoNex.Configuration;

namespace SyvoNex
{
    /// <summary>
    /// Dialog for editing every AppConfig setting. OK writes the edited values
    /// into the configuration; Cancel leaves it untouched.
    /// </summary>
    public partial class ConfigEditor : Form
    {
        /// <summary>
        /// The caller's object is edited in place, so the caller sees the new values as soon as OK
        /// is clicked.
        /// </summary>
        private readonly AppConfig _config;

        public ConfigEditor(AppConfig config)
        {
            InitializeComponent();
            _config = config;
            // LoadSettings has to run after InitializeComponent, because it writes into the
            // controls that InitializeComponent creates.
            LoadSettings();
        }

        private void LoadSettings()
        {
            txtPingHosts.Lines = _config.PingHosts;
            txtTraceRouteHosts.Lines = _config.TraceRouteHosts;
            txtDnsServers.Lines = _config.DnsServers;
            txtTcpPingTargets.Lines = _config.TcpPingTargets;
            txtMtuTestTargets.Lines = _config.MtuTestTargets;
            // Setting a NumericUpDown value outside its Minimum and Maximum throws, so config
            // values must fit these controls' ranges.
            numPingTimeout.Value = _config.PingTimeout;
            numTraceRouteMaxHops.Value = _config.TraceRouteMaxHops;
            numDnsTimeout.Value = _config.DnsTimeout;
            txtLogDirectory.Text = _config.LogDirectory;
            txtLogFileName.Text = _config.LogFileName;
            chkEnableDetailedLogging.Checked = _config.EnableDetailedLogging;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            _config.PingHosts = GetEntries(txtPingHosts);
            _config.TraceRouteHosts = GetEntries(txtTraceRouteHosts);
            _config.DnsServers = GetEntries(txtDnsServers);
            _config.TcpPingTargets = GetEntries(txtTcpPingTargets);
            _config.MtuTestTargets = GetEntries(txtMtuTestTargets);
            _config.PingTimeout = (int)numPingTimeout.Value;
            _config.TraceRouteMaxHops = (int)numTraceRouteMaxHops.Value;
            _config.DnsTimeout = (int)numDnsTimeout.Value;
            _config.LogDirectory = txtLogDirectory.Text;
            _config.LogFileName = txtLogFileName.Text;
            _config.EnableDetailedLogging = chkEnableDetailedLogging.Checked;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// One entry a line; blank lines are not entries.
        /// </summary>
        private static string[] GetEntries(TextBox textBox)
        {
            // Each line is trimmed before the blank check, so whitespace-only lines are dropped: "
            // a ", "", " " gives just "a".
            return textBox.Lines.Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
        }
    }
}
