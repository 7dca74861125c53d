/*
 * Runs an RTSP server. Start binds a TcpListener on ListenAddress and launches a dedicated thread
 * that polls for pending connections, handing each accepted client to a thread-pool task. Each
 * task reads lines until a blank one, parses them, skips any Content-Length body, gets a response
 * from the RtpSessionController and writes it back. It repeats this until the client disconnects,
 * a parse or send fails, or stop is signalled. Stop sets the shared ManualResetEvent and joins the
 * run thread, whose finally block stops the listener and clears all RTP sessions.
 */
using brisaRia.Interfaces;
using System.Net;
using brisaRia.Enums;
using brisaRia.VideoSources;
using qualelia.Logging;
using brisaRia.RtpSessions;
using brisaRia.Requests;
using brisaRia.Responses;
using System;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using System.IO;
using qualelia.CaptureCAM;
using System.Threading.Tasks;

namespace brisaRia
{
    public sealed class RtspServer : IRtspServer, IDisposable
    {
        readonly IRtspRequestParser _requestParser;
        readonly IRtpSessionController _rtpSessionController;
        readonly IVideoRepository _videoReadersRepository;

        /// <summary>
        /// _runLock serialises Start and Stop. _bIsRunning is also read outside the lock as a fast
        /// path and is re-checked inside it.
        /// </summary>
        object _runLock;
        bool _bIsRunning;
        /// <summary>
        /// Signalled by Stop, polled by the accept loop and by every connection task, and reset on
        /// each Start.
        /// </summary>
        ManualResetEvent _stopEvent;
        Thread _runThread;
        int _port;
        TcpListener _listener;
        /// <summary>
        /// Set by a failed Start or by the run loop ending on an exception; Stop resets it to
        /// empty.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>Address the RTSP port and the RTP/RTCP ports are bound to; any address unless set.</summary>
        public IPAddress ListenAddress { get; set; } = IPAddress.Any;

        public uint LicensedSessionCount
        {
            get
            {
                return _rtpSessionController.LicensedSessionCount;
            }
        }

        /// <summary>
        /// The shared RtspLogger is opened before anything else is built. One VideoRepository
        /// instance is passed to both the session controller and the URI parser, so camera updates
        /// are visible to both.
        /// </summary>
        public RtspServer(IUserManagement userManagement, ILiveRegistrator liveRegistrator, IAccessLogger accessLogger)
        {
            RtspLogger.Open();

            _videoReadersRepository = new VideoRepository(); //may be cached and shared between server instances
            _rtpSessionController = new RtpSessionController(_videoReadersRepository);
            _requestParser = new RtspRequestParser(new VideoSourceUriParser(_videoReadersRepository, new VideoSourceHashAlgorithm()),
                new RtpTransportSpecParser(), _rtpSessionController);

            _runLock = new object();
            _stopEvent = new ManualResetEvent(false);
            ErrorMessage = "";

            _rtpSessionController.Initialize(userManagement, liveRegistrator, accessLogger);
        }

        public void UpdateCameras(IRtspReadyCamera[] cameras)
        {
            // Cameras dropped by this update have their RTP sessions cleared by name.
            // VideoRepository returns these names lower-cased.
            var removedCameras = _videoReadersRepository.UpdateCameras(cameras);
            foreach (var name in removedCameras)
                _rtpSessionController.ClearSessionsFor(name);
        }

        /// <summary>
        /// Sends the message to the caller's validation logger when one is given, and to the RTSP
        /// log file otherwise.
        /// </summary>
        void ValidationLog(IValidationLogger logger, Level level, string message)
        {
            if (logger == null)
                RtspLogger.Log(level, message);
            else
                logger.Log(level, message);
        }

