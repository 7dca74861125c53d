using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Xml;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// The users and groups of a server's user management (the XML of GetListOfUsers /
    /// ApplyUsers): local and domain users and groups, their memberships and rights.
    /// </summary>
    public class CCSecurityManager
    {
        public const int XmlVersion = 2;

        private readonly List<CCUser> users = new List<CCUser>();

        /// <summary>Reads the users XML; null when it is not a users XML.</summary>
        public static CCSecurityManager LoadFromXml(string usersXml)
        {
            if (string.IsNullOrWhiteSpace(usersXml))
                return null;
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(usersXml);
                XmlElement root = doc.DocumentElement;
                if (root == null || root.Name != "Users")
                    return null;
                int version;
                if (!int.TryParse(root.GetAttribute("Version"), out version))
                    version = XmlVersion;
                var manager = new CCSecurityManager();
                foreach (XmlElement element in root.SelectNodes(CCUser.XmlElementName).OfType<XmlElement>())
                    manager.users.Add(new CCUser(version, element));
                // Memberships are written on the user's side: link both sides now.
                foreach (CCUser user in manager.users)
                    foreach (Guid groupId in user.GroupIds)
                    {
                        CCUser group = manager.users.FirstOrDefault(u => u.Id == groupId && u.UserKind == UserType.Group);
                        if (group != null)
                            group.AssignUsers(new List<CCUser> { user });
                    }
                return manager;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>Writes the users XML.</summary>
        public string SaveToXml(bool indent)
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(new StringWriter(sb), new XmlWriterSettings { Indent = indent, OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("Users");
                writer.WriteAttributeString("Version", XmlVersion.ToString());
                foreach (CCUser user in users)
                    user.WriteXml(writer);
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        public List<CCUser> LocalUsers
        {
            get { return Select(Scope.Local, UserType.User); }
        }

        public List<CCUser> LocalGroups
        {
            get { return Select(Scope.Local, UserType.Group); }
        }

        public List<CCUser> DomainUsers
        {
            get { return Select(Scope.Domain, UserType.User); }
        }

        public List<CCUser> DomainGroups
        {
            get { return Select(Scope.Domain, UserType.Group); }
        }

        private List<CCUser> Select(Scope scope, UserType kind)
        {
            lock (users)
                return users.Where(u => u.UserKind == kind && (u.SecurityScope == scope || (scope == Scope.Local && u.SecurityScope == Scope.GlobalDefault))).ToList();
        }

        /// <summary>Local users, local groups, domain users and domain groups.</summary>
        public void GetUsers(out List<CCUser> localUsers, out List<CCUser> localGroups, out List<CCUser> domainUsers, out List<CCUser> domainGroups)
        {
            localUsers = LocalUsers;
            localGroups = LocalGroups;
            domainUsers = DomainUsers;
            domainGroups = DomainGroups;
        }

        /// <summary>Names of the local users (or groups), to keep a new name unique.</summary>
        public List<string> GetLocalUserNames(bool isGroup)
        {
            return (isGroup ? LocalGroups : LocalUsers).Select(u => u.Name).ToList();
        }

        /// <summary>Adds a user; false when it is already there (same id or same account).</summary>
        public bool Add(CCUser user)
        {
            if (user == null)
                return false;
            lock (users)
            {
                if (users.Any(u => u == user || u.Id == user.Id || !u.DiffersSlim(user)))
                    return false;
                users.Add(user);
                return true;
            }
        }

        public void Add(List<CCUser> newUsers)
        {
            if (newUsers == null)
                return;
            foreach (CCUser user in newUsers)
                Add(user);
        }

        public void Remove(CCUser user)
        {
            Remove(new List<CCUser> { user }, true);
        }

        /// <summary>Removes users; with <paramref name="removeMemberships"/> they also leave their groups and a group loses its members.</summary>
        public void Remove(List<CCUser> oldUsers, bool removeMemberships)
        {
            if (oldUsers == null)
                return;
            lock (users)
            {
                foreach (CCUser user in oldUsers)
                {
                    if (user == null)
                        continue;
                    users.Remove(user);
                    if (!removeMemberships)
                        continue;
                    foreach (CCUser group in user.Groups.ToList())
                        group.RemoveUsers(new List<CCUser> { user });
                    user.RemoveUsers(user.MemberList.ToList());
                }
            }
        }

        /// <summary>Removes all users and groups but the local admin accounts, which can't be removed.</summary>
        public void Clear()
        {
            List<CCUser> admins = LocalUsers.Where(u => u.IsAdmin).ToList();
            lock (users)
            {
                users.Clear();
                users.AddRange(admins);
            }
        }

        /// <summary>Gives <paramref name="to"/> the groups of <paramref name="from"/>; with <paramref name="move"/> <paramref name="from"/> leaves them.</summary>
        public void CloneGroups(CCUser from, CCUser to, bool move)
        {
            if (from == null || to == null || from == to)
                return;
            foreach (CCUser group in from.Groups.ToList())
            {
                group.AssignUsers(new List<CCUser> { to });
                if (move)
                    group.RemoveUsers(new List<CCUser> { from });
            }
        }

        public void ApplyRight(CCUser user, uint rightId, CCUserCamerasRights.CameraRightsApply applyTo)
        {
            if (user != null)
                user.SetRight(rightId, applyTo);
        }

        public void ApplyRight(CCUser user, uint rightId, List<string> cameraIds)
        {
            if (user != null && cameraIds != null)
                user.SetRight(rightId, cameraIds);
        }

        /// <summary>Drops the cameras that are not in <paramref name="cameraIds"/> from every right.</summary>
        public void Clean(List<string> cameraIds)
        {
            if (cameraIds == null)
                return;
            lock (users)
                foreach (CCUserCamerasRights right in users.SelectMany(u => u.UserRights))
                    if (right.AllowedCamerasList != null)
                        right.AllowedCamerasList.RemoveAll(id => !cameraIds.Contains(id));
        }

        /// <summary>For each domain user, the mapped domain groups it belongs to in the domain.</summary>
        public bool InitAdMembership(ref Dictionary<CCUser, List<CCUser>> membership)
        {
            return InitAdMembership(DomainUsers, ref membership);
        }

        /// <summary>
        /// For each domain user of <paramref name="domainUsers"/>, the mapped domain groups it
        /// belongs to in the domain; false when none is found or the domain can't be asked.
        /// </summary>
        public bool InitAdMembership(List<CCUser> domainUsers, ref Dictionary<CCUser, List<CCUser>> membership)
        {
            List<CCUser> domainGroups = DomainGroups.Where(g => g.SID != null).ToList();
            if (domainUsers == null || domainGroups.Count == 0)
                return false;
            membership = membership ?? new Dictionary<CCUser, List<CCUser>>();
            foreach (CCUser user in domainUsers.Where(u => u != null && u.UserKind == UserType.User && u.SID != null))
            {
                List<SecurityIdentifier> groupSids = GetDomainGroupSids(user);
                List<CCUser> mapped = domainGroups.Where(g => groupSids.Contains(g.SID)).ToList();
                if (mapped.Count > 0)
                    membership[user] = mapped;
            }
            return membership.Count > 0;
        }

        /// <summary>The SIDs of the domain groups of a domain user; none when the domain can't be reached.</summary>
        private static List<SecurityIdentifier> GetDomainGroupSids(CCUser user)
        {
            var sids = new List<SecurityIdentifier>();
            try
            {
                using (var entry = new DirectoryEntry("LDAP://" + user.Domain + "/<SID=" + user.SID.Value + ">"))
                {
                    entry.RefreshCache(new[] { "tokenGroups" });
                    foreach (byte[] sid in entry.Properties["tokenGroups"])
                        sids.Add(new SecurityIdentifier(sid, 0));
                }
            }
            catch (Exception ex)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("CCSecurityManager: groups of {0} not read from the domain: {1}", user, ex.Message);
            }
            return sids;
        }
    }
}
