/*
 * Runs a WS-Discovery (April 2005) probe over UDP and keeps only endpoints that advertise the
 * ONVIF NetworkVideoTransmitter contract. StartDiscovery clears the shared device list and starts
 * an asynchronous Find. The discovery client then calls back per response and once at the end.
 * Each matching endpoint's listen URIs and scopes are turned into a FoundDeviceInfo and
 * de-duplicated by address string. Subscribers get one progress event per new device and one
 * completion event with the final array. The client field and device list are guarded by
 * discoveryLock, and an interlocked flag keeps a second search from starting while one runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using System.ServiceModel.Channels;

using System.ServiceModel.Discovery;
using System.ServiceModel;

namespace qualelia.OnvifLib
{
    public class OnvifDeviceDiscovery
    {
        /// <summary>
        /// Discovery client.
        /// </summary>
        private DiscoveryClient client;

        /// <summary>
        /// Raised only for devices that TryAddDevice accepts. With several subscribers they are
        /// called synchronously inside the progress callback; with exactly one subscriber it is
        /// handed to Parallellism.FireAndForget.
        /// </summary>
        public event EventHandler<FoundDeviceInfoEventArgs> OnFindProgressChanged;
        /// <summary>
        /// Raised from a thread-pool work item. DevicesInfo is null when the search was cancelled,
        /// failed, or its channel was no longer open.
        /// </summary>
        public event EventHandler<FindDeviceCompleteArgs> OnFindComplete;
        /// <summary>
        /// An int rather than a bool so Interlocked can swap it. It is 1 while a search runs and is
        /// reset to 0 on completion or when starting fails.
        /// </summary>
        private int bDiscoveryStarted = 0;

        public bool DiscoveryStarted
        {
            get { return bDiscoveryStarted == 1; }
        }

        /// <summary>
        /// Set to false when a search starts and to true in OnDiscoveryFindCompleted, including
        /// after cancellation or error.
        /// </summary>
        public bool DiscoveryFinished { get; private set; }

        /// <summary>
        /// Guards discoveredDeviceInfoList and the client field, which the discovery callbacks and
        /// public callers touch from different threads.
        /// </summary>
        private Object discoveryLock = new object();

        /// <summary>
        /// Stores discovered info.
        /// </summary>
        private List<FoundDeviceInfo> discoveredDeviceInfoList = new List<FoundDeviceInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="OnvifDeviceDiscovery"/> class.
        /// </summary>
        public OnvifDeviceDiscovery()
        {
            DiscoveryFinished = false;
        }

        public bool CheckStartDiscovery()
        {
            // Atomically changes the flag from 0 to 1. Only the caller that made the change gets
            // true, so the flag is already set when that caller goes on to start.
            return Interlocked.CompareExchange(ref bDiscoveryStarted, 1, 0) == 0;
        }

        /// <summary>
        /// Starts searching of the devices.
        /// </summary>
        public void StartDiscovery()
        {
            StartDiscovery(true);
        }

        /// <summary>
        /// Passing false skips the flag swap. It assumes the caller already won
        /// CheckStartDiscovery; otherwise bDiscoveryStarted stays 0 and DiscoveryStarted reports
        /// false throughout the search.
        /// </summary>
        public void StartDiscovery(bool bWithCheck)
        {
            if ( bWithCheck && !CheckStartDiscovery())
            {
                return;
            }
            try
            {
                lock (discoveryLock)
                {
                    // Emptied before the new search so that devices from an earlier run are not
                    // treated as duplicates and silently dropped by TryAddDevice.
                    discoveredDeviceInfoList.Clear();
                    DiscoveryFinished = false;
                }
                UdpDiscoveryEndpoint discoEndpoint = new UdpDiscoveryEndpoint(DiscoveryVersion.WSDiscoveryApril2005);
                // Null when the endpoint's binding is not a CustomBinding, in which case the time
                // to live is left as it is.
                CustomBinding customBinding = discoEndpoint.Binding as CustomBinding;
                if (customBinding != null)
                {
                    // Mono has no UdpTransportBindingElement (System.ServiceModel.Channels); there the probe
                    // keeps the default time to live.
                    try
                    {
                        SetTimeToLive(customBinding);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                    }
                }

                // Sixty seconds, well above the five-second search Duration below, so receiving
                // does not time out before the search ends.
                discoEndpoint.Binding.ReceiveTimeout = new TimeSpan(0, 0, 60);
                discoEndpoint.IsSystemEndpoint = true;
                client = new DiscoveryClient(discoEndpoint);

                // The search ends after 5 seconds or 1000 responses, whichever comes first, and
                // then FindCompleted fires.
                FindCriteria findCriteria = new FindCriteria() { Duration = TimeSpan.FromMilliseconds(5000), MaxResults = 1000 };
                // Handlers are attached before FindAsync so no early response is missed.
                // OnDiscoveryFindCompleted detaches them.
                client.FindProgressChanged += OnDiscoveryFindProgressChanged;
                client.FindCompleted += OnDiscoveryFindCompleted;
                // Returns at once; results arrive only through the two callbacks.
                client.FindAsync(findCriteria);
            }
            catch (SocketException e)
            {
                qualeliaLogger.DebugFormat("Cannot start asynchronous Find: {0}. Error code: {1}. Socket error code: {2}",
                    e.Message, e.ErrorCode, e.SocketErrorCode);
                // Clearing the flag lets a later StartDiscovery try again. No OnFindComplete is
                // raised for a start that failed.
                Interlocked.Exchange(ref bDiscoveryStarted, 0);
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("Cannot start asynchronous Find: {0}.", e.Message);
                Interlocked.Exchange(ref bDiscoveryStarted, 0);
            }
        }

        /// <summary>
        /// A method of its own, so that a runtime without UdpTransportBindingElement fails on calling it only.
        /// </summary>
        private static void SetTimeToLive(CustomBinding customBinding)
        {
            // Find returns the binding's transport element. The cast yields null when that
            // transport is not UDP, and TimeToLive is then left untouched.
            UdpTransportBindingElement udp = customBinding.Elements.Find<TransportBindingElement>() as UdpTransportBindingElement;
            if (udp != null)
            {
                // Limits how many router hops the multicast probe may cross.
                udp.TimeToLive = 5;
            }
        }

        /// <summary>
        /// Asynchronous devices lookup progress changed handler.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDiscoveryFindProgressChanged(object sender, FindProgressChangedEventArgs e)
        {
            if (e != null)
            {
                // Endpoints without the ONVIF NetworkVideoTransmitter type in the ONVIF network
                // namespace are ignored here and again at completion.
                if (e.EndpointDiscoveryMetadata.ContractTypeNames.Any(ctn =>
                    ctn.Name == "NetworkVideoTransmitter" &&
                    ctn.Namespace == "http://www.onvif.org/ver10/network/wsdl"))
                {
                    FoundDeviceInfo deviceInfo = null;
                    lock (discoveryLock)
                    {
                        // The client is null once OnDiscoveryFindCompleted has run, so progress
                        // callbacks arriving after completion are dropped.
                        if (client == null)
                        {
                            return;
                        }
                        // Empty builds a new instance on each read, so filling it here does not
                        // affect any other entry.
                        deviceInfo = FoundDeviceInfo.Empty;
                        deviceInfo.ProgressPercentage = e.ProgressPercentage;
                        FillDevInfo(deviceInfo, e.EndpointDiscoveryMetadata);
                    }
                    // Called outside the lock block; TryAddDevice takes the lock itself. An
                    // address string already in the list, compared case-insensitively, suppresses
                    // the event.
                    if (TryAddDevice(deviceInfo))
                    {
                        FoundDeviceInfoEventArgs args = new FoundDeviceInfoEventArgs();
                        args.DeviceInfo = deviceInfo;
                        // Copying the delegate into a local keeps a concurrent unsubscribe from
                        // leaving it null between the check and the call.
                        EventHandler<FoundDeviceInfoEventArgs> lhandler = this.OnFindProgressChanged;
                        if (lhandler != null)
                        {
                            bool bSync = false;
                            try
                            {
                                // An exception from any handler is swallowed, and the remaining
                                // handlers in the chain are skipped. Because bSync is already
                                // true, the event is not fired again below.
                                if ( lhandler.GetInvocationList().Length > 1 )
                                {
                                    bSync = true;
                                    lhandler(sender, args);
                                }
                            }
                            catch ( System.Exception )
                            {
                            }
                            if ( !bSync )
                            {
                                Parallellism.FireAndForget(lhandler, sender, args);
                            }
                        }
                    }
                }
            }
        }

        private void OnDiscoveryFindCompleted(object sender, FindCompletedEventArgs e)
        {
            // Final devices are gathered under the lock but added to the list after it is
            // released, through TryAddDevice.
            List<FoundDeviceInfo> newDevices = new List<FoundDeviceInfo>();
            FindDeviceCompleteArgs argsToUser = new FindDeviceCompleteArgs();
            lock (discoveryLock)
            {
                DiscoveryFinished = true;
                // Reset before any early return, so a new search can start even after a cancelled
                // or failed one.
                bDiscoveryStarted = 0;
                // When the client was already cleared, the method returns without raising
                // OnFindComplete.
                if (client == null)
                {
                    return;
                }
                // On cancellation or a null e, DevicesInfo stays null, but OnFindComplete is still
                // queued below.
                if (e != null && !e.Cancelled)
                {
                    client.FindProgressChanged -= OnDiscoveryFindProgressChanged;
                    client.FindCompleted -= OnDiscoveryFindCompleted;

                    if (e.Error != null)
                    {
                        client.Close();
                    }
                    else if (client.InnerChannel.State == CommunicationState.Opened)
                    {
                        // The array has one slot per endpoint, including non-ONVIF ones, whose
                        // slots stay null. For example, 3 endpoints where only the first and last
                        // match give [dev, null, dev], so consumers must skip nulls.
                        argsToUser.DevicesInfo = new FoundDeviceInfo[e.Result.Endpoints.Count];
                        for (int iEpCnt = 0; iEpCnt < e.Result.Endpoints.Count; iEpCnt++)
                        {
                            if (e.Result.Endpoints[iEpCnt].ContractTypeNames.Any(ctn =>
                                ctn.Name == "NetworkVideoTransmitter" && ctn.Namespace == "http://www.onvif.org/ver10/network/wsdl"))
                            {
                                argsToUser.DevicesInfo[iEpCnt] = FoundDeviceInfo.Empty;
                                // 100 marks entries that come from the final result rather than
                                // from a progress callback.
                                argsToUser.DevicesInfo[iEpCnt].ProgressPercentage = 100;
                                FillDevInfo(argsToUser.DevicesInfo[iEpCnt], e.Result.Endpoints[iEpCnt]);
                                newDevices.Add(argsToUser.DevicesInfo[iEpCnt]);
                            }
                        }

                        client.Close();
                    }
                }
                // Cleared so that late progress callbacks and AbortDiscovery do nothing for this
                // finished search.
                client = null;
            }
            // Devices already reported during progress are rejected here as duplicates. Devices
            // that are new at this point join the list without a progress event.
            foreach (FoundDeviceInfo dev in newDevices)
            {
                TryAddDevice(dev);
            }
            // Handlers run on a thread-pool thread, outside the lock. The lambda reads argsToUser
            // from its closure, not from the state argument.
            ThreadPool.QueueUserWorkItem(state =>
                {
                    var lhandler = this.OnFindComplete;
                    if (lhandler != null)
                    {
                        lhandler(sender, argsToUser);
                    }
                }, argsToUser);
        }

        /// <summary>
        /// Aborts search progress.
        /// </summary>
        public void AbortDiscovery()
        {
            // Only closes the client. The client field, bDiscoveryStarted and DiscoveryFinished
            // are reset only in OnDiscoveryFindCompleted.
            lock (discoveryLock)
            {
                if (client != null)
                {
                    client.Close();
                }
            }
        }

        /// <summary>
        /// Fills data into FoundDeviceInfo.
        /// </summary>
        /// <param name="devInfo">struct to fill.</param>
        /// <param name="epDiscoMetaData">metadata.</param>
        private void FillDevInfo(FoundDeviceInfo devInfo, EndpointDiscoveryMetadata epDiscoMetaData)
        {
            // Every accepted URI overwrites the previous choice, so the last one accepted wins. An
            // https URI is taken only while no URI is set yet, so a plain-http URI that passes is
            // preferred whatever the order.
            for (int nUriCnt = 0; nUriCnt < epDiscoMetaData.ListenUris.Count; nUriCnt++)
            {
                if (epDiscoMetaData.ListenUris[nUriCnt].Scheme == Uri.UriSchemeHttps && devInfo.DeviceUri != null )
                {
                    continue;
                }
                string ip = epDiscoMetaData.ListenUris[nUriCnt].Host;
                IPAddress addr = null;

                if ( IPAddress.TryParse(ip, out addr) && addr != null &&
                     addr.AddressFamily == AddressFamily.InterNetwork)
                { // check for self assigned (169.254.82.105) address
                    byte[] bytes = addr.GetAddressBytes();
                    if ( bytes.Length == 4 && bytes[0] == 0xA9 && bytes[1] == 0xFE )
                    {
                        continue;
                    }
                } 
                bool bHostNameOk = true;
                // Instances from FoundDeviceInfo.Empty start with IPAddress as string.Empty, not
                // null, so the subnet check below runs for them.
                if (devInfo.IPAddress != null)
                {
                    bHostNameOk = false;
                    // check that ipaddress is accessible
                    try
                    {
                        string strAuth = epDiscoMetaData.ListenUris[nUriCnt].Authority;
                        if (!string.IsNullOrEmpty(strAuth))
                        {
                            int ipEnd = strAuth.IndexOf(':');
                            string strAddr;
                            if (ipEnd < 0)
                                strAddr = strAuth;
                            else
                                strAddr = strAuth.Substring(0, ipEnd);
                            byte[] addrBytes = IPAddress.Parse(strAddr).GetAddressBytes();


                            foreach (var iFace in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                            {
                                if (iFace.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                                {
                                    foreach (var addrInfo in iFace.GetIPProperties().UnicastAddresses)
                                    {
                                        if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork && addrInfo.IPv4Mask != null)
                                        {
                                            byte[] maskBytes = addrInfo.IPv4Mask.GetAddressBytes();
                                            byte[] iFaceAddrBytes = addrInfo.Address.GetAddressBytes();
                                            // The length checks keep a 16-byte IPv6 address from
                                            // ever being compared with a 4-byte IPv4 mask.
                                            if (addrBytes.Length == maskBytes.Length &&
                                                addrBytes.Length == iFaceAddrBytes.Length)
                                            {
                                                bool bFound = true;
                                                for (int iAddrLen = 0; iAddrLen < addrBytes.Length; ++iAddrLen)
                                                {
                                                    if ((addrBytes[iAddrLen] & maskBytes[iAddrLen]) !=
                                                        (iFaceAddrBytes[iAddrLen] & maskBytes[iAddrLen]))
                                                    {
                                                        bFound = false;
                                                        break;
                                                    }
                                                }
                                                if (bFound)
                                                {
                                                    bHostNameOk = true;
                                                    // Leaves only the unicast loop; the outer interface
                                                    // loop keeps running, but bHostNameOk stays true.
                                                    break;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception )
                    {
                    }
                    if (bHostNameOk && epDiscoMetaData.ListenUris[nUriCnt].HostNameType == UriHostNameType.IPv6 )
                    {// IPv6 leads to exception in quite a few places, unreliable/exotic environments. skip.
                        bHostNameOk = false;
                    }
                }
                if (bHostNameOk)
                {
                    devInfo.IPAddress = epDiscoMetaData.ListenUris[nUriCnt].Authority;
                    devInfo.DeviceUri = epDiscoMetaData.ListenUris[nUriCnt];
                }
            }

            devInfo.Name = string.Empty;
            foreach (Uri scope in epDiscoMetaData.Scopes)
            {
                // Scope paths are unescaped before matching. For example, a scope ending in
                // /name/Front%20Door gives Name "Front Door". Later scopes of the same kind
                // overwrite earlier ones, except /type/, which accumulates.
                string str = Uri.UnescapeDataString(scope.AbsolutePath);

                if (str.StartsWith("/name/", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The lengths passed to Substring equal the prefix lengths: 6 for "/name/", 9
                    // for "/profile/", 10 for "/hardware/" and "/location/".
                    devInfo.Name = str.Substring(6);
                }
                else
                {
                    if (str.StartsWith("/profile/", StringComparison.InvariantCultureIgnoreCase))
                    {
                        devInfo.Profile = str.Substring(9);
                    }
                    else
                    {
                        if (str.StartsWith("/hardware/", StringComparison.InvariantCultureIgnoreCase))
                        {
                            devInfo.Hardware = str.Substring(10);
                        }
                        else
                        {
                            if (str.StartsWith("/location/", StringComparison.InvariantCultureIgnoreCase))
                            {
                                devInfo.Location = str.Substring(10);
                            }
                            else
                            {
                                if (str.StartsWith("/type/", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (devInfo.Type == null)
                                        devInfo.Type = new List<string>();
                                    // Each type is appended; FoundDeviceInfo.Types joins them,
                                    // each followed by ';'.
                                    devInfo.Type.Add(str.Substring(6));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries to add device info into list of found
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <returns>True if added and false if wasn't added due to double of same device.</returns>
        private bool TryAddDevice(FoundDeviceInfo deviceInfo)
        {
            if (deviceInfo == null) return false;

            lock (discoveryLock)
            {
                // Uses FoundDeviceInfo.CompareTo, an ordinal case-insensitive match on IPAddress.
                // Two devices for which no URI was accepted both have an empty IPAddress, so only
                // the first of them is kept.
                if (discoveredDeviceInfoList.Any(devInfo => devInfo.CompareTo(deviceInfo) == 0))
                {
                    return false;
                }

                discoveredDeviceInfoList.Add(deviceInfo);
                return true;
            }
        }

        /// <summary>
        /// Gets discovered device's information.
        /// </summary>
        /// <param name="ipAddress">IP Address to find device info.</param>
        /// <returns>Device info that was found or null if information wasn't found.</returns>
        public FoundDeviceInfo GetDiscoveredDeviceInfo(string ipAddress)
        {
            lock (discoveryLock)
            {
                // CompareTo(string) trims the argument and returns 1 for a null or blank one, so
                // such input returns null. A match must include the port if Authority had one.
                return discoveredDeviceInfoList.FirstOrDefault(devInfo => devInfo.CompareTo(ipAddress) == 0);
            }
        }
        /// <summary>
        /// Each call adds the handlers again and this class never removes them, so a handler passed
        /// twice runs twice. Once two handlers are attached, progress events are delivered
        /// synchronously.
        /// </summary>
        public void StartDiscovery( EventHandler<FoundDeviceInfoEventArgs> progressChangedHander, EventHandler<FindDeviceCompleteArgs> findCompleteHandler, List<FoundDeviceInfo> alreadyDiscoveredDevices )
        {
            lock (discoveryLock)
            {
                if (progressChangedHander != null)
                {
                    OnFindProgressChanged += progressChangedHander;
                }
                if (findCompleteHandler != null)
                {
                    OnFindComplete += findCompleteHandler;
                }
                if ( alreadyDiscoveredDevices != null )
                {
                    // Fills the caller's list with the same FoundDeviceInfo references, not
                    // copies, as found so far.
                    alreadyDiscoveredDevices.Clear();
                    discoveredDeviceInfoList.ForEach(d => alreadyDiscoveredDevices.Add(d));
                }
                // StartDiscovery() still performs its own interlocked check, so two callers racing
                // past this test start only one search. Re-entering discoveryLock there is allowed
                // because Monitor locks are re-entrant.
                if (!DiscoveryStarted)
                {// start discovery unless it is already running
                    StartDiscovery();
                }
            }
        }
    }
}
