/*
 * Routes RTSP requests to per-client RTP sessions, which are held in a concurrent dictionary keyed
 * by session id. HandleRequest checks the version and the method first. It then answers OPTIONS
 * and DESCRIBE itself when no session matches, creates a session for an unmatched SETUP, or passes
 * the request to the matched session and removes that session after TEARDOWN. While the security
 * manager is active, requests are authorized and every session creation and removal is mirrored
 * into it. Its activation and user-rights events close sessions or widen their replay rights.
 * Initialize supplies the live registrator and the access logger, and both stay null until it is
 * called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using qualelia.Logging;
using brisaRia.Interfaces;
using brisaRia.Enums;
using brisaRia.Responses;

namespace brisaRia.RtpSessions
{
    public class RtpSessionController : IRtpSessionController
    {
        /// <summary>
        /// Keys are either the client's Session header value or RtpSession.GetId of client and
        /// media source. Entries are removed from thread-pool tasks on timeout as well as from
        /// request handling.
        /// </summary>
        private readonly ConcurrentDictionary<string, RtpSession> _poolOfSessions;
        private readonly IVideoRepository _videoReadersRepository;
        /// <summary>
        /// A method outside this set gets NotImplemented before any session lookup or
        /// authorization.
        /// </summary>
        private static readonly HashSet<RtspMethod> _supportedMethods = new HashSet<RtspMethod>() { RtspMethod.DESCRIBE,
                                                                                                    RtspMethod.OPTIONS,
                                                                                                    RtspMethod.PLAY,
                                                                                                    RtspMethod.SETUP,
                                                                                                    RtspMethod.TEARDOWN  };

        /// <summary>
        /// The security manager is created here rather than passed in, and its two events are wired
        /// at once. Dispose unwires them.
        /// </summary>
        public RtpSessionController(IVideoRepository videoReadersRepository)
        {
            _poolOfSessions = new ConcurrentDictionary<string, RtpSession>();
            _videoReadersRepository = videoReadersRepository;

            _securityManager = new SecurityManager();
            _securityManager.ActivationChanged +=   OnUMActivationChanged;
            _securityManager.UserRightsChanged +=   OnUserRightsChanged;
        }

        /// <summary>
        /// Rights checks in HandleRequest depend on the user management given here. The registrator
        /// is handed to each session created afterwards.
        /// </summary>
        public void Initialize(IUserManagement userManagement, ILiveRegistrator liveRegistrator, IAccessLogger accessLogger)
        {
            _securityManager.Initialize(userManagement);
            _liveRegistrator = liveRegistrator;
            _accessLogger = accessLogger;
        }

        #region Disposable
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer and Dispose both run this full cleanup. It detaches the security handlers,
        /// disposes the manager and then disposes every pooled session.
        /// </summary>
        public void Dispose(bool disposing)
        {
            _securityManager.ActivationChanged -= OnUMActivationChanged;
            _securityManager.UserRightsChanged -= OnUserRightsChanged;
            _securityManager.Dispose();

            this.ClearAllSessions();
        }

        ~RtpSessionController()
        {
            Dispose(false);
        }
        #endregion

        #region Многопользовательская поддержка
        private ILiveRegistrator        _liveRegistrator;

        private IAccessLogger           _accessLogger;

        private SecurityManager         _securityManager;

       
        /// <summary>
        /// Counts the sessions whose HoldsLicense is true over the current contents of the pool.
        /// For example, 5 sessions of which 3 hold a license gives 3.
        /// </summary>
        public uint LicensedSessionCount 
        {
            get
            {
                uint lcount = 0;

                foreach (var session in _poolOfSessions.Values)
                {
                    if (session.HoldsLicense)
                        lcount++;
                }
                return lcount;
            }
        }

        /// <summary>
        /// A session whose GetConnectionInfo returns null is skipped, so the list can be shorter
        /// than the pool.
        /// </summary>
        public  List<qualelia.CaptureCAM.ClientConnectionInfo> GetClientConnections()
        {
            List<qualelia.CaptureCAM.ClientConnectionInfo> ret = new List<qualelia.CaptureCAM.ClientConnectionInfo>();

            foreach (var session in _poolOfSessions.Values)
            {
                var inf = session.GetConnectionInfo();
                if (inf != null)
                    ret.Add(inf);
            }
            return ret;
        }

        #endregion

        #region IRtspRequestHandler implementation
        /// <summary>
        /// The order is: null check, version, supported method, session lookup, and then either the
        /// sessionless branch or forwarding to the found session.
        /// </summary>
        public IRtspResponse HandleRequest(IRtspRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // Only the exact string RTSP/1.0 passes. Any other value, including a lower-case one,
            // gets RTSPVersionNotSupported.
            if (request.RtspVersion != "RTSP/1.0")
            {
                return new RtspErrorResponse(request, RtspReturnCode.RTSPVersionNotSupported);
            }

            if (!_supportedMethods.Contains(request.Method))
            {
                return new RtspErrorResponse(request, RtspReturnCode.NotImplemented);
            }

            // Null means neither the Session header nor the client/source id matched a pooled
            // session.
            IRtpSession session = this.FindSession(request);
            if (session == null)
            {
                if (request.Method == RtspMethod.SETUP)
                {
                    // Transport and playback parameters are checked before authorization, so a
                    // malformed SETUP is refused without a rights check.
                    if (request.TransportSpec == null)
                    {
                        return new RtspErrorResponse(request, RtspReturnCode.UnsupportedTransport);    
                    }
                    
                    if (request.PlaybackParams == null)
                    {
                        return new RtspErrorResponse(request, RtspReturnCode.BadRequest);
                    }
                    
                    string username = "";
                    uint replayRights = 0;

                    // With security inactive the session gets an empty username and rights 7.
                    // OnUMActivationChanged gives existing sessions the same value.
                    if (_securityManager.IsActive == false)
                    {
                        replayRights = 7; // all replay rights
                    }
                    else
                    {
                        /// Security manager enabled, check authorization
                        IRtspResponse resp;
                        // A refusal returns the response built by the security manager, and no
                        // session is created.
                        if (!_securityManager.IsAuthorized(request, out resp, out username, out replayRights))
                            return resp;
                    }
                    // CreateSession returns null when no id can be built from the client and the
                    // media source.
                    session = this.CreateSession(request, username, replayRights);
                    if (session == null)
                    {
                        /// Ошибочный случай, невозможно создать сессию
                        return new RtspErrorResponse(request, RtspReturnCode.BadRequest);
                    }

                    // The SETUP request is passed to the new session, which builds the actual
                    // reply; a session whose first SETUP is refused is not kept.
                    IRtspResponse setupResponse = session.HandleRequest(request);
                    // An error reply from the new session removes it from the pool again, together
                    // with its security record if security is active.
                    if (setupResponse is RtspErrorResponse)
                        this.DeleteSession(session);
                    return setupResponse;
                }
                    
                // OPTIONS and DESCRIBE are answered without a session. PLAY or TEARDOWN without a
                // matching session falls through to SessionNotFound.
                if (request.Method == RtspMethod.OPTIONS)
                {
                    return new RtspOptionsResponse(request);
                }
                    
                if (request.Method == RtspMethod.DESCRIBE)
                {
                    // Only the pass or fail result matters here. The username and rights returned
                    // are discarded.
                    if (_securityManager.IsActive == true)
                    {
                        //// Security manager enabled, check authorization
                        IRtspResponse resp;
                        string username;
                        uint rights;

                        if (!_securityManager.IsAuthorized(request, out resp, out username, out rights))
                            return resp;
                    }

                    return RtspDescribeResponse.TryCreateDescribeResponse(request);
                }
                 
                return new RtspErrorResponse(request, RtspReturnCode.SessionNotFound);
            }
            else
            {
                // В запросе найдена параметра SESSION (случай PLAY и TEARDOWN)
                if (_securityManager.IsActive == true)
                {
                    /// Security manager enabled, check authorization
                    IRtspResponse resp;
                    string username;
                    uint rights;

                    // A failed check on an existing session also deletes that session, so the
                    // client has to send SETUP again.
                    if (!_securityManager.IsAuthorized(request, out resp, out username, out rights))
                    {
                        DeleteSession(session);
                        return resp;
                    }
                }

                // The TEARDOWN reply is produced by the session before the controller removes and
                // disposes it.
                IRtspResponse response = session.HandleRequest(request);

                if (request.Method == RtspMethod.TEARDOWN)
                {
                    this.DeleteSession(session);
                }
                    
                return response;
            }
        }
        #endregion IRtspRequestHandler implementation

        /// <summary>
        /// Handlers are detached before each Dispose, so events raised during or after disposal no
        /// longer reach the controller.
        /// </summary>
        public void ClearAllSessions()
        {
            if (_securityManager.IsActive == true)
                _securityManager.ClearSessions();

            foreach (var s in _poolOfSessions.Values)
            {
                s.StreamStarted -= this.OnSessionStarted;
                s.TimedOut -= this.OnSessionTimedOut;

                s.Dispose();
            }
            _poolOfSessions.Clear();
        }

        /// <summary>
        /// The match ignores case because both names are lowercased. ToArray copies the pool so
        /// DeleteSession can remove entries during the loop. A null or empty name does nothing.
        /// </summary>
        public void ClearSessionsFor(string cameraName)
        {
            if (string.IsNullOrEmpty(cameraName))
                return;

            cameraName = cameraName.ToLower();
            foreach (var kv in _poolOfSessions.ToArray())
            {
                if (kv.Value != null && kv.Value.CameraName.ToLower() == cameraName)
                    DeleteSession(kv.Value);
            }
        }
        
        /// <summary>
        /// A Session header value takes precedence. Without one, the id is built as CreateSession
        /// builds it, so a repeated SETUP from the same client for the same source finds the
        /// existing session.
        /// </summary>
        private IRtpSession FindSession(IRtspRequest request)
        {
            string session_id = null;
            /// Выделение номера сессии из заголовка
            if (!(request?.Header?.TryGetValue("Session", out session_id) == true))
            {
                /// Номер сессии не задан в заголовке сообщения, используем пару IP-порт клиента и url как ключ
                session_id = RtpSession.GetId(request?.Client, request?.MediaSource);
            }
            
            if (session_id == null)
                return null;
            
            /// Ищем сессию по идентификатору
            RtpSession session;
            this._poolOfSessions.TryGetValue(session_id, out session);
            
            return session;
        }

        /// <summary>
        /// The new session is registered with the security manager before it enters the pool. Its
        /// handlers are attached after it is pooled.
        /// </summary>
        private IRtpSession CreateSession(IRtspRequest request, string username = null, uint replayRights = 0)
        {
            string sessionId = RtpSession.GetId(request.Client, request.MediaSource);
            if (string.IsNullOrEmpty(sessionId))
            {
                return null;
            }

            var session = new RtpSession(sessionId, username, replayRights,  _videoReadersRepository, _liveRegistrator);
            
            /// Если включен режим поддержки разграничения прав отслеживаем создание сессии
            if (_securityManager.IsActive == true)
            {
                _securityManager.AddSession(sessionId, request, replayRights);
            }
            
            _poolOfSessions[sessionId] = session;
            session.StreamStarted += this.OnSessionStarted;
            session.TimedOut += this.OnSessionTimedOut;

            return session;
        }

        /// <summary>
        /// The security record is removed even if the pool no longer holds the session. TryRemove
        /// lets only one caller, for example a timeout task racing a TEARDOWN, detach and dispose
        /// the session.
        /// </summary>
        private void DeleteSession(IRtpSession session)
        {
            /// Если включен режим поддержки разграничения прав отслеживаем удаление сессии
            if (_securityManager.IsActive == true && session != null)
            {
                _securityManager.RemoveSession(session.Id);
            }

            /// Стандартный код удаления сессии
            RtpSession removedSession;
            if (_poolOfSessions.ContainsKey(session?.Id) 
                && _poolOfSessions.TryRemove(session.Id, out removedSession))
            {
                removedSession.StreamStarted -= this.OnSessionStarted;
                removedSession.TimedOut -= this.OnSessionTimedOut;
                
                removedSession.Dispose();
            }
        }

        /// <summary>
        /// Access logging happens only while security is active. The mode is logged as replay or
        /// live from session.Mode.
        /// </summary>
        private void OnSessionStarted(IRtpSession session)
        {
            if (_securityManager.IsActive == false)
                return;

            var attrs = new List<Tuple<string, string>>();
            attrs.Add(Tuple.Create("user", session.Username));
            attrs.Add(Tuple.Create("action", "stream started"));
            attrs.Add(Tuple.Create("camera", session.CameraName));
            attrs.Add(Tuple.Create("mode", session.Mode == PlaybackMode.Replay? "replay" : "live"));

            _accessLogger.Log(Level.Info, "RTSP", attrs);
        }

        /// <summary>
        /// Deletion is queued to a task, so it runs outside the session's own TimedOut invocation.
        /// </summary>
        private void OnSessionTimedOut(IRtpSession session)
        {
            Task.Factory.StartNew(() => 
                                {
                                     DeleteSession(session);
                                });
        }

        /// <summary>
        /// Turning security on closes every session, because none of them was authorized. Turning
        /// it off keeps the sessions and gives each one rights 7.
        /// </summary>
        private void OnUMActivationChanged()
        {
            if (_securityManager.IsActive == true)
            {
                /// Если новое состояние - активный режим, закрываем все сессии с устарелыми правами доступа
                ClearAllSessions();
            }
            else
            {
                //// Если режим сброшен, открываем полные права доступа всем клиентам
                var curSessions = new RtpSession[_poolOfSessions.Count];
                _poolOfSessions.Values.CopyTo(curSessions, 0);
                foreach (var session in curSessions)
                {
                    session.SetReplayRights(7); // all replay rights
                }
            }
        }

        /// <summary>
        /// Every session of the named user is closed so its next SETUP is authorized under the new
        /// rights. Only the event's name is lowercased; session usernames are compared as stored.
        /// </summary>
        private void OnUserRightsChanged(string username)
        {
            var curSessions = new RtpSession[_poolOfSessions.Count];
            _poolOfSessions.Values.CopyTo(curSessions, 0);
            foreach (var session in curSessions)
            {
                if (session.Username == username.ToLower())
                {
                    DeleteSession(session);
                }
            }
        }
    }
}
