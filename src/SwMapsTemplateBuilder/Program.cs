/*
 * Runs MainForm as the application's main window on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace SwMapsTemplateBuilder
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
