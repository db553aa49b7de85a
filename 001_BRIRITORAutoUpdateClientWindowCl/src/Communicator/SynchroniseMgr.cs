using System;

namespace BRIRITOR.AutoUpdateClient.Communicator
{
    /// <summary>
    /// Licence file sync with the update server.
    /// </summary>
    public class SynchroniseMgr
    {
        /// <summary>
        /// True only when the server accepts the sync.
        /// </summary>
        public bool SyncLFile(string sno, string guid, string productCode)
        {
            return CommunicationMgr.Result(CommunicationMgr.Call("sync", "sno", sno, "guid", guid, "product", productCode)) == 1;
        }
    }
}
