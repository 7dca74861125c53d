using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Pipeline;
using Lextm.SharpSnmpLib.Security;
using Microsoft.Win32;

namespace RenviMex
{
    /// <summary>
    /// A library to publish qualelia SNMP data
    /// </summary>
    public class QualeliaSnmp : IDisposable
    {
        private readonly QualeliaSnmpObjectStore _shStore = new QualeliaSnmpObjectStore();
        private SnmpEngine _shEngine;
        private QualeliaSnmpProtocolVersions _protocolVersions = QualeliaSnmpProtocolVersions.All;
        private bool _connectionUseIPv4 = true;
        private bool _connectionUseIPv6 = true;
        /// <summary>
        /// By default this holds the IPv4 and IPv6 wildcard addresses, both on DefaultLocalPort.
        /// </summary>
        private readonly List<IPEndPoint> _endPointsToListen;
        /// <summary>
        /// Filled only by RecalcActiveEndPoints, so it stays empty until the first start or the
        /// first change to the endpoint or IP settings.
        /// </summary>
        private readonly List<IPEndPoint> _activeEndPoints = new List<IPEndPoint>();
        /// <summary>
        /// Used until SetSecurityForV1AndV2 replaces the whole list.
        /// </summary>
        private readonly List<string> _securityCommunityList = new List<string> {"public"};

        /// <summary>
        /// Used until SetSecurityForV3 replaces the whole list.
        /// </summary>
        private readonly List<QualeliaSnmpUserAccount> _securityUserList = new List<QualeliaSnmpUserAccount>{
            new QualeliaSnmpUserAccount(username: @"public", 
                                   password: @"12345678",
                                   authAlg: QualeliaSnmpAuthenticationAlgorithm.Md5,
                                   encryptionKey: @"12345678", 
                                   encrAlg: QualeliaSnmpEncryptionAlgorithm.Des)  
        };
        private readonly DateTime _startTime;
        private readonly QualeliaSnmpDiag _snmpDiag = new QualeliaSnmpDiag();
        private Encoding _encoding;
        private byte[] _engineId;
        private readonly Dictionary<QualeliaSnmpValueType, QualeliaSnmpEnumDataTypeEntry> _registeredEnums = new Dictionary<QualeliaSnmpValueType, QualeliaSnmpEnumDataTypeEntry>();
        /// <summary>
        /// Codes are handed out by pre-increment, so the first registered enum type gets 1001. This
        /// also keeps every code inside IsInEnumRegion.
        /// </summary>
        private int _registeredEnumCounter = 1000;
        private readonly Dictionary<QualeliaSnmpOid, QualeliaSnmpTable> _tables = new Dictionary<QualeliaSnmpOid, QualeliaSnmpTable>();
        private readonly Dictionary<QualeliaSnmpOid, QualeliaSnmpOidMetadata> _oidMetadataDict = 
            new Dictionary<QualeliaSnmpOid, QualeliaSnmpOidMetadata>();

        public QualeliaSnmpProductId QualeliaProductId { get; }

        public bool WantToStart { get; private set; }

        public int DefaultLocalPort { get; }

        public string ConnectionHostName { get; }

        public Action<string> Logger { get; set; }

        public bool LoggingMessageReceivedEnabled { get; set; }

        /// <summary>
        /// Setting this changes the library-wide OctetString.DefaultEncoding, not just this
        /// agent's.
        /// </summary>
        public Encoding Encoding
        {
            get => _encoding;
            set
            {
                _encoding = value;
                OctetString.DefaultEncoding = value;
            }
        }

