// Stands in for Lextm.SharpSnmpLib: the agent pipeline - object store and scalar objects, membership
// providers (community / USM), handler mappings and the GET, GETNEXT and GETBULK handlers (RFC 1157, RFC 3416).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>The managed objects an agent serves.</summary>
    public abstract class ObjectStore
    {
        /// <summary>
        /// The library's ObjectStore is a concrete class that holds objects added with Add and
        /// looks them up itself. In this stub it is abstract and has no Add or Remove, so a
        /// subclass must supply both lookups.
        /// </summary>
        public abstract ScalarObject GetObject(ObjectIdentifier id);

        public abstract ScalarObject GetNextObject(ObjectIdentifier id);
    }

    /// <summary>One object instance with its identifier and its current value.</summary>
    public abstract class ScalarObject
    {
        protected ScalarObject(ObjectIdentifier id)
        {
            Variable = new Variable(id ?? throw new ArgumentNullException(nameof(id)));
        }

        internal Variable Variable { get; }

        public abstract ISnmpData Data { get; set; }
    }

    /// <summary>A request being processed, with the response PDU the handler makes.</summary>
    public sealed class SnmpContext
    {
        internal SnmpContext(SnmpMessage request, IPEndPoint sender)
        {
            RequestMessage = request;
            Sender = sender;
        }

        internal SnmpMessage RequestMessage { get; }

        internal Pdu Response { get; set; }

        internal IPEndPoint Sender { get; }
    }

    public interface IMembershipProvider
    {
        bool AuthenticateRequest(SnmpContext context);
    }

    /// <summary>Community check of SNMPv1 requests: the get community for reads, the set community for SET.</summary>
    public sealed class Version1MembershipProvider : IMembershipProvider
    {
        private readonly OctetString _get;
        private readonly OctetString _set;

        public Version1MembershipProvider(OctetString getCommunity, OctetString setCommunity)
        {
            _get = getCommunity;
            _set = setCommunity;
        }

        public bool AuthenticateRequest(SnmpContext context)
        {
            return CommunityMatches(context, VersionCode.V1, _get, _set);
        }

        internal static bool CommunityMatches(SnmpContext context, VersionCode version, OctetString get, OctetString set)
        {
            var request = context.RequestMessage;
            if (request.Version != version)
                return false;
            var expected = request.Pdu.Type == SnmpType.SetRequestPdu ? set : get;
            return expected != null && expected.Equals(request.Community);
        }
    }

    /// <summary>Community check of SNMPv2c requests.</summary>
    public sealed class Version2MembershipProvider : IMembershipProvider
    {
        private readonly OctetString _get;
        private readonly OctetString _set;

        public Version2MembershipProvider(OctetString getCommunity, OctetString setCommunity)
        {
            _get = getCommunity;
            _set = setCommunity;
        }

        public bool AuthenticateRequest(SnmpContext context)
        {
            return Version1MembershipProvider.CommunityMatches(context, VersionCode.V2, _get, _set);
        }
    }

    /// <summary>SNMPv3 requests; they reach the pipeline only after the engine's user-based security checks.</summary>
    public sealed class Version3MembershipProvider : IMembershipProvider
    {
        public bool AuthenticateRequest(SnmpContext context)
        {
            return context.RequestMessage.Version == VersionCode.V3;
        }
    }

    public sealed class ComposedMembershipProvider : IMembershipProvider
    {
        private readonly IMembershipProvider[] _providers;

        public ComposedMembershipProvider(IMembershipProvider[] providers)
        {
            _providers = providers ?? throw new ArgumentNullException(nameof(providers));
        }

        public bool AuthenticateRequest(SnmpContext context)
        {
            return _providers.Any(provider => provider.AuthenticateRequest(context));
        }
    }

    public interface IMessageHandler
    {
        void Handle(SnmpContext context, ObjectStore store);
    }

    /// <summary>Which handler serves which versions ("v1", "v2,v3") and which command ("GET", "GETNEXT", "GETBULK").</summary>
    public sealed class HandlerMapping
    {
        private readonly VersionCode[] _versions;
        private readonly SnmpType _command;

        public HandlerMapping(string version, string command, IMessageHandler handler)
        {
            Handler = handler ?? throw new ArgumentNullException(nameof(handler));
            _versions = version.Split(',').Select(v => ParseVersion(v.Trim())).ToArray();
            _command = ParseCommand(command.Trim());
        }

        internal IMessageHandler Handler { get; }

        internal bool CanHandle(SnmpMessage request)
        {
            return _versions.Contains(request.Version) && request.Pdu.Type == _command;
        }

        private static VersionCode ParseVersion(string version)
        {
            switch (version.ToUpperInvariant())
            {
                case "V1":
                    return VersionCode.V1;
                case "V2":
                    return VersionCode.V2;
                case "V3":
                    return VersionCode.V3;
                default:
                    throw new ArgumentException($"Unknown version '{version}'", nameof(version));
            }
        }

        private static SnmpType ParseCommand(string command)
        {
            switch (command.ToUpperInvariant())
            {
                case "GET":
                    return SnmpType.GetRequestPdu;
                case "GETNEXT":
                    return SnmpType.GetNextRequestPdu;
                case "GETBULK":
                    return SnmpType.GetBulkRequestPdu;
                case "SET":
                    return SnmpType.SetRequestPdu;
                default:
                    throw new ArgumentException($"Unknown command '{command}'", nameof(command));
            }
        }
    }

    public sealed class MessageHandlerFactory
    {
        private readonly HandlerMapping[] _mappings;

        public MessageHandlerFactory(HandlerMapping[] mappings)
        {
            _mappings = mappings ?? throw new ArgumentNullException(nameof(mappings));
        }

        internal IMessageHandler GetHandler(SnmpMessage request)
        {
            return _mappings.FirstOrDefault(mapping => mapping.CanHandle(request))?.Handler;
        }
    }

    /// <summary>Runs a request through membership and its handler.</summary>
    public sealed class SnmpApplicationFactory
    {
        private readonly ObjectStore _store;
        private readonly IMembershipProvider _membership;
        private readonly MessageHandlerFactory _factory;

        public SnmpApplicationFactory(ObjectStore store, IMembershipProvider membership, MessageHandlerFactory factory)
        {
            _store = store ?? throw new ArgumentNullException(nameof(store));
            _membership = membership ?? throw new ArgumentNullException(nameof(membership));
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        /// <summary>False when the request is refused (wrong community) or nothing handles it: no answer is sent.</summary>
        internal bool Process(SnmpContext context)
        {
            if (!_membership.AuthenticateRequest(context))
                return false;
            var handler = _factory.GetHandler(context.RequestMessage);
            if (handler == null)
                return false;
            handler.Handle(context, _store);
            return context.Response != null;
        }
    }

    internal static class HandlerHelper
    {
        public static Pdu Response(SnmpContext context, IList<Variable> variables, ErrorCode error = ErrorCode.NoError, int index = 0)
        {
            var request = context.RequestMessage.Pdu;
            return new Pdu
            {
                Type = SnmpType.ResponsePdu,
                RequestId = request.RequestId,
                ErrorStatus = (int)error,
                ErrorIndex = index,
                Variables = error == ErrorCode.NoError ? variables : request.Variables
            };
        }

        public static ISnmpData Exception(SnmpType type)
        {
            return new RawData(type, new byte[0]);
        }
    }

    /// <summary>SNMPv1 GET: a missing object fails the whole request with noSuchName.</summary>
    public sealed class GetV1MessageHandler : IMessageHandler
    {
        public void Handle(SnmpContext context, ObjectStore store)
        {
            var result = new List<Variable>();
            var index = 0;
            foreach (var variable in context.RequestMessage.Pdu.Variables)
            {
                index++;
                try
                {
                    var obj = store.GetObject(variable.Id);
                    if (obj == null)
                    {
                        context.Response = HandlerHelper.Response(context, null, ErrorCode.NoSuchName, index);
                        return;
                    }
                    result.Add(new Variable(variable.Id, obj.Data));
                }
                catch (Exception)
                {
                    context.Response = HandlerHelper.Response(context, null, ErrorCode.GenError, index);
                    return;
                }
            }
            context.Response = HandlerHelper.Response(context, result);
        }
    }

    /// <summary>SNMPv2c/v3 GET: a missing object is answered with noSuchObject.</summary>
    public sealed class GetMessageHandler : IMessageHandler
    {
        public void Handle(SnmpContext context, ObjectStore store)
        {
            var result = new List<Variable>();
            var index = 0;
            foreach (var variable in context.RequestMessage.Pdu.Variables)
            {
                index++;
                try
                {
                    var obj = store.GetObject(variable.Id);
                    result.Add(new Variable(variable.Id, obj == null ? HandlerHelper.Exception(SnmpType.NoSuchObject) : obj.Data));
                }
                catch (Exception)
                {
                    context.Response = HandlerHelper.Response(context, null, ErrorCode.GenError, index);
                    return;
                }
            }
            context.Response = HandlerHelper.Response(context, result);
        }
    }

    /// <summary>SNMPv1 GETNEXT: the end of the tree fails the request with noSuchName.</summary>
    public sealed class GetNextV1MessageHandler : IMessageHandler
    {
        public void Handle(SnmpContext context, ObjectStore store)
        {
            var result = new List<Variable>();
            var index = 0;
            foreach (var variable in context.RequestMessage.Pdu.Variables)
            {
                index++;
                try
                {
                    var next = store.GetNextObject(variable.Id);
                    if (next == null)
                    {
                        context.Response = HandlerHelper.Response(context, null, ErrorCode.NoSuchName, index);
                        return;
                    }
                    result.Add(new Variable(next.Variable.Id, next.Data));
                }
                catch (Exception)
                {
                    context.Response = HandlerHelper.Response(context, null, ErrorCode.GenError, index);
                    return;
                }
            }
            context.Response = HandlerHelper.Response(context, result);
        }
    }

    /// <summary>SNMPv2c/v3 GETNEXT: the end of the tree is answered with endOfMibView.</summary>
    public sealed class GetNextMessageHandler : IMessageHandler
    {
        public void Handle(SnmpContext context, ObjectStore store)
        {
            var result = new List<Variable>();
            var index = 0;
            foreach (var variable in context.RequestMessage.Pdu.Variables)
            {
                index++;
                try
                {
                    result.Add(GetNext(store, variable.Id));
                }
                catch (Exception)
                {
                    context.Response = HandlerHelper.Response(context, null, ErrorCode.GenError, index);
                    return;
                }
            }
            context.Response = HandlerHelper.Response(context, result);
        }

        internal static Variable GetNext(ObjectStore store, ObjectIdentifier id)
        {
            var next = store.GetNextObject(id);
            return next == null
                ? new Variable(id, HandlerHelper.Exception(SnmpType.EndOfMibView))
                : new Variable(next.Variable.Id, next.Data);
        }
    }

    /// <summary>GETBULK (RFC 3416 4.2.3): GETNEXT for the non-repeaters, then up to max-repetitions rounds for the rest.</summary>
    public sealed class GetBulkMessageHandler : IMessageHandler
    {
        public void Handle(SnmpContext context, ObjectStore store)
        {
            var request = context.RequestMessage.Pdu;
            var variables = request.Variables;
            var nonRepeaters = Math.Min(Math.Max(0, request.ErrorStatus), variables.Count);
            var maxRepetitions = Math.Max(0, request.ErrorIndex);
            var result = new List<Variable>();
            try
            {
                for (var i = 0; i < nonRepeaters; i++)
                    result.Add(GetNextMessageHandler.GetNext(store, variables[i].Id));

                var last = variables.Skip(nonRepeaters).Select(v => v.Id).ToArray();
                var ended = new bool[last.Length];
                for (var repetition = 0; repetition < maxRepetitions && last.Length > 0 && !ended.All(e => e); repetition++)
                {
                    for (var r = 0; r < last.Length; r++)
                    {
                        var next = ended[r]
                            ? new Variable(last[r], HandlerHelper.Exception(SnmpType.EndOfMibView))
                            : GetNextMessageHandler.GetNext(store, last[r]);
                        ended[r] = next.Data.TypeCode == SnmpType.EndOfMibView;
                        last[r] = next.Id;
                        result.Add(next);
                    }
                }
            }
            catch (Exception)
            {
                context.Response = HandlerHelper.Response(context, null, ErrorCode.GenError, 0);
                return;
            }
            context.Response = HandlerHelper.Response(context, result);
        }
    }
}
