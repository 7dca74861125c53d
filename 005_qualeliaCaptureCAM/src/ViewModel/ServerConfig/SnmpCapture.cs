using RenviMex;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    /// <summary>The server's SNMP agent as the SNMP page shows it.</summary>
    public static class SnmpCapture
    {
        /// <summary>Root of the agent's objects: the qualelia enterprise OID of the SNMP library.</summary>
        public static QualeliaSnmpOid BaseOid
        {
            get
            {
                using (var snmp = new QualeliaSnmp(QualeliaSnmpProductId.GarreNix))
                    return snmp.OidQualeliaRoot;
            }
        }
    }
}
