// Part of the recording-server stand-in (also compiled into the HMI agent and machine vision host stand-ins):
// its net.tcp channels write their messages one at a time.
// Mono's net.tcp listener gives all its channels one binary encoder, and that encoder takes the
// channel's dictionary session from a field set just before each message is written; two channels
// answering at once could write with each other's session, and the client then failed to read the
// answer ("XmlDictionaryString ID n not defined in the XmlBinaryReaderSession").
// Mono's listener also keeps each channel it accepted until that channel closes, and drops (unanswered,
// unclosed) a new connection that comes from the address and port of one it keeps: a session whose client
// went away unclosed kept its port, and a later client given that port by the system hung opening its
// channel until the dropped connection was collected and reset. The listener here keeps none.
// And it queues each accepted connection, then wakes the accept waiting for one: a connection queued
// between the accept's look at the queue and its wait woke nobody, and its client hung opening its
// channel until another connection came: the listener here wakes such an accept.
// Nor does it tell a message the address of its client: the channels here add it (RemoteEndpointMessageProperty).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel.Channels;
using System.Threading;

namespace RecordingServer
{
    /// <summary>Placed just above the transport: the listener's channels send under one lock.</summary>
    public class OneWriterBindingElement : BindingElement
    {
        public static Binding Wrap(Binding binding)
        {
            CustomBinding custom = new CustomBinding(binding);
            custom.Elements.Insert(custom.Elements.Count - 1, new OneWriterBindingElement());
            return custom;
        }

        public override BindingElement Clone() { return new OneWriterBindingElement(); }
        public override T GetProperty<T>(BindingContext context) { return context.GetInnerProperty<T>(); }
        public override bool CanBuildChannelListener<TChannel>(BindingContext context) { return typeof(TChannel) == typeof(IDuplexSessionChannel) && context.CanBuildInnerChannelListener<TChannel>(); }
        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            return (IChannelListener<TChannel>)(object)new Listener(context.BuildInnerChannelListener<IDuplexSessionChannel>());
        }

        private class Listener : ChannelListenerBase<IDuplexSessionChannel>
        {
            internal readonly object Writing = new object();
            private readonly IChannelListener<IDuplexSessionChannel> inner;
            private readonly Timer wakeAccept;
            public Listener(IChannelListener<IDuplexSessionChannel> inner)
            {
                this.inner = inner;
                wakeAccept = new Timer(WakeAccept, null, 100, 100);
            }

            private object InnerField(string name) { return inner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(inner); }

            private void WakeAccept(object state)
            {
                var queued = InnerField("accepted_clients") as ICollection;
                var waiting = InnerField("accept_handles") as IList<ManualResetEvent>;
                try
                {
                    if (queued != null && waiting != null && queued.Count > 0 && waiting.Count > 0)
                        waiting[0].Set();
                }
                catch (ArgumentOutOfRangeException) { } // the accept woke meanwhile
            }

