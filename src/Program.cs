/*
 * Starts the Windows Forms message loop on the updater's main form.
 */
using System;
using System.Windows.Forms;

namespace UpdaterVersion10
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new UpdaterV10());
        }
    }
}
