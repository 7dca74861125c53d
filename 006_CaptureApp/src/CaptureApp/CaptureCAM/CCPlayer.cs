using System;
using System.Windows.Forms;
using System.Runtime;
using qualelia.CaptureCAM.PlayerComponents;
using qualelia.Logging;

namespace qualelia.CaptureCAM
{
#pragma warning disable 414
    /// <summary>
    /// A control that exists to provide a window handle for native rendering. The graph pointer it
    /// holds is not owned here.
    /// </summary>
    partial class CCRenderTarget : Control
    {
        unsafe protected CDSGraphManager* graph;
        protected bool bOnlyEventMessages = false;

        public void InitializeHandle()
        {
            // Forces the Win32 handle to exist before the control is shown, so native code can
            // draw into it.
            CreateHandle();
        }
        public unsafe void RemoveGraph()
        {
            // Only drops the pointer; the native graph is not released.
            graph = null;
        }

        unsafe void DisposeNative()
        {
        }

        /// <summary>
        /// This attribute lets the method take part in handling corrupted-state exceptions raised
        /// from native code.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing) DisposeNative();
            }
            finally
            {
                // The finally block ensures the base Control dispose and handle release still run
                // if native cleanup throws.
                base.Dispose(disposing);
            }
        }
    }
#pragma warning restore 414

    /// <summary>
    /// Player login data.
    /// </summary>
    public class CCLoginEventArgs : EventArgs
    {
        /// <summary>
        /// URL of the server.
        /// </summary>
        public string Server;

        /// <summary>
        /// The <see cref="LoginData"/> object used to login the player.
        /// </summary>
        public LoginData LoginData;

        /// <summary>
        /// The user name to connect to the server.
        /// </summary>
        public string UserName;

        /// <summary>
        /// The password to connect to the server.
        /// </summary>
        public string Password;

        /// <summary>
        /// indicate if the password is saved.
        /// </summary>
        public bool SavePassword;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="server">The URL of the server</param>
        /// <param name="logindata">The LoginData object</param>
        public CCLoginEventArgs(string server, LoginData logindata)
        {
            Server = server;
            LoginData = logindata;
            // With null login data, UserName and Password stay null and SavePassword stays false.
            if (logindata != null)
            {
                UserName = logindata.UserName;
                Password = logindata.Pwd;
                SavePassword = logindata.SavePwd;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="server">The URL of the server.</param>
        /// <param name="user">The user name.</param>
        /// <param name="pass">The server password.</param>
        /// <param name="bSavePassword">Indicate if the password should be saved.</param>
        public CCLoginEventArgs(string server, string user, string pass, bool bSavePassword)
        {
            // This overload leaves LoginData null; only the individual fields are set.
            Server = server;
            UserName = user;
            Password = pass;
            SavePassword = bSavePassword;
        }
    }

    public class CCStatusChangedEventArgs : EventArgs
    {
        public CCPlayerStatus Status;

        public CCStatusChangedEventArgs(CCPlayerStatus status)
        {
            Status = status;
        }
    }

    public class CCCommandChangedEventArgs : EventArgs
    {
        public CCPlayerCommand Command;

        public CCCommandChangedEventArgs(CCPlayerCommand command)
        {
            Command = command;
        }
    }
}
