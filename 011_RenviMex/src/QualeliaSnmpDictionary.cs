/*
 * Stores SNMP objects by OID in two structures at once: a hash map for direct lookup and a list
 * kept sorted by each object's Oid for ordered walks. Add, Remove, the key indexer's setter and
 * Clear update both. Keys, Values, enumeration, Contains and CopyTo read the hash map and come in
 * no set order, while SortedKeys, SortedValues, the int indexer and GetNext follow OID order. The
 * sorted list is searched by each stored value's own Oid, so a value's Oid must equal the key it
 * is stored under.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenviMex
{
    class QualeliaSnmpDictionary : IDictionary<QualeliaSnmpOid, QualeliaSnmpObjectBase>
    {
        private readonly Dictionary<QualeliaSnmpOid, QualeliaSnmpObjectBase> _dict;
        /// <summary>
        /// Same objects as _dict, ascending by Oid.
        /// </summary>
        private readonly List<QualeliaSnmpObjectBase> _sortedList;

        public QualeliaSnmpDictionary()
        {
            _dict = new Dictionary<QualeliaSnmpOid, QualeliaSnmpObjectBase>();
            _sortedList = new List<QualeliaSnmpObjectBase>();
        }

        #region DICTIONARY PART
        /// <summary>
        /// Returns the index on a hit, otherwise the bitwise complement of the insertion point.
        /// Example with Oids 1,3,5 and key 4: mid 1 gives 3, so left becomes 2; mid 2 gives 5, so
        /// right becomes 1; the loop ends and ~2 (-3) is returned. An empty list gives -1, meaning
        /// insert at 0.
        /// </summary>
        int BinarySearch(QualeliaSnmpOid oid)
        {
            if (_sortedList.Count == 0)
                return -1;

            int left = 0;
            int right = _sortedList.Count - 1;

            do
            {
                int mid = (left + right) / 2;
                int res = oid.CompareTo(_sortedList[mid].Oid);
                if (res == 0)
                    return mid;

                if (res < 0)
                    right = mid - 1;
                else
                    left = mid + 1;
            }
            while (left <= right);

            return ~left;
        }

        public void Add(QualeliaSnmpOid key, QualeliaSnmpObjectBase value)
        {
            // The map is updated first so a duplicate key throws here, before the sorted list can
            // get a second entry.
            _dict.Add(key, value);

            int pos = BinarySearch(key);
            // The key was just shown to be new, so the search is negative and its complement is
            // the insertion point.
            pos = ~pos;

            _sortedList.Insert(pos, value);
        }

        public bool Remove(QualeliaSnmpOid key)
        {
            // The map entry is removed either way; the result reports only whether the sorted list
            // held the key.
            _dict.Remove(key);

            int pos = BinarySearch(key);
            if (pos >= 0)
            {
                _sortedList.RemoveAt(pos);
                return true;
            }

            return false;
        }

        public int IndexOf(QualeliaSnmpOid key)
        {
            return BinarySearch(key);
        }
        #endregion DICTIONARY

        #region LIST PART
        /// <summary>
        /// Returns the first object whose Oid is strictly greater than key, whether or not key is
        /// stored. With 1,3,5: key 3 is found at 1 and yields 5; key 4 gives insertion point 2 and
        /// also yields 5; key 5 runs past the end and returns null.
        /// </summary>
        public QualeliaSnmpObjectBase GetNext(QualeliaSnmpOid key)
        {
            int pos = BinarySearch(key);

            if (pos < 0)
                pos = ~pos;
            else
                pos++;

            if (pos >= _sortedList.Count)
                return null;

            return _sortedList[pos];
        }
        #endregion LIST PART



        #region IDictionary<QualeliaSnmpOid,QualeliaSnmpObjectBase> Members

        public ICollection<QualeliaSnmpOid> Keys
        {
            get { return _dict.Keys; }
        }

        public List<QualeliaSnmpOid> SortedKeys
        {
            // Builds a new list on every call.
            get { return _sortedList.Select(o => o.Oid).ToList(); }
        }

        public ICollection<QualeliaSnmpObjectBase> Values
        {
            get { return _dict.Values; }
        }

        public List<QualeliaSnmpObjectBase> SortedValues
        {
            // Hands out a copy so callers cannot disturb the sorted order.
            get { return new List<QualeliaSnmpObjectBase>(_sortedList); }
        }

        public int Count
        {
            get { return _dict.Count; }
        }

        public QualeliaSnmpObjectBase this[QualeliaSnmpOid key]
        {
            get { return _dict[key];  }
            set
            {                
                _dict[key] = value;
                // An existing key is replaced in place; a new one is inserted at its sorted
                // position.
                int pos = BinarySearch(key);
                if (pos >= 0)
                {
                    _sortedList[pos] = value;
                    return;
                }

                pos = ~pos;
                _sortedList.Insert(pos, value);
            }
        }

        /// <summary>
        /// Position in OID order, not insertion order.
        /// </summary>
        public QualeliaSnmpObjectBase this[int index]
        {
            get { return _sortedList[index]; }
        }

        public bool TryGetValue(QualeliaSnmpOid key, out QualeliaSnmpObjectBase value)
        {
            return _dict.TryGetValue(key, out value);
        }

        public bool ContainsKey(QualeliaSnmpOid key)
        {
            return _dict.ContainsKey(key);
        }
        #endregion

        #region ICollection<KeyValuePair<QualeliaSnmpOid,QualeliaSnmpObjectBase>> Members

        public void Add(KeyValuePair<QualeliaSnmpOid, QualeliaSnmpObjectBase> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            _dict.Clear();
            _sortedList.Clear();
        }

        public bool Contains(KeyValuePair<QualeliaSnmpOid, QualeliaSnmpObjectBase> item)
        {
            // Matches only when both key and value equal a stored pair.
            return ((ICollection<KeyValuePair<QualeliaSnmpOid, QualeliaSnmpObjectBase>>)_dict).Contains(item);
        }

        public void CopyTo(KeyValuePair<QualeliaSnmpOid, QualeliaSnmpObjectBase>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<QualeliaSnmpOid, QualeliaSnmpObjectBase>>)_dict).CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(KeyValuePair<QualeliaSnmpOid, QualeliaSnmpObjectBase> item)
        {
            return Remove(item.Key);
        }

        #endregion

        #region IEnumerable<KeyValuePair<QualeliaSnmpOid,QualeliaSnmpObjectBase>> Members

        /// <summary>
        /// Yields pairs in hash-map order, not OID order.
        /// </summary>
        public IEnumerator<KeyValuePair<QualeliaSnmpOid, QualeliaSnmpObjectBase>> GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        #endregion
    }
}
