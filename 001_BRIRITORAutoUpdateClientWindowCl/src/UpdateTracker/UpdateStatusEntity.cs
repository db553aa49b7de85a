using System;

namespace BRIRITOR.AutoUpdateClient.UpdateTracker
{
    /// <summary>
    /// An update of a product. For the installed product read from the registry,
    /// UpdateID is the last update installed.
    /// </summary>
    public class UpdateStatusEntity
    {
        public string UpdateID { get; set; }
        public string ProductCode { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string MD5CheckSum { get; set; }
        public string DownloadURL { get; set; }
        public string LocalPath { get; set; }
        public string UpdateTempFile { get; set; }
    }
}
