/*
 * Event data naming the library instance that received a message and the sending client's
 * endpoint, both fixed at construction.
 */
using System;
using System.Net;

namespace RenviMex
{
    public class QualeliaSnmpMessageReceivedEventArgs : EventArgs
    {
        public QualeliaSnmp QualeliaSnmp { get; }
        public IPEndPoint ClientEndpoint { get; }

        public QualeliaSnmpMessageReceivedEventArgs(QualeliaSnmp qualeliaSnmp, IPEndPoint clientEndpoint)
        {
            QualeliaSnmp = qualeliaSnmp;
            ClientEndpoint = clientEndpoint;
        }
    }
}
