/*
 * Finds hosts of a service over UDP. LocateServiceAsync starts a long-running task that opens a
 * socket on an OS-chosen port and sends the service Guid to the multicast group, and also to
 * broadcast if enabled. It then waits for answers in slices of at most 250 ms until the deadline
 * or cancellation. Each answer is parsed with ParseProperties into a HostResponse and passed to
 * the handler. The finished callback then gets the full list. The udp field is shared with
 * Dispose, which closes the socket from another thread and so ends a blocked wait.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace qualelia.CaptureCAM.HMI
{
    /// <summary>Told of each host that answers a <see cref="ServiceLocator"/>.</summary>
    public interface IServiceDiscovered
    {
        /// <summary>
        /// Called on the locator's worker thread once per answer; answers are not deduplicated, so
        /// a host that replies twice is reported twice.
        /// </summary>
        void ServiceDiscovered(ServiceLocator.HostResponse host);
    }

    /// <summary>
    /// Finds the hosts of a service on the network: sends the service's id (16 bytes) to a UDP
    /// multicast group and collects the answers. A host answers to the sender with its endpoint
    /// properties, one "Name=Value" per line (a whole number is read as int).
    /// </summary>
    public class ServiceLocator : IDisposable
    {
        /// <summary>A host that answered: its address and endpoint properties.</summary>
        public class HostResponse
        {
            public HostResponse(IPAddress address, Dictionary<string, object> properties)
            {
                IPAddress = address;
                EndpointProperties = properties;
            }

            public IPAddress IPAddress { get; private set; }
            public Dictionary<string, object> EndpointProperties { get; private set; }
        }

        private readonly Guid serviceId;
        private readonly IPEndPoint group;
        /// <summary>
        /// The default wait in ms, used when LocateServiceAsync gets a timeoutMs of 0 or less.
        /// </summary>
        private readonly int timeout;
        private readonly bool useBroadcast;
        private readonly bool multicastLoopback;
        /// <summary>
        /// Set by the search task and swapped to null by Dispose.
        /// </summary>
        private UdpClient udp;

        public ServiceLocator(Guid serviceId, string multicastAddress, int port, int timeout, bool useBroadcast, bool multicastLoopback)
        {
            this.serviceId = serviceId;
            // IPAddress.Parse throws on a malformed address here, at construction, not when
            // searching.
            group = new IPEndPoint(IPAddress.Parse(multicastAddress), port);
            this.timeout = timeout;
            this.useBroadcast = useBroadcast;
            this.multicastLoopback = multicastLoopback;
        }

        /// <summary>
        /// Sends the request and reports each answer to <paramref name="handler"/> until
        /// <paramref name="timeoutMs"/> passed or the token is cancelled; then calls
        /// <paramref name="finished"/> with all answers.
        /// </summary>
        public Task LocateServiceAsync(IServiceDiscovered handler, Action<List<HostResponse>> finished, int timeoutMs, CancellationToken token)
        {
            // LongRunning gives the blocking receive loop its own thread instead of holding a pool
            // thread.
            return Task.Factory.StartNew(() =>
            {
                var responses = new List<HostResponse>();
                try
                {
                    // Port 0 lets the OS pick the local port; hosts answer to the sender, so
                    // replies arrive on this port.
                    udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                    udp.MulticastLoopback = multicastLoopback;
                    udp.EnableBroadcast = useBroadcast;
                    // Guid.ToByteArray always yields 16 bytes.
                    byte[] request = serviceId.ToByteArray();
                    udp.Send(request, request.Length, group);
                    if (useBroadcast)
                        udp.Send(request, request.Length, new IPEndPoint(IPAddress.Broadcast, group.Port));
                    // For example, timeoutMs 0 with a constructor timeout of 3000 gives a deadline
                    // 3 s from now, while timeoutMs 500 gives 0.5 s.
                    DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs > 0 ? timeoutMs : timeout);
                    while (!token.IsCancellationRequested)
                    {
                        int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                        if (left <= 0)
                            break;
                        // With 600 ms left the receive waits 250 ms, and with 120 ms left it waits
                        // 120 ms, so the token is checked at least every 250 ms. left is always
                        // above 0 here, so the 0 that means "wait forever" never occurs.
                        udp.Client.ReceiveTimeout = Math.Min(left, 250);
                        IPEndPoint from = null;
                        byte[] answer;
                        try
                        {
                            answer = udp.Receive(ref from);
                        }
                        catch (SocketException ex)
                        {
                            // A timeout just loops back to recheck the deadline and token; any
                            // other socket error ends the search through the catch below.
                            if (ex.SocketErrorCode == SocketError.TimedOut)
                                continue;
                            throw;
                        }
                        HostResponse response = new HostResponse(from.Address, ParseProperties(answer));
                        responses.Add(response);
                        if (handler != null)
                            handler.ServiceDiscovered(response);
                    }
                }
                catch (ObjectDisposedException)
                {
                    // disposed while waiting
                }
                catch (Exception ex)
                {
                    // Errors are logged at debug level and not rethrown, so the task completes
                    // normally.
                    qualelia.Logging.qualeliaLogger.DebugFormat("ServiceLocator {0}: {1}", group, ex.Message);
                }
                finally
                {
                    // Runs on the worker thread after success, cancellation or error, handing over
                    // the answers gathered so far.
                    if (finished != null)
                        finished(responses);
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Splits on CR and LF and keeps the text after the first '='. For example, "Port=
        /// 80\nName=a=b" gives Port as int 80 and Name as "a=b", because Integer allows surrounding
        /// whitespace. Lines with no '=' or starting with '=' are skipped, "X=" gives the empty
        /// string, and a repeated name keeps its last value.
        /// </summary>
        public static Dictionary<string, object> ParseProperties(byte[] answer)
        {
            var properties = new Dictionary<string, object>();
            foreach (string line in Encoding.UTF8.GetString(answer).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = line.IndexOf('=');
                if (i <= 0)
                    continue;
                string value = line.Substring(i + 1);
                int number;
                properties[line.Substring(0, i)] = int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? (object)number : value;
            }
            return properties;
        }

        /// <summary>
        /// The field is taken and nulled first, so a second Dispose does nothing. Closing makes a
        /// blocked Receive throw, which one of the task's catches absorbs.
        /// </summary>
        public void Dispose()
        {
            UdpClient client = udp;
            udp = null;
            if (client != null)
                client.Close();
        }
    }
}
