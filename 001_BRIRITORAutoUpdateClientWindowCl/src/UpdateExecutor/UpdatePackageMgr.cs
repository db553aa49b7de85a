using System;
using System.Diagnostics;

namespace BRIRITOR.AutoUpdateClient.UpdateExecutor
{
    public class UpdatePackageMgr
    {
        /// <summary>
        /// Runs a downloaded package, a program that installs itself, and waits for it.
        /// </summary>
        public void ExecutePakage(string packageFile)
        {
            using (Process process = Process.Start(packageFile))
            {
                process.WaitForExit();
            }
        }
    }
}
