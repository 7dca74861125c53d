using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Xml;

namespace qualelia.CaptureCAM
{
    /// <summary>Whether a user object is one account or a group of accounts.</summary>
    public enum UserType
    {
        User,
        Group
    }

    /// <summary>Where a user object lives: on the server, in a domain, or built in (cannot be edited).</summary>
    public enum Scope
    {
        Local,
        Domain,
        GlobalDefault
    }

    /// <summary>Rights checked per camera by the Manager's pages.</summary>
    public static class UserRight
    {
        public const uint Settings_Camera_Edit_ReadWrite = RightId.Admin_PushCamConfig;
    }

    /// <summary>Camera rights as the camera pages name them.</summary>
    public enum CamRights : uint
    {
        ListenView = RightId.Video_Live
    }

    /// <summary>
    /// A user or a user group of the server's user management, read from and written to the
    /// server's user XML (element "User"). A user holds its own rights and the groups it belongs
    /// to; a group holds its rights and its members. Rights of the groups are inherited.
    /// </summary>
    public class CCUser
    {
        public const string XmlElementName = "User";

        private readonly List<CCUser> groups = new List<CCUser>();
        private readonly List<CCUser> members = new List<CCUser>();
        private List<CCUserCamerasRights> userRights = new List<CCUserCamerasRights>();

        /// <summary>Ids of the groups read from XML; resolved by the security manager.</summary>
        internal List<Guid> GroupIds = new List<Guid>();

        /// <summary>A new user or group holds every right, for no camera, so that each can be assigned.</summary>
        private CCUser()
        {
            userRights = RightId.All.Select(id => new CCUserCamerasRights { RightID = id, AllowedCamerasList = new List<string>() }).ToList();
            Id = Guid.NewGuid();
            IsMapped = true;
            Password = string.Empty;
            SecurityScope = Scope.Local;
        }

        /// <summary>A new local user.</summary>
        public CCUser(string name, string password, bool isAdmin)
            : this()
        {
            Name = name;
            Password = password ?? string.Empty;
            IsAdmin = isAdmin;
            UserKind = UserType.User;
        }

        /// <summary>A user read from its XML element (format version <paramref name="version"/>).</summary>
        public CCUser(int version, XmlElement element)
            : this()
        {
            if (element == null)
                throw new ArgumentNullException("element");
            Guid id;
            if (Guid.TryParse(element.GetAttribute("Id"), out id))
                Id = id;
            Name = element.GetAttribute("Name");
            Password = element.GetAttribute("Password");
            Domain = element.HasAttribute("Domain") ? element.GetAttribute("Domain") : null;
            LogonName = element.HasAttribute("LogonName") ? element.GetAttribute("LogonName") : null;
            UserKind = ParseEnum(element.GetAttribute("Kind"), UserType.User);
            SecurityScope = ParseEnum(element.GetAttribute("Scope"), Scope.Local);
            IsAdmin = element.GetAttribute("Admin") == "true";
            IsMapped = element.GetAttribute("Mapped") != "false";
            if (!string.IsNullOrEmpty(element.GetAttribute("SID")))
            {
                try
                {
                    SID = new SecurityIdentifier(element.GetAttribute("SID"));
                }
                catch (ArgumentException)
                {
                    SID = null;
                }
            }
            foreach (XmlElement right in element.SelectNodes("Right").OfType<XmlElement>())
            {
                var r = new CCUserCamerasRights
                {
                    RightID = uint.Parse(right.GetAttribute("Id"), CultureInfo.InvariantCulture),
                    CamRightAppliesTo = ParseEnum(right.GetAttribute("Apply"), CCUserCamerasRights.CameraRightsApply.None),
                    AllowedCamerasList = right.SelectNodes("Camera").OfType<XmlElement>().Select(cam => cam.GetAttribute("Id")).ToList()
                };
                userRights.RemoveAll(known => known.RightID == r.RightID);
                userRights.Add(r);
            }
            foreach (XmlElement grp in element.SelectNodes("Group").OfType<XmlElement>())
            {
                Guid groupId;
                if (Guid.TryParse(grp.GetAttribute("Id"), out groupId))
                    GroupIds.Add(groupId);
            }
        }

        public static CCUser CreateLocalGroup(string name)
        {
            return new CCUser { Name = name, UserKind = UserType.Group };
        }

