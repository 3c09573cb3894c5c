/*
 * Starts the local PHP and Apache server before the main window, which stops it when closed.
 */
using System;
using System.Windows.Forms;
using MySimpleTest.Common;

namespace MySimpleTest
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            InitSystem init = new InitSystem();
            init.IniPHPApache();
            init.RunServer();
            Application.Run(new MainForm(init));
        }
    }
}
