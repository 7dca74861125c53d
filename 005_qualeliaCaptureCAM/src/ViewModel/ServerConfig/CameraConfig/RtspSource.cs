/*
 * Provides the view model for a camera reached through an RTSP address, and the catalog of RTSP
 * server kinds it can be tagged with. RtspServerMask maps each listed RtspServers value to a
 * caption and a URI pattern and supplies the radio items for choosing one. RtspSource checks the
 * login with qualeliaRtspClient, then opens an RTSPDevice to read the stream parameters, shows
 * them in RefreshSettings and writes them to the OnvifSourceConfig in UpdateSettings. For
 * additional streams, it creates RtspAdditionalSource objects with their controls and later writes
 * either the chosen Axis profile or the validated default stream into each stream's config.
 */
using System;
using System.Collections.Generic;
using System.Text;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP;
using qualelia.OnvifLib.Rtsp;
using qualelia.OnvifLib;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using System.ServiceModel.Discovery;
using System.Reflection;
using qualelia.CaptureCAM.StreamUtilities.Rtsp;
using DevExpress.XtraEditors.Controls;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    /// <summary>
    /// One selectable server kind: the enum value, a display caption, and a regular expression for
    /// that server's URI path (null for None).
    /// </summary>
    public class RtspServerMask
    {
        public string Mask { get; set; }
        public string Caption { get; set; }
        public RtspServers RtspServer { get; set; }

        #region supported servers

        /// <summary>
        /// Only None and Axis are listed. The Axis pattern matches host characters (digits,
        /// letters, dots, colons) followed by "/axis-media/media.amp".
        /// </summary>
        static Dictionary<RtspServers, RtspServerMask> supportedRtspServerMasks = new Dictionary<RtspServers, RtspServerMask>()
        {
            { RtspServers.None, 
                new RtspServerMask(){
                    RtspServer = RtspServers.None, 
                    Caption = Properties.Resources.CameraConfiguration_Rtsp_None,
                    Mask = null
                }
            },
            { RtspServers.Axis, 
                new RtspServerMask(){
                    RtspServer = RtspServers.Axis, 
                    Caption = Properties.Resources.CameraConfiguration_Rtsp_Axis,
                    Mask = @"([0-9A-Za-z.:]){0,}\/axis-media/media\.amp"
                }
            }
        };


        /// <summary>
        /// Returns the shared table instance, so the ServerMask setter's != check sees the same
        /// object for the same kind. A kind not in the table gives null.
        /// </summary>
        public static RtspServerMask Get(RtspServers serverType)
        {
            RtspServerMask mask = null;
            if(supportedRtspServerMasks.TryGetValue(serverType, out mask))
            {
                return mask;
            }

            return null;
        }

        /// <summary>
        /// Builds one radio item per slot, with the mask itself as the item value. The loop casts 0
        /// and 1 to RtspServers and looks each up with the dictionary indexer, which throws
        /// KeyNotFoundException for a value not in the table.
        /// </summary>
        public static RadioGroupItem[] CreateRadioGroups()
        {
            var count = supportedRtspServerMasks.Count;
            var newArray = new RadioGroupItem[count];
            for (int i = 0, j = 2; i < j; i++)
            {
                var type = (RtspServers)i;
                var mask = supportedRtspServerMasks[type];
                newArray[i] = new RadioGroupItem(mask, mask.Caption, true);
            }
            return newArray;
        }
        #endregion
    }


    /// <summary>
    /// Camera source configured by an RTSP address. The stream parameters come from an RTSPDevice
    /// opened during the login check and are kept in Width, Height and the inherited GopSize and
    /// FrameRate.
    /// </summary>
    [Obfuscation]
    public class RtspSource:OnvifSource
    {
        protected override Util.AddressString.Protocol Protocol
        {
            get { return Util.AddressString.Protocol.RTSP; }
        }

        /// <summary>
        /// Device opened by the last ChallengeLogin that passed the challenge. It is closed
        /// straight away but kept, so RefreshSettings can read the parameters it reported.
        /// </summary>
        private RTSPDevice device = null;

        public const string WidthPropName = "Width";
        private int _width;
        public int Width
        {
            get { return _width; }
            set
            {
                if(_width != value)
                {
                    _width = value;
                    RaisePropertyChanged(WidthPropName);
                }
            }
        }

        public const string HeightPropName = "Height";
        private int _height;
        public int Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged(HeightPropName);
                }
            }
        }

        public RtspSource(CameraSourceConfig camSourceConfig):
            base(camSourceConfig)
        { }

        public const string EncodingPrecisePropName = "EncodingPrecise";
        private string _encodingPrecise;
        public string EncodingPrecise
        {
            get { return _encodingPrecise; }
            set
            {
                if(_encodingPrecise!=value)
                {
                    _encodingPrecise = value;
                    RaisePropertyChanged(EncodingPrecisePropName);
                }
            }
        }

        public const string EncodingTextPropName = "EncodingText";
        private string _encodingText;
        public string EncodingText
        {
            get { return _encodingText; }
            set
            {
                if (_encodingText != value)
                {
                    _encodingText = value;
                    RaisePropertyChanged(EncodingTextPropName);
                }
            }
        }

        
        public const string ServerMaskPropName = "ServerMask";
        private RtspServerMask _serverMask;
        public RtspServerMask ServerMask
        {
            get { return _serverMask; }
            set
            {
                if(_serverMask != value)
                {
                    _serverMask = value;
                    RaisePropertyChanged(ServerMaskPropName);
                }
            }
        }

        /// <summary>
        /// Returns an empty string on success and a localized error text otherwise. A passed
        /// challenge switches the address to RTSP and opens the device; a failed connection, a
        /// refused login and a failure without an authentication request each map to a different
        /// message. The finally block closes the device on every path, including success.
        /// </summary>
        protected override string ChallengeLogin(object state)
        {
            try
            {
                using (var client = new qualeliaRtspClient(this.Address.ToString(), UserName, Pwd))
                {
                    bool authReq = false;
                    var challenged = client.ChallengeLogin(out authReq);
                    if (challenged)
                    {
                        Address.UpdateProtocol(NetworkProtocol.Rtsp);

                        try
                        {
                            device = new RTSPDevice(Address.Uri.AbsoluteUri, UserName, Pwd, IpAddress, true, false);
                            if (device.Connected)
                            {
                                return string.Empty;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.HandleSilent(ex, "RtspSource ChallengeLogin CreateRtspDevice");
                        }
                        finally
                        {
                            if (device != null) { device.Close(); }
                        }
                        return Properties.Resources.RtspDevice_CreationFailed;
                    }
                    else if (authReq)
                    {
                        return Properties.Resources.NetworkCameraConfiguration_AccessLoginFailed;
                    }
                    else
                    {
                        return Properties.Resources.NetworkCameraConfiguration_AccessException;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "RtspSource ChallengeLogin");
                return Properties.Resources.NetworkCameraConfiguration_AccessException;
            }
        }

        /// <summary>
        /// Returns the whole address string, which UpdateSettings and SetAdditionalStreamSettings
        /// store as IPAddress.
        /// </summary>
        protected override string IPAdress
        {
            get { return Address.ToString(); }
        }

        protected override bool IsRtsp
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the stored server kind as an int. Values from (int)RtspServers.None up to 1 map
        /// directly; anything outside that range, such as 5, falls back to None.
        /// </summary>
        public void LoadServerMask()
        {
            var onvifConfig = (OnvifSourceConfig)CamSourceConfig;

            RtspServers serverType = RtspServers.None;

            if ((int)RtspServers.None <= onvifConfig.RtspServerKind && onvifConfig.RtspServerKind < 2)
            {
                serverType = (RtspServers)onvifConfig.RtspServerKind;
            }
            ServerMask = RtspServerMask.Get(serverType);
        }

        /// <summary>
        /// Base settings are refreshed first. The stored transport string is then matched against
        /// the loaded protocols, and the default protocol is used when nothing matches. Stream
        /// parameters are copied only when a device exists from ChallengeLogin; otherwise the
        /// fields keep their current values.
        /// </summary>
        public override void RefreshSettings()
        {
            base.RefreshSettings();

            var onvifConfig = (OnvifSourceConfig)CamSourceConfig;

            EnableSettingsInput = true;

            LoadAllProtocols();

            OnvifNetworkProtocolWrapper protoresult;
            if (TryGetTransportProtocol(onvifConfig.TransportProtocol, out protoresult))
            {
                ProtocolWrapper = protoresult;
            }
            else
            {
                SelectDefaultNetworkProtocol();
            }

            if (device != null)
            {
                GopSize = device.GOPSize;
                Width = device.Width;
                Height = device.Height;
                FrameRate = (int)device.FrameRate;
                EncodingText = device.Encoding;
                EncodingPrecise = device.EncodingID;

            }
        }

        /// <summary>
        /// Writes the address, protocol, credentials and server kind to the config, storing 0 when
        /// there is no mask. The protocol updates Address before its Uri is read, so the stored URI
        /// carries the chosen protocol. Without a URI, the thrown exception is logged and the
        /// stream fields in the config stay as they were.
        /// </summary>
        public override void UpdateSettings()
        {
            base.UpdateSettings();

            var onvifConfig = (OnvifSourceConfig)CamSourceConfig;

            onvifConfig.IPAddress = IPAdress;

            OnvifNetworkProtocolWrapper proto = ProtocolWrapper;
            if (proto != null)
            {
                onvifConfig.TransportProtocol = proto.ToString();
                Address.UpdateProtocol(proto.Protocol);
            }
            else
            {
                onvifConfig.TransportProtocol = String.Empty;
            }
            onvifConfig.URI = Address.Uri;

            onvifConfig.AuthenticationRequired = WithAuthentication;
            onvifConfig.LoginName = UserName;
            onvifConfig.Password = Pwd;

            onvifConfig.RtspServerKind = ServerMask != null ? (int)ServerMask.RtspServer : 0;

            try
            {
                if (onvifConfig.URI == null)
                {
                    throw new Exception("No URI created.");
                }
                onvifConfig.Width = this.Width;
                onvifConfig.Height = this.Height;
                onvifConfig.GopSize = this.GopSize;
                onvifConfig.Encoding = this.EncodingText;
                onvifConfig.EncodingPrecise = this.EncodingPrecise;
                onvifConfig.Framerate = this.FrameRate;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "RtspSource UpdateSettings");
            }
        }

        /// <summary>
        /// Allocates an array of the requested length whose entries are all null.
        /// </summary>
        public override AdditionalSource[] CreateSources(int amount)
        {
            var result = new RtspAdditionalSource[amount];
            return result;
        }

        /// <summary>
        /// With no address, it returns null and a null control. The host string gets ":port" only
        /// when UsePort is set and the port is positive: host h with port 554 gives "h:554", and
        /// with port 0 gives "h". The control gets the same server type as the source, or None when
        /// there is no mask.
        /// </summary>
        public override AdditionalSource CreateSource(int serialNr, AlternativeLiveSourceConfig additionalConfig, out System.Windows.Forms.Control control)
        {
            if (Address == null)
            {
                control = null;
                return null;
            }

            StringBuilder ipAddress = new StringBuilder(this.Address.HostName);
            if(this.Address.UsePort && this.Address.Port>0)
            {
                ipAddress.AppendFormat(":{0}", this.Address.Port);
            }

            RtspAdditionalSource source = new RtspAdditionalSource(CamConfigVm, serialNr, additionalConfig, ServerMask, ipAddress.ToString(), UserName, Pwd);

            RtspServers serverType = ServerMask != null ? ServerMask.RtspServer : RtspServers.None; 
            control = new Controls.ServerConfig.CameraSettings.RTSP.AdditionalRtspStreamControl(source, serverType);

            return source;
        }

        public override CameraType CamType
        {
            get { return CameraType.Rtsp; }
        }

        /// <summary>
        /// Copies the shared connection settings into the stream's config, then the stream itself.
        /// A selected Axis profile takes precedence: the URI becomes the alternative RTSP URI with
        /// a streamprofile query naming it, and the profile's values and name are stored.
        /// Otherwise, the entered URI with its query stripped is stored together with the
        /// DefaultStream values. Codec names are upper-cased in both branches, and sources of
        /// another type are left untouched.
        /// </summary>
        public override void SetAdditionalStreamSettings(AdditionalSource source, AlternativeLiveSourceConfig additionalStreamConfig)
        {
            if(source is RtspAdditionalSource rtspSource)
            {
                var onvifConfig = additionalStreamConfig.CamSource as OnvifSourceConfig;

                onvifConfig.IPAddress = IPAdress;

                OnvifNetworkProtocolWrapper proto = ProtocolWrapper;
                if (proto != null)
                {
                    onvifConfig.TransportProtocol = proto.ToString();
                    Address.UpdateProtocol(proto.Protocol);
                }
                else
                {
                    onvifConfig.TransportProtocol = String.Empty;
                }
                
                onvifConfig.AuthenticationRequired = WithAuthentication;
                onvifConfig.LoginName = UserName;
                onvifConfig.Password = Pwd;

                if (rtspSource.SelectedStream is StreamProfile axisSteamProfile)
                {
                    onvifConfig.URI = Address.BuildAlternativeRtspUri(string.Format("?streamprofile={0}", axisSteamProfile.Name));
                    onvifConfig.Width = axisSteamProfile.Resolution.Width;
                    onvifConfig.Height = axisSteamProfile.Resolution.Height;
                    onvifConfig.GopSize = axisSteamProfile.GOP;
                    onvifConfig.Encoding = axisSteamProfile.VideoCodec.ToUpper();
                    onvifConfig.Framerate = axisSteamProfile.Framerate;
                    onvifConfig.ProfileName = axisSteamProfile.Name;
                }
                else if(rtspSource.DefaultStream is DefaultStreamProfile defaulStreamProfile)
                {
                    var builder = new StreamUtilities.Rtsp.RtspUriBuilder(rtspSource.AdditionalUri);
                    onvifConfig.URI = builder.BaseUri; // creates a clean url without query
                    onvifConfig.Width = defaulStreamProfile.Width;
                    onvifConfig.Height = defaulStreamProfile.Height;
                    onvifConfig.GopSize = defaulStreamProfile.GOP;
                    onvifConfig.Encoding = defaulStreamProfile.Encoder.ToUpper();
                    onvifConfig.Framerate = defaulStreamProfile.Framerate;
                }
            }
        }
    }
}
