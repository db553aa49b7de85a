/*
 * Sends GET requests to the server base URL from settings plus an action name and query pairs,
 * splits each reply into lines and turns them into result entities. Call and Result are shared
 * with SynchroniseMgr: Call gives null when the request fails with a WebException, and Result
 * turns a null, empty or non-"1" reply into 0, so each public method reads data lines only after
 * Result gives 1.
 */
using System;
using System.Net;
using BRIRITOR.AutoUpdateClient.UpdateTracker;
using BRIRITOR.AutoUpdateClient.WindowClient.Properties;

namespace BRIRITOR.AutoUpdateClient.Communicator
{
    /// <summary>
    /// Talks to the update server at Settings.UpdateServerURL over HTTP. Each answer is
    /// lines of text: the first is the result (1: the call went through), the rest its data.
    /// </summary>
    public class CommunicationMgr
    {
        public CheckUpdateEligibleResultEntity CheckUpdateEligible(string sno, string guid)
        {
            CheckUpdateEligibleResultEntity resultObj = new CheckUpdateEligibleResultEntity();
            string[] lines = Call("eligible", "sno", sno, "guid", guid);
            resultObj.Result = Result(lines);
            // The && keeps bool.Parse from running on a failed call; on success a second line of
            // True or False is required, matched whatever its case.
            resultObj.Eligible = resultObj.Result == 1 && bool.Parse(lines[1]);
            return resultObj;
        }

        public CheckUpdateAvaiResultEntity GetAvailableDownload(UpdateStatusEntity product)
        {
            CheckUpdateAvaiResultEntity resultObj = new CheckUpdateAvaiResultEntity();
            string[] lines = Call("available", "product", product.ProductCode, "installed", product.UpdateID);
            resultObj.Result = Result(lines);
            if (resultObj.Result == 1)
            {
                resultObj.Available = int.Parse(lines[1]);
            }
            return resultObj;
        }

        public GetUpdateCatalogResultEntity GetIndividualCatalog(UpdateStatusEntity product)
        {
            GetUpdateCatalogResultEntity resultObj = new GetUpdateCatalogResultEntity();
            string[] lines = Call("catalog", "product", product.ProductCode, "installed", product.UpdateID);
            resultObj.Result = Result(lines);
            // The Result test in the loop condition ends the loop before lines.Length is read, so
            // a null reply leaves Catalogs empty; each line needs at least five tab-separated
            // fields: ID, title, description, MD5 and URL.
            for (int i = 1; resultObj.Result == 1 && i < lines.Length; i++)
            {
                string[] fields = lines[i].Split('\t');
                resultObj.Catalogs.Add(new UpdateStatusEntity
                {
                    UpdateID = fields[0],
                    ProductCode = product.ProductCode,
                    Title = fields[1],
                    Description = fields[2],
                    MD5CheckSum = fields[3],
                    DownloadURL = fields[4]
                });
            }
            return resultObj;
        }

        /// <summary>
        /// The answer's lines, or null when the server can't be reached.
        /// </summary>
        internal static string[] Call(string action, params string[] nameValues)
        {
            string url = Settings.Default.UpdateServerURL + action;
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                // Values sit at odd positions and are escaped; names are not. Example: the base
                // URL plus eligible, with sno "A B" and a null guid, gives
                // eligible?sno=A%20B&guid=.
                url += (i == 0 ? "?" : "&") + nameValues[i] + "=" + Uri.EscapeDataString(nameValues[i + 1] ?? "");
            }

            try
            {
                using (WebClient client = new WebClient())
                {
                    return client.DownloadString(url).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        internal static int Result(string[] lines)
        {
            return lines != null && lines.Length > 0 && lines[0] == "1" ? 1 : 0;
        }
    }
}
