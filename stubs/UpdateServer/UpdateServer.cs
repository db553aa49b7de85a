// Stand-in for the vendor's update server, which can't be had here. It answers the calls of
// the auto update client's CommunicationMgr and SynchroniseMgr from a folder of update packages:
// one folder a product, named by its product code, holding the package files and updates.txt,
// one update a line, oldest first: UpdateID <tab> Title <tab> Description <tab> package file name.
// Eligibility is a purchase check: no serial number is eligible unless a test's own call to
// MarkEligible makes it so. Licence file sync is always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace BRIRITOR.AutoUpdateServerStub
{
    public class UpdateServer
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly string _Folder;
        private readonly HashSet<string> _Eligible = new HashSet<string>();

        /// <summary>
        /// UpdateServer.exe http://localhost:8090/ packages-folder
        /// </summary>
        public static void Main(string[] args)
        {
            new UpdateServer(args[0], args[1]);
            Console.WriteLine("Serving " + args[1] + " at " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public UpdateServer(string prefix, string folder)
        {
            _Folder = folder;
            _Listener.Prefixes.Add(prefix);
            _Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void MarkEligible(string sno)
        {
            lock (_Eligible) _Eligible.Add(sno);
        }

        private void Serve()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string product = request.QueryString["product"] ?? "";
            List<string[]> updates = Updates(product);
            int installed = updates.FindIndex(update => update[0] == request.QueryString["installed"]);
            List<string[]> newer = updates.Skip(installed + 1).ToList();
            byte[] body;
            try
            {
                switch (request.Url.Segments.Last())
                {
                    case "available":
                        body = Text("1\n" + newer.Count);
                        break;
                    case "eligible":
                        lock (_Eligible) body = Text("1\n" + _Eligible.Contains(request.QueryString["sno"]));
                        break;
                    case "catalog":
                        StringBuilder catalog = new StringBuilder("1\n");
                        foreach (string[] update in newer)
                        {
                            string url = new Uri(request.Url, "package?product=" + Uri.EscapeDataString(product) + "&id=" + Uri.EscapeDataString(update[0])).ToString();
                            catalog.Append(string.Join("\t", update[0], update[1], update[2], Checksum(Package(product, update)), url) + "\n");
                        }
                        body = Text(catalog.ToString());
                        break;
                    case "package":
                        body = File.ReadAllBytes(Package(product, updates.First(update => update[0] == request.QueryString["id"])));
                        break;
                    default:
                        body = Text("0");
                        break;
                }
            }
            catch (Exception)
            {
                body = Text("0");
                context.Response.StatusCode = 404;
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private List<string[]> Updates(string product)
        {
            string index = Path.Combine(_Folder, product, "updates.txt");
            return !File.Exists(index) ? new List<string[]>() :
                File.ReadAllLines(index).Where(line => line.Trim().Length > 0).Select(line => line.Split('\t')).ToList();
        }

        private string Package(string product, string[] update)
        {
            return Path.Combine(_Folder, product, update[3]);
        }

        private static string Checksum(string file)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", "");
            }
        }

        private static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }
    }
}
