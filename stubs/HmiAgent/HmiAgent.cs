// Stands in for an HMI desktop agent (the program on an operator's desktop whose screen the recording
// server records): answers the Manager's discovery (the 16 bytes of HMICamGuid sent to the multicast group
// HMICamMCastAddress:HMICamMCastPort) with its "HostName=" and "WcfPort=" lines, and serves IHMIService on
// net.tcp://127.0.0.1:<port>/HMIService: its desktop (this display's screens) with its cameras, and a
// screenshot of that desktop (PNG).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.HMI;

namespace HmiAgent
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class HmiAgent : IHMIService, IDisposable
    {
        private ServiceHost host;
        private UdpClient discovery;

        public int WcfPort { get; private set; }
        /// <summary>The desktop captures this agent offers, one camera each.</summary>
        public List<string> CameraNames { get; private set; }
        public int Screenshots { get; private set; }

        public HmiAgent(int wcfPort, params string[] cameraNames)
        {
            WcfPort = wcfPort;
            CameraNames = cameraNames.Length > 0 ? cameraNames.ToList() : new List<string> { "Desktop" };
        }

        public void Start()
        {
            host = new ServiceHost(this, CCHMIClient.GetUri("127.0.0.1", WcfPort));
            // as the recording-server stand-in listens: Mono's listener and throttle otherwise leave a later client hanging
            host.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceThrottlingBehavior { MaxConcurrentSessions = 1000, MaxConcurrentCalls = 1000, MaxConcurrentInstances = 1000 });
            host.AddServiceEndpoint(typeof(IHMIService), RecordingServer.OneWriterBindingElement.Wrap(CCServiceEndpoints.CreateBinding()), string.Empty);
            host.Open();
            try
            {
                discovery = new UdpClient(AddressFamily.InterNetwork);
                discovery.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                discovery.Client.Bind(new IPEndPoint(IPAddress.Any, HMICamDiscovery.HMICamMCastPort));
                discovery.JoinMulticastGroup(IPAddress.Parse(HMICamDiscovery.HMICamMCastAddress), IPAddress.Loopback);
                new Thread(AnswerDiscovery) { IsBackground = true, Name = "HMI discovery" }.Start();
            }
            catch (SocketException ex)
            {
                // without a multicast route the agent is still reached at its typed address
                Console.WriteLine("HMI agent: no discovery ({0})", ex.Message);
            }
        }

        private void AnswerDiscovery()
        {
            byte[] id = HMICamDiscovery.HMICamGuid.ToByteArray();
            while (true)
            {
                IPEndPoint from = null;
                byte[] request;
                try
                {
                    request = discovery.Receive(ref from);
                }
                catch (Exception)
                {
                    return;
                }
                if (!request.SequenceEqual(id))
                    continue;
                byte[] answer = Encoding.UTF8.GetBytes(string.Format("HostName={0}\r\nWcfPort={1}\r\n", Dns.GetHostName(), WcfPort));
                discovery.Send(answer, answer.Length, from);
            }
        }

        public DesktopInfo GetDesktopInfo()
        {
            Screen[] screens = Screen.AllScreens;
            var desktop = new DesktopInfo
            {
                SourceHost = Dns.GetHostName(),
                WCFPort = WcfPort,
                Version = typeof(HmiAgent).Assembly.GetName().Version.ToString(),
                BitDepth = Screen.PrimaryScreen.BitsPerPixel,
                VirtualScreen = SystemInformation.VirtualScreen,
            };
            for (int i = 0; i < screens.Length; i++)
                desktop.Monitors.Add(new MonitorInfo { Index = i + 1, Dimensions = screens[i].Bounds });
            for (int i = 0; i < CameraNames.Count; i++)
                desktop.Cameras.Add(new HMICameraInfo { CameraIndex = i, CameraName = CameraNames[i], DataPort = WcfPort + 1 + i, Status = "Available" });
            return desktop;
        }

        public byte[] GetScreenshot()
        {
            Rectangle screen = SystemInformation.VirtualScreen;
            using (var image = new Bitmap(screen.Width, screen.Height))
            using (var stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(image))
                    g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
                image.Save(stream, ImageFormat.Png);
                Screenshots++;
                return stream.ToArray();
            }
        }

        public void Dispose()
        {
            if (discovery != null)
                discovery.Close();
            if (host != null)
                host.Close();
        }
    }
}
