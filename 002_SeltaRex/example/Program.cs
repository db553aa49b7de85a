using System;
using SeltaRex;

namespace SeltaRexExample
{
    /// <summary>
    /// Shows the database selection dialog as the add-on does: SeltaRexExample.exe ACC|IB
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            frmSelectDatabase dialog = new frmSelectDatabase();
            dialog.setProductProperty = args.Length > 0 ? args[0] : "ACC";
            dialog.ShowDialog();
            Console.WriteLine("Company path: " + dialog.getCompanyPath);
        }
    }
}
