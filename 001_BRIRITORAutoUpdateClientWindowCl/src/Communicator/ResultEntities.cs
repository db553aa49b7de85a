/*
 * Results of CommunicationMgr's calls: Result is 1 or 0, and the other members are filled only
 * when it is 1, otherwise staying false, 0 or an empty, never null, list.
 */
using System;
using System.Collections.Generic;
using BRIRITOR.AutoUpdateClient.UpdateTracker;

namespace BRIRITOR.AutoUpdateClient.Communicator
{
    /// <summary>
    /// Result is 1 when the call to the update server went through.
    /// </summary>
    public class CheckUpdateEligibleResultEntity
    {
        public int Result { get; set; }
        public bool Eligible { get; set; }
    }

    public class CheckUpdateAvaiResultEntity
    {
        public int Result { get; set; }
        public int Available { get; set; }
    }

    public class GetUpdateCatalogResultEntity
    {
        public int Result { get; set; }
        public List<UpdateStatusEntity> Catalogs { get; set; } = new List<UpdateStatusEntity>();
    }
}
