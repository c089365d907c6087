using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System;

namespace SyvoNex
{
    public partial class MainForm : Form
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
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.openConfigurationToolStripMenuItem = new ToolStripMenuItem();
            this.saveConfigurationToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.setLogLocationToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.editToolStripMenuItem = new ToolStripMenuItem();
            this.configurationEditorToolStripMenuItem = new ToolStripMenuItem();
            this.viewToolStripMenuItem = new ToolStripMenuItem();
            this.clearLogToolStripMenuItem = new ToolStripMenuItem();
            this.toolsToolStripMenuItem = new ToolStripMenuItem();
            this.pingToolStripMenuItem = new ToolStripMenuItem();
            this.traceRouteToolStripMenuItem = new ToolStripMenuItem();
            this.dnsCheckToolStripMenuItem = new ToolStripMenuItem();
            this.proxyCheckToolStripMenuItem = new ToolStripMenuItem();
            this.connectivityToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            
            this.panelMain = new Panel();
            this.panelButtons = new Panel();
            this.panelSpacer = new Panel();
            this.btnStart = new Button();
            this.btnPing = new Button();
            this.btnTraceRoute = new Button();
            this.btnDnsCheck = new Button();
            this.btnProxyCheck = new Button();
            this.btnConnectivity = new Button();
            this.btnTcpPing = new Button();
            this.btnStunTest = new Button();
            this.btnMtuTest = new Button();
            this.btnSendEmail = new Button();
            this.btnStop = new Button();
            this.btnClearLog = new Button();
            this.panelLog = new Panel();
            this.txtLogOutput = new TextBox();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new ToolStripStatusLabel();
            
