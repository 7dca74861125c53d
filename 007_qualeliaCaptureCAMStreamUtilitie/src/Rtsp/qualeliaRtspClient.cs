/*
 * Tests an RTSP login by sending DESCRIBE requests over a new TCP connection. ChallengeLogin sends
 * an unauthenticated request and blocks on evLogin. ChallengeLoginRepsonse handles each response:
 * it either stores the response in loginResponse or sends one authenticated retry on the same
 * connection, and it signals the event when done. bIsLoginBusy lets only one login run at a time.
 */
using System;
using System.Reflection;
using System.Threading;
using qualelia.CaptureCAM.StreamUtilities.Rtsp.Request;
using qualelia.CaptureCAM.StreamUtilities.Tcp;
using qualelia.CaptureCAM.Utility;
using qualelia.OnvifLib.Rtsp;

namespace qualelia.CaptureCAM.StreamUtilities.Rtsp
{
    public class qualeliaRtspClient : IDisposable
    {
        public void Dispose()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
            }
        }

        #region Properties



        public string UserAgent
        {
            get
            {
                // Built once and cached. GetCallingAssembly yields the assembly of the code that
                // first reads the property, so that caller decides the reported version.
                if(string.IsNullOrEmpty(userAgent))
                {
                    userAgent = "qualelia StreamUtilities " + Assembly.GetCallingAssembly().GetName().Version;
                }
                return userAgent;
            }
        }
        #endregion
        #region Constructor
        public qualeliaRtspClient(string addressAndQuery)
            : this(addressAndQuery, string.Empty, string.Empty)
        {

        }

        private string user = string.Empty;
        private string pwd = string.Empty;
        private string userAgent = string.Empty;


        #endregion
        #region Login

        AutoResetEvent evLogin = new AutoResetEvent(false);

        public qualeliaRtspClient(string addressAndQuery, string username, string password)
        {
            uriBuilder = new RtspUriBuilder(addressAndQuery);
            user = username;
            pwd = password;

        }

        /// <summary>
        /// Returns true only when a response arrived and parsed as OK. bLoginFailed is true when a
        /// response arrived but was not OK, or when the callback hit an error. It is false on
        /// success, on timeout, when another login is busy, and on any other exception here.
        /// </summary>
        public bool ChallengeLogin(out bool bLoginFailed)
        {
            bool bLoginStarted = false;
            try
            {
                // set busy status
                if (1 == Interlocked.CompareExchange(ref bIsLoginBusy, 1, 0))
                    throw new Exception("Login busy");

                // Set only after this call owns the busy flag, so the catch never clears a flag
                // held by another login.
                bLoginStarted = true;

                // Intermediate results is always null
                loginResponse = null;

                bAuthAttempted = false;

                // Prepare login commands
                DescribeRequest req = new DescribeRequest(uriBuilder, 1, UserAgent);

                // initialize and assign a tcpclient
                tcpClient = new qualeliaTcpClient(uriBuilder.Host, uriBuilder.PortNr);
                // Each login opens a new connection; the response handler runs only after the
                // asynchronous write and read complete.
                tcpClient.SendRequestAsync(req.Request, ChallengeLoginRepsonse);

                // wait for Async response to come
                if (!evLogin.WaitOne(executionTimeOut))
                {
                    // Waits up to executionTimeOut (30 s). The timeout goes to the catch below,
                    // which clears the busy flag because the callback never did.
                    throw new Exception(string.Format("ChallengeLogin timed out for {0}:{1}",
                                                      uriBuilder.Host, uriBuilder.PortNr));
                }

                // either we are at the end of the challenge process or there has been a bogus
                // response set
                if (loginResponse == null || !loginResponse.IsOk)
                {
                    bLoginFailed = true;
                    return false;
                }


                // allow success
                bLoginFailed = false;

                return true;
            }
            catch (Exception e)
            {
                // silently handle exception
                e.HandleSilent("qualeliaRtspClient ChallengeLoginAsync");

                // release the login taken by this call
                if (bLoginStarted)
                {
                    bIsLoginBusy = 0;
                }

                // default loginfailed
                bLoginFailed = false;
                return false;
            }
        }

        /// <summary>
        /// Reset at each login and set once the authenticated retry goes out, so a second
        /// authorization demand ends the chain instead of looping.
        /// </summary>
        bool bAuthAttempted;

        private const int executionTimeOut = 30000; // in milliseconds

        /// <summary>
        /// The first reply may demand credentials; then a DESCRIBE with CSeq 2 follows, carrying
        /// Digest data when the server asked for Digest and Basic data otherwise. An OK reply, a
        /// reply needing no authorization, or any reply after the retry ends the chain.
        /// </summary>
        private void ChallengeLoginRepsonse(string response)
        {

            // Stays false on the retry path, so the finally block leaves the event unset and the
            // busy flag held until the next response arrives.
            bool bSignalErrorOccurred = false;
            RTSPResponseWrapper wrapper = new RTSPResponseWrapper();

            try
            {
                // create the response wrapper
                wrapper.CreateResponse(response);

                // true if authentication is accepted or wrapper createresponse returns false
                // i.e authentication failed
                if (wrapper.IsOk || !wrapper.AuthorizationRequired || bAuthAttempted)
                {
                    tcpClient.Close();
                    loginResponse = wrapper;
                    return;
                }


                // start authorization challenge
                bAuthAttempted = true;

                DescribeRequest request = wrapper.AuthScheme == RTSPResponseWrapper.AuthenticationScheme.Digest ?
                    new DescribeRequest(uriBuilder, 2, UserAgent, user, pwd, wrapper.Realm, wrapper.Nonce) :
                    new DescribeRequest(uriBuilder, 2, UserAgent, user, pwd, wrapper.Realm);

                // send the authorized request
                tcpClient.SendRequestAsync(request.Request, ChallengeLoginRepsonse);
            }
            catch (Exception ex)
            {
                // close client 
                try
                {
                    tcpClient.Close();
                }
                catch (Exception)
                {
                }

                // Flagged so the finally block wakes ChallengeLogin at once with a null response
                // instead of leaving it to time out.
                bSignalErrorOccurred = true;
                // silently handle
                ex.HandleSilent("qualeliaRtspClient ChallengeLoginRepsonse");
            }
            finally
            {
                // if loginresponse has been set or a login error occurred set the event
                if (loginResponse != null || bSignalErrorOccurred)
                {
                    // notify ChallengeLogin to continue
                    evLogin.Set();

                    // allow next login by resetting bIsLoginBusy
                    bIsLoginBusy = 0;
                }
            }
        }
        #endregion

        #region Working Fields
        private RtspUriBuilder uriBuilder;
        private qualeliaTcpClient tcpClient;

        #endregion

        #region CommunicationFields

        /// <summary>
        /// Holds 1 while a login is in progress and 0 otherwise. It is taken with
        /// Interlocked.CompareExchange and released by the callback or by ChallengeLogin's catch.
        /// </summary>
        private int bIsLoginBusy;
        private RTSPResponseWrapper loginResponse;

        #endregion
    }
}