        public static CCUser CreateDomainObject(string domain, string logonName, string name, bool isGroup, SecurityIdentifier sid)
        {
            return new CCUser
            {
                Domain = domain,
                LogonName = logonName,
                Name = string.IsNullOrEmpty(name) ? logonName : name,
                UserKind = isGroup ? UserType.Group : UserType.User,
                SecurityScope = Scope.Domain,
                SID = sid
            };
        }

        private static T ParseEnum<T>(string value, T defaultValue) where T : struct
        {
            T result;
            return Enum.TryParse(value, true, out result) ? result : defaultValue;
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        /// <summary>The account name of a domain object (without domain).</summary>
        public string LogonName { get; set; }

        /// <summary>The name within its scope: the logon name in a domain, else the name.</summary>
        public string NameInScope
        {
            get { return SecurityScope == Scope.Domain && !string.IsNullOrEmpty(LogonName) ? LogonName : Name; }
        }

        public string Domain { get; set; }

        public string Password { get; set; }

        public SecurityIdentifier SID { get; set; }

        public bool IsAdmin { get; set; }

        /// <summary>False for a domain user known only through its mapped groups.</summary>
        public bool IsMapped { get; set; }

        public UserType UserKind { get; private set; }

        public Scope SecurityScope { get; private set; }

        /// <summary>The groups this user belongs to.</summary>
        public List<CCUser> Groups
        {
            get { return groups; }
        }

        /// <summary>The members of this group.</summary>
        public List<CCUser> MemberList
        {
            get { return members; }
        }

        public List<CCUserCamerasRights> UserRights
        {
            get { return userRights; }
            set { userRights = value ?? new List<CCUserCamerasRights>(); }
        }

        /// <summary>Adds users to this group; returns how many were not members yet.</summary>
        public int AssignUsers(List<CCUser> users)
        {
            if (UserKind != UserType.Group || users == null)
                return 0;
            int added = 0;
            foreach (CCUser user in users)
            {
                if (user == null || user == this || members.Contains(user))
                    continue;
                members.Add(user);
                if (!user.groups.Contains(this))
                    user.groups.Add(this);
                added++;
            }
            return added;
        }

        /// <summary>Removes users from this group.</summary>
        public void RemoveUsers(List<CCUser> users)
        {
            if (users == null)
                return;
            foreach (CCUser user in users)
            {
                if (user == null)
                    continue;
                members.Remove(user);
                user.groups.Remove(this);
            }
        }

        /// <summary>Notes that this user belongs to a group, without making it a member of the group's list.</summary>
        public void RegisterMemberShip(CCUser group)
        {
            if (group != null && group != this && !groups.Contains(group))
                groups.Add(group);
        }

        /// <summary>This user's own right; a right set to no camera when the user has none.</summary>
        public CCUserCamerasRights GetRight(uint rightId)
        {
            CCUserCamerasRights right = userRights.FirstOrDefault(r => r.RightID == rightId);
            return right ?? new CCUserCamerasRights { RightID = rightId, CamRightAppliesTo = CCUserCamerasRights.CameraRightsApply.None, AllowedCamerasList = new List<string>() };
        }

        /// <summary>The right as the groups above this user give it, by group name.</summary>
        public Dictionary<string, CCUserCamerasRights> GetInheritedRight(uint rightId)
        {
            var result = new Dictionary<string, CCUserCamerasRights>();
            foreach (CCUser group in GetAllGroups())
            {
                CCUserCamerasRights right = group.userRights.FirstOrDefault(r => r.RightID == rightId);
                if (right != null && !result.ContainsKey(group.ToString()))
                    result.Add(group.ToString(), right);
            }
            return result;
        }

        /// <summary>The groups of this user and, in turn, their groups.</summary>
        private List<CCUser> GetAllGroups()
        {
            var all = new List<CCUser>();
            var pending = new Queue<CCUser>(groups);
            while (pending.Count > 0)
            {
                CCUser group = pending.Dequeue();
                if (group == this || all.Contains(group))
                    continue;
                all.Add(group);
                foreach (CCUser parent in group.groups)
                    pending.Enqueue(parent);
            }
            return all;
        }

        /// <summary>True when the user holds any of the rights in <paramref name="rightMask"/> (for any camera).</summary>
        public bool IsAllowed(uint rightMask)
        {
            return IsAllowed(null, rightMask, true);
        }

        /// <summary>True when the user holds any of the rights in <paramref name="rightMask"/> for the camera.</summary>
        public bool IsAllowed(string cameraId, uint rightMask)
        {
            return IsAllowed(cameraId, rightMask, true);
        }

        /// <summary>
        /// Checks the rights of <paramref name="rightMask"/>, own or inherited from the groups, for a
        /// camera (null: for at least one camera). With <paramref name="any"/> one of the rights is
        /// enough, else each known right in the mask must be held. An admin holds every right.
        /// </summary>
        public bool IsAllowed(string cameraId, uint rightMask, bool any)
        {
            if (IsAdmin)
                return true;
            List<CCUserCamerasRights> rights = userRights.Concat(GetAllGroups().SelectMany(g => g.userRights)).ToList();
            List<uint> wanted = RightId.All.Where(id => (id & rightMask) != 0).ToList();
            if (wanted.Count == 0)
                return false;
            Func<uint, bool> holds = id => rights.Any(r => r.RightID == id && Covers(r, cameraId));
            return any ? wanted.Any(holds) : wanted.All(holds);
        }

        private static bool Covers(CCUserCamerasRights right, string cameraId)
        {
            switch (right.CamRightAppliesTo)
            {
                case CCUserCamerasRights.CameraRightsApply.All:
                    return true;
                case CCUserCamerasRights.CameraRightsApply.Selected:
                    return right.AllowedCamerasList != null && (cameraId == null ? right.AllowedCamerasList.Count > 0 : right.AllowedCamerasList.Contains(cameraId));
                default:
                    return false;
            }
        }

        /// <summary>Sets a right to all or no cameras.</summary>
        public void SetRight(uint rightId, CCUserCamerasRights.CameraRightsApply applyTo)
        {
            CCUserCamerasRights right = userRights.FirstOrDefault(r => r.RightID == rightId);
            if (right == null)
                userRights.Add(right = new CCUserCamerasRights { RightID = rightId });
            right.CamRightAppliesTo = applyTo;
            right.AllowedCamerasList = new List<string>();
        }

        /// <summary>Sets a right to the given cameras.</summary>
        public void SetRight(uint rightId, List<string> cameraIds)
        {
            SetRight(rightId, CCUserCamerasRights.CameraRightsApply.Selected);
            userRights.First(r => r.RightID == rightId).AllowedCamerasList = new List<string>(cameraIds);
        }

        /// <summary>True when <paramref name="other"/> is another account: name, domain, scope or kind differ (the id is not compared).</summary>
        public bool DiffersSlim(CCUser other)
        {
            if (other == null)
                return true;
            if (ReferenceEquals(this, other))
                return false;
            return UserKind != other.UserKind || SecurityScope != other.SecurityScope ||
                   string.Compare(NameInScope, other.NameInScope, StringComparison.OrdinalIgnoreCase) != 0 ||
                   string.Compare(Domain ?? string.Empty, other.Domain ?? string.Empty, StringComparison.OrdinalIgnoreCase) != 0;
        }

        /// <summary>Writes the user as an element "User".</summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Id", Id.ToString());
            writer.WriteAttributeString("Name", Name ?? string.Empty);
            writer.WriteAttributeString("Password", Password ?? string.Empty);
            writer.WriteAttributeString("Kind", UserKind.ToString());
            writer.WriteAttributeString("Scope", SecurityScope.ToString());
            if (Domain != null)
                writer.WriteAttributeString("Domain", Domain);
            if (LogonName != null)
                writer.WriteAttributeString("LogonName", LogonName);
            if (SID != null)
                writer.WriteAttributeString("SID", SID.Value);
            writer.WriteAttributeString("Admin", IsAdmin ? "true" : "false");
            writer.WriteAttributeString("Mapped", IsMapped ? "true" : "false");
            foreach (CCUserCamerasRights right in userRights)
            {
                writer.WriteStartElement("Right");
                writer.WriteAttributeString("Id", right.RightID.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Apply", right.CamRightAppliesTo.ToString());
                if (right.AllowedCamerasList != null)
                    foreach (string cameraId in right.AllowedCamerasList)
                    {
                        writer.WriteStartElement("Camera");
                        writer.WriteAttributeString("Id", cameraId);
                        writer.WriteEndElement();
                    }
                writer.WriteEndElement();
            }
            foreach (CCUser group in groups)
            {
                writer.WriteStartElement("Group");
                writer.WriteAttributeString("Id", group.Id.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public override string ToString()
        {
            return SecurityScope == Scope.Domain && !string.IsNullOrEmpty(Domain) ? Domain + "\\" + NameInScope : Name;
        }
    }
}
