/*
 * Starts the patcher's window: visual styles on, then MainForm runs until closed.
 */
using System;
using System.Windows.Forms;

namespace Patch_GUI
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
