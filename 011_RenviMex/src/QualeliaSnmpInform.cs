/*
 * Sends SNMP inform requests on top of the shared notification base, which holds the protocol
 * version, community string, user and privacy settings. StartSend chooses the path by
 * ProtocolVersion: v2 sends at once with the community string and the library's system uptime
 * value, while v3 runs on a started Task that first performs engine discovery against the
 * destination and then sends with the returned report. Version 1 is refused both when configured
 * and when sending, since SNMPv1 defines no inform request.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;

namespace RenviMex
{
    public class QualeliaSnmpInform : QualeliaSnmpNotificationBase
    {
        public QualeliaSnmpInform(QualeliaSnmp lib) : base(lib)
        {
        }

        public override void ConfigV1(IPEndPoint destinationEndPoint, string communityString,
            IPEndPoint localEndPoint = null)
        {
            throw new System.NotSupportedException("VersionCode.V1 is not supported for Inform request");
        }

        protected override Task StartSend(int requestId, ObjectIdentifier oid, List<Variable> vars,
            IPEndPoint endPoint)
        {
            Task ret;

            switch (ProtocolVersion)
            {
                case VersionCode.V1:
                    throw new System.NotSupportedException("VersionCode.V1 is not supported for Inform request");


                case VersionCode.V2:
                    ret = Messenger.SendInformAsync(requestId,
                        Lextm.SharpSnmpLib.VersionCode.V2,
                        endPoint,
                        new OctetString(CommunityString),
                        oid,
                        Lib.ValueMib2SystemUpTime,
                        vars, null, null);
                    break;

                case VersionCode.V3:
                    // Packs every send input into one object because a Task takes a single state
                    // argument.
                    var requestData = new QualeliaSnmpNotificationSendArgs
                    {
                        RequestId = requestId,
                        CommunityString = new OctetString(User.Username),
                        EndPoint = endPoint,
                        Oid = oid,

                        Vars = vars,
                        UpTime = Lib.ValueMib2SystemUpTime,
                        PrivacyProvider = PrivacyProvider
                    };
                    // The returned Task finishes only after both the blocking discovery and the
                    // send complete, and it faults if either throws.
                    ret = new Task(DiscoverAndSendV3InformSync, requestData);

                    ret.Start();
                    break;
                default:
                    throw new System.NotSupportedException();
            }

            return ret;
        }

        private void DiscoverAndSendV3InformSync(object state)
        {
            var data = state as QualeliaSnmpNotificationSendArgs;
            if (data == null)
                throw new System.ArgumentNullException();

            // Discovery fetches the report that the v3 send then reuses; Wait blocks this worker
            // thread until it arrives.
            var task = Messenger.GetNextDiscovery(SnmpType.InformRequestPdu).GetResponseAsync(data.EndPoint);

            task.Wait();

            var report = task.Result;
            Messenger.SendInformAsync(data.RequestId,
                Lextm.SharpSnmpLib.VersionCode.V3,
                data.EndPoint,
                data.CommunityString,
                data.Oid,
                data.UpTime,
                data.Vars,
                data.PrivacyProvider,
                report).Wait();
        }
    }
}
