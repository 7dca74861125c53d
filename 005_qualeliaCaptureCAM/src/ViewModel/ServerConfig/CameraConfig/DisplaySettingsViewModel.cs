/*
 * Buffers edits to a camera's display settings: rotation, flip, brightness, contrast, saturation,
 * hue and zoom. The constructor copies the values from a CameraDisplayConfig into fields. The
 * setters change only these fields and raise notifications, and nothing reaches the config until
 * UpdateSettings writes every value back. ChangesAllowed decides whether editing is permitted and
 * gives the reason when it is not. Server, camera name, ID, user and image size are read through
 * the owning CameraConfigViewModel, with empty, null or zero results when any link is missing.
 */
using System.Drawing;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class DisplaySettingsViewModel : BaseBindingObject
    {
        private CameraDisplayConfig origConfig;
        
        private int rotation;
        private bool flip;
        private double brightness;
        private double contrast;
        private double saturation;
        private double hue;
        private Point zoomCenter;
        private double zoomFactor;
        private CameraConfigViewModel camVm;

        #region Read Props
        public bool ReadOnly
        {
            get
            {
                // Read-only when the config says so or edit mode cannot be confirmed; a missing
                // camera or server view model counts as not in edit mode.
                return origConfig.ReadOnly || !(camVm?.ServerConfigVm?.IsEditMode ?? false);
            }
        }

        public CameraDisplayConfig CamDisplayConfig
        {
            get
            {
                return origConfig;
            }
        }

        public string Server
        {
            get
            {
                return camVm?.ServerConfigVm?.ServerName ?? string.Empty;
            }
        }

        public string CameraName
        {
            get
            {
                return camVm?.CameraName ?? string.Empty;
            }
        }

        public string CameraID
        {
            get
            {
                return camVm?.CameraId ?? string.Empty;
            } 
        }

        public CCUser CurrentUser
        {
            get
            {
                return camVm?.ServerConfigVm?.CurrentLoggedInUser;
            }
        }

        public int Width
        {
            get
            {
                // 0 when any link in the chain is null; Height below follows the same rule.
                return camVm?.CamSettingsSource?.CamSourceConfig?.Width ?? 0;
            }
        }

        public int Height
        {
            get
            {
                return camVm?.CamSettingsSource?.CamSourceConfig?.Height ?? 0;
            }
        }

        #endregion Read Props

        #region Read/Write Props

        public int Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                // An equal value returns early, so no notification is raised. Every setter below
                // follows this pattern, comparing doubles by exact equality and ZoomCenter by X
                // and Y.
                if (rotation == value)
                {
                    return;
                }
                rotation = value;
                RaisePropertyChanged();
            }
        }

        public bool Flip
        {
            get
            {
                return flip;
            }
            set
            {
                if (flip == value)
                {
                    return;
                }
                flip = value;
                RaisePropertyChanged();
            }
        }

        public double Brightness
        {
            get
            {
                return brightness;
            }
            set
            {
                if (brightness == value)
                {
                    return;
                }
                brightness = value;
                RaisePropertyChanged();
            }
        }

        public double Contrast
        {
            get
            {
                return contrast;
            }
            set
            {
                if (contrast == value)
                {
                    return;
                }
                contrast = value;
                RaisePropertyChanged();
            }
        }

        public double Saturation
        {
            get
            {
                return saturation;
            }
            set
            {
                if (saturation == value)
                {
                    return;
                }
                saturation = value;
                RaisePropertyChanged();
            }
        }

        public double Hue
        {
            get
            {
                return hue;
            }
            set
            {
                if (hue == value)
                {
                    return;
                }
                hue = value;
                RaisePropertyChanged();
            }
        }

        public Point ZoomCenter
        {
            get
            {
                return zoomCenter;
            }
            set
            {
                if (zoomCenter == value)
                {
                    return;
                }
                zoomCenter = value;
                RaisePropertyChanged();
            }
        }

        public double ZoomFactor
        {
            get
            {
                return zoomFactor;
            }
            set
            {
                if (zoomFactor == value)
                {
                    return;
                }
                zoomFactor = value;
                RaisePropertyChanged();
            }
        }
        #endregion Read/Write Props

        /// <summary>
        /// A null config is replaced by a new default CameraDisplayConfig, which UpdateSettings
        /// then fills and CamDisplayConfig returns. A null camVm makes ChangesAllowed fail at its
        /// first check.
        /// </summary>
        public DisplaySettingsViewModel(CameraDisplayConfig config, CameraConfigViewModel camVm)
        {
            this.camVm = camVm;

            origConfig = config ?? new CameraDisplayConfig();
            // Fields are set directly instead of through the properties, so construction raises no
            // notifications.
            rotation = origConfig.Rotation;
            flip = origConfig.Flip;
            brightness = origConfig.Brightness;
            contrast = origConfig.Contrast;
            saturation = origConfig.Saturation;
            hue = origConfig.Hue;
            zoomCenter = origConfig.ZoomCenter;
            zoomFactor = origConfig.ZoomFactor;
        }

        /// <summary>
        /// The checks run in a fixed order, and the first failure sets error to its resource
        /// message. The order is: missing camera view model, missing server capability, new or
        /// just-added camera, read-only, disabled camera, camera in error, then insufficient
        /// rights. On success error is the empty string.
        /// </summary>
        public bool ChangesAllowed(out string error)
        {
            if (camVm == null)
            {
                error = Properties.Resources.DisplaySettings_Error_Unknown;
                return false;
            }

            // checks if the required server version is available
            if (!(camVm.ServerConfigVm?.LiveServerVm?.Capabilities?[(int)LiveView.ServerCapability.AcceptingDisplaySettings] ?? false))
            {
                // A null anywhere in the chain counts the same as a false capability flag.
                error = Properties.Resources.DisplaySettings_Error_ServerVersion;
                return false;
            }

            if (camVm.IsNewCamera || camVm.CameraIsAdded)
            {
                error = Properties.Resources.DisplaySettings_Error_NewCamera;
                return false;
            }

            if (ReadOnly)
            {
                error = Properties.Resources.DisplaySettings_Error_ReadOnly;
                return false;
            }

            if (!camVm.IsEnabled)
            {
                error = Properties.Resources.DisplaySettings_Error_Disabled;
                return false;
            }

            if (camVm.IsErrorCamera)
            {
                error = Properties.Resources.DisplaySettings_Error_CameraError;
                return false;
            }

            // Rights are checked unless user management is explicitly disabled. An unknown (null)
            // state also enforces the check, and a missing current user fails it.
            if (camVm.ServerConfigVm?.UserMgmtViewModel?.UserMgmtIsEnabled != false)
            {
                if (!(CurrentUser?.IsAllowed(CameraID, UserRight.Settings_Camera_Edit_ReadWrite) ?? false))
                {
                    error = Properties.Resources.DisplaySettings_Error_InsufficientRights;
                    return false;
                }
            }

            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Copies every buffered value into the config at once, with no notification or validation.
        /// </summary>
        public void UpdateSettings()
        {
            origConfig.Rotation = rotation;
            origConfig.Flip = flip;
            origConfig.Brightness = brightness;
            origConfig.Contrast = contrast;
            origConfig.Saturation = saturation;
            origConfig.Hue = hue;
            origConfig.ZoomCenter = zoomCenter;
            origConfig.ZoomFactor = zoomFactor;
        }
    }
}
