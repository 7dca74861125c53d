/*
 * Drives a per-user permission editor by turning the user's stored camera rights into a sorted
 * list of Permission rows. A row's value is either comma-separated camera indices, the all-cameras
 * text, or True/False for apply-to-all rights. The constructor and ReInitialize copy the user's
 * rights, build the camera choices (index i stands for OrgCams[i]) and the granted/denied choices,
 * then fill the rows. When a row's value changes through its setter, HandleChangedPermission
 * parses it back into all/none flags and camera ids and raises CCPermissionChanged. FinalValue
 * asks the user view model what groups grant, caches the merged display text per right id, and
 * drops that entry when the right is edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Reflection;

using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Properties;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement
{

    [Obfuscation]
    public class AssignPermissionViewModel : IDisposable
    { 
        #region public bindings for the UI
        /// <summary>
        /// This is raised with the right id, the all flag, the none flag and the allowed camera ids
        /// after an edited value is parsed. An exception during that step goes to
        /// CCPermissionsChangedError with its message instead.
        /// </summary>
        public event CCPermissionChangedHandler CCPermissionChanged;
        public event CCPermissionsChangedErrorHandler CCPermissionsChangedError;

        private List<Permission> _permissions;

        public List<Permission> Permissions
        {
            get
            {
                return _permissions;
            }
        }

        private List<AssignablePermission> _assignedPermissions;
        public List<AssignablePermission> AssignedPermissions
        {
            get
            {
                return _assignedPermissions;
            }
        }

        private List<AssignablePermissionAll> _assignedPermissionAll;
        public List<AssignablePermissionAll> AssignedPermissionAll
        {
            get
            {
                return _assignedPermissionAll;
            }
        }

        #endregion

        //parent VM
        private UserViewModel userData;

        /// <summary>
        /// Camera list that defines the indices used in values: the camera at position i is shown
        /// and stored as i.
        /// </summary>
        public List<qualelia.CaptureCAM.CameraConfig> OrgCams { get; private set; }
        public List<CCUserCamerasRights> OrgRights { get; private set; }

        /// <summary>
        /// This holds every camera index joined by ", ", such as "0, 1, 2" for three cameras, and a
        /// value equal to it means all cameras. It is not updated when OrgCams is null or empty.
        /// </summary>
        public string AllText { get; private set; }
        public event Action Reinitialized;

        //cache for inherited rights
        private Dictionary<uint, string> inheritedCache = new Dictionary<uint, string>();

        /// <summary>
        /// A null user throws; cams may be null, which leaves a single placeholder choice with no
        /// camera.
        /// </summary>
        public AssignPermissionViewModel(UserViewModel user, List<qualelia.CaptureCAM.CameraConfig> cams)
        {
            if (user == null)
            {
                throw new Exception("Unreferenced UserViewModel passed");
            }

            userData = user;
            OrgCams = cams;

            InitUserRights();
        }

        #region initialisation from back-end user
        /// <summary>
        /// The order matters: OrgRights is rebuilt first, then InitEditData creates the camera
        /// choices and AllText that InitGridData needs to render values. A user with null rights
        /// yields an empty grid.
        /// </summary>
        private void InitUserRights()
        {
            OrgRights = null;
            var userRights = userData.UserRights;
            if (userRights != null)
            {
                OrgRights = userRights.Select(cr => new CCUserCamerasRights(cr)).ToList();
            }

            InitEditData();

            InitGridData();
        }

        private void InitEditData()
        {
            if (OrgCams != null && OrgCams.Count > 0)
            {
                _assignedPermissions = new   List<AssignablePermission>();

                var sb = new StringBuilder();
                // Each camera becomes a choice whose Id is its list position, and the same
                // positions are joined to build AllText.
                for (int i = 0; i < OrgCams.Count; i++)
                {
                    _assignedPermissions.Add(new AssignablePermission(i, OrgCams[i]));
                    if (i > 0)
                        sb.Append(", ");
                    sb.Append(i);
                }
                AllText = sb.ToString();
            }
            else
            {
                // Without cameras, one placeholder choice with Id -1 is offered.
                _assignedPermissions = new List<AssignablePermission>
                {
                    new AssignablePermission()
                };
            }

            // These are the choices for apply-to-all rights, bound as the true and false values.
            _assignedPermissionAll = new List<AssignablePermissionAll> 
            { 
                new AssignablePermissionAll(true, Resources.Permissions_Granted),
                new AssignablePermissionAll(false, Resources.Permissions_Denied)
            };
        }

        #region Default permission descriptions (add granted/denied)
        /// <summary>
        /// Only rights listed here become grid rows; InitGridData skips stored rights with any
        /// other id.
        /// </summary>
        static Dictionary<uint, string> PermissionDescription = new Dictionary<uint, string>
        {
            {(uint)RightId.Video_Live, Resources.UserManagement_Permission_ViewVideoLive},
            {(uint)RightId.Video_Recorded, Resources.UserManagement_Permission_ViewVideoRecorded },
            {(uint)RightId.Site_Protected, Resources.UserManagement_Permission_ViewProtectedVideo},
            {(uint)RightId.Site_Locked, Resources.UserManagement_Permission_ViewLockedVideo},
            {(uint)RightId.Stream_Mainstream, Resources.UserManagement_Permission_MainstreamAccess},
            {(uint)RightId.Trigger_Export, Resources.UserManagement_Permission_Export},
            {(uint)RightId.Trigger_AcceptProtect, Resources.UserManagement_Permission_Protect},
            {(uint)RightId.Trigger_AcceptLock, Resources.UserManagement_Permission_Lock},
            {(uint)RightId.Trigger_Panic, Resources.UserManagement_Permission_PanicMode},
            {(uint)RightId.Control_PTZ, Resources.UserManagement_Permission_PTZ},            
            {(uint)RightId.Admin_PushSecurityConfig, Resources.UserManagement_Permission_Security},
            {(uint)RightId.Admin_PushCamConfig, Resources.UserManagement_Permission_CamConfig},
            {(uint)RightId.Admin_PushLivePriorities, Resources.UserManagement_Permission_LivePriorities}
        };
        static Dictionary<RightKind, string> PermissionKindDescriptions = new Dictionary<RightKind, string>
        {
            {RightKind.General, Resources.RightKind_None},
            {RightKind.ApplyAllCams, Resources.RightKind_ApplyAllCameras},
            {RightKind.View, Resources.RightKind_View},
            {RightKind.Trigger, Resources.RightKind_Action}
        };
        /// <summary>
        /// The kinds display in the order General 0, View 1, Trigger 2, ApplyAllCams 3, and kinds
        /// not listed get 0.
        /// </summary>
        static Dictionary<RightKind, int> PermissionKindShowUpSequences = new Dictionary<RightKind, int>
        {
            {RightKind.General, 0},
            {RightKind.ApplyAllCams, 3},
            {RightKind.View, 1},
            {RightKind.Trigger, 2}
        };
        #endregion
        private void InitGridData()
        {
            //clear cache
            ClearInheritanceCache();

            _permissions = new List<Permission>();                

            if (OrgRights != null)
            {
                // All-camera rights get AllText, or True for apply-to-all kinds through
                // AssignValue. Certain-camera rights map each camera id case-insensitively to its
                // list position and drop unknown ids, so allowed [camB, camX] with OrgCams [camA,
                // camB] gives "1". A row with no matching camera keeps a null value.
                foreach (var perm in OrgRights)
                {
                    if (perm == null)
                        continue;

                    string description = string.Empty;
		    if (PermissionDescription.TryGetValue(perm.RightID, out description))
                    {
                        var p = new Permission(description, perm.RightID, this);
                        if (perm.CamRightAppliesTo == CCUserCamerasRights.CameraRightsApply.AllCameras)
                        {
                            p.AssignValue(AllText, true);
                        }
                        else if (perm.CamRightAppliesTo == CCUserCamerasRights.CameraRightsApply.CertainCameras && perm.AllowedCamerasList != null)
                        {
                            var sb = new StringBuilder();
                            // bFirst turns true after the first appended index: it then adds
                            // separators before later ones and, after the loop, shows whether any
                            // camera matched.
                            bool bFirst = false;
                            foreach (var camId in perm.AllowedCamerasList)
                            {
                                var cam = _assignedPermissions.FirstOrDefault(ap => string.Compare(camId, ap.CameraId, StringComparison.OrdinalIgnoreCase) == 0);
                                if (cam != null)
                                {
                                    if (bFirst)
                                    {
                                        sb.Append(", ");
                                    }
                                    else
                                    {
                                        bFirst = true;
                                    }
                                    sb.Append(cam.Id);
                                }
                            }
                            if (bFirst)
                            {
                                p.AssignValue(sb.ToString(), true);
                            }
                        }
                        
                        _permissions.Add(p);
                    }
                }
            }
            // The rows are sorted with Permission.CompareTo, which puts live video first and
            // recorded video second.
            _permissions.Sort();
        }

        public void ReInitialize()
        {
            ReInitialize(null);
        }

        /// <summary>
        /// The lists are cleared and rebuilt from the user's current rights, and a null camera list
        /// keeps the previous OrgCams. Reinitialized fires only after the rebuild, so listeners see
        /// the new lists.
        /// </summary>
        public void ReInitialize(List<qualelia.CaptureCAM.CameraConfig> orgCams)
        {
            ClearLists();
            if(orgCams != null)
            {
                OrgCams = orgCams;
            }
            InitUserRights();
            
            if (Reinitialized != null)
            {
                Reinitialized();
            }
        }
        #endregion

        #region change into permission validation or rights sent back
        /// <summary>
        /// Called from the AssignedValue setter for user edits; null rows and unchanged values are
        /// ignored. Exceptions are logged and reported through CCPermissionsChangedError instead of
        /// being thrown.
        /// </summary>
        public void HandleChangedPermission( Permission p, string oldValue, string newValue)
        {
            try
            {
                if (p == null || oldValue == newValue)
                    return;

                bool bAll;
                bool bNone;
                List<string> camsAllowed;

                // After parsing, this right's cached final value is dropped, so the next
                // FinalValue read recomputes it with the new own value.
                ParsePermission(p, newValue, out bAll, out bNone, out camsAllowed);

                //invalidate cache
                inheritedCache.Remove(p.RightId);

                //peer validation
                if (CCPermissionChanged != null)
                {
                    CCPermissionChanged(p.RightId, bAll, bNone, camsAllowed);
                }
            }
            catch (Exception exc)
            {
                Utility.Logging.HandleSilent(exc, "AssignPermissionViewModel");
                if (CCPermissionsChangedError != null)
                {
                    CCPermissionsChangedError(exc.Message);
                }
            }
        }

        /// <summary>
        /// An inherited all-cameras grant wins and yields True or AllText. Otherwise inherited
        /// cameras become sorted, de-duplicated indices: [camC, camA, camC] with camA at 0 and camC
        /// at 2 gives "0, 2". Without inheritance the row's own value is returned and the override
        /// flags are cleared; the result is cached per right id.
        /// </summary>
        public string CheckPermissionInheritance(Permission p)
        {
            if (p == null)
                return string.Empty;

            //check if in cache
            string val = string.Empty;
            if (inheritedCache.TryGetValue(p.RightId, out val))
                return val;

            try
            {
                // Failures, including a missing user view model, are logged and fall back to the
                // assigned value without caching it.
                if (userData == null)
                {
                    throw new Exception("No user data found");
                }

                bool bAll;
                List<string> camsAllowed;
                List<string> groups;
                val = string.Empty;
                if (userData.CheckPermissionInheritance(p, out bAll, out camsAllowed, out groups))
                {
                    if (bAll)
                    {
                        p.IsOverwrittenByInheritance = true;
                        val = p.RightKind == RightKind.ApplyAllCams ? bool.TrueString : AllText;
                        p.OverridingGroupNames = groups;
                    }
                    else if (p.RightKind != RightKind.ApplyAllCams && camsAllowed != null && camsAllowed.Any() &&
                        _assignedPermissions != null && _assignedPermissions.Any())
                    {
                        // Inherited cameras apply only to per-camera kinds, and ids not among the
                        // offered choices are skipped.
                        var camIds = new List<int>(camsAllowed.Count);
                        foreach (var camId in camsAllowed)
                        {
                            if (!string.IsNullOrEmpty(camId))
                            {
                                var id = _assignedPermissions.FirstOrDefault(ass => string.Compare(ass.CameraId, camId, StringComparison.OrdinalIgnoreCase) == 0);
                                if (id != null && !camIds.Contains(id.Id))
                                {
                                    camIds.Add(id.Id);
                                }
                            }
                        }
                        if (camIds.Count > 0)
                        {
                            camIds.Sort();
                            var sb = new StringBuilder();
                            for (int i = 0; i < camIds.Count; i++)
                            {
                                if (i > 0)
                                    sb.Append(", ");
                                sb.Append(camIds[i]);
                            }
                            p.IsOverwrittenByInheritance = true;
                            p.OverridingGroupNames = groups;
                            val = sb.ToString();
                        }
                    }
                }
                // This also covers inheritance that matched no offered camera, in which case the
                // row's own value is used.
                if (string.IsNullOrEmpty(val))
                {
                    p.IsOverwrittenByInheritance = false;
                    p.OverridingGroupNames = null;
                    val = p.AssignedValue;
                }

                // The cached text is returned on later reads until this right is edited or the
                // whole cache is cleared on rebuild.
                inheritedCache.Add(p.RightId, val);
                return val;
            }
            catch (Exception exc)
            {
                Utility.Logging.HandleSilent(exc, "AssignPermissionViewModel CheckPermissionInheritance");                
                p.IsOverwrittenByInheritance = false;
                p.OverridingGroupNames = null;
                return p.AssignedValue;
            }
        }

        public void ClearInheritanceCache()
        {
            inheritedCache.Clear();
        }

        /// <summary>
        /// For apply-to-all kinds, a parsable True/False sets all or none, and anything else means
        /// none. For other kinds, empty means none, AllText means all, and otherwise the indices
        /// from p.AssignedValueIds map back to camera ids. That property already holds the new
        /// value because the setter stores it first; unmatched indices are dropped, so camsAllowed
        /// can end up empty.
        /// </summary>
        private void ParsePermission(Permission p, string sValue, out bool bAllAllowed, out bool bNoneAllowed, out List<string> camsAllowed)
        {
            bAllAllowed = false;
            bNoneAllowed = false;
            camsAllowed = null;

            if (p == null)
                return;

            var rKind = p.RightKind;
            if (rKind == RightKind.ApplyAllCams)
            {
                bool bEnabled = false;
                if (!string.IsNullOrEmpty(sValue) && Boolean.TryParse(sValue, out bEnabled))
                {
                    bAllAllowed = bEnabled;
                    bNoneAllowed = !bEnabled;
                }
                else
                {
                    bNoneAllowed = true;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(sValue))
                {
                    bNoneAllowed = true;
                }
                else if (sValue == AllText)
                {
                    bAllAllowed = true;
                }
                else
                {
                    var assValues = p.AssignedValueIds;
                    if (assValues == null || assValues.Count == 0)
                    {
                        bNoneAllowed = true;
                    }
                    else
                    {
                        camsAllowed = new List<string>(assValues.Count);

                        foreach (var id in assValues)
                        {
                            var ap = _assignedPermissions.FirstOrDefault(ass => ass.Id == id);
                            if (ap != null)
                            {
                                camsAllowed.Add(ap.CameraId);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposal only empties and releases the lists; the events and the inheritance cache are
        /// left as they are.
        /// </summary>
        public void Dispose()
        {
            ClearLists();
        }

        /// <summary>
        /// Each list is emptied before its field is nulled, so any other holder of the same list
        /// instance also sees it empty.
        /// </summary>
        private void ClearLists()
        {
            if (_permissions != null)
            {
                _permissions.Clear();
            }
            if (_assignedPermissions != null)
            {
                _assignedPermissions.Clear();
            }
            if (_assignedPermissionAll != null)
            {
                _assignedPermissionAll.Clear();
            }

            _permissions = null;
            _assignedPermissions = null;
            _assignedPermissionAll = null;
        }

        #endregion

        #region public objects for binding
        /// <summary>
        /// Each row is one right id; its kind, taken from RightId.GetRightKind, selects the type
        /// label and the display order. AssignedValue holds the row's own setting and FinalValue
        /// the effective one.
        /// </summary>
        public class Permission : IComparable<Permission>
        {
            public const string DescriptionPropName = "Description";
            public const string AssignedValuePropName = "AssignedValue";
            public const string PermissionTypePropName = "PermissionType";
            public const string ShowUpSequencePropName = "ShowUpSequence";
            public const string FinalValuePropName = "FinalValue";
            
            private AssignPermissionViewModel parentVm;

            /// <summary>
            /// This is set while the parent loads a value through AssignValue, so that loading is
            /// not reported as a user change.
            /// </summary>
            private bool bSuppressValueChangedHandler = false;

            public uint RightId { get; private set; }
            public string Description { get; private set; }

            private string _value;
            public string AssignedValue
            {
                get
                {
                    return _value;
                }
                set
                {
                    // The new value is stored before the parent is notified, so that the parent's
                    // parsing reads it.
                    if (_value != value)
                    {
                        var oldValue = _value;
                        var newValue = value;
                        _value = value;

                        if (!bSuppressValueChangedHandler)
                        {
                            parentVm.HandleChangedPermission(this, oldValue, newValue);
                        }
                    }
                }
            }

            public string PermissionType { get; private set; }
            public int ShowUpSequence { get; private set; }

            public RightKind RightKind { get; private set; }

            /// <summary>
            /// The value is computed on each read through the parent's inheritance check, which
            /// returns cached text after the first read.
            /// </summary>
            public string FinalValue
            {
                get
                {
                    return parentVm.CheckPermissionInheritance(this);
                }
            }

            /// <summary>
            /// Set by the parent's inheritance check together with the names of the granting
            /// groups.
            /// </summary>
            public bool IsOverwrittenByInheritance { get; internal set; }
            public List<string> OverridingGroupNames { get; set; }

            public Permission(string description, uint rightId, AssignPermissionViewModel vm)
            {
                if (vm == null)
                {
                    throw new Exception("Unreferenced AssignPermissionViewModel passed");
                }

                parentVm = vm;
                Description = description;
                RightId = rightId;

                RightKind = qualelia.CaptureCAM.RightId.GetRightKind(rightId);

                string pType = string.Empty;
                if (PermissionKindDescriptions.TryGetValue(RightKind, out pType))
                {
                    PermissionType = pType;
                }
                else
                {
                    PermissionType = Resources.RightKind_None;
                }

                int showUpSequence = 0;
                if (PermissionKindShowUpSequences.TryGetValue(RightKind, out showUpSequence))
                {
                    ShowUpSequence = showUpSequence;
                }
                else
                {
                    ShowUpSequence = 0;
                }
            }

            /// <summary>
            /// Live video sorts first and recorded video second; the rest go by ascending right id,
            /// so ids 5 and 9 compare as 5 - 9 = -4. A null other sorts after this row.
            /// </summary>
            public int CompareTo(Permission other)
            {
                if (other == null)
                    return -1;
                if (RightId == other.RightId)
                    return 0;

                //edit places view video first
                if (RightId == (uint)qualelia.CaptureCAM.RightId.Video_Live)
                    return -1;
                if (RightId == (uint)qualelia.CaptureCAM.RightId.Video_Recorded)
                {
                    if (other.RightId != (uint)qualelia.CaptureCAM.RightId.Video_Live)
                        return -1;
                    return 1;
                }
                if (other.RightId == (uint)qualelia.CaptureCAM.RightId.Video_Live || other.RightId == (uint)qualelia.CaptureCAM.RightId.Video_Recorded)
                    return 1;

                return (int)(RightId - other.RightId);
            }

            /// <summary>
            /// Parses the comma-separated indices and skips tokens that are not integers, so "0, 2,
            /// x" gives [0, 2] because TryParse accepts the leading space. An empty value gives
            /// null.
            /// </summary>
            public List<int> AssignedValueIds
            {
                get
                {
                    var sValue = AssignedValue;
                    if (string.IsNullOrEmpty(sValue))
                    {
                        return null;
                    }

                    var tok = sValue.Split(',');
                    var ids = new List<int>(tok.Length);
                    foreach(var strTok in tok)
                    {
                        int iTok = 0;
                        if (Int32.TryParse(strTok, out iTok))
                        {
                            ids.Add(iTok);
                        }
                    }

                    return ids;
                }
            }

            //called by parent
            public void AssignValue(string sValue, bool bValue)
            {
                // Apply-to-all kinds store True or False from bValue and ignore sValue, while
                // other kinds store sValue. The flag is reset in finally so a failing assignment
                // cannot leave change reporting switched off.
                bSuppressValueChangedHandler = true;

                try
                {
                    if (RightKind == RightKind.ApplyAllCams)
                    {
                        AssignedValue = bValue ? bool.TrueString : bool.FalseString;
                    }
                    else
                    {
                        AssignedValue = sValue;
                    }
                }
                finally
                {
                    bSuppressValueChangedHandler = false;
                }
            }
        }

        /// <summary>
        /// A camera choice: Id is the camera's list position and CameraId is the id used in stored
        /// rights. A null camera becomes the placeholder with Id -1 and IsCamera false.
        /// </summary>
        [Obfuscation]
        public class AssignablePermission
        {
            public const string IdPropName = "Id";
            public const string DescriptionPropName = "Description";
            
            public int Id { get; private set; }
            public string Description { get; private set; }
            public string CameraId { get; private set; }

            //UI
            private bool isCamera;

            public bool IsCamera
            {
                get
                {
                    return isCamera;
                }
            }

            internal AssignablePermission(int id, qualelia.CaptureCAM.CameraConfig cam)
            {
                if (cam != null)
                {
                    Id = id;
                    Description = cam.Name;
                    CameraId = cam.Id;
                    isCamera = true;
                }
                else
                {
                    AssignNoCam();
                }
            }

            internal AssignablePermission()
            {
                AssignNoCam();
            }

            private void AssignNoCam()
            {
                Id = -1;
                Description = Resources.UserManagement_Permission_NoCams;
                isCamera = false;
            }
        }

        /// <summary>
        /// A granted or denied choice for apply-to-all rights, pairing the bool value with its
        /// label.
        /// </summary>
        [Obfuscation]
        public class AssignablePermissionAll
        {
            public const string ValuePropName = "Value";
            public const string DescriptionPropName = "Description";
            
            public bool Value { get; private set; }
            public string Description { get; private set; }

            public AssignablePermissionAll(bool value, string description)
            {
                Value = value;
                Description = description;
            }
        }
        #endregion
    }
}
