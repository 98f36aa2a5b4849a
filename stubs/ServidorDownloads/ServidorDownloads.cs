// Stand-in for the certificate download server, which cannot be had here: serves the files of a folder
// under /DMCFiles/certificados/ on a port of this machine (404 for a file the folder lacks).
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace ServidorDownloads
{
    public class ServidorDownloads
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public ServidorDownloads(string folder, int port)
        {
            this.folder = folder;
            listener.Prefixes.Add("http://*:" + port + "/DMCFiles/certificados/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string path = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath));
                HttpListenerResponse response = context.Response;
                if (File.Exists(path))
                {
                    byte[] body = File.ReadAllBytes(path);
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }

        public static void Main(string[] args)
        {
            ServidorDownloads servidor = new ServidorDownloads(args[0], int.Parse(args[1]));
            servidor.Start();
            Console.WriteLine("Servindo " + args[0] + " na porta " + args[1] + ". Ctrl+C encerra.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
