/*
 * Backs an SNMP server settings page with bindable properties and keeps a small diagnostic view of
 * the running SNMP server up to date. The constructor copies values from an SNMPConfig into
 * backing fields, the settings setters flag pending changes, and SaveSettings writes those values
 * back. CreateTree builds a fixed OID tree that a virtual tree list shows through the
 * IVirtualTreeListData members. Selecting an OID or opening the server diagnostics sends a request
 * at once and then registers it for repeated polling. HandleDiagnoseInfo receives the polled
 * results, drops any whose request id is not the latest, and routes the rest to UpdateObjectInfo
 * or UpdateServerDiag, which move to the UI thread. GenerateMibFiles asks the server to produce
 * MIB files and then downloads them into a folder the user picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraVerticalGrid.Rows;
using qualelia.CaptureCAM.Controls.ServerConfig;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.ServerConfig.SNMPTree;
using qualelia.View.Utility;
using RenviMex;
using qualelia.CaptureCAM.ServiceReference;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    /// <summary>
    /// Implements IDiagnoseResponseHandler so the server object can call HandleDiagnoseInfo with
    /// polled results, and IVirtualTreeListData so a TreeList can take its root node from here.
    /// </summary>
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class SNMPServerViewModel : BaseBindingObject, IDisposable, TreeList.IVirtualTreeListData, IDiagnoseResponseHandler
    {
        /// <summary>
        /// Wraps one SNMP client entry from the server diagnostics as a bindable row. Address and
        /// MessageCounter are read from the wrapped object on each get, while Protocol and
        /// LastMessage are text cached by UpdateDiag.
        /// </summary>
        [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
        public class QualeliaSnmpDiagClientVM:BaseBindingObject
        {
            /// <summary>
            /// Most recent diagnostic snapshot for this client. When it is null the getters return
            /// empty text and a zero counter.
            /// </summary>
            private CCSnmpDiagClient diag;
            /// <summary>
            /// Cached protocol text built in UpdateDiag from the version value, such as "V1" or
            /// "V1, V2c, V3".
            /// </summary>
            private string protocol;
            /// <summary>
            /// Cached local-time text of the last received message, rebuilt only when UpdateDiag
            /// accepts a new snapshot.
            /// </summary>
            private string lastMessage;

            /// <summary>
            /// Updates the diagnostic.
            /// </summary>
            /// <param name="newDiag">The new diag.</param>
            /// <returns>true if an update happened, false if not.</returns>
            public bool UpdateDiag(CCSnmpDiagClient newDiag)
            {
                // Skips the update when both snapshots exist and every displayed field matches, so
                // the caller can avoid refreshing an unchanged row. If either side is null the
                // comparison is skipped and the method continues, so two nulls in a row still
                // raise change events and return true.
                if (diag != null && newDiag != null &&
                     diag.Address == newDiag.Address &&
                     diag.Version == newDiag.Version &&
                     diag.MessageCount == newDiag.MessageCount &&
                     diag.LastMessageReceived == newDiag.LastMessageReceived)
                {
                    return false;
                }
                // A null snapshot is stored too and clears both cached strings below.
                diag = newDiag;
                if (diag == null)
                {
                    protocol = "";
                    lastMessage = "";
                }
                else
                {
                    // Each case appends a trailing comma, which is removed just below. For V2c the
                    // builder holds "V2c," and the result is "V2c". A version outside the four
                    // cases leaves the builder empty, so Protocol becomes "".
                    StringBuilder sb = new StringBuilder();
                    switch ((QualeliaSnmpProtocolVersions)diag.Version)
                    {
                        case QualeliaSnmpProtocolVersions.V1:
                            sb.Append("V1,");
                            break;
                        case QualeliaSnmpProtocolVersions.V2c:
                            sb.Append("V2c,");
                            break;
                        case QualeliaSnmpProtocolVersions.V3:
                            sb.Append("V3,");
                            break;
                        case QualeliaSnmpProtocolVersions.All:
                            sb.Append("V1, V2c, V3,");
                            break;
                    }
                    if (sb.Length > 0)
                    {
                        // Takes every character except the last, which drops the trailing comma.
                        // "V1, V2c, V3," becomes "V1, V2c, V3".
                        protocol = sb.ToString(0, sb.Length - 1);
                    }
                    else
                    {
                        protocol = "";
                    }
                    // The stored timestamp is converted with ToLocalTime, so it is treated as UTC
                    // and shown in the machine's local time.
                    lastMessage = diag.LastMessageReceived.ToLocalTime().ToString();
                }
               
                // Raises all four properties, including those read straight from diag, because a
                // new snapshot can change any of them.
                RaisePropertyChanged("Address");
                RaisePropertyChanged("Protocol");
                RaisePropertyChanged("MessageCounter");
                RaisePropertyChanged("LastMessage");
                return true;
            }

            public string Address
            {
                get
                {
                    return diag == null ? "" : diag.Address;
                }
            }

            public string Protocol
            {
                get
                {
                    return protocol;
                }
            }

            public UInt32 MessageCounter
            {
                get
                {
                    return diag == null ? 0 : diag.MessageCount;
                }
            }

            public string LastMessage
            {
                get
                {
                    return lastMessage;
                }
            }

            /// <summary>
            /// Returns true if the last message happened less than 10 minutes ago.
            /// </summary>
            /// <returns></returns>
            public bool IsRecentMessage()
            {
                // Subtracts the stored timestamp from UtcNow, so it is read as UTC just as in
                // UpdateDiag. The limit includes the boundary: a message exactly 10.0 minutes old
                // still counts as recent. With no snapshot the result is false.
                return diag != null ? (DateTime.UtcNow - diag.LastMessageReceived).TotalMinutes <= 10 : false;
            }
        }

        /// <summary>
        /// Pairs a code page number with display text for a code page picker. ToString returns the
        /// text so list controls show it.
        /// </summary>
        public class EncodingEntry
        {
            public EncodingEntry(EncodingInfo info)
            {
                // The number goes first. For example, code page 65001 shows as "65001 - " followed
                // by the encoding's display name.
                DisplayName = info.CodePage.ToString() + " - " + info.DisplayName;
                CodePage = info.CodePage;
            }

            public string DisplayName { get; }
            public int CodePage { get; }

            public override string ToString()
            {
                return DisplayName;
            }
        }

        #region Instance variables
        /// <summary>
        /// Profile key under which GenerateMibFiles remembers the last MIB destination folder.
        /// </summary>
        private const string BaseKey = "Software\\qualelia\\garreNix-CAM\\Manager";

        /// <summary>
        /// Source configuration. Its values are copied into backing fields at construction and
        /// written back only through SaveSettings. ConfigReadOnly reads its ReadOnly flag.
        /// </summary>
        private SNMPConfig config;
        /// <summary>
        /// Parent view model. It supplies the live server and the edit mode and is told about
        /// pending changes. Dispose sets it to null, and HasPendingChanges checks for that before
        /// using it.
        /// </summary>
        private ServerConfigViewmodel serverConfig;
        /// <summary>
        /// Root of the OID tree. It is null until CreateTree runs, so the virtual tree returns a
        /// null child before then.
        /// </summary>
        private SNMPTreeNode rootSnmpNode;
        /// <summary>
        /// Server object taken from the parent at construction. Every diagnose request, request
        /// registration and file operation goes through it.
        /// </summary>
        private CCServer server;
        /// <summary>
        /// UI control used to marshal updates onto its thread and to parent dialogs. It is set
        /// through SnmpControl. While it is null, updates run on the calling thread.
        /// </summary>
        private SNMPControl control;
        /// <summary>
        /// Chosen MIB destination folder. GenerateMibFiles sets it before the asynchronous file
        /// listing, and OnFilesLoaded reads it later, so that order must be kept.
        /// </summary>
        private string destDir;
        /// <summary>
        /// Server-side folder holding the generated MIB files. It is set together with destDir and
        /// used when the files are downloaded.
        /// </summary>
        private string mibFolderPath;
        /// <summary>
        /// Full OID of the selected managed object. UpdateObjectInfo drops any object info whose
        /// Oid does not match it.
        /// </summary>
        private string selectedOid;
        /// <summary>
        /// Id of the most recent diagnose request. It starts at -1 and is raised under requestLock
        /// for each new request, so the first request gets 0. HandleDiagnoseInfo drops results that
        /// carry any other id.
        /// </summary>
        private Int32 requestId;
        /// <summary>
        /// Makes the requestId increment and the selectedOid update happen together, so that two
        /// quick selections cannot produce requests with mixed state.
        /// </summary>
        private object requestLock = new object();

        #endregion

        #region Public Properties

        public SNMPControl SnmpControl { set { control = value; } }

        #region Snmp settings
        /// <summary>
        /// Passes the configuration's own read-only flag through for binding.
        /// </summary>
        public bool ConfigReadOnly => config.ReadOnly;

        /// <summary>
        /// The page is read-only when the configuration is read-only or when the parent is not in
        /// edit mode.
        /// </summary>
        [TypeConverter(typeof(BoolInverter))]
        public bool ReadOnly => ConfigReadOnly || !serverConfig.IsEditMode;

        /// <summary>
        /// Each settings property below follows the same pattern. The setter does nothing when the
        /// value is unchanged. Otherwise it stores the value, raises its change event and sets
        /// HasPendingChanges. The constants hold the property names used in those events.
        /// </summary>
        private bool _enabled;
        public const string EnabledPropName = "Enabled";
        [Obfuscation(Exclude = true)]
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged(EnabledPropName);
                    HasPendingChanges = true;
                }
            }
        }

        private Int32 _portNr;
        public const string PortNrPropName = "PortNr";
        [Obfuscation(Exclude = true)]
        public int PortNr
        {
            get { return _portNr; }
            set
            {
                if (_portNr != value)
                {
                    _portNr = value;
                    RaisePropertyChanged(PortNrPropName);
                    HasPendingChanges = true;
                }
            }
        }

        private string _communityString;
        public const string CommunityStringPropName = "CommunityString";
        [Obfuscation(Exclude = true)]
        public string CommunityString
        {
            get { return _communityString; }
            set
            {
                if (_communityString != value)
                {
                    _communityString = value;
                    RaisePropertyChanged(CommunityStringPropName);
                    HasPendingChanges = true;
                }
            }
        }

        private Int32 _authenticationAlgo;
        public const string AuthenticationAlgoName = "AuthenticationAlgo";
        [Obfuscation(Exclude = true)]
        public int AuthenticationAlgo
        {
            get { return _authenticationAlgo; }
            set
            {
                if (_authenticationAlgo != value)
                {
                    _authenticationAlgo = value;
                    RaisePropertyChanged(AuthenticationAlgoName);
                    HasPendingChanges = true;
                }
            }
        }

        private Int32 _encryptionAlgo;
        public const string EncryptionAlgoName = "EncryptionAlgo";
        [Obfuscation(Exclude = true)]
        public int EncryptionAlgo
        {
            get { return _encryptionAlgo; }
            set
            {
                if (_encryptionAlgo != value)
                {
                    _encryptionAlgo = value;
                    RaisePropertyChanged(EncryptionAlgoName);
                    HasPendingChanges = true;
                }
            }
        }

        private string _encryptionKey;
        public const string EncryptionKeyName = "EncryptionKey";
        [Obfuscation(Exclude = true)]
        public string EncryptionKey
        {
            get { return _encryptionKey; }
            set
            {
                if (_encryptionKey != value)
                {
                    _encryptionKey = value;
                    RaisePropertyChanged(EncryptionKeyName);
                    HasPendingChanges = true;
                }
            }
        }

        private string _password;
        public const string PasswordPropName = "Password";
        [Obfuscation(Exclude = true)]
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged(PasswordPropName);
                    HasPendingChanges = true;
                }
            }
        }

        private string _username;
        public const string UsernamePropName = "Username";
        [Obfuscation(Exclude = true)]
        public string Username
        {
            get { return _username; }
            set
            {
                if (_username != value)
                {
                    _username = value;
                    RaisePropertyChanged(UsernamePropName);
                    HasPendingChanges = true;
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor from every encoding the system reports. The CodePage
        /// property looks up its value here.
        /// </summary>
        public EncodingEntry[] EncodingEntries;
        private Int32 _codePage;
        public const string CodePagePropName = "CodePage";

        /// <summary>
        /// Exposes the stored code page number as an entry for the picker. The getter returns null
        /// when the number is not among the installed encodings.
        /// </summary>
        public EncodingEntry CodePage
        {
            get
            {
                return EncodingEntries.FirstOrDefault(e => e.CodePage == _codePage);
            }
            set
            {
                // Only the entry's number is compared and stored, so a different entry object with
                // the same code page counts as no change.
                if (_codePage != value.CodePage)
                {
                    _codePage = value.CodePage;
                    RaisePropertyChanged(CodePagePropName);
                    HasPendingChanges = true;
                }
            }
        }
        #endregion

        private Boolean _hasPendingChanges;
        public const string HasPendingChangesPropName = "HasPendingChanges";
        /// <summary>
        /// Raised by every settings setter. A real change also makes the parent rebuild its
        /// configuration tree, so pending edits show there.
        /// </summary>
        public bool HasPendingChanges
        {
            get { return _hasPendingChanges; }
            set
            {
                if (_hasPendingChanges != value)
                {
                    _hasPendingChanges = value;
                    RaisePropertyChanged(HasPendingChangesPropName);
                    // Dispose clears serverConfig, so this check lets the flag change after
                    // disposal without a null dereference.
                    if (serverConfig != null)
                    {
                        serverConfig.UpdateConfigTree();
                    }
                }
            }
        }

        #region SnmpTestClient Properties
        /// <summary>
        /// Properties for the SNMP test client and diagnostics panel. Their setters raise change
        /// events but do not set HasPendingChanges, because they show server state and are not
        /// saved settings.
        /// </summary>
        private string _snmpOid;
        public const string SnmpOidPropName = "SnmpOid";
        public string SnmpOid
        {
            get { return _snmpOid; }
            set
            {
                if (_snmpOid != value)
                {
                    _snmpOid = value;
                    RaisePropertyChanged(SnmpOidPropName);
                }
            }
        }

        private string _mibName;
        public const string MibNamePropName = "MibName";
        public string MibName
        {
            get { return _mibName; }
            set
            {
                if (_mibName != value)
                {
                    _mibName = value;
                    RaisePropertyChanged(MibNamePropName);
                }
            }
        }

        private string _mibType;
        public const string MibTypePropName = "MibType";
        public string MibType
        {
            get { return _mibType; }
            set
            {
                if (_mibType != value)
                {
                    _mibType = value;
                    RaisePropertyChanged(MibTypePropName);
                }
            }
        }

        private string _snmpValue;
        public const string SnmpValuePropName = "SnmpValue";
        public string SnmpValue
        {
            get { return _snmpValue; }
            set
            {
                if (_snmpValue != value)
                {
                    _snmpValue = value;
                    RaisePropertyChanged(SnmpValuePropName);
                }
            }
        }

        private string _status;
        public const string StatusPropName = "Status";
        public string Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged(StatusPropName);
                }
            }
        }

        private Color _statusColor;
        public const string StatusColorPropName = "StatusColor";
        public Color StatusColor
        {
            get { return _statusColor; }
            set
            {
                if (_statusColor != value)
                {
                    _statusColor = value;
                    RaisePropertyChanged(StatusColorPropName);
                }
            }
        }

        private string _engineId;
        public string EngineID
        {
            get { return _engineId; }
            set
            {
                if (_engineId != value)
                {
                    _engineId = value;
                    RaisePropertyChanged("EngineID");
                }
            }
        }

        /// <summary>
        /// Kept for the whole life of the view model. UpdateServerDiag clears it, refills it or
        /// updates it in place, and never replaces the list object itself.
        /// </summary>
        private readonly BindingList<QualeliaSnmpDiagClientVM> _clientVMs; //avoids recreating the ClientVMs every time...
                                                                    //user opens layout, minimizes window, maximizes, moves layout -> 
                                                                    //each time entire list is recreated and user designed layout gets lost.
        public BindingList<QualeliaSnmpDiagClientVM> ClientVMs => _clientVMs;

        #endregion

        #endregion

        #region Construction and Destruction
        /// <summary>
        /// A missing parent is rejected outright, because the live server and edit mode come from
        /// it. A missing SNMPConfig is replaced by a new default one.
        /// </summary>
        public SNMPServerViewModel(SNMPConfig snmpConfig, ServerConfigViewmodel configVm)
        {
            if (configVm == null)
                throw new Exception("Unreferenced ServerConfigViewmodel passed");

            serverConfig = configVm;

            if (snmpConfig == null)
                config = new SNMPConfig();
            else
                config = snmpConfig;

            server = configVm.LiveServerVm;

            // Builds one picker entry per encoding the system reports, in the order GetEncodings
            // returns them.
            var enc = Encoding.GetEncodings();
            EncodingEntries = new EncodingEntry[enc.Length];
            for (int i = 0; i < enc.Length; i++)
                EncodingEntries[i] = new EncodingEntry(enc[i]);

            _clientVMs = new BindingList<QualeliaSnmpDiagClientVM>();
            selectedOid = "";//empty string means the fitting manager object was unselected.
            // Starts below zero so the first request, which increments before use, gets id 0.
            requestId = -1;
            // Writes the backing fields directly rather than through the properties, so loading
            // raises no change events and does not set HasPendingChanges. The algorithm enums are
            // stored as ints and cast back in SaveSettings.
            _enabled = config.Enabled;
            _portNr = config.PortNr;
            _codePage = config.CodePage;
            _communityString = config.CommunityString;
            _encryptionAlgo = (int)config.V3_User.EncrAlgorithm;
            _authenticationAlgo = (int)config.V3_User.AuthAlgorithm;
            _username = config.V3_User.Username;
            _password = config.V3_User.Password;
            _encryptionKey = config.V3_User.EncryptionKey;

        }

        /// <summary>
        /// Copies the edited values into the given config, not into the one passed to the
        /// constructor. A null config is ignored. HasPendingChanges is left unchanged here.
        /// </summary>
        public void SaveSettings(SNMPConfig config)
        {
            if (config == null)
                return;
            config.Enabled = _enabled;
            config.PortNr = _portNr;
            config.CodePage = _codePage;
            config.CommunityString = _communityString;
            config.V3_User.EncrAlgorithm = (QualeliaSnmpEncryptionAlgorithm)_encryptionAlgo;
            config.V3_User.AuthAlgorithm = (QualeliaSnmpAuthenticationAlgorithm)_authenticationAlgo;
            config.V3_User.Username = _username;
            config.V3_User.Password = _password;
            config.V3_User.EncryptionKey = _encryptionKey;
        }

        /// <summary>
        /// Removes this handler's polled requests from the server first so no further results
        /// arrive. It then drops the parent and control references and disposes the tree if one was
        /// built.
        /// </summary>
        public void Dispose()
        {
            server.ClearRequests(this);
            serverConfig = null;
            control = null;
            rootSnmpNode?.Dispose();
        }
        #endregion

        #region Other methods
        /// <summary>
        /// Builds the fixed tree of managed objects shown in the virtual tree. The root is named
        /// and keyed by the base OID. Library and general-product nodes take their sub-ids from the
        /// SNMP helper's OID properties, while the product-specific branch uses literal sub-ids.
        /// Calling it again replaces rootSnmpNode with a new tree.
        /// </summary>
        public void CreateTree()
        {
            // The helper is used only to read OID sub-ids and is disposed once the tree is built.
            using (QualeliaSnmp snmp = new QualeliaSnmp(QualeliaSnmpProductId.GarreNix))
            {
                rootSnmpNode = new SNMPTreeNode(SnmpCapture.BaseOid.ToString(), "", SNMPTreeNodeTypes.Folder)
                {
                    Oid = SnmpCapture.BaseOid.ToString()
                };

                // GetLeastSignificantSubId takes the last number of each helper OID, and
                // CreateNode appends it to the parent's Oid. This rebuilds the full OID under the
                // root.
                var renviMexrary = this.CreateNode(rootSnmpNode, snmp.OidRenviMex.GetLeastSignificantSubId(),
                    "Library", SNMPTreeNodeTypes.Folder);
                this.CreateNode(renviMexrary, snmp.OidRenviMexName.GetLeastSignificantSubId(), "Name", SNMPTreeNodeTypes.Item);
                this.CreateNode(renviMexrary, snmp.OidRenviMexVersion.GetLeastSignificantSubId(), "Version", SNMPTreeNodeTypes.Item);
                this.CreateNode(renviMexrary, snmp.OidQualeliaSnmpHostname.GetLeastSignificantSubId(), "Host name", SNMPTreeNodeTypes.Item);
                this.CreateNode(renviMexrary, snmp.OidQualeliaSnmpSystemTime.GetLeastSignificantSubId(), "System time", SNMPTreeNodeTypes.Item);

                //
                // qualelia product
                //
                var qualeliaProduct = CreateNode(rootSnmpNode, 6, "garreNix", SNMPTreeNodeTypes.Folder);
                var qualeliaProductGeneral = CreateNode(qualeliaProduct, snmp.OidQualeliaProductGeneral.GetLeastSignificantSubId(), "General", SNMPTreeNodeTypes.Folder);
                this.CreateNode(qualeliaProductGeneral, snmp.OidQualeliaProductGeneralTitle.GetLeastSignificantSubId(), "Title", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneral, snmp.OidQualeliaProductGeneralVersion.GetLeastSignificantSubId(), "Version", SNMPTreeNodeTypes.Item);
                var qualeliaProductGeneralLicensing = CreateNode(qualeliaProductGeneral, snmp.OidQualeliaProductGeneralLicensing.GetLeastSignificantSubId(), "Licensing", SNMPTreeNodeTypes.Folder);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingIsValid.GetLeastSignificantSubId(), "Is valid", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingSn.GetLeastSignificantSubId(), "Serial number", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingHwId.GetLeastSignificantSubId(), "Hardware ID", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingType.GetLeastSignificantSubId(), "Dongle type", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingCustomer.GetLeastSignificantSubId(), "Customer", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingTimeLimit.GetLeastSignificantSubId(), "Time limit", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingDemoTimeLimit.GetLeastSignificantSubId(), "Demo time limit", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingSoftwareBuildDate.GetLeastSignificantSubId(), "Required EUP date", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingEupDate.GetLeastSignificantSubId(), "EUP date", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingEupGracePeriod.GetLeastSignificantSubId(), "EUP trial period", SNMPTreeNodeTypes.Item);
                this.CreateNode(qualeliaProductGeneralLicensing, snmp.OidQualeliaProductGeneralLicensingEupGracePeriodActive.GetLeastSignificantSubId(), "Is EUP trial period active", SNMPTreeNodeTypes.Item);

                // The product branch below mirrors status, license, camera table and connection
                // objects with fixed sub-ids numbered from 1 within each folder.
                var garreNixCam = CreateNode(qualeliaProduct, snmp.OidQualeliaProductSpecific.GetLeastSignificantSubId(), "Product", SNMPTreeNodeTypes.Folder);
                var garreNixCamStatus = CreateNode(garreNixCam, 1, "Status", SNMPTreeNodeTypes.Folder);
                this.CreateNode(garreNixCamStatus, 1, "Is recording", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamStatus, 2, "Panic mode", SNMPTreeNodeTypes.Item);
                var garreNixCamLicense = CreateNode(garreNixCam, 2, "License", SNMPTreeNodeTypes.Folder);
                this.CreateNode(garreNixCamLicense, 1, "Licensed framerate", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 2, "Current framerate", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 3, "Licensed live streams", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 4, "Current live streams", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 5, "Licensed recording cameras", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 6, "Current recording cameras", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 7, "Licensed virtual cameras", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 8, "Current virtual cameras", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 9, "Licensed display-only cameras", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 10, "Current display-only cameras", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 11, "Licensed qualeliaPDA connections", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 12, "Current qualeliaPDA connections", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 13, "GigE license", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 14, "Used GigE license", SNMPTreeNodeTypes.Item);
                this.CreateNode(garreNixCamLicense, 15, "Has RTSP server license", SNMPTreeNodeTypes.Item);
                // Marked as a Table node. Its "Columns" folder at sub-id 1 lists the column
                // objects numbered 1 to 15.
                var garreNixCamCameraTable = CreateNode(garreNixCam, 3, "Cameras table", SNMPTreeNodeTypes.Table);
                var columns = CreateNode(garreNixCamCameraTable, 1, "Columns", SNMPTreeNodeTypes.Folder);
                this.CreateNode(columns, 1, "Name", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 2, "Status", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 3, "Timestamp of oldest video", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 4, "Timestamp of newest video", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 5, "Total recorded video", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 6, "Width", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 7, "Height", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 8, "Current framerate", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 9, "Minimum framerate", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 10, "Maximum framerate", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 11, "Average framerate", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 12, "Current bitrate", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 13, "Minimum bitrate", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 14, "Maximum bitrate", SNMPTreeNodeTypes.Item);
                this.CreateNode(columns, 15, "Average bitrate", SNMPTreeNodeTypes.Item);
                var garreNixCamConnections = CreateNode(garreNixCam, 4, "Connections", SNMPTreeNodeTypes.Folder);
                CreateNode(garreNixCamConnections, 1, "Total connections", SNMPTreeNodeTypes.Item);
                CreateNode(garreNixCamConnections, 2, "Total live connections", SNMPTreeNodeTypes.Item);
                CreateNode(garreNixCamConnections, 3, "Total replay connections", SNMPTreeNodeTypes.Item);
                CreateNode(garreNixCamConnections, 4, "Total qualeliaPDA connections", SNMPTreeNodeTypes.Item);
                CreateNode(garreNixCamConnections, 5, "Total throughput", SNMPTreeNodeTypes.Item);
            }
        }

        /// <summary>
        /// Creates a child, sets its full OID and attaches it to the parent. The node is named by
        /// the relative sub-id, while its Oid joins the parent's Oid and the sub-id with a dot. For
        /// example, a parent Oid of "1.2" and relOid 3 give "1.2.3".
        /// </summary>
        private ISNMPTreeNode CreateNode(ISNMPTreeNode parentNode, uint relOid, string name, SNMPTreeNodeTypes type)
        {
            var newNode = new SNMPTreeNode(System.Convert.ToString(relOid), name, type)
            {
                Oid = $"{parentNode.Oid}.{relOid}"
            };
            // The child is added to the parent's list in call order, so the tree shows children in
            // the order CreateTree creates them.
            parentNode.Children.Add(newNode);

            return newNode;
        }


        /// <summary>
        /// Sends a request to the server to update the diagnose info on the specific object
        /// </summary>
        /// <param name="fullOid">The full OID to the manage object.</param>
        public async void ConfigureProviderForObjectInfo(string fullOid)
        {
            // req stays null when fullOid is empty. Nothing is requested then, and existing
            // polling for this handler is cleared below. selectedOid and the displayed values are
            // left as they were.
            DiagnoseRequest req = null;
            if (!string.IsNullOrEmpty(fullOid))
            {
                // Records the selection and takes a new request id together, so later results for
                // the previous OID or id are dropped by HandleDiagnoseInfo and UpdateObjectInfo.
                lock (requestLock)
                {
                    selectedOid = fullOid;
                    ++requestId;
                    req = new DiagnoseRequest(CCDiagnoseType.SnmpObjectInfo, requestId) {Extra = fullOid};
                }

                // Makes one immediate request so the panel fills without waiting for the first
                // poll. An empty or missing result passes null on, which clears the displayed
                // fields.
                var diags = await server.DoRequest(req);
                QualeliaSnmpObjectInfo objectInfo = null;
                if (diags != null && diags.Count > 0)
                {
                    objectInfo = diags[0] as QualeliaSnmpObjectInfo;
                }
                UpdateObjectInfo(objectInfo);
            }

            // After the first answer, registers the same request, with its id, for repeated
            // polling with interval argument 1000. The results come back through
            // HandleDiagnoseInfo.
            if (req != null)
            {
                server.SetRequests(new [] { req }, 1 * 1000, this);
            }
            else
            {
                server.ClearRequests(this);
            }
        }

        /// <summary>
        /// Sends a request to the server to update the diagnose info on the snmp server
        /// </summary>
        public async void ConfigureProviderForSnmpDiag()
        {
            // Takes a new request id under the lock. This makes any pending object-info results
            // stale, because HandleDiagnoseInfo compares against this id.
            DiagnoseRequest req;
            lock (requestLock)
            {
                ++requestId;
                req = new DiagnoseRequest(CCDiagnoseType.SnmpDiag, requestId);
            }

            // One immediate request fills the status panel. A missing or wrongly typed result
            // leaves the current display as it is, instead of clearing it as a null passed to
            // UpdateServerDiag would.
            var diags = await server.DoRequest(req);
            CCSnmpDiag diag = null;
            if (diags != null && diags.Count > 0)
            {
                diag = diags[0] as CCSnmpDiag;
            }

            if (diag != null)
            {
                UpdateServerDiag(diag);
            }

            if (req != null)
            {
                server.SetRequests(new[] {req}, 1 * 1000, this);
            }
            else
            {
                server.ClearRequests(this);
            }
        }

        /// <summary>
        /// Callback for polled results. The server name is not used. Only the first element of the
        /// result list is looked at.
        /// </summary>
        public void HandleDiagnoseInfo(string serverName, int requestId, List<object> res)
        {
            // Results from any request except the latest are dropped. For example, after selecting
            // OID A (id 0) and then OID B (id 1), a late result for id 0 does nothing.
            if (this.requestId != requestId)
            {
                return; //oudated request
            }
            if (res != null && res.Count > 0)
            {
                var diag = res[0];
                if (diag != null)
                {
                    // Matches exact runtime types with GetType, so a subclass of either type is
                    // ignored.
                    if (diag.GetType() == typeof(QualeliaSnmpObjectInfo))
                    {
                        UpdateObjectInfo(diag as QualeliaSnmpObjectInfo);
                    } else if (diag.GetType() == typeof(CCSnmpDiag))
                    {
                        UpdateServerDiag(diag as CCSnmpDiag);
                    }
                }
            }

        }

        /// <summary>
        /// Shows one managed object's details in the test-client properties. A null argument clears
        /// them to empty strings.
        /// </summary>
        public void UpdateObjectInfo(QualeliaSnmpObjectInfo objectInfo)
        {
            // The OID check runs before moving to the UI thread, so stale info is dropped without
            // a thread hop.
            if (objectInfo != null && objectInfo.Oid != selectedOid)
            {
                return;//outdated object info ignored
            }
            // BeginInvoke posts the same call to the control's thread and returns without waiting.
            // The posted call runs the OID check again before it sets properties.
            if (control != null && control.InvokeRequired)
            {
                control.BeginInvoke(new Action<QualeliaSnmpObjectInfo>(UpdateObjectInfo), objectInfo);
                return;
            }

            // Each field falls back to an empty string when the object or the value is null, so
            // the bound editors never receive null.
            SnmpOid = objectInfo?.Oid?.ToString() ?? "";
            SnmpValue = objectInfo?.Value?.ToString() ?? "";
            MibName = objectInfo?.MibName ?? "";
            MibType = objectInfo?.MibDataType ?? "";
        }

        /// <summary>
        /// Refreshes the server status, engine id and client rows from one diagnostic snapshot. It
        /// runs on the control's thread when a control is set.
        /// </summary>
        public void UpdateServerDiag(CCSnmpDiag snmpDiag)
        {
            if (control != null && control.InvokeRequired)
            {
                control.BeginInvoke(new Action<CCSnmpDiag>(UpdateServerDiag), snmpDiag);
                return;
            }

            // A null snapshot resets the panel to its neutral state: no text, light gray status
            // and no client rows.
            if (snmpDiag == null)
            {
                Status = "";
                StatusColor = Color.LightGray;
                EngineID = string.Empty;
                if (ClientVMs.Count > 0)
                {
                    ClientVMs.Clear();
                }
                return;
            }

            // Three states are possible. A running server shows the OK text with its port in lime.
            // A stopped server without an error shows the disabled text in light gray. A stopped
            // server with an error shows that error text in red.
            if (snmpDiag.IsRunning)
            {
                Status = string.Format(Properties.Resources.SnmpServerOk, snmpDiag.PortNr);
                StatusColor = Color.Lime;
            }
            else if (string.IsNullOrEmpty(snmpDiag.ErrorMsg))
            {
                Status = Properties.Resources.SnmpServerDisabled;
                StatusColor = Color.LightGray;
            }
            else
            {
                Status = snmpDiag.ErrorMsg;
                StatusColor = Color.Red;
            }

            // Turns the engine id bytes into uppercase hex pairs separated by spaces. For example,
            // bytes 0x0A and 0xFF become "0A FF". A null or empty id shows as an empty string.
            if (snmpDiag.EngineID != null && snmpDiag.EngineID.Length > 0)
            {
                var bytes = snmpDiag.EngineID;
                // Three characters per byte cover two hex digits and a separator, which is one
                // more than needed.
                StringBuilder sb = new StringBuilder(bytes.Length * 3);
                foreach (var b in bytes)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" ");
                    }
                    sb.Append(b.ToString("X2"));
                }
                EngineID = sb.ToString();
            }
            else
            {
                EngineID = string.Empty;
            }

            // When the number of clients changes, the list is rebuilt. When it stays the same,
            // rows are updated in place, so an unchanged client list keeps the grid's rows and
            // layout.
            if (snmpDiag.Clients == null)
            {
                if (ClientVMs.Count > 0)
                {
                    ClientVMs.Clear();
                }
            } else if (ClientVMs.Count != snmpDiag.Clients.Count)
            {
                // AddNew creates a row with the default constructor and EndNew commits it, and the
                // snapshot is applied in between. Rows are matched to clients by position.
                ClientVMs.Clear();
                foreach (var cl in snmpDiag.Clients)
                {
                    QualeliaSnmpDiagClientVM clientVM = ClientVMs.AddNew();
                    clientVM.UpdateDiag(cl);
                    ClientVMs.EndNew(ClientVMs.IndexOf(clientVM));
                }
            }
            else
            {
                // Updates by index and resets only those rows where UpdateDiag reports a change,
                // so unchanged rows send no list notifications.
                for (int c = 0; c < ClientVMs.Count; c++)
                {
                    if (ClientVMs[c].UpdateDiag(snmpDiag.Clients[c]))
                    {
                        ClientVMs.ResetItem(c);
                    }
                }
            }

        }

        /// <summary>
        /// Sends a one-time reset request with id -1 and does not look at the result. Polling is
        /// not changed.
        /// </summary>
        public async void ResetSnmpServerDiag()
        {
            await server.DoRequest(new DiagnoseRequest(CCDiagnoseType.SnmpReset, -1));
        }

        /// <summary>
        /// Runs the MIB export in this order: check the server capability, check that SNMP is
        /// running, ask for a destination, have the server generate the files, then list them for
        /// download. Any failure along the way ends up in the catch, which shows an error form.
        /// </summary>
        public async void GenerateMibFiles()
        {
            // Capabilities[0] is the flag checked for MIB generation support. A null array also
            // counts as unsupported.
            try
            {
                //first check if this part of the server can generate mib files...
                if (server.Capabilities == null || !server.Capabilities[0])
                {
                    // When the server version can be loaded, the message names major.minor.
                    // Otherwise it uses a generic sentence.
                    string msg = "MIB file generation ";
                    int major, minor, patch;
                    if (server.ServerVersionLoaded && server.GetVersion(true, CancellationToken.None, out major, out minor, out patch))
                    {
                        msg += $" functionality is not available for server version {major}.{minor}";
                    }
                    else
                    {
                        msg += " functionality is not available for this server version.";
                    }
                    throw new Exception(msg);
                }

                // Asks the server for its SNMP running state. An empty or missing string result
                // aborts with the not-running message.
                var diags = await server.DoRequest(new DiagnoseRequest(CCDiagnoseType.SnmpIsRunning, -1));
                string isRunningError = null;
                if (diags != null && diags.Count > 0)
                {
                    isRunningError = diags[0] as string;
                }
                if (string.IsNullOrEmpty(isRunningError))
                {
                    throw new Exception(Properties.Resources.MibErrorSnmpNotRunning);
                }

                //ask destination
                Profiler prof = new Profiler(BaseKey);
                // Opens the folder dialog at the last used destination. A new choice is saved back
                // only after the user confirms, and cancelling ends the export without an error.
                destDir = prof.ReadProfileString("SNMPManager", "MIBDestinationPath", "");
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    if (!string.IsNullOrEmpty(destDir))
                    {
                        dlg.SelectedPath = destDir;
                    }
                    dlg.Description = "Select the folder where the MIB files should be created.";
                    dlg.ShowNewFolderButton = true;
                    if (dlg.ShowDialog(control) != DialogResult.OK)
                    {
                        return;
                    }
                    destDir = dlg.SelectedPath;
                    prof.WriteProfileString("SNMPManager", "MIBDestinationPath", destDir);
                }

                // Creates the chosen folder if it does not exist yet, for example when a path
                // saved in the profile has since been removed.
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }


                // Keeps the wait cursor during generation, which can take a while. No result is
                // treated as a lost connection, and a non-empty Error string is raised as the
                // failure.
                using (var wc = new WaitCursor())
                {
                    diags = await server.DoRequest(new DiagnoseRequest(CCDiagnoseType.SnmpGenerateMibFiles, -1));
                    CCSnmpMibFiles mibfiles = null;
                    if (diags != null && diags.Count > 0)
                    {
                        mibfiles = diags[0] as CCSnmpMibFiles;
                    }
                    if (mibfiles == null)
                    {
                        throw new Exception("Failed to create MIB files: Connection lost");
                    }
                    if (!string.IsNullOrEmpty(mibfiles.Error))
                    {
                        throw new Exception(mibfiles.Error);
                    }

                    // The listing filter keeps the extension of the first generated file. For
                    // example, a first file ".../X-MIB.txt" gives the filter "*-MIB.txt".
                    var filter = "*-MIB" + Path.GetExtension(mibfiles.Files[0]);
                    // Cuts the file name off the first path and keeps the folder with its trailing
                    // separator. "dir/X-MIB.txt" gives "dir/". The value is stored in
                    // mibFolderPath for the downloader.
                    var folderPath = mibFolderPath = mibfiles.Files[0].Substring(0, mibfiles.Files[0].Length - Path.GetFileName(mibfiles.Files[0]).Length);
                    // The listing finishes asynchronously, and OnFilesLoaded receives the result.
                    // The wait cursor is disposed once the call returns, not when the listing
                    // completes.
                    server.GetFilesInFolderAsync(folderPath, filter, OnFilesLoaded);
                }
            }
            catch (Exception ex)
            {
                // Every failure above, including capability, running and generation errors, is
                // shown through a single error form with the MIB generation title.
                ex.HandleWithErrorForm(Properties.Resources.SNMP_Error_GenerateMIB, "SNMPServerViewModel GenerateMibFiles");
            }
        }

        /// <summary>
        /// Receives the server's file listing. It downloads the files into destDir, taken from
        /// mibFolderPath on the server, and can then open the local folder. control must be set,
        /// because it parents both dialogs.
        /// </summary>
        void OnFilesLoaded(string filter, List<ServerFileInfo> files)
        {
            var mibFiles = new StringBuilder();
            foreach (var f in files)
            {
                mibFiles.AppendLine(f.FileName);
            }

            // An empty listing shows a file-not-found message instead of the downloader.
            if (files.Count > 0)
            {
                // The downloader dialog gets the whole listing at once. The confirmation below is
                // shown only when the dialog returns OK.
                using (FilesDownloader fd = new FilesDownloader(server, files.ToArray(), destDir, mibFolderPath))
                {
                    if (fd.ShowDialog() == DialogResult.OK)
                    {
                        // The resource text holds literal "\r\n" sequences, which are replaced
                        // with real line breaks before the file names are inserted as its format
                        // argument.
                        var res = DialogForm.ShowYesNo(control.FindForm(), string.Format(Properties.Resources.MIBFilesCreated.Replace("\\r\\n", "\r\n"),
                            mibFiles), false, false);
                        if (res == ExtendedDialogResult.Yes)
                        {
                            // Process.Start on a folder path opens it in the system shell.
                            System.Diagnostics.Process.Start(destDir);
                        }
                    }
                }
            }
            else
            {
                // Reports that the filter matched no generated files on the server.
                DialogForm.ShowMessage(control.FindForm(), Properties.Resources.FileNotFound, true);
            }
        }

        #endregion

        #region IVirtualTreeListData Members

        /// <summary>
        /// Gives the tree list a single top-level child, the root built by CreateTree. The tree
        /// itself provides the nodes below it.
        /// </summary>
        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = new List<TreeList.IVirtualTreeListData> {rootSnmpNode};
        }

        /// <summary>
        /// This object has no cell values of its own, so every cell it is asked for gets null.
        /// </summary>
        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            info.CellData = null;
        }

        /// <summary>
        /// Cancels every edit, which keeps the tree read-only from the tree list's side.
        /// </summary>
        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            info.Cancel = true;
        }

        #endregion
    }
}
