/*
 * Keeps the device's SNMP objects in a QualeliaSnmpDictionary behind the SharpSnmpLib ObjectStore
 * interface, answering GET and GET-NEXT lookups and giving the MIB generator sorted lists of OIDs
 * and objects. Every member except the Dictionary property itself takes LockObject, so agent
 * lookups and writes through the indexer do not interleave.
 */
using System.Collections.Generic;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Pipeline;

namespace RenviMex
{
    internal class QualeliaSnmpObjectStore : ObjectStore
    {
        /// <summary>
        /// An exact match wins. Otherwise a request ending in .0, the usual SNMP scalar instance
        /// form, gets the object registered at the parent OID, so X.0 returns the object at X, but
        /// only if that object is not part of a table; when neither matches, the result is null.
        /// </summary>
        public override ScalarObject GetObject(ObjectIdentifier id)
        {
            QualeliaSnmpOid oid = new QualeliaSnmpOid(id);

            lock(LockObject)
            { 
                QualeliaSnmpObjectBase obj;
                if (Dictionary.TryGetValue(oid, out obj))
                {
                    return obj;
                }
                // If the requested oid is not found and its last sub-id is 0,
                if (oid.GetLeastSignificantSubId() == 0u
                    && Dictionary.TryGetValue(oid.GetParent(), out obj)
                    && obj?.IsPartOfTable == false)
                {
                    // then return the parent object if it is not part of a table
                    return obj;
                }
            }

            return null;
        }

        public override ScalarObject GetNextObject(ObjectIdentifier id)
        {
            lock(LockObject)
            { 
                // The next-object order comes from Dictionary.GetNext.
                return Dictionary.GetNext(new QualeliaSnmpOid(id));
            }
        }

        public List<QualeliaSnmpOid> GetListOfAllOids()
        {
            lock (LockObject)
            {
                return Dictionary.SortedKeys;
            }
        }

        internal List<QualeliaSnmpObjectBase> GetListOfAllObjects()
        {
            lock (LockObject)
            {
                return Dictionary.SortedValues;
            }
        }

        internal QualeliaSnmpObjectBase this[QualeliaSnmpOid oid]
        {
            get
            {
                lock(LockObject)
                { 
                    return Dictionary[oid];
                }
            }
            set
            {
                lock(LockObject)
                { 
                    Dictionary[oid] = value;
                }
            }
        }

        public QualeliaSnmpDictionary Dictionary { get; } = new QualeliaSnmpDictionary();

        /// <summary>
        /// Public so that code using Dictionary directly can take the same lock.
        /// </summary>
        public readonly object LockObject = new object();
    }
}
