/*
 * Builds the main window at its designed size. The test checks that the twelve buttons in
 * panelButtons all sit above the log box and that no two of them overlap. All bounds are compared
 * in form-client coordinates.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SyvoNex.Services;
using Xunit;

namespace SyvoNex.Tests
{
    public class MainFormTests
    {
        // A control's bounds in its form's client area.
        private static Rectangle OnForm(Control control)
        {
            // The loop adds each parent's location up to the form. For example, a button at (10,5)
            // inside a panel at (0,40) ends up at (10,45). The control must sit inside a Form:
            // otherwise parent becomes null and reading its Location throws.
            var bounds = control.Bounds;
            for (var parent = control.Parent; !(parent is Form); parent = parent.Parent)
            {
                bounds.Offset(parent.Location);
            }
            return bounds;
        }

        [Fact]
        public void AtItsDesignedSizeTheLogLiesBelowTheButtonsAndNoButtonCoversAnother()
        {
            // The window reads, or first writes, config.xml next to the exe: here the test host's.
            string startupConfig = Path.Combine(Application.StartupPath, "config.xml");
            // Remembers whether the config already existed, so finally deletes only a file the
            // form created.
            bool hadConfig = File.Exists(startupConfig);
            try
            {
                using (var form = new MainForm())
                {
                    // Forces layout so docking and anchoring are applied before any bounds are
                    // read.
                    form.PerformLayout();
                    var buttons = TestSupport.Find<Panel>(form, "panelButtons").Controls.OfType<Button>().ToList();
                    var log = OnForm(TestSupport.Find<TextBox>(form, "txtLogOutput"));

                    Assert.Equal(12, buttons.Count);
                    foreach (var button in buttons)
                    {
                        Assert.True(OnForm(button).Bottom <= log.Top, button.Text + " covers the log");
                        // Each pair of buttons is checked twice, once from each side, which is
                        // harmless.
                        Assert.DoesNotContain(buttons, other => other != button && OnForm(other).IntersectsWith(OnForm(button)));
                    }
                }
            }
            finally
            {
                // Clears the shared logger's text box so later tests do not write into the
                // disposed form.
                Logger.Instance.SetLogTextBox(null);
                if (!hadConfig) File.Delete(startupConfig);
            }
        }
    }
}
