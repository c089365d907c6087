using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using SyvoNex.Configuration;
using Xunit;

// The logger is a process-wide singleton and WinForms wants one UI thread: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyvoNex.Tests
{
    internal static class TestSupport
    {
        public static string NewTempDir()
        {
            // Format "N" gives 32 hex digits without hyphens. Each call gets a new folder under
            // one shared parent, and nothing deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "syvonex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Fails outside stubs/netlab.sh, before anything is sent: the lab's hosts are only there inside it.
        /// </summary>
        public static void RequireLab()
        {
            // Only local interface addresses are read, so nothing goes on the wire when the check
            // fails.
            bool inLab = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
                .Any(a => a.Address.ToString() == "198.51.100.2");
            Assert.True(inLab, "This test talks to the lab's hosts: run it inside stubs/netlab.sh.");
        }

        /// <summary>The lab's settings: a copy of stubs/config.xml, in the lab.</summary>
        public static AppConfig LabConfig()
        {
            RequireLab();
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // The tests must run inside the source tree. Above its root, GetDirectoryName returns
            // null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "SyvoNex.sln")))
            {
                // BaseDirectory ends with a separator, and GetDirectoryName("C:\a\b\") returns
                // "C:\a\b". Without the trim, the loop would never climb.
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            string copy = Path.Combine(NewTempDir(), "config.xml");
            // Tests work on a copy so that config writes never touch stubs/config.xml.
            File.Copy(Path.Combine(root, "stubs", "config.xml"), copy);
            return new AppConfig(copy);
        }

        /// <summary>Find a dialog's control by the name its designer gives it.</summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants and takes the first match; throws IndexOutOfRangeException
            // when no control has that name.
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>Show the dialog modally, act on its controls once it is on screen, and return its result.</summary>
        public static DialogResult ShowAndDo(Form dialog, Action act)
        {
            // Subscribe before ShowDialog, which blocks until the dialog closes. act must close
            // it, or this never returns.
            dialog.Shown += (s, e) => act();
            return dialog.ShowDialog();
        }
    }
}
