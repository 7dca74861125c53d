using System;
using System.ServiceModel;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Address and binding of the recording server's WCF services: net.tcp on port 14809, one path per
    /// service (net.tcp://{server}:14809/{service}), no transport security.
    /// </summary>
    public static class CCServiceEndpoints
    {
        public const int PortNr = 14809;

        public const string Command = "CCCommand";
        public const string Diagnostics = "CCDiagnostics";
        public const string DiagnoseProvider = "CCDiagnoseProvider";
        public const string ServerBrowse = "CCServerBrowse";
        public const string FileRetrieve = "CCFileRetrieve";
        public const string Streaming = "CCStreaming";
        public const string Management = "CCManagement";
        public const string ConfigSession = "CCConfigSession";
        public const string UserManagement = "CCUserManagement";

        public static NetTcpBinding CreateBinding()
        {
            NetTcpBinding b = new NetTcpBinding(SecurityMode.None, false);
            b.OpenTimeout = TimeSpan.FromSeconds(10);
            b.CloseTimeout = TimeSpan.FromSeconds(5);
            b.ReceiveTimeout = TimeSpan.FromSeconds(60);
            b.SendTimeout = TimeSpan.FromSeconds(60);
            b.MaxReceivedMessageSize = 20 * 1024 * 1024;
            b.MaxBufferSize = 20 * 1024 * 1024;
            b.MaxBufferPoolSize = 4 * 1024 * 1024;
            b.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            return b;
        }

        public static Uri GetUri(string server, string service)
        {
            return new Uri(string.Format("net.tcp://{0}:{1}/{2}", server, PortNr, service));
        }

        public static EndpointAddress GetAddress(string server, string service)
        {
            return new EndpointAddress(GetUri(server, service));
        }
    }

    public static class CCClientExtensions
    {
        /// <summary>Closes a channel; a faulted channel, or one that fails to close, is aborted.</summary>
        public static void SafeClose(this ICommunicationObject client)
        {
            if (client == null)
                return;
            try
            {
                if (client.State == CommunicationState.Faulted)
                    client.Abort();
                else if (client.State != CommunicationState.Closed)
                    client.Close();
            }
            catch (Exception)
            {
                try
                {
                    client.Abort();
                }
                catch (Exception)
                {
                    // a channel that never connected has nothing to abort
                }
            }
        }

        /// <summary>
        /// Runs one call on the client and closes it. A server that can't be reached or doesn't answer
        /// gives the default result (null); any other error is thrown.
        /// </summary>
        public static TResult ExecuteWCF<TClient, TResult>(this TClient client, Func<TClient, TResult> call)
            where TClient : ICommunicationObject
        {
            try
            {
                return call(client);
            }
            catch (CommunicationException)
            {
                return default(TResult);
            }
            catch (TimeoutException)
            {
                return default(TResult);
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Mono connects when the channel is made and reports a refused connection as is.
                return default(TResult);
            }
            finally
            {
                client.SafeClose();
            }
        }
    }
}
