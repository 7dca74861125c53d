/*
 * Wraps single SNMP agent values as SharpSnmpLib pipeline ScalarObject instances, with one
 * subclass per kind of value. Each object holds an untyped CLR value. A subscriber can refresh
 * that value through the Requested event whenever Data is read or UpdateValue is called, and the
 * object then converts it to the matching ISnmpData for output. Each subclass supplies a CLR type
 * check, the ISnmpData encoding and the MIB syntax name used when describing the object. A value
 * that fails the type check is stored as null or reported as SNMP Null rather than being encoded.
 */
namespace RenviMex
{
    using System;
    using System.Globalization;
    using Lextm.SharpSnmpLib;
    using Lextm.SharpSnmpLib.Pipeline;

    /// <summary>
    /// Data rejects writes, so values come in through CheckableValue, CheckTypeAndSetValueSilently
    /// or a Requested handler, and each of these runs the subclass CheckType first.
    /// </summary>
    internal abstract class QualeliaSnmpObjectBase : ScalarObject
    {
        /// <summary>
        /// Data calls this only after confirming that UntypedValue is non-null and passes
        /// CheckType, which is why the overrides cast it directly.
        /// </summary>
        protected abstract ISnmpData GetSnmpTypedOutput();
        public abstract bool CheckType(object value);
        /// <summary>
        /// Returns the syntax name as written in a MIB definition, such as TruthValue or Gauge32.
        /// </summary>
        public abstract string GetMibSyntaxString();

        public QualeliaSnmpOid Oid { get; }
        /// <summary>
        /// The library computes this once in the constructor from the full Oid.
        /// </summary>
        public QualeliaSnmpOid OidSuffix { get; }
        internal QualeliaSnmp QualeliaSnmp { get; }
        public QualeliaSnmpValueType ValueType { get; }
        public object Tag { get; set; }
        public bool IsPartOfTable { get; }

        /// <summary>
        /// The setters here store either null or a value that passed CheckType, and Data and
        /// CheckableValue check it again before use.
        /// </summary>
        protected object UntypedValue;

        /// <summary>
        /// Scalars are registered with a trailing 0 sub-id, the way SNMP addresses scalar
        /// instances, so oid 1.2.3 is served at 1.2.3.0. Table cells already carry their row index
        /// in the OID and are registered as given. Oid keeps the value that was passed in.
        /// </summary>
        protected QualeliaSnmpObjectBase(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable,
            QualeliaSnmpValueType valueType)
            : base(isPartOfTable ? oid.LextmOid : (oid + 0).LextmOid)
        {
            QualeliaSnmp = qualeliaSnmp;
            Oid = oid;
            IsPartOfTable = isPartOfTable;
            ValueType = valueType;
            OidSuffix = qualeliaSnmp.GetOidSuffixForFullOid(Oid);
        }

        /// <summary>
        /// The SNMP value of the object, will be <see cref="Null"/> if unset
        /// </summary>
        public override ISnmpData Data
        {
            get
            {
                // Pulls the value from the subscriber before every read so the agent answers with
                // the current value.
                TriggerTypedEvent();
                // A missing or mistyped value becomes SNMP Null instead of causing a cast failure
                // during encoding.
                return UntypedValue == null || !CheckType(UntypedValue) ? new Null() : GetSnmpTypedOutput();
            }
            set
            {
                // Writes through the pipeline interface are rejected, and callers must use
                // CheckableValue instead.
                throw new NotSupportedException("Use Value property instead");
            }
        }

        public event EventHandler<QualeliaSnmpObjectValueRequestedEventArgs> Requested;

        public bool HasEventSubscriptions()
        {
            return Requested != null;
        }

        /// <summary>
        /// Lets a caller pull a fresh value from the Requested handler without an SNMP read taking
        /// place.
        /// </summary>
        public void UpdateValue()
        {
            TriggerTypedEvent();
        }

        protected virtual void TriggerTypedEvent()
        {
            // With no subscriber, the stored value stays as it is.
            if(Requested == null)
                return;

            // The handler receives the current value, or null if unset, and may replace it through
            // args.Value.
            var args = new QualeliaSnmpObjectValueRequestedEventArgs(QualeliaSnmp, Oid, ValueType, Tag)
            {
                Value = CheckableValue
            };

            // The sender is passed as null, so handlers identify the object from the args.
            Requested(null, args);

            // If a handler supplies the wrong CLR type, the stored value is cleared to null
            // instead of throwing, and the next Data read returns SNMP Null.
            CheckTypeAndSetValueSilently(args.Value);
        }

