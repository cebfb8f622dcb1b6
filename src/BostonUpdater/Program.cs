/*
 * Starts the program on an STA thread, as Windows Forms requires, and runs FrmMain as the main
 * window until it closes.
 */
using System;
using System.Windows.Forms;

namespace BostonUpdater
{
    static class Program
    {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