            protected override void OnClosed() { wakeAccept.Dispose(); base.OnClosed(); }
            private IDuplexSessionChannel Wrap(IDuplexSessionChannel channel)
            {
                if (channel == null)
                    return null;
                var accepted = InnerField("accepted_channels") as IList;
                if (accepted != null)
                    accepted.Remove(channel);
                return new Channel(this, channel);
            }
            public override Uri Uri { get { return inner.Uri; } }
            public override T GetProperty<T>() { return inner.GetProperty<T>() ?? base.GetProperty<T>(); }
            protected override IDuplexSessionChannel OnAcceptChannel(TimeSpan timeout) { return Wrap(inner.AcceptChannel(timeout)); }
            protected override IAsyncResult OnBeginAcceptChannel(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginAcceptChannel(timeout, callback, state); }
            protected override IDuplexSessionChannel OnEndAcceptChannel(IAsyncResult result) { return Wrap(inner.EndAcceptChannel(result)); }
            protected override bool OnWaitForChannel(TimeSpan timeout) { return inner.WaitForChannel(timeout); }
            protected override IAsyncResult OnBeginWaitForChannel(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginWaitForChannel(timeout, callback, state); }
            protected override bool OnEndWaitForChannel(IAsyncResult result) { return inner.EndWaitForChannel(result); }
            protected override void OnOpen(TimeSpan timeout) { inner.Open(timeout); }
            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginOpen(timeout, callback, state); }
            protected override void OnEndOpen(IAsyncResult result) { inner.EndOpen(result); }
            protected override void OnClose(TimeSpan timeout) { inner.Close(timeout); }
            protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginClose(timeout, callback, state); }
            protected override void OnEndClose(IAsyncResult result) { inner.EndClose(result); }
            protected override void OnAbort() { inner.Abort(); }
        }

        private class Channel : ChannelBase, IDuplexSessionChannel
        {
            private readonly IDuplexSessionChannel inner;
            private readonly object writing;
            private readonly Action<Message, TimeSpan> send;
            private readonly RemoteEndpointMessageProperty remote;

            public Channel(Listener listener, IDuplexSessionChannel inner) : base(listener)
            {
                this.inner = inner;
                var client = inner.GetType().GetField("client", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(inner) as System.Net.Sockets.TcpClient;
                var endPoint = client?.Client?.RemoteEndPoint as System.Net.IPEndPoint;
                if (endPoint != null)
                    remote = new RemoteEndpointMessageProperty(endPoint.Address.ToString(), endPoint.Port);
                writing = listener.Writing;
                send = Send;
                inner.Faulted += (s, e) => { if (State == System.ServiceModel.CommunicationState.Opened) Fault(); };
            }

            public void Send(Message message) { Send(message, DefaultSendTimeout); }
            public void Send(Message message, TimeSpan timeout) { lock (writing) inner.Send(message, timeout); }
            public IAsyncResult BeginSend(Message message, AsyncCallback callback, object state) { return send.BeginInvoke(message, DefaultSendTimeout, callback, state); }
            public IAsyncResult BeginSend(Message message, TimeSpan timeout, AsyncCallback callback, object state) { return send.BeginInvoke(message, timeout, callback, state); }
            public void EndSend(IAsyncResult result) { send.EndInvoke(result); }

            public IDuplexSession Session { get { return inner.Session; } }
            public System.ServiceModel.EndpointAddress LocalAddress { get { return inner.LocalAddress; } }
            public System.ServiceModel.EndpointAddress RemoteAddress { get { return inner.RemoteAddress; } }
            public Uri Via { get { return inner.Via; } }
            public override T GetProperty<T>() { return inner.GetProperty<T>() ?? base.GetProperty<T>(); }
            private Message Tell(Message message)
            {
                if (message != null && remote != null)
                    message.Properties[RemoteEndpointMessageProperty.Name] = remote;
                return message;
            }
            public Message Receive() { return Tell(inner.Receive()); }
            public Message Receive(TimeSpan timeout) { return Tell(inner.Receive(timeout)); }
            public IAsyncResult BeginReceive(AsyncCallback callback, object state) { return inner.BeginReceive(callback, state); }
            public IAsyncResult BeginReceive(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginReceive(timeout, callback, state); }
            public Message EndReceive(IAsyncResult result) { return Tell(inner.EndReceive(result)); }
            public bool TryReceive(TimeSpan timeout, out Message message) { bool received = inner.TryReceive(timeout, out message); Tell(message); return received; }
            public IAsyncResult BeginTryReceive(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginTryReceive(timeout, callback, state); }
            public bool EndTryReceive(IAsyncResult result, out Message message) { bool received = inner.EndTryReceive(result, out message); Tell(message); return received; }
            public bool WaitForMessage(TimeSpan timeout) { return inner.WaitForMessage(timeout); }
            public IAsyncResult BeginWaitForMessage(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginWaitForMessage(timeout, callback, state); }
            public bool EndWaitForMessage(IAsyncResult result) { return inner.EndWaitForMessage(result); }

            protected override void OnOpen(TimeSpan timeout) { inner.Open(timeout); }
            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginOpen(timeout, callback, state); }
            protected override void OnEndOpen(IAsyncResult result) { inner.EndOpen(result); }
            protected override void OnClose(TimeSpan timeout) { inner.Close(timeout); }
            protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { return inner.BeginClose(timeout, callback, state); }
            protected override void OnEndClose(IAsyncResult result) { inner.EndClose(result); }
            protected override void OnAbort() { inner.Abort(); }
        }
    }
}
