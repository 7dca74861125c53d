// Stands in for an Axis network camera's HTTP interface (VAPIX) as the Manager's Axis pages use it:
// /axis-cgi/param.cgi?action=list&group=A,B lists the camera's parameters of those groups as
// root.<group>.<name>=<value> lines, /axis-cgi/restart.cgi restarts the camera (it answers again after
// the restart); every request needs the camera's user (HTTP Basic), else 401. State in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace AxisCamera
{
    public class AxisCamera : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object stateLock = new object();
        private DateTime restartedUntil = DateTime.MinValue;

        public string UserName { get; private set; }
        public string Password { get; private set; }
        public int Port { get; private set; }
        /// <summary>The camera's parameters by full name (root.Brand.ProdNbr ...).</summary>
        public SortedDictionary<string, string> Parameters { get; private set; }
        public int Restarts { get; private set; }

        public AxisCamera(int port, string userName, string password)
        {
            Port = port;
            UserName = userName;
            Password = password;
            // The stub serves only this short fixed list of parameters, while a real camera lists
            // many more groups and values.
            Parameters = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "root.Brand.ProdFullName", "AXIS Q1615 Network Camera" },
                { "root.Brand.ProdNbr", "Q1615" },
                { "root.Properties.Firmware.Version", "9.80.1" },
                { "root.Properties.Image.Resolution", "1920x1080,1280x720,800x450,640x360" },
                { "root.Properties.Image.Rotation", "0,180" },
                { "root.Properties.Image.Format", "jpeg,mjpeg,h264" },
                { "root.Properties.Image.NbrOfViews", "2" },
                { "root.Properties.PTZ.PTZ", "yes" },
                { "root.ImageSource.NbrOfSources", "1" },
                { "root.StreamProfile.S0.Name", "Quality" },
                { "root.StreamProfile.S0.Description", "Best image quality" },
                { "root.StreamProfile.S0.Parameters", "videocodec=h264&resolution=1920x1080&fps=25&videokeyframeinterval=25&compression=20" },
                { "root.StreamProfile.S1.Name", "Mobile" },
                { "root.StreamProfile.S1.Description", "For mobile devices" },
                { "root.StreamProfile.S1.Parameters", "videocodec=h264&resolution=640x360&fps=15&videokeyframeinterval=30&compression=40" },
            };
        }

        public void Start()
        {
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Port));
            listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
            listener.Realm = "AXIS";
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "Axis camera HTTP" }.Start();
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
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Axis camera: {0}", ex.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            var identity = context.User != null ? context.User.Identity as HttpListenerBasicIdentity : null;
            string text;
            lock (stateLock)
            {
                if (identity == null || identity.Name != UserName || identity.Password != Password)
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"AXIS\"");
                    text = "Unauthorized";
                }
                else if (DateTime.UtcNow < restartedUntil)
                {
                    response.StatusCode = 503;
                    text = "Restarting";
                }
                else
                    text = Handle(context.Request.Url.AbsolutePath, context.Request.QueryString, response);
            }
            byte[] body = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/plain";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private string Handle(string path, System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response)
        {
            switch (path)
            {
                case "/axis-cgi/param.cgi":
                    if (query["action"] != "list")
                        break;
                    string[] groups = (query["group"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    var lines = Parameters.Where(p => groups.Length == 0 || groups.Any(g => p.Key.StartsWith("root." + g + ".", StringComparison.OrdinalIgnoreCase)))
                        .Select(p => p.Key + "=" + p.Value);
                    return string.Join("\r\n", lines) + "\r\n";
                case "/axis-cgi/restart.cgi":
                    Restarts++;
                    // After a restart the stub only answers 503 for two seconds, while a real
                    // camera stops answering altogether until it has rebooted.
                    restartedUntil = DateTime.UtcNow.AddSeconds(2);
                    return "Restarting.\r\n";
            }
            response.StatusCode = 400;
            return "Error: unknown request\r\n";
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }
    }
}
