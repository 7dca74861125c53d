/*
 * A base WinForms control that binds one UserViewModel at a time to an AssignPermissionsGrid and
 * keeps the grid, the model and its permission data in step. Subclasses create the grid through
 * CreatePermissionsGrid, then call InitData each time a user or group is selected. Permission
 * edits coming from PermissionData are pushed into the model as they happen, rolled back on
 * failure, and applied when focus leaves the grid. Drag-and-drop checks decide whether dragged
 * users or groups may be added to the shown object.
 */
namespace qualelia.CaptureCAM.Controls.UserManagement
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using DevExpress.Utils;

    using qualelia.CaptureCAM.Utility;
    using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;

    using Logging = qualelia.CaptureCAM.Utility.Logging;
    using Resources = qualelia.CaptureCAM.Properties.Resources;

    #endregion

    public class BaseUserManagementControl : BaseQualeliaDxControl
    {
        protected UserViewModel DataContext { get; private set; }
        /// <summary>
        /// Null until CreatePermissionsGrid runs, so InitData and the event handlers skip grid work
        /// before then.
        /// </summary>
        private AssignPermissionsGrid grid;
        private UserManagementViewModel vm;
        /// <summary>
        /// Necessary to backup can do user management of grid because for administrator the grid is in disabled mode
        /// </summary>
        private bool? bCanDoUsrMgmtCached = null;
        protected ImageCollection icRibbonSmall;

        /// <summary>
        /// Set true by a successful permission update and false by a failed one; grid_Leave only
        /// applies changes while it is true.
        /// </summary>
        private bool bHasChanges;


        /// <summary>
        /// The small ribbon image strip is cut into 16x16 icons, which subclasses can use through
        /// the protected field.
        /// </summary>
        protected BaseUserManagementControl()
        {

            icRibbonSmall = new ImageCollection();
            icRibbonSmall.Images.AddImageStrip(Resources.configribbon_small);
            icRibbonSmall.ImageSize = new Size(16, 16);
        }

        /// <summary>
        /// Method to initialize the data and attach the visual invoker
        /// </summary>
        public void InitData(UserViewModel data)
        {
            if (data == null)
                throw new Exception("Unreferenced UserViewModel passed");

            // Unhooks the previously shown model first, so its events no longer reach this control
            // after the switch.
            DisposeDataContext();

            DataContext = data;
            DataContext.GroupMembershipChanged += DataContext_GroupMembershipChanged;
            DataContext.AttachVisualInvoker(this);
            
            if (DataContext.PermissionData != null)
            {
                DataContext.PermissionData.CCPermissionChanged += grid_OnCCPermissionChanged;
                DataContext.PermissionData.CCPermissionsChangedError += grid_OnCCPermissionsChangedError;
                DataContext.PermissionData.Reinitialized += PermissionData_Reinitialized;
            }

            if (grid != null)
            {
                grid.InitData(data.PermissionData);
                // Example with vm.CanEdit true: show a non-admin (binding kept, nothing cached),
                // then an admin (true cached, binding cleared, grid locked), then another
                // non-admin (binding re-added, grid set back to true). The cache is only taken
                // while the binding exists, so two admins in a row keep the first cached value.
                if (DataContext.IsAdmin)
                {
                    if (grid.DataBindings.Count > 0)
                        bCanDoUsrMgmtCached = grid.CanDoUserManagement;
                    grid.DataBindings.Clear();
                    grid.CanDoUserManagement = false;
                }
                else if (bCanDoUsrMgmtCached != null)
                {
                    if (grid.DataBindings.Count == 0 && vm != null)
                    {
                        grid.DataBindings.Add("CanDoUserManagement", vm, "CanEdit", false,
                            DataSourceUpdateMode.Never);
                    }
                    grid.CanDoUserManagement = (bool)bCanDoUsrMgmtCached;
                }
            }
            // Subclass hook; it runs last, so DataContext and the grid setup are already in place.
            InitBinding();
        }

        /// <summary>
        /// Subclass bindings are cleared before the event handlers are removed; it is safe to call
        /// while DataContext is still null.
        /// </summary>
        private void DisposeDataContext()
        {
            ClearDatabindings();

            if (DataContext != null)
            {
                DataContext.GroupMembershipChanged -= DataContext_GroupMembershipChanged;
                DataContext.DetachVisualInvoker();

                if (DataContext.PermissionData != null)
                {
                    DataContext.PermissionData.CCPermissionChanged -= grid_OnCCPermissionChanged;
                    DataContext.PermissionData.CCPermissionsChangedError -= grid_OnCCPermissionsChangedError;
                    DataContext.PermissionData.Reinitialized -= PermissionData_Reinitialized;
                }
            }
        }

        protected virtual void ClearDatabindings()
        {
        }

        protected virtual void InitBinding()
        {

        }

        /// <summary>
        /// The binding is one-way: DataSourceUpdateMode.Never keeps the grid from writing
        /// CanDoUserManagement back into the view model. The grid must exist before
        /// RefreshPermissions is called.
        /// </summary>
        protected AssignPermissionsGrid CreatePermissionsGrid(UserManagementViewModel mgmtVm)
        {
            vm = mgmtVm;

            grid = new AssignPermissionsGrid(IsUserGroupControl);
            grid.Leave += grid_Leave;
            grid.DataBindings.Add("CanDoUserManagement", mgmtVm, "CanEdit", false,
                            DataSourceUpdateMode.Never);
            return grid;
        }

        void grid_OnCCPermissionChanged(uint rightId, bool allAllowed, bool noneAllowed, List<string> camsAllowed)
        {
            try
            {

                // When the model rejects the update, the grid is reloaded and copies of its
                // OriginalRights are handed back to the model, so the model and the grid show the
                // same rights again before the error message appears.
                if (!DataContext.UpdatePermission(rightId, allAllowed, noneAllowed, camsAllowed))
                {
                    grid.ReInitialize();
                    List<CCUserCamerasRights> backupRights = grid.OriginalRights.Select(cr=> new CCUserCamerasRights(cr)).ToList();
                    DataContext.RestoreRights(backupRights);
                    bHasChanges = false;
                    DataContext.SetErrorMessage(Resources.UserManagement_PermissionUpdateFailed, Resources.UserManagement_PermissionUpdateFailed_Tooltip);
                }
                else
                {
                    bHasChanges = true;

                    // We need this after UPDATE because we don't want the user manager code to control the grid 
                    grid.RefreshDataSource();
                }
            }
            catch (Exception x) { Logging.HandleSilent(x, "BaseUserManagementControl grid_OnCCPermissionChanged", new object[] { }); }
        }


        void grid_OnCCPermissionsChangedError(string errorMsg)
        {
            try
            {
                DataContext.SetErrorMessage(Resources.UserManagement_PermissionUpdateFailed, errorMsg);
            }
            catch (Exception x) { Logging.HandleSilent(x, "BaseUserManagementControl grid_OnCCPermissionsChangedError", new object[] { }); }
        }

        void grid_Leave(object sender, EventArgs e)
        {
            try
            {
                if (bHasChanges)
                {

                    // The model receives a callback rather than a list, so it decides whether to
                    // reload the grid and take copies of the original rights.
                    DataContext.ApplyChangedPermissions(() =>
                    {
                        grid.ReInitialize();
                        return grid.OriginalRights.Select(cr => new CCUserCamerasRights(cr)).ToList();
                    });

                }
            }
            catch (Exception x) { Logging.HandleSilent(x, "BaseUserManagementControl grid_Leave", new object[] { }); }
        }


        /// <summary>
        /// Raised by PermissionData; it is forwarded to the grid only once the grid exists.
        /// </summary>
        void PermissionData_Reinitialized()
        {
            if (grid != null)
                grid.UpdateData();
        }


        public void RefreshPermissions()
        {
            grid.ReInitialize();
        }


        void DataContext_GroupMembershipChanged(object sender, EventArgs e)
        {
            if (grid != null)
                grid.RefreshDataSource();
        }

        protected virtual bool IsUserGroupControl { get { return false; } }

        /// <summary>
        /// Only the first data format offered by the drag is inspected, and its object must be a
        /// DraggedTreeNode.
        /// </summary>
        protected bool CanDrop(IDataObject data, out List<UserViewModel> userObjects)
        {
            if (data != null)
            {
                string[] dataTypes = data.GetFormats();
                if (dataTypes != null && dataTypes.Length > 0)
                {
                    object obj = data.GetData(dataTypes[0]);

                    if (obj != null && typeof(DraggedTreeNode).IsAssignableFrom(obj.GetType()))
                    {
                        if (((DraggedTreeNode)obj).GetStatesOfType<UserViewModel>(false, out userObjects) && userObjects != null)
                        {
                            // A group control rejects drops onto a domain group; a user control
                            // accepts drops onto a domain user only when that user is mapped.
                            if (
                                // its no domain user group
                                (!IsUserGroupControl || !DataContext.IsDomainObject) &&
                                // its no user assigned to a domain group
                                (IsUserGroupControl || !DataContext.IsDomainObject || DataContext.IsMapped)
                                )
                            {
                                // The XOR requires the opposite kind to this control: a group
                                // control accepts users, a user control accepts groups. For
                                // example, IsUserGroupControl true and IsUserGroup false gives
                                // true. When All holds, every item has the same kind, so the
                                // Distinct check only rejects an empty list.
                                if (userObjects.Select(useObject => useObject.IsUserGroup).Distinct().Count() == 1 &&
                                    userObjects.All(userObject => userObject.IsUserGroup ^ IsUserGroupControl))
                                {
                                    return true;
                                }
                            }
                            // On this path userObjects keeps whatever GetStatesOfType returned.
                            return false;
                        }
                    }
                }
            }
            userObjects = null;
            return false;
        }
        /// <summary>
        /// The handlers and bindings are released before the grid is disposed, and the image
        /// collection created in the constructor is disposed with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeDataContext();
                if (grid != null)
                {
                    grid.Leave -= grid_Leave;
                    grid.DataBindings.Clear();
                    grid.Dispose();
                    grid = null;
                }
                if (DataContext != null)
                    DataContext.DetachVisualInvoker();
                DataContext = null;
                vm = null;
                icRibbonSmall.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "BaseUserManagementControl";
            ResumeLayout(false);
        }
    }
}
