using System;

namespace qualelia.CaptureCAM.Controls
{
    public partial class ServerConfigControl
    {
        #region MouseState

        /// <summary>
        /// Flag values combine with bitwise OR, so each member other than None must keep a distinct
        /// bit; the gaps between values are unused bits.
        /// </summary>
        [Flags]
        private enum TreelistMouseState
        {
            /// <summary>
            /// None is zero, so testing HasFlag(None) is always true; compare against zero instead.
            /// </summary>
            None = 0,
            Left = 1,
            Right = 2,
            IsUserGroup = 4, // distinguish between user object and usergroup object
            StartDrag = 16, // mouse down
            Dragging = 32, // mouse is dragging
            LocalUserObject = 256, // distinguish between local and domain user
            DomainUser = 512,
            SingleCamera = 1024, // distingish between camerahandler and cameragroup (both ICursorhandler)
            ServerConfig = 65536, // distinguish between the possible cursorhandlers objects
            CameraConfig = 131072,
            UserMgmtConfig = 262144,
            DomainUserGroup = 524288,
        }

        #endregion
    }
}
