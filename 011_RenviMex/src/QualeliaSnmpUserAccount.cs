/*
 * Holds SNMPv3 credentials and algorithm choices and compares them by value. Two accounts are
 * equal when all five properties match, and the hash combines the same five properties, so equal
 * accounts hash alike.
 */
using System;

namespace RenviMex
{
    [Serializable]
    public class QualeliaSnmpUserAccount
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string EncryptionKey { get; set; }
        public QualeliaSnmpAuthenticationAlgorithm AuthAlgorithm { get; set; }
        public QualeliaSnmpEncryptionAlgorithm EncrAlgorithm { get; set; }

        /// <summary>
        /// Leaves the strings null and the algorithms at their first values, Md5 and None;
        /// ResetConfig relies on this account.
        /// </summary>
        public QualeliaSnmpUserAccount()
        {
        }

        public QualeliaSnmpUserAccount(string username, string password, QualeliaSnmpAuthenticationAlgorithm authAlg,
            string encryptionKey, QualeliaSnmpEncryptionAlgorithm encrAlg)
        {
            Username = username;
            Password = password;
            EncryptionKey = encryptionKey;
            AuthAlgorithm = authAlg;
            EncrAlgorithm = encrAlg;
        }

        public static bool operator ==(QualeliaSnmpUserAccount left, QualeliaSnmpUserAccount right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(QualeliaSnmpUserAccount left, QualeliaSnmpUserAccount right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Casting to object keeps the overloaded == from calling itself. Two identical references,
        /// or two nulls, give true; a single null gives false; otherwise the instance Equals
        /// decides.
        /// </summary>
        private static bool Equals(QualeliaSnmpUserAccount left, QualeliaSnmpUserAccount right)
        {
            object leftobj = left;
            object rightobj = right;
            if (leftobj == rightobj) return true;
            if (leftobj == null || rightobj == null) return false;
            return left.Equals(right);
        }

        public override bool Equals(object obj)
        {
            var other = obj as QualeliaSnmpUserAccount;
            if (other == null) return false;
            // String == compares ordinally, so usernames differing only in case are unequal.
            return (Username == other.Username && Password == other.Password &&
                    EncryptionKey == other.EncryptionKey && AuthAlgorithm == other.AuthAlgorithm &&
                    EncrAlgorithm == other.EncrAlgorithm);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the values as hash * 31 + field starting from 17, with null strings
                // adding 0; unchecked lets overflow wrap instead of throwing.
                int hash = 17;
                hash = hash * 31 + (Username != null ? Username.GetHashCode() : 0);
                hash = hash * 31 + (Password != null ? Password.GetHashCode() : 0);
                hash = hash * 31 + (EncryptionKey != null ? EncryptionKey.GetHashCode() : 0);
                hash = hash * 31 + AuthAlgorithm.GetHashCode();
                hash = hash * 31 + EncrAlgorithm.GetHashCode();
                return hash;
            }
        }
    }
}
