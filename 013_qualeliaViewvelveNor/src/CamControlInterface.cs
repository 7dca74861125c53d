/*
 * Exposes the current player's login, server, camera and synchronization details, with fallbacks
 * when no player exists: 'admin', an empty password, an empty server and an empty camera id. It
 * forwards the player display's synchronization updates and lets the host mark this camera as
 * replay master, which the info bar shows with the sync icon.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.Client.Data;
using qualelia.CaptureCAM;
using qualelia.Logging;

namespace qualelia.View.velveNor
{
    partial class CamControl
    {
        #region Login

        public string UserName
        {
            get
            {
                if (player == null)
                {
                    return "admin";
                }
                return player.UserName;
            }
        }

        public string Password
        {
            get
            {
                if (player == null)
                {
                    return "";
                }
                return player.Password;
            }
        }

        /// <summary>
        /// No effect until a player exists. Before that, SetCamInfo supplies credentials from
        /// UsersCache.
        /// </summary>
        public void SetLogin(string username, string password)
        {
            if (player != null)
            {
                player.SetLogin(username, password);
            }
        }

        public void SetLogin(LoginData logindata)
        {
            if (player != null)
            {
                player.SetLogin(logindata);
            }
        }

        public string Server
        {
            get
            {
                if (player == null)
                {
                    return "";
                }
                return player.Server;
            }
        }

        public bool ServerIsV4
        {
            get
            {
                return player != null && player.ServerVersionIsV4;
            }
        }

        public string CameraId
        {
            get
            {
                if (player == null)
                {
                    return "";
                }
                return player.CameraId;
            }
        }

        /// <summary>
        /// The parser's display name set by SetCamInfo, not the name stored on the camera channel.
        /// </summary>
        public string CameraName
        {
            get
            {
                return cameraName;
            }
        }

        #endregion

        #region Events

        public event EventHandler SynchronizationUpdated;

        public bool IsSynchronizationMaster
        {
            get
            {
                return player != null && player.IsSynchronizationMaster;
            }
        }

        public bool CanBeSynchronizationMaster
        {
            get
            {
                return player != null && player.CanBeSynchronizationMaster;
            }
        }

        /// <summary>
        /// Re-lays out the info bar only when the master marker changes. bForceAsMaster is written
        /// on every call and saved with the layout.
        /// </summary>
        public void SetMasterVisibility(bool isMaster)
        {
            if (bIsMaster != isMaster)
            {
                bIsMaster = isMaster;
                this.UpdateInfo(false);
            }
            bForceAsMaster = isMaster;
        }

        /// <summary>
        /// Raised again with the original sender and arguments unchanged.
        /// </summary>
        void OnSynchronizationUpdated(object sender, EventArgs e)
        {
            if(SynchronizationUpdated != null)
            {
                SynchronizationUpdated(sender, e);
            }
        }
        #endregion
    }
}
