/*
 * Runs one RTP streaming session for a client and a media source, driven by RTSP requests that
 * HandleRequest dispatches under _stateLock. SETUP validates the request and creates a frame
 * generator: live, holding a license slot, or replay, with the session's replay rights. PLAY opens
 * the UDP sockets, starts a long-running send task and then starts the generator. QueueFrame
 * packetizes each generated frame, stamps it with a running sequence number and an offset
 * timestamp, and puts it on a concurrent queue that SendFrames drains to the client. TEARDOWN, a
 * send failure or Dispose move the session to Disposed. A keep-alive timer raises TimedOut when no
 * request or RTCP message arrives in time.
 */
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Net;
using qualelia.CaptureCAM.Utility;
using brisaRia.Enums;
using brisaRia.Interfaces;
using brisaRia.Responses;
using brisaRia.VideoSources;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace brisaRia.RtpSessions
{
    public class RtpSession : IRtpSession
    {
        #region Constants
        /// <summary>
        /// Seconds without any RTSP request or incoming RTCP message before the session reports a
        /// timeout; it is also the interval between timer checks.
        /// </summary>
        public const int KEEP_ALIVE_TIMEOUT_SEC = 70;
        public const int RTCP_PORTS_QT = 2;
        /// <summary>
        /// Averaging window in seconds for the bitrate calculator whose value GetConnectionInfo
        /// reports.
        /// </summary>
        public const double BPS_CALC_PERIOD = 2.0f;
        #endregion

        private uint _replayRights;
        private DateTime _creationTime;
        private IVideoFrameGenerator _frameGenerator;
        private IUdpDataSocket _dataConnection;
        private IUdpControlSocket _controlConnection;
        private Object _stateLock;
        private RtpSessionState _state;
        /// <summary>
        /// Set by TrySetupConnections and cleared by StopPlaying, so a repeated PLAY does not open
        /// the sockets or start the sender twice.
        /// </summary>
        private bool _bConnectionsSetUp = false;


        private IVideoRepository _videoRepository;
        private Object _licenseLock;
        private ILiveRegistrator _liveRegistrator;

        private INetworkClient _networkClient;
        private IMediaSource _mediaSource;
        private IPlaybackParams _playbackParams;
        private IRtpTransportSpecification _transportSpec;
        private Random _randGen;
        /// <summary>
        /// _origSeq and _origTime are the random starting values reported in the PLAY reply;
        /// _currSeq goes up by one for each RTP packet queued.
        /// </summary>
        private uint _origSeq = 0;
        private uint _currSeq = 0;
        private uint _origTime = 0;
        /// <summary>
        /// Refreshed by every request and every RTCP message; CheckTimeout measures silence from
        /// this time.
        /// </summary>
        private DateTime _keepAliveUtcTime;
        private Timer _tmrTimeout;
        private BitrateCalculator _bpsCalc;
        /// <summary>
        /// Carries packets from the generator's event callback to the send task; _waitEvent wakes
        /// the sender when a packet arrives.
        /// </summary>
        private ConcurrentQueue<byte[]> _rtpPacketsQueue;
        private bool _bSending;
        private AutoResetEvent _waitEvent;
        private Task _sendTask;

        /// <summary>
        /// Writes take _stateLock, which HandleRequest also holds. Monitor locks are reentrant, so
        /// the request handlers can set the state from inside it. Reads are not locked.
        /// </summary>
        public RtpSessionState SessionState
        {
            get { return _state; }
            set { lock (_stateLock) { _state = value; } }
        }
        public string Id { get; private set; }
        private string _username;
        /// <summary>
        /// Always lower-cased; the constructor turns a null username into an empty string.
        /// </summary>
        public string Username { get { return _username.ToLower(); } }
        public string CameraName { get { return _mediaSource?.Name ?? ""; } }
        public event Action<IRtpSession> StreamStarted;
        public event Action<IRtpSession> TimedOut;
        public PlaybackMode Mode => _playbackParams == null ? PlaybackMode.Live : _playbackParams.Mode;

        /// <summary>
        /// Throws ArgumentNullException without a repository or live registrator, starts in Init,
        /// and arms the one-shot keep-alive timer for 70 s.
        /// </summary>
        public RtpSession(string id, string username, uint replayRights, IVideoRepository videoReaderRepo, ILiveRegistrator liveRegistrator)
        {
            _videoRepository = videoReaderRepo ?? throw new ArgumentNullException("videoReaderRepo");
            _liveRegistrator = liveRegistrator ?? throw new ArgumentNullException("liveRegistrator");
            Id = id;
            _username = username ?? "";
            _replayRights = replayRights;
            _creationTime = DateTime.Now;
            _bpsCalc = new BitrateCalculator(TimeSpan.FromSeconds(BPS_CALC_PERIOD));
            _stateLock = new Object();
            _licenseLock = new Object();
            SessionState = RtpSessionState.Init;  //setting through the property
            _randGen = new Random();
            _keepAliveUtcTime = DateTime.UtcNow;
            _tmrTimeout = new Timer(
                CheckTimeout, null, KEEP_ALIVE_TIMEOUT_SEC * 1000, Timeout.Infinite
                );
            _rtpPacketsQueue = new ConcurrentQueue<byte[]>();
        }

        /// <summary>
        /// Builds the key "clientId+SSRC", or returns null when either argument is null.
        /// </summary>
        public static string GetId(INetworkClient client, IMediaSource source)
        {
            if (client == null || source == null)
                return null;

            return string.Format("{0}+{1}", client?.Id, source?.SSRC);
        }

        /// <summary>
        /// Applies new rights only to a current replay reader; when the generator is a live
        /// streamer or absent, nothing changes.
        /// </summary>
        public void SetReplayRights(uint rights)
        {
            var vf = _frameGenerator as CameraFramesReader;
            if (vf != null)
                vf.VideoReader?.SetRights(rights);
        }

        #region dispose pattern
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The timer is detached first, so a CheckTimeout already queued sees null and returns. The
        /// finalizer takes the same path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            var t = _tmrTimeout;
            _tmrTimeout = null;
            t?.Dispose();
            SessionState = RtpSessionState.Disposed;
            StopPlaying();
            FreeLicense();
            RtspLogger.Log(qualelia.Logging.Level.Debug, $"RtpSession {Id} has been disposed.");
        }
        ~RtpSession()
        {
            Dispose(false);
        }
        #endregion

        #region requests/responses handling
        /// <summary>
        /// Checks run in this order: disposed, already playing, missing client/source/parameters or
        /// non-positive speed, transport shape, non-video source. The first match picks the error
        /// code.
        /// </summary>
        private IRtspResponse HandleSetupRequest(IRtspRequest request)
        {
            //this session is disposed
            if (SessionState == RtpSessionState.Disposed)
            {
                var response1 = new RtspErrorResponse(request, RtspReturnCode.SessionNotFound, null, false);
                return response1;
            }

            //the session is playing
            if (SessionState == RtpSessionState.Playing)
            {
                var headerList1 = new List<Tuple<string, string>>() {
                    new Tuple<string, string>("Allow", "OPTIONS, DESCRIBE, PLAY, TEARDOWN")
                };

                var response1 = new RtspErrorResponse(request, RtspReturnCode.MethodNotValidInThisState, headerList1, true);
                return response1;
            }
            
            //bad request
            if (request.Client == null || request.MediaSource == null || request.PlaybackParams == null
                || request.PlaybackParams.Speed <= 0)
            {
                var response1 = new RtspErrorResponse(request, RtspReturnCode.BadRequest, null, true);
                return response1;
            }

            //bad transport
            if (request.TransportSpec == null || request.TransportSpec.ClientPorts.Count < 2 ||
                request.TransportSpec.ServerPorts.Count < 2 || request.TransportSpec.ServerPorts.Contains(-1))
            {
                // Reached when the transport has fewer than two client or two server ports, or a
                // server port of -1, which the port allocator returns when no port is free.
                var response1 = new RtspErrorResponse(request, RtspReturnCode.UnsupportedTransport, null, true);
                return response1;
            }

            //resource not found
            if (request.MediaSource == null || !(request.MediaSource is IVideoSource))
            {
                var response1 = new RtspErrorResponse(request, RtspReturnCode.NotFound, null, true);
                return response1;
            }

            _networkClient = request.Client;
            _mediaSource = request.MediaSource;
            _playbackParams = request.PlaybackParams;
            _transportSpec = request.TransportSpec;

            // Any generator from an earlier SETUP is disposed before a new one replaces it.
            _frameGenerator?.Dispose();

            if (_playbackParams.Mode == PlaybackMode.Live)
            {
                // Live viewing needs a license slot; a slot this session already holds is reused,
                // not taken twice.
                if (!GrabLicense())
                {
                    return new RtspErrorResponse(request, RtspReturnCode.NoLicenseAvailable, null, true);
                }
                _frameGenerator = new CameraLiveStreamer(_videoRepository.GetCameraByName(_mediaSource.Name));
            }
            else
            {
                // Switching to replay gives back any live license held. Rights are applied only
                // when the camera and its reader are found; otherwise CameraFramesReader receives
                // null.
                FreeLicense();
                var reader = _videoRepository.GetCameraByName(_mediaSource.Name)?.GetCameraReader();
                if (reader != null) reader.SetRights(_replayRights);
                _frameGenerator = new CameraFramesReader(reader);
            }

            SessionState = RtpSessionState.Ready;

            return new RtspSetupResponse(request, Id);
        }

        private IRtspResponse HandlePlayRequest(IRtspRequest request)
        {
            //this session is disposed
            if (SessionState == RtpSessionState.Disposed)
            {
                var response1 = new RtspErrorResponse(request, RtspReturnCode.SessionNotFound, null, false);
                return response1;
            }

            //the session isn't set up yet
            if (SessionState == RtpSessionState.Init)
            {
                var headerList1 = new List<Tuple<string, string>>() {
                    new Tuple<string, string>("Allow", "OPTIONS, DESCRIBE, SETUP, TEARDOWN")
                };

                var response1 = new RtspErrorResponse(request, RtspReturnCode.MethodNotValidInThisState, headerList1, true);
                return response1;
            }

            //method not allowed - playing delivery method
            if (_transportSpec.Mode != RtpTransportMode.PLAY)
            {
                var headerList1 = new List<Tuple<string, string>>() {
                    new Tuple<string, string>("Allow", "OPTIONS, DESCRIBE, PLAY, TEARDOWN")
                };

                var response1 = new RtspErrorResponse(request, RtspReturnCode.MethodNotAllowed, headerList1, true);
                return response1;
            }

            //resource not found
            if (request.MediaSource == null || !(request.MediaSource is IVideoSource))
            {
                var response1 = new RtspErrorResponse(request, RtspReturnCode.NotFound, null, true);
                return response1;
            }

            // Only a Range that starts at zero with an open end is accepted; any other value, such
            // as "npt=10.000-", gets Header Field Not Valid For Resource.
            if (request.Header.ContainsKey("Range") && request.Header["Range"] != "npt=0.000-")
            {
                var response1 = new RtspErrorResponse(request, RtspReturnCode.HeaderFieldNotValidForResource, null, true);
                return response1;
            }


            // Connections open on the first PLAY after SETUP; the flag inside makes a repeat do
            // nothing.
            if (SessionState == RtpSessionState.Ready)
            {
                TrySetupConnections();
            }
            // Start is skipped when the generator already runs, so a PLAY while playing keeps the
            // sequence going and reports the same initial values.
            TryStartPlaying();

            SessionState = RtpSessionState.Playing;

            return new RtspPlayResponse(request, _origSeq, _origTime);
        }

        private IRtspResponse HandleTeardownRequest(IRtspRequest request)
        {
            if (SessionState == RtpSessionState.Disposed)
            {
                return new RtspErrorResponse(request, RtspReturnCode.SessionNotFound, null, false);
            }

            if (SessionState != RtpSessionState.Init)
            {
                StopPlaying();
            }

            // The license is freed even if the session never left Init, and the keep-alive timer
            // keeps running.
            FreeLicense();

            SessionState = RtpSessionState.Disposed;
            return new RtspTeardownResponse(request);
        }

        public IRtspResponse HandleRequest(IRtspRequest request)
        {
            //bad request - not even valid RTSP request
            if (request == null)
            {
                return new RtspErrorResponse(request, RtspReturnCode.BadRequest, null, true);
            }

            //keep this here
            _keepAliveUtcTime = DateTime.UtcNow;

            // The keep-alive time is refreshed before this lock for every request, including ones
            // answered with an error. The lock keeps request handling from overlapping with
            // StopPlaying.
            lock (_stateLock)
            {
                switch (request.Method)
                {
                    case RtspMethod.SETUP:
                        return HandleSetupRequest(request);

                    case RtspMethod.PLAY:
                        return HandlePlayRequest(request);

                    case RtspMethod.TEARDOWN:
                        return HandleTeardownRequest(request);

                    case RtspMethod.OPTIONS:
                        // Once the session is disposed, OPTIONS and DESCRIBE replies omit the
                        // Session header.
                        var response = new RtspOptionsResponse(request, SessionState != RtpSessionState.Disposed);
                        return response;

                    case RtspMethod.DESCRIBE:
                        var subResponse = RtspDescribeResponse.TryCreateDescribeResponse(request, SessionState != RtpSessionState.Disposed);
                        return subResponse;

                    default:
                        return new RtspErrorResponse(request, RtspReturnCode.NotImplemented, null, true);
                }
            }
        }

        #endregion

        #region sending data

        /// <summary>
        /// Frames that arrive while the state is not Playing are dropped, including any produced
        /// during Start before HandlePlayRequest sets Playing.
        /// </summary>
        private void QueueFrame(object sender, GeneratedFrameEventArgs eventArgs)
        {
            try
            {
                if (SessionState != RtpSessionState.Playing)
                    return;
                var source = _mediaSource as IVideoSource;
                if (source == null) return;
                var frame = eventArgs.Frame;
                // With FrequencyKHz 90 and a frame Timestamp of 40, the packet time is _origTime +
                // 3600.
                uint srtp = _origTime + eventArgs.Timestamp * source.FrequencyKHz;
                var datas = RtpPacketUtil.PackVideoFrame(new ArraySegment<byte>(frame.Data, frame.DataOffset, frame.DataSize), srtp, source.MediaType);
                // A frame may become several packets. Each gets the next sequence number and the
                // source SSRC before it is queued, and each enqueue signals the sender.
                foreach (var rtpBuffer in datas)
                {
                    RtpPacketUtil.WriteSequenceNumber(rtpBuffer, _currSeq++);
                    RtpPacketUtil.WriteSSRC(rtpBuffer, source.SSRC);
                    _rtpPacketsQueue.Enqueue(rtpBuffer);
                    _waitEvent.Set();
                }
            }
            catch (Exception ex)
            {
                RtspLogger.Log(qualelia.Logging.Level.Exception, $"RtpSession.QueueFrame(): {ex.Message}");
            }
        }

        /// <summary>
        /// Send-task loop. It sends queued packets to the client's address at its first client port
        /// and blocks on _waitEvent only when the queue is empty, so several Set calls merging into
        /// one wake-up lose no packets.
        /// </summary>
        private void SendFrames()
        {
            try
            {
                while (_bSending)
                {
                    byte[] message;
                    if (_rtpPacketsQueue.TryDequeue(out message))
                    {
                        var sentBytes = _dataConnection.SendData(
                            message,
                            new IPEndPoint(_networkClient.ClientEndPoint.Address, _transportSpec.ClientPorts[0])
                            );
                        _bpsCalc.Add(sentBytes);
                    }
                    else
                        _waitEvent.WaitOne();
                }
            }
            catch (Exception ex)
            {
                RtspLogger.Log(qualelia.Logging.Level.Exception, $"RtpSession.SendFrames(): {ex.Message}");
                SessionState = RtpSessionState.Disposed;
                // On any send error the session is marked Disposed, pending packets are discarded
                // and the task ends; the sockets stay open until StopPlaying.
                byte[] msg;
                while (_rtpPacketsQueue.TryDequeue(out msg)) ;
            }
        }

        /// <summary>
        /// End of stream stops only the generator; the state, sockets and send task stay as they
        /// are until TEARDOWN or disposal.
        /// </summary>
        private void OnFrameGeneratorEOS(object sender, EventArgs e)
        {
            _frameGenerator.Stop();
        }
        #endregion

        #region connections
        private void TrySetupConnections()
        {
            if (_bConnectionsSetUp)
                return;
            _bConnectionsSetUp = true;
            // The first server port carries RTP data and the second RTCP, in the order the
            // transport specification allocated them.
            _dataConnection = new RtpUdpDataSocket(_transportSpec.ServerPorts[0]);
            _controlConnection = new RtpUdpControlSocket(_transportSpec.ServerPorts[1]);
            _controlConnection.RtcpMessage += (object sender, byte[] msg) =>
            {
                //ignore all incoming messages but keep session alive
                _keepAliveUtcTime = DateTime.UtcNow;
            };

            // The sender and the event handlers are ready before TryStartPlaying starts the
            // generator, so the first frame already has a queue, a wake event and a running
            // consumer.
            _bSending = true;
            _waitEvent = new AutoResetEvent(false);
            // LongRunning asks the scheduler for a dedicated thread, since SendFrames blocks for
            // as long as the session plays.
            _sendTask = Task.Factory.StartNew(SendFrames, TaskCreationOptions.LongRunning);

            _frameGenerator.OnFrameGenerated += QueueFrame;
            _frameGenerator.OnEOS += OnFrameGeneratorEOS;
        }

        #endregion

        #region playing
        private void TryStartPlaying()
        {
            if (_frameGenerator.IsRunning)
                return;

            lock (_stateLock)
            {
                // The starting sequence number falls in 0 to 32766 and the starting timestamp in 0
                // to 2147483646, because the upper bound of Random.Next is exclusive.
                _origSeq = _currSeq = (uint)_randGen.Next(0, short.MaxValue);
                _origTime = (uint)_randGen.Next(0, int.MaxValue);
                _frameGenerator.Start(_playbackParams);
                // StreamStarted is raised while _stateLock is held, so handlers finish before
                // another request can be handled.
                StreamStarted?.Invoke(this);
            }

            RtspLogger.Log(qualelia.Logging.Level.Debug, $"RtpSession {Id} has been started to play.");
        }

        /// <summary>
        /// Each step is skipped when its object is absent, so it can run in any state and more than
        /// once. Resetting the flag at the end lets a later PLAY reconnect.
        /// </summary>
        public void StopPlaying()
        {
            lock (_stateLock)
            {
                if (_frameGenerator != null)
                {
                    _frameGenerator.OnFrameGenerated -= QueueFrame;
                    _frameGenerator.OnEOS -= OnFrameGeneratorEOS;
                    _frameGenerator.Stop();
                    _frameGenerator.Dispose();
                    _frameGenerator = null;
                }

                if (_sendTask != null)
                {
                    // The flag is cleared before the event is set, so the woken sender sees false
                    // and leaves its loop. The wait is capped at 2 s, and teardown continues
                    // either way.
                    _bSending = false;
                    _waitEvent.Set();
                    _sendTask.Wait(TimeSpan.FromSeconds(2));
                    _waitEvent.Dispose();
                    _waitEvent = null;
                    _sendTask = null;
                }

                // Sockets close only after the sender has stopped or the wait has run out.
                if (_dataConnection != null)
                {
                    _dataConnection.Close();
                    _dataConnection = null;
                }

                if (_controlConnection != null)
                {
                    _controlConnection.Close();
                    _controlConnection = null;
                }

                _bConnectionsSetUp = false;
            }

            RtspLogger.Log(qualelia.Logging.Level.Debug, $"RtpSession {Id} has been stopped.");

        }
        #endregion

        /// <summary>
        /// The one-shot timer is rearmed only while no timeout has been seen, so TimedOut fires at
        /// most once; a null timer means Dispose ran. Since each check rearms for a full 70 s, a
        /// timeout is detected 70 to 140 s after the last activity. For example, activity 50 s
        /// before a check moves the next check 70 s later, so the timeout is detected 120 s after
        /// that activity.
        /// </summary>
        private void CheckTimeout(object state)
        {
            if (_tmrTimeout == null)
                return;

            if ((DateTime.UtcNow - _keepAliveUtcTime).TotalSeconds > KEEP_ALIVE_TIMEOUT_SEC)
            {
                RtspLogger.Log(qualelia.Logging.Level.Debug, "RTP session {0} timed out", Id);
                TimedOut?.Invoke(this);
            }
            else
            {
                _tmrTimeout?.Change(KEEP_ALIVE_TIMEOUT_SEC * 1000, Timeout.Infinite);
            }
        }

        #region license
        public bool HoldsLicense { get; private set; } = false;

        /// <summary>
        /// Double-checked: the unlocked test skips the lock when a license is already held, and the
        /// locked test stops two threads from registering twice.
        /// </summary>
        private bool GrabLicense()
        {
            if (HoldsLicense)
                return true;
            lock (_licenseLock)
            {
                if (HoldsLicense)
                    return true;

                if (!_liveRegistrator.RegisterLiveSession())
                    return false;

                HoldsLicense = true;
            }
            return true;
        }

        /// <summary>
        /// Counterpart of GrabLicense; it unregisters at most once for each successful grab.
        /// </summary>
        private void FreeLicense()
        {
            if (!HoldsLicense)
                return;
            lock (_licenseLock)
            {
                if (!HoldsLicense)
                    return;
                _liveRegistrator.UnregisterLiveSession();
                HoldsLicense = false;
            }
        }
        #endregion

        /// <summary>
        /// Returns null instead of throwing when data is missing, for example before SETUP has set
        /// the client and source.
        /// </summary>
        public ClientConnectionInfo GetConnectionInfo()
        {
            try
            {
                return new ClientConnectionInfo()
                {
                    Address = _networkClient.ClientEndPoint.ToString(),
                    ClientName = "",
                    Username = _username,
                    LivePriority = 0,
                    Type = Mode == PlaybackMode.Live ? "LIVE RTSP" : "REPLAY RTSP",
                    StartTime = _creationTime,
                    Bps = _bpsCalc.BitrateEx.Bps,
                    Source = _mediaSource.ID
                };
            }
            catch (Exception ex)
            {
                RtspLogger.Log(qualelia.Logging.Level.Debug, "RTPSession Exception acquiring info: {0}", ex.Message);
                return null;
            }
        }
    }
}
