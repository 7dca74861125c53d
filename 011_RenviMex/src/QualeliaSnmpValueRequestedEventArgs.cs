/*
 * Event data for a request to supply an OID's value. The abstract base carries the library
 * instance, the OID and a caller tag; the generic subclass adds a settable Value of type T for the
 * handler to fill, and the object variant also states the expected value type. The copy
 * constructors rewrap one args object as another type, keeping library, OID and tag but not any
 * Value already set.
 */
using System;

namespace RenviMex
{
    public abstract class QualeliaSnmpValueRequestedEventArgs : EventArgs
    {   
        public QualeliaSnmp QualeliaSnmp { get; }
        public QualeliaSnmpOid Oid { get; }
        public object Tag { get; }

        protected QualeliaSnmpValueRequestedEventArgs(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, object tag)
        {
            QualeliaSnmp = qualeliaSnmp;
            Oid = oid;
            Tag = tag;
        }

        /// <summary>
        /// Copies only the library, OID and tag.
        /// </summary>
        protected QualeliaSnmpValueRequestedEventArgs(QualeliaSnmpValueRequestedEventArgs e) 
            : this(e.QualeliaSnmp, e.Oid, e.Tag) { }
    }

    public class QualeliaSnmpValueRequestedEventArgs<T> : QualeliaSnmpValueRequestedEventArgs
    {
        public T Value { get; set; }

        public QualeliaSnmpValueRequestedEventArgs(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, object tag)
            : base(qualeliaSnmp, oid, tag)
        { }

        public QualeliaSnmpValueRequestedEventArgs(QualeliaSnmpValueRequestedEventArgs e) 
            : base(e) { }
    }

    public class QualeliaSnmpObjectValueRequestedEventArgs : QualeliaSnmpValueRequestedEventArgs<object>
    {
        public QualeliaSnmpValueType ValueType { get; }

        public QualeliaSnmpObjectValueRequestedEventArgs(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid,
            QualeliaSnmpValueType valueType, object tag)
            : base(qualeliaSnmp, oid, tag)
        {
            ValueType = valueType;
        }

        /// <summary>
        /// Lets an existing request be reissued as an object-valued one with an explicit value
        /// type.
        /// </summary>
        public QualeliaSnmpObjectValueRequestedEventArgs(QualeliaSnmpValueRequestedEventArgs e, QualeliaSnmpValueType valueType)
            : base(e)
        {
            ValueType = valueType;
        }
    }
}
