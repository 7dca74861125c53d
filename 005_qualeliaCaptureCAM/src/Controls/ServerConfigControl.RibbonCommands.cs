/*
 * Holds the teardown, close check, ribbon command handlers and the ribbon provider and service
 * monitor members of the server configuration control. Nearly every handler forwards to configVm
 * or its UserMgmtViewModel. Many first call ValidateCurrentControl so that the visible page's
 * edits are applied, and abort when validation fails. Thrown exceptions are turned into error
 * forms by HandleWithErrorForm, with a resource message and a context string. Dispose stores the
 * quick access toolbar, detaches from configVm, releases the page controls, the tree and the view
 * model, and then leaves the rest to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Interfaces;
using qualelia.CaptureCAM.LayoutConfiguration;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel;
using qualelia.CaptureCAM.ViewModel.ServerConfig;

using qualelia.Logging;
using qualelia.Utility;

using qualelia.View.velveNor;

namespace qualelia.CaptureCAM.Controls
{
    public partial class ServerConfigControl : BaseQualeliaDxControl, IVisualRibbonProvider, IServiceMonitor, IBodyControlContainer, IFormInvoker, ICamDiagnosticsMonitor
    {
        /// <summary>
        /// Teardown runs in a set order. The quick access toolbar is stored while the ribbon is
        /// still intact. The control detaches from configVm before the view model is disposed, and
        /// the tree's handlers are removed before the tree is disposed. After this runs, configVm
        /// is null, so any later handler or service callback that reaches configVm throws a
        /// NullReferenceException.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The stored list is cleared before it is refilled, so it ends up holding exactly
                // the item ids now on the ribbon toolbar, in toolbar order, with no entries left
                // from an earlier save.
                ServerModeConfig.Instance.QuickAccessToolbarItems.Clear();
                foreach (BarItemLink item in ribbon.Toolbar.ItemLinks)
                {
                    ServerModeConfig.Instance.QuickAccessToolbarItems.Add(item.ItemId);
                }

                // The control is unregistered from the view model first, so that configVm stops
                // calling back into a control that is being torn down.
                configVm.DetachMonitor(this, this);
                configVm.UserMgmtViewModel.PropertyChanged -= UserMgmtViewModel_PropertyChanged;

                // The body reference and the panel's child list are emptied before the page
                // controls are disposed, so none of them is still hosted in the panel while it is
                // disposed.
                _bodyControl = null;
                panelBody.Controls.Clear();

                // Each page control is null-checked separately because any of them may be unset,
                // and one missing control must not stop the others from being disposed.
                if (userControl != null) userControl.Dispose();
                if (userGroupControl != null) userGroupControl.Dispose();
                if (globalCamControl != null) globalCamControl.Dispose();
                if (timeSyncControl != null) timeSyncControl.Dispose();
                if (livePrioritiesControl != null) livePrioritiesControl.Dispose();
                if (snmpControl != null) snmpControl.Dispose();
                if (pdaControl != null) pdaControl.Dispose();
                if (generalSettingsControl != null) generalSettingsControl.Dispose();
                if (licenseControl != null) licenseControl.Dispose();
                if (statusControl != null) statusControl.Dispose();
                if (rtspServerControl != null) rtspServerControl.Dispose();

                // The fields are cleared after disposal so that they no longer keep disposed
                // controls reachable.
                userControl = null;
                userGroupControl = null;
                globalCamControl = null;
                timeSyncControl = null;
                livePrioritiesControl = null;
                snmpControl = null;
                pdaControl = null;
                generalSettingsControl = null;
                licenseControl = null;
                statusControl = null;
                rtspServerControl = null;

                if (currStatBarErrorSTooltip != null) currStatBarErrorSTooltip.Dispose();
                if (catSecurityBinder != null) catSecurityBinder.Dispose();

                // The helpers release the custom bindings, the camera configuration controls and
                // the FPS exhaustion bar, in that order.
                DisposeCustomBindings();
                DisposeCamConfigControls();
                UnloadFpsExhaustionBar();

                selectedTreeNode = null;
                prevSelectedNode = null;

                // The drag collections are emptied and then dropped. Each is checked for null
                // first, so a second Dispose does not throw here.
                if (draggingUserObjects != null)
                {
                    draggingUserObjects.Clear();
                    draggingUserObjects = null;
                }

                if (draggingCamObjects != null)
                {
                    draggingCamObjects.Clear();
                    draggingCamObjects = null;
                }

                _dropNode = null;
                if (loadingTreeNodes != null)
                {
                    loadingTreeNodes.Clear();
                    loadingTreeNodes = null;
                }

                if (treePersister != null)
                {
                    treePersister.Dispose();
                    treePersister = null;
                }

                if (configTree != null)
                {
                    // Every tree event handler is unsubscribed before the tree is cleared and
                    // disposed, so none of them fires on a half-disposed tree or on the null
                    // configVm.
                    configTree.GetStateImage -= configTree_GetStateImage;
                    configTree.NodeCellStyle -= configTree_NodeCellStyle;
                    configTree.BeforeFocusNode -= configTree_BeforeFocusNode;
                    configTree.CalcNodeDragImageIndex -= configTree_CalcNodeDragImageIndex;
                    configTree.DragDrop -= configTree_DragDrop;
                    configTree.DragEnter -= configTree_DragEnter;
                    configTree.DragOver -= configTree_DragOver;
                    configTree.DragLeave -= configTree_DragLeave;
                    configTree.KeyUp -= configTree_KeyUp;
                    configTree.MouseDown -= configTree_MouseDown;
                    configTree.MouseMove -= configTree_MouseMove;
                    configTree.MouseUp -= configTree_MouseUp;

                    // Focus, drag images, data source, columns and bindings are released in this
                    // order, and the tree is disposed only after all of them.
                    configTree.FocusedNode = null;
                    configTree.Painter.NodeDragImages.Images.Clear();
                    configTree.DataSource = null;
                    configTree.Columns.Clear();
                    configTree.DataBindings.Clear();
                    configTree.Dispose();
                }

                // The view model is disposed only after the tree's data source and the monitor
                // registration have been removed from it.
                configVm.Dispose();
                configVm = null;

                // WinForms disposes the child controls of a control when the base Dispose runs.
                // Putting the ribbon back into Controls when it has been removed makes sure it is
                // disposed together with this control.
                if (!this.Controls.Contains(ribbon))
                {
                    this.Controls.Add(ribbon);
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base class is always called, even when disposing is false and none of the
            // managed cleanup above runs.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes each non-null binding, sets its slot to null and then empties the list. The
        /// list object itself stays allocated. When customBindings is null, nothing happens.
        /// </summary>
        private void DisposeCustomBindings()
        {
            if (customBindings != null)
            {
                for (int i = 0; i < customBindings.Count; i++)
                {
                    var binding = customBindings[i];
                    if (binding != null) { binding.Dispose(); }
                    customBindings[i] = null;
                }
                customBindings.Clear();
            }
        }

        /// <summary>
        /// returns whether or not it is possible to close this screen
        /// </summary>
        /// <returns>whether or not it is possible to close this screen</returns>
        public bool CanClose()
        {
            // The checks short-circuit in order: the current page's edits, then the server
            // configuration, then user management. The first check that fails returns false, and
            // the later checks are not asked.
            if (!ValidateCurrentControl()) // apply changes of the current tab
            {
                return false;
            }

            if (!configVm.CanCloseServerConfig())
            {
                return false;
            }

            if (!configVm.CanCloseUserManagement())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes the camera configuration controls in array order. The field is set to null
        /// afterwards whether or not the array existed.
        /// </summary>
        private void DisposeCamConfigControls()
        {
            if (camConfigControls != null)
                for (int i = 0; i < camConfigControls.Length; ++i)
                    camConfigControls[i].Dispose();
            camConfigControls = null;
        }

        /// <summary>
        /// The data bindings of the FPS exhaustion repository item are cleared before it is
        /// disposed. If the item was never created, nothing is done.
        /// </summary>
        private void UnloadFpsExhaustionBar()
        {
            if (repFpsExhaustion != null)
            {
                repFpsExhaustion.DataBindings.Clear();
                repFpsExhaustion.Dispose();
            }
        }

        #region Page General
        /// <summary>
        /// Asks the view model to start the capture service. An error dialog appears only when the
        /// call returns false and supplies a non-empty message. A false result with an empty
        /// message is silent.
        /// </summary>
        private void bbiStartCapture_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                string message = string.Empty;
                if (!configVm.ManageCaptureService(CaptureServiceManagementCommand.Start, out message) && !string.IsNullOrEmpty(message))
                {
                    DialogForm.ShowMessage(Program.Base, message, true);
                }
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.CameraConfiguration_StartCaptureError, "ServerConfigControl bbiStartCapture_ItemClick"); }
        }

        /// <summary>
        /// Stopping needs confirmation. Only an explicit No answer cancels; any other dialog result
        /// goes on to send the Stop command, whose failure message is handled as it is in the start
        /// handler.
        /// </summary>
        private void bbiStopCapture_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                if (DialogForm.ShowYesNo(Program.Base, Resources.ServerConfiguration_Warning_StopCapture, true, false) == ExtendedDialogResult.No)
                    return;

                string message = string.Empty;
                if (!configVm.ManageCaptureService(CaptureServiceManagementCommand.Stop, out message) && !string.IsNullOrEmpty(message))
                {
                    DialogForm.ShowMessage(Program.Base, message, true);
                }
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.CameraConfiguration_StopCaptureError, "ServerConfigControl bbiStopCapture_ItemClick"); }
        }

        /// <summary>
        /// Opens the camera configuration wizard once the current page has been validated.
        /// </summary>
        private void bbiAddNewCam_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                configVm.StartConfigWizard();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.CameraConfigurationWizard_Error, "ServerConfigControl bbiAddNewCam_ItemClick"); }
        }

        /// <summary>
        /// Applies the current configuration once the current page has been validated. Failures are
        /// shown with the apply error message.
        /// </summary>
        private void bbiApplyConfiguration_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                configVm.ApplyCurrentConfiguration();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.CameraConfiguration_ApplyError, "ServerConfigControl bbiApplyConfiguration_ItemClick"); }
        }

        /// <summary>
        /// No page validation runs here. A camera already marked for removal is left alone. The
        /// storage deletion question is asked only when the server reports capabilities and the
        /// storage capability flag is set; otherwise deleteStorage stays false. The dialog is
        /// parented to this control's form instead of Program.Base.
        /// </summary>
        private void bbiRemoveCamera_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (configVm.IsSelectedCameraMarkedForRemoval())
                {
                    return;
                }

                // check if we should remove the storage too or not
                bool deleteStorage = false;
                if (LiveServerVm.Capabilities != null && LiveServerVm.Capabilities[(int)ViewModel.LiveView.ServerCapability.CtStorage])
                {
                    deleteStorage = DialogForm.ShowYesNo(this.FindForm(), Resources.ServerConfiguration_DeleteStorage, false, false) == ExtendedDialogResult.Yes;
                }
                configVm.RemoveSelectedCamera(deleteStorage);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.CameraConfiguration_RemoveError, "ServerConfigControl bbiRemoveCamera_ItemClick"); }
        }

        /// <summary>
        /// Loads the server configuration with the flag set to true. The undo handler below makes
        /// the same call with false.
        /// </summary>
        private void bbiLoadConfig_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.LoadServerConfiguration(true);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.LoadServerConfiguration_FileError, "ServerConfigControl bbiLoadConfig_ItemClick"); }
        }

        /// <summary>
        /// Saves the configuration only after the current page has been validated.
        /// </summary>
        private void bbiSaveConfig_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                configVm.SaveConfiguration();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.SaveServerConfiguration_FileError, "ServerConfigControl bbiLoadConfig_ItemClick"); }
        }

        /// <summary>
        /// Clears the server configuration with the flag set to true. This handler does no page
        /// validation first.
        /// </summary>
        private void bbiCleanConfig_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.ClearServerConfiguration(true);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.ClearServerConfiguration_Error, "ServerConfigControl bbiLoadConfig_ItemClick"); }
        }

        /// <summary>
        /// Undoing pending changes reloads the server configuration with the flag set to false.
        /// </summary>
        private void bbiUndoPendingChanges_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.LoadServerConfiguration(false);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UndoPendingChangesConfiguration_Error, "ServerConfigControl bbiUndoPendingChanges_ItemClick"); }
        }
        #endregion

        #region Page User Management
        /// <summary>
        /// Pending permission changes are sent first, and WaitForApplyFinished then blocks until
        /// any running apply completes, including one started earlier, before the login changes.
        /// This handler has no try/catch, so an exception from any of these calls goes up to the
        /// caller.
        /// </summary>
        private void bbiChangeLogin_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            if (configVm.UserMgmtViewModel.HasPendingChanges)
            {
                // push the pending actions
                configVm.UserMgmtViewModel.SavePendingPermissions(OnApplyUserMgmtError);
            }
            configVm.UserMgmtViewModel.WaitForApplyFinished();
            configVm.UserMgmtViewModel.ChangeLogin(false);
        }
        /// <summary>
        /// Follows the same save-and-wait sequence as the login change. Only the admin password
        /// step is wrapped in error handling.
        /// </summary>
        private void bbiEnterAdminPwd_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            if (configVm.UserMgmtViewModel.HasPendingChanges)
            {
                // push the pending actions
                configVm.UserMgmtViewModel.SavePendingPermissions(OnApplyUserMgmtError);
            }
            configVm.UserMgmtViewModel.WaitForApplyFinished();
            try
            {
                configVm.UserMgmtViewModel.EnterAdminPwd();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_EnableFailed, "ServerConfigControl bbiEnterAdminPwd_ItemClick"); }
        }

        /// <summary>
        /// Sends pending permission changes without validating the current page. Errors reported
        /// during the apply reach OnApplyUserMgmtError, and exceptions thrown by the call itself
        /// reach the catch block.
        /// </summary>
        private void bbiApplyUserMgmt_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.UserMgmtViewModel.SavePendingPermissions(OnApplyUserMgmtError);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.StatusBar_UserMgmt_ApplyError, "ServerConfigControl bbiApplyUserMgmt_ItemClick"); }
        }

        /// <summary>
        /// Callback that SavePendingPermissions is given, used by the apply and save-and-wait
        /// handlers. It shows the apply error as an exception dialog.
        /// </summary>
        private void OnApplyUserMgmtError()
        {
            DialogForm.ShowException(Program.Base, Resources.StatusBar_UserMgmt_ApplyError);
        }

        /// <summary>
        /// The false argument adds a single domain user. The group handler below passes true.
        /// </summary>
        private void bbiAddDomainUser_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                configVm.UserMgmtViewModel.AddDomainUser(false);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_AddUserFailed, "ServerConfigControl bbiAddDomainUser_ItemClick"); }
        }

        private void bbiAddDomainUserGroup_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                configVm.UserMgmtViewModel.AddDomainUser(true);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_AddUserFailed, "ServerConfigControl bbiAddDomainUserGroup_ItemClick"); }
        }

        /// <summary>
        /// AddUser(false) adds a user, and the group handler calls AddUser(true).
        /// </summary>
        private void bbiAddUser_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                configVm.UserMgmtViewModel.AddUser(false);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_AddUserFailed, "ServerConfigControl bbiAddUser_ItemClick"); }
        }

        /// <summary>
        /// Removing a user and removing a group both call RemoveUser. The two handlers differ only
        /// in the error message they show.
        /// </summary>
        private void bbiRemoveUser_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.UserMgmtViewModel.RemoveUser();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_RemoveUserFailed, "ServerConfigControl bbiRemoveUser_ItemClick"); }
        }

        private void bbiAddGroup_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            try
            {
                configVm.UserMgmtViewModel.AddUser(true);
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_AddUserGroupFailed, "ServerConfigControl bbiAddGroup_ItemClick"); }
        }

        private void bbiRemoveGroup_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.UserMgmtViewModel.RemoveUser();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_RemoveUserGroupFailed, "ServerConfigControl bbiRemoveGroup_ItemClick"); }
        }

        private void bbiRemoveMembership_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.UserMgmtViewModel.RemoveMembership();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_RemoveMembershipFailed, "ServerConfigControl bbiRemoveMembership_ItemClick"); }
        }

        /// <summary>
        /// Resets the password of the selected user.
        /// </summary>
        private void bbiResetPwd_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.UserMgmtViewModel.SelectedUser.ResetPwd();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_ResetPwdFailed, "ServerConfigControl bbiResetPwd_ItemClick"); }
        }

        private void bbiCloneUser_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.UserMgmtViewModel.CloneUser();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.UserManagement_CloneUserFailed, "ServerConfigControl bbiCloneUser_ItemClick"); }
        }

        /// <summary>
        /// The result is reported through out parameters. A true return shows nothing. On false,
        /// isException chooses an exception dialog, which includes the exception only when one was
        /// supplied, over a plain message dialog. The export, import and clear handlers use the
        /// same pattern, each with its own error title.
        /// </summary>
        private void bbiDisableUserMgmt_ItemClick(object sender, ItemClickEventArgs e)
        {
            string message;
            Exception ex;
            bool isException;
            if (!configVm.UserMgmtViewModel.DisableUserManagement(out message, out ex, out isException))
            {
                if (isException)
                {
                    if (ex == null)
                        DialogForm.ShowException(Program.Base, message);
                    else
                        DialogForm.ShowException(Program.Base, message, ex, Resources.StatusBar_UserMgmt_DisableError);
                }
                else
                {
                    DialogForm.ShowMessage(Program.Base, message, true);
                }
            }
        }

        /// <summary>
        /// Unlike import and clear, export runs without validating the current page first.
        /// </summary>
        private void bbiExportUserManagement_ItemClick(object sender, ItemClickEventArgs e)
        {
            string message;
            Exception ex;
            bool isException;
            if (!configVm.UserMgmtViewModel.ExportUserManagement(out message, out ex, out isException))
            {
                if (isException)
                {
                    if (ex == null)
                        DialogForm.ShowException(Program.Base, message);
                    else
                        DialogForm.ShowException(Program.Base, message, ex, Resources.StatusBar_UserMgmt_ExportError);
                }
                else
                {
                    DialogForm.ShowMessage(Program.Base, message, true);
                }
            }
        }

        /// <summary>
        /// Import validates the current page first, because it replaces user management data.
        /// </summary>
        private void bbiImportUserManagement_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            string message;
            Exception ex;
            bool isException;
            if (!configVm.UserMgmtViewModel.ImportUserManagement(out message, out ex, out isException))
            {
                if (isException)
                {
                    if (ex == null)
                        DialogForm.ShowException(Program.Base, message);
                    else
                        DialogForm.ShowException(Program.Base, message, ex, Resources.StatusBar_UserMgmt_ImportError);
                }
                else
                {
                    DialogForm.ShowMessage(Program.Base, message, true);
                }
            }
        }

        /// <summary>
        /// Clear also validates the current page before it changes user management.
        /// </summary>
        private void bbiClearUserManagement_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            string message;
            Exception ex;
            bool isException;
            if (!configVm.UserMgmtViewModel.ClearUserManagement(out message, out ex, out isException))
            {
                if (isException)
                {
                    if (ex == null)
                        DialogForm.ShowException(Program.Base, message);
                    else
                        DialogForm.ShowException(Program.Base, message, ex, Resources.StatusBar_UserMgmt_ClearError);
                }
                else
                {
                    DialogForm.ShowMessage(Program.Base, message, true);
                }
            }
        }
        #endregion

        #region Page Onvif / Axis / GigeVision
        /// <summary>
        /// The true argument matches the profile-loading error message. The encoder handler below
        /// passes false.
        /// </summary>
        private void bbiOnvifProfileManagement_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.StartOnvifManagement(true);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.OnvifConfiguration_LoadingProfilesFailed, "bbiAddNewOnvifProfile_ItemClick");
            }
        }

        private void bbiOnvifEncoderManagement_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.StartOnvifManagement(false);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.OnvifConfiguration_LoadingEncodersFailed, "bbiOnvifEncoderManagement_ItemClick");
            }
        }

        /// <summary>
        /// Reloads the ONVIF device data. Failures show the reload error.
        /// </summary>
        private void bbiRefreshOnvifDevice_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.ReloadOnvif();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.OnvifConfiguration_ReloadOnvifFailed, "bbiRefreshOnvifDevice_ItemClick"); }
        }

        /// <summary>
        /// The home position handlers have no try/catch, so exceptions from these calls go up to
        /// the caller.
        /// </summary>
        private void bbiMoveToHome_ItemClick(object sender, ItemClickEventArgs e)
        {
            configVm.MoveToHomePosition();
        }

        private void bbiSaveHome_ItemClick(object sender, ItemClickEventArgs e)
        {
            configVm.SaveCurrToHomePosition();
        }

        /// <summary>
        /// RestartCamera returns false when no camera could be rebooted, and that case is reported
        /// as camera not found instead of as an exception.
        /// </summary>
        private void bbiAxisRebootCam_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!configVm.RestartCamera())
            {
                DialogForm.ShowMessage(Program.Base, Resources.AxisConfiguration_RebootCamNotFound, true);
            }
        }

        /// <summary>
        /// Opens the camera's web interface. Failures show the web interface error.
        /// </summary>
        private void bbiAxisOpenWebInterface_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.OpenWebInterface();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.AxisConfiguration_WebInterfaceNotOpened, "ServerConfigControl bbiAxisOpenWebInterface_ItemClick"); }
        }

        /// <summary>
        /// The two Matrox handlers launch the external tools through the view model and show a
        /// tool-specific error when launching fails.
        /// </summary>
        private void bbiOpenMatroxIntellicam_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.OpenMatroxIntellicam();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.GigeVisionConfig_MatroxIntellicamNotOpened, "ServerConfigControl bbiOpenMatroxIntellicam_ItemClick"); }
        }

        private void bbiOpenMatroxCaptureAssistant_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.OpenMatroxCaptureAssistant();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.GigeVisionConfig_MatroxCaptureAssistantNotOpened, "ServerConfigControl bbiOpenMatroxCaptureAssistant_ItemClick"); }
        }
        #endregion

        #region Page Camera Settings
        /// <summary>
        /// Applies the storage settings to all cameras. Failures show the apply-to-all error.
        /// </summary>
        private void bbiApplyStorageAllCams_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                configVm.ApplyStorageToCams();
            }
            catch (Exception ex) { ex.HandleWithErrorForm(Resources.StorageConfig_ApplyToAllCamsFailed, "ServerConfigControl bbiApplyStorageAllCams_ItemClick"); }
        }
        #endregion

        /// <summary>
        /// Closing runs only after the current page has been validated.
        /// </summary>
        private void bbiExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!ValidateCurrentControl()) // first valiate the current control
                return;

            configVm.CloseConfig();
        }

        #region IVisualRibbonProvider Members
        /// <summary>
        /// Ribbon provider contract: pages and categories come from the fields, and no application
        /// menu is supplied. The quick access set is a new empty instance on every read, so
        /// anything added to it is lost, and customizing the quick access toolbar is switched off.
        /// </summary>
        public RibbonPage[] Pages { get { return pages; } }
        public RibbonPageCategory[] PageCategories { get { return pageCategories; } }
        public ApplicationMenu AppMenu { get { return null; } }
        public bool AllowApplicationShutdown { get { return true; } }
        public HashSet<BarItem> QuickAccessItems { get { return new HashSet<BarItem>(); } }
        public bool AllowQuickAccessCustomize { get { return false; } }
        /// <summary>
        /// Each category binder is optional and is linked to the ribbon only when it exists. Every
        /// binder is given a selector that returns null.
        /// </summary>
        public void AttachRibbon(RibbonControl ribbon)
        {
            if (catSecurityBinder != null) catSecurityBinder.InitRibbonAutoSelect(ribbon, () => null);
            if (catCamSettingsBinder != null) catCamSettingsBinder.InitRibbonAutoSelect(ribbon, () => null);
            if (catStorageBinder != null) catStorageBinder.InitRibbonAutoSelect(ribbon, () => null);
        }
        /// <summary>
        /// Nothing needs restoring when the tab is reactivated.
        /// </summary>
        public void ReactivateActiveTab() { }

        #endregion

        #region IServiceMonitor Members
        /// <summary>
        /// Service state callbacks can arrive on a thread other than the UI thread. SafeInvoke
        /// calls this same method again with the same arguments; when it reports invoked, the work
        /// happens in that second call, and this one returns so the updates are not done twice.
        /// </summary>
        public void OnUpdateServiceState(CCServiceStatus newStatus, CCServiceStatus oldStatus, bool accessDenied)
        {
            // invoke this code from within the under laying Form to be bale to call Update
            bool invoked = false;
            this.SafeInvoke(new Action<CCServiceStatus, CCServiceStatus, bool>(OnUpdateServiceState), out invoked, new object[] { newStatus, oldStatus, accessDenied });
            if (invoked) return;

            // On the UI thread, the start and stop availability is refreshed first, then the login
            // page visibility and the view model's server state, and last the tree is updated with
            // the flag set to false.
            RaisePropertyChanged(CanStartServicePropertyName);
            RaisePropertyChanged(CanStopServicePropertyName);

            configVm.RaisePropertyChanged("ShowLoginPage");
            configVm.InitServerStateChanged(newStatus, this);
            UpdateTree(false);
        }

        /// <summary>
        /// Starting the service monitor only starts the view model's progress monitor.
        /// </summary>
        public void OnStartServiceMonitor()
        {
            configVm.StartProgressMonitor();
        }
        #endregion IServiceMonitor Members
    }
}
