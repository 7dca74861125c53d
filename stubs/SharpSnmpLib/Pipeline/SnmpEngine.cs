// Stands in for Lextm.SharpSnmpLib: the agent engine - takes each message from the listener, applies the
// user-based security of SNMPv3 as the authoritative engine (RFC 3414 3.2, reports), runs the pipeline
// and sends the response; the engine group keeps engine ID, boots, time and the USM counters.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>The SNMP engine's own data: snmpEngineID, snmpEngineBoots, snmpEngineTime and USM statistics.</summary>
    public sealed class EngineGroup
    {
        private const int TimeWindow = 150;

        // Read at every use, so a new value set in this field takes effect at once.
        private OctetString _engineId;
        private readonly int _engineBoots = 1;
        private readonly Stopwatch _uptime = Stopwatch.StartNew();
        private int _unsupportedSecLevels;
        private int _notInTimeWindows;
        private int _unknownUserNames;
        private int _unknownEngineIds;
        private int _wrongDigests;
        private int _decryptionErrors;

        public EngineGroup()
        {
            // RFC 3411 snmpEngineID format "octets" (5) with random content.
            var id = new byte[13];
            id[0] = 0x80;
            id[4] = 5;
            var random = new byte[8];
            new Random().NextBytes(random);
            Array.Copy(random, 0, id, 5, 8);
            _engineId = new OctetString(id);
        }

        internal OctetString EngineId => _engineId;

        internal int EngineBoots => _engineBoots;

        internal int EngineTime => (int)(_uptime.ElapsedMilliseconds / 1000);

        internal bool IsInTime(int boots, int time)
        {
            return _engineBoots != int.MaxValue && boots == _engineBoots && Math.Abs(time - EngineTime) <= TimeWindow;
        }

        internal uint Count(ObjectIdentifier counter)
        {
            if (counter.Equals(WellKnownIds.UnsupportedSecLevels))
                return (uint)Interlocked.Increment(ref _unsupportedSecLevels);
            if (counter.Equals(WellKnownIds.NotInTimeWindows))
                return (uint)Interlocked.Increment(ref _notInTimeWindows);
            if (counter.Equals(WellKnownIds.UnknownUserNames))
                return (uint)Interlocked.Increment(ref _unknownUserNames);
            if (counter.Equals(WellKnownIds.UnknownEngineIds))
                return (uint)Interlocked.Increment(ref _unknownEngineIds);
            if (counter.Equals(WellKnownIds.WrongDigests))
                return (uint)Interlocked.Increment(ref _wrongDigests);
            return (uint)Interlocked.Increment(ref _decryptionErrors);
        }
    }

    public sealed class SnmpEngine : IDisposable
    {
        private readonly SnmpApplicationFactory _factory;
        private readonly EngineGroup _group;
        private bool _disposed;

        public SnmpEngine(SnmpApplicationFactory factory, Listener listener, EngineGroup group)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
            Listener = listener ?? throw new ArgumentNullException(nameof(listener));
            _group = group ?? throw new ArgumentNullException(nameof(group));
            Listener.MessageReceived += ListenerMessageReceived;
        }

        public Listener Listener { get; }

        public event EventHandler<ExceptionRaisedEventArgs> ExceptionRaised;

        public void Start()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(SnmpEngine));
            Listener.Start();
        }

        public void Stop()
        {
            Listener.Stop();
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            Stop();
            Listener.MessageReceived -= ListenerMessageReceived;
            Listener.Dispose();
        }

        private void ListenerMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                Handle(e);
            }
            catch (Exception ex)
            {
                ExceptionRaised?.Invoke(this, new ExceptionRaisedEventArgs(ex));
            }
        }

        private void Handle(MessageReceivedEventArgs e)
        {
            var request = (SnmpMessage)e.Message;
            if (request.Version == VersionCode.V3 && !CheckSecurity(request, e))
                return;

            var type = request.Pdu.Type;
            if (type != SnmpType.GetRequestPdu && type != SnmpType.GetNextRequestPdu &&
                type != SnmpType.GetBulkRequestPdu && type != SnmpType.SetRequestPdu)
                return;

            var context = new SnmpContext(request, e.Sender);
            if (!_factory.Process(context))
                return;

            var response = ResponseTo(request, request.Privacy, context.Response);
            var limit = request.Version == VersionCode.V3 ? Math.Min(request.MaxSize, 65507) : 65507;
            var bytes = response.ToBytes();
            while (bytes.Length > limit)
            {
                // GETBULK drops trailing variable bindings; anything else is answered with tooBig.
                var pdu = response.Pdu;
                if (type == SnmpType.GetBulkRequestPdu && pdu.Variables.Count > 0)
                {
                    pdu.Variables = new List<Variable>(pdu.Variables);
                    pdu.Variables.RemoveAt(pdu.Variables.Count - 1);
                }
                else
                {
                    pdu.ErrorStatus = (int)ErrorCode.TooBig;
                    pdu.ErrorIndex = 0;
                    pdu.Variables = new List<Variable>();
                    bytes = response.ToBytes();
                    break;
                }
                bytes = response.ToBytes();
            }
            e.Binding.SendResponse(bytes, e.Sender);
        }

        private SnmpMessage ResponseTo(SnmpMessage request, IPrivacyProvider privacy, Pdu pdu)
        {
            var response = new SnmpMessage { Version = request.Version, Pdu = pdu };
            if (request.Version != VersionCode.V3)
            {
                response.Community = request.Community;
                return response;
            }
            response.MessageId = request.MessageId;
            response.MaxSize = 65507;
            response.Privacy = privacy;
            response.UserName = request.UserName;
            response.EngineId = _group.EngineId;
            response.EngineBoots = _group.EngineBoots;
            response.EngineTime = _group.EngineTime;
            response.ContextEngineId = request.ContextEngineId;
            response.ContextName = request.ContextName;
            return response;
        }

        /// <summary>The checks of RFC 3414 3.2 for a request to this (authoritative) engine; a failed check is
        /// counted and reported when the request is reportable.</summary>
        private bool CheckSecurity(SnmpMessage request, MessageReceivedEventArgs e)
        {
            var engineId = _group.EngineId;
            if (!engineId.Equals(request.EngineId))
                return Report(request, e, WellKnownIds.UnknownEngineIds, DefaultPrivacyProvider.NoAuth);

            var user = Listener.Users?.Find(request.UserName);
            if (user == null)
                return Report(request, e, WellKnownIds.UnknownUserNames, DefaultPrivacyProvider.NoAuth);

            var userAuth = user.AuthenticationProvider != null;
            var userPriv = !(user is DefaultPrivacyProvider);
            if (request.IsAuthenticated != userAuth || request.IsPrivate != userPriv)
                return Report(request, e, WellKnownIds.UnsupportedSecLevels, DefaultPrivacyProvider.NoAuth);

            if (userAuth)
            {
                if (!request.VerifyDigest(user.AuthenticationProvider, engineId.GetRaw()))
                    return Report(request, e, WellKnownIds.WrongDigests, DefaultPrivacyProvider.NoAuth);
                if (!_group.IsInTime(request.EngineBoots, request.EngineTime))
                    return Report(request, e, WellKnownIds.NotInTimeWindows, new DefaultPrivacyProvider(user.AuthenticationProvider));
            }

            if (userPriv)
            {
                try
                {
                    request.Decrypt(user);
                }
                catch (Exception)
                {
                    return Report(request, e, WellKnownIds.DecryptionErrors, DefaultPrivacyProvider.NoAuth);
                }
            }
            return true;
        }

        private bool Report(SnmpMessage request, MessageReceivedEventArgs e, ObjectIdentifier counter, IPrivacyProvider privacy)
        {
            var count = _group.Count(counter);
            if (request.IsReportable)
            {
                var pdu = new Pdu
                {
                    Type = SnmpType.ReportPdu,
                    RequestId = request.Pdu?.RequestId ?? 0,
                    Variables = new List<Variable> { new Variable(counter, new Counter32(count)) }
                };
                var report = ResponseTo(request, privacy, pdu);
                report.ContextEngineId = _group.EngineId;
                e.Binding.SendResponse(report.ToBytes(), e.Sender);
            }
            return false;
        }
    }
}
