/*
 * Defines the event data for a manager state change (state, load flag, optional error text) and
 * the static settings that build the net.tcp address each grabber process's control service
 * listens on.
 */
using System;
using System.Xml.Serialization;
using qualelia.CaptureCAM;
using qualelia.Logging;

namespace qualelia.Capture.GigE
{
    public class CGigEStatusEventArgs : EventArgs
    {
        public ManagerStatus State;
        public bool Load;
        public string ErrorMsg;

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
        public static string GrabberC2PControlServiceURI = @"net.tcp://127.0.0.1:{1}/qualeliaGrabberC2PControlService_{0}";
        /// <summary>
        /// The grabber processes listen on net.tcp (Mono has no net.pipe client): the port of
        /// process id is GrabberC2PControlBasePort + id % GrabberC2PControlPortRange.
        /// </summary>
        public static int GrabberC2PControlBasePort = 19000;
        public static int GrabberC2PControlPortRange = 500;
        public static string GetControlServiceURI(ulong procId)
        {
            // Placeholder {0} takes the process id and {1} the port. For example, id 19742 gives
            // 19742 % 500 = 242, so the port is 19242. The modulo keeps ports between 19000 and
            // 19499, so ids 500 apart share a port and differ only in the path.
            return string.Format(GrabberC2PControlServiceURI, procId, GrabberC2PControlBasePort + (int)(procId % (ulong)GrabberC2PControlPortRange));
        }
        public GrabberCoreToProcessParams()
        {
        }
    }
}