        public QualeliaSnmpOid OidMib2System { get; }
        public QualeliaSnmpOid OidMib2SystemDescr { get; }
        public QualeliaSnmpOid OidMib2SystemObjectId { get; }
        public QualeliaSnmpOid OidMib2SystemUpTime { get; }
        public QualeliaSnmpOid OidMib2SystemContact { get; }
        public QualeliaSnmpOid OidMib2SystemName { get; }
        public QualeliaSnmpOid OidMib2SystemLocation { get; }
        public QualeliaSnmpOid OidQualeliaRoot { get; }
        public QualeliaSnmpOid OidRenviMex { get; }
        public QualeliaSnmpOid OidRenviMexName { get; }
        public QualeliaSnmpOid OidRenviMexVersion { get; }
        public QualeliaSnmpOid OidQualeliaSnmpHostname { get; }
        public QualeliaSnmpOid OidQualeliaSnmpSystemTime { get; }
        public QualeliaSnmpOid OidQualeliaProduct { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneral { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralTitle { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralVersion { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensing { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingIsValid { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingSn { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingHwId { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingType { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingCustomer { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingTimeLimit { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingDemoTimeLimit { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingSoftwareBuildDate { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingEupDate { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingEupGracePeriod { get; }
        public QualeliaSnmpOid OidQualeliaProductGeneralLicensingEupGracePeriodActive { get; }
        public QualeliaSnmpOid OidQualeliaProductSpecific { get; }

        public List<QualeliaSnmpOid> GetListOfAllOids()
        {
            return _shStore.GetListOfAllOids();
        }

        internal List<QualeliaSnmpObjectBase> GetListOfAllObjects()
        {
            return _shStore.GetListOfAllObjects();
        }

        public List<QualeliaSnmpNotificationBase> NotificationList { get; } = new List<QualeliaSnmpNotificationBase>();

        public QualeliaSnmpDosProtection DosProtectionExternal { get; } =
            new QualeliaSnmpDosProtection(100, TimeSpan.FromMilliseconds(1000), TimeSpan.FromSeconds(10));

        public QualeliaSnmpDosProtection DosProtectionInternal { get; } =
            new QualeliaSnmpDosProtection(100, TimeSpan.FromMilliseconds(500), TimeSpan.FromSeconds(10));

        /// <summary>
        /// Creates a new instance of the qualelia SNMP library, but it is not ready yet to syspend and serve SNMP.
        /// </summary>
        /// <param name="productId">qualelia product owner ID.</param>
        /// <remarks>
        /// You have to call Start() to run the SNMP agent
        /// To shutdown SNMP, call Stop()
        /// </remarks>
        public QualeliaSnmp(QualeliaSnmpProductId productId)
        {
            QualeliaProductId = productId;
            // Each product gets its own UDP port, offset from DefaultLocalPortBase (1611) by the
            // product ID. Product 1 listens on 1611 and product 3 on 1613, so two products on one
            // host do not collide.
            DefaultLocalPort = DefaultLocalPortBase + ((int) productId - 1);
            _endPointsToListen = new List<IPEndPoint>
            {
	            new IPEndPoint(IPAddress.Any, DefaultLocalPort),
	            new IPEndPoint(IPAddress.IPv6Any, DefaultLocalPort)
            };

            try
            {
                ConnectionHostName = Dns.GetHostName();
            }
            catch
            {
                ConnectionHostName = "";
            }

            // The setter also changes OctetString.DefaultEncoding, which is static. This affects
            // every OctetString in the process, including those of other instances of this class.
            Encoding = Encoding.Default; // Set our desired encoding

            // UTC is used so that the uptime arithmetic is not affected by daylight-saving or
            // time-zone changes.
            _startTime = Process.GetCurrentProcess().StartTime.ToUniversalTime();

            // OID construction begin
            OidMib2System = (QualeliaSnmpOid)"1.3.6.1.2.1.1";
            // This two-argument overload stores only a GUI caption, so "system" and the names
            // below are captions and not MIB names.
            SetOidMetadata(OidMib2System, "system");

            OidMib2SystemDescr      = OidMib2System + 1;
            SetOidMetadata(OidMib2SystemDescr, "sysDescr");

            OidMib2SystemObjectId   = OidMib2System + 2;
            SetOidMetadata(OidMib2SystemObjectId, "sysObjectID");

            OidMib2SystemUpTime     = OidMib2System + 3;
            SetOidMetadata(OidMib2SystemUpTime, "sysUpTime");

            OidMib2SystemContact    = OidMib2System + 4;
            SetOidMetadata(OidMib2SystemContact, "sysContact");

            OidMib2SystemName       = OidMib2System + 5;
            SetOidMetadata(OidMib2SystemName, "sysName");

            OidMib2SystemLocation   = OidMib2System + 6;
            SetOidMetadata(OidMib2SystemLocation, "sysLocation");

            OidQualeliaRoot              = (QualeliaSnmpOid)"1.3.6.1.4.1.45120"; // qualelia enterpriseId
            OidRenviMex           = OidQualeliaRoot + 0;
            OidRenviMexName       = OidRenviMex + 1;
            OidRenviMexVersion    = OidRenviMex + 2;
            OidQualeliaSnmpHostname      = OidRenviMex + 3;
            OidQualeliaSnmpSystemTime    = OidRenviMex + 4;

            // The product subtree hangs directly under the enterprise root, numbered by the
            // product ID. Arc 0 under the root is already taken by the library subtree
            // (OidRenviMex), so a product ID of 0 would share that subtree and its port would be
            // 1610.
            OidQualeliaProduct                                   = OidQualeliaRoot + (uint)productId;

            OidQualeliaProductGeneral                            = OidQualeliaProduct + 0;
            OidQualeliaProductGeneralTitle                       = OidQualeliaProductGeneral + 1;
            OidQualeliaProductGeneralVersion                     = OidQualeliaProductGeneral + 2; // type = string
            OidQualeliaProductGeneralLicensing                   = OidQualeliaProductGeneral + 3;
            OidQualeliaProductGeneralLicensingIsValid            = OidQualeliaProductGeneralLicensing + 1;
            OidQualeliaProductGeneralLicensingSn                 = OidQualeliaProductGeneralLicensing + 2;
            OidQualeliaProductGeneralLicensingHwId               = OidQualeliaProductGeneralLicensing + 3;
            OidQualeliaProductGeneralLicensingType               = OidQualeliaProductGeneralLicensing + 4;
            OidQualeliaProductGeneralLicensingCustomer           = OidQualeliaProductGeneralLicensing + 5;
            OidQualeliaProductGeneralLicensingTimeLimit          = OidQualeliaProductGeneralLicensing + 6;
            OidQualeliaProductGeneralLicensingDemoTimeLimit      = OidQualeliaProductGeneralLicensing + 7;
            OidQualeliaProductGeneralLicensingSoftwareBuildDate  = OidQualeliaProductGeneralLicensing + 8;
            OidQualeliaProductGeneralLicensingEupDate            = OidQualeliaProductGeneralLicensing + 9;
            OidQualeliaProductGeneralLicensingEupGracePeriod     = OidQualeliaProductGeneralLicensing + 10;
            OidQualeliaProductGeneralLicensingEupGracePeriodActive = OidQualeliaProductGeneralLicensing + 11;

            OidQualeliaProductSpecific                           = OidQualeliaProduct + 1;
            // OID construction end

            SetOidMetadata(OidQualeliaRoot, "qualelia", "The MIB module for all qualelia products", OidQualeliaRoot.ToString());
            // The root node's caption is its numeric OID text, while the library node is labelled
            // "Library".
            SetOidMetadata(OidRenviMex, "renviMex", "General qualelia SNMP library information", "Library");
            var productName = productId.DisplayName();
            // The product's display name serves as its MIB name. CreateGenericSnmpObjects later
            // builds its leaf names from it.
            SetOidMetadata(OidQualeliaProduct, productName, $"{productName} module", productName);
            SetOidMetadata(OidQualeliaProductGeneral, productName + "General", "General qualelia product information", "General");
            SetOidMetadata(OidQualeliaProductGeneralLicensing, productName + "Licensing", "License information", "Licensing");
            SetOidMetadata(OidQualeliaProductSpecific, productName + "Specific", "Product-specific information", "Product-specific");

            DosProtectionExternal.BanStarted += DosProtectionExternal_BanStarted;
            DosProtectionExternal.BanEnded += DosProtectionExternal_BanEnded;
            DosProtectionInternal.BanStarted += DosProtectionInternalBanStarted;
            DosProtectionInternal.BanEnded += DosProtectionInternalBanEnded;
            // Must run last. It reads the product's MIB name stored just above (GetMibName) to
            // build the leaf names, and it relies on the DoS handlers already being attached.
            CreateGenericSnmpObjects();
        }

        /// <summary>
        /// Stops the engine if Dispose was never called.
        /// </summary>
        ~QualeliaSnmp()
        {
            Dispose(false);
        }

        #region SNMP objects

        /// <summary>
        /// Creates a bunch of SNMP objects that usually should be supported by any SNMP agent
        /// </summary>
        private void CreateGenericSnmpObjects()
        {
            // Any failure is swallowed. Objects created before the failing step stay in the store
            // and the rest are missing.
            try
            {
                // Standard MIB-2 objects get no MIB name, which also exempts them from the
                // uniqueness check in AssertIsMibNameUnique.
                CreateStringObject(OidMib2SystemDescr, null, null, "sysDescr instance");
                ValueMib2SystemDescr = $@"qualeliaSNMP agent for {QualeliaProductId.DisplayName()}";

                CreateOidObject(OidMib2SystemObjectId, null, null, "sysObjectID instance");
                ValueMib2SystemObjectId = OidQualeliaProduct;

                // The uptime is computed fresh on every request rather than stored.
                QualeliaSnmpObjectBase requestHandler = CreateTimeTickObject(OidMib2SystemUpTime, null, null, "sysUpTime instance");
                requestHandler.Requested += OnMib2SystemUpTimeRequested;

                requestHandler = CreateStringObject(OidMib2SystemContact, null, null, "sysContact instance");
                requestHandler.Requested += OnMib2SystemContactRequested;

                CreateStringObject(OidMib2SystemName, null, null, "sysName instance");
                ValueMib2SystemName = Environment.MachineName;

                requestHandler = CreateStringObject(OidMib2SystemLocation, null, null, "sysLocation instance");
                requestHandler.Requested += OnMib2SystemLocationRequested;

                CreateStringObject(OidRenviMexName, "renviMexName", "SNMP library name", "Name");
                CreateStringObject(OidRenviMexVersion, "renviMexVersion", "SNMP library version", "Version");
                CreateStringObject(OidQualeliaSnmpHostname, "qualeliaSnmpHostname", "SNMP agent's host name", "Hostname");
                requestHandler = CreateStringObject(OidQualeliaSnmpSystemTime, "qualeliaSnmpSystemTime", "SNMP agent's system time",
                    "System time");
                requestHandler.Requested += OnSystemTimeRequested;

                // Leaf names are built from the product's MIB name. A product named "foo" yields
                // "fooTitle" and "fooVersion".
                var prefix = GetMibName(OidQualeliaProduct);
                CreateStringObject(OidQualeliaProductGeneralTitle, prefix + "Title", "qualelia product name", "Title");
                CreateStringObject(OidQualeliaProductGeneralVersion, prefix + "Version", "qualelia product version", "Version");

                // The licensing leaves use "License" while their group node uses "Licensing". For
                // the same product this gives "fooLicenseIsValid" under "fooLicensing".
                prefix += "License";
                requestHandler = CreateBoolObject(OidQualeliaProductGeneralLicensingIsValid, prefix + "IsValid",
                    "Is license valid", "Is valid");
                requestHandler.Requested += OnLicensingIsValidRequested;
                requestHandler = CreateStringObject(OidQualeliaProductGeneralLicensingSn, prefix + "SerialNumber",
                    "Dongle serial number", "Dongle serial number");
                requestHandler.Requested += OnLicensingSnRequested;
                requestHandler = CreateStringObject(OidQualeliaProductGeneralLicensingHwId, prefix + "HardwareId", "Dongle hardware ID",
                    "Dongle hardware ID");
                requestHandler.Requested += OnLicensingHwIdRequested;
                requestHandler = CreateStringObject(OidQualeliaProductGeneralLicensingType, prefix + "DongleType", "Dongle type",
                    "Dongle type");
                requestHandler.Requested += OnLicensingTypeRequested;
                requestHandler = CreateStringObject(OidQualeliaProductGeneralLicensingCustomer, prefix + "Customer", "License customer",
                    "Customer");
                requestHandler.Requested += OnLicensingCustomerRequested;
                requestHandler = CreateIntObject(OidQualeliaProductGeneralLicensingTimeLimit, prefix + "TimeLimit", "Time limit",
                    "Time limit");
                requestHandler.Requested += OnLicensingTimeLimitRequested;
                requestHandler = CreateIntObject(OidQualeliaProductGeneralLicensingDemoTimeLimit, prefix + "DemoTimeLimit",
                    "Demo time limit", "Demo time limit");
                requestHandler.Requested += OnLicensingDemoTimeLimitRequested;

                ValueQualeliaSnmpHostname = ConnectionHostName;

                var assembly = Assembly.GetAssembly(typeof(QualeliaSnmp));
                ValueRenviMexVersion = $@"{assembly.GetName().Version}";

                ValueRenviMexName = @"qualeliaSNMP library";
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Creates a bunch of SNMP objects related to EUP
        /// </summary>
        private void CreateEupObjectsIfNotYetExist()
        {
            try
            {
                // an attempt to get value, if no exception - then objects already exist, we have nothing to do.
                GetValue(OidQualeliaProductGeneralLicensingEupDate, false); 
            }
            catch
            {
                var prefix = GetMibName(OidQualeliaProduct) + "License";

                QualeliaSnmpObjectBase requestHandler = CreateDateObject(OidQualeliaProductGeneralLicensingSoftwareBuildDate, prefix + "SoftwareBuildDate",
                    "Software Build Date", "Software Build Date");
                requestHandler.Requested += OnLicensingSoftwareBuildDateRequested;
                requestHandler = CreateDateObject(OidQualeliaProductGeneralLicensingEupDate, prefix + "EupDate", "EUP Date", "EUP Date");
                requestHandler.Requested += OnLicensingEupDateRequested;
                requestHandler = CreateIntObject(OidQualeliaProductGeneralLicensingEupGracePeriod, prefix + "EupGracePeriod", "EUP Grace Period",
                    "EUP Grace Period");
                requestHandler.Requested += OnLicensingEupGracePeriodRequested;
                requestHandler = CreateBoolObject(OidQualeliaProductGeneralLicensingEupGracePeriodActive, prefix + "EupGracePeriodActive",
                    "EUP Grace Period Active", "EUP Grace Period Active");
                requestHandler.Requested += OnLicensingEupGracePeriodActiveRequested;
            }
        }

        #endregion SNMP objects

        #region Security
        /// <summary>
        /// Gets or sets which SNMP protocols are supported.
        /// By default, SNMP v1, v2, v3 are used.
        /// </summary>
        public QualeliaSnmpProtocolVersions ProtocolVersions
        {
            get => _protocolVersions;
            set
            {
                // Setting the same value is a no-op. A real change restarts the engine only if it
                // is meant to be running.
                if (_protocolVersions == value) return;
                _protocolVersions = value;
                Restart();
            }
        }

        /// <summary>
        /// Is SNMP v1 supported.
        /// </summary>
        public bool IsProtocolVersionV1Supported => (_protocolVersions & QualeliaSnmpProtocolVersions.V1) != 0;

        /// <summary>
        /// Is SNMP v2c supported.
        /// </summary>
        public bool IsProtocolVersionV2CSupported => (_protocolVersions & QualeliaSnmpProtocolVersions.V2c) != 0;

        /// <summary>
        /// Is SNMP v3 supported.
        /// </summary>
        public bool IsProtocolVersionV3Supported => (_protocolVersions & QualeliaSnmpProtocolVersions.V3) != 0;

        /// <summary>
        /// Gets/sets whether to use IPv4 address or not. By default, it is true.
        /// If both IPv4 and IPv6 are off, it's not allowed to Start()
        /// Restarts engine if needed.
        /// </summary>
        public bool ConnectionUseIPv4
        {
            get => _connectionUseIPv4;
            set
            {
                if (_connectionUseIPv4 == value) return;
                _connectionUseIPv4 = value;
                // Recalculated before the restart, so ActiveEndPoints is current even while the
                // engine stays stopped.
                RecalcActiveEndPoints();
                Restart();
            }
        }

        /// <summary>
        /// Gets/sets whether to use IPv6 address or not. By default, it is true.
        /// If both IPv4 and IPv6 are off, it's not allowed to Start()
        /// Restarts engine if needed.
        /// </summary>
        public bool ConnectionUseIPv6
        {
            get => _connectionUseIPv6;
            set
            {
                if (_connectionUseIPv6 == value) return;
                _connectionUseIPv6 = value;
                RecalcActiveEndPoints();
                Restart();
            }
        }

        /// <summary>
        /// The list of <see cref="IPEndPoint"/> to listen to.
        /// It can contain wildcard address, so to indicate using on any interface.
        /// By default, it is controlled by ConnectionUseIPv4 and ConnectionUseIPv6,
        /// but list can be modified manually
        /// </summary>
        public List<IPEndPoint> EndPointsToListen
        {
            // Returns a copy. Changing the returned list has no effect; assign a list back to
            // apply it.
            get => new List<IPEndPoint>(_endPointsToListen);
            set
            {
                _endPointsToListen.Clear();
                // The old list is cleared before the new entries are added, so the value must be
                // non-null.
                _endPointsToListen.AddRange(value);
                RecalcActiveEndPoints();
                Restart();
            }
        }

        /// <summary>
        /// Returns valid <see cref="IPEndPoint"/> to listen to, consiering EndPointsToListen and 
        /// ConnectionUseIPv4, ConnectionUseIPv6.
        /// </summary>
        public List<IPEndPoint> ActiveEndPoints => new List<IPEndPoint>(_activeEndPoints);

        private void RecalcActiveEndPoints()
        {
            _activeEndPoints.Clear();
            // Reads through the property, which iterates a copy of _endPointsToListen.
            foreach (var endPoint in EndPointsToListen)
            {
                // Endpoints whose address family is disabled are dropped. Endpoints of any family
                // other than IPv4 and IPv6 are always dropped.
                if ((ConnectionUseIPv4 && endPoint.AddressFamily == AddressFamily.InterNetwork)
                    || (ConnectionUseIPv6 && endPoint.AddressFamily == AddressFamily.InterNetworkV6))
                {
                    _activeEndPoints.Add(endPoint);
                }
            }
        }

        public void SetSecurityForV1AndV2(List<string> communitiesList)
        {
            // The lists are replaced under the store lock. The new credentials reach the engine
            // only when it is rebuilt by Restart or a later Start.
            lock (_shStore.LockObject)
            {
                _securityCommunityList.Clear();
                _securityCommunityList.AddRange(communitiesList);
                Restart();
            }
        }

        public void SetSecurityForV3(List<QualeliaSnmpUserAccount> userAccounts)
        {
            lock (_shStore.LockObject)
            {
                _securityUserList.Clear();
                _securityUserList.AddRange(userAccounts);
                Restart();
            }
        }

        /// <summary>
        /// Gets/sets SNMP engine ID.
        /// Set engine ID to null to indicate dynamic engine ID calculation by
        /// underlying snmp engine
        /// </summary>
        public byte[] EngineId
        {
            get => _engineId;
            set
            {
                // CheckEngineId rejects null and anything shorter than 5 bytes, so both make this
                // setter throw ArgumentException.
                if (!CheckEngineId(value))
                    throw new ArgumentException();
                _engineId = value;
                // This is pushed into the running engine at once. With no engine running the push
                // is silently dropped, and StartEngine applies _engineId later.
                EngineIdInternal = _engineId;
            }
        }

        /// <summary>
        /// Reaches into the running SnmpEngine through reflection on private fields, via
        /// EngineGroup and EngineIdField. If those fields are absent, GetField yields null and the
        /// getter returns null while the setter does nothing. When no engine is running, GetValue
        /// fails on the null target and the exception is swallowed.
        /// </summary>
        private byte[] EngineIdInternal
        {
            get
            {
                try
                {
                    var octetString = (OctetString)EngineIdField?.GetValue(EngineGroup);
                    return octetString?.GetRaw();
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                try
                {
                    EngineIdField?.SetValue(EngineGroup, new OctetString(value));
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Checks if the <paramref name="id"/> is valid engine ID.
        /// </summary>
        /// <returns>True, if <paramref name="id"/> is valid engine ID</returns>
        public bool CheckEngineId(byte[] id)
        {
            // engine ID generation rules:
            // https://tools.ietf.org/html/rfc3411#section-5
            if (id == null || id.Length < 5)
                return false;

            // Bit 0
            var bit0Converted = (id[0] & 0x80) != 0;
            // With the top bit of byte 0 clear, only the fixed 12-byte layout is accepted,
            // whatever the remaining bytes hold.
            if (bit0Converted == false)
            {
                return id.Length == 12;
            }

            // Byte 4 is the format byte. Values 0 and 6–127 are rejected; 1–5 and 128–255 pass on
            // to the length checks.
            var variant = id[4]; // 0, 6-127
            if (variant == 0 || (variant >= 6 && variant <= 127))
            {
                return false;
            }

            // nNum counts the bytes after the 5-byte header. Format 1 needs exactly 4 (9 bytes
            // total), format 2 needs 16 (21 total) and format 3 needs 6 (11 total). Every other
            // accepted format only has to stay at or below 27 (32 bytes total).
            var nNum = id.Length - 5;
            if ((variant == 1 && nNum != 4) ||
                (variant == 2 && nNum != 16) ||
                (variant == 3 && nNum != 6))
            {
                return false;
            }

            return nNum <= 27;
        }

        public void ComposeEngineIdFromPortAndIpV4()
        {
            // The layout is: bytes 0–3 enterprise number, byte 4 format, bytes 5–6 port, bytes
            // 7–10 IPv4 address, byte 11 zero. The format byte is written before the common part,
            // which fills bytes 0–3 and 5–6 and leaves byte 4 alone. Because 0x81 is above 127,
            // CheckEngineId applies only the ≤27 tail-length rule here (7 bytes).
            var id = new byte[12];
            id[4] = 0x81;   // variant, ipv4
            ComposeCommonPartOfEngineId(ref id);

            try
            {
                // https://stackoverflow.com/questions/6803073/get-local-ip-address
                var ipv4 = Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(
                    item => item.AddressFamily == AddressFamily.InterNetwork);
                var addressBytes = ipv4.GetAddressBytes();
                addressBytes.CopyTo(id, 7);
            }
            catch
            {
                // ignored
            }
            id[11] = 0; // enterprise-specific (0x00)
            EngineId = id;
        }

        public void ComposeEngineIdFromPortAndMac()
        {
            // The layout is 5 header bytes, 2 port bytes and 6 address bytes, 13 in total. Format
            // 0x83 is above 127, so only the tail length of 8 is checked.
            var id = new byte[13];
            id[4] = 0x83;   // variant, mac
            ComposeCommonPartOfEngineId(ref id);

            // An interface whose address starts with these three bytes is passed over, as is one
            // whose first four bytes are all zero (physicalAddress is four zero bytes).
            var macNot = new byte[] { 0x00, 0x15, 0xBA };
            var physicalAddress = new byte[4];
            try
            {
                // https://stackoverflow.com/questions/850781/get-the-mac-address
                byte[] addressBytes = null;
                var regularNetInterfaces = new List<NetworkInterface>();
                var irregularNetInterfaces = new List<NetworkInterface>();
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                        || ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet3Megabit
                        || ni.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx
                        || ni.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT
                        || ni.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
                    {
                       regularNetInterfaces.Add(ni);
                    }
                    else
                    {
                       irregularNetInterfaces.Add(ni);
                    }
                }

                // start with regular ethernet interfaces
                var interfacesToCheck = new List<NetworkInterface>(regularNetInterfaces);

                // then check irregular ones
                interfacesToCheck.AddRange(irregularNetInterfaces);

                foreach (var ni in interfacesToCheck)
                {
                    addressBytes = ni.GetPhysicalAddress().GetAddressBytes();
                    // An address is accepted only if it has at least 6 bytes and does not start
                    // with either of the excluded prefixes.
                    if (addressBytes.Length >= 6 &&
                        !addressBytes.Take(macNot.Length).SequenceEqual(macNot) &&
                        !addressBytes.Take(physicalAddress.Length).SequenceEqual(physicalAddress))
                            break;
                }

                if (addressBytes != null)
                    addressBytes.Take(6).ToArray().CopyTo(id, 7);
            }
            catch
            {
                // ignored
            }
            EngineId = id;
        }

        /// <summary>
        /// Composes common part of an all engine types
        /// </summary>
        /// <param name="id">reference to id array, must have lenngth at least 5</param>
        private void ComposeCommonPartOfEngineId(ref byte[] id)
        {
            // qualelia AG (45120)
            var enterpriseId = OidQualeliaRoot.GetLeastSignificantSubId();
            ushort port;

            // If port is not initialized (in the case where ComposeEngineIdFromPortAndXX is called without Start),
            // DefaultLocalPort is used.
            port = ActiveEndPoints.Count == 0 ? 
                (ushort)DefaultLocalPort : 
                ActiveEndPoints.Select(activeEndPoint => (ushort)activeEndPoint.Port).FirstOrDefault();

            var enterpriseIdBytes = BitConverter.GetBytes(enterpriseId);
            var portBytes = BitConverter.GetBytes(port);

            // Both values are written most significant byte first, whatever the machine's byte
            // order. Example: enterprise 45120 is 0xB040, giving bytes 00 00 B0 40, and port 1611
            // is 0x064B, giving bytes 06 4B.
            if (BitConverter.IsLittleEndian)
            {
                enterpriseIdBytes = enterpriseIdBytes.Reverse().ToArray();
                portBytes = portBytes.Reverse().ToArray();
            }

            enterpriseIdBytes.CopyTo(id, 0);
            portBytes.CopyTo(id, 5);

            // ensure bit[0] is set
            id[0] |= 0x80;
        }

        private EngineGroup EngineGroup
        {
            get
            {
                // Reads the engine's private "_group" field. With no engine started, _shEngine is
                // null and GetValue throws for this instance field, so callers must be ready for
                // an exception.
                var engineGroup = (EngineGroup)typeof(SnmpEngine)
                    .GetField("_group", BindingFlags.NonPublic | BindingFlags.Instance)?
                    .GetValue(_shEngine);
                return engineGroup;
            }
        }

        private FieldInfo EngineIdField => typeof(EngineGroup).GetField("_engineId", BindingFlags.NonPublic | BindingFlags.Instance);

        #endregion Security

        #region Control engine
        /// <summary>
        /// Gets internal value if shEngine is started.
        /// </summary>
        public bool IsStarted => _shEngine != null;

        /// <summary>
        /// Restarts if already started
        /// </summary>
        /// <returns>True, if restarted</returns>
        public bool Restart()
        {
            lock (_shStore.LockObject)
            {
                // Restart does nothing unless Start was called and Stop was not called since.
                // Settings changed while stopped take effect at the next Start.
                if (!WantToStart)
                    return false;

                LogMessage("Restarting engine");

                StopEngine();
                return StartEngine();
            }
        }

        /// <summary>
        /// Starts if stopped
        /// </summary>
        /// <returns>True, if successfully started</returns>
        public bool Start()
        {
            lock (_shStore.LockObject)
            {
                // WantToStart is set before the attempt and stays true even if StartEngine throws.
                // Later Restart calls, from property setters or from the end of a DoS ban, will
                // then try again.
                WantToStart = true;
                return StartEngine();
            }
        }

        /// <summary>
        /// Stops if started
        /// </summary>
        /// <returns>True, if successfully stopped</returns>
        public bool Stop()
        {
            lock (_shStore.LockObject)
            {
                // Clearing WantToStart makes later Restart calls, including the one at the end of
                // an external ban, leave the engine stopped.
                WantToStart = false;
                return StopEngine();
            }
        }

        /// <summary>
        /// Starts if stopped (low-level version)
        /// </summary>
        /// <returns>True, if successfully started</returns>
        /// <remarks>
        /// Wish to start is not changed
        /// </remarks>
        private bool StartEngine()
        {
            // This check runs before the lock. While an external ban is active, Start and Restart
            // throw instead of binding the ports.
            if (DosProtectionExternal.IsBanned)
            {
                throw new QualeliaSnmpIsBannedException();
            }
            
            lock (_shStore.LockObject)
            {
                if (IsStarted)
                    return false;

                if (!ConnectionUseIPv6 && !ConnectionUseIPv4)
                {
                    throw new InvalidOperationException("Unable to start because IPv4 and IPv6 are both disabled");
                }

                var users = new UserRegistry();
                foreach (var user in _securityUserList)
                {
                    // Despite its name, this variable holds the user name, which is the key of the
                    // entry in UserRegistry.
                    var passwordOctetString = new OctetString(user.Username);
                    var authPasswordOctetString = new OctetString(user.Password);
                    var privPasswordOctetString = new OctetString(user.EncryptionKey);

                    // create privacy and authentication providers for each user, depending on the private
                    // settings of the account

                    IPrivacyProvider privacyProvider;
                    IAuthenticationProvider authenticationProvider;

                    // An unknown algorithm aborts the whole start before any port is bound.
                    switch (user.AuthAlgorithm)
                    {
                        case QualeliaSnmpAuthenticationAlgorithm.Md5:
                            authenticationProvider = new MD5AuthenticationProvider(authPasswordOctetString);
                            break;
                        case QualeliaSnmpAuthenticationAlgorithm.Sha:
                            authenticationProvider = new SHA1AuthenticationProvider(authPasswordOctetString);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    switch (user.EncrAlgorithm)
                    {
                        case QualeliaSnmpEncryptionAlgorithm.Des:
                            privacyProvider = new DESPrivacyProvider(privPasswordOctetString, authenticationProvider);
                            break;
                        case QualeliaSnmpEncryptionAlgorithm.Aes128:
                            privacyProvider = new AESPrivacyProvider(privPasswordOctetString, authenticationProvider);
                            break;
                        case QualeliaSnmpEncryptionAlgorithm.None:
                            // With None, the account authenticates but its traffic is not
                            // encrypted. The encryption key is then unused.
                            privacyProvider = new DefaultPrivacyProvider(authenticationProvider);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // create a new user account
                    users.Add(passwordOctetString, privacyProvider);
                }

                // add providers to membership providers (v1/v2 for communities, v3 for users)
                var membershipProviders = new List<IMembershipProvider>();

                if (IsProtocolVersionV1Supported)
                {
                    foreach (var communityStr in _securityCommunityList)
                    {
                        var communityOctetString = new OctetString(communityStr);
	                    // The same string is passed as both communities. Only GET, GETNEXT and
	                    // GETBULK handlers are mapped below, so the agent serves reads only.
	                    var version1MembershipProvider = new Version1MembershipProvider(communityOctetString, communityOctetString);
	                    membershipProviders.Add(version1MembershipProvider);
                    }
                }

                if (IsProtocolVersionV2CSupported)
                {
                    foreach (var communityStr in _securityCommunityList)
                    {
                        var communityOctetString = new OctetString(communityStr);
	                    var version2MembershipProvider = new Version2MembershipProvider(communityOctetString, communityOctetString);
	                    membershipProviders.Add(version2MembershipProvider);
                    }
                }

                if (IsProtocolVersionV3Supported)
                {
                    var version3MembershipProvider = new Version3MembershipProvider();
                    membershipProviders.Add(version3MembershipProvider);
                }

                // An empty community list with v3 disabled, or all versions disabled, ends up
                // here.
                if (membershipProviders.Count == 0)
                {
                    throw new InvalidOperationException("Unable to start because there is no any membership provider. Check enabled protocol versions and security");
                }

                var membershipProvider = new ComposedMembershipProvider(membershipProviders.ToArray());

                // create SNMP v1 message handlers that understand SNMPv1 messages
                var version1HandlerMappingGet = new HandlerMapping("v1", "GET", new GetV1MessageHandler());

                // create SNMP v2 and v3 message handlers that understands both v2 and v3 of the protocol
                var version2AndVersion3HandlerMappingGet = new HandlerMapping("v2,v3", "GET", new GetMessageHandler());

                // create SNMP v1 message handlers that understand SNMPv1 messages
                var version1HandlerMappingGetNext = new HandlerMapping("v1", "GETNEXT", new GetNextV1MessageHandler());

                // create SNMP v2 and v3 message handlers that understands both v2 and v3 of the protocol
                var version2AndVersion3HandlerMappingGetNext =
                    new HandlerMapping("v2,v3", "GETNEXT", new GetNextMessageHandler());

                // create SNMP v2 and v3 message handlers that understands both v2 and v3 of the protocol
                var version2AndVersion3HandlerMappingGetBulk =
                    new HandlerMapping("v2,v3", "GETBULK", new GetBulkMessageHandler());

                // There is no SET mapping, so values can only be changed through this class's API,
                // not by SNMP clients.
                var handlerFactory = new MessageHandlerFactory(new[]
                {
                    version1HandlerMappingGet, version2AndVersion3HandlerMappingGet, version1HandlerMappingGetNext,
                    version2AndVersion3HandlerMappingGetNext, version2AndVersion3HandlerMappingGetBulk
                });

                var appFactory = new SnmpApplicationFactory(_shStore, membershipProvider, handlerFactory);

                // create UDP listener bindings with IPv4 and IPv6 local endpoints
                var listener = new Listener { Users = users };

                // This is recomputed here because EndPointsToListen and the IP flags may have
                // changed while the engine was stopped.
                RecalcActiveEndPoints();

                if (_activeEndPoints.Count == 0)
                {
                    throw new InvalidOperationException("Unable to start because there is no any listners configured. Check list of endpoints and enabled IP protocols");
                }

                foreach (var activeEndPoint in _activeEndPoints)
                {
                    listener.AddBinding(activeEndPoint);
                }

                // create an engine with both our custom message factory and our custom object store
                var engine = new EngineGroup();
                // _shEngine is assigned before Start, so IsStarted is already true. A failed start
                // is undone by StopEngine below.
                _shEngine = new SnmpEngine(appFactory, listener, engine);

                // An ID composed here is stored through EngineId and reused on later starts. It
                // runs after the endpoints were recalculated, so its port bytes come from the
                // first active endpoint.
                if (EngineId == null)
                {
                    ComposeEngineIdFromPortAndMac();
                }

                // A new EngineGroup starts with its own engine ID, so the configured one is
                // written into it on every start. This keeps the ID stable across Restart and
                // across changes made while the engine was stopped.
                EngineIdInternal = EngineId;    // if the shEngine was running previously with the different EngineId

                ThreadPool.GetMinThreads(out int workerThreadsOld, out int completionPortThreadsOld);
                // Keeps at least one pool thread per binding plus one ready without ramp-up delay.
                // The minimum is only ever raised, never lowered, and it is not reset by
                // StopEngine.
                ThreadPool.SetMinThreads(Math.Max(_activeEndPoints.Count + 1, workerThreadsOld), completionPortThreadsOld);

                // start the engine
                try
                {
                    try
                    {
                        _shEngine.Start();
                    }
                    catch (PortInUseException e)
                    {
                        LogMessage($"Engine failed to start: {e.Message} -> trying again after 100 ms");
                        Thread.Sleep(100);
                        _shEngine.Start();
                    }
                }
                catch (Exception)
                {
                    // Any start failure disposes the half-built engine and nulls _shEngine before
                    // rethrowing, so IsStarted reads false afterwards.
                    StopEngine();
                    throw;
                }

                // Handlers are attached only after a successful start.
                // LoggingMessageReceivedEnabled is read only here, so changing it needs a restart
                // to take effect.
                _shEngine.ExceptionRaised += ShEngine_ExceptionRaised;
                listener.ExceptionRaised += Listener_ExceptionRaised;
                _shEngine.Listener.MessageReceived += Listener_MessageReceived;
                if (LoggingMessageReceivedEnabled)
                {
                    _shEngine.Listener.MessageReceived += Listener_MessageReceivedLogMessage;
                }

                LogMessage("Engine started");
                return true;
            }
        }

        /// <summary>
        /// Stops if started (low-level version)
        /// </summary>
        /// <returns>True, if successfully stopped</returns>
        /// <remarks>
        /// Wish to start is not changed
        /// </remarks>
        private bool StopEngine()
        {
            lock (_shStore.LockObject)
            {
                if (!IsStarted)
                    return false;

                try
                {
                    // Errors during stop or dispose are logged and swallowed. _shEngine is cleared
                    // in every case, so a new start is always possible.
                    _shEngine.Stop();
                    _shEngine.Dispose();
                    LogMessage("Engine stopped");
                }
                catch
                {
                    LogMessage("Engine was stopped with Errors");
                }
                
                _shEngine = null;
                return true;
            }
        }
        #endregion Control engine

        #region Events
        public event EventHandler<QualeliaSnmpMessageReceivedEventArgs> SnmpMessageReceived;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<string>> SystemTimeRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<bool>> LicensingIsValidRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<string>> LicensingSnRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<string>> LicensingHwIdRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<string>> LicensingCustomerRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<int>> LicensingTimeLimitRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<int>> LicensingDemoTimeLimitRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<string>> LicensingTypeRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<DateTime>> LicensingSoftwareBuildDateRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<DateTime>> LicensingEupDateRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<int>> LicensingEupGracePeriodRequested;

        public event EventHandler<QualeliaSnmpValueRequestedEventArgs<bool>> LicensingEupGracePeriodActiveRequested;

        public bool IsEventHandlerRegistered(QualeliaSnmpOid oidSuffix)
        {
            var oid = GetFullOidForUserOidSuffix(oidSuffix);
            if (oid == null)
                return false;
            // Throws KeyNotFoundException when no object sits at that suffix.
            return IsEventHandlerRegisteredByFullOid(oid);
        }

        private bool IsEventHandlerRegisteredByFullOid(QualeliaSnmpOid id)
        {
            lock (_shStore.LockObject)
            {
                // A null entry is treated like a missing one. An unknown OID throws rather than
                // returning false.
                if (!_shStore.Dictionary.TryGetValue(id, out QualeliaSnmpObjectBase obj) || obj == null)
                {
                    throw new KeyNotFoundException(id.ToString());
                }
                return obj.HasEventSubscriptions();
            }
        }

        public void RegisterEventHandler(QualeliaSnmpOid oidSuffix, EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler)
        {
            RegisterOrUnregisterEventHandler(oidSuffix, handler, true);
        }

        public void UnregisterEventHandler(QualeliaSnmpOid oidSuffix, EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler)
        {
            RegisterOrUnregisterEventHandler(oidSuffix, handler, false);
        }

        private void RegisterOrUnregisterEventHandler(QualeliaSnmpOid oidSuffix, EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler, bool actionDirecion)
        {
            // This throws ArgumentNullException for a null suffix before taking the lock.
            var id = GetFullOidForUserOidSuffix(oidSuffix);

            lock (_shStore.LockObject)
            {
                if (!_shStore.Dictionary.TryGetValue(id, out QualeliaSnmpObjectBase obj) || obj == null)
                {
                    throw new KeyNotFoundException(id.ToString());
                }
                if (actionDirecion)
                {
                    obj.Requested += handler;
                }
                else
                {
                    obj.Requested -= handler;
                }
            }
        }

        /// <summary>
        /// Seeds the typed arguments with the current value when it already has type T; otherwise,
        /// including null, they start at default(T). Whatever the subscriber leaves in Value is
        /// written back. With no subscribers the untyped value is left untouched.
        /// </summary>
        private void ForwardTypedRequestedEvent<T>(EventHandler<QualeliaSnmpValueRequestedEventArgs<T>> handler, QualeliaSnmpObjectValueRequestedEventArgs objArgs)
        {
            if (handler == null)
                return;
            var typedArgs = new QualeliaSnmpValueRequestedEventArgs<T>(objArgs);
            // A stored value of a different type, or null, leaves Value at default(T) for the
            // handler.
            if (objArgs.Value is T value)
            {
                typedArgs.Value = value;
            }
            handler(this, typedArgs);
            objArgs.Value = typedArgs.Value;
        }

        private void OnSystemTimeRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            // The computed time is stored first, so a subscriber may keep it or overwrite it.
            e.Value = ValueQualeliaSnmpSystemTime;
            ForwardTypedRequestedEvent(SystemTimeRequested, e);
        }

        private void OnMib2SystemUpTimeRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            e.Value = ValueMib2SystemUpTime;
        }

        private void OnMib2SystemLocationRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            try
            {
                // Registry.GetValue returns null when the key does not exist and the default when
                // the value name does not. A value of non-string type makes the cast throw, which
                // ends in the empty string below.
                e.Value = (string) Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\SNMP\Parameters\RFC1156Agent",
                    "sysLocation", string.Empty);
            }
            catch
            {
                e.Value = string.Empty;
            }
        }

        private void OnMib2SystemContactRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            try
            {
                e.Value = (string) Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\SNMP\Parameters\RFC1156Agent",
                    "sysContact", string.Empty);
            }
            catch
            {
                e.Value = string.Empty;
            }
        }

        private void OnLicensingIsValidRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingIsValidRequested, e);
        }

        private void OnLicensingSnRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingSnRequested, e);
        }

        private void OnLicensingHwIdRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingHwIdRequested, e);
        }

        private void OnLicensingCustomerRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingCustomerRequested, e);
        }

        private void OnLicensingTimeLimitRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingTimeLimitRequested, e);
        }

        private void OnLicensingDemoTimeLimitRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingDemoTimeLimitRequested, e);
        }

        private void OnLicensingTypeRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingTypeRequested, e);
        }

        private void OnLicensingSoftwareBuildDateRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingSoftwareBuildDateRequested, e);
        }