        /// <summary>
        /// Value or null if unset or the object value doesn't match the expected type
        /// </summary>
        public virtual object CheckableValue
        {
            get
            {
                // A stored value that fails CheckType reads as null.
                return CheckType(UntypedValue) ? UntypedValue : null;
            }
            set
            {
                // Null is accepted and unsets the value. Any other value of the wrong type throws
                // FormatException, for example a long given to an Int32 object.
                if (!CheckTypeOrNull(value))
                {
                    throw new FormatException(string.Format("Value '{0}' does not match a type '{1}'", value, ValueType));
                }
                UntypedValue = value;
            }
        }

        public void CheckTypeAndSetValueSilently(object value)
        {
            // Uses the same check as the CheckableValue setter, but a mismatch stores null instead
            // of throwing.
            UntypedValue = CheckTypeOrNull(value) ? value : null;
        }

        protected bool CheckTypeOrNull(object value)
        {
            return value == null || CheckType(value);
        }

        public override string ToString()
        {
            // Produces the Oid, the value type and the raw value, for example 1.2.3: (Int32)42.
            return string.Format("{0}: ({1}){2}", Oid, ValueType, UntypedValue);
        }
    }

    internal class QualeliaSnmpBoolObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpBoolObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.Bool)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            // TruthValue encodes true as 1 and false as 2, so 0 is never sent.
            return new Integer32((bool) UntypedValue ? 1 : 2);
        }

        public override bool CheckType(object value)
        {
            return value is bool;
        }

        public override string GetMibSyntaxString()
        {
            return "TruthValue";
        }
    }

    internal class QualeliaSnmpInt32Object : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpInt32Object(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.Int32)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            return new Integer32((int) UntypedValue);
        }

        public override bool CheckType(object value)
        {
            // Only a boxed int passes, so a short or long holding the same number is rejected.
            return value is int;
        }

        public override string GetMibSyntaxString()
        {
            return "Integer32";
        }
    }

    internal class QualeliaSnmpUint32Object : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpUint32Object(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.Uint32)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            // Unsigned values are sent as Gauge32.
            return new Gauge32((uint) UntypedValue);
        }

        public override bool CheckType(object value)
        {
            return value is uint;
        }

        public override string GetMibSyntaxString()
        {
            return "Gauge32";
        }
    }

    internal class QualeliaSnmpFloatTcObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpFloatTcObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.FloatTc)
        { }

        /// <summary>
        /// Reorders the four IEEE 754 bytes of the float so the most significant byte comes first,
        /// which sends 1.0f as 3F 80 00 00 on any host.
        /// </summary>
        protected override ISnmpData GetSnmpTypedOutput()
        {
            // Note: Float32TC objects are transferred as Big Endian bit stream.

            byte[] bytes = BitConverter.GetBytes((float)UntypedValue);

            // change to big endian
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);

            return new OctetString(bytes);
        }

        public override bool CheckType(object value)
        {
            return value is float;
        }

        public override string GetMibSyntaxString()
        {
            return "Float32TC";
        }
    }

    internal class QualeliaSnmpFloatStrObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpFloatStrObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.FloatStr)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            // The "f" format with the invariant culture gives a dot and two decimal places, so
            // 3.14159f is sent as the text 3.14.
            return new OctetString(((float)UntypedValue).ToString("f", CultureInfo.InvariantCulture));
        }

        public override bool CheckType(object value)
        {
            return value is float;
        }

        public override string GetMibSyntaxString()
        {
            return "OCTET STRING";
        }
    }

    internal class QualeliaSnmpDoubleTcObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpDoubleTcObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.DoubleTc)
        { }

        /// <summary>
        /// Works like the float variant but with eight bytes, so 1.0 becomes 3F F0 00 00 00 00 00
        /// 00.
        /// </summary>
        protected override ISnmpData GetSnmpTypedOutput()
        {
            // Note: Float64TC objects are transferred as Big Endian bit stream.

            byte[] bytes = BitConverter.GetBytes((double)UntypedValue);

            // change to big endian
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);

            return new OctetString(bytes);
        }

        public override bool CheckType(object value)
        {
            return value is double;
        }

        public override string GetMibSyntaxString()
        {
            return "Float64TC";
        }
    }

    internal class QualeliaSnmpDoubleStrObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpDoubleStrObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.DoubleStr)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            // Rounds to two decimals like the float string form, so 2.5 is sent as 2.50.
            return new OctetString(((double)UntypedValue).ToString("f", CultureInfo.InvariantCulture));
        }

        public override bool CheckType(object value)
        {
            return value is double;
        }

        public override string GetMibSyntaxString()
        {
            return "OCTET STRING";
        }
    }

    internal class QualeliaSnmpStringObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpStringObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.String)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            return new OctetString((string)UntypedValue);
        }

        public override bool CheckType(object value)
        {
            return value is string;
        }

        public override string GetMibSyntaxString()
        {
            return "OCTET STRING";
        }
    }

    internal class QualeliaSnmpTimeTicksObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpTimeTicksObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.Uint32)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            // The uint is sent as TimeTicks, which count hundredths of a second.
            return new TimeTicks((uint)UntypedValue);
        }

        public override bool CheckType(object value)
        {
            return value is uint;
        }

        public override string GetMibSyntaxString()
        {
            return "TimeTicks";
        }


    }

    internal class QualeliaSnmpDateTimeTcObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpDateTimeTcObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.DateTimeTc)
        { }

        /// <summary>
        /// Builds the eight-byte DateAndTime layout with no time-zone bytes: the year as two
        /// big-endian bytes, then month, day, hour, minute, second and deci-seconds.
        /// </summary>
        protected override ISnmpData GetSnmpTypedOutput()
        {
            var dt = (DateTime)UntypedValue;
            // The short cast holds any four-digit year, and on little-endian hosts the bytes are
            // swapped so the high byte comes first.
            var yearBytes = BitConverter.GetBytes((short)dt.Year);

            // change to big endian
            if (BitConverter.IsLittleEndian)
                Array.Reverse(yearBytes);

            var data = new byte[8];
            Array.Copy(yearBytes, data, 2);
            data[2] = (byte)dt.Month;
            data[3] = (byte)dt.Day;
            data[4] = (byte)dt.Hour;
            data[5] = (byte)dt.Minute;
            data[6] = (byte)dt.Second;
            // Milliseconds are truncated to tenths of a second, so 450 ms and 499 ms both become
            // 4.
            data[7] = (byte)(dt.Millisecond/100);
            return new OctetString(data);
        }

        public override bool CheckType(object value)
        {
            return value is DateTime;
        }

        public override string GetMibSyntaxString()
        {
            return "DateAndTime";
        }
    }

    internal class QualeliaSnmpDateTimeStrObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpDateTimeStrObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.DateTimeStr)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            var dt = (DateTime)UntypedValue;
            // Sends the value as text with a four-digit year, a 24-hour clock and millisecond
            // precision.
            return new OctetString(dt.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        public override bool CheckType(object value)
        {
            return value is DateTime;
        }

        public override string GetMibSyntaxString()
        {
            return "OCTET STRING";
        }
    }

    internal class QualeliaSnmpDateStrObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpDateStrObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.DateStr)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            var dt = (DateTime)UntypedValue;
            // Sends only the date part and drops the time of day.
            return new OctetString(dt.ToString("yyyy-MM-dd"));
        }

        public override bool CheckType(object value)
        {
            return value is DateTime;
        }

        public override string GetMibSyntaxString()
        {
            return "OCTET STRING";
        }
    }

    internal class QualeliaSnmpOidObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpOidObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable)
            : base(qualeliaSnmp, oid, isPartOfTable, QualeliaSnmpValueType.DateStr)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            // Sent as a native OBJECT IDENTIFIER built from the numeric sub-ids.
            return new ObjectIdentifier(((QualeliaSnmpOid)UntypedValue).ToNumerical());
        }

        public override bool CheckType(object value)
        {
            return value is QualeliaSnmpOid;
        }
        
        public override string GetMibSyntaxString()
        {
            return "OBJECT IDENTIFIER";
        }
    }

    internal class QualeliaSnmpEnumObject : QualeliaSnmpObjectBase
    {
        public QualeliaSnmpEnumObject(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, bool isPartOfTable, QualeliaSnmpValueType valueType)
            : base(qualeliaSnmp, oid, isPartOfTable, valueType)
        { }

        protected override ISnmpData GetSnmpTypedOutput()
        {
            // Enum members are stored and sent as their int values.
            return new Integer32((int)UntypedValue);
        }

        public override bool CheckType(object value)
        {
            return value is int;
        }

        public override string GetMibSyntaxString()
        {
            // The syntax name comes from the enum registered in the library for this ValueType,
            // and an unregistered type throws ArgumentException.
            var entry = QualeliaSnmp.GetEnumDataTypeEntry(ValueType);
            if (entry == null)
                throw new ArgumentException("Enum type is not registered", "ValueType");

            return entry.Fullname;
        }
    }
}
