/*
 * Starts the program with visual styles on a single-threaded apartment thread and runs the main
 * LoTas window until it closes.
 */
using System;
using System.Windows.Forms;

namespace Quatevia.Lotas
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormLotas());
        }
    }
}
