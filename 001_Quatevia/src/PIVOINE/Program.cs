/*
 * Starts the window on an STA thread, as Windows Forms needs. The French culture is set on the
 * thread and as the default before the form is built.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Quatevia.PIVOINE
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The files and the checks use French dates (dd/MM/yyyy).
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormPivoine());
        }
    }
}
