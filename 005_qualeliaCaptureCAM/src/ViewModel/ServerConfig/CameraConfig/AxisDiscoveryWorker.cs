/*
 * Finds Axis network cameras on the local network over SSDP. Discover picks one local IPv4
 * address, binds a UDP socket to it, joins the SSDP multicast group and sends an M-SEARCH request
 * three times. Each datagram that arrives is decoded and handed to a task. The task reads the
 * LOCATION header, downloads the device description XML and keeps only Axis network cameras,
 * raising ProgressChanged once per new IP and port. A five-second timer then runs StopDiscovering,
 * which closes the socket and raises ProgressCompleted with a copy of the collected list. The
 * devices list is shared by the receive tasks and the stop path, and every access to it holds
 * devicesLock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using qualelia.CaptureCAM.Utility;
using qualelia.View.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class AxisDiscoveryWorker
    {
        /// <summary>
        /// Used only as the MX header value, which in SSDP is the maximum number of seconds a
        /// device may delay its reply.
        /// </summary>
        private const int multicastTTL = 4;
        /// <summary>
        /// Serves as the ST search target in the request and as the exact deviceType that a fetched
        /// description must contain.
        /// </summary>
        private const string deviceType = "urn:schemas-upnp-org:device:Basic:1";
        /// <summary>
        /// The standard SSDP IPv4 multicast group and port. Requests are sent here, and Init joins
        /// this group on the socket.
        /// </summary>
        private static readonly IPEndPoint multicastEndPoint = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
        /// <summary>
        /// Built once from the constants above. Lines end in CRLF, and the final empty line
        /// terminates the HTTP-style request.
        /// </summary>
        private static readonly string discoverRequest = $"M-SEARCH * HTTP/1.1\r\nHOST: {multicastEndPoint.Address}:{multicastEndPoint.Port}\r\nMAN: \"ssdp:discover\"\r\nMX: {multicastTTL}\r\nST: {deviceType}\r\n\r\n";
        private const string searchRequest = "M-SEARCH * HTTP/1.1\r\nHOST: {0}:{1}\r\nMAN: \"ssdp:discover\"\r\nMX: {2}\r\nST: {3}\r\n\r\n";

        /// <summary>
        /// Port 0 lets the OS choose a free local port. The same endpoint also serves as the
        /// remote-endpoint placeholder for receives.
        /// </summary>
        private IPEndPoint anyEndPoint = null;
        private Socket ssdpSocket = null;
        /// <summary>
        /// Buffer of the receive currently pending. Discover sets it to null, so a completion that
        /// arrives before the new receive loop allocates a buffer is ignored.
        /// </summary>
        private byte[] ssdpReceiveBuffer = null;

        /// <summary>
        /// True from Discover until StopDiscovering runs, so a second Discover call during a run
        /// returns at once.
        /// </summary>
        bool bIsDiscovering = false;
        /// <summary>
        /// Set by StopDiscovering and Dispose. It makes pending receive callbacks return without
        /// ending or reposting a receive.
        /// </summary>
        bool bStop = false;
        /// <summary>
        /// Never cleared once set. It makes Discover and the receive loop return early and
        /// suppresses both events.
        /// </summary>
        bool bIsDisposing = false;

        private Timer timer;
        private List<AxisDevice> devices;

        #region Events
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<ProgressCompletedEventArgs> ProgressCompleted;
        #endregion

        #region Properties
        public bool CanDiscover
        {
            get { return !bIsDisposing && !bIsDiscovering; }
        }
        #endregion

        object devicesLock = new object();

        #region Constructors
        public AxisDiscoveryWorker()
        {
            this.devices = new List<AxisDevice>();
        }

        /// <summary>
        /// Returns false for a null or non-IPv4 address. Otherwise it creates a non-blocking UDP
        /// socket bound to that address and joins the multicast group. It then posts the first
        /// receive before any request is sent, so early replies can be read. Exceptions are logged
        /// and return false. In that case Discover leaves bIsDiscovering true until the timer calls
        /// StopDiscovering.
        /// </summary>
        private bool Init(IPAddress address)
        {
            anyEndPoint = null;
            if (address == null || address.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }
            try
            {
                anyEndPoint = new IPEndPoint(address, 0);
                ssdpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
                {
                    Blocking = false,
                    UseOnlyOverlappedIO = true,
                    MulticastLoopback = false
                };
                ssdpSocket.Bind(anyEndPoint);
                ssdpSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(multicastEndPoint.Address));
                ReceiveResponseRecursive();
                return true;
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "AxisDiscoveryWorker Init");
                return false;
            }
        }

        /// <summary>
        /// The flags are set first, so StopDiscovering skips ProgressCompleted and receive
        /// callbacks return early. The timer is disposed before stopping so it cannot call
        /// StopDiscovering again later.
        /// </summary>
        public void Dispose()
        {
            bIsDisposing = true;
            bStop = true;
            timer?.Dispose();
            StopDiscovering();
            ssdpSocket?.Dispose();
        }
        #endregion

        /// <summary>
        /// Does nothing while disposing or during a run. The timer is created before the address
        /// lookup, so even when no address is found or Init fails, StopDiscovering still runs after
        /// 5000 ms and reports an empty list.
        /// </summary>
        public void Discover()
        {
            if (bIsDisposing || bIsDiscovering)
            {
                return;
            }
            bIsDiscovering = true;
            bStop = false;
            lock (devicesLock)
            {
                devices.Clear();
            }
            ssdpReceiveBuffer = null;
            // One-shot timer: due after 5000 ms, with an Infinite period so it never repeats.
            timer = new Timer(StopDiscovering, null, 5000, Timeout.Infinite);
            try
            {
                var address = GetLocalIpAddress();
                if (address == null)
                {
                    throw new Exception("Could not find a suitable IP address to start the Axis discovery.");
                }
                if (Init(address))
                {
                    SendDiscover();
                }
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "AxisDiscoveryWorker Discover");
                bIsDiscovering = false;
            }
        }

        #region Private methods
        /// <summary>
        /// Scans interfaces that are up and have at least one gateway, looking at non-loopback IPv4
        /// addresses. The first DHCP-assigned, DNS-eligible address is returned immediately.
        /// Otherwise a DNS-eligible non-DHCP address beats a non-eligible one, and within a tier
        /// the first found is kept. For example, a static eligible address A and a non-eligible
        /// address C give A in either order, because C is recorded only while nothing is recorded,
        /// and A replaces only a non-eligible record.
        /// </summary>
        private IPAddress GetLocalIpAddress()
        {
            if (bIsDisposing)
            {
                return null;
            }
            UnicastIPAddressInformation lowestPriorityAddressInformation = null;
            try
            {
                foreach (var netowrkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (netowrkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        var ipProperties = netowrkInterface.GetIPProperties();
                        // An interface without a gateway is skipped with all its addresses.
                        if (ipProperties.GatewayAddresses.Count == 0)
                        {
                            continue;
                        }
                        foreach (var address in ipProperties.UnicastAddresses)
                        {
                            if (address.Address.AddressFamily == AddressFamily.InterNetwork &&
                                !IPAddress.IsLoopback(address.Address))
                            {
                                if (!address.IsDnsEligible)
                                {
                                    if (lowestPriorityAddressInformation == null)
                                    {
                                        lowestPriorityAddressInformation = address;
                                    }
                                }
                                else if (address.PrefixOrigin != PrefixOrigin.Dhcp)
                                {
                                    if (lowestPriorityAddressInformation == null ||
                                        !lowestPriorityAddressInformation.IsDnsEligible)
                                    {
                                        lowestPriorityAddressInformation = address;
                                    }
                                }
                                else
                                {
                                    return address.Address;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "AxisDiscoveryWorker GetLocalIpAddress");
            }
            // An exception during enumeration is logged, and the best candidate found before it is
            // still returned.
            if (lowestPriorityAddressInformation == null)
            {
                return null;
            }
            else
            {
                return lowestPriorityAddressInformation.Address;
            }
        }

        /// <summary>
        /// Sends the same request three times, 50 ms apart. It blocks on each send's wait handle,
        /// so the method returns only after all three send operations have completed. A short send
        /// or a send error is logged only and does not stop the remaining attempts.
        /// </summary>
        private void SendDiscover()
        {
            if (bIsDisposing)
            {
                return;
            }
            byte[] data = Encoding.ASCII.GetBytes(discoverRequest);
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(50);
                }
                try
                {
                    ssdpSocket.BeginSendTo(data, 0, data.Length, SocketFlags.None, multicastEndPoint, (IAsyncResult rslt) => {
                        try
                        {
                            var bytesSent = ssdpSocket.EndSendTo(rslt);
                            if (bytesSent != data.Length)
                            {
                                throw new Exception(string.Format("Sent SSDP discovery request length mismatch: {0} != {1} (expected)", bytesSent, data.Length));
                            }
                        }
                        catch (Exception e)
                        {
                            Logging.HandleSilent(e, "AxisDiscoveryWorker SendDiscover EndSendTo");
                        }
                    }, null).AsyncWaitHandle.WaitOne();
                }
                catch (Exception e)
                {
                    Logging.HandleSilent(e, "AxisDiscoveryWorker SendDiscover");
                }
            }
        }

        /// <summary>
        /// Init calls it once without a result to post the first receive. After that it runs as the
        /// completion callback of each receive: it ends that receive and posts the next, and this
        /// repeats until bStop is set. Any exception is logged and ends the loop, because no new
        /// receive is posted.
        /// </summary>
        private void ReceiveResponseRecursive(IAsyncResult rslt = null)
        {
            if (bIsDisposing)
            {
                return;
            }
            try
            {
                if (rslt != null && ssdpReceiveBuffer == null)
                {
                    return;
                }
                if (rslt != null)
                {
                    EndPoint e = this.anyEndPoint;
                    if (bStop)
                    {
                        return;
                    }
                    int bytesReceived = ssdpSocket.EndReceiveFrom(rslt, ref e);
                    // The text is decoded right away from the filled buffer. The next receive gets
                    // a fresh array, so the task parsing this response never sees later data.
                    byte[] dataReceived = ssdpReceiveBuffer;
                    string response = Encoding.UTF8.GetString(dataReceived, 0, bytesReceived);
                    // Parsing and the HTTP download of the description run off the socket
                    // callback, so several responses can be handled at once. HandleResponse guards
                    // the shared list.
                    Task.Factory.StartNew(() => HandleResponse(response));
                }
                EndPoint anyEndPoint = this.anyEndPoint;
                // Each receive gets a new 4096-byte array.
                ssdpReceiveBuffer = new byte[4096];
                if (!bStop)
                {
                    ssdpSocket.BeginReceiveFrom(ssdpReceiveBuffer, 0, ssdpReceiveBuffer.Length, SocketFlags.None, ref anyEndPoint, ReceiveResponseRecursive, null);
                }
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "AxisDiscoveryWorker ReceiveResponseRecursive");
            }
        }

        /// <summary>
        /// Runs as the timer callback and from Dispose. It sets bStop first so pending receive
        /// callbacks return, then shuts down and closes the socket, and clears bIsDiscovering so
        /// Discover can start again. Unless disposing, it raises ProgressCompleted with a copy made
        /// under the lock, so tasks that add devices later do not change the list handed out.
        /// Handlers run while devicesLock is held.
        /// </summary>
        private void StopDiscovering(object state = null)
        {
            bStop = true;
            if (ssdpSocket != null)
            {
                try
                {
                    ssdpSocket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception e)
                {
                    Logging.HandleSilent(e, "AxisDiscoveryWorker StopDiscovering");
                }
                ssdpSocket.Close();
            }
            bIsDiscovering = false;
            if (!bIsDisposing)
            {
                lock (devicesLock)
                {
                    ProgressCompleted?.Invoke(this, new ProgressCompletedEventArgs(new List<AxisDevice>(devices)));
                }
            }
        }

        /// <summary>
        /// Any missing field, XML or network error is logged, and that response is dropped without
        /// affecting the others.
        /// </summary>
        private void HandleResponse(string response)
        {
            string url = ParseAxisDiscoveryResponse(response);
            if (String.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                var deviceXML = new XmlDocument();
                // A null resolver and ignored DTD processing keep the loader from fetching
                // external DTDs or entities referenced by the downloaded document.
                deviceXML.XmlResolver = null;
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };
                // The LOCATION value is used as the URL as-is, so this performs a network request
                // on the task.
                using (var reader = XmlReader.Create(url, readerSettings))
                {
                    deviceXML.Load(reader);
                }
                var root = deviceXML["root"];
                if (root != null)
                {
                    var device = root["device"];
                    // The deviceType and manufacturer checks are exact, case-sensitive comparisons
                    // with the search target and "AXIS". The modelDescription check only needs
                    // "Network Camera" somewhere in the text.
                    if (device != null &&
                        XmlHelper.LoadElementString(device, "deviceType").Equals(deviceType) &&
                        XmlHelper.LoadElementString(device, "manufacturer").Equals("AXIS") &&
                        XmlHelper.LoadElementString(device, "modelDescription").Contains("Network Camera"))
                    {
                        string friendlyName = XmlHelper.LoadElementString(device, "friendlyName");
                        var presentationUrl = XmlHelper.LoadElementString(device, "presentationURL");
                        string modelNumber = XmlHelper.LoadElementString(device, "modelNumber");
                        string serialNumber = XmlHelper.LoadElementString(device, "serialNumber");
                        if (string.IsNullOrEmpty(friendlyName) ||
                            string.IsNullOrEmpty(presentationUrl) ||
                            string.IsNullOrEmpty(modelNumber) ||
                            string.IsNullOrEmpty(serialNumber))
                        {
                            throw new Exception("Error in parsing Axis description.");
                        }
                        // The IP and port of the device come from presentationURL, not from the
                        // sender of the datagram.
                        var axisDevice = new AxisDevice(friendlyName, presentationUrl, serialNumber, modelNumber);
                        lock (devicesLock)
                        {
                            // Contains uses AxisDevice equality. A camera that answers all three
                            // requests is therefore added, logged and reported only once.
                            if (!devices.Contains(axisDevice))
                            {
                                devices.Add(axisDevice);
                                qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Info, String.Format("Found network camera {0} at {1}.", axisDevice.FriendlyName, axisDevice.IPAddress));
                                if (!bIsDisposing)
                                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(axisDevice));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "AxisDiscoveryWorker HandleResponse");
            }
        }

        /// <summary>
        /// Returns the LOCATION header value, or null. For a status line such as HTTP/1.1 200 OK,
        /// the second space-separated token 200 is parsed. Any other code throws, is logged and
        /// yields null. Header names are lowercased, so LOCATION and Location both match. A header
        /// name that appears twice makes Dictionary.Add throw, and the whole response yields null.
        /// </summary>
        private string ParseAxisDiscoveryResponse(string response)
        {
            if (String.IsNullOrEmpty(response))
            {
                return null;
            }
            try
            {
                var result = new Dictionary<string, string>();
                var lines = response.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    // Any line containing HTTP/1.1 is treated as the status line, wherever it
                    // appears.
                    if (line.Contains("HTTP/1.1"))
                    {
                        var firstLineParts = line.Split(' ');
                        if (int.Parse(firstLineParts[1]) != 200)
                        {
                            throw new Exception(string.Format("Failed Axis discovery request (HTTP response code: {0}).", int.Parse(firstLineParts[1])));
                        }
                    }
                    else
                    {
                        // Only the part between the first and any second colon-space is kept as
                        // the value.
                        var lineParts = line.Split(new string[] { ": "}, StringSplitOptions.None);
                        if (lineParts.Length >= 2)
                        {
                            result.Add(lineParts[0].ToLowerInvariant(), lineParts[1]);
                        }
                    }
                }
                return result.ContainsKey("location") ? result["location"] : null;
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "AxisDiscoveryWorker ParseAxisDiscoveryResponse");
                return null;
            }
        }
        #endregion
    }
}
