/*
 * Sets up Windows Forms rendering, then runs the main form with the bootstrapped data until that
 * form closes.
 */
using System;
using System.Windows.Forms;

namespace DayCareRecordingPelviTor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Forms.MainForm(Data.AppBootstrapper.Initialize()));
        }
    }
}
