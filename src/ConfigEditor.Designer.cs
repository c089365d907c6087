using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System;

namespace SyvoNex
{
    public partial class ConfigEditor : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPingHosts = new Label();
            this.txtPingHosts = new TextBox();
            this.lblTraceRouteHosts = new Label();
            this.txtTraceRouteHosts = new TextBox();
            this.lblDnsServers = new Label();
            this.txtDnsServers = new TextBox();
            this.lblTcpPingTargets = new Label();
            this.txtTcpPingTargets = new TextBox();
            this.lblMtuTestTargets = new Label();
            this.txtMtuTestTargets = new TextBox();
            this.lblPingTimeout = new Label();
            this.numPingTimeout = new NumericUpDown();
            this.lblTraceRouteMaxHops = new Label();
            this.numTraceRouteMaxHops = new NumericUpDown();
            this.lblDnsTimeout = new Label();
            this.numDnsTimeout = new NumericUpDown();
            this.lblLogDirectory = new Label();
            this.txtLogDirectory = new TextBox();
            this.lblLogFileName = new Label();
            this.txtLogFileName = new TextBox();
            this.chkEnableDetailedLogging = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();

            ((ISupportInitialize)(this.numPingTimeout)).BeginInit();
            ((ISupportInitialize)(this.numTraceRouteMaxHops)).BeginInit();
            ((ISupportInitialize)(this.numDnsTimeout)).BeginInit();
            this.SuspendLayout();

