/*
 * Wraps one CCUser, either a user or a user group, as a tree node and as the data behind its
 * detail view. MemberUserList holds the groups of a user or the members of a group. Membership
 * edits change both the CCUser objects and the lists on both linked view models, and they register
 * undo delegates with the owning UserManagementViewModel through RegisterApplyUsers. Permission
 * edits go through that owner's SetPermissions and its HasPendingChanges flag. Once a view
 * attaches an IFormInvoker, the list-changing methods first try to re-run themselves through it,
 * and they stop early when it reports success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using DevExpress.XtraTreeList;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.Util;
#pragma warning disable 612

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement
{
    using CameraConfig = qualelia.CaptureCAM.CameraConfig;
    /// <summary>
    /// Provides access to a Cap21 User Object, enabling design time binding.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class UserViewModel : BaseBindingObject, IConfigTreeNode, IDisposable, TreeList.IVirtualTreeListData, IDraggableObject, IComparable<CCUser>
    {
        // ccUser
        private CCUser ccUser;
        /// <summary>
        /// Owner that must not be null (the constructor throws); its camera-configuration event is
        /// subscribed here and unsubscribed in Dispose.
        /// </summary>
        private UserManagementViewModel userMgmtVm;
        /// <summary>
        /// Factory that holds this node; it decides IsUserGroup and receives click and selection
        /// notifications.
        /// </summary>
        private BaseUserFactory factory;
        /// <summary>
        /// Factory on the opposite side, used to find the view models of linked users by CCUser and
        /// to queue members for refresh.
        /// </summary>
        private BaseUserFactory factoryMember;
        private string tooltip = string.Empty;
        /// <summary>
        /// Kept so that ReInitialize can rebuild the tooltip with the same format, including any
        /// line the constructor appended; {0} takes the name and {1} the SID.
        /// </summary>
        private string ttFormat = string.Empty;
        /// <summary>
        /// When set, InitUser, RemoveLinkedObject and RestoreRemovedLink re-dispatch through
        /// SafeInvoke and return early if it reports true.
        /// </summary>
        private IFormInvoker formInvoker;
        /// <summary>
        /// Guards assignment of formInvoker in Attach/DetachVisualInvoker and the invoker check in
        /// InitUser.
        /// </summary>
        private object invokerLock = new object();


        #region PROPERTIES

        private Guid nodeId = Guid.Empty;

        private string _title;

        public const string TitlePropName = "Title";

        /// <summary>
        /// This user's parent Function class
        /// </summary>
        public UserManagementViewModel UserManagementVm
        {
            get
            {
                return userMgmtVm;
            }
        }

        /// <summary>
        /// Rebuilt by InitUser; for a user it lists the groups the user belongs to, for a group the
        /// group's members.
        /// </summary>
        public BindingList<SelectableCCUser> MemberUserList { get; private set; }

        public AssignPermissionViewModel PermissionData { get; private set; }

        public event EventHandler GroupMembershipChanged;

        /// <summary>
        /// False when the list is null or empty, as well as when no entry is selected.
        /// </summary>
        public bool HasSelectedMembers
        {
            get
            {
                return MemberUserList != null && MemberUserList.Any(usr => usr.IsSelected);
            }
        }

        public bool IsMapped
        {
            get { return ccUser != null && ccUser.IsMapped; }
        }

        #endregion

        /// <summary>
        /// Guid.Empty serves as "not yet created", so the Guid is made on first read and stays the
        /// same afterwards.
        /// </summary>
        public Guid NodeId
        {
            get
            {
                //do not initialize new GUID before we actually are asked for it
                if (nodeId == Guid.Empty)
                    nodeId = Guid.NewGuid();

                return nodeId;
            }
        }
        /// <summary>
        /// Gets foreground color of element to display in tree
        /// </summary>
        /// <returns></returns>
        public Color GetForeGround()
        {
            // Domain objects with no mapping are shown in orange; the same condition selects the
            // font in GetNodeFont and the extra tooltip line in the constructor.
            if (IsDomainObject && (ccUser != null && !ccUser.IsMapped))
                return FormSkinManager.QualeliaColors.Orange;
            return Color.Black;
        }

        public int GetImageIndex()
        {
            return -1;
        }

        /// <summary>
        /// Called when node is clciked in tree
        /// </summary>
        public void OnClicked()
        {
            // Notifies the factory of the click and then of this node's selection, in that order.
            factory.OnClicked();
            factory.OnUserSelected(this);
        }

        /// <summary>
        /// Gets tooltip of tree node
        /// </summary>
        public string Tooltip { get { return tooltip; } }

        /// <summary>
        /// Gets font of tree node
        /// </summary>
        /// <returns></returns>
        public Font GetNodeFont()
        {
            if (IsDomainObject && (ccUser != null && !ccUser.IsMapped))
                return ServerConfigTreeNode.DefaultFontUnmappedAdUser;
            return ServerConfigTreeNode.DefaultFontSubChild;
        }

        public bool IsLoading
        {
            get { return false; }
        }

        public bool ShowNode
        {
            get { return true; }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="UserViewModel"/> class.
        /// </summary>
        ///

        internal UserViewModel(CCUser user, string tooltipFormat, UserManagementViewModel vm, BaseUserFactory parent, BaseUserFactory parentMember, bool isDomainObject)
        {
            // Thrown as a plain Exception before any field is set, so no event subscription is
            // left behind.
            if (vm == null)
                throw new Exception("Unreferenced UserManagementViewModel passed");
            userMgmtVm = vm;
            userMgmtVm.OnCameraConfigurationChanged += userMgmtVm_OnCameraConfigurationChanged;
            factory = parent;
            this.factoryMember = parentMember;
            IsDomainObject = isDomainObject;
            // Only unmapped domain objects get the extra tooltip line, and it is appended before
            // the format is stored.
            if (IsDomainObject && (user != null && !user.IsMapped))
                tooltipFormat += "\r\n" + Resources.UserManagement_NodeText_UnmappedDomainUsersTooltip;

            ttFormat = tooltipFormat;
            // InitUser runs before PermissionData exists, so PermissionData is still null at that
            // point.
            InitUser(user, tooltipFormat);
            PermissionData = new AssignPermissionViewModel(this, vm.Cameras);
        }

        private void InitUser(CCUser user, string tooltipFormat)
        {
            // When the lock is acquired and an invoker is attached, the call is re-run through
            // SafeInvoke; if that reports false, the body below runs on the current thread.
            using (Locker ccUserLocker = Locker.AcquireLock(invokerLock))
            {
                if (ccUserLocker.LockAcquired && formInvoker != null)
                {
                    bool result;
                    formInvoker.SafeInvoke(new Action<CCUser, string>(InitUser), out result, user, tooltipFormat);
                    if (result == true)
                        return;
                }
            }

            ccUser = user;

            if (ccUser != null)
            {
                // A new list is created on each call, so ReInitialize replaces the list object and
                // resets every selection state.
                MemberUserList = new BindingList<SelectableCCUser>();
                // A user lists its groups and a group lists its members, matching the two
                // directions that RemoveMember handles.
                if (!IsUserGroup)
                    foreach (CCUser grp in ccUser.Groups)
                    {
                        MemberUserList.Add(new SelectableCCUser(grp));
                    }
                else
                {
                    foreach (CCUser memUser in ccUser.MemberList)
                    {
                        MemberUserList.Add(new SelectableCCUser(memUser));
                    }
                }
            }
            else
                MemberUserList = new BindingList<SelectableCCUser>();

            if (user != null)
            {
                // Example: a domain user with Domain "CORP" and NameInScope "jdoe" gets the domain
                // title formatted with "CORP\jdoe", while groups and local objects use Name.
                if (IsDomainObject)
                    if (IsUserGroup)
                        Title = string.Format(Resources.UserManagement_UserGroupFiche_DomainNameTitle, user.Name);
                    else
                        Title = string.Format(Resources.UserManagement_UserFiche_DomainNameTitle, user.Domain + @"\" + user.NameInScope);
                else if (IsUserGroup)
                    Title = string.Format(Resources.UserManagement_UserGroupFiche_LocalNameTitle, user.Name);
                else
                    Title = string.Format(Resources.UserManagement_UserFiche_LocalNameTitle, user.Name);

                // When the SID is missing, a fixed resource text fills the second placeholder.
                tooltip = String.Format(tooltipFormat, user.Name, user.SID != null ? user.SID.Value : Resources.UserManagement_NodeText_DomainNoSID);
            }
        }

        public void ReInitialize()
        {
            // Rebuilds the list, title and tooltip from the current CCUser and the stored format.
            InitUser(ccUser, ttFormat);
        }

        public void Dispose()
        {
            // Unsubscribes first so that the owner's camera event no longer reaches this node.
            userMgmtVm.OnCameraConfigurationChanged -= userMgmtVm_OnCameraConfigurationChanged;
            formInvoker = null;
            // users may have links to other users which have to be removed to allow for garbage collection
            foreach (SelectableCCUser user in new List<SelectableCCUser>(MemberUserList))
            {
                UserViewModel uvm = factoryMember.GetTreeNodeUser(user.User);
                if (ccUser != null && uvm != null && uvm.MemberUserList != null)
                {
                    SelectableCCUser member = uvm.MemberUserList.FirstOrDefault(currMember => currMember.User == ccUser);
                    if (member != null)
                        uvm.RemoveMember(member);
                }
            }
            MemberUserList.Clear();

            // Disposed last, after the membership links are undone.
            PermissionData.Dispose();
        }

        public BaseUserFactory ParentFactory
        {
            get { return factory; }
        }

        public List<CCUserCamerasRights> UserRights
        {
            get
            {
                // Null rather than an empty list when no CCUser is wrapped.
                if (ccUser == null)
                    return null;

                return ccUser.UserRights;
            }
        }

        public List<CameraConfig> Cameras
        {
            get { return userMgmtVm.Cameras; }
        }

        public bool IsUserGroup
        {
            // False when no factory was supplied.
            get { return factory != null && factory.IsUserGroup; }
        }

        public bool IsDomainObject
        {
            get;
            private set;
        }

        public CCUser UserObject
        {
            get { return ccUser; }
        }

        public bool CanDoUserManagement
        {
            get { return userMgmtVm != null && userMgmtVm.CanDoUserManagement; }
        }

        public bool IsAdmin
        {
            get { return ccUser != null && ccUser.IsAdmin; }
        }

        /// <summary>
        /// Only a user can join, and only a group can be joined; a zero count from AssignUsers
        /// means nothing changed, so no lists are touched.
        /// </summary>
        public void AddToGroup(UserViewModel groupObject)
        {
            if (groupObject == null || !groupObject.IsUserGroup)
                return;
            if (ccUser == null || groupObject.ccUser == null || IsUserGroup)
                return;
            if (groupObject.ccUser.AssignUsers(new List<CCUser> { ccUser }) > 0)
            {
                // The group is added to this user's list only if no entry already compares equal
                // to it, and this user is then added to the group's list.
                if (!MemberUserList.Any(usr => usr.CompareTo(groupObject.ccUser) == 0))
                    MemberUserList.Add(new SelectableCCUser(groupObject.ccUser));
                groupObject.AddLinkedObject(this);

                // if Apply is cancelled remove objects again
                userMgmtVm.RegisterApplyUsers(() => RemoveLinkedObject(groupObject));
                // The user's inherited rights now include this group's rights, so the cached
                // inheritance is dropped.
                PermissionData.ClearInheritanceCache();
                RaiseGroupMembershipChanged();
            }
        }

        /// <summary>
        /// Mirror of AddToGroup, called on the group: only users can be added, and only when
        /// AssignUsers reports at least one assignment.
        /// </summary>
        public void AddMembers(UserViewModel member)
        {
            if (member == null)
                return;
            if (member.IsUserGroup)
                return;
            if (ccUser == null || member.ccUser == null || !IsUserGroup)
                return;
            if (ccUser.AssignUsers(new List<CCUser> { member.ccUser }) > 0)
            {
                MemberUserList.Add(new SelectableCCUser(member.ccUser));
                member.AddLinkedObject(this);

                // if Apply is cancelled remove objects again
                userMgmtVm.RegisterApplyUsers(() => RemoveLinkedObject(member));
                // The member's cache is cleared, not the group's, because inheritance is computed
                // for the user.
                member.PermissionData.ClearInheritanceCache();
                RaiseGroupMembershipChanged();
                // member has to be refreshed because of commulated states of user groups permissions
                factoryMember.RegisterUserObjectToRefresh(member);
            }
        }

        public void RemoveSelectedMembers()
        {
            // The owner decides which selected members to remove and calls back into RemoveMember.
            userMgmtVm.RemoveMembership(this);
        }

        public UserViewModel RemoveMember(SelectableCCUser member)
        {
            if (member == null)
                return null;

            // Looked up before the list changes; this is null when the other side has no loaded
            // view model.
            UserViewModel memberUserVm = factoryMember.GetTreeNodeUser(member.User);

            MemberUserList.Remove(member);
            //remove assignment from ccuser object as well
            if (member.User.UserKind == UserType.Group && ccUser.UserKind == UserType.User)
            {
                PermissionData.ClearInheritanceCache();
                member.User.RemoveUsers(new List<CCUser> { ccUser });
            }
            else if (member.User.UserKind == UserType.User && ccUser.UserKind == UserType.Group)
            {
                PermissionData.ClearInheritanceCache();
                ccUser.RemoveUsers(new List<CCUser> { member.User });
            }

            //if the other object is no longer loaded just do as if we were dragging to left
            if (memberUserVm != null)
            {
                // Removes this object from the other side's list, so both lists agree afterwards.
                memberUserVm.RemoveLinkedObject(this);
            }

            // Returns the other side's view model, or null if it is not loaded.
            return memberUserVm;
        }

        private void RemoveMember(CCUser user)
        {
            if (user == null)
                return;
            // An unmatched user gives null, which the public overload turns into a no-op.
            RemoveMember(MemberUserList.FirstOrDefault(mu => mu.User == user));
        }
        

        /// <summary>
        /// Removes the link in both directions: the linked entry from this list and this object's
        /// entry from the linked list. The CCUser assignments are left unchanged.
        /// </summary>
        private void RemoveLinkedObject(UserViewModel linkedUser)
        {
            if (linkedUser == null)
                return;
            if (linkedUser.ccUser == null)
                return;
            // Unlike InitUser, this check is made without taking invokerLock.
            if (formInvoker != null)
            {
                bool result;
                formInvoker.SafeInvoke(new Action<UserViewModel>(RemoveLinkedObject), out result, linkedUser);
                if (result == true)
                    return;
            }

            //remove from collection
            SelectableCCUser propagatedVm = MemberUserList.FirstOrDefault(mu => mu.User == linkedUser.ccUser);
            
            if (propagatedVm != null)
            {
                MemberUserList.Remove(propagatedVm);
            }

            SelectableCCUser linkToThisVm = linkedUser.MemberUserList.FirstOrDefault(mu => mu.User == ccUser);

            if (linkToThisVm != null)
            {
                linkedUser.MemberUserList.Remove(linkToThisVm);
            }
        }

        /// <summary>
        /// One-directional: only this list changes. Null input, a missing CCUser and a link to
        /// itself are ignored.
        /// </summary>
        private void AddLinkedObject(UserViewModel linkedUser)
        {
            if (linkedUser == null)
                return;
            if (linkedUser.ccUser == null)
                return;

            if (linkedUser == this)
                return;

            if (MemberUserList == null)
            {
                MemberUserList = new BindingList<SelectableCCUser> {new SelectableCCUser(linkedUser.ccUser)};
                return;
            }

            // Skips the add when an entry for the same CCUser already exists, so repeated calls do
            // not duplicate entries.
            if (MemberUserList.All(mu => mu.User != linkedUser.ccUser))
            {
                MemberUserList.Add(new SelectableCCUser(linkedUser.ccUser));
            }
        }

        /// <summary>
        /// Puts back removed links: the given entries go straight into this list without a
        /// duplicate check, and this object is added to each given view model's list through the
        /// de-duplicating AddLinkedObject.
        /// </summary>
        public void RestoreRemovedLink(List<SelectableCCUser> selectedObjects, List<UserViewModel> selectedObjectsTreeData)
        {
            if (selectedObjects == null || selectedObjectsTreeData == null)
                return;

            if (formInvoker != null)
            {
                bool result;
                formInvoker.SafeInvoke(new Action<List<SelectableCCUser>, List<UserViewModel>>(RestoreRemovedLink), out result, selectedObjects, selectedObjectsTreeData);
                if (result == true)
                    return;
            }

            // restore the members- and group-lists
            foreach (SelectableCCUser vmUser in selectedObjects)
            {
                MemberUserList.Add(vmUser);
            }
            foreach (UserViewModel uvm in selectedObjectsTreeData)
            {
                uvm.AddLinkedObject(this);
            }
        }

        public void RaiseGroupMembershipChanged()
        {
            // Copies the handler to a local so that an unsubscribe between the check and the call
            // cannot leave it null.
            EventHandler handler = GroupMembershipChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Updates a specific right and sets its immediate state
        /// <param name="rightId"></param>
        /// <param name="allAllowed"></param>
        /// <param name="noneAllowed"></param>
        /// <param name="camsAllowed"></param>
        /// </summary>
        public bool UpdatePermission(uint rightId, bool allAllowed, bool noneAllowed, List<string> camsAllowed)
        {
            // Without a CCUser nothing is recorded and the pending flag stays unchanged.
            if (ccUser == null)
                return false;

            userMgmtVm.HasPendingChanges = true;
            // allAllowed takes precedence over noneAllowed. A null or empty camera list also means
            // None, so allAllowed=false, noneAllowed=false and no cameras gives None.
            if (allAllowed)
                return userMgmtVm.SetPermissions(ccUser, rightId, CCUserCamerasRights.CameraRightsApply.All);

            if (noneAllowed || camsAllowed == null || camsAllowed.Count == 0)
                return userMgmtVm.SetPermissions(ccUser, rightId, CCUserCamerasRights.CameraRightsApply.None);

            return userMgmtVm.SetPermissions(ccUser, rightId, camsAllowed);
        }

        /// <summary>
        /// restores rights in usermanagement view model which are fix
        /// only currently relevant when something went wrong with applying
        /// </summary>
        public void RestoreRights(List<CCUserCamerasRights> rights)
        {
            // The flag is cleared before the rights are reset, so the restored state counts as
            // unchanged.
            userMgmtVm.HasPendingChanges = false;
            if (ccUser != null)
                userMgmtVm.SetUserRights(ccUser, rights);
        }

        /// <summary>
        /// Applies changed permissions
        /// <param name="onErrorCallback">Delegate which returns rights to be used in case user chooses to discard his changes</param>
        /// </summary>
        public void ApplyChangedPermissions(Func<List<CCUserCamerasRights>> onErrorCallback)
        {
            // Adapts the Func form: on error it fetches the rights from the callback and restores
            // them; a null callback makes the error path do nothing.
            ApplyChangedPermissions(() =>
            {
                if (onErrorCallback != null)
                {
                    var restoreRights = onErrorCallback();
                    RestoreRights(restoreRights);
                }
            });
        }

        /// <summary>
        /// Applies changed permissions
        /// <param name="onErrorCallback">Delegate to call in case user chooses to discard his changes</param>
        /// </summary>
        public void ApplyChangedPermissions(Action onErrorCallback)
        {
            // Registers only when something is pending, and clears the flag first, so a second
            // call without new edits does nothing.
            if (!userMgmtVm.HasPendingChanges)
                return;
            userMgmtVm.HasPendingChanges = false;
            userMgmtVm.RegisterApplyUsers(onErrorCallback);
        }

        public void SetErrorMessage(string title, string content)
        {
            userMgmtVm.SetErrorMessage(title, content);
        }

        /// <summary>
        /// Returns true when some group grants this permission beyond what the user holds directly.
        /// applyAll marks a group that grants it for all cameras, applicableCams holds the extra
        /// cameras without duplicates, and overridingGroupNames names the contributing groups. On
        /// an early return the lists stay null.
        /// </summary>
        public bool CheckPermissionInheritance(AssignPermissionViewModel.Permission permission, out bool applyAll, out List<string> applicableCams, out List<string> overridingGroupNames)
        {
            applyAll = false;
            applicableCams = null;
            overridingGroupNames = null;

            if (permission == null || ccUser == null)
                return false;

            var userRight = ccUser.GetRight(permission.RightId);
            var inheritedRights = ccUser.GetInheritedRight(permission.RightId);

            if (inheritedRights == null || inheritedRights.Count == 0)
                return false;

            // A user who already has the right on all cameras cannot gain anything by inheritance.
            if (userRight.CamRightAppliesTo == CCUserCamerasRights.CameraRightsApply.All)
                return false;


            overridingGroupNames = new List<string>();
            var userCams = userRight.AllowedCamerasList;
            bool isInherited = false;
            var addCams = new List<string>();

            //check all groups if they have applyall right in their hierarchy
            foreach (var invUserKvp in inheritedRights)
            {
                var invUr = invUserKvp.Value;

                if (invUr == null)
                    continue;

                // Groups granting None contribute nothing and are not named.
                if (invUr.CamRightAppliesTo == CCUserCamerasRights.CameraRightsApply.None)
                    continue;

                //this parent is giving all rights for this permission
                if (invUr.CamRightAppliesTo == CCUserCamerasRights.CameraRightsApply.All)
                {
                    applyAll = true;
                    overridingGroupNames.Add(invUserKvp.Key);
                    isInherited = true;
                }
                //this permission is not given for all cams
                else
                {
                    if (invUr.AllowedCamerasList == null || invUr.AllowedCamerasList.Count == 0)
                        continue;

                    // Once any group has granted All, later partial groups are skipped, but
                    // cameras from partial groups seen earlier remain in the result. SysConfig
                    // rights never collect partial camera lists.
                    if (applyAll || permission.RightKind == RightKind.SysConfig)
                        continue;

                    //the user has none of this right, so every camera of the inheritance counts
                    if (userRight.CamRightAppliesTo == CCUserCamerasRights.CameraRightsApply.None || userCams == null || userCams.Count == 0)
                    {
                        addCams.AddRange(invUr.AllowedCamerasList);
                        overridingGroupNames.Add(invUserKvp.Key);
                        isInherited = true;
                    }
                    else
                    {
                        //adds cameras which are inherited from user group, but which ARE NOT given to user
                        List<string> inheritedAddCams = invUr.AllowedCamerasList.Where(inheritedCam => !userCams.Contains(inheritedCam)).ToList();

                        //special case there are cams in inheritance which are not given to user
                        if (inheritedAddCams.Any())
                        {
                            addCams.AddRange(inheritedAddCams);
                            overridingGroupNames.Add(invUserKvp.Key);
                            isInherited = true;
                        }
                    }
                }
            }
            // Duplicates arise when several groups grant the same camera; the result can be true
            // with an empty camera list when only All groups contributed.
            applicableCams = addCams.Distinct().ToList();
            return isInherited;
        }

        /// <summary>
        /// Method to be called by view when user changes select state of a member for ALL button update
        /// </summary>
        /// <param name="isGroup"></param>
        public void MemberListCheckedChanged(bool isGroup)
        {
            // Lets the owner update whether removal is possible for the group or the member list.
            userMgmtVm.RaiseCanRemoveMembership(isGroup);
        }

        /// <summary>
        /// Sets select state for all members
        /// </summary>
        /// <param name="isChecked"></param>
        /// <param name="isGroup"></param>
        public void SyncAllMembersCheckState(bool isChecked, bool isGroup)
        {
            foreach (SelectableCCUser member in MemberUserList)
            {
                // Entries that do not allow editing keep their selection state.
                if (member.AllowEdit)
                    member.IsSelected = isChecked;
            }

            MemberListCheckedChanged(isGroup);
        }

        public void ResetPwd()
        {
            if (ccUser == null)
                return;

            // Kept so that the undo delegate registered below can restore the previous password.
            string currPwd = ccUser.Password;

            using (ChangeUserPwdForm dlg = new ChangeUserPwdForm(ccUser.ToString(), ccUser.IsAdmin))
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string pwd;
                    if (!dlg.GetPassword(out pwd))
                        throw new Exception(Resources.UserManagement_InvalidPasswordChange);

                    // An unchanged password (compared ordinally) returns before anything is
                    // registered.
                    if (string.Compare(currPwd, pwd, StringComparison.Ordinal) == 0)
                        return;

                    // An admin account cannot be given an empty password; an error is shown and
                    // nothing changes.
                    if (ccUser.IsAdmin && string.IsNullOrEmpty(pwd))
                    {
                        DialogForm.ShowException(Program.Base, Resources.UserManagement_InvalidPasswordChange, new Exception(Resources.UserManagement_ActivateUsrMgmt_AdminPwd), string.Empty);
                        return;
                    }

                    ccUser.Password = pwd;
                }
            }

            // Registers the revert delegate with the owner's apply step and then blocks until that
            // step has finished.
            userMgmtVm.RegisterApplyPassword(() => ccUser.Password = currPwd, ccUser);
            userMgmtVm.WaitForApplyFinished();
        }

        public void AttachVisualInvoker(IFormInvoker view)
        {
            using (Locker ccUserLocker = Locker.AcquireLock(invokerLock))
            {
                // If the lock is not acquired, the invoker is left unchanged without any report.
                if (!ccUserLocker.LockAcquired)
                    return;

                formInvoker = view;
            }
        }

        public void DetachVisualInvoker()
        {
            using (Locker ccUserLocker = Locker.AcquireLock(invokerLock))
            {
                if (!ccUserLocker.LockAcquired)
                    return;
                formInvoker = null;
            }
        }

        #region UserDragObject

        public string Title
        {
            get { return _title; }
            set
            {
                // Raises the change only for a real difference, using the shared TitlePropName
                // constant.
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(TitlePropName);
                }
            }
        }

        public Image DragImage
        {
            get
            {
                // The image depends on the factory type, not on the CCUser kind.
                if (!IsUserGroup)
                    return TreeImages.GetImage(TreeImageIndex.User);
                return TreeImages.GetImage(TreeImageIndex.UserGroup);
            }
        }

        public string DragText
        {
            get
            {
                if (ccUser == null)
                    return string.Empty;
                return ccUser.Name;
            }
        }

        public bool AllowDrag
        {
            // Local objects can be dragged whenever a CCUser is wrapped; domain objects only when
            // they are mapped users, never groups.
            get { return ccUser != null && (!IsDomainObject || (ccUser.UserKind == UserType.User && ccUser.IsMapped)); }
        }

        #endregion

        public int CompareTo(CCUser other)
        {
            // Returns -1 for a missing object on either side, and otherwise only 0 (equal) or 1
            // (different), so the result is an equality test rather than an ordering.
            if (other == null || ccUser == null)
                return -1;

            if (ccUser.DiffersSlim(other))
                return 1;
            return 0;
        }

        #region Virtual Treelist

        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // Shows NameInScope, which for a domain user can differ from the domain title used in
            // Title.
            info.CellData = ccUser != null ? ccUser.NameInScope : string.Empty;
        }

        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            // User nodes are always leaves in the virtual tree.
            info.Children = null;
        }

        /// <summary>
        /// Cancelling every edit makes the cells read-only.
        /// </summary>
        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info) { info.Cancel = true; }

        #endregion

        /// <summary>
        /// The camera list comes from the owner's event, and permissions are rebuilt only once
        /// PermissionData exists.
        /// </summary>
        private void userMgmtVm_OnCameraConfigurationChanged(List<CameraConfig> cams)
        {
            // refresh camera infos
            if (PermissionData != null)
                PermissionData.ReInitialize(cams);
        }
    }
}
