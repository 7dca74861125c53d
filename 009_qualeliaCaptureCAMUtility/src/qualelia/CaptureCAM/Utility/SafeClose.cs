using System;
using System.ServiceModel;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Closes a WCF client or channel without throwing: a faulted or failing close is aborted; or a form.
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

        /// <summary>
        /// Closes a form on its own thread unless it is already gone; errors while closing are ignored.
        /// </summary>
        public static void SafeClose(this Form form)
        {
            if (form == null || form.IsDisposed || form.Disposing)
                return;
            try
            {
                if (form.InvokeRequired)
                    form.Invoke(new Action(form.Close));
                else
                    form.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
