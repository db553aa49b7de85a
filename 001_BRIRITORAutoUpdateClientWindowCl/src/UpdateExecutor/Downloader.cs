/*
 * Reads the package at an item's DownloadURL into a new temp file 8192 bytes at a time, reports
 * the running byte total after each chunk, and then hands the item, its UpdateTempFile now set, to
 * completed. Response, stream and file are left open in fields after Download ends, so CloseAll
 * must follow to release them.
 */
using System;
using System.IO;
using System.Net;
using BRIRITOR.AutoUpdateClient.UpdateTracker;

namespace BRIRITOR.AutoUpdateClient.UpdateExecutor
{
    /// <summary>
    /// Fetches an update's package in chunks into a temp file.
    /// </summary>
    public class Downloader
    {
        private const int CHUNK_SIZE = 8192;

        private WebResponse _Response;
        private Stream _Source;
        private FileStream _Target;

        public void Download(UpdateStatusEntity item, Action<string, long, long> progress, Action<UpdateStatusEntity> completed)
        {
            _Response = WebRequest.Create(item.DownloadURL).GetResponse();
            _Source = _Response.GetResponseStream();
            item.UpdateTempFile = Path.GetTempFileName();
            _Target = new FileStream(item.UpdateTempFile, FileMode.Create);

            byte[] buffer = new byte[CHUNK_SIZE];
            long bytesRead = 0;
            int count;
            while ((count = _Source.Read(buffer, 0, buffer.Length)) > 0)
            {
                _Target.Write(buffer, 0, count);
                bytesRead += count;
                // The total passed on is the response's ContentLength, which is -1 when the server
                // sends no length.
                progress(item.UpdateID, bytesRead, _Response.ContentLength);
            }
            _Target.Flush();

            completed(item);
        }

        /// <summary>
        /// Closes the temp file and the connection.
        /// </summary>
        public void CloseAll()
        {
            if (_Target != null) _Target.Close();
            if (_Source != null) _Source.Close();
            if (_Response != null) _Response.Close();
        }
    }
}
