namespace RenviMex
{
    using System;
    using System.Collections.Generic;
    using Lextm.SharpSnmpLib;

    /// <summary>
    /// Implementation of OID
    /// </summary>
    [Serializable]
    public class QualeliaSnmpOid : IEquatable<QualeliaSnmpOid>, IComparable<QualeliaSnmpOid>
    {
        #region fields

        /// <summary>
        /// Built lazily from the sub-ids on first use and not serialized, so a deserialized OID
        /// rebuilds it on demand.
        /// </summary>
        [NonSerialized]
        private ObjectIdentifier _lextmOid;

        /// <summary>
        /// Zero means "not yet computed"; not serialized, so it is recalculated after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private int _hashcode;

        /// <summary>
        /// Sub-ids from most to least significant; every comparison, hash and string form is
        /// derived from this list.
        /// </summary>
        private readonly List<uint> _list;

        #endregion

        #region ctors

        /// <summary>
        /// Root sub-id constructor
        /// </summary>
        /// <param name="value">Root sub-id</param>
        public QualeliaSnmpOid(uint value)
        {
            // A single root sub-id always gives a non-empty OID, so no emptiness check is needed.
            _list = new List<uint> { value };
        }

        /// <summary>
        /// Initialize OID using list of sub-ids
        /// </summary>
        /// <param name="list">List of sub-id's</param>
        public QualeliaSnmpOid(IEnumerable<uint> list)
        {
            _list = new List<uint>(list);
            // An empty sequence is rejected because parent, suffix and least-significant-sub-id
            // logic assume at least one element.
            CheckForNonEmpty();
        }

        /// <summary>
        /// Initialize OID using string
        /// </summary>
        /// <param name="str">String containing OID</param>
        public QualeliaSnmpOid(string str)
        {
            // Parsing rejects null, blank and non-numeric input, so an OID built from a string is
            // never empty.
            _list = StringToUint(str);
        }

        /// <summary>
        /// Inititalize OID by appending two lists
        /// </summary>
        /// <param name="prefix">Start of the OID</param>
        /// <param name="suffix">End of the OID</param>
        public QualeliaSnmpOid(IEnumerable<uint> prefix, IEnumerable<uint> suffix)
        {
            // Both sequences are copied, so later changes to the caller's collections do not alter
            // this OID.
            _list = new List<uint>(prefix);
            _list.AddRange(suffix);
            CheckForNonEmpty();
        }

        /// <summary>
        /// Inititalize OID by appending two OIDs
        /// </summary>
        /// <param name="prefix">Start of the OID</param>
        /// <param name="suffix">End of the OID</param>
        public QualeliaSnmpOid(QualeliaSnmpOid prefix, QualeliaSnmpOid suffix)
        {
            _list = new List<uint>(prefix._list);
            _list.AddRange(suffix._list);
            CheckForNonEmpty();
        }

        /// <summary>
        /// Appending one sub-id to an existing OID always gives at least one element, so no check
        /// is done.
        /// </summary>
        public QualeliaSnmpOid(QualeliaSnmpOid parentOid, uint leastIdItem)
        {
            _list = new List<uint>(parentOid._list) { leastIdItem };
        }

        /// <summary>
        /// Copies the library identifier's numbers; the cached library object is not reused and is
        /// rebuilt on demand.
        /// </summary>
        internal QualeliaSnmpOid(ObjectIdentifier lextmOid)
            : this(lextmOid.ToNumerical())
        { }

        private void CheckForNonEmpty()
        {
            if (_list.Count == 0)
            {
                throw new ArgumentException("Trying to create an empty OID");
            }
        }

        #endregion

        private static List<uint> StringToUint(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str");
            }

            if (string.IsNullOrWhiteSpace(str))
            {
                throw new ArgumentException("Argument is empty or blank", "str");
            }

            var parts = str.Split('.');
            var ids = new List<uint>();

            foreach (string part in parts)
            {
                uint partAsUint;
                // Signs, spaces and values above uint.MaxValue fail this parse and cause the whole
                // string to be rejected.
                if (uint.TryParse(part, out partAsUint))
                {
                    ids.Add(partAsUint);
                }
                else
                {
                    throw new ArgumentException(string.Format("Parameter '{0}' is not of uint type", part), "str");
                }
            }

            return ids;
        }

        /// <summary>
        /// Cached after the first call; this is only consistent because the sub-id list is not
        /// changed after construction, except for fresh copies in GetParent.
        /// </summary>
        internal ObjectIdentifier LextmOid
        {
            get
            {
                if (_lextmOid != null)
                {
                    return _lextmOid;
                }

                _lextmOid = new ObjectIdentifier(_list.ToArray());
                return _lextmOid;
            }
        }

