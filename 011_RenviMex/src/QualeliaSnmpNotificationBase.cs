/*
 * Sends one string value under an OID to an SNMP endpoint as a notification. A ConfigV1, ConfigV2
 * or ConfigV3 call first resets the state, then sets the version, destination, credentials and
 * local address. SendAsync then counts the call against the static DosProtection throttle, which
 * every instance shares. It wraps the value in a single OctetString variable, takes a request id
 * from Messenger.NextRequestId, and runs the subclass's StartSend under a TimeoutValue limit. The
 * outcome, whether success, timeout or failure, is stored in event args that are raised through
 * SendFinished and also returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;

namespace RenviMex
{
    public abstract class QualeliaSnmpNotificationBase
    {
        protected QualeliaSnmp Lib;
        protected IPAddress LocalIp;

        /// <summary>
        /// One throttle shared by every notifier instance, so sends from all of them count against
        /// the same limit.
        /// </summary>
        public static QualeliaSnmpDosProtection DosProtection { get; } =
            new QualeliaSnmpDosProtection(100, TimeSpan.FromMilliseconds(200), TimeSpan.FromSeconds(10));

        /// <summary>
        /// Given in milliseconds and passed to Task.Wait; 2000 means a send may take 2 seconds.
        /// </summary>
        protected static readonly int DefaultTimeoutValue = 2000;
        public int TimeoutValue { get; protected set; }

        public VersionCode ProtocolVersion { get; protected set; }
        public IPEndPoint DestinationEndpoint { get; protected set; }
        public string CommunityString { get; protected set; }
        public QualeliaSnmpUserAccount User { get; protected set; }
        public IPrivacyProvider PrivacyProvider { get; protected set; }

        public event EventHandler<QualeliaSnmpNotificationSendFinishedEventArgs> SendFinished;

        protected QualeliaSnmpNotificationBase(QualeliaSnmp lib)
        {
            if (lib == null) throw new ArgumentNullException(nameof(lib));
            Lib = lib;
            ResetConfig();
            TimeoutValue = DefaultTimeoutValue;
        }

        /// <summary>
        /// Requires DestinationEndpoint to be set, which is why each Config method assigns it
        /// first. The first local DNS address in the destination's family is chosen; when none
        /// exists an exception is thrown and LocalIp stays IPAddress.Any.
        /// </summary>
        private void AutodetectLocalIp()
        {
            LocalIp = IPAddress.Any;
            var af = DestinationEndpoint.AddressFamily;
            if (af != AddressFamily.InterNetwork && af != AddressFamily.InterNetworkV6)
            {
                throw new Exception("Explicit local IP Address was not supplied, and autodetection failed (Unknown " +
                                    "address family). 'LocalIp' was set to 'IPAddress.Any'.");
            }

            var host = Dns.GetHostName();
            var ip =
                Dns.GetHostAddresses(host)
                    .Where(ip2 => ip2.AddressFamily == af);
            // The loop only takes the first element; getting past it means no address of that
            // family was found.
            foreach (var localIp in ip)
            {
                LocalIp = localIp;
                return;
            }
            throw new Exception("Explicit local IP Address was not supplied, and autodetection failed (Unknown " +
                                "error). 'LocalIp' was set to 'IPAddress.Any'.");
        }

        /// <summary>
        /// Clears the previous configuration so that, for example, a V3 user or privacy provider
        /// does not remain after a later ConfigV1.
        /// </summary>
        private void ResetConfig()
        {
            ProtocolVersion = VersionCode.V1;
            DestinationEndpoint = null;
            CommunityString = "";
            User = new QualeliaSnmpUserAccount();
            PrivacyProvider = null;
        }

        public virtual void ConfigV1(IPEndPoint destinationEndPoint, string communityString,
            IPEndPoint localEndPoint = null)
        {
            ResetConfig();
            ProtocolVersion = VersionCode.V1;
            DestinationEndpoint = destinationEndPoint;
            CommunityString = communityString;
            // Only the address of a supplied local endpoint is kept; its port is ignored.
            if (localEndPoint == null)
            {
                AutodetectLocalIp();
            }
            else
            {
                LocalIp = localEndPoint.Address;
            }
        }

        public virtual void ConfigV2(IPEndPoint destinationEndPoint, string communityString,
            IPEndPoint localEndPoint = null)
        {
            // Matches ConfigV1 except for the version code.
            ResetConfig();
            ProtocolVersion = VersionCode.V2;
            DestinationEndpoint = destinationEndPoint;
            CommunityString = communityString;
            if (localEndPoint == null)
            {
                AutodetectLocalIp();
            }
            else
            {
                LocalIp = localEndPoint.Address;
            }
        }

        public virtual void ConfigV3(IPEndPoint destinationEndPoint, QualeliaSnmpUserAccount user,
            IPEndPoint localEndPoint = null)
        {
            ResetConfig();
            ProtocolVersion = VersionCode.V3;
            DestinationEndpoint = destinationEndPoint;
            // The user must not be null. Its Password becomes the authentication key and its
            // EncryptionKey the privacy key.
            User = user;

            IAuthenticationProvider authPrivider;
            switch (user.AuthAlgorithm)
            {
                case QualeliaSnmpAuthenticationAlgorithm.Md5:
                    authPrivider = new MD5AuthenticationProvider(new OctetString(User.Password));
                    break;
                case QualeliaSnmpAuthenticationAlgorithm.Sha:
                    authPrivider = new SHA1AuthenticationProvider(new OctetString(User.Password));
                    break;
                default:
                    // Throwing here, after ResetConfig, leaves DestinationEndpoint and User set
                    // but PrivacyProvider null.
                    throw new ArgumentOutOfRangeException();
            }

            switch (user.EncrAlgorithm)
            {
                case QualeliaSnmpEncryptionAlgorithm.None:
                    // With no encryption, messages are still authenticated: the default provider
                    // wraps the authentication provider.
                    PrivacyProvider = new DefaultPrivacyProvider(authPrivider);
                    break;
                case QualeliaSnmpEncryptionAlgorithm.Des:
                    PrivacyProvider = new DESPrivacyProvider(new OctetString(User.EncryptionKey),
                        authPrivider);
                    break;
                case QualeliaSnmpEncryptionAlgorithm.Aes128:
                    PrivacyProvider = new AESPrivacyProvider(new OctetString(User.EncryptionKey), authPrivider);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (localEndPoint == null)
            {
                AutodetectLocalIp();
            }
            else
            {
                LocalIp = localEndPoint.Address;
            }
        }

        /// <summary>
        /// Subclasses start the actual transmission and return a task that ends when it finishes.
        /// </summary>
        protected abstract Task StartSend(int requestId, ObjectIdentifier oid, List<Variable> vars, IPEndPoint endPoint);

        protected async Task StartSendAndWaitForTimeout(int requestId, ObjectIdentifier oid, List<Variable> vars, IPEndPoint endPoint)
        {
            var task = StartSend(requestId, oid, vars, endPoint);
            // The wait runs on its own task so the caller awaits instead of blocking. It fails
            // with TimeoutException if the send is not done within TimeoutValue ms.
            var timeoutTask = new Task(WaitForTaskOrThrowTimeout, task);
            timeoutTask.Start();
            await timeoutTask;
        }

        private void WaitForTaskOrThrowTimeout(object state)
        {
            var task = state as Task;
            if (task == null)
            {
                throw new ArgumentNullException(nameof(state));
            }
            // Task.Wait rethrows a faulted send as an AggregateException, which reaches
            // SendAsyncLowLevel through the awaited task.
            if (!task.Wait(TimeoutValue))
            {
                throw new TimeoutException($"Timeout = {TimeoutValue} ms");
            }
        }

        private async Task<QualeliaSnmpNotificationSendFinishedEventArgs> SendAsyncLowLevel(QualeliaSnmpOid qualeliaOid, string value,
            IPEndPoint endPoint, QualeliaSnmpRequestIdContainer rc = null)
        {
            // RequestId stays 0 until an id is drawn. A FormatException thrown below escapes
            // before SendFinished is raised.
            var ret = new QualeliaSnmpNotificationSendFinishedEventArgs { RequestId = 0, Oid = qualeliaOid, Value = value };

            Variable variable;
            try
            {
                variable = new Variable(qualeliaOid.LextmOid, new OctetString(value));
            }
            catch (Exception e)
            {
                throw new FormatException("Cannot convert given value to SNMP varialbe", e);
            }
            var vars = new List<Variable>(new[] { variable });
            var reqId = Messenger.NextRequestId;
            ret.RequestId = reqId;
            // The container gets the id before the first await, so a caller can read it while the
            // send is still running.
            if (rc != null)
            {
                rc.RequestId = reqId;
            }
            try
            {
                var t = StartSendAndWaitForTimeout(reqId, qualeliaOid.LextmOid, vars, endPoint);
                await t;

                if (t.IsFaulted || t.Exception != null)
                {
                    ret.Success = false;
                    ret.Exception = t.Exception;
                }
                else
                {
                    ret.Success = true;
                }
            }
            catch (AggregateException ae)
            {
                ret.Success = false;
                ret.Exception = ae;
                // A faulted send arrives as the AggregateException from Task.Wait; when it has one
                // inner exception, that inner exception is reported. A timeout arrives in the
                // general catch as a TimeoutException.
                if (ae.InnerExceptions.Count == 1)
                {
                    ret.Exception = ae.InnerExceptions[0];
                }
            }
            catch (Exception e)
            {
                ret.Success = false;
                ret.Exception = e;
            }
            // Raised on each path past variable creation, before the result is returned.
            SendFinished?.Invoke(this, ret);
            return ret;
        }

        public Task<QualeliaSnmpNotificationSendFinishedEventArgs> SendAsync(QualeliaSnmpOid oid, string value, IPEndPoint endPoint,
            QualeliaSnmpRequestIdContainer rc = null)
        {
            // Every call is counted, including refused ones. While banned, the method returns null
            // rather than a Task, so callers must check for null before awaiting.
            DosProtection.CountAction();
            if (DosProtection.IsBanned)
            {
                return null;
            }
            return SendAsyncLowLevel(oid, value, endPoint, rc);
        }

        public Task<QualeliaSnmpNotificationSendFinishedEventArgs> SendAsync(QualeliaSnmpOid oid, string value,
            QualeliaSnmpRequestIdContainer rc = null)
        {
            // Sends to the destination set by the last Config call.
            return SendAsync(oid, value, DestinationEndpoint, rc);
        }
    }
}
