// Stands in for an ONVIF camera: hosts the device, media, PTZ and imaging services (the client's own ONVIF
// contracts) on http://127.0.0.1:<port>/onvif/..., SOAP 1.2 over HTTP, keeps the camera's state in memory,
// checks the WS-Security UsernameToken password digest of every request a device would authenticate and
// answers a wrong one with the SOAP fault env:Sender/ter:NotAuthorized. It also answers RTSP OPTIONS on the
// port of its stream URI (no video).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Xml;
using qualelia.CaptureCAM.Utility;

namespace OnvifCamera
{
    public class OnvifCamera : IDisposable
    {
        public const string ErrorNamespace = "http://www.onvif.org/ver10/error";
        private const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

        private readonly List<ServiceHost> hosts = new List<ServiceHost>();
        private TcpListener rtspListener;
        private Thread rtspThread;
        private readonly List<string> rtspRequests = new List<string>();

        /// <summary>The one lock of the camera's state (all services).</summary>
        internal readonly object StateLock = new object();

        public string UserName { get; private set; }
        public string Password { get; private set; }
        public int HttpPort { get; private set; }
        public int RtspPort { get; private set; }

        public string DeviceXAddr { get { return ServiceAddress("device_service"); } }
        public string MediaXAddr { get { return ServiceAddress("media_service"); } }
        public string PTZXAddr { get { return ServiceAddress("ptz_service"); } }
        public string ImagingXAddr { get { return ServiceAddress("imaging_service"); } }

        public MediaService Media { get; private set; }
        public PTZService PTZ { get; private set; }
        public ImagingService Imaging { get; private set; }

        public OnvifCamera(int httpPort, int rtspPort, string userName, string password)
        {
            HttpPort = httpPort;
            RtspPort = rtspPort;
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// Opens the four services and the RTSP port on 127.0.0.1.
        /// </summary>
        public void Start()
        {
            Media = new MediaService(this);
            PTZ = new PTZService(this);
            Imaging = new ImagingService(this);
            Open(new DeviceService(this), typeof(qualelia.OnvifLib.OnvifWSDL.DeviceManagement.Device), "device_service");
            Open(Media, typeof(qualelia.OnvifLib.OnvifWSDL.Media.Media), "media_service");
            Open(PTZ, typeof(qualelia.OnvifLib.OnvifWSDL.PTZ.PTZ), "ptz_service");
            Open(Imaging, typeof(qualelia.OnvifLib.OnvifWSDL.Imaging.ImagingPort), "imaging_service");

            rtspListener = new TcpListener(IPAddress.Loopback, RtspPort);
            rtspListener.Start();
            rtspThread = new Thread(ServeRtsp) { IsBackground = true, Name = "ONVIF camera RTSP" };
            rtspThread.Start();
        }

        private void Open(object service, Type contract, string path)
        {
            // SOAP 1.2 with WS-Addressing over plain HTTP, the binding the client uses.
            ServiceHost host = new ServiceHost(service, new Uri(ServiceAddress(path)));
            host.AddServiceEndpoint(contract, new WSHttpBinding(SecurityMode.None), string.Empty);
            host.Description.Behaviors.Add(new OnvifFaults());
            host.Open();
            hosts.Add(host);
        }

        private string ServiceAddress(string path)
        {
            return string.Format("http://127.0.0.1:{0}/onvif/{1}", HttpPort, path);
        }

        public void Dispose()
        {
            foreach (ServiceHost host in hosts)
            {
                try { host.Close(); }
                catch (Exception) { host.Abort(); }
            }
            hosts.Clear();
            if (rtspListener != null)
            {
                rtspListener.Stop();
                rtspListener = null;
            }
        }

        /// <summary>
        /// The RTSP requests (first lines) received so far.
        /// </summary>
        public string[] RtspRequests
        {
            get { lock (rtspRequests) return rtspRequests.ToArray(); }
        }

        /// <summary>
        /// Checks the UsernameToken of the current request: user name, and password digest
        /// Base64(SHA1(nonce + created + password)). Throws the NotAuthorized fault otherwise.
        /// </summary>
        internal void Authorize()
        {
            // Only the user name and digest are checked: neither the age of Created nor the reuse
            // of a nonce is looked at, though WS-Security lets a device reject old or repeated
            // tokens.
            MessageHeaders headers = OperationContext.Current.IncomingMessageHeaders;
            int index = headers.FindHeader("Security", WsseNamespace);
            if (index < 0)
                throw NotAuthorized();

            string user = null, digest = null, nonce = null, created = null;
            using (XmlDictionaryReader reader = headers.GetReaderAtHeader(index))
            {
                // ReadElementContentAsString moves on to the next node itself.
                while (!reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                        continue;
                    }
                    switch (reader.LocalName)
                    {
                        case "Username": user = reader.ReadElementContentAsString(); break;
                        case "Password": digest = reader.ReadElementContentAsString(); break;
                        case "Nonce": nonce = reader.ReadElementContentAsString(); break;
                        case "Created": created = reader.ReadElementContentAsString(); break;
                        default: reader.Read(); break;
                    }
                }
            }
            if (user != UserName || digest == null || nonce == null || created == null)
                throw NotAuthorized();
            byte[] nonceBytes;
            try { nonceBytes = Convert.FromBase64String(nonce); }
            catch (FormatException) { throw NotAuthorized(); }
            if (digest != HTTPAuthorization.ComputePasswordDigest(Password, nonceBytes, created))
                throw NotAuthorized();
        }