            this.menuStrip1.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panelLog.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = Color.FromArgb(240, 240, 240);
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(1200, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.openConfigurationToolStripMenuItem,
            this.saveConfigurationToolStripMenuItem,
            this.toolStripSeparator1,
            this.setLogLocationToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openConfigurationToolStripMenuItem
            // 
            this.openConfigurationToolStripMenuItem.Name = "openConfigurationToolStripMenuItem";
            this.openConfigurationToolStripMenuItem.Size = new Size(180, 22);
            this.openConfigurationToolStripMenuItem.Text = "Open Configuration";
            this.openConfigurationToolStripMenuItem.Click += new EventHandler(this.openConfigurationToolStripMenuItem_Click);
            // 
            // saveConfigurationToolStripMenuItem
            // 
            this.saveConfigurationToolStripMenuItem.Name = "saveConfigurationToolStripMenuItem";
            this.saveConfigurationToolStripMenuItem.Size = new Size(180, 22);
            this.saveConfigurationToolStripMenuItem.Text = "Save Configuration";
            this.saveConfigurationToolStripMenuItem.Click += new EventHandler(this.saveConfigurationToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(177, 6);
            // 
            // setLogLocationToolStripMenuItem
            // 
            this.setLogLocationToolStripMenuItem.Name = "setLogLocationToolStripMenuItem";
            this.setLogLocationToolStripMenuItem.Size = new Size(180, 22);
            this.setLogLocationToolStripMenuItem.Text = "Set Log Location";
            this.setLogLocationToolStripMenuItem.Click += new EventHandler(this.setLogLocationToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(177, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new Size(180, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.configurationEditorToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // configurationEditorToolStripMenuItem
            // 
            this.configurationEditorToolStripMenuItem.Name = "configurationEditorToolStripMenuItem";
            this.configurationEditorToolStripMenuItem.Size = new Size(180, 22);
            this.configurationEditorToolStripMenuItem.Text = "Configuration Editor";
            this.configurationEditorToolStripMenuItem.Click += new EventHandler(this.configurationEditorToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.clearLogToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // clearLogToolStripMenuItem
            // 
            this.clearLogToolStripMenuItem.Name = "clearLogToolStripMenuItem";
            this.clearLogToolStripMenuItem.Size = new Size(180, 22);
            this.clearLogToolStripMenuItem.Text = "Clear Log";
            this.clearLogToolStripMenuItem.Click += new EventHandler(this.clearLogToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.pingToolStripMenuItem,
            this.traceRouteToolStripMenuItem,
            this.dnsCheckToolStripMenuItem,
            this.proxyCheckToolStripMenuItem,
            this.connectivityToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new Size(46, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // pingToolStripMenuItem
            // 
            this.pingToolStripMenuItem.Name = "pingToolStripMenuItem";
            this.pingToolStripMenuItem.Size = new Size(180, 22);
            this.pingToolStripMenuItem.Text = "Ping";
            this.pingToolStripMenuItem.Click += new EventHandler(this.pingToolStripMenuItem_Click);
            // 
            // traceRouteToolStripMenuItem
            // 
            this.traceRouteToolStripMenuItem.Name = "traceRouteToolStripMenuItem";
            this.traceRouteToolStripMenuItem.Size = new Size(180, 22);
            this.traceRouteToolStripMenuItem.Text = "Trace Route";
            this.traceRouteToolStripMenuItem.Click += new EventHandler(this.traceRouteToolStripMenuItem_Click);
            // 
            // dnsCheckToolStripMenuItem
            // 
            this.dnsCheckToolStripMenuItem.Name = "dnsCheckToolStripMenuItem";
            this.dnsCheckToolStripMenuItem.Size = new Size(180, 22);
            this.dnsCheckToolStripMenuItem.Text = "DNS Check";
            this.dnsCheckToolStripMenuItem.Click += new EventHandler(this.dnsCheckToolStripMenuItem_Click);
            // 
            // proxyCheckToolStripMenuItem
            // 
            this.proxyCheckToolStripMenuItem.Name = "proxyCheckToolStripMenuItem";
            this.proxyCheckToolStripMenuItem.Size = new Size(180, 22);
            this.proxyCheckToolStripMenuItem.Text = "Proxy Check";
            this.proxyCheckToolStripMenuItem.Click += new EventHandler(this.proxyCheckToolStripMenuItem_Click);
            // 
            // connectivityToolStripMenuItem
            // 
            this.connectivityToolStripMenuItem.Name = "connectivityToolStripMenuItem";
            this.connectivityToolStripMenuItem.Size = new Size(180, 22);
            this.connectivityToolStripMenuItem.Text = "Connectivity";
            this.connectivityToolStripMenuItem.Click += new EventHandler(this.connectivityToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new Size(180, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelLog);
            this.panelMain.Controls.Add(this.panelSpacer);
            this.panelMain.Controls.Add(this.panelButtons);
            this.panelMain.Dock = DockStyle.Fill;
            this.panelMain.Location = new Point(0, 24);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new Size(1200, 726);
            this.panelMain.TabIndex = 1;
            this.panelMain.Padding = new Padding(0);
            
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btnStart);
            this.panelButtons.Controls.Add(this.btnPing);
            this.panelButtons.Controls.Add(this.btnTraceRoute);
            this.panelButtons.Controls.Add(this.btnDnsCheck);
            this.panelButtons.Controls.Add(this.btnProxyCheck);
            this.panelButtons.Controls.Add(this.btnConnectivity);
            this.panelButtons.Controls.Add(this.btnTcpPing);
            this.panelButtons.Controls.Add(this.btnStunTest);
            this.panelButtons.Controls.Add(this.btnMtuTest);
            this.panelButtons.Controls.Add(this.btnSendEmail);
            this.panelButtons.Controls.Add(this.btnStop);
            this.panelButtons.Controls.Add(this.btnClearLog);
            this.panelButtons.Dock = DockStyle.Top;
            this.panelButtons.Location = new Point(0, 0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Padding = new Padding(10, 10, 10, 10);
            this.panelButtons.Size = new Size(1200, 80);
            this.panelButtons.TabIndex = 0;
            
            // 
            // panelSpacer
            // 
            this.panelSpacer.BackColor = Color.FromArgb(240, 240, 240);
            this.panelSpacer.Dock = DockStyle.Top;
            this.panelSpacer.Location = new Point(0, 80);
            this.panelSpacer.Name = "panelSpacer";
            this.panelSpacer.Size = new Size(1200, 40);
            this.panelSpacer.TabIndex = 1;
            
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnStart.Location = new Point(13, 13);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(120, 50);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Start All Tests";
            this.btnStart.UseVisualStyleBackColor = false;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // btnPing
            // 
            this.btnPing.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnPing.Location = new Point(150, 13);
            this.btnPing.Name = "btnPing";
            this.btnPing.Size = new Size(100, 50);
            this.btnPing.TabIndex = 1;
            this.btnPing.Text = "Ping";
            this.btnPing.UseVisualStyleBackColor = false;
            this.btnPing.Click += new EventHandler(this.btnPing_Click);
            // 
            // btnTraceRoute
            // 
            this.btnTraceRoute.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnTraceRoute.Location = new Point(265, 13);
            this.btnTraceRoute.Name = "btnTraceRoute";
            this.btnTraceRoute.Size = new Size(100, 50);
            this.btnTraceRoute.TabIndex = 2;
            this.btnTraceRoute.Text = "Trace Route";
            this.btnTraceRoute.UseVisualStyleBackColor = false;
            this.btnTraceRoute.Click += new EventHandler(this.btnTraceRoute_Click);
            // 
            // btnDnsCheck
            // 
            this.btnDnsCheck.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnDnsCheck.Location = new Point(380, 13);
            this.btnDnsCheck.Name = "btnDnsCheck";
            this.btnDnsCheck.Size = new Size(100, 50);
            this.btnDnsCheck.TabIndex = 3;
            this.btnDnsCheck.Text = "DNS Check";
            this.btnDnsCheck.UseVisualStyleBackColor = false;
            this.btnDnsCheck.Click += new EventHandler(this.btnDnsCheck_Click);
            // 
            // btnProxyCheck
            // 
            this.btnProxyCheck.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnProxyCheck.Location = new Point(495, 13);
            this.btnProxyCheck.Name = "btnProxyCheck";
            this.btnProxyCheck.Size = new Size(100, 50);
            this.btnProxyCheck.TabIndex = 4;
            this.btnProxyCheck.Text = "Proxy Check";
            this.btnProxyCheck.UseVisualStyleBackColor = false;
            this.btnProxyCheck.Click += new EventHandler(this.btnProxyCheck_Click);
            // 
            // btnConnectivity
            // 
            this.btnConnectivity.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnConnectivity.Location = new Point(610, 13);
            this.btnConnectivity.Name = "btnConnectivity";
            this.btnConnectivity.Size = new Size(100, 50);
            this.btnConnectivity.TabIndex = 5;
            this.btnConnectivity.Text = "Connectivity";
            this.btnConnectivity.UseVisualStyleBackColor = false;
            this.btnConnectivity.Click += new EventHandler(this.btnConnectivity_Click);
            // 
            // btnTcpPing
            // 
            this.btnTcpPing.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnTcpPing.Location = new Point(725, 13);
            this.btnTcpPing.Name = "btnTcpPing";
            this.btnTcpPing.Size = new Size(100, 50);
            this.btnTcpPing.TabIndex = 6;
            this.btnTcpPing.Text = "TCP Ping";
            this.btnTcpPing.UseVisualStyleBackColor = false;
            this.btnTcpPing.Click += new EventHandler(this.btnTcpPing_Click);
            // 
            // btnStunTest
            // 
            this.btnStunTest.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnStunTest.Location = new Point(840, 13);
            this.btnStunTest.Name = "btnStunTest";
            this.btnStunTest.Size = new Size(100, 50);
            this.btnStunTest.TabIndex = 7;
            this.btnStunTest.Text = "STUN Test";
            this.btnStunTest.UseVisualStyleBackColor = false;
            this.btnStunTest.Click += new EventHandler(this.btnStunTest_Click);
            // 
            // btnMtuTest
            // 
            this.btnMtuTest.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnMtuTest.Location = new Point(955, 13);
            this.btnMtuTest.Name = "btnMtuTest";
            this.btnMtuTest.Size = new Size(100, 50);
            this.btnMtuTest.TabIndex = 8;
            this.btnMtuTest.Text = "MTU Test";
            this.btnMtuTest.UseVisualStyleBackColor = false;
            this.btnMtuTest.Click += new EventHandler(this.btnMtuTest_Click);
            // 
            // btnSendEmail
            // 
            this.btnSendEmail.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.btnSendEmail.Location = new Point(1065, 13);
            this.btnSendEmail.Name = "btnSendEmail";
            this.btnSendEmail.Size = new Size(100, 50);
            this.btnSendEmail.TabIndex = 9;
            this.btnSendEmail.Text = "Open Logs";
            this.btnSendEmail.UseVisualStyleBackColor = false;
            this.btnSendEmail.Click += new EventHandler(this.btnSendEmail_Click);
            // 
            // btnStop
            // 
            this.btnStop.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnStop.Location = new Point(1070, 13);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(100, 50);
            this.btnStop.TabIndex = 10;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = false;
            this.btnStop.Visible = true;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            // 
            // btnClearLog
            // 
            this.btnClearLog.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnClearLog.Location = new Point(960, 13);
            this.btnClearLog.Name = "btnClearLog";
            this.btnClearLog.Size = new Size(100, 50);
            this.btnClearLog.TabIndex = 11;
            this.btnClearLog.Text = "Clear Log";
            this.btnClearLog.UseVisualStyleBackColor = false;
            this.btnClearLog.Click += new EventHandler(this.btnClearLog_Click);
            
            // 
            // panelLog
            // 
            this.panelLog.Controls.Add(this.txtLogOutput);
            this.panelLog.Dock = DockStyle.Fill;
            this.panelLog.Location = new Point(0, 120);
            this.panelLog.Name = "panelLog";
            this.panelLog.Padding = new Padding(10, 20, 10, 10);
            this.panelLog.Size = new Size(1200, 606);
            this.panelLog.TabIndex = 2;
            
            // 
            // txtLogOutput
            // 
            this.txtLogOutput.BackColor = Color.Black;
            this.txtLogOutput.Dock = DockStyle.Fill;
            this.txtLogOutput.Font = new Font("Consolas", 9F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtLogOutput.ForeColor = Color.LimeGreen;
            this.txtLogOutput.Location = new Point(10, 20);
            this.txtLogOutput.Multiline = true;
            this.txtLogOutput.Name = "txtLogOutput";
            this.txtLogOutput.ReadOnly = true;
            this.txtLogOutput.ScrollBars = ScrollBars.Both;
            this.txtLogOutput.Size = new Size(1180, 576);
            this.txtLogOutput.TabIndex = 0;
            this.txtLogOutput.WordWrap = false;
            
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2});
            this.statusStrip1.Location = new Point(0, 750);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new Size(1200, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new Size(1183, 17);
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.Text = "K-Network - Network Monitoring Tool | By: Alex Morgan | Website: https://www.amorgan.example";
            this.toolStripStatusLabel1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new Size(39, 17);
            this.toolStripStatusLabel2.Text = "Ready";
            
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1420, 772);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "K-Network - Network Monitoring Tool | By: Alex Morgan | https://www.amorgan.example";
            this.WindowState = FormWindowState.Maximized;
            
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.panelLog.ResumeLayout(false);
            this.panelLog.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        // Menu
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openConfigurationToolStripMenuItem;
        private ToolStripMenuItem saveConfigurationToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem setLogLocationToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem configurationEditorToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem clearLogToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem pingToolStripMenuItem;
        private ToolStripMenuItem traceRouteToolStripMenuItem;
        private ToolStripMenuItem dnsCheckToolStripMenuItem;
        private ToolStripMenuItem proxyCheckToolStripMenuItem;
        private ToolStripMenuItem connectivityToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        
        private Panel panelMain;
        private Panel panelButtons;
        private Panel panelSpacer;
        private Button btnStart;
        private Button btnPing;
        private Button btnTraceRoute;
        private Button btnDnsCheck;
        private Button btnProxyCheck;
        private Button btnConnectivity;
        private Button btnTcpPing;
        private Button btnStunTest;
        private Button btnMtuTest;
        private Button btnSendEmail;
        private Button btnStop;
        private Button btnClearLog;
        
        private Panel panelLog;
        private TextBox txtLogOutput;
        
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel2;
    }
}
