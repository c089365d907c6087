using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System;

namespace SyvoNex
{
    public partial class EmailSettingsDialog : Form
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
            this.lblServer = new Label();
            this.txtServer = new TextBox();
            this.lblPort = new Label();
            this.numPort = new NumericUpDown();
            this.lblUsername = new Label();
            this.txtUsername = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.chkUseSSL = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();

            ((ISupportInitialize)(this.numPort)).BeginInit();
            this.SuspendLayout();

            // 
            // lblServer
            // 
            this.lblServer.Location = new Point(12, 15);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new Size(100, 20);
            this.lblServer.Text = "SMTP Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new Point(120, 12);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new Size(240, 20);
            this.txtServer.TabIndex = 0;
            // 
            // lblPort
            // 
            this.lblPort.Location = new Point(12, 45);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new Size(100, 20);
            this.lblPort.Text = "Port:";
            // 
            // numPort
            // 
            this.numPort.Location = new Point(120, 42);
            this.numPort.Maximum = 65535;
            this.numPort.Minimum = 1;
            this.numPort.Name = "numPort";
            this.numPort.Size = new Size(80, 20);
            this.numPort.TabIndex = 1;
            this.numPort.Value = 1;
            // 
            // lblUsername
            // 
            this.lblUsername.Location = new Point(12, 75);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new Size(100, 20);
            this.lblUsername.Text = "User Name:";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new Point(120, 72);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new Size(240, 20);
            this.txtUsername.TabIndex = 2;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new Point(12, 105);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new Size(100, 20);
            this.lblPassword.Text = "Password:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new Point(120, 102);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new Size(240, 20);
            this.txtPassword.TabIndex = 3;
            // 
            // chkUseSSL
            // 
            this.chkUseSSL.Location = new Point(120, 132);
            this.chkUseSSL.Name = "chkUseSSL";
            this.chkUseSSL.Size = new Size(240, 20);
            this.chkUseSSL.TabIndex = 4;
            this.chkUseSSL.Text = "Use SSL";
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(204, 170);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(285, 170);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            // 
            // EmailSettingsDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(374, 207);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.numPort);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.chkUseSSL);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmailSettingsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "SMTP Settings";

            ((ISupportInitialize)(this.numPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label lblServer;
        private TextBox txtServer;
        private Label lblPort;
        private NumericUpDown numPort;
        private Label lblUsername;
        private TextBox txtUsername;
        private Label lblPassword;
        private TextBox txtPassword;
        private CheckBox chkUseSSL;
        private Button btnOK;
        private Button btnCancel;
    }
}