        private FaultException NotAuthorized()
        {
            return SenderFault("NotAuthorized", "Sender not Authorized");
        }

        /// <summary>
        /// A fault env:Sender with the ONVIF subcode ter:<paramref name="subcode"/>.
        /// </summary>
        internal FaultException SenderFault(string subcode, string reason)
        {
            return new FaultException(new FaultReason(reason), FaultCode.CreateSenderFaultCode(subcode, ErrorNamespace));
        }

        internal FaultException ActionNotSupported()
        {
            return new FaultException(new FaultReason("Optional Action Not Implemented"), FaultCode.CreateReceiverFaultCode("ActionNotSupported", ErrorNamespace));
        }

        /// <summary>
        /// Answers OPTIONS with the methods of an RTSP camera; this stand-in has no video, so every other
        /// request is answered 404.
        /// </summary>
        private void ServeRtsp()
        {
            TcpListener listener = rtspListener;
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => ServeRtspClient(tcp));
            }
        }

        private void ServeRtspClient(TcpClient tcp)
        {
            using (tcp)
            {
                try
                {
                    NetworkStream stream = tcp.GetStream();
                    StringBuilder request = new StringBuilder();
                    byte[] buffer = new byte[4096];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        request.Append(Encoding.ASCII.GetString(buffer, 0, read));
                        string text = request.ToString().Replace("\r\n", "\n");
                        int end;
                        while ((end = text.IndexOf("\n\n", StringComparison.Ordinal)) >= 0)
                        {
                            string[] lines = text.Substring(0, end).Split('\n');
                            text = text.Substring(end + 2);
                            lock (rtspRequests) rtspRequests.Add(lines[0]);
                            string cseq = "0";
                            foreach (string line in lines)
                                if (line.StartsWith("CSeq:", StringComparison.OrdinalIgnoreCase))
                                    cseq = line.Substring(5).Trim();
                            string reply = lines[0].StartsWith("OPTIONS ", StringComparison.Ordinal)
                                ? "RTSP/1.0 200 OK\r\nCSeq: " + cseq + "\r\nPublic: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN\r\n\r\n"
                                : "RTSP/1.0 404 Not Found\r\nCSeq: " + cseq + "\r\n\r\n";
                            byte[] bytes = Encoding.ASCII.GetBytes(reply);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                        request.Clear().Append(text);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// Sends a FaultException thrown by a service as the SOAP fault it describes (code, subcode, reason), as
    /// a device does; Mono's dispatcher would otherwise send an internal-error fault.
    /// </summary>
    internal class OnvifFaults : System.ServiceModel.Description.IServiceBehavior, System.ServiceModel.Dispatcher.IErrorHandler
    {
        public void AddBindingParameters(System.ServiceModel.Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            System.Collections.ObjectModel.Collection<System.ServiceModel.Description.ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (System.ServiceModel.Dispatcher.ChannelDispatcherBase dispatcher in serviceHostBase.ChannelDispatchers)
                ((System.ServiceModel.Dispatcher.ChannelDispatcher)dispatcher).ErrorHandlers.Add(this);
        }

        public void Validate(System.ServiceModel.Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public bool HandleError(Exception error)
        {
            return error is FaultException;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            FaultException faultException = error as FaultException;
            if (faultException != null)
                fault = Message.CreateMessage(version, faultException.CreateMessageFault(), "http://www.w3.org/2005/08/addressing/soap/fault");
        }
    }
}
