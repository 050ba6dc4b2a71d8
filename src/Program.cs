/*
 * Runs a DravezaAgent form as the main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace GalvaRel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new DravezaAgent());
        }
    }
}