        private void OnLicensingEupDateRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingEupDateRequested, e);
        }

        private void OnLicensingEupGracePeriodRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingEupGracePeriodRequested, e);
        }

        private void OnLicensingEupGracePeriodActiveRequested(object sender, QualeliaSnmpObjectValueRequestedEventArgs e)
        {
            ForwardTypedRequestedEvent(LicensingEupGracePeriodActiveRequested, e);
        }

        #endregion Events

        #region XxxCreateXxx
        private QualeliaSnmpBoolObject CreateBoolObject(QualeliaSnmpOid oid, string mibName, string mibDescription, string guiCaption)
        {
            var obj = new QualeliaSnmpBoolObject(this, oid, false);
            AddObjectToStore(obj, mibName, mibDescription, guiCaption);
            return obj;
        }

        private QualeliaSnmpInt32Object CreateIntObject(QualeliaSnmpOid oid, string mibName, string mibDescription, string guiCaption)
        {
            var obj = new QualeliaSnmpInt32Object(this, oid, false);
            AddObjectToStore(obj, mibName, mibDescription, guiCaption);
            return obj;
        }
        
        private QualeliaSnmpStringObject CreateStringObject(QualeliaSnmpOid oid, string mibName, string mibDescription, string guiCaption)
        {
            var obj = new QualeliaSnmpStringObject(this, oid, false);
            AddObjectToStore(obj, mibName, mibDescription, guiCaption);
            return obj;
        }

        private QualeliaSnmpDateStrObject CreateDateObject(QualeliaSnmpOid oid, string mibName, string mibDescription, string guiCaption)
        {
            var obj = new QualeliaSnmpDateStrObject(this, oid, false);
            AddObjectToStore(obj, mibName, mibDescription, guiCaption);
            return obj;
        }

        private QualeliaSnmpOidObject CreateOidObject(QualeliaSnmpOid oid, string mibName, string mibDescription, string guiCaption)
        {
            var obj = new QualeliaSnmpOidObject(this, oid, false);
            AddObjectToStore(obj, mibName, mibDescription, guiCaption);
            return obj;
        }

        private QualeliaSnmpTimeTicksObject CreateTimeTickObject(QualeliaSnmpOid oid, string mibName, string mibDescription, string guiCaption)
        {
            var obj = new QualeliaSnmpTimeTicksObject(this, oid, false);
            AddObjectToStore(obj, mibName, mibDescription, guiCaption);
            return obj;
        }

        /// <summary>
        /// The metadata is stored first. A rejected MIB name therefore throws before the object
        /// reaches the store, while a duplicate OID throws from Dictionary.Add after its metadata
        /// was already overwritten.
        /// </summary>
        private void AddObjectToStore(QualeliaSnmpObjectBase obj, string mibName, string mibDescription, string guiCaption)
        {
            SetOidMetadata(obj.Oid, mibName, mibDescription, guiCaption);
            lock (_shStore.LockObject)
            {
                _shStore.Dictionary.Add(obj.Oid, obj);
            }
        }

        #endregion XxxCreateXxx

        #region XxxObject
        internal QualeliaSnmpObjectBase this[QualeliaSnmpOid oid]
        {
            get => _shStore[oid];
            set => _shStore[oid] = value;
        }

        internal void DeleteMultipleObjects(QualeliaSnmpOid oidPrefix)
        {
            lock (_shStore.LockObject)
            {
                // The keys are copied with ToArray so entries can be removed while looping.
                foreach (var key in _shStore.Dictionary.Keys.ToArray())
                {
                    if (key.StartsWith(oidPrefix))
                    {
                        _shStore.Dictionary.Remove(key);
                        _oidMetadataDict.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// DeleteMultipleObjects must delete both those that are in _store and those that are in _tables.
        /// </summary>
        /// <param name="type"></param>
        private void DeleteMultipleObjects(QualeliaSnmpValueType type)
        {
            lock (_shStore.LockObject)
            {
                // GetMultipleObjects returns a fresh list, so removing from the store inside this
                // loop is allowed.
                foreach (var key in GetMultipleObjects(type))
                {
                    {
                        _shStore.Dictionary.Remove(key);
                        _oidMetadataDict.Remove(key);
                    }
                }
            }
        }

        private List<QualeliaSnmpOid> GetMultipleObjects(QualeliaSnmpValueType type)
        {
            lock (_shStore.LockObject)
            {
                // The list is built under the lock, so it is a snapshot that stays valid after the
                // lock is released.
                return _shStore.Dictionary.Where(kvp => kvp.Value.ValueType == type).Select(kvp => kvp.Key).ToList();
            }
        }

        /// <summary>
        /// Sets value of the specified object.
        /// </summary>
        /// <param name="oid">OID of the object.</param>
        /// <param name="value">A new value to set.</param>
        /// <exception cref="KeyNotFoundException">The specified OID does not exist.</exception>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        private void SetValue(QualeliaSnmpOid oid, object value)
        {
            // The action is counted before the ban check, so calls that later fail with
            // KeyNotFoundException or a type error still count toward the internal limit.
            DosProtectionInternal.CountAction();
            if (DosProtectionInternal.IsBanned)
            {
                throw new QualeliaSnmpIsBannedException();
            }

            lock (_shStore.LockObject)
            {
                if (!_shStore.Dictionary.TryGetValue(oid, out QualeliaSnmpObjectBase obj))
                {
                    throw new KeyNotFoundException(oid.ToString());
                }
                // CheckableValue applies the object's type and length checks, so an unsuitable
                // value throws here and the stored value is left to the object.
                obj.CheckableValue = value;
            }
        }

        /// <summary>
        /// Checks if oid suitable for being a leaf of the object tree in SNMP.<br/>
        /// </summary>
        /// <remarks>
        /// <par>          1.3.6.1 (iso.org.dod.internet.mgmt.mib-2)                    </par>
        /// <par>            /                                                          </par>
        /// <par>       system(1)                                                       </par>
        /// <par>          /                                                            </par>
        /// <par>     sysDescr(1)                                                       </par>
        /// <par> 1.3.6.1.2.1.1.1 --> (TEXTUAL CONVENTION DisplayString)                 </par>
        /// <par>                                                                       </par>
        /// <par> If you will create a leaf at such OID, you will get an exception:     </par>
        /// <par>                                                                       </par>
        /// <par> qualelia.CreateUserValue("1.3.6.1.2.1.1.1.0", "sds");                      </par>
        /// <par>                                                                       </par>
        /// <par> Because leaf is allowed to be in one or another MIB branch.           </par>
        /// <par>                                                                       </par>
        /// <par> * Normally, MIB designer will never allow such situation because it's </par>
        /// <par>   'category error'.                                                   </par>
        /// <par> * OIDs of the given library start from 1.3.6.1.4.1,                    </par>
        /// <par>   (iso.org.dod.internet.private.enterprises), so this check is safe.  </par>
        /// <par>   Private OIDs will not overlap with standard OIDs.                   </par>
        /// </remarks>
        /// <param name="oid">OID to check</param>
        private void AssertLeafConsistency(QualeliaSnmpOid oid)
        {
            // The check works on suffixes relative to the product-specific branch. A null suffix
            // means the OID lies outside that branch, and then no check is made.
            var oidSuffix = GetOidSuffixForFullOid(oid);
            if (oidSuffix == null)
            {
                // Provided OIDs for values are too short to have categoryError issue
                return; 
            }
            var parents = oidSuffix.GetParents();
            lock (_shStore.LockObject)
            {
                // Creating a value under another value throws. For example, if suffix 1.2 already
                // holds a value, creating 1.2.3 throws.
                foreach (var parent in parents)
                {
                    if (_shStore.Dictionary.ContainsKey(GetFullOidForUserOidSuffix(parent)))
                    {
                        throw new InvalidOperationException(
                            $@"Cannot create a user value '{oidSuffix}' inside another value '{parent}'.");
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new user object.
        /// <para/>
        /// All internal methods are high-level methods (in comparison to CreateXxx methods)
        /// and they all must finally call CreateUserObject() so they all can emulate the behavior
        /// of public methods but differ in some aspect (e.g. check QualeliaSnmpObjectStore vs _tables).
        /// <para/>
        /// All internal methods must be statically convertible to low-level CreateXxx methods.
        /// Methods which are not must not lock, but higher-levels methods must.
        /// </summary>
        /// <param name="oid">OID of the object.</param>
        /// <param name="isPartOfTable">True if the object is a part of a table, false if it an independent object.
        /// </param>
        /// <param name="initialValue">An initial value of the new object.</param>
        /// <param name="valueType">An SNMP data type of the new object.</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <param name="bAddToDictionary">Whether to add the object to dictioary or not.</param>
        /// <returns>Created QUALELIA SNMP object.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Unknown ValueType.</exception>
        /// <exception cref="InvalidOperationException">Trying to create a user value inside another user value.</exception>
        internal QualeliaSnmpObjectBase CreateUserObject(QualeliaSnmpOid oid, bool isPartOfTable, object initialValue, QualeliaSnmpValueType valueType,
            string mibName = null, string mibDescription = null, EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null,
            object tag = null, bool bAddToDictionary = true)
        {

            // This runs before anything is constructed, so a rejected OID leaves no metadata or
            // store entry behind.
            AssertLeafConsistency(oid);

            QualeliaSnmpObjectBase obj;
            switch (valueType)
            {
                case QualeliaSnmpValueType.Bool:
                    obj = new QualeliaSnmpBoolObject(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.Int32:
                    obj = new QualeliaSnmpInt32Object(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.Uint32:
                    obj = new QualeliaSnmpUint32Object(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.FloatTc:
                    obj = new QualeliaSnmpFloatTcObject(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.FloatStr:
                    obj = new QualeliaSnmpFloatStrObject(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.DoubleTc:
                    obj = new QualeliaSnmpDoubleTcObject(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.DoubleStr:
                    obj = new QualeliaSnmpDoubleStrObject(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.DateTimeTc:
                    obj = new QualeliaSnmpDateTimeTcObject(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.DateTimeStr:
                    obj = new QualeliaSnmpDateTimeStrObject(this, oid, isPartOfTable);
                    break;
                case QualeliaSnmpValueType.String:
                    obj = new QualeliaSnmpStringObject(this, oid, isPartOfTable);
                    break;
                default:
                    // Any value type outside the built-in ones must be in the enum region and
                    // already registered, otherwise creation throws before an object exists.
                    if (!IsInEnumRegion(valueType))
                    {
                        throw new ArgumentOutOfRangeException(nameof(valueType), valueType, "Unknown value type");
                    }
                    AssertEnumDataTypeRegistered(valueType);
                    obj = new QualeliaSnmpEnumObject(this, oid, isPartOfTable, valueType);
                    break;
            }
            obj.Tag = tag;
            if (handler != null)
            {
                // The caller's handler is attached before the initial value is set.
                obj.Requested += handler;
            }
            // In the case when only either MibName or MibDescription is not null, the other one
            // will contain an old value. It's a trade-off for the semantics here: if a user wants to
            // change MibDescription, it should not wipe out MibName, or if a user wants to change MibName,
            // it also should not wipe out MibDescription
            if (!string.IsNullOrEmpty(mibName) || !string.IsNullOrEmpty(mibDescription))
            {
                // The name and description are checked and stored before the value, so a rejected
                // name leaves the object uncreated.
                SetMibNameAndDescription(obj.Oid, mibName, mibDescription);
            }

            // The initial value passes through the same CheckableValue checks as later sets.
            obj.CheckableValue = initialValue;

            // With false, the object is returned without being stored, and the caller keeps it.
            if (bAddToDictionary)
            {
                lock (_shStore.LockObject)
                {
                    _shStore.Dictionary.Add(oid, obj);
                }
            }
            return obj;
        }
        #endregion Xxxobject

        #region GetValue
        /// <summary>
        /// Gets a value of the specified object.
        /// </summary>
        /// <param name="oid">OID of the object.</param>
        /// <param name="valueType">The data type of the object.</param>
        /// <param name="bUpdateValue">If bUpdateValue is true, then Requested event is signaled to fetch the new value from the underlying program logic.</param>
        /// <returns>The value of the object.</returns>
        /// <exception cref="ArgumentException">oid.Count &lt; minOidLength.</exception>
        public object GetValue(QualeliaSnmpOid oid, out QualeliaSnmpValueType valueType, bool bUpdateValue = false)
        {
            lock (_shStore.LockObject)
            {
                if (!_shStore.Dictionary.TryGetValue(oid, out QualeliaSnmpObjectBase obj) || obj == null)
                {
                    throw new KeyNotFoundException(oid.ToString());
                }
                // UpdateValue raises Requested while the store lock is held, so handlers run under
                // that lock.
                if (bUpdateValue)
                {
                    obj.UpdateValue();
                }
                valueType = obj.ValueType;
                return obj.CheckableValue;
            }
        }

        /// <summary>
        /// Gets a value of the specified object.
        /// </summary>
        /// <param name="oid">OID of the object.</param>
        /// <param name="bUpdateValue">If bUpdateValue is true, then Requested event is signaled to fetch the new value from the underlying program logic.</param>
        /// <exception cref="ArgumentException">oid.Count &lt; minOidLength.</exception>
        public object GetValue(QualeliaSnmpOid oid, bool bUpdateValue = false)
        {
            var type = QualeliaSnmpValueType.Unknown;
            // The out type is discarded, leaving only the value.
            return GetValue(oid, out type, bUpdateValue);
        }
        #endregion

        public QualeliaSnmpValueType GetValueType(QualeliaSnmpOid oid)
        {
            var type = QualeliaSnmpValueType.Unknown;
            // Throws KeyNotFoundException for an unknown OID instead of returning Unknown.
            GetValue(oid, out type);
            return type;
        }

        /// <summary>
        /// Gets an information structure about an object.
        /// </summary>
        /// <param name="oid">OID of the object.</param>
        /// <param name="bUpdateValue">If bUpdateValue is true, then Requested event is signaled to fetch 
        /// the new value from the underlying program logic.</param>
        public QualeliaSnmpObjectInfo GetObjectInfo(QualeliaSnmpOid oid, bool bUpdateValue = false)
        {
            lock (_shStore.LockObject)
            {
                if (_shStore.Dictionary.TryGetValue(oid, out QualeliaSnmpObjectBase obj) && obj != null)
                {
                    if (bUpdateValue)
                    {
                        obj.UpdateValue();
                    }
                    return new QualeliaSnmpObjectInfo(obj);
                }
                // An OID not stored directly is looked up in the first table whose full OID
                // prefixes it. After that, bare metadata gives an info object with only names.
                // Otherwise the result is null.
                foreach (var table in _tables.Values)
                {
                    if (oid.StartsWith(table.Oid))
                    {
                        return table.GetObjectInfo(oid);
                    }
                }
                _oidMetadataDict.TryGetValue(oid, out QualeliaSnmpOidMetadata md);
                if (md != null)
                {
                    return new QualeliaSnmpObjectInfo(oid)
                    {
                        MibName = md.MibName,
                        MibDescription = md.MibDescription
                    };
                }
                return null;
            }
        }

        #region SNMP objects 

        public string ValueMib2SystemDescr
        {
            get => GetValue(OidMib2SystemDescr) as string;
            set => SetValue(OidMib2SystemDescr, value);
        }

        public QualeliaSnmpOid ValueMib2SystemObjectId
        {
            get => GetValue(OidMib2SystemObjectId) as QualeliaSnmpOid;
            set => SetValue(OidMib2SystemObjectId, value);
        }

        /// <summary>
        /// Hundredths of a second since the process started, not since the engine started. For
        /// example, 90.5 s gives 9050. A uint holds about 497 days of this count.
        /// </summary>
        public uint ValueMib2SystemUpTime => (uint)((DateTime.UtcNow - _startTime).TotalSeconds * 100);

        public string ValueMib2SystemName
        {
            get => GetValue(OidMib2SystemName) as string;
            set => SetValue(OidMib2SystemName, value);
        }

        public string ValueRenviMexName
        {
            get => GetValue(OidRenviMexName) as string;
            private set => SetValue(OidRenviMexName, value);
        }

        public string ValueRenviMexVersion
        {
            get => GetValue(OidRenviMexVersion) as string;
            private set => SetValue(OidRenviMexVersion, value);
        }

        public string ValueQualeliaSnmpHostname
        {
            get => GetValue(OidQualeliaSnmpHostname) as string;
            private set => SetValue(OidQualeliaSnmpHostname, value);
        }

        /// <summary>
        /// Local wall-clock time of day only, for example "14:03:07.1234567". It carries no date.
        /// </summary>
        public string ValueQualeliaSnmpSystemTime => DateTime.Now.TimeOfDay.ToString();

        /// <summary>
        /// Gets or sets a title in the form: "qualelia &lt;XXX&gt; SNMP Agent"
        /// </summary>
        public string ValueQualeliaProductGeneralTitle
        {
            get => GetValue(OidQualeliaProductGeneralTitle) as string;
            set => SetValue(OidQualeliaProductGeneralTitle, value);
        }

        /// <summary>
        /// Format of result will be: v1.2.3 (AUX)
        /// </summary>
        public string ValueQualeliaProductGeneralVersion
        {
            get => GetValue(OidQualeliaProductGeneralVersion) as string;
            private set => SetValue(OidQualeliaProductGeneralVersion, value);
        }

        public void SetValueQualeliaProductGeneralVersion(int major, int minor, int sub, string aux = null)
        {
            // (1, 5, 0, " beta ") gives "v1.5.0 beta". A null or blank aux gives "v1.5.0".
            var strAux = string.IsNullOrWhiteSpace(aux) ? "" : " " + aux.Trim();
            ValueQualeliaProductGeneralVersion = $@"v{major}.{minor}.{sub}{strAux}";
        }

        /// <summary>
        /// Use this call to set the license state of the dongle
        /// </summary>
        public bool ValueQualeliaProductGeneralLicensingIsValid
        {
            get => (bool)GetValue(OidQualeliaProductGeneralLicensingIsValid);
            set => SetValue(OidQualeliaProductGeneralLicensingIsValid, value);
        }

        /// <summary>
        /// Use this call to set the value of Dongle Serial Number
        /// </summary>
        public string ValueQualeliaProductGeneralLicensingSn
        {
            get => GetValue(OidQualeliaProductGeneralLicensingSn) as string;
            set => SetValue(OidQualeliaProductGeneralLicensingSn, value);
        }

        /// <summary>
        /// Use this call to set the value of Hardware ID (that is operating system dependent)
        /// </summary>
        public string ValueQualeliaProductGeneralLicensingHwId
        {
            get => GetValue(OidQualeliaProductGeneralLicensingHwId) as string;
            set => SetValue(OidQualeliaProductGeneralLicensingHwId, value);
        }

        /// <summary>
        /// Use this call to set the value of Customer name
        /// </summary>
        public string ValueQualeliaProductGeneralLicensingCustomer
        {
            get => GetValue(OidQualeliaProductGeneralLicensingCustomer) as string;
            set => SetValue(OidQualeliaProductGeneralLicensingCustomer, value);
        }

        /// <summary>
        /// Use this call to set the value of Time Limit. -1 if no time limit exist.
        /// </summary>
        public int ValueQualeliaProductGeneralLicensingTimeLimit
        {
            get => (int)GetValue(OidQualeliaProductGeneralLicensingTimeLimit);
            set => SetValue(OidQualeliaProductGeneralLicensingTimeLimit, value);
        }

        /// <summary>
        /// Use this call to set the value of Demo Time Limit. 0 if no demo-time.
        /// </summary>
        public int ValueQualeliaProductGeneralLicensingDemoTimeLimit
        {
            get => (int)GetValue(OidQualeliaProductGeneralLicensingDemoTimeLimit);
            set => SetValue(OidQualeliaProductGeneralLicensingDemoTimeLimit, value);
        }

        /// <summary>
        /// Use this call to set the type of dongle. Can be HL, WL, or software-only.
        /// </summary>
        public string ValueQualeliaProductGeneralLicensingType
        {
            get => GetValue(OidQualeliaProductGeneralLicensingType) as string;
            set => SetValue(OidQualeliaProductGeneralLicensingType, value);
        }

        /// <summary>
        /// Use this call to set the value of Software Build Date
        /// </summary>
        /// <remarks>This call is available since v1.5.0.0.</remarks>
        public DateTime ValueQualeliaProductGeneralLicensingSoftwareBuildDate
        {
            // Throws KeyNotFoundException until one of the EUP setters has run.
            get => (DateTime)GetValue(OidQualeliaProductGeneralLicensingSoftwareBuildDate);
            set
            {
                // The four EUP objects are created on the first set of any of them. Until then,
                // all four getters throw KeyNotFoundException.
                CreateEupObjectsIfNotYetExist();
                SetValue(OidQualeliaProductGeneralLicensingSoftwareBuildDate, value);
            }
        }

        /// <summary>
        /// Use this call to set the value of EUP Date
        /// </summary>
        /// <remarks>This call is available since v1.5.0.0.</remarks>
        public DateTime ValueQualeliaProductGeneralLicensingEupDate
        {
            get => (DateTime)GetValue(OidQualeliaProductGeneralLicensingEupDate);
            set
            {
                CreateEupObjectsIfNotYetExist();
                SetValue(OidQualeliaProductGeneralLicensingEupDate, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of EUP Grace Period (in days)
        /// </summary>
        /// <remarks>This call is available since v1.5.0.0.</remarks>
        public int ValueQualeliaProductGeneralLicensingEupGracePeriod
        {
            get => (int)GetValue(OidQualeliaProductGeneralLicensingEupGracePeriod);
            set
            {
                CreateEupObjectsIfNotYetExist();
                SetValue(OidQualeliaProductGeneralLicensingEupGracePeriod, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of EUP Grace Period Active flag
        /// </summary>
        /// <remarks>This call is available since v1.5.0.0.</remarks>
        public bool ValueQualeliaProductGeneralLicensingEupGracePeriodActive
        {
            get => (bool)GetValue(OidQualeliaProductGeneralLicensingEupGracePeriodActive);
            set
            {
                CreateEupObjectsIfNotYetExist();
                SetValue(OidQualeliaProductGeneralLicensingEupGracePeriodActive, value);
            }
        }

        #endregion SNMP objects

        #region user objs

        // Checks if valueType is in range [1000; 9999]
        public static bool IsInEnumRegion(QualeliaSnmpValueType valueType)
        {
            // Only the lower bound is tested here.
            return ((int)valueType >= 1000);
        }

        // Asserts if valueType is in range [1000; 9999]
        private static void AssertInEnumRegion(QualeliaSnmpValueType valueType)
        {
            if (!IsInEnumRegion(valueType))
            {
                throw new ArgumentException($"Value type '{valueType}' does not belong to user-defined enum types region");
            }
        }

        /// <summary>
        /// Gets enum type entry by name.
        /// </summary>
        /// <remarks>
        /// Internal only.
        /// This method is used when user registers a new type and wants to check if the name is already registered.
        /// </remarks>
        /// <param name="enumName">Name of the enum.</param>
        /// <returns>Entry if found, null otherwise.</returns>
        private QualeliaSnmpEnumDataTypeEntry GetEnumDataTypeEntry(string enumName)
        {
            lock (_shStore.LockObject)
            {
                foreach (var entry in _registeredEnums)
                {
                    if (entry.Value.Name == enumName)
                    {
                        return entry.Value;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Gets enum type entry by value type.
        /// </summary>
        /// <param name="valueType">Value type.</param>
        /// <returns>Entry if found, null otherwise.</returns>
        internal QualeliaSnmpEnumDataTypeEntry GetEnumDataTypeEntry(QualeliaSnmpValueType valueType)
        {
            AssertInEnumRegion(valueType);

            lock (_shStore.LockObject)
            {
                return _registeredEnums.TryGetValue(valueType, out var enumEntry) ? enumEntry : null;
            }
        }

        /// <summary>
        /// Gets a name of an enum data type registered with the specified code.
        /// </summary>
        /// <param name="valueType">Enum data type code.</param>
        /// <returns>A name of the data type or null if there is no any data type with the specified code.</returns>
        /// <exception cref="ArgumentException">valueType is not in region [1000; 9999].</exception>
        public string GetEnumDataTypeName(QualeliaSnmpValueType valueType)
        {
            var data = GetEnumDataTypeEntry(valueType);
            return data?.Name;
        }

        /// <summary>
        /// Gets a code of an enum data type with the specified name.
        /// </summary>
        /// <param name="name">Enum data type name.</param>
        /// <returns>A code of the data type or QualeliaSnmpValueType.Unknown if there is no any
        /// data type with the specified name.</returns>
        public QualeliaSnmpValueType GetEnumDataTypeCode(string name)
        {
            var data = GetEnumDataTypeEntry(name);
            return data?.ValueType ?? QualeliaSnmpValueType.Unknown;
        }

        /// <summary>
        /// Gets the description of a numeric constant of a given enum data type.
        /// </summary>
        /// <param name="valueType">Enum data type code.</param>
        /// <param name="intValue">An numeric constant to get a description for.</param>
        /// <returns>The description or null if there is no any enum data type with the specified code or
        /// if there is no value with the specified constant in the given enum data type. </returns>
        /// <exception cref="ArgumentException">valueType is not in region [1000; 9999].</exception>
        public string GetEnumValueName(QualeliaSnmpValueType valueType, int intValue)
        {
            var data = GetEnumDataTypeEntry(valueType);
            return data?.GetValueName(intValue);
        }

        /// <summary>
        /// Registers a new enum data type.
        /// </summary>
        /// <param name="name">A name of the data type.</param>
        /// <param name="description">A text description (this param is optional).</param>
        /// <param name="values">A dictionary of values of the enum data type (a key
        /// is a numeric constant, a value is its name).</param>
        /// <returns>A code of the registered data type.</returns>
        /// <exception cref="ArgumentException">The type name is already registered with other parameters.</exception>
        public QualeliaSnmpValueType RegisterEnumDataType(string name, string description, Dictionary<int, string> values)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Type name is null or whitespace", nameof(name));
            }
            // here I intentionally don't check emptiness of the other params (e.g. description and values) because
            // I really can imagine a case when they are empty. It's just a user's will to register a type with
            // no text description, or a user's will to register an empty enum.

            lock (_shStore.LockObject)
            {
                // check if the name is already registered
                var data = GetEnumDataTypeEntry(name);
                if (data != null)
                {
                    // Registering the same name again with an equal description and the same
                    // key/value pairs returns the existing code. Any difference throws. Dictionary
                    // order does not matter.
                    if (data.Description != description || !CompareDictionaries(data.Values, values))
                    {
                        throw new ArgumentException("Given type name is already registered with other parameters", nameof(name));
                    }
                    return data.ValueType;
                }

                // make a new entry and store the data
                var newCode = ++_registeredEnumCounter;
                data = new QualeliaSnmpEnumDataTypeEntry(name, (QualeliaSnmpValueType)newCode, description,
                    new Dictionary<int, string>(values));
                _registeredEnums.Add(data.ValueType, data);

                return data.ValueType;
            }
        }

        private bool CompareDictionaries<TKey, TValue>(IDictionary<TKey, TValue> first, 
            IDictionary<TKey, TValue> second, IEqualityComparer<TValue> valueComparer = null)
        {
            // Two null dictionaries count as equal here.
            if (ReferenceEquals(first, second))
                return true;
            if (first == null || second == null)
                return false;
            if (first.Count != second.Count)
                return false;

            valueComparer = valueComparer ?? EqualityComparer<TValue>.Default;

            foreach (var kvp in first)
            {
                if (!second.TryGetValue(kvp.Key, out var value))
                    return false;
                if (!valueComparer.Equals(kvp.Value, value)) 
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Unregisters an enum data type.
        /// </summary>
        /// <param name="valueType">Enum data type code that is returned by RegisterEnumDataType.</param>
        /// <param name="deleteCorrespondingValues">Whether to delete all corresponding values or not.</param>
        /// <returns>True, if unregistered. False, if there has not any enum data type with the specified code.</returns>
        /// <exception cref="ArgumentException">valueType is not in region [1000; 9999].</exception>
        /// <exception cref="InvalidOperationException">Trying to unregister a type that is in use.
        /// Use deleteCorrespondingValues = true to unregister anyway.</exception>
        public bool UnregisterEnumDataType(QualeliaSnmpValueType valueType,
            bool deleteCorrespondingValues = false)
        {
            AssertInEnumRegion(valueType);

            lock (_shStore.LockObject)
            {
                if (!IsEnumDataTypeRegistered(valueType))
                {
                    return false;
                }

                // With deletion requested, stored objects of this type and their metadata are
                // removed before the type is dropped. Without it, any object still using the type
                // blocks the call.
                if (deleteCorrespondingValues)
                {
                    DeleteMultipleObjects(valueType);
                }
                else
                {
                    var oids = GetMultipleObjects(valueType);
                    if (oids.Count > 0)
                    {
                        throw new InvalidOperationException(
                            "Trying to unregister a type that is in use. Delete corresponding objects first.");
                    }
                }
                // Returns true, since registration was confirmed above under the same lock.
                return _registeredEnums.Remove(valueType);
            }
        }

        /// <summary>
        /// Checks if the specificed type is registered.
        /// </summary>
        /// <param name="valueType">Enum data type code that is returned by RegisterEnumDataType.</param>
        /// <returns>True - registered, false - otherwise.</returns>
        public bool IsEnumDataTypeRegistered(QualeliaSnmpValueType valueType)
        {
            return _registeredEnums.ContainsKey(valueType);
        }

        private void AssertEnumDataTypeRegistered(QualeliaSnmpValueType valueType)
        {
            if (!IsEnumDataTypeRegistered(valueType))
            {
                throw new ArgumentException($"Enum data type '{valueType}' is not registered.");
            }
        }

        internal Dictionary<QualeliaSnmpValueType, QualeliaSnmpEnumDataTypeEntry> GetAllRegisteredEnumDataTypes()
        {
            return new Dictionary<QualeliaSnmpValueType, QualeliaSnmpEnumDataTypeEntry>(_registeredEnums);
        }

        /// <summary>
        /// Creates a new user data object containing a boolean value.
        /// </summary>
        /// <param name="oidSuffix">OID of the object.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="ArgumentException">Value with suffix already exists. Delete it first.</exception>
        public void CreateUserValue(QualeliaSnmpOid oidSuffix, bool initialValue, string mibName = null, string mibDescription = null,
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            CreateUserValue(oidSuffix, initialValue, QualeliaSnmpValueType.Bool, mibName, mibDescription, handler, tag);
        }

        /// <summary>
        /// Creates a new user data object containing a string value.
        /// </summary>
        /// <param name="oidSuffix">OID of the object.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="ArgumentException">Value with suffix already exists. Delete it first.</exception>
        public void CreateUserValue(QualeliaSnmpOid oidSuffix, string initialValue, string mibName = null, string mibDescription = null,
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            CreateUserValue(oidSuffix, initialValue, QualeliaSnmpValueType.String, mibName, mibDescription, handler, tag);
        }

        /// <summary>
        /// Creates a new user data object containing an int value.
        /// </summary>
        /// <param name="oidSuffix">OID of the object.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="ArgumentException">Value with suffix already exists. Delete it first.</exception>
        public void CreateUserValue(QualeliaSnmpOid oidSuffix, int initialValue, string mibName = null, string mibDescription = null,
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            CreateUserValue(oidSuffix, (object)initialValue, QualeliaSnmpValueType.Int32, mibName, mibDescription, handler, tag);
        }

        /// <summary>
        /// Creates a new user data object containing a uint value.
        /// </summary>
        /// <param name="oidSuffix">OID of the object.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="ArgumentException">Value with suffix already exists. Delete it first.</exception>
        public void CreateUserValue(QualeliaSnmpOid oidSuffix, uint initialValue, string mibName = null, string mibDescription = null,
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            CreateUserValue(oidSuffix, (object)initialValue, QualeliaSnmpValueType.Uint32, mibName, mibDescription, handler, tag);
        }

        /// <summary>
        /// Creates a new user data object containing a float value.
        /// </summary>
        /// <param name="oidSuffix">OID of the object.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="valueType">Data type of the object (only QualeliaSnmpValueType.FloatStr and QualeliaSnmpValueType.FloatTc types are valid for float numbers).</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="ArgumentOutOfRangeException">Wrong value type.</exception>
        /// <exception cref="ArgumentException">Value with suffix already exists. Delete it first.</exception>
        public void CreateUserValue(QualeliaSnmpOid oidSuffix, float initialValue, QualeliaSnmpValueType valueType = QualeliaSnmpValueType.FloatStr,
            string mibName = null, string mibDescription = null,
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            if (valueType != QualeliaSnmpValueType.FloatTc && valueType != QualeliaSnmpValueType.FloatStr)
            {
                throw new ArgumentOutOfRangeException(nameof(valueType), valueType,
                    $"Only {QualeliaSnmpValueType.FloatStr} and {QualeliaSnmpValueType.FloatTc} types are supported for a float value");
            }
            CreateUserValue(oidSuffix, (object)initialValue, valueType,
                mibName, mibDescription, handler, tag);
        }

        /// <summary>
        /// Creates a new user data object containing a double value.
        /// </summary>
        /// <param name="oidSuffix">OID of the object.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="valueType">Data type of the object (only QualeliaSnmpValueType.DoubleStr and QualeliaSnmpValueType.DoubleTc types are valid for double numbers).</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="ArgumentOutOfRangeException">Wrong value type.</exception>
        /// <exception cref="ArgumentException">Value with suffix already exists. Delete it first.</exception>
        public void CreateUserValue(QualeliaSnmpOid oidSuffix, double initialValue, QualeliaSnmpValueType valueType = QualeliaSnmpValueType.DoubleStr,
            string mibName = null, string mibDescription = null, 
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            if (valueType != QualeliaSnmpValueType.DoubleTc && valueType != QualeliaSnmpValueType.DoubleStr)
            {
                throw new ArgumentOutOfRangeException(nameof(valueType), valueType,
                    $"Only {QualeliaSnmpValueType.DoubleStr} and {QualeliaSnmpValueType.DoubleTc} types are supported for a double value");

            }
            CreateUserValue(oidSuffix, (object)initialValue, valueType,
                mibName, mibDescription, handler, tag);
        }

        /// <summary>
        /// Creates a new user data object containing a DateTime value.
        /// </summary>
        /// <param name="oidSuffix">OID of the object.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="valueType">Data type of the object (only QualeliaSnmpValueType.DateTimeStr and QualeliaSnmpValueType.DateTimeTc types are valid for double numbers).</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="ArgumentOutOfRangeException">Wrong value type.</exception>
        /// <exception cref="ArgumentException">Value with suffix already exists. Delete it first.</exception>
        public void CreateUserValue(QualeliaSnmpOid oidSuffix, DateTime initialValue, QualeliaSnmpValueType valueType = QualeliaSnmpValueType.DateTimeStr,
            string mibName = null, string mibDescription = null,
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            if (valueType != QualeliaSnmpValueType.DateTimeTc && valueType != QualeliaSnmpValueType.DateTimeStr)
            {
                throw new ArgumentOutOfRangeException(nameof(valueType), valueType,
                    $"Only {QualeliaSnmpValueType.DateTimeStr} and {QualeliaSnmpValueType.DateTimeTc} types are supported for a DateTime value");

            }
            CreateUserValue(oidSuffix, (object)initialValue, valueType, mibName, mibDescription, handler, tag);
        }

        /// <summary>
        /// Creates a new user data object containing an enum value.
        /// </summary>
        /// <param name="oidSuffix">OID suffix of the object.</param>
        /// <param name="valueType">Enum data type code.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        public void CreateEnumUserValue(QualeliaSnmpOid oidSuffix, QualeliaSnmpValueType valueType, int initialValue,
            string mibName = null, string mibDescription = null, 
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            AssertInEnumRegion(valueType);
            AssertEnumDataTypeRegistered(valueType);
            CreateUserValue(oidSuffix, (object)initialValue, valueType, mibName, mibDescription, handler, tag);
        }

        /// <summary>
        /// Creates a new user data 
        /// </summary>
        /// <param name="oidSuffix">OID of the object.</param>
        /// <param name="initialValue">An initial value of the object.</param>
        /// <param name="valueType">A data type of the object.</param>
        /// <param name="mibName">MIB name of the new object.</param>
        /// <param name="mibDescription">MIB text description of the new object.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="ArgumentException">Value with suffix already exists. Delete it first.</exception>
        public void CreateUserValue(QualeliaSnmpOid oidSuffix, object initialValue, QualeliaSnmpValueType valueType,
            string mibName = null, string mibDescription = null, EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            // User-value creation is rate limited through the same internal counter as SetValue.
            DosProtectionInternal.CountAction();
            if (DosProtectionInternal.IsBanned)
            {
                throw new QualeliaSnmpIsBannedException();
            }

            // The suffix is resolved outside the lock. A null suffix throws before any lock or
            // store change, though the action was already counted above.
            QualeliaSnmpOid oid = GetFullOidForUserOidSuffix(oidSuffix);

            lock (_shStore.LockObject)
            {
                // An existing OID is rejected with a message naming the suffix. CreateUserObject
                // would otherwise fail in Dictionary.Add with a generic duplicate-key error.
                if (_shStore.Dictionary.ContainsKey(oid))
                {
                    throw new ArgumentException($@"Value with suffix '{oidSuffix}' already exists. Delete it first.", nameof(oidSuffix));
                }
                CreateUserObject(oid, false, initialValue, valueType, mibName, mibDescription, handler, tag);
            }
        }

        /// <summary>
        /// Deletes a user-defined value.
        /// </summary>
        /// <param name="oidSuffix">OID suffix of the object.</param>
        /// <returns>True if the value has been successfully deleted. False if there was not any value with the provided OID.</returns>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public bool DeleteUserValue(QualeliaSnmpOid oidSuffix)
        {
            DosProtectionInternal.CountAction();
            if (DosProtectionInternal.IsBanned)
            {
                throw new QualeliaSnmpIsBannedException();
            }

            lock (_shStore.LockObject)
            {
                // The suffix is resolved inside the lock, so the removal happens in one step with
                // no other writer in between.
                var oid = GetFullOidForUserOidSuffix(oidSuffix);
                // The metadata is removed even when no value exists, and the result reflects only
                // the store removal.
                _oidMetadataDict.Remove(oid);
                return _shStore.Dictionary.Remove(oid);
            }
        }

        /// <summary>
        /// Deletes all user-defined values from the SNMP tree. You must be sure it's OK.
        /// </summary>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void DeleteAllUserValues()
        {
            // Same as passing null: every stored value under the product-specific branch is
            // removed.
            DeleteMultipleUserValues(null);
        }

        /// <summary>
        /// Deletes user-defined values prefixed by oidPrefix.
        /// </summary>
        /// <param name="oidPrefix">OID prefix.</param>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void DeleteMultipleUserValues(QualeliaSnmpOid oidPrefix)
        {
            if (oidPrefix == null)
            {
                // Null means the whole product-specific branch. Only metadata of OIDs that have a
                // stored object is removed with them.
                oidPrefix = OidQualeliaProductSpecific;
            }
            else
            {
                oidPrefix = GetFullOidForUserOidSuffix(oidPrefix);
            }
            // Objects of any type under the prefix are removed, together with metadata for the
            // OIDs that were in the store.
            DeleteMultipleObjects(oidPrefix);
        }

        /// <summary>
        /// Sets a new value to the object. Do not call this method in the Requested event.
        /// </summary>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void SetUserValue(QualeliaSnmpOid oidSuffix, string value)
        {
            SetUserValue(oidSuffix, (object) value);
        }

        /// <summary>
        /// Sets a new value to the object. Do not call this method in the Requested event.
        /// </summary>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void SetUserValue(QualeliaSnmpOid oidSuffix, bool value)
        {
            SetUserValue(oidSuffix, (object)value);
        }

        /// <summary>
        /// Sets a new value to the object. Do not call this method in the Requested event.
        /// </summary>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void SetUserValue(QualeliaSnmpOid oidSuffix, int value)
        {
            SetUserValue(oidSuffix, (object)value);
        }

        /// <summary>
        /// Sets a new value to the object. Do not call this method in the Requested event.
        /// </summary>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void SetUserValue(QualeliaSnmpOid oidSuffix, uint value)
        {
            SetUserValue(oidSuffix, (object)value);
        }

        /// <summary>
        /// Sets a new value to the object. Do not call this method in the Requested event.
        /// </summary>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void SetUserValue(QualeliaSnmpOid oidSuffix, float value)
        {
            SetUserValue(oidSuffix, (object)value);
        }

        /// <summary>
        /// Sets a new value to the object. Do not call this method in the Requested event.
        /// </summary>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void SetUserValue(QualeliaSnmpOid oidSuffix, double value)
        {
            SetUserValue(oidSuffix, (object)value);
        }

        /// <summary>
        /// Sets a new value to the object. Do not call this method in the Requested event.
        /// </summary>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void SetUserValue(QualeliaSnmpOid oidSuffix, DateTime value)
        {
            SetUserValue(oidSuffix, (object)value);
        }

        /// <summary>
        /// Sets a new value to the object. Do not call this method in the Requested event.
        /// </summary>
        /// <param name="oidSuffix">OID suffix of the object.</param>
        /// <param name="value">A value to set.</param>
        /// <exception cref="ArgumentException">Type of the provided value is not valid for this object.</exception>
        /// <exception cref="InvalidOperationException">The object is read-only.</exception>
        /// <exception cref="OverflowException">The provided value is too long and cannot assigned.</exception>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        private void SetUserValue(QualeliaSnmpOid oidSuffix, object value)
        {
            // Goes through SetValue, so the same rate limit and type checks apply to user values.
            SetValue(GetFullOidForUserOidSuffix(oidSuffix), value);
        }

        /// <summary>
        /// Gets a value of the specified object.
        /// </summary>
        /// <param name="oidSuffix">OID suffix of the object.</param>
        /// <param name="bUpdateValue">If bUpdateValue is true, then Requested event is signaled to fetch the new value from the underlying program logic.</param>
        /// <returns>The value of the object.</returns>
        public object GetUserValue(QualeliaSnmpOid oidSuffix, bool bUpdateValue = false)
        {
            var type = QualeliaSnmpValueType.Unknown;
            return GetUserValue(oidSuffix, out type, bUpdateValue);
        }

        /// <summary>
        /// Gets a value of the specified object.
        /// </summary>
        /// <param name="oidSuffix">OID suffix of the object.</param>
        /// <param name="valueType">The data type of the object.</param>
        /// <param name="bUpdateValue">If bUpdateValue is true, then Requested event is signaled to fetch the new value from the underlying program logic.</param>
        /// <returns>The value of the object.</returns>
        public object GetUserValue(QualeliaSnmpOid oidSuffix, out QualeliaSnmpValueType valueType, bool bUpdateValue = false)
        {
            // The suffix is resolved before the lookup, so an unknown suffix throws
            // KeyNotFoundException naming the full OID.
            return GetValue(GetFullOidForUserOidSuffix(oidSuffix), out valueType, bUpdateValue);
        }

        /// <summary>
        /// Gets converted OID.
        /// </summary>
        /// <param name="oidSuffix">OID suffix of a user value.</param>
        /// <returns>Full OID</returns>
        public QualeliaSnmpOid GetFullOidForUserOidSuffix(QualeliaSnmpOid oidSuffix)
        {
            if (oidSuffix == null)
                throw new ArgumentNullException(nameof(oidSuffix));
            // Appends the suffix to the product-specific branch. For product 3, suffix 2.1 becomes
            // 1.3.6.1.4.1.45120.3.1.2.1.
            return OidQualeliaProductSpecific + oidSuffix;
        }

        /// <summary>
        /// Gets reverted OID converted by GetFullOidForUserOidSuffix.
        /// </summary>
        /// <param name="fullOid">Full OID of a user value</param>
        /// <returns>OID suffix</returns>
        public QualeliaSnmpOid GetOidSuffixForFullOid(QualeliaSnmpOid fullOid)
        {
            if (fullOid == null)
                throw new ArgumentNullException(nameof(fullOid));
            // Null when fullOid does not lie under the product-specific branch, as
            // AssertLeafConsistency relies on.
            return fullOid - OidQualeliaProductSpecific;
        }

        /// <summary>
        /// Returns a new list, so sorting does not touch _tables.
        /// </summary>
        internal List<QualeliaSnmpTable> GetListOfAllTables()
        {
            var l = new List<QualeliaSnmpTable>(_tables.Values);
            // The sort uses the default comparer of QualeliaSnmpTable.
            l.Sort();
            return l;
        }

        /// <summary>
        /// Creates a new table. Then you need to create columns via CreateTableColumn() and then rows via CreateTableRow().
        /// The purpose of this container is simply to gather values to display them in a table form.
        /// </summary>
        /// <param name="oidTable">Table OID suffix.</param>
        /// <param name="mibName">A name of the table: valid MIB object name without numbers at the end (it will be used with colId/rowIndex postfix by SNMP client).</param>
        /// <param name="mibDescription">A text description.</param>
        public void CreateTable(QualeliaSnmpOid oidTable, string mibName, string mibDescription)
        {
            // Tables are keyed by their suffix, not their full OID. DeleteMultipleTables and
            // AssertIsMibNameUnique compare against these suffixes.
            if (_tables.ContainsKey(oidTable))
            {
                throw new ArgumentException($"Table with suffix '{oidTable}' already exists. Delete it first.", nameof(oidTable));
            }
            var fullOidTable = GetFullOidForUserOidSuffix(oidTable);
            // The leaf check runs on the full OID, so a table cannot sit beneath an existing
            // value.
            AssertLeafConsistency(fullOidTable);
            /*
             * "RFC1212 defines the syntax to be used in any module which is intended to
                adhere to the SMI.  However, this document does not specify the rules
                by which each textual name must be unique.  A particular convention,
                which has been found useful, is provided here for recommendation.." RFC 3781, p. 27
             */
            if (!QualeliaSnmpMibGenerator.IsAlphadigitalLowerCamelName(mibName))
            {
                // Thrown before the table is created, so a bad name leaves no entry in _tables.
                throw new FormatException($"Wrong object name '{mibName}'. " + 
                                          "It should consist only of english letters, digits and start with a lowercase letter.");
            }
            var table = new QualeliaSnmpTable(this, fullOidTable, mibName, mibDescription);
            // The table is registered only after both the leaf check and the name check have
            // passed.
            _tables.Add(oidTable, table);
        }

        /// <summary>
        /// Creates a column in the specified table.
        /// </summary>
        /// <param name="oidTable">Table OID suffix.</param>
        /// <param name="columnId">A positive ID of the column. It will be appended to mibName by SNMP client. This is the ID value, not an index.</param>
        /// <param name="valueType">A column data type.</param>
        /// <param name="mibName">A name of the column. Valid MIB name.</param>
        /// <param name="mibDescription">A text description.</param>
        public void CreateTableColumn(QualeliaSnmpOid oidTable, uint columnId, QualeliaSnmpValueType valueType, string mibName, string mibDescription)
        {
            // 0 is rejected so that every column ID is positive.
            if (columnId == 0)
            {
                throw new ArgumentException("ColumnId must be non-zero", nameof(columnId));
            }
            if (!_tables.TryGetValue(oidTable, out QualeliaSnmpTable table))
            {
                throw new KeyNotFoundException(oidTable.ToString());
            }
            // Duplicate columns and type rules are left to the table itself.
            table.CreateColumn(columnId, mibName, mibDescription, valueType);
        }

        /// <summary>
        /// Creates a row in the specified table.
        /// </summary>
        /// <param name="oidTable">Table OID suffix.</param>
        /// <param name="rowIndex">A row index.</param>
        /// <param name="colData">A data to be inserted in the row. The object's type will be automatically detected.</param>
        /// <param name="handler">A method which will handle a value requested event.</param>
        /// <param name="tag">An arbitrary user-defined value.</param>
        /// <exception cref="QualeliaSnmpIsBannedException">DosProtectionInternal prohibited the performing of this action.</exception>
        public void CreateTableRow(QualeliaSnmpOid oidTable, uint rowIndex, object[] colData, 
            EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler = null, object tag = null)
        {
            if (!_tables.TryGetValue(oidTable, out QualeliaSnmpTable table))
            {
                throw new KeyNotFoundException(oidTable.ToString());
            }
            // Row creation and its checks are delegated to the table.
            table.CreateRow(rowIndex, colData, handler, tag);
        }

        /// <summary>
        /// Deletes all rows of a table.
        /// </summary>
        /// <param name="oidTable">Table OID suffix.</param>
        public void DeleteTableRows(QualeliaSnmpOid oidTable)
        {
            // An unknown table is ignored rather than reported.
            if (!_tables.TryGetValue(oidTable, out QualeliaSnmpTable table))
            {
                return;
            }
            table.RemoveAllRows();
        }

        /// <summary>
        /// Deletes a table structure and data in it.
        /// </summary>
        /// <param name="oidTable">Table OID suffix.</param>
        public void DeleteTable(QualeliaSnmpOid oidTable)
        {
            if (!_tables.TryGetValue(oidTable, out QualeliaSnmpTable table))
            {
                return;
            }
            // Rows are removed before the table leaves _tables, so its objects go with it.
            table.RemoveAllRows();
            _tables.Remove(oidTable);
            // Removes metadata for the table's suffix and everything under it, including column
            // names.
            DeleteMultipleUserOidMetadata(oidTable);
        }

        /// <summary>
        /// Deletes table structures and data in them prefixed by oidPrefix or deletes all.
        /// </summary>
        /// <param name="oidPrefix">OID prefix or null to delete all tables.</param>
        public void DeleteMultipleTables(QualeliaSnmpOid oidPrefix)
        {
            List<QualeliaSnmpOid> tables;
            if (oidPrefix == null)
            {
                // The keys are copied first because DeleteTable removes entries from _tables.
                tables = new List<QualeliaSnmpOid>(_tables.Keys);
            }
            else
            {
                // The prefix is matched against table suffixes, not full OIDs.
                tables = _tables.Keys.Where(key => key.StartsWith(oidPrefix)).ToList();
            }

            foreach (var oidTbl in tables)
            {
                DeleteTable(oidTbl);
            }
        }

        /// <summary>
        /// Checks if a table with a given suffix exists.
        /// </summary>
        /// <param name="oidTable">Table OID suffix.</param>
        /// <returns></returns>
        public bool DoesTableExist(QualeliaSnmpOid oidTable)
        {
            return _tables.ContainsKey(oidTable);
        }

        #endregion User vals and tables

        #region DosProtection handlers
        /// <summary>
        /// DosProtectionInternal.BanStarted handler
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">See description</param>
        private void DosProtectionInternalBanStarted(object sender, BanStartedEventArgs e)
        {
            LogMessage(
                $@"DosProtectionInternalSet_BanStarted: act={e.ActionsPerformed}, act/sec={(int)e.ActionsPerSecond}, ts={
                    (int)e.MonitoringPeriod.TotalMilliseconds}, bDur={(int)e.BanDuration.TotalMilliseconds}");
        }

        /// <summary>
        /// DosProtectionInternal.BanEnded handler
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        private void DosProtectionInternalBanEnded(object sender, EventArgs e)
        {
            LogMessage("DosProtectionInternalSet_BanEnded");
        }

        /// <summary>
        /// DosProtectionExternal.BanStarted handler
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">See description</param>
        private void DosProtectionExternal_BanStarted(object sender, BanStartedEventArgs e)
        {
            LogMessage(
                $@"DosProtectionExternal_BanStarted: act={e.ActionsPerformed}, act/sec={(int)e.ActionsPerSecond}, ts={
                    (int)e.MonitoringPeriod.TotalMilliseconds}, bDur={(int)e.BanDuration.TotalMilliseconds}");

            // Stops the engine but keeps WantToStart, so the matching BanEnded handler brings it
            // back.
            StopEngine();
        }

        /// <summary>
        /// DosProtectionExternal.BanEnded handler
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        private void DosProtectionExternal_BanEnded(object sender, EventArgs e)
        {
            LogMessage("DosProtectionExternal_BanEnded");
            // Restart returns without starting if Stop was called during the ban.
            Restart();
        }

        /// <summary>
        /// _shEngine.ExceptionRaised handler
        /// </summary>
        /// <param name="sender">See https://github.com/lextm/sharpsnmp</param>
        /// <param name="e">See https://github.com/lextm/sharpsnmp</param>
        private void ShEngine_ExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {
            // https://github.com/lextm/sharpsnmp
            LogMessage($"Engine Ex={e.Exception}");
        }

        /// <summary>
        /// _shEngine.Listener.ExceptionRaised handler
        /// </summary>
        /// <param name="sender">See https://github.com/lextm/sharpsnmp</param>
        /// <param name="e">See https://github.com/lextm/sharpsnmp</param>
        private void Listener_ExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {
            // https://github.com/lextm/sharpsnmp
            LogMessage($"Listener Ex={e.Exception}");
        }

        /// <summary>
        /// _shEngine.Listener.MessageReceived handler
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">See https://github.com/lextm/sharpsnmp</param>
        private void Listener_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Every received message counts toward the external limit. While banned, the message
            // is neither recorded in diagnostics nor raised as SnmpMessageReceived.
            DosProtectionExternal.CountAction();
            if (DosProtectionExternal.IsBanned)
            {
                return;
            }

            _snmpDiag.OnMessageReceived(e);

            // The sender endpoint is passed on, or null when no event data is present.
            SnmpMessageReceived?.Invoke(this, new QualeliaSnmpMessageReceivedEventArgs(this, e?.Sender));
        }

        /// <summary>
        /// _shEngine.Listener.MessageReceived handler just for logging messages
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        private void Listener_MessageReceivedLogMessage(object sender, MessageReceivedEventArgs e)
        {
            // message received handler
            if (Logger == null)
            {
                return;
            }

            // Without a message the fixed text is logged; otherwise version, privacy provider and
            // message ID are logged.
            var msgText = e.Message == null ? "Message received (null)" :
                $@"MsgRcv (v={e.Message.Version}, e={e
                    }, pp={e.Message.Privacy}, id={(uint)e.Message.MessageId()})";

            LogMessage(msgText);
        }

        #endregion DosProtection

        #region Log messages
        private void LogMessage(string msg)
        {
            // Every message gets the "renviMex:" prefix. Nothing is logged while Logger is null.
            Logger?.Invoke($"renviMex: {msg}");
        }

        #endregion Log messages

        #region MIB metadata methods
        public void SetUserOidMetadata(QualeliaSnmpOid oidSuffix, string mibName, string mibDescription = null, string guiCaption = null)
        {
            SetOidMetadata(GetFullOidForUserOidSuffix(oidSuffix), mibName, mibDescription, guiCaption);
        }

        public void SetOidMetadata(QualeliaSnmpOid oid, string guiCaption)
        {
            SetGuiCaption(oid, guiCaption);
        }

        private void SetOidMetadata(QualeliaSnmpOid oid, string mibName, string mibDescription, string guiCaption)
        {
            var md = new QualeliaSnmpOidMetadata(oid, mibName, mibDescription, guiCaption);
            SetOidMetadata(md, true);
        }

        private void SetOidMetadata(QualeliaSnmpOidMetadata md, bool performMibNameCheck)
        {
            if (performMibNameCheck)
            {
                // throws 
                md.MibName = QualeliaSnmpMibGenerator.CheckMibNameAndResolveWildcard(this, md.Oid, md.MibName);
                AssertIsMibNameUnique(md.Oid, md.MibName);
            }
            // The description is normalized even when the name check is skipped.
            md.MibDescription = QualeliaSnmpMibGenerator.NormalizeObjectDescription(md.MibDescription);
            lock (_shStore.LockObject)
            {
                // This overwrites any earlier metadata for the OID.
                _oidMetadataDict[md.Oid] = md;
            }
        }

        public QualeliaSnmpOidMetadata GetUserOidMetadata(QualeliaSnmpOid oidSuffix)
        {
            return GetOidMetadata(GetFullOidForUserOidSuffix(oidSuffix));
        }

        public QualeliaSnmpOidMetadata GetOidMetadata(QualeliaSnmpOid oid)
        {
            lock (_shStore.LockObject)
            {
                // Returns a copy, so changes to it are stored only by passing it back through
                // SetOidMetadata, as the Set* helpers below do.
                return _oidMetadataDict.TryGetValue(oid, out QualeliaSnmpOidMetadata md) ? 
                    new QualeliaSnmpOidMetadata(md) : null;
            }
        }

        public bool DeleteUserOidMetadata(QualeliaSnmpOid oidSuffix)
        {
            return DeleteOidMetadata(GetFullOidForUserOidSuffix(oidSuffix));
        }

        private bool DeleteOidMetadata(QualeliaSnmpOid oid)
        {
            lock (_shStore.LockObject)
            {
                return _oidMetadataDict.Remove(oid);
            }
        }

        /// <summary>
        /// Deletes MIB metadata of user values prefixed by oidSuffix or of all user values if oidSuffix is null.
        /// </summary>
        /// <param name="oidSuffix">OID prefix or null to delete all user OIDs metadata.</param>
        public void DeleteMultipleUserOidMetadata(QualeliaSnmpOid oidSuffix)
        {
            // A null suffix throws ArgumentNullException here rather than meaning "all".
            DeleteMultipleOidMetadata(GetFullOidForUserOidSuffix(oidSuffix));
        }

        private void DeleteMultipleOidMetadata(QualeliaSnmpOid oid)
        {
            lock (_shStore.LockObject)
            {
                foreach (var key in _oidMetadataDict.Keys.ToArray())
                {
                    if (key.StartsWith(oid))
                    {
                        _oidMetadataDict.Remove(key);
                    }
                }
            }
        }

        public void DeleteAllUserOidMetadata()
        {
            lock (_shStore.LockObject)
            {
                foreach (var key in _oidMetadataDict.Keys.ToArray())
                {
                    // Keeps the metadata of the branch node itself and removes only what lies
                    // beneath it.
                    if (key.StartsWith(OidQualeliaProductSpecific) && key != OidQualeliaProductSpecific)
                    {
                        _oidMetadataDict.Remove(key);
                    }
                }
            }
        }

        private void DeleteAllOidMetadata()
        {
            lock (_shStore.LockObject)
            {
                _oidMetadataDict.Clear();
            }
        }

        private void AssertIsMibNameUnique(QualeliaSnmpOid oid, string mibName)
        {
            // Note that multiple OIDs can have the same MIB name as long as they belong to the same table
            if (mibName == null)
                return;
            lock (_shStore.LockObject)
            {
                var oidByMibName = GetOidByMibName(mibName);
                // An OID keeping its own name passes. A clash with another OID throws unless both
                // lie in one table.
                if (oidByMibName != null && !oidByMibName.Equals(oid))    // normally, should occur only if we update data
                {
                    var valueSuffix = GetOidSuffixForFullOid(oid);
                    var valueWithExistedNameSuffix = GetOidSuffixForFullOid(oidByMibName);
                    if (valueSuffix != null && valueWithExistedNameSuffix != null)
                    {
                        // values with such names may exist only within one table
                        foreach (var kvp in _tables)
                        {
                            var oidTable = kvp.Key;
                            // if both values are within one table, it's allowed
                            if (valueSuffix.StartsWith(oidTable) && 
                                valueWithExistedNameSuffix.StartsWith(oidTable))
                            {
                                return;
                            }
                        }
                        throw new InvalidOperationException($@"Cannot set MIB name '{mibName
                            }' for user oid '{valueSuffix}', because this name is already in use by user oid '{valueWithExistedNameSuffix}'");
                    }
                    else
                    {
                        throw new InvalidOperationException($@"Cannot set MIB name '{mibName
                            }' for oid '{oid}', because this name is already in use by oid '{oidByMibName}'");
                    }
                }
            }
        }

        public QualeliaSnmpOid GetOidByMibName(string mibName)
        {
            if (mibName == null) return null;
            lock (_shStore.LockObject)
            {
                // When no entry matches, FirstOrDefault gives a default pair whose Key is null.
                var entry = _oidMetadataDict.FirstOrDefault(kvp => kvp.Value.MibName == mibName);
                return entry.Key;
            }
        }

        internal string GetMibName(QualeliaSnmpOid oid)
        {
            return GetOidMetadata(oid)?.MibName;
        }

        internal string GetMibDescription(QualeliaSnmpOid oid)
        {
            return GetOidMetadata(oid)?.MibDescription;
        }

        internal string GetGuiCaption(QualeliaSnmpOid oid)
        {
            return GetOidMetadata(oid)?.GuiCaption;
        }

        internal void SetMibName(QualeliaSnmpOid oid, string mibName)
        {
            // Read-modify-write on a copy. A missing entry starts from empty metadata.
            var md = GetOidMetadata(oid) ?? new QualeliaSnmpOidMetadata(oid, null, null, null);
            md.MibName = mibName;
            SetOidMetadata(md, true);
        }

        internal void SetMibDescription(QualeliaSnmpOid oid, string mibDescription)
        {
            var md = GetOidMetadata(oid) ?? new QualeliaSnmpOidMetadata(oid, null, null, null);
            md.MibDescription = mibDescription;
            // The name is unchanged here, so the uniqueness check is skipped.
            SetOidMetadata(md, false);
        }

        private void SetMibNameAndDescription(QualeliaSnmpOid oid, string mibName, string mibDescription)
        {
            var md = GetOidMetadata(oid) ?? new QualeliaSnmpOidMetadata(oid, null, null, null);
            md.MibName = mibName;
            md.MibDescription = mibDescription;
            SetOidMetadata(md, true);
        }

        internal void SetGuiCaption(QualeliaSnmpOid oid, string guiCaption)
        {
            var md = GetOidMetadata(oid) ?? new QualeliaSnmpOidMetadata(oid, null, null, null);
            md.GuiCaption = guiCaption;
            // Only the caption changes, so the name check is skipped.
            SetOidMetadata(md, false);
        }
        #endregion MIB metadata methods

        public static int DefaultLocalPortBase { get; } = 1611;

        #region Dispose
        private bool _isDisposed;

        /// <summary>
        /// Stop runs on both paths, so a finalized instance also releases its ports. Managed
        /// helpers are disposed only from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                Stop();

                if (disposing)
                {
                    _snmpDiag.Dispose();
                    DosProtectionInternal.Dispose();
                    DosProtectionExternal.Dispose();
                }

                // Set only after the cleanup, so a second Dispose call does nothing.
                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because Dispose(true) has already stopped the engine.
            GC.SuppressFinalize(this);
        }
        #endregion Dispose

        #region SNMP diagnostics
        /// <summary>
        /// Gets/sets client's maximal inactivity time in seconds.
        /// If time is greater than this value, client will be removed from the list.
        /// </summary>
        public int ClientInactivityTime
        {
            get => _snmpDiag.ClientInactivityTime;
            // The diagnostics object applies this value to its own client list.
            set => _snmpDiag.ClientInactivityTime = value;
        }

        public List<QualeliaSnmpDiagClient> GetClients()
        {
            return _snmpDiag.GetClients();
        }

        public void ClearClients()
        {
            _snmpDiag.Clear();
        }
        #endregion SNMP diagnostics
    }
}
