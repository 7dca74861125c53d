/*
 * Checks a domain user's name and password over LDAP and returns the user's SID, and for
 * TryGetGroupMembership also which of the given groups the user belongs to. Both login methods go
 * through FindUser. FindUser first requires this computer to be joined to a domain. It then
 * searches the named domain for the account while bound with the user's own credentials, so the
 * search itself tests the password. Bind and lookup failures surface as AdException with a reason
 * code and the joined domain's name.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace qualelia.CaptureCAM.Utility.AD
{
    /// <summary>
    /// Domain logins and group lookups through LDAP (System.DirectoryServices).
    /// </summary>
    public static class ADHelper
    {
        /// <summary>
        /// A domain group mapped on the server: name, domain and SID (string form).
        /// </summary>
        public class ADGroup
        {
            public ADGroup(string name, string domain, string sid)
            {
                Name = name;
                Domain = domain;
                SID = sid;
            }

            public string Name { get; private set; }
            public string Domain { get; private set; }
            /// <summary>
            /// Parsed by TryGetGroupMembership; a value that is not a valid SID string makes that
            /// group count as not matched.
            /// </summary>
            public string SID { get; private set; }
        }

        // HRESULTs of a failed LDAP bind: bad user name or password, server not reachable.
        private const int ErrorLogonFailure = unchecked((int)0x8007052E);
        private const int ErrorServerNotOperational = unchecked((int)0x8007203A);

        public static bool TryGetCurrentWindowsLogin(ref string login, ref Exception error)
        {
            try
            {
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    login = identity.Name;
                }
                if (string.IsNullOrEmpty(login))
                {
                    error = new AdException(AdHelperErrors.CurrentUserNotFound, string.Empty, null);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex;
                return false;
            }
        }

        /// <summary>
        /// Logs the user on to the domain; throws AdException when it fails.
        /// </summary>
        public static void PerformDomainLogin(string domain, string userName, string password, ref SecurityIdentifier userSid)
        {
            using (DirectoryEntry user = FindUser(domain, userName, password))
            {
                // objectSid is binary, and the SID starts at offset 0 of that array.
                userSid = new SecurityIdentifier((byte[])user.Properties["objectSid"].Value, 0);
            }
        }

        /// <summary>
        /// Logs the user on to the domain and finds which of the groups it is a member of: the
        /// result maps the group's index in groups to its SID. Throws AdException when the login fails.
        /// </summary>
        public static bool TryGetGroupMembership(string domain, string userName, string password, List<ADGroup> groups,
            ref Dictionary<int, SecurityIdentifier> groupMembership, ref SecurityIdentifier userSid)
        {
            // A null list returns false before any login, so neither ref argument is changed and
            // nothing is thrown.
            if (groups == null)
                return false;
            using (DirectoryEntry user = FindUser(domain, userName, password))
            {
                userSid = new SecurityIdentifier((byte[])user.Properties["objectSid"].Value, 0);
                // tokenGroups is a constructed attribute that is only returned when asked for by
                // name. It holds the SIDs of every security group the user is in, nested ones
                // included.
                user.RefreshCache(new[] { "tokenGroups" });
                HashSet<SecurityIdentifier> memberOf = new HashSet<SecurityIdentifier>();
                foreach (byte[] sid in user.Properties["tokenGroups"])
                    memberOf.Add(new SecurityIdentifier(sid, 0));

                // Keys are indexes into groups, so two entries with the same SID each get a key.
                // For example, with three groups where the second SID string fails to parse and
                // the other two are in tokenGroups, the keys are 0 and 2.
                groupMembership = new Dictionary<int, SecurityIdentifier>();
                for (int i = 0; i < groups.Count; i++)
                {
                    SecurityIdentifier groupSid;
                    try
                    {
                        // A malformed SID string throws here; only that group is skipped and the
                        // rest are still checked.
                        groupSid = new SecurityIdentifier(groups[i].SID);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (memberOf.Contains(groupSid))
                        groupMembership[i] = groupSid;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the SID into a new array of exactly BinaryLength bytes. A null sid returns false
        /// and leaves sidBytes as it was.
        /// </summary>
        public static bool TryGetSidBytes(SecurityIdentifier sid, ref byte[] sidBytes)
        {
            if (sid == null)
                return false;
            sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);
            return true;
        }

        /// <summary>
        /// The user's directory entry, bound with its own credentials.
        /// </summary>
        private static DirectoryEntry FindUser(string domain, string userName, string password)
        {
            // Every AdException below carries this joined domain, not the domain argument.
            bool joined = false;
            string joinedDomain = string.Empty;
            if (!ADGetInfo.GetJoinInfo(ref joined, ref joinedDomain) || !joined)
                throw new AdException(AdHelperErrors.NotJoinedInDomain, joinedDomain, null);

            // The entry binds lazily, so a wrong password or an unreachable server shows up as a
            // COMException from FindOne and is mapped in the catch below.
            DirectoryEntry root = new DirectoryEntry("LDAP://" + domain, userName, password, AuthenticationTypes.Secure);
            try
            {
                // userName is escaped, so characters such as * or ( match literally; only
                // objectSid is loaded.
                using (DirectorySearcher searcher = new DirectorySearcher(root, "(&(objectCategory=person)(objectClass=user)(sAMAccountName=" + EscapeFilterValue(userName) + "))", new[] { "objectSid" }))
                {
                    SearchResult result = searcher.FindOne();
                    if (result == null)
                        throw new AdException(AdHelperErrors.UnknownUser, joinedDomain, null);
                    // A separate entry bound with the same credentials; the caller disposes it,
                    // while root is disposed in finally.
                    return new DirectoryEntry(result.Path, userName, password, AuthenticationTypes.Secure);
                }
            }
            catch (AdException)
            {
                // Keeps UnknownUser as it is; without this clause the general catch would wrap it
                // as UnknownError.
                throw;
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == ErrorLogonFailure)
                    throw new AdException(AdHelperErrors.BadLogin, joinedDomain, ex);
                if (ex.ErrorCode == ErrorServerNotOperational)
                    throw new AdException(AdHelperErrors.DomainNotFound, joinedDomain, ex);
                throw new AdException(AdHelperErrors.UnknownError, joinedDomain, ex);
            }
            catch (Exception ex)
            {
                throw new AdException(AdHelperErrors.UnknownError, joinedDomain, ex);
            }
            finally
            {
                root.Dispose();
            }
        }

        /// <summary>
        /// Escapes a value for an LDAP search filter (RFC 4515).
        /// </summary>
        internal static string EscapeFilterValue(string value)
        {
            // Each of the five special characters becomes a backslash and two hex digits, e.g.
            // "a*b(c)" becomes "a\2ab\28c\29"; null yields an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (char c in value ?? string.Empty)
            {
                switch (c)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }
    }
}
