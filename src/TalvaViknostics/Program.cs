/*
 * Turns on visual styles and GDI-based text rendering for all controls before any window exists,
 * then runs the diagnostics form's message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace TalvaViknostics
{
    static class Program
    {
        /// <summary>
        /// Starts the SOLVAVO diagnostics window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TalvaViknosticsForm());
        }
    }
}