            // 
            // lblPingHosts
            // 
            this.lblPingHosts.Location = new Point(12, 15);
            this.lblPingHosts.Name = "lblPingHosts";
            this.lblPingHosts.Size = new Size(170, 20);
            this.lblPingHosts.Text = "Ping Hosts (one a line):";
            // 
            // txtPingHosts
            // 
            this.txtPingHosts.AcceptsReturn = true;
            this.txtPingHosts.Location = new Point(190, 12);
            this.txtPingHosts.Multiline = true;
            this.txtPingHosts.Name = "txtPingHosts";
            this.txtPingHosts.ScrollBars = ScrollBars.Vertical;
            this.txtPingHosts.Size = new Size(300, 60);
            this.txtPingHosts.TabIndex = 0;
            // 
            // lblTraceRouteHosts
            // 
            this.lblTraceRouteHosts.Location = new Point(12, 83);
            this.lblTraceRouteHosts.Name = "lblTraceRouteHosts";
            this.lblTraceRouteHosts.Size = new Size(170, 20);
            this.lblTraceRouteHosts.Text = "Trace Route Hosts:";
            // 
            // txtTraceRouteHosts
            // 
            this.txtTraceRouteHosts.AcceptsReturn = true;
            this.txtTraceRouteHosts.Location = new Point(190, 80);
            this.txtTraceRouteHosts.Multiline = true;
            this.txtTraceRouteHosts.Name = "txtTraceRouteHosts";
            this.txtTraceRouteHosts.ScrollBars = ScrollBars.Vertical;
            this.txtTraceRouteHosts.Size = new Size(300, 60);
            this.txtTraceRouteHosts.TabIndex = 1;
            // 
            // lblDnsServers
            // 
            this.lblDnsServers.Location = new Point(12, 151);
            this.lblDnsServers.Name = "lblDnsServers";
            this.lblDnsServers.Size = new Size(170, 20);
            this.lblDnsServers.Text = "DNS Servers:";
            // 
            // txtDnsServers
            // 
            this.txtDnsServers.AcceptsReturn = true;
            this.txtDnsServers.Location = new Point(190, 148);
            this.txtDnsServers.Multiline = true;
            this.txtDnsServers.Name = "txtDnsServers";
            this.txtDnsServers.ScrollBars = ScrollBars.Vertical;
            this.txtDnsServers.Size = new Size(300, 60);
            this.txtDnsServers.TabIndex = 2;
            // 
            // lblTcpPingTargets
            // 
            this.lblTcpPingTargets.Location = new Point(12, 219);
            this.lblTcpPingTargets.Name = "lblTcpPingTargets";
            this.lblTcpPingTargets.Size = new Size(170, 20);
            this.lblTcpPingTargets.Text = "TCP Ping Targets (host:port):";
            // 
            // txtTcpPingTargets
            // 
            this.txtTcpPingTargets.AcceptsReturn = true;
            this.txtTcpPingTargets.Location = new Point(190, 216);
            this.txtTcpPingTargets.Multiline = true;
            this.txtTcpPingTargets.Name = "txtTcpPingTargets";
            this.txtTcpPingTargets.ScrollBars = ScrollBars.Vertical;
            this.txtTcpPingTargets.Size = new Size(300, 60);
            this.txtTcpPingTargets.TabIndex = 3;
            // 
            // lblMtuTestTargets
            // 
            this.lblMtuTestTargets.Location = new Point(12, 287);
            this.lblMtuTestTargets.Name = "lblMtuTestTargets";
            this.lblMtuTestTargets.Size = new Size(170, 20);
            this.lblMtuTestTargets.Text = "MTU Test Targets:";
            // 
            // txtMtuTestTargets
            // 
            this.txtMtuTestTargets.AcceptsReturn = true;
            this.txtMtuTestTargets.Location = new Point(190, 284);
            this.txtMtuTestTargets.Multiline = true;
            this.txtMtuTestTargets.Name = "txtMtuTestTargets";
            this.txtMtuTestTargets.ScrollBars = ScrollBars.Vertical;
            this.txtMtuTestTargets.Size = new Size(300, 60);
            this.txtMtuTestTargets.TabIndex = 4;
            // 
            // lblPingTimeout
            // 
            this.lblPingTimeout.Location = new Point(12, 355);
            this.lblPingTimeout.Name = "lblPingTimeout";
            this.lblPingTimeout.Size = new Size(170, 20);
            this.lblPingTimeout.Text = "Ping Timeout (ms):";
            // 
            // numPingTimeout
            // 
            this.numPingTimeout.Location = new Point(190, 352);
            this.numPingTimeout.Maximum = int.MaxValue;
            this.numPingTimeout.Name = "numPingTimeout";
            this.numPingTimeout.Size = new Size(120, 20);
            this.numPingTimeout.TabIndex = 5;
            // 
            // lblTraceRouteMaxHops
            // 
            this.lblTraceRouteMaxHops.Location = new Point(12, 385);
            this.lblTraceRouteMaxHops.Name = "lblTraceRouteMaxHops";
            this.lblTraceRouteMaxHops.Size = new Size(170, 20);
            this.lblTraceRouteMaxHops.Text = "Trace Route Max Hops:";
            // 
            // numTraceRouteMaxHops
            // 
            this.numTraceRouteMaxHops.Location = new Point(190, 382);
            this.numTraceRouteMaxHops.Maximum = int.MaxValue;
            this.numTraceRouteMaxHops.Name = "numTraceRouteMaxHops";
            this.numTraceRouteMaxHops.Size = new Size(120, 20);
            this.numTraceRouteMaxHops.TabIndex = 6;
            // 
            // lblDnsTimeout
            // 
            this.lblDnsTimeout.Location = new Point(12, 415);
            this.lblDnsTimeout.Name = "lblDnsTimeout";
            this.lblDnsTimeout.Size = new Size(170, 20);
            this.lblDnsTimeout.Text = "DNS Timeout (ms):";
            // 
            // numDnsTimeout
            // 
            this.numDnsTimeout.Location = new Point(190, 412);
            this.numDnsTimeout.Maximum = int.MaxValue;
            this.numDnsTimeout.Name = "numDnsTimeout";
            this.numDnsTimeout.Size = new Size(120, 20);
            this.numDnsTimeout.TabIndex = 7;
            // 
            // lblLogDirectory
            // 
            this.lblLogDirectory.Location = new Point(12, 445);
            this.lblLogDirectory.Name = "lblLogDirectory";
            this.lblLogDirectory.Size = new Size(170, 20);
            this.lblLogDirectory.Text = "Log Directory:";
            // 
            // txtLogDirectory
            // 
            this.txtLogDirectory.Location = new Point(190, 442);
            this.txtLogDirectory.Name = "txtLogDirectory";
            this.txtLogDirectory.Size = new Size(300, 20);
            this.txtLogDirectory.TabIndex = 8;
            // 
            // lblLogFileName
            // 
            this.lblLogFileName.Location = new Point(12, 475);
            this.lblLogFileName.Name = "lblLogFileName";
            this.lblLogFileName.Size = new Size(170, 20);
            this.lblLogFileName.Text = "Log File Name:";
            // 
            // txtLogFileName
            // 
            this.txtLogFileName.Location = new Point(190, 472);
            this.txtLogFileName.Name = "txtLogFileName";
            this.txtLogFileName.Size = new Size(300, 20);
            this.txtLogFileName.TabIndex = 9;
            // 
            // chkEnableDetailedLogging
            // 
            this.chkEnableDetailedLogging.Location = new Point(190, 502);
            this.chkEnableDetailedLogging.Name = "chkEnableDetailedLogging";
            this.chkEnableDetailedLogging.Size = new Size(300, 20);
            this.chkEnableDetailedLogging.TabIndex = 10;
            this.chkEnableDetailedLogging.Text = "Enable detailed logging";
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(334, 540);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 11;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(415, 540);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            // 
            // ConfigEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(504, 577);
            this.Controls.Add(this.lblPingHosts);
            this.Controls.Add(this.txtPingHosts);
            this.Controls.Add(this.lblTraceRouteHosts);
            this.Controls.Add(this.txtTraceRouteHosts);
            this.Controls.Add(this.lblDnsServers);
            this.Controls.Add(this.txtDnsServers);
            this.Controls.Add(this.lblTcpPingTargets);
            this.Controls.Add(this.txtTcpPingTargets);
            this.Controls.Add(this.lblMtuTestTargets);
            this.Controls.Add(this.txtMtuTestTargets);
            this.Controls.Add(this.lblPingTimeout);
            this.Controls.Add(this.numPingTimeout);
            this.Controls.Add(this.lblTraceRouteMaxHops);
            this.Controls.Add(this.numTraceRouteMaxHops);
            this.Controls.Add(this.lblDnsTimeout);
            this.Controls.Add(this.numDnsTimeout);
            this.Controls.Add(this.lblLogDirectory);
            this.Controls.Add(this.txtLogDirectory);
            this.Controls.Add(this.lblLogFileName);
            this.Controls.Add(this.txtLogFileName);
            this.Controls.Add(this.chkEnableDetailedLogging);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Configuration Editor";

            ((ISupportInitialize)(this.numPingTimeout)).EndInit();
            ((ISupportInitialize)(this.numTraceRouteMaxHops)).EndInit();
            ((ISupportInitialize)(this.numDnsTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label lblPingHosts;
        private TextBox txtPingHosts;
        private Label lblTraceRouteHosts;
        private TextBox txtTraceRouteHosts;
        private Label lblDnsServers;
        private TextBox txtDnsServers;
        private Label lblTcpPingTargets;
        private TextBox txtTcpPingTargets;
        private Label lblMtuTestTargets;
        private TextBox txtMtuTestTargets;
        private Label lblPingTimeout;
        private NumericUpDown numPingTimeout;
        private Label lblTraceRouteMaxHops;
        private NumericUpDown numTraceRouteMaxHops;
        private Label lblDnsTimeout;
        private NumericUpDown numDnsTimeout;
        private Label lblLogDirectory;
        private TextBox txtLogDirectory;
        private Label lblLogFileName;
        private TextBox txtLogFileName;
        private CheckBox chkEnableDetailedLogging;
        private Button btnOK;
        private Button btnCancel;
    }
}
