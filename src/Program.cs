/*
 * Starts the Windows Forms message loop with the upgrader window as its main form.
 */
using System;
using System.Windows.Forms;
namespace Uppgrade_Tool
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new VelsavoUppgrader());
        }
    }
}
