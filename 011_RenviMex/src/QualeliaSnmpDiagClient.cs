/*
 * Serializable snapshot of one client's diagnostic record, address as text.
 */
using System;

namespace RenviMex
{
    [Serializable]
    public class QualeliaSnmpDiagClient
    {
        public string Address;
        public QualeliaSnmpProtocolVersions Version;
        public uint MessageCount;
        public DateTime LastMessageReceived;
    }
}
