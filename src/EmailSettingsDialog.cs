using System;
using System.Windows.Forms;
using SyvoNex.Services;

namespace SyvoNex
{
    /// <summary>
    /// Dialog asking for the SMTP settings used by EmailService.
    /// OK hands back what was typed in Settings; Cancel hands back nothing.
    /// </summary>
    public partial class EmailSettingsDialog : Form
    {
        public SMTPSettings Settings { get; private set; }

        public EmailSettingsDialog()
        {
            InitializeComponent();

            var defaults = new SMTPSettings();
            txtServer.Text = defaults.Server;
            numPort.Value = defaults.Port;
            txtUsername.Text = defaults.Username;
            txtPassword.Text = defaults.Password;
            chkUseSSL.Checked = defaults.UseSSL;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Settings = new SMTPSettings
            {
                Server = txtServer.Text.Trim(),
                Port = (int)numPort.Value,
                Username = txtUsername.Text.Trim(),
                Password = txtPassword.Text,
                UseSSL = chkUseSSL.Checked
            };

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
