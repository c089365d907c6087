using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// The logger is a process-wide singleton and WinForms wants one UI thread: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyvoNex.Tests
{
    internal static class TestSupport
    {
        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "syvonex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Find a dialog's control by the name its designer gives it.</summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>Show the dialog modally, act on its controls once it is on screen, and return its result.</summary>
        public static DialogResult ShowAndDo(Form dialog, Action act)
        {
            dialog.Shown += (s, e) => act();
            return dialog.ShowDialog();
        }
    }
}
