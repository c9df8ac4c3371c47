using System;
using System.Windows.Forms;

namespace Bionic
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Runs the main window's message loop until the form closes.
            Application.Run(new BionicWM());
        }
    }
}
