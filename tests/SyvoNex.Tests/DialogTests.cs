/*
 * Drives the configuration editor and the SMTP settings dialog through real modal windows. Each
 * test shows a dialog with TestSupport.ShowAndDo and edits controls, found by their designer
 * names, once the dialog is on screen. It then clicks OK or Cancel and checks the DialogResult and
 * what reached the AppConfig or the dialog's Settings. Both editor tests apply the same edits
 * through EditEveryKind, so only the button they click differs.
 */
using System.IO;
using System.Windows.Forms;
using SyvoNex.Configuration;
using Xunit;

namespace SyvoNex.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Changes a text box, a numeric box and a check box, so the OK test can see each kind of
        /// control written back to the config.
        /// </summary>
        private static void EditEveryKind(ConfigEditor editor)
        {
            // Four lines, one blank and one padded with spaces, so the OK test can expect exactly
            // two trimmed hosts.
            TestSupport.Find<TextBox>(editor, "txtPingHosts").Text = "203.0.113.1\r\n\r\n  google.com  \r\n";
            TestSupport.Find<TextBox>(editor, "txtTcpPingTargets").Text = "tcp-target.example:80";
            TestSupport.Find<NumericUpDown>(editor, "numPingTimeout").Value = 1234;
            TestSupport.Find<CheckBox>(editor, "chkEnableDetailedLogging").Checked = false;
        }

        [Fact]
        public void ConfigEditorOkAppliesEditedValues()
        {
            // The config file lives in a new, empty temp folder, so the config starts from its
            // defaults, which the Cancel test checks afterwards.
            var config = new AppConfig(Path.Combine(TestSupport.NewTempDir(), "config.xml"));
            using (var editor = new ConfigEditor(config))
            {
                var result = TestSupport.ShowAndDo(editor, () =>
                {
                    EditEveryKind(editor);
                    TestSupport.Find<Button>(editor, "btnOK").PerformClick();
                });

                Assert.Equal(DialogResult.OK, result);
            }

            // This runs after the editor is disposed, so it passes only if OK copied the values
            // into the config.
            Assert.Equal(new[] { "203.0.113.1", "google.com" }, config.PingHosts);
            Assert.Equal(new[] { "tcp-target.example:80" }, config.TcpPingTargets);
            Assert.Equal(1234, config.PingTimeout);
            Assert.False(config.EnableDetailedLogging);
            // The trace-route hosts were never edited, so OK must leave them at their defaults.
            Assert.Equal(new[] { "google.com", "microsoft.com" }, config.TraceRouteHosts);
        }

        [Fact]
        public void ConfigEditorCancelAppliesNothing()
        {
            var config = new AppConfig(Path.Combine(TestSupport.NewTempDir(), "config.xml"));
            using (var editor = new ConfigEditor(config))
            {
                var result = TestSupport.ShowAndDo(editor, () =>
                {
                    EditEveryKind(editor);
                    TestSupport.Find<Button>(editor, "btnCancel").PerformClick();
                });

                Assert.Equal(DialogResult.Cancel, result);
            }

            // These are the defaults. Cancel must keep them even though the controls held the same
            // edits as in the OK test.
            Assert.Equal(new[] { "8.8.8.8", "1.1.1.1", "google.com" }, config.PingHosts);
            Assert.Equal(5000, config.PingTimeout);
            Assert.True(config.EnableDetailedLogging);
        }

        [Fact]
        public void SmtpDialogStartsFromDefaultsAndOkHandsBackWhatWasTyped()
        {
            using (var dialog = new EmailSettingsDialog())
            {
                var port = TestSupport.Find<NumericUpDown>(dialog, "numPort");
                var useSsl = TestSupport.Find<CheckBox>(dialog, "chkUseSSL");
                // The port and SSL defaults are already in the controls before the dialog is
                // shown.
                Assert.Equal(587, port.Value);
                Assert.True(useSsl.Checked);

                var result = TestSupport.ShowAndDo(dialog, () =>
                {
                    TestSupport.Find<TextBox>(dialog, "txtServer").Text = "smtp.lab.example";
                    port.Value = 2525;
                    TestSupport.Find<TextBox>(dialog, "txtUsername").Text = "ops@lab.example";
                    TestSupport.Find<TextBox>(dialog, "txtPassword").Text = "s3cret";
                    useSsl.Checked = false;
                    TestSupport.Find<Button>(dialog, "btnOK").PerformClick();
                });

                Assert.Equal(DialogResult.OK, result);
                // Settings is read after the dialog has closed but before it is disposed.
                Assert.Equal("smtp.lab.example", dialog.Settings.Server);
                Assert.Equal(2525, dialog.Settings.Port);
                Assert.Equal("ops@lab.example", dialog.Settings.Username);
                Assert.Equal("s3cret", dialog.Settings.Password);
                Assert.False(dialog.Settings.UseSSL);
            }
        }
    }
}
