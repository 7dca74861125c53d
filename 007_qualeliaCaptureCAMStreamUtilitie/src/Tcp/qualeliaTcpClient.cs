/*
 * Sends one text request over a connected TcpClient and returns the response text through a
 * callback. SendRequestAsync marks the client busy and starts an asynchronous write.
 * SendRequestFinished completes the write, blocks in ReadResponse until a full header and body
 * have arrived, frees the client, and then hands the decoded text to the callback. The bIsFree
 * flag lets only one request run at a time per client.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.StreamUtilities.Tcp
{
    public class qualeliaTcpClient : TcpClient
    {
        #region Constructor
        /// <summary>
        /// The base constructor connects to host and port before this object is usable.
        /// </summary>
        public qualeliaTcpClient(string host, int port)
            : base(host, port)
        {
        }
        #endregion

        #region Properties
        private int bIsFree = 1;
        #endregion

        #region Communication
        public void SendRequestAsync(string request,  Action<string> callbackResponse)
        {
            if (string.IsNullOrEmpty(request))
            {
                // An empty request sends nothing, and the callback is never invoked.
                return;
            }

            // mark the client busy
            if (1 != Interlocked.CompareExchange(ref bIsFree, 0, 1))
            {
                throw new Exception("TcpClient not free");
            }

            var stream = GetStream();
            // Encoding.Default is also the encoding used to decode the response.
            byte[] buffer = Encoding.Default.GetBytes(request);

            stream.BeginWrite(buffer, 0, buffer.Length, 
                SendRequestFinished,
                new RequestMetaData(stream, callbackResponse));
        }

        class RequestMetaData
        {
            public NetworkStream Stream { get; set; }
            public Action<string> CallbackAction { get; set; }

            public RequestMetaData(NetworkStream stream, Action<string> callback)
            {
                Stream = stream;
                CallbackAction = callback;
            }
        }

        private void SendRequestFinished(IAsyncResult ar)
        {
            try
            {
                // read meta-data from async result
                var metaData = (RequestMetaData)ar.AsyncState;

                // return if null
                if (metaData == null)
                {
                    return;
                }

                // close the write stream
                metaData.Stream.EndWrite(ar);

                // Blocking reads until the header and the Content-Length body have arrived.
                byte[] buffer = ReadResponse(metaData.Stream);
                var byNr = buffer.Length;
                // Freed before the callback runs, so the callback may send a follow-up request on
                // this same client.
                Interlocked.Exchange(ref bIsFree, 1);

                // convert the buffer into a string
                string response = Encoding.Default.GetString(buffer, 0, byNr);

                var callback = metaData.CallbackAction;

                if (callback == null)
                {
                    return;
                }

                callback.FireAndForget(response);

            }
            catch (Exception e)
            {
                // On failure the callback is not invoked, and the caller receives no response.
                e.HandleSilent("qualeliaTcpClient SendRequestFinished");
            }
        }

        /// <summary>
        /// Reads until the byte count implied by the header is reached or the stream ends. For
        /// example, if "\r\n\r\n" starts at index 120 and Content-Length is 300, expected is 120 +
        /// 4 + 300 = 424 bytes.
        /// </summary>
        private static byte[] ReadResponse(NetworkStream stream)
        {
            using (var received = new MemoryStream())
            {
                byte[] buffer = new byte[1024];
                long expected = -1;
                while (expected < 0 || received.Length < expected)
                {
                    var byNr = stream.Read(buffer, 0, buffer.Length);
                    if (byNr <= 0)
                    {
                        break;
                    }
                    received.Write(buffer, 0, byNr);
                    if (expected < 0)
                    {
                        // After each chunk, the whole buffer is rescanned as ASCII until the blank
                        // line ending the header shows up.
                        string text = Encoding.ASCII.GetString(received.GetBuffer(), 0, (int)received.Length);
                        int headerEnd = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        if (headerEnd >= 0)
                        {
                            long bodyLength = 0;
                            foreach (var line in text.Substring(0, headerEnd).Split(new[] { "\r\n" }, StringSplitOptions.None))
                            {
                                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                {
                                    // 15 is the length of "Content-Length:". A missing or
                                    // unparsable value leaves bodyLength 0, so reading stops after
                                    // the header, and a later matching line overrides an earlier
                                    // one.
                                    long.TryParse(line.Substring(15).Trim(), out bodyLength);
                                }
                            }
                            expected = headerEnd + 4 + bodyLength;
                        }
                    }
                }
                return received.ToArray();
            }
        }

        #endregion
    }
}
