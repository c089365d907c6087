/*
 * Tests the shared Logger against real files in fresh temp folders. Logger.Instance is a single
 * object shared by every test, so each test configures it first, and the clear test detaches its
 * text box before the box is disposed.
 */
using System.IO;
using System.Windows.Forms;
using SyvoNex.Services;
using Xunit;

namespace SyvoNex.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void WritesToTheFolderLastConfigured()
        {
            string first = TestSupport.NewTempDir();
            string second = TestSupport.NewTempDir();
            var logger = Logger.Instance;

            logger.Configure(first, "syvonex.log", true);
            logger.LogInfo("before the move");
            // Reconfiguring with a second folder must send later lines only to the new file.
            logger.Configure(second, "syvonex.log", true);
            logger.LogInfo("after the move");

            // The first file exists because the line before the move was written there.
            Assert.DoesNotContain("after the move", File.ReadAllText(Path.Combine(first, "syvonex.log")));
            Assert.Contains("after the move", File.ReadAllText(Path.Combine(second, "syvonex.log")));
        }

        [Fact]
        public void ClearLogEmptiesThePaneAndTheFile()
        {
            string dir = TestSupport.NewTempDir();
            var logger = Logger.Instance;
            using (var pane = new TextBox { Multiline = true })
            {
                logger.Configure(dir, "syvonex.log", true);
                logger.SetLogTextBox(pane);
                logger.LogInfo("something to clear");
                Assert.Contains("something to clear", pane.Text);

                logger.ClearLog();
                // Detaches the pane before the using block disposes it, so later tests do not log
                // into a disposed text box.
                logger.SetLogTextBox(null);

                Assert.Equal("", pane.Text);
                Assert.Equal("", File.ReadAllText(Path.Combine(dir, "syvonex.log")));
            }
        }
    }
}
