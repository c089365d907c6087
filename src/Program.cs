using System;
using System.Windows.Forms;

namespace SyvoNex
{
    /// <summary>
    /// Main program entry point for SyvoNex application.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Enable visual styles
            Application.EnableVisualStyles();

            Application.SetCompatibleTextRenderingDefault(false);

            // Run the main application
            Application.Run(new MainForm());
        }
    }
}
