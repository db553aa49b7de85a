/*
 * Checks for, downloads and applies software updates from a tray-icon window. init may sync a
 * file, then asks the server through CommunicationMgr how many updates exist for the locally
 * registered product entries. If any exist and the client is eligible, it merges the server
 * catalog into AppStoreMgr, then shows the tray icon and the pending list. Start downloads the
 * first catalog entry on a background thread, and DownloadCompleted verifies it, runs it and
 * starts the next one. The worker and the UI share only the progress, message and refresh fields,
 * which timer1_Tick reads and renders; init reads SNO, GUID and ProductCode, so they need values
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRIRITOR.AutoUpdateClient.Communicator;
using System.Threading;
using BRIRITOR.AutoUpdateClient.UpdateTracker;
using BRIRITOR.AutoUpdateClient.UpdateExecutor;
using BRIRITOR.AutoUpdateClient.AppStore;
namespace BRIRITOR.AutoUpdateClient.WindowClient
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Holds the pending catalog; its order sets download order, since StartDownload always
        /// takes index 0.
        /// </summary>
        AppStoreMgr appStoreMgr = new AppStoreMgr();
        
        private const string NO_UPDATE_MSG = "No Update Available";
        private const string DOWNLOADING_MSG = "Downloading : ";

        /// <summary>
        /// Written by the download thread in UpdateProgress and read by timer1_Tick; while
        /// _FileSize stays 0 the progress bar is left untouched.
        /// </summary>
        private long _BytesDownloaded = 0;
        private long _FileSize = 0;

        /// <summary>
        /// Set after a finished entry is removed from the catalog; timer1_Tick rebuilds the list
        /// and clears it.
        /// </summary>
        private bool _RefreshList = false;

        private string _MessageToShow;

        public string SNO { get; set; }
        public string GUID { get; set; }
        public string ProductCode { get; set; }

        Thread downloadThread;

        Downloader dl;

        public Form1()
        {
            InitializeComponent();
            // notifyIcon1_Click and notifyIcon1_BalloonTipClicked call Show to bring the window
            // up.
            this.Hide();
        }

        public void init()
        {
            Random random = new Random();
            // Next(1, 11) returns 1 to 10, so the sync runs on roughly one init in ten; each
            // success appends a timestamp and separator to LSYNC.txt.
            int randomNumber = random.Next(1, 11);

            if (randomNumber == 10)
            {
                SynchroniseMgr sm = new SynchroniseMgr();
                if (sm.SyncLFile(SNO, GUID, ProductCode))
                {
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter(Application.StartupPath + "\\LSYNC.txt", true))
                    {
                        file.WriteLine(DateTime.Now.ToString());
                        file.WriteLine("===============================");
                    }
                }
            }


            appStoreMgr.init();

            int totalAvailableDownload;

            // Turns false only when updates exist but the server refuses eligibility; it just
            // picks the message shown for an empty catalog.
            bool validToUpdate = true;

            totalAvailableDownload = GetNumberOfAvailableUpdate();

            // The catalog is fetched only when updates are reported and eligibility passes;
            // otherwise the list shows whatever GetCatalog holds after appStoreMgr.init.
            if (totalAvailableDownload > 0)
            {
                if (IsEligibleForUpdate())
                {
                    UpdateCatalog(this.ProductCode);
                }
                else
                {
                    validToUpdate = false;
                }

            }

            notifyIcon1 = new NotifyIcon();
            notifyIcon1.Icon = new Icon(Application.StartupPath + "\\BRIRITOROnlineUpdate.ico");
            
            
            notifyIcon1.Text = "BRIRITOR Auto Updater";
            notifyIcon1.Visible = true;
            notifyIcon1.BalloonTipClicked += new EventHandler(notifyIcon1_BalloonTipClicked);
            notifyIcon1.Click += new EventHandler(notifyIcon1_Click);

            // With entries, a balloon is requested for 36000 ms and each is listed as "UpdateID :
            // Title (Description)"; with none, both buttons are disabled.
            if (appStoreMgr.GetCatalog().Count > 0)
            {
                notifyIcon1.BalloonTipTitle = "BRIRITOR Update";
                notifyIcon1.BalloonTipText = "BRIRITOR Software Update Available";
                notifyIcon1.ShowBalloonTip(36000);

                foreach (UpdateStatusEntity catalogEntity in appStoreMgr.GetCatalog())
                {
                    uxUpdateList.Items.Add(catalogEntity.UpdateID + " : " + catalogEntity.Title + " (" + catalogEntity.Description + ")");
                }
            }
            else
            {
                if (validToUpdate)
                {
                    uxMessageArea.Text = NO_UPDATE_MSG;
                }
                else
                {
                    uxMessageArea.Text = "You are not eligible for update";
                }

                uxStart.Enabled = false;
                uxStop.Enabled = false;
            }
            
        }

        private int AvailableDownload()
        {
            return 0;
        }

        private void notifyIcon1_Click(object sender, EventArgs e)
        {
            this.Show();
        }

        private void notifyIcon1_BalloonTipClicked(object sender, EventArgs e)
        {
            this.Show();
        }

        private void StartDownload()
        {
            // Both callers check Count > 0 first; a successful download deletes this entry, so
            // repeated calls walk the catalog front to back.
            UpdateStatusEntity catalogEntity = appStoreMgr.GetCatalog()[0];
            _MessageToShow = DOWNLOADING_MSG + catalogEntity.Description;
            // The field always points to the latest thread, which is the one Stop and FormClosing
            // abort.
            downloadThread = new Thread(Download);
            downloadThread.Start(catalogEntity);
        }

        private void DownloadCompleted(UpdateStatusEntity downloadInfo)
        {
            dl.CloseAll();
            String cksum = Tool.CalculateChecksum(downloadInfo.UpdateTempFile);
            // The expected MD5 is upper-cased, so a match needs CalculateChecksum to return the
            // same upper-case text; on mismatch the entry stays in the catalog and no further
            // download starts.
            if (downloadInfo.MD5CheckSum.ToUpper().Equals(cksum))
            {
                UpdatePackageMgr upm = new UpdatePackageMgr();

                upm.ExecutePakage(downloadInfo.UpdateTempFile);

                using (System.IO.StreamWriter file = new System.IO.StreamWriter(Application.StartupPath + "\\PatchHistory.txt", true))
                {
                    file.WriteLine(DateTime.Now.ToString() + ":" + downloadInfo.UpdateID + ":" + downloadInfo.Title + ":" + downloadInfo.Description);
                    file.WriteLine("===============================");
                }

                // Deleting and saving keeps the applied update from being offered again; the flag
                // lets the timer redraw the list.
                appStoreMgr.deleteItem(downloadInfo.UpdateID);
                appStoreMgr.save();
                
                _RefreshList = true;

                if (appStoreMgr.GetCatalog().Count > 0)
                {
                    StartDownload();
                }
                else
                {
                    MessageBox.Show("Download Completed");
                }
            }
            else
            {
                MessageBox.Show("Checksum Mismatch : " + downloadInfo.Title);
            }


        }

        /// <summary>
        /// Only records the numbers; UpdateID is not used and drawing is left to timer1_Tick.
        /// </summary>
        private void UpdateProgress(string UpdateID, long BytesRead, long TotalBytes)
        {
            _BytesDownloaded = BytesRead;
            _FileSize = TotalBytes;
        }

        private void uxStart_Click(object sender, EventArgs e)
        {
            // Disabled so a second click cannot start another thread; uxStop_Click re-enables it.
            uxStart.Enabled = false;


            if (appStoreMgr.GetCatalog().Count > 0)
            {
                StartDownload();                
            }
        }


        private void Download(object itemInfo)
        {
            // Kept in a field so uxStop_Click and DownloadCompleted can close it.
            dl = new Downloader();
            dl.Download((UpdateStatusEntity)itemInfo, UpdateProgress, DownloadCompleted);
        }

        private bool IsEligibleForUpdate()
        {           
            CommunicationMgr commMgr = new CommunicationMgr();

            CheckUpdateEligibleResultEntity resultObj = commMgr.CheckUpdateEligible(this.SNO, this.GUID);

            // Any Result other than 1, or Eligible false, counts as not eligible.
            if (resultObj.Result == 1)
            {
                if (resultObj.Eligible)
                {
                    return true;
                }
            }

            return false;
        }

        private int GetNumberOfAvailableUpdate()
        {
            List<UpdateStatusEntity> localCatalogList = appStoreMgr.GetProductInfoFromRegistry(this.ProductCode);

            CommunicationMgr commMgr = new CommunicationMgr();
            CheckUpdateAvaiResultEntity resultObj;
            int availableUpdate = 0;

            // Adds Available only for responses with Result 1; entries reporting 2 and 0 give 2,
            // failed calls add nothing, and an empty list gives 0.
            foreach (UpdateStatusEntity item in localCatalogList)
            {
                resultObj = commMgr.GetAvailableDownload(item);
                if (resultObj.Result == 1)
                {
                    availableUpdate = availableUpdate + resultObj.Available;
                }
            }


            return availableUpdate;
        }

        private void UpdateCatalog(String productCode)
        {
            List<UpdateStatusEntity> localCatalogList = appStoreMgr.GetProductInfoFromRegistry(productCode);


            if (localCatalogList != null)
            {
                foreach (UpdateStatusEntity item in localCatalogList)
                {
                    // Entries are matched against this.ProductCode while the lookup uses the
                    // argument; init passes the same value for both.
                    if (item.ProductCode.Equals(this.ProductCode))
                    {
                        GetIndividualCatalog(item);
                    }
                }
            }
        }

        private void GetIndividualCatalog(UpdateStatusEntity EntityToRetrieve)
        {
            CommunicationMgr commMgr = new CommunicationMgr();

            GetUpdateCatalogResultEntity resultObj = commMgr.GetIndividualCatalog(EntityToRetrieve);

            foreach (UpdateStatusEntity item in resultObj.Catalogs)
            {
                // Each returned item takes the LocalPath of the registry entry it came from.
                item.LocalPath = EntityToRetrieve.LocalPath;

                // Items whose UpdateID is already stored are skipped, so repeated inits do not
                // duplicate entries.
                if (appStoreMgr.getItem(item.UpdateID) == null)
                {
                    appStoreMgr.addItem(item);
                }
            }

            appStoreMgr.save();

        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (downloadThread != null)
            {
                downloadThread.Abort();
            }

            // Hiding the icon before ExitThread keeps it from lingering in the tray after the
            // message loop ends.
            notifyIcon1.Visible = false;
            Application.ExitThread();
            
            
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (_FileSize > 0)
            {
                // Multiplying before dividing keeps integer precision: 512000 of 1024000 bytes
                // gives 50.
                int percentageDownload = Convert.ToInt32(_BytesDownloaded * 100 / _FileSize);

                // Capped because the progress bar's default Maximum is 100 and a larger Value
                // throws.
                if (percentageDownload > 100)
                {
                    percentageDownload = 100;
                }

                uxDownloadProcess.Value = percentageDownload;
                uxMessageArea.Text = _MessageToShow;
            }

            if (_RefreshList)
            {
                uxUpdateList.Items.Clear();

                List<UpdateStatusEntity> catalogList = appStoreMgr.GetCatalog();

                // An emptied catalog replaces the download message with NO_UPDATE_MSG.
                if (catalogList.Count > 0)
                {
                    foreach (UpdateStatusEntity catalogEntity in catalogList)
                    {
                        uxUpdateList.Items.Add(catalogEntity.UpdateID + " : " + catalogEntity.Title + " (" + catalogEntity.Description + ")");
                    }
                }
                else
                {
                    uxMessageArea.Text = NO_UPDATE_MSG;
                }


                _RefreshList = false;
            }
        }

        private void uxStop_Click(object sender, EventArgs e)
        {
            if(downloadThread != null)
            {
                downloadThread.Abort();
            }

            if (dl != null)
            {
                dl.CloseAll();
            }

            // The current entry stays in the catalog, so the next Start restarts it from index 0.
            uxStart.Enabled = true;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // button1 is hidden in the designer; this runs the sync directly and shows its boolean
            // result.
            SynchroniseMgr sm = new SynchroniseMgr();
            MessageBox.Show(sm.SyncLFile(this.SNO, this.GUID, this.ProductCode).ToString());
        }
    }
}
