/*
 * Gives a whole file's MD5 digest as 32 upper-case hex digits: BitConverter writes the bytes as
 * pairs such as 0A-FF, and removing the dashes leaves 0AFF.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace BRIRITOR.AutoUpdateClient.UpdateExecutor
{
    public static class Tool
    {
        /// <summary>
        /// The file's MD5 as upper-case hex.
        /// </summary>
        public static string CalculateChecksum(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(file))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }
    }
}
