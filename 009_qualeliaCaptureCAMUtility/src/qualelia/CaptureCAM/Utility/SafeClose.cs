using System;
using System.ServiceModel;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Closes a WCF client or channel without throwing: a faulted or failing close is aborted.
    /// </summary>
    public static class SafeCloseExtension
    {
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
                client.Abort();
            }
        }
    }
}
