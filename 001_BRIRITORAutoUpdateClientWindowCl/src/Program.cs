using System;
using System.Windows.Forms;

namespace BRIRITOR.AutoUpdateClient.WindowClient
{
    static class Program
    {
        /// <summary>
        /// Starts the updater in the tray: SNO, GUID and product code come from the command line.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Form1 form = new Form1();
            form.SNO = args[0];
            form.GUID = args[1];
            form.ProductCode = args[2];
            form.init();
            Application.Run();
        }
    }
}
