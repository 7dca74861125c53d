using System;
using System.Xml.Serialization;
using qualelia.CaptureCAM;
using qualelia.Diagnostics;
using qualelia.Logging;
using qualelia.Processing;

namespace qualelia.Capture.GigE
{
    public class CGigEStatusEventArgs : EventArgs
    {
        public ManagerStatus State;
        public bool Load;
        public string ErrorMsg;

        /// <summary>
        /// U1 marshals the bool as a single byte for native callers.
        /// </summary>
        public CGigEStatusEventArgs(ManagerStatus appState, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bLoad)
        {
            State = appState;
            Load = bLoad;
        }
        public CGigEStatusEventArgs(ManagerStatus appState, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bLoad, string errorMsg)
        {
            State = appState;
            Load = bLoad;
            ErrorMsg = errorMsg;
        }
    }
    public sealed class GrabberCoreToProcessParams
    {
        /// <summary>
        /// {0} is filled with a per-process id so each grabber process gets its own named pipe
        /// endpoint.
        /// </summary>
        public static string GrabberC2PControlServiceURI = @"net.pipe://localhost/qualeliaGrabberC2PControlService_{0}";
        public GrabberCoreToProcessParams()
        {
        }
    }
}
