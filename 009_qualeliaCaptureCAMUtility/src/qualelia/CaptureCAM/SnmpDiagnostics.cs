using System;
using System.Collections.Generic;

namespace qualelia.CaptureCAM
{
    // Answers of the server's diagnose provider about its SNMP agent (CCDiagnoseType.Snmp*). They carry
    // what the agent reports about itself; the client reads them after ObjectSerializer decoded them,
    // hence [Serializable].

    /// <summary>A station that talked to the agent: address, SNMP versions used (flags: 1 v1, 2 v2c, 4 v3), message count, last message (UTC).</summary>
    [Serializable]
    public class CCSnmpDiagClient
    {
        public string Address;
        public int Version;
        public uint MessageCount;
        public DateTime LastMessageReceived;
    }

    /// <summary>State of the agent (answer to CCDiagnoseType.SnmpDiag).</summary>
    [Serializable]
    public class CCSnmpDiag
    {
        public bool IsRunning;
        public int PortNr;
        public string ErrorMsg;
        public byte[] EngineID;
        public List<CCSnmpDiagClient> Clients;
    }

    /// <summary>Value and MIB description of one object of the agent (answer to CCDiagnoseType.SnmpObjectInfo).</summary>
    [Serializable]
    public class CCSnmpObjectInfo
    {
        public string Oid;
        public object Value;
        public string ValueType;
        public string MibName;
        public string MibDescription;
        public string MibDataType;
    }

    /// <summary>The MIB files the agent generated (answer to CCDiagnoseType.SnmpGenerateMibFiles), or its error.</summary>
    [Serializable]
    public class CCSnmpMibFiles
    {
        public string Error;
        public List<string> Files;
    }
}
