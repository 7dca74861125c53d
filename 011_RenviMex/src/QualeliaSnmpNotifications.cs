namespace RenviMex
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading.Tasks;
    using Lextm.SharpSnmpLib;
    using Lextm.SharpSnmpLib.Messaging;
    using Lextm.SharpSnmpLib.Security;

    /// <summary>
    /// A SNMP Trap (Notification-Type)
    /// </summary>
    public class QualeliaSnmpTrap : QualeliaSnmpNotificationBase
    {
        public QualeliaSnmpTrap(QualeliaSnmp lib) : base(lib)
        {
        }

        /// <summary>
        /// The trap OID, uptime and variables are shared by every version; only the message framing
        /// and the security differ.
        /// </summary>
        protected override Task StartSend(int requestId, ObjectIdentifier oid, List<Variable> vars, IPEndPoint endPoint)
        {
            switch (ProtocolVersion)
            {
                case VersionCode.V1:
                    // SNMP v1 traps carry a generic code and an enterprise OID; here linkUp is
                    // always sent as the generic code, with specific code 0.
                    return new TrapV1Message(Lextm.SharpSnmpLib.VersionCode.V1, LocalIp, new OctetString(CommunityString), oid, GenericCode.LinkUp, 0, Lib.ValueMib2SystemUpTime, vars).SendAsync(endPoint);
                case VersionCode.V2:
                    // SNMP v2 uses community-based security, with the uptime and trap OID added by
                    // the library as the first variable bindings.
                    return Messenger.SendTrapV2Async(requestId, Lextm.SharpSnmpLib.VersionCode.V2, endPoint, new OctetString(CommunityString), oid, Lib.ValueMib2SystemUpTime, vars);
                case VersionCode.V3:
{
                        // The privacy provider also carries the authentication settings that SNMP
                        // v3 uses to secure the message.
                        IPrivacyProvider privacy = PrivacyProvider;
                        // Engine boots, time and the maximum message size are passed as 0, and a
                        // fixed context name is used.
                        return new TrapV2Message(
                            Lextm.SharpSnmpLib.VersionCode.V3,
                            0,
                            requestId,
                            new OctetString(User.Username),
                            oid,
                            Lib.ValueMib2SystemUpTime,
                            vars,
                            privacy,
                            0,
                            new OctetString("qualelia SNMP Engine"),
                            0,
                            0).SendAsync(endPoint);
                    }
                default:
                    // Only versions 1, 2 and 3 can be sent; any other value throws.
                    throw new NotSupportedException();
            }
        }
    }

    class QualeliaSnmpNotificationSendArgs
    {
        public int RequestId { get; set; }
        public IPEndPoint EndPoint { get; set; }
        public OctetString CommunityString { get; set; }
        public ObjectIdentifier Oid { get; set; }
        public uint UpTime { get; set; }
        public List<Variable> Vars { get; set; }
        public IPrivacyProvider PrivacyProvider { get; set; }
    }

    /// <summary>
    /// Used to return a requestId from a SendTrapAsync() call to a caller.
    /// </summary>
    public class QualeliaSnmpRequestIdContainer
    {
        /// <summary>
        /// Our internal unique request id that is used for our send trap queue
        /// </summary>
        public int RequestId { get; set; }
    }

    /// <summary>
    /// Used to report the results of a send task back to the MIB
    /// </summary>
    public class QualeliaSnmpNotificationSendFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Our internal unique request id that is used for our send trap queue
        /// </summary>
        public int RequestId { get; set; }
        
        /// <summary>
        /// OID of the trap or notification that has been claimed to be sent
        /// </summary>
        public QualeliaSnmpOid Oid { get; set; }

        /// <summary>
        /// Value of the trap or notification that has been claimed to be sent
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// True if the task completed successfully, false if an exception has been thrown during processing
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// In case Success == false this property contains the exception thrown while sending the trap
        /// </summary>
        public Exception Exception { get; set; }

        public QualeliaSnmpNotificationSendFinishedEventArgs()
        {
        }
    }
}
