/*
 * Builds an SNMP conceptual table out of objects registered one by one in the library. The table
 * OID has an entry node at sub-id 1, with an index column at 0 under it and user columns at their
 * given ids. Each row adds one cell per column, located at the column OID plus the row index. All
 * columns must be defined before the first row, and removing all rows allows columns to be defined
 * again. GetObjectInfo describes the table, entry and column nodes for MIB output.
 */
namespace RenviMex
{
    using System;
    using System.Collections.Generic;

    class QualeliaSnmpTable : IComparable<QualeliaSnmpTable>
    {
        private readonly QualeliaSnmp _qualeliaSnmp;

        public QualeliaSnmpTable(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, string mibName, string mibDescription)
        {
            _qualeliaSnmp = qualeliaSnmp;
            Oid = oid;
            EntryOid = Oid + 1;
            MibName = mibName;
            MibDescription = mibDescription;
            Columns = new List<QualeliaSnmpObjectBase>();

            var idxOid = EntryOid + 0; // Note: index MUST start with 0!
            // Registered as a Uint32 table object named MibName plus "Index".
            IndexColumn = _qualeliaSnmp.CreateUserObject(idxOid, true, null, QualeliaSnmpValueType.Uint32, MibName + "Index", string.Format("Index for {0}", MibName), null, null, false);

            RowCount = 0;
        }

        public QualeliaSnmpOid Oid { get; }
        public QualeliaSnmpOid EntryOid { get; }
        public string MibName { get; }
        public string MibDescription { get;  }
        public List<QualeliaSnmpObjectBase> Columns { get; }
        public QualeliaSnmpObjectBase IndexColumn { get; }
        public int RowCount { get; private set; }

        public void CreateColumn(uint columnId, string mibName, string mibDescription, QualeliaSnmpValueType valueType)
        {
            // Columns are identified by their last sub-id, so a second column with the same id is
            // rejected.
            if (Columns.Find(c => c.Oid.GetLeastSignificantSubId() == columnId) != null)
                throw new ArgumentException(string.Format("A column with id {0} already exists.", columnId));
            // Existing rows would have no cells for a new column, so columns can be added only
            // while RowCount is 0.
            if(RowCount != 0)
                throw new Exception("A column can only be added to an empty table.");

            // For example, column 3 of table 1.2.5 is placed at 1.2.5.1.3.
            var oid = EntryOid + columnId;
            var column = _qualeliaSnmp.CreateUserObject(oid, true, null, valueType, mibName, mibDescription, null, null, false);
            Columns.Add(column);
        }

        public void CreateRow(uint rowIndex, object[] colData, EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> handler, object tag)
        {
            var indexColMetadata = _qualeliaSnmp.GetOidMetadata(IndexColumn.Oid);
            // The index cell of row 7 is 1.2.5.1.0.7 and holds the row index itself as its value.
            // It takes the index column's MIB name and description from metadata when present.
            _qualeliaSnmp.CreateUserObject(IndexColumn.Oid + rowIndex, true, rowIndex, IndexColumn.ValueType,
                indexColMetadata?.MibName, indexColMetadata?.MibDescription, null, null, true);

            for (int i = 0; i < Columns.Count; i++)
            {
                object val = null;
                // If colData is null or short, the remaining cells stay null, and any extra
                // entries are ignored.
                if (colData != null && i < colData.Length)
                    val = colData[i];

                var column = Columns[i];
                // Every cell in the row shares the same handler and tag and sits at the column OID
                // plus the row index, for example 1.2.5.1.3.7.
                _qualeliaSnmp.CreateUserObject(column.Oid + rowIndex, true, val, column.ValueType, null, null, handler, tag, true);
            }

            RowCount++;
        }

        public void RemoveAllRows()
        {
            _qualeliaSnmp.DeleteMultipleObjects(Oid);
            // Resetting the count makes CreateColumn usable again.
            RowCount = 0;
        }

        /// <summary>
        /// Describes only the table, entry and column definitions, and returns null for row cells
        /// and for any other OID.
        /// </summary>
        public QualeliaSnmpObjectInfo GetObjectInfo(QualeliaSnmpOid oid)
        {
            if (oid == Oid)
            {
                return new QualeliaSnmpObjectInfo(oid) { MibName = MibName, MibDescription = MibDescription, ValueType = QualeliaSnmpValueType.Unknown, MibDataType = GetSyntaxString(GetEntryType()) };
            }

            if (oid == EntryOid)
            {
                return new QualeliaSnmpObjectInfo(oid) { MibName = GetEntryName(), MibDescription = "", ValueType = QualeliaSnmpValueType.Unknown, MibDataType = GetEntryType() };
            }

            foreach (var c in Columns)
            {
                if (c.Oid == oid)
                    return new QualeliaSnmpObjectInfo(c);
            }

            return null;
        }

        internal string GetEntryName()
        {
            return MibName + "Entry";
        }

        internal string GetEntryType()
        {
            // Capitalises the first letter, so fooTable becomes FooTableEntry. An empty MibName
            // throws at MibName[0].
            return Char.ToUpper(MibName[0]) + MibName.Substring(1) + "Entry";
        }

        internal string GetSyntaxString(string entryType)
        {
            return string.Format("SEQUENCE OF {0}", entryType);
        }

        public int CompareTo(QualeliaSnmpTable other)
        {
            // Tables sort in the order of their OIDs.
            return Oid.CompareTo(other.Oid);
        }
    }

}