        /// <summary>
        /// Implements functionality of STARTS_WITH OID criteria
        /// </summary>
        /// <param name="oidPrefix">Most significant part of OID that we want to check</param>
        /// <returns>'true' if STARTS_WITH, otherwise 'false'</returns>
        public bool StartsWith(QualeliaSnmpOid oidPrefix)
        {
            // A prefix longer than this OID can never match; this also keeps the loop below inside
            // the list bounds.
            if (_list.Count < oidPrefix.Count)
            {
                return false;
            }

            // An OID counts as starting with itself, so an equal prefix returns true.
            for (var i = 0; i < oidPrefix.Count; i++)
            {
                if (oidPrefix[i] != _list[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Splits current OID so that returned part of it is completly separated from specified prefix.
        /// The return value starts WITHOUT dot separator.
        /// </summary>
        /// <param name="prefix">Prefix to be removed</param>
        /// <returns>Suffix part of current OID</returns>
        public QualeliaSnmpOid Split(QualeliaSnmpOid prefix)
        {
            // Returns null instead of throwing when the prefix does not match, and callers of the
            // '-' operator get the same null.
            if (!StartsWith(prefix))
            {
                return null;
            }

            var newList = new List<uint>();

            for (int i = prefix._list.Count; i < _list.Count; i++)
            {
                newList.Add(_list[i]);
            }

            // Splitting by the whole OID leaves no sub-ids, so the constructor throws instead of
            // returning an empty OID.
            return new QualeliaSnmpOid(newList);
        }

        /// <summary>
        /// Returns last (least signifant) sub-id in the OID
        /// </summary>
        /// <returns>Last sub-id in the OID</returns>
        public uint GetLeastSignificantSubId()
        {
            if (Count < 1) throw new InvalidOperationException("Cannot get least significant subid for an empty OID");
            return _list[Count - 1];
        }

        /// <summary>
        /// Helper function that removes last sub-id
        /// </summary>
        private void Shorten()
        {
            // The check only guards the RemoveAt call; GetParent never calls this with fewer than
            // two sub-ids.
            if (Count < 1) return;
            _list.RemoveAt(_list.Count - 1);
        }

        /// <summary>
        /// Builds parent oid.
        /// </summary>
        /// <returns>Parent oid</returns>
        public QualeliaSnmpOid GetParent()
        {
            // A single-element OID has no parent, because a parent with zero sub-ids is not
            // allowed.
            if (Count <= 1) return null;
            // The list is copied first, so shortening the parent leaves this OID and its cached
            // hash unchanged.
            var parent = new QualeliaSnmpOid(_list);
            parent.Shorten();
            return parent;
        }

        /// <summary>
        /// Returns all parents ordered from the shortest one to the direct parent.
        /// </summary>
        public List<QualeliaSnmpOid> GetParents()
        {
            // For 1.3.6 this yields [1, 1.3]; a single-element OID yields an empty list.
            var returnList = new List<QualeliaSnmpOid>();
            for (var parent = GetParent(); parent != null; parent = parent.GetParent())
            {
                returnList.Add(parent);
            }
            // The walk collects parents from nearest to farthest, so the list is reversed to put
            // the shortest first.
            returnList.Reverse();
            return returnList;
        }

        /// <summary>
        /// Number of elements in OID
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Provides index based access to Id item in OID
        /// </summary>
        /// <param name="index">An Id item index</param>
        /// <returns>Id item value</returns>
        public uint this[int index]
        {
            get { return _list[index]; }
        }

        /// <summary>
        /// Converts OID to uint array
        /// </summary>
        /// <returns>OID as uint array</returns>
        public uint[] ToNumerical()
        {
            return _list.ToArray();
        }

        /// <summary>
        /// String representation of OID
        /// </summary>
        /// <returns>OID as string</returns>
        public override string ToString()
        {
            var str = string.Empty;
            foreach (var id in _list)
            {
                str += string.Format("{0}.", id);
            }
            // Each sub-id is written with a trailing dot, and the final dot is trimmed off, so [1,
            // 3, 6] becomes "1.3.6".
            return str.TrimEnd('.');
        }

        /// <summary>
        /// Convert to uint array
        /// </summary>
        public static implicit operator uint[](QualeliaSnmpOid oid)
        {
            return oid.ToNumerical();
        }

        /// <summary>
        /// Convert to OID from uint array
        /// </summary>
        public static implicit operator QualeliaSnmpOid(uint[] oidAsUints)
        {
            return new QualeliaSnmpOid(oidAsUints);
        }

        /// <summary>
        /// Convert to OID from string
        /// </summary>
        public static implicit operator QualeliaSnmpOid(string oidAsString)
        {
            return new QualeliaSnmpOid(oidAsString);
        }

        /// <summary>
        /// Append OIDs into new one
        /// </summary>
        public static QualeliaSnmpOid operator +(QualeliaSnmpOid oidPrefix, QualeliaSnmpOid oidSuffix)
        {
            return new QualeliaSnmpOid(oidPrefix, oidSuffix);
        }

        /// <summary>
        /// Append OID with additioanl sub-id
        /// </summary>
        public static QualeliaSnmpOid operator +(QualeliaSnmpOid oidPrefix, uint oidSuffix)
        {
            return new QualeliaSnmpOid(oidPrefix, oidSuffix);
        }

        /// <summary>
        /// Append OID with additioanl sub-id
        /// </summary>
        public static QualeliaSnmpOid operator +(QualeliaSnmpOid oidPrefix, string oidSuffix)
        {
            // A string suffix is parsed as a full dotted OID, so "2.1" appends two sub-ids, not
            // one.
            return oidPrefix + (QualeliaSnmpOid)oidSuffix;
        }

        /// <summary>
        /// Split OID into multiple parts
        /// </summary>
        /// <param name="fullOid">Base OID that we want to split</param>
        /// <param name="oidPrefix">OID to split of</param>
        /// <returns>Suffix part of OID base OID</returns>
        public static QualeliaSnmpOid operator -(QualeliaSnmpOid fullOid, QualeliaSnmpOid oidPrefix)
        {
            return fullOid.Split(oidPrefix);
        }

        /// <summary>
        /// Calculates and caches hash value.
        /// </summary>
        private void CalculateHash()
        {
            // Each sub-id is weighted by its position, so [1, 2] gives 1*9 + 2*8 = 25 and [2, 1]
            // gives 2*9 + 1*8 = 26; the sum may overflow and wrap.
            _hashcode = 0;
            for (var i = _list.Count - 1; i >= 0; i--)
            {
                _hashcode += (int)_list[i] * (7 + _list.Count - i);
            }

            // Zero is the "not computed" marker, so a real result of zero is stored as one to keep
            // it from being recalculated on every call.
            if (_hashcode == 0)
            {
                _hashcode = 1;
            }
        }

        /// <summary>
        /// Returns hashcode
        /// </summary>
        /// <returns>Hashcode</returns>
        public override int GetHashCode()
        {
            if (_hashcode == 0)
            {
                CalculateHash();
            }

            return _hashcode;
        }

        /// <summary>
        /// Implementation of Equals method.
        /// </summary>
        /// <param name="obj">The object to compare</param>
        public override bool Equals(object obj)
        {
            return Equals(this, obj as QualeliaSnmpOid);
        }

        /// <summary>
        /// Equals method
        /// </summary>
        /// <param name="other">The object to compare</param>
        public bool Equals(QualeliaSnmpOid other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// The casts to object make the checks compare references and avoid the overloaded '=='
        /// operator, which would call back into this method endlessly.
        /// </summary>
        private static bool Equals(QualeliaSnmpOid left, QualeliaSnmpOid right)
        {
            var l = (object)left;
            var r = (object)right;
            if (l == r)
            {
                return true;
            }

            if (l == null || r == null)
            {
                return false;
            }

            // Equality means the sub-id sequences match exactly, so it agrees with the ordering
            // used by CompareTo.
            return left.CompareTo(right) == 0;
        }

        /// <summary>
        /// CompareTo implementation for sorting
        /// </summary>
        /// <param name="other">Another OID to compare</param>
        /// <returns>
        /// -1 if other is greater
        ///  0 if both are equals
        ///  1 if current OID is greater
        /// </returns>
        public int CompareTo(QualeliaSnmpOid other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Compares sub-ids one by one from the most significant, in the lexicographic order
            // used for SNMP walks.
            var length = _list.Count < other._list.Count ? _list.Count : other._list.Count;
            for (var i = 0; i < length; i++)
            {
                if (_list[i] > other._list[i])
                {
                    return 1;
                }

                if (_list[i] < other._list[i])
                {
                    return -1;
                }
            }

            // If one OID is a prefix of the other, the shorter sorts first, so 1.3 < 1.3.1; the
            // result is the length difference, not just -1, 0 or 1.
            return _list.Count - other._list.Count;
        }

        /// <summary>
        /// Overload the '==' operator for equality checking
        /// </summary>
        public static bool operator ==(QualeliaSnmpOid left, QualeliaSnmpOid right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Overload the '!=' operator for inequality checking
        /// </summary>
        public static bool operator !=(QualeliaSnmpOid left, QualeliaSnmpOid right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Overload the '>' operator for greated-than checking
        /// </summary>
        public static bool operator >(QualeliaSnmpOid left, QualeliaSnmpOid right)
        {
            // Throws NullReferenceException if left is null, and ArgumentNullException if right is
            // null.
            return (left.CompareTo(right) > 0);
        }

        /// <summary>
        /// Overload the '<' operator for less-than checking
        /// </summary>
        public static bool operator <(QualeliaSnmpOid left, QualeliaSnmpOid right)
        {
            return (left.CompareTo(right) < 0);
        }
    }
}
