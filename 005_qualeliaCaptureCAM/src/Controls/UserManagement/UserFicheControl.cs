/*
 * One control serves both fiches, and the subclass switches IsUserGroupControl. That switch
 * decides what a drop adds and what MemberListCheckedChanged is told. The member list is rebuilt
 * from the view model's MemberUserList whenever that list changes, and ticks flow back into each
 * entry's IsSelected. Drag data is checked and cached on DragOver and used on DragDrop. The remove
 * button acts only when the view model reports ticked members.
 */
namespace qualelia.CaptureCAM.Controls.UserManagement
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using qualelia.CaptureCAM.Controls.General;
    using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;

    /// <summary>
    /// Fiche of a user (or, in UserGroupFicheControl, of a user group): its name and kind, the
    /// groups it belongs to (or its members), where groups (members) can be dropped and the
    /// ticked ones removed, and its permissions.
    /// </summary>
    public class UserFicheControl : BaseUserManagementControl
    {
        private EditorTable table;
        private Label lblTitle;
        private CheckedListBox lstMembers;
        /// <summary>
        /// Set while FillMembers rebuilds the list, so any ItemCheck raised during the rebuild is
        /// not written back into the view model.
        /// </summary>
        private bool bFilling;
        // The users found while the drag was over the fiche: under Mono the source's DoDragDrop can return, and
        // empty the dragged node, before the drop comes (the configuration tree keeps its copy the same way).
        private List<UserViewModel> draggingUserObjects;

        public UserFicheControl(UserManagementViewModel mgmtVm)
        {
            if (mgmtVm == null)
                throw new Exception("Unreferenced UserManagementViewModel passed");
            Name = GetType().Name;
            table = new EditorTable();
            lblTitle = table.AddRow("Title", new Label { AutoSize = true });
            // With CheckOnClick, the first click ticks an entry instead of only selecting it;
            // entries show the SelectableCCUser name property.
            lstMembers = table.AddRow("MemberUserList", new CheckedListBox { Height = 150, CheckOnClick = true, DisplayMember = SelectableCCUser.NamePropName });
            lstMembers.ItemCheck += LstMembers_ItemCheck;
            table.AddButton("RemoveSelectedMembers", (s, e) =>
            {
                if (DataContext != null && DataContext.HasSelectedMembers)
                    DataContext.RemoveSelectedMembers();
            });
            table.AddRow(null, CreatePermissionsGrid(mgmtVm));
            Controls.Add(table);

            AllowDrop = true;
            DragOver += UserFicheControl_DragOver;
            DragDrop += UserFicheControl_DragDrop;
        }

        /// <summary>
        /// Each call adds a ListChanged handler, which ClearDatabindings removes; the two must stay
        /// paired, or a rebind adds a second handler and rebuilds the list twice.
        /// </summary>
        protected override void InitBinding()
        {
            lblTitle.Text = DataContext.Title;
            FillMembers();
            DataContext.MemberUserList.ListChanged += MemberUserList_ListChanged;
        }

        protected override void ClearDatabindings()
        {
            if (DataContext != null && DataContext.MemberUserList != null)
                DataContext.MemberUserList.ListChanged -= MemberUserList_ListChanged;
        }

        /// <summary>
        /// The list may change on another thread; the rebuild is then posted to the UI thread
        /// instead of touching the CheckedListBox from there.
        /// </summary>
        private void MemberUserList_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(FillMembers));
                return;
            }
            FillMembers();
        }

        private void FillMembers()
        {
            // The flag is reset in finally, also on the early return when there is no data, so
            // later ticks are never ignored.
            bFilling = true;
            try
            {
                lstMembers.Items.Clear();
                if (DataContext == null || DataContext.MemberUserList == null)
                    return;
                foreach (SelectableCCUser member in DataContext.MemberUserList)
                    lstMembers.Items.Add(member, member.IsSelected);
            }
            finally
            {
                bFilling = false;
            }
        }

        private void LstMembers_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the check state changes, so the new state is read from
            // e.NewValue, not from the list.
            if (bFilling || DataContext == null)
                return;
            ((SelectableCCUser)lstMembers.Items[e.Index]).IsSelected = e.NewValue == CheckState.Checked;
            DataContext.MemberListCheckedChanged(IsUserGroupControl);
        }

        private void UserFicheControl_DragOver(object sender, DragEventArgs e)
        {
            List<UserViewModel> userObjects = null;
            // The effect is the one the source allows only when there is a DataContext and the
            // data yields users; otherwise it is None and the cache is emptied.
            e.Effect = DataContext != null && CanDrop(e.Data, out userObjects) ? e.AllowedEffect : DragDropEffects.None;
            draggingUserObjects = e.Effect != DragDropEffects.None ? userObjects : null;
        }

        private void UserFicheControl_DragDrop(object sender, DragEventArgs e)
        {
            List<UserViewModel> userObjects;
            // When the drop data yields no users, the users cached during DragOver are used
            // instead.
            if (DataContext == null || !CanDrop(e.Data, out userObjects))
                userObjects = draggingUserObjects;
            // The cache is cleared before the users are added, so a later drop cannot reuse them.
            draggingUserObjects = null;
            if (DataContext == null || userObjects == null)
                return;
            foreach (UserViewModel userObject in userObjects)
            {
                // Users are dropped onto a group, groups onto a user.
                if (IsUserGroupControl)
                    DataContext.AddMembers(userObject);
                else
                    DataContext.AddToGroup(userObject);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DragOver -= UserFicheControl_DragOver;
                DragDrop -= UserFicheControl_DragDrop;
                lstMembers.ItemCheck -= LstMembers_ItemCheck;
            }
            base.Dispose(disposing);
        }
    }

    public class UserGroupFicheControl : UserFicheControl
    {
        public UserGroupFicheControl(UserManagementViewModel mgmtVm)
            : base(mgmtVm)
        {
        }

        /// <summary>
        /// Makes the inherited drop handling add members instead of groups, and tells
        /// MemberListCheckedChanged that this fiche is a group.
        /// </summary>
        protected override bool IsUserGroupControl { get { return true; } }
    }
}
