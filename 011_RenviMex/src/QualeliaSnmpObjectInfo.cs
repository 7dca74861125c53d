using System;

namespace RenviMex
{
    /// <summary>
    /// An object of this class contains properties of an object registered in your device's qualelia SNMP object.
    /// The most useful one is object's value.
    /// </summary>
    [Serializable]
    public class QualeliaSnmpObjectInfo
    {
        public QualeliaSnmpObjectInfo(QualeliaSnmpOid oid)
        {
            Oid = oid;
        }

        /// <summary>
        /// Takes a snapshot of value, type and metadata at construction time; later changes to the
        /// object are not reflected.
        /// </summary>
        internal QualeliaSnmpObjectInfo(QualeliaSnmpObjectBase obj)
        {
            Oid = obj.Oid;

            Value = obj.CheckableValue;
            ValueType = obj.ValueType;

            // With no metadata registered, MibName and MibDescription stay null.
            var md = obj.QualeliaSnmp.GetOidMetadata(Oid);
            MibName = md?.MibName;
            MibDescription = md?.MibDescription;
            MibDataType = obj.GetMibSyntaxString();
        }

        public QualeliaSnmpOid Oid { get; }

        public object Value { get; set; }

        public QualeliaSnmpValueType ValueType { get; set; }

        public string MibName { get; set; }

        public string MibDescription { get; set; }

        public string MibDataType { get; set; }
    }
}