        /// <summary>
        /// Returns true when the server is running on portNr after the call, including when it
        /// already was. Asking for a different port while running fails with ErrorMessage set and
        /// leaves the running server as it is.
        /// </summary>
        public bool Start(int portNr, IValidationLogger validationLogger)
        {
            //if listening already then exit
            if (_bIsRunning)
            {
                if (_port != portNr)
                {
                    ErrorMessage = String.Format(Properties.Resources.Error_Start_DifferentPort, _port);
                    ValidationLog(validationLogger, Level.Exception, ErrorMessage);
                    return false;
                }
                return true;
            }

            lock (_runLock)
            {
                // This second check under the lock covers two callers passing the unlocked check
                // at the same time, so only one of them creates the listener and thread.
                if (_bIsRunning)
                {
                    if (_port != portNr)
                    {
                        ErrorMessage = String.Format(Properties.Resources.Error_Start_DifferentPort, _port);
                        ValidationLog(validationLogger, Level.Exception, ErrorMessage);
                        return false;
                    }
                    return true;
                }

                _port = portNr;

                try
                {
                    _stopEvent.Reset();
                    // RTP/RTCP UDP sockets take their bind address from this static member. It
                    // must be assigned before sessions are created, and it is shared by every
                    // RtspServer instance.
                    RtpUdpBaseSocket.LocalAddress = ListenAddress;
                    _listener = new TcpListener(ListenAddress, _port);
                    // The listener is started before the thread so that RunServer's first Pending
                    // call sees a started listener. A port already in use throws here and is
                    // handled by the catch.
                    _listener.Start();
                    _runThread = new Thread(RunServer);
                    _runThread.Name = "RTSP server";
                    _runThread.Start();

                    // The running flag is set only after the thread has started; RunServer clears
                    // it in its finally block.
                    _bIsRunning = true;
                }
                catch (Exception ex)
                {
                    // Undoes a partially completed start so that a later Start can bind the port
                    // again.
                    if (_listener != null)
                    {
                        try
                        {
                            _listener.Stop();
                        }
                        catch (Exception)
                        {
                        }
                        _listener = null;
                    }

                    ErrorMessage = Properties.Resources.Error_Start_ExceptionOccurred;
                    ValidationLog(validationLogger, Level.Exception, ErrorMessage + ": " + ex.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Polls Pending instead of blocking in AcceptTcpClient, so the stop event is checked at
        /// least every 300 ms. After an accept the wait drops to 0 ms, so queued connections are
        /// taken one after another without delay.
        /// </summary>
        void RunServer()
        {
            RtspLogger.Log(Level.Info, "RTSP server started on port {0}", _port);

            int waitTime = 300;
            try
            {
                // Stop may have been signalled before this thread ran. Returning here still passes
                // through finally, which stops the listener and clears the sessions.
                if (_stopEvent.WaitOne(0))
                    return;

                do
                {
                    if (_listener.Pending())
                    {
                        waitTime = 0;
                        try
                        {
                            TcpClient client = _listener.AcceptTcpClient();
                            // Each connection is served on its own task, so a slow client does not
                            // block the accept loop.
                            System.Threading.Tasks.Task.Factory.StartNew(
                                () => { ProcessRequest(new TcpNetworkClient(client)); }
                            );
                        }
                        catch (Exception ex)
                        {
                            RtspLogger.Log(Level.Exception, "Failed processing request: {0}", ex.Message);
                        }
                    }
                    else
                        waitTime = 300;
                }
                while (!_stopEvent.WaitOne(waitTime));
            }
            catch (Exception ex)
            {
                ErrorMessage = Properties.Resources.Error_Start_ExceptionOccurred;
                RtspLogger.Log(Level.Exception, "Exception occurred: {0}", ex.Message);
            }
            finally
            {
                if (_listener != null)
                {
                    try
                    {
                        _listener.Stop();
                    }
                    catch (Exception)
                    {
                    }
                    _listener = null;
                }
                // RTP sessions are dropped whenever the accept loop ends, whether through Stop or
                // through an exception.
                _rtpSessionController.ClearAllSessions();

                _bIsRunning = false;
                RtspLogger.Log(Level.Info, "RTSP server stopped");
            }
        }

        public void StopSessionsFor(string cameraName)
        {
            // The repository lookup ignores case. The camera is removed there first and its RTP
            // sessions are cleared afterwards.
            _videoReadersRepository.RemoveCamera(cameraName);
            _rtpSessionController.ClearSessionsFor(cameraName);
        }

        /// <summary>
        /// Clears ErrorMessage, signals the stop event and blocks until the run thread has finished
        /// its cleanup. Returns at once when the server is not running.
        /// </summary>
        public void Stop()
        {
            ErrorMessage = "";
            if (!_bIsRunning)
                return;

            lock (_runLock)
            {
                if (!_bIsRunning)
                    return;

                _stopEvent.Set();

                // Joining a thread that was never started would throw ThreadStateException, so
                // only a started thread is joined.
                if (_runThread.ThreadState != System.Threading.ThreadState.Unstarted)
                {
                    // Wait for run thread to stop
                    _runThread.Join();
                    _runThread = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the server, releases the stop event and closes the process-wide RtspLogger. The
        /// finalizer runs the same path with disposing false.
        /// </summary>
        public void Dispose(bool disposing)
        {
            Stop();

            if (_stopEvent != null)
            {
                _stopEvent.Dispose();
                _stopEvent = null;
            }
            RtspLogger.Close();
        }

        ~RtspServer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Serves one TCP connection. Lines are gathered into req until an empty line, and that
        /// block is then handled as one request, so several requests can follow one another on the
        /// same connection.
        /// </summary>
        void ProcessRequest(TcpNetworkClient client)
        {
            if (_stopEvent.WaitOne(0))
                return;

            try
            {
                RtspLogger.Log(Level.Info, String.Format("Established connection with TcpClient {0}", client.ClientEndPoint));
                List<string> req = new List<string>();
                // Reader and writer both wrap the client's stream, and disposing them also
                // disposes that stream. client.Dispose in the finally block closes the socket.
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()))
                {
                    // IsConnected may open a new connection to the client's endpoint when the
                    // socket is no longer connected; see TcpNetworkClient.
                    while (client.IsConnected && !_stopEvent.WaitOne(0))
                    {
                        var line = reader.ReadLine();
                        if (!string.IsNullOrEmpty(line))
                            req.Add(line);
                        else
                        {
                            // ReadLine returns null at end of stream, which is treated like a
                            // blank line. With no lines gathered, either one ends the loop.
                            if (req.Count <= 0)
                                break;

                            StringBuilder sb = new StringBuilder(">>> RTSP REQUEST >>>");
                            sb.AppendLine();
                            foreach (var l in req)
                                sb.AppendLine(l);

                            RtspLogger.Log(Level.Debug, "{0}", sb.ToString());

                            IRtspRequest request = _requestParser.TryParseRequest(client, req.ToArray());
                            req.Clear();
                            if (request == null)
                                break;
                            
                            // The body is read and discarded. For example, Content-Length 10000 is
                            // consumed in chunks of at most 4096 chars, and the loop ends early if
                            // the stream closes. A non-numeric value makes Int32.Parse throw,
                            // which ends the connection through the general catch.
                            if(request.Header.ContainsKey("Content-Length"))
                            {
                                //ignore
                                var length = Int32.Parse(request.Header["Content-Length"]);
                                // A negative length closes the connection.
                                if (length < 0)
                                    break;
                                char[] buffer = new char[Math.Min(length, 4096)];
                                int rd = 0;
                                while (rd < length)
                                {
                                    int n = reader.ReadBlock(buffer, 0, Math.Min(buffer.Length, length - rd));
                                    if (n <= 0)
                                        break;
                                    rd += n;
                                }
                                RtspLogger.Log(Level.Debug, "Data: " + rd);
                            }

                            // A null response from the controller makes SendResponse return false,
                            // which closes the connection.
                            IRtspResponse response = _rtpSessionController.HandleRequest(request);
                            if( !SendResponse(response, writer))
                                break;
                        }
                    }
                }
            }
            catch(IOException ex)
            {
                // IO errors, such as the client dropping the connection, are logged only at Debug
                // level.
                RtspLogger.Log(Level.Debug, "RtspServer.ProcessRequest():" + ex.Message);
            }
            catch (Exception ex)
            {
                RtspLogger.Log(Level.Exception, "Failed processing request from {0}: {1}", client.ClientEndPoint, ex.Message);
            }
            finally
            {
                try
                {
                    // Failures while disposing are swallowed so that the closing log line is still
                    // written.
                    client.Dispose();
                }
                catch
                {
                }
                RtspLogger.Log(Level.Info, String.Format("Closed connection with TcpClient {0}", client.ClientEndPoint));
            }
        }

        /// <summary>
        /// Writes the header text and then any body characters. AutoFlush pushes each Write to the
        /// stream at once. Returns false on a null response or any write error, and the caller then
        /// ends the connection.
        /// </summary>
        bool SendResponse(IRtspResponse response, StreamWriter writer)
        {
            if (response == null)
                return false;

            try
            {
                writer.AutoFlush = true;
                StringBuilder sb = new StringBuilder("<<< RTSP RESPONSE <<<");
                sb.AppendLine();
                sb.Append(response.GetMessage());

                RtspLogger.Log(Level.Debug, "{0}", sb.ToString());

                writer.Write(response.GetMessage());

                if (response.GetDataChars().Length != 0)
                {
                    RtspLogger.Log(Level.Debug, "{0}", new string(response.GetDataChars()));
                    writer.Write(response.GetDataChars(), 0, response.GetDataChars().Length);
                }
            }
            catch (Exception ex)
            {
                RtspLogger.Log(Level.Exception,"RtspServer.TryResponse: "+ ex.Message);
                return false;
            }
            return true;
        }

        public List<ClientConnectionInfo> GetClientConnections()
        {
            return _rtpSessionController.GetClientConnections();
        }
    }
}
