/*
 * Turns a LicenseInfo record and a numeric server status into bindable display values for a
 * license page: texts, colors, limits, per-option entries and a selected server license tier.
 * UpdateLicense either falls back to InitNoLicense, which writes one message into every text field
 * and every option slot, or copies the license fields, derives the grace-day and time-limit texts
 * with their colors, and ends in SetOptions, which fills the nine Options slots and adjusts the
 * server license list. Each setter raises PropertyChanged only when the value actually changes.
 * Init should run before UpdateLicense, because ServerIsV4 decides which checks apply and how the
 * status is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using qualelia.CaptureCAM.Controls.Converters;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Properties;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.License
{
    [Obfuscation]
    public class CCLicense : BaseBindingObject, IDisposable
    {
        #region fields
        /// <summary>
        /// Number of option slots; it matches the nine iterations in SetOptions and the nine option
        /// ids mapped there.
        /// </summary>
        private const int AmountOfOptions = 9;

        private string _serialNr;
        public const string SerialNrPropName = "SerialNr";

        private string _hwId;
        public const string HwIdPropName = "HwId";

        private int _buildDays;

        private int _eup;

        private string _graceDays;

        private Color _graceDaysForeground;

        private int _eupState;
        private bool _eupActivated;

        private string _customer;
        public const string CustomerPropName = "Customer";

        private string _timeLimit;
        public const string TimeLimitPropName = "TimeLimit";

        private Color _timeLimitForeground;
        public const string TimeLimitForegroundPropName = "TimeLimitForeground";

        /// <summary>
        /// License-type colors: the not-licensed pair applies only when no license info is known,
        /// and the licensed pair applies to both demo and full licenses.
        /// </summary>
        private Color notLicensedForeground = FormSkinManager.DefaultColors.ForeGroundDark;
        private Color licensedForeground = FormSkinManager.QualeliaColors.Green;

        private Color notLicensedBackground = Color.FromArgb(150, FormSkinManager.QualeliaColors.Red);
        private Color licensedBackground = Color.Transparent;

        /// <summary>
        /// Colors for the grace-day and time-limit texts: expired for a zero or negative count,
        /// limited for a running countdown, and unlimited for no limit or a neutral state.
        /// </summary>
        private Color expiredForeground = FormSkinManager.QualeliaColors.Red;
        private Color limitedForeground = FormSkinManager.QualeliaColors.Orange;
        private Color unlimitedForeground = FormSkinManager.DefaultColors.ForeGroundDark;

        /// <summary>
        /// Tri-state license kind: null means no license info, true a demo and false a full
        /// license; it drives LicenseType and its two colors.
        /// </summary>
        private bool? _isDemoVersion;

        public const string LicenseTypePropName = "LicenseType";

        public const string LicenseTypeForegroundPropName = "LicenseTypeForeground";

        public const string LicenseTypeBackgroundPropName = "LicenseTypeBackground";

        private int _licensedCams;

        public const string LicensedCamsPropName = "LicensedCams";

        private int _licensedFrameRate;

        public const string LicensedFrameRatePropName = "LicensedFrameRate";

        private int _licensedLiveStreams;

        public const string LicensedLiveStreamsPropName = "LicensedLiveStreams";

        private string _serverLicenseText;
        public const string ServerLicenseTextPropName = "ServerLicenseText";

        public const string EUPPropName = "EUP";

        private List<CCServerLicense> _serverLicenses;
        public const string ServerLicensePropName = "ServerLicense";

        /// <summary>
        /// Starts as the shared empty instance, so the getter and InitNoLicense have an object to
        /// work on before any tier is chosen.
        /// </summary>
        private CCServerLicense _serverLicense = CCServerLicense.Empty;
        #endregion

        #region properties
        public string SerialNr
        {
            get { return _serialNr; }
            set
            {
                if (_serialNr != value)
                {
                    _serialNr = value;
                    RaisePropertyChanged(SerialNrPropName);
                }
            }
        }

        public string HwId
        {
            get { return _hwId; }
            set
            {
                if (_hwId != value)
                {
                    _hwId = value;
                    RaisePropertyChanged(HwIdPropName);
                }
            }
        }

        [TypeConverter(typeof(EupConverter))]
        public int BuildDays
        {
            get
            {
                return _buildDays;
            }
            set
            {
                if (_buildDays != value)
                {
                    _buildDays = value;
                    RaisePropertyChanged("BuildDays");
                }
            }
        }

        [TypeConverter(typeof(EupConverter))]
        public int EUP
        {
            get { return _eup; }
            set
            {
                if (_eup != value)
                {
                    _eup = value;
                    RaisePropertyChanged(EUPPropName);
                }
            }
        }

        public string GraceDays
        {
            get { return _graceDays; }
            set
            {
                if (_graceDays != value)
                {
                    _graceDays = value;
                    RaisePropertyChanged("GraceDays");
                }
            }
        }

        public Color GraceDaysForeground
        {
            get { return _graceDaysForeground; }
            set
            {
                if (_graceDaysForeground != value)
                {
                    _graceDaysForeground = value;
                    RaisePropertyChanged("GraceDaysForeground");
                }
            }
        }

        /// <summary>
        /// Setting this recomputes EupActivated: states 0 and 4 count as not activated and any
        /// other value as activated. The same two states make UpdateLicense show unlimited grace
        /// days.
        /// </summary>
        private int EupState
        {
            get
            {
                return _eupState;
            }
            set
            {
                if (_eupState != value)
                {
                    _eupState = value;
                    EupActivated = ((EupState != 0) && (EupState != 4));
                    RaisePropertyChanged("EupState");
                }
            }
        }

        [TypeConverter(typeof(BoolToLayoutControlItemVisibilityConverter))]
        public bool EupActivated
        {
            get
            {
                return _eupActivated;
            }
            set
            {
                if (_eupActivated != value)
                {
                    _eupActivated = value;
                    RaisePropertyChanged("EupActivated");
                }
            }
        }

        public string Customer {
            get { return _customer; }
            set
            {
                if (_customer != value)
                {
                    _customer = value;
                    RaisePropertyChanged(CustomerPropName);
                }
            }
        }
        public string TimeLimit {
            get { return _timeLimit; }
            set
            {
                if (_timeLimit != value)
                {
                    _timeLimit = value;
                    RaisePropertyChanged(TimeLimitPropName);
                }
            }
        }

        public Color TimeLimitForeground
        {
            get { return _timeLimitForeground; }
            set
            {
                if (_timeLimitForeground != value)
                {
                    _timeLimitForeground = value;
                    RaisePropertyChanged(TimeLimitForegroundPropName);
                }
            }
        }

        /// <summary>
        /// Write-only, because the three LicenseType properties read the backing field; a change
        /// therefore raises notifications for those three names instead of its own.
        /// </summary>
        public bool? IsDemoVersion {
            set
            {
                if (_isDemoVersion != value)
                {
                    _isDemoVersion = value;
                    RaisePropertyChanged(LicenseTypePropName);
                    RaisePropertyChanged(LicenseTypeForegroundPropName);
                    RaisePropertyChanged(LicenseTypeBackgroundPropName);
                }
            }
        }

        /// <summary>
        /// Maps null to the no-info text, true to the demo text and false to the licensed text.
        /// </summary>
        public string LicenseType
        {
            get
            {
                if(_isDemoVersion ==null)
                {
                    return Resources.License_NoInfo;
                }
                else
                {
                    if (_isDemoVersion.Value)
                    {
                        return Resources.License_DemoVersion;
                    }
                    else
                    {
                        return Resources.License_LicensedVersion;
                    }
                }
            }
        }

        public Color LicenseTypeForeground
        {
            get
            {
                if (_isDemoVersion == null)
                {
                    return notLicensedForeground;
                }
                else
                {
                    return licensedForeground;
                }
            }
        }

        public Color LicenseTypeBackground
        {
            get
            {
                if (_isDemoVersion == null)
                {
                    return notLicensedBackground;
                }
                else
                {
                    return licensedBackground;
                }
            }
        }

        [TypeConverter(typeof(CamAmountStringConverter))]
        public int LicensedCams
        {
            get { return _licensedCams; }
            set
            {
                if (_licensedCams != value)
                {
                    _licensedCams = value;
                    RaisePropertyChanged(LicensedCamsPropName);
                }
            }
        }

        [TypeConverter(typeof(CamAmountStringConverter))]
        public int LicensedFrameRate
        {
            get { return _licensedFrameRate; }
            set
            {
                if (_licensedFrameRate != value)
                {
                    _licensedFrameRate = value;
                    RaisePropertyChanged(LicensedFrameRatePropName);
                }
            }
        }

        [TypeConverter(typeof(CamAmountStringConverter))]
        public int LicensedLiveStreams
        {
            get { return _licensedLiveStreams; }
            set
            {
                if (_licensedLiveStreams != value)
                {
                    _licensedLiveStreams = value;
                    RaisePropertyChanged(LicensedLiveStreamsPropName);
                }
            }
        }

        public string ServerLicenseText
        {
            get { return _serverLicenseText; }
            set
            {
                if (_serverLicenseText != value)
                {
                    _serverLicenseText = value;
                    RaisePropertyChanged(ServerLicenseTextPropName);
                }
            }
        }

        /// <summary>
        /// Slot order follows SetOptions: slot i holds option id 88+i for i from 0 to 6, id 37 for
        /// slot 7 and id 95 for slot 8. The constructor, through InitNoLicense, allocates 9
        /// entries.
        /// </summary>
        public CCLicenseOption[] Options { get; set; }

        /// <summary>
        /// Slot 0, which holds option id 88; null when the array is missing or empty.
        /// </summary>
        public CCLicenseOption RecordingCameras
        {
            get{
                if (Options == null || Options.Length == 0)
                {
                    return null;
                } 
                return Options[0];
            }
        }
        /// <summary>
        /// Slot 4, which holds option id 92; null if the array has 4 or fewer entries.
        /// </summary>
        public CCLicenseOption VirtualCameras
        {
            get
            {
                if (Options == null || Options.Length <= 4)
                {
                    return null;
                } 
                return Options[4];
            }
        }
        /// <summary>
        /// Slot 5, which holds option id 93; null if the array has 5 or fewer entries.
        /// </summary>
        public CCLicenseOption DisplayOnlyCameras
        {
            get
            {
                if (Options == null || Options.Length <= 5)
                {
                    return null;
                } 
                return Options[5];
            }

        }

        /// <summary>
        /// The selectable tier list: the four entries from the constructor, plus a fifth while
        /// option 91 equals 10.
        /// </summary>
        public List<CCServerLicense> ServerLicenses
        {
            get
            {
                return _serverLicenses;
            }
        }

        /// <summary>
        /// The getter substitutes CCServerLicense.Empty for a null field, and assigning the current
        /// instance again raises nothing.
        /// </summary>
        public CCServerLicense ServerLicense
        {
            get { return _serverLicense ?? CCServerLicense.Empty; }
            set
            {
                if (_serverLicense == value)return;
                    _serverLicense = value;
                    RaisePropertyChanged(ServerLicensePropName);
            }
        }

        /// <summary>
        /// False until Init sets it. It decides whether a missing server license is treated as an
        /// error and how the server status is decoded.
        /// </summary>
        public bool ServerIsV4 { get; private set; }

        #endregion

        #region construction destruction
        /// <summary>
        /// Builds the four base tiers, each bound to this instance. It then puts every field into
        /// the not-found state, which also allocates the Options array.
        /// </summary>
        public CCLicense()
        {
            _serverLicenses = new List<CCServerLicense>()
            {
                new CCServerLicense(60,8,this),
                new CCServerLicense(180,16,this),
                new CCServerLicense(480,48,this),
                new CCServerLicense(960,96,this)
            };

            InitNoLicense(Resources.License_NotFound);
        }

        /// <summary>
        /// Call this before UpdateLicense; it does not re-evaluate a license that is already shown.
        /// </summary>
        public void Init(bool serverIsV4)
        {
            ServerIsV4 = serverIsV4;
        }
        #endregion

        #region public
        /// <summary>
        /// Passes status 0, which reads as not ready on both server kinds. On a V4 server without a
        /// server license, it leads to the plain no-server-license text.
        /// </summary>
        public void UpdateLicense(LicenseInfo licInf)
        {
            UpdateLicense(licInf, 0);
        }

        /// <summary>
        /// Checks run in order: no info, no dongle, then (V4 only) no server license. The first hit
        /// resets everything through InitNoLicense and returns; on the last path, a positive status
        /// is decoded into a more specific message.
        /// </summary>
        public void UpdateLicense(LicenseInfo licInf, int serverstatus)
        {
            if (licInf == null)
            {
                InitNoLicense(Resources.License_NotFound);
                return;
            }
            if (!licInf.DongleAvailable)
            {
                InitNoLicense(Resources.License_NoDongle);
                return;
            }
            if (ServerIsV4 && !licInf.HasServerLicense)
            {
                if (serverstatus > 0)
                {
                    InitNoLicense(serverstatus);
                }
                else
                {
                    InitNoLicense(Resources.License_NoServerLicense);
                }
                return;
            }


            // V4 servers report readiness as bit value 4 of the status, older servers as the exact
            // value 2. Example: status 6 is ready on V4 (6 & 4 = 4) but not on an older server (6
            // != 2).
            bool serverIsReady = false;
            if (ServerIsV4)
            {
                serverIsReady = (((serverstatus & 4) == 4));
            }
            else
            {
                serverIsReady = serverstatus == 2;
            }

            SerialNr = licInf.SerialNr;
            HwId = licInf.HwID;
            BuildDays = licInf.BuildDays;
            EUP = licInf.EupCC;
            Customer = licInf.Customer;
            // EupState must be set before the check below, which reads its backing field. The EUP
            // versus BuildDays comparison likewise relies on the two assignments above.
            EupState = (int)licInf.EupState;
            var eupGraceDays = licInf.EupGraceDays;
            if (_eupState == 0 || _eupState == 4)
            {
                GraceDays = Resources.License_Unlimited;
                GraceDaysForeground = unlimitedForeground;
            }
            else
            {
                // When EUP is below BuildDays, the outcome has three cases. Pending grace days
                // that are not yet active show the count plus the inactive text in the neutral
                // color. Zero or fewer show none in the expired color. An active grace period
                // shows the count in the limited color.
                if (EUP < BuildDays)
                {
                    if (!licInf.EupGraceActive && eupGraceDays > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append(string.Format(Resources.License_Limited, eupGraceDays));
                        builder.Append(' ').Append( Resources.License_Inactive);
                        GraceDays = builder.ToString();
                        GraceDaysForeground = unlimitedForeground;
                    }
                    else if (eupGraceDays <= 0)
                    {
                        GraceDays = Resources.License_None;
                        GraceDaysForeground = expiredForeground;
                    }
                    else
                    {
                        GraceDays = string.Format(Resources.License_Limited, eupGraceDays);
                        GraceDaysForeground = limitedForeground;
                    }
                }
                else
                {
                    // Here EUP is at least BuildDays, so any grace days are reported as inactive,
                    // or as none, always in the neutral color.
                    if(eupGraceDays > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append(string.Format(Resources.License_Limited, eupGraceDays) );
                        builder.Append(' ').Append(Resources.License_Inactive);
                        GraceDays = builder.ToString();
                    }
                    else if (eupGraceDays <= 0)
                    {
                        // not active yet, but inactive for sure
                        GraceDays = Resources.License_None;
                    }
                    GraceDaysForeground = unlimitedForeground;
                }
                
            }
            // A non-zero TimeLimit marks a full license: a negative value means expired, and a
            // positive value is shown as a count. Example: 30 gives the limited text formatted
            // with 30, in the limited color.
            int timeLimit = licInf.TimeLimit;
            if (timeLimit != 0)
            {
                // licensed version
                IsDemoVersion = false;
                if (timeLimit < 0)
                {
                    TimeLimit = Resources.License_Expired;
                    TimeLimitForeground = expiredForeground;
                }
                else
                {
                    TimeLimit = string.Format(Resources.License_Limited, timeLimit);
                    TimeLimitForeground = limitedForeground;
                }
            }
            else
            {
                // With no time limit, the license counts as a demo only if the demo limit is not
                // negative and at least one demo option has a non-zero second value. Otherwise it
                // is a full license without a time limit.
                int demoLimit = licInf.DemoTimeLimit;
                var demoOptions = licInf.GetDemoOptions();
                IsDemoVersion = (demoLimit >= 0 && demoOptions.Any(option => (option.Item2 != 0)));

                if (_isDemoVersion == false)
                {
                    TimeLimit = Resources.License_Unlimited;
                    TimeLimitForeground = unlimitedForeground;
                }
                else
                {
                    if (demoLimit < 0)
                    {
                        TimeLimit = Resources.License_DemoExpired;
                        TimeLimitForeground = expiredForeground;
                    }
                    else
                    {
                        TimeLimit = string.Format(Resources.License_DemoLimited, demoLimit);
                        TimeLimitForeground = limitedForeground;
                    }
                }
            }

            // Runs last, after the text fields, with the readiness computed above.
            SetOptions(licInf, serverIsReady);
        }

        /// <summary>
        /// Forwards the measured frame rate to the current tier, which is the Empty instance while
        /// no tier field is set.
        /// </summary>
        public void UpdateFrameRate(int frameRate)
        {
            if (ServerLicense != null)
            {
                ServerLicense.UpdateCurrFps(frameRate);
            }
        }

        /// <summary>
        /// Forwards the live connection count to the current tier in the same way.
        /// </summary>
        public void UpdateLiveConnections(int amountOfLiveConnections)
        {
            if (ServerLicense != null)
            {
                ServerLicense.UpdateCurrStreams(amountOfLiveConnections);
            }
        }
        #endregion

        #region private
        /// <summary>
        /// Copies the three counts and sets the server license text, then maps each of the nine
        /// option ids onto its slot.
        /// </summary>
        private void SetOptions(LicenseInfo licInf, bool serverIsReady)
        {
            LicensedCams = licInf.Cameras;
            LicensedFrameRate = licInf.FrameRate;
            LicensedLiveStreams = licInf.LiveStreams;
            var licOptions = licInf.GetOptions();
            var demoOptions = licInf.GetDemoOptions();

            // A frame rate of zero or less gives the no-server text and leaves the tier list and
            // ServerLicense untouched.
            if (licInf.FrameRate <= 0)
            {
                ServerLicenseText = Resources.License_Server_None;
            }
            else
            {
                ServerLicenseText = string.Format(Resources.License_Server_Capture, licInf.FrameRate);

                
                // Option 91 equal to 10 adds a fifth tier (1440, 144) once; any other value drops
                // it again, so the list holds four or five entries.
                if (LicenseInfo.GetOptionValue(licOptions, 91) == 10 && _serverLicenses.Count == 4)
                {
                    _serverLicenses.Add(new CCServerLicense(1440, 144, this));
                }
                else if (LicenseInfo.GetOptionValue(licOptions, 91) != 10 && _serverLicenses.Count > 4)
                {
                    _serverLicenses.RemoveAt(4);
                }

                // Picks the tier at index value/2 - 1, or index 0 for values above 10. Example:
                // value 8 gives index 3, the (960, 96) tier; value 10 gives index 4, the tier
                // added just above.
                CCServerLicense srvLicense = _serverLicenses[LicenseInfo.GetOptionValue(licOptions, 91) > 10 ? 0 : (LicenseInfo.GetOptionValue(licOptions, 91) / 2) - 1];
                // The chosen entry is not assigned. Its frame rate and the licensed live streams
                // are copied into the current ServerLicense, and because the reference stays the
                // same, the change is raised explicitly.
                ServerLicense.UpdateLicense(srvLicense.FrameRate, licInf.LiveStreams, this);
                RaisePropertyChanged(ServerLicensePropName);

            }


            // Slots 0 to 6 read option ids 88 to 94; slot 7 reads id 37 and slot 8 reads id 95.
            for (uint i = 0; i < 9; i++)
            {
                uint index = (uint) 88 + i;
                if (i == 7)//server fps 
                {
                    index = 37;
                }
                else if (i == 8)
                {
                    index = 95;
                }
                bool isDemo = (LicenseInfo.GetOptionValue(demoOptions, index) != 0);
                // A zero license value marks the slot unlicensed with value 0. Otherwise the value
                // passes through GetValue, which drops it for slots 1 and 3.
                if (LicenseInfo.GetOptionValue(licOptions, index) == 0)
                {
                    SetOption(i, false, true, 0, licInf.LicenseUsage, serverIsReady);
                }
                else
                {
                    SetOption(i, true, isDemo, GetValue(LicenseInfo.GetOptionValue(licOptions, index), i), licInf.LicenseUsage, serverIsReady);
                }
                
            }
        }

        /// <summary>
        /// UpdateLicense calls this when a V4 server has no server license and reports a positive
        /// status. Example: 0x0000 gives the no-license text; 0x0400 gives the expired text, since
        /// 0x0400 &amp; 0xC00 is non-zero; 0x0100 gives the no-connection text. On an older server
        /// or with a negative status, the text is always no connection.
        /// </summary>
        public void InitNoLicense(int serverState)
        {
            string text = null;
            if(ServerIsV4 && serverState >= 0)
            {
                if((serverState & 0xFF00) == 0)
                {
                    text = Resources.CCServerState_NoLicense;
                }
                else if((serverState & 0xC00) != 0)
                {
                    text = Resources.CCServerState_ExpiredLicense;
                }
                else
                {
                    text = Resources.License_NoConnection;
                }

            }
            else
            {
                text = Resources.License_NoConnection;
            }
            InitNoLicense(text);
        }
        /// <summary>
        /// Resets every display text to the given message, EUP to -1 and all counts to 0, clears
        /// the current tier and puts every Options slot into an error state. EupConverter.ErrorText
        /// is set through the type, not this instance. The array is created only if missing, so
        /// existing option objects are updated in place.
        /// </summary>
        public void InitNoLicense(string text)
        {
            // Null makes LicenseType show the no-info text and switches both license-type colors
            // to the not-licensed pair.
            IsDemoVersion = null;
            SerialNr = text;
            HwId = text;
            Customer = text;
            TimeLimit = text;
            EupConverter.ErrorText = text;
            GraceDays = text;
            EUP = -1;

            //Forecolors
            TimeLimitForeground = notLicensedForeground;
            GraceDaysForeground = notLicensedForeground;
            
            LicensedCams = 0;
            LicensedFrameRate = 0;
            LicensedLiveStreams = 0;
            _serverLicense.Clear();

            if (Options == null)
            {
                Options = new CCLicenseOption[AmountOfOptions];
            }

            for (int i = 0; i < Options.Length; i++)
            {
                SetOption(text, i);
            }
        }

        /// <summary>
        /// Slots 1, 3 and 8 are options without a count: they get the two-argument constructor, or
        /// a licensed or not-licensed text, instead of a value and remainder. Options must already
        /// hold at least index+1 entries.
        /// </summary>
        private void SetOption(uint index, bool isLicensed, bool isDemo, int value, LicenseUsage usage, bool serverIsReady)
        {
            bool isValueOption = (index != 1 && // fps Record
                                  index != 3 && // fps Virt
                                  index != 8); // pda's


            // Remaining capacity comes from usage for slots 0, 4 and 5. Slot 7 computes it as
            // value minus connections in use; for example, value 10 with 3 in use leaves 7. Other
            // slots, or a null usage, keep 0.
            int rem = 0;
            if (usage != null)
            {
                if (index == 0) { rem = usage.RecLeft; }
                else if (index == 4) { rem = usage.VirtLeft; }
                else if (index == 5) { rem = usage.DispLeft; }
                else if (index == 7) { rem = value - usage.PdaConnInUse; } // swapped! Live streams are checked on the fps option
            }
 
            // A new option gets ServerIsReady after construction; an existing one gets it before
            // its update.
            if (Options[index] == null)
            {
                CCLicenseOption option = null;
                if (isValueOption)
                {
                    option = new CCLicenseOption(isLicensed, isDemo, value,rem);
                }
                else
                {
                    option = new CCLicenseOption(isLicensed, isDemo);
                }

                Options[index] = option;
                Options[index].ServerIsReady = serverIsReady;
            }
            else
            {
                Options[index].ServerIsReady = serverIsReady;
                if (isValueOption)
                {
                    Options[index].UpdateOption(isLicensed, isDemo, value, rem);
                }
                else
                {
                    Options[index].UpdateOption(isLicensed, isDemo, isLicensed ? Resources.License_OptionLicensed : Resources.License_OptionNotLicensed);
                }
            }

            // The licensed state of slot 1 is also pushed to the current tier.
            if (index == 1 && ServerLicense!=null)// fps record
            {//update server license
                ServerLicense.UpdateFramerate(isLicensed);
            }
        }

        /// <summary>
        /// Creates an error option for an empty slot, or puts the existing option into the error
        /// state.
        /// </summary>
        private void SetOption(string errorMsg, int index)
        {
            if (Options[index] == null)
            {
                Options[index] = new CCLicenseOption(errorMsg);
            }
            else
            {
                Options[index].SetError(errorMsg);
            }
        }

        /// <summary>
        /// Slots 1 and 3 always return 0, so a licensed value there carries no count. Example: bt
        /// 25 gives 0 at slot 1 and 25 at slot 0.
        /// </summary>
        private int GetValue(int bt, uint index)
        {
            if (index == 1 || index == 3)
            {
                return 0;
            }
            return bt;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Option slots are nulled, but the array keeps its length. Each tier is disposed and its
        /// list entry set to null without shrinking the list, so ServerLicenses then holds null
        /// entries.
        /// </summary>
        public void Dispose()
        {
            if (Options != null)
            {
                for (int i = 0; i < Options.Length; i++)
                {
                    Options[i] = null;
                }
            }

            if (_serverLicenses != null)
            {
                for (int i = 0; i < _serverLicenses.Count;i++ )
                {
                    if (_serverLicenses[i] != null)
                    {
                        _serverLicenses[i].Dispose();
                    }
                    _serverLicenses[i] = null;
                }
            }
        }
        #endregion
    }
}
