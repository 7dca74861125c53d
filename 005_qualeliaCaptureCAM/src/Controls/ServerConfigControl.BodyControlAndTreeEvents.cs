/*
 * Drives the panel that shows the selected settings page and the configuration tree beside it.
 * Body controls are created lazily from the matching view models and cached. They are swapped into
 * panelBody with hide and show notifications and a one-way IsContentLocked binding. A progress
 * tick drains loadingTreeNodes under a lock and updates node state images. The tree handlers share
 * currTreelistMouseState, selectedTreeNode and bConfigTreeDisabled: MouseDown classifies a press,
 * MouseMove turns it into a drag, and MouseUp activates a node or opens a context menu. DragEnter
 * and CalcNodeDragImageIndex fill the drag lists and DropNode. A failed validation of the current
 * body blocks all tree interaction.
 */
namespace qualelia.CaptureCAM.Controls
{
    using DevExpress.Printing.Core.Native;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Nodes;
    using qualelia.CaptureCAM.Controls.General;
    using qualelia.CaptureCAM.Controls.ServerConfig;
    using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
    using qualelia.CaptureCAM.Controls.UserManagement;
    using qualelia.CaptureCAM.Util;
    using qualelia.CaptureCAM.Utility;
    using qualelia.CaptureCAM.ViewModel.ServerConfig;
    using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
    using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
    using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
    using qualelia.View.velveNor;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public partial class ServerConfigControl : BaseQualeliaDxControl, IVisualRibbonProvider, IServiceMonitor, IBodyControlContainer, IFormInvoker, ICamDiagnosticsMonitor
    {
        #region velveNor UserControl Overrides

        /// <summary>
        /// Called with the frame index to show on loading nodes. It sorts the tracked nodes under
        /// loadingTreeNodesLock and removes finished ones from the set. It then hands both groups
        /// to UpdateNodes after the lock is released, so node properties are never changed while
        /// the lock is held.
        /// </summary>
        public void UpdateProgressChanged(int imageIndex)
        {
            List<TreeListNode> loadingNodes = null;
            Dictionary<TreeListNode, IConfigTreeNode> notLoadingNodes = null;
            // AcquireLock is given 0 here. When LockAcquired comes back false, this tick is
            // skipped entirely and nodes keep their current images until a later call gets the
            // lock.
            using (Locker l = Locker.AcquireLock(this.loadingTreeNodesLock, 0))
            {
                if (!l.LockAcquired) { return; }

                if (this.loadingTreeNodes.Count == 0)
                {
                    // With nothing left to track, the progress monitor is stopped and both lists
                    // stay null, so the check after the lock skips UpdateNodes.
                    this.configVm.StopProgressMonitor();
                }
                else
                {
                    loadingNodes = new List<TreeListNode>();
                    notLoadingNodes = new Dictionary<TreeListNode, IConfigTreeNode>();
                    foreach (KeyValuePair<TreeListNode, IConfigTreeNode> tln in this.loadingTreeNodes)
                    {
                        // A node whose view model is null or no longer loading leaves the loading
                        // set; one with a view model gets its final image in UpdateNodes. Every
                        // other node keeps the animated frame.
                        if (tln.Value == null || !tln.Value.IsLoading)
                        {
                            notLoadingNodes.Add(tln.Key, tln.Value);
                        }
                        else
                        {
                            loadingNodes.Add(tln.Key);
                        }
                    }

                    // Removal runs in a second pass because a Dictionary cannot be changed while
                    // it is being enumerated. Example: with A still loading and B finished, B is
                    // removed here and A stays for the next tick.
                    foreach (KeyValuePair<TreeListNode, IConfigTreeNode> tln in notLoadingNodes)
                    {
                        this.loadingTreeNodes.Remove(tln.Key);
                    }
                }
            }
            // Both lists are non-null only when the else branch ran, even if one of them ended up
            // empty.
            if (notLoadingNodes != null && loadingNodes != null)
            {
                this.UpdateNodes(loadingNodes, notLoadingNodes, imageIndex);
            }
        }

        private void UpdateNodes(List<TreeListNode> loadingNodes, Dictionary<TreeListNode, IConfigTreeNode> notLoadingNodes, int imageIndex)
        {
            bool invoked;
            // SafeInvoke is given this method and its arguments. When it sets invoked, this call
            // returns at once, and the updates below run only on a call where invoked is false.
            this.SafeInvoke(this.UpdateNodes, out invoked, loadingNodes, notLoadingNodes, imageIndex);
            if (invoked) { return; }

            foreach (KeyValuePair<TreeListNode, IConfigTreeNode> tln in notLoadingNodes)
            {
                // A node whose view model was null has already left the loading set but gets no
                // new image, so it keeps the last frame it showed.
                if (tln.Value == null) { continue; }
                tln.Key.StateImageIndex = tln.Value.GetImageIndex();
            }

            // Every node still loading gets the same index, so all of them show the same frame on
            // each tick.
            foreach (TreeListNode loadingNode in loadingNodes)
            {
                loadingNode.StateImageIndex = imageIndex;
            }
        }

        #endregion

        #region velveNor ServerConfigControl implementation

        public void OnLoggedInUserChanged(string user)
        {
        }


        /// <summary>
        /// Maps the requested type to a cached instance built from its view model, then shows it
        /// through UpdateBodyControl(Control). The tests are separate ifs, but at most one can
        /// match a single T. An unlisted type leaves newBodyControl null and the body unchanged.
        /// Example: the first UpdateBodyControl&lt;SNMPControl&gt;() builds the control from
        /// SnmpServerVm, and later calls reuse that instance.
        /// </summary>
        public void UpdateBodyControl<T>() where T : Control
        {
            Control newBodyControl = null;

            if (typeof(T) == typeof(PDAConfigControl))
            {
                if (this.pdaControl == null)
                {
                    this.pdaControl = new PDAConfigControl(this.configVm.PDACommVm);
                }
                newBodyControl = this.pdaControl;
            }

            if (typeof(T) == typeof(ServerLicenseControl))
            {
                if (this.licenseControl == null)
                {
                    this.licenseControl = new ServerLicenseControl(this.configVm);
                }
                newBodyControl = this.licenseControl;
            }

            if (typeof(T) == typeof(ServerStatusControl))
            {
                if (this.statusControl == null)
                {
                    this.statusControl = new ServerStatusControl(this.configVm);
                }
                newBodyControl = this.statusControl;
            }

            if (typeof(T) == typeof(SNMPControl))
            {
                if (this.snmpControl == null)
                {
                    this.snmpControl = new SNMPControl(this.configVm.SnmpServerVm);
                }
                newBodyControl = this.snmpControl;
            }

            if (typeof(T) == typeof(LiveViewPriorityControl))
            {
                if (this.livePrioritiesControl == null)
                {
                    this.livePrioritiesControl = new LiveViewPriorityControl(configVm, configVm.LivePriorityVm);
                }
                newBodyControl = this.livePrioritiesControl;
            }

            if (typeof(T) == typeof(TimeSynchronizationControl))
            {
                if (this.timeSyncControl == null)
                {
                    this.timeSyncControl = new TimeSynchronizationControl(this.configVm.PTPVm);
                }
                newBodyControl = this.timeSyncControl;
            }

            if (typeof(T) == typeof(GlobalCameraSettingsControl))
            {
                if (this.globalCamControl == null)
                {
                    this.globalCamControl = new GlobalCameraSettingsControl(this.configVm.GlobalCameraVm);
                }
                newBodyControl = this.globalCamControl;
            }

            if (typeof(T) == typeof(GeneralSettingsControl))
            {
                if (this.generalSettingsControl == null)
                {
                    // The server browser is passed in at construction. Because the instance is
                    // cached, GetServerBrowser is called only on first use.
                    this.generalSettingsControl = new GeneralSettingsControl(this.configVm.GeneralSettingsVm, this.configVm.GetServerBrowser());
                }

                newBodyControl = this.generalSettingsControl;
            }
            
            if (typeof(T) == typeof(RtspServerControl))
            {
                if (this.rtspServerControl == null)
                {
                    this.rtspServerControl = new RtspServerControl(this.configVm, this.configVm.RtspServerVm);
                }
                newBodyControl = this.rtspServerControl;
            }

            if (newBodyControl != null)
            {
                this.UpdateBodyControl(newBodyControl);
            }
        }

        /// <summary>
        /// Swaps the control in panelBody, notifies the outgoing and incoming controls, and rebinds
        /// IsContentLocked to the new body. Passing the control already shown does not rebuild the
        /// panel; an IBodyControlWatcher body is asked to reload instead.
        /// </summary>
        public void UpdateBodyControl(Control bodyControl)
        {
            // remove active binding on param controls
            System.Windows.Forms.Binding binding = this.DataBindings["IsContentLocked"];
            // A binding added by an earlier call points at the previous body, so it is removed
            // first. It is added again at the end only when the new body is IEditable, otherwise
            // IsContentLocked stays unbound.
            if (binding != null)
            {
                this.DataBindings.Remove(binding);
            }

            if (this._bodyControl != bodyControl)
            {
                // Called before _bodyControl is reassigned, so the hide notification goes to the
                // outgoing control, which receives the incoming one as the other control.
                this.SetBodyControlChangedState(false, bodyControl);
                // Clearing the panel removes the old body without disposing it, so the cached
                // instances stay usable for later swaps.
                this.panelBody.Controls.Clear();

                var prevBodyControl = _bodyControl;
                this._bodyControl = bodyControl;
                // A null bodyControl leaves the panel empty and sends no show notification.
                if (bodyControl != null)
                {
                    this.panelBody.Controls.Add(bodyControl);
                    bodyControl.Dock = DockStyle.Fill;
                    // Called after the assignment, so now the incoming control is told it is shown
                    // and receives the control it replaced, which is null on the first swap.
                    this.SetBodyControlChangedState(true, prevBodyControl);
                }
            }
            else
            {
                // Reselecting the current body only reloads its content; no hide or show
                // notification is sent.
                IBodyControlWatcher watcher = this._bodyControl as IBodyControlWatcher;
                if (watcher != null)
                {
                    watcher.ReloadOwn();
                }
            }

            // set param databoindings
            IEditable editable = this._bodyControl as IEditable;

            if (editable != null)
            {
                // DataSourceUpdateMode.Never makes the binding one-way: IsContentLocked follows
                // the body's ReadOnly, and changes to IsContentLocked are not written back.
                this.DataBindings.Add("IsContentLocked", editable, "ReadOnly", false, DataSourceUpdateMode.Never);
            }
        }

        /// <summary>
        /// Records the group id before swapping so ChangeControl&lt;T&gt;(Guid) can tell apart
        /// groups shown with the same control type. The id is stored even when the control itself
        /// does not change, while the overload without an id leaves it as it was.
        /// </summary>
        public void UpdateBodyControl(Control bodyControl, Guid groupId)
        {
            this.currentBodyControlGroupId = groupId;
            this.UpdateBodyControl(bodyControl);
        }

        /// <summary>
        /// Acts on whatever _bodyControl holds at call time, so the caller's ordering decides
        /// whether the outgoing or the incoming control is notified. A CameraSettingsControl body
        /// also forwards the shown state to its ConfigControl when one exists.
        /// </summary>
        private void SetBodyControlChangedState(bool isShown, Control other)
        {
            CameraSettingsControl settingsControl = this._bodyControl as CameraSettingsControl;
            if (settingsControl != null)
            {
                var cameraConfigControl = settingsControl.ConfigControl;
                if (cameraConfigControl != null)
                {
                    cameraConfigControl.ShownStateChanged(isShown);
                }
            }


            if (isShown)
            {
                IBodyControlWatcher watcher = this._bodyControl as IBodyControlWatcher;
                if (watcher != null)
                {
                    watcher.ShowControl(other);
                }
            }
            else
            {
                IBodyControlWatcher prevWatcher = this._bodyControl as IBodyControlWatcher;
                if (prevWatcher != null)
                {
                    prevWatcher.HideControl(other);
                }
            }
        }

        /// <summary>
        /// Returns false only when the current body is exactly of type T. A derived type or an
        /// empty body yields true.
        /// </summary>
        public bool ChangeControl<T>() where T : UserControl
        {
            if (this._bodyControl != null && this._bodyControl.GetType() == typeof(T))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when the body is exactly T, groupId is not Guid.Empty, and groupId
        /// equals the group recorded by UpdateBodyControl(Control, Guid). Example: with a T body
        /// shown for G1, asking for G1 gives false and G2 gives true; Guid.Empty always gives true.
        /// </summary>
        public bool ChangeControl<T>(Guid groupId) where T : UserControl
        {
            if (this._bodyControl == null || this._bodyControl.GetType() != typeof(T))
            {
                return true;
            }

            if (groupId == Guid.Empty)
            {
                return true;
            }

            return this.currentBodyControlGroupId != groupId;
        }

        /// <summary>
        /// Unlike ChangeControl, this uses IsAssignableFrom, so a body derived from T also counts;
        /// an empty body yields false.
        /// </summary>
        public bool ControlIsOfType<T>() where T : UserControl
        {
            if (this._bodyControl == null)
            {
                return false;
            }
            return typeof(T).IsAssignableFrom(this._bodyControl.GetType());
        }

        #endregion

        #region Public functions

        public WizardBase GetCamConfigControl(int index)
        {
            // An absent array or an out-of-range index gives null rather than an exception, so
            // callers only need a null check.
            if (this.camConfigControls == null || index < 0 || index >= this.camConfigControls.Length) { return null; }
            return this.camConfigControls[index];
        }

        public void LoadSettingsControl(Control control, bool disposeCurrChild)
        {
            bool invoked;
            // The same SafeInvoke pattern as UpdateNodes: the load below runs only on a call where
            // invoked is false.
            this.SafeInvoke(this.LoadSettingsControl, out invoked, control, disposeCurrChild);
            if (invoked) { return; }

            // The control is loaded into the wizard at index 1 of camConfigControls; if that
            // wizard does not exist, the call does nothing.
            WizardBase configWB = this.GetCamConfigControl(1);
            if (configWB != null)
            {
                configWB.LoadControl(control, disposeCurrChild);
            }
        }

        /// <summary>
        /// Lazily creates the user or group fiche control from UserMgmtViewModel, caches it and
        /// shows it as the body. Any other BaseUserManagementControl type throws before the body is
        /// touched.
        /// </summary>
        public BaseUserManagementControl SetUserManagementControl<T>() where T : BaseUserManagementControl
        {
            BaseUserManagementControl userMgmtControl = null;

            if (typeof(T) == typeof(UserFicheControl))
            {
                if (this.userControl == null)
                {
                    this.userControl = new UserFicheControl(this.configVm.UserMgmtViewModel);
                }
                userMgmtControl = this.userControl;
            }
            else if(typeof(T) == typeof(UserGroupFicheControl))
            {
                if (this.userGroupControl == null)
                {
                    this.userGroupControl = new UserGroupFicheControl(this.configVm.UserMgmtViewModel);
                }
                userMgmtControl = this.userGroupControl;
            }
            else 
            {
                throw new Exception(string.Format("ServerConfigControl SetUserManagementControl Invalid type <<{0}>>", typeof(T)));
            }
            UpdateBodyControl(userMgmtControl);
            return userMgmtControl;
        }

        public void RefreshUserManagementControls()
        {
            bool invoked;
            this.SafeInvoke(this.RefreshUserManagementControls, out invoked);
            if (invoked) { return; }

            // Only the fiche controls created so far are refreshed; a null field is skipped.
            if (this.userControl != null)
            {
                this.userControl.RefreshPermissions();
            }
            if (this.userGroupControl != null)
            {
                this.userGroupControl.RefreshPermissions();
            }
        }

        #endregion

        /// <summary>
        /// A body that does not implement IValidateable always passes. The tree handlers store the
        /// negated result in bConfigTreeDisabled, which blocks further tree interaction until a
        /// later mouse press or key release validates successfully.
        /// </summary>
        public bool ValidateCurrentControl()
        {
            IValidateable val = this._bodyControl as IValidateable;
            return val == null || val.Validate();
        }

        #region EventHandlers


        /// <summary>
        /// Classifies the press into currTreelistMouseState flags read later by MouseMove, MouseUp
        /// and BeforeFocusNode. The flags record the button, whether the node is a local or domain
        /// user or group, and whether it is a camera. A failed validation sets bConfigTreeDisabled
        /// and stops here, which also turns the other tree handlers off.
        /// </summary>
        private void configTree_MouseDown(object sender, MouseEventArgs e)
        {
            this.bConfigTreeDisabled = !this.ValidateCurrentControl();
            if (this.bConfigTreeDisabled) { return; }

            this.currTreelistMouseState = TreelistMouseState.None;
            if (e.Button == MouseButtons.Left)
            {
                this.currTreelistMouseState = TreelistMouseState.Left;
            }
            else if (e.Button == MouseButtons.Right)
            {
                this.currTreelistMouseState = TreelistMouseState.Right;
            }
            else { return; }

            this.selectedTreeNode = null;
            // The node focused before the press is kept so a drag can give focus back to it after
            // DoDragDrop returns.
            this.prevSelectedNode = this.configTree.FocusedNode;

            TreeListHitInfo hitInfo = this.configTree.CalcHitInfo(new Point(e.X, e.Y));
            // Presses anywhere other than a cell or row carrying a node reset the state to None,
            // so no drag or context menu follows.
            if (hitInfo == null || hitInfo.HitTest == null || (hitInfo.HitInfoType != HitInfoType.Cell && hitInfo.HitInfoType != HitInfoType.Row) || hitInfo.HitTest.Node == null)
            {
                this.currTreelistMouseState = TreelistMouseState.None;
                return;
            }

            this.selectedTreeNode = hitInfo.HitTest.Node;

            UserViewModel viewModel = this.configTree.GetDataRecordByNode(selectedTreeNode) as UserViewModel;
            // User flags are added only when CanDoUserManagement is true, so without that right a
            // right-click opens no user context menu.
            if (viewModel != null && this.configVm.UserMgmtViewModel.CanDoUserManagement)
            {
                // Domain objects get exactly one of DomainUserGroup or DomainUser, and local
                // objects get LocalUserObject plus IsUserGroup for groups. Example: a right-click
                // on a local group yields Right | LocalUserObject | IsUserGroup.
                if (viewModel.IsDomainObject)
                {
                    this.currTreelistMouseState |= viewModel.IsUserGroup ? TreelistMouseState.DomainUserGroup : TreelistMouseState.DomainUser;
                }
                else
                {
                    this.currTreelistMouseState |= TreelistMouseState.LocalUserObject;
                    if (viewModel.IsUserGroup)
                    {
                        this.currTreelistMouseState |= TreelistMouseState.IsUserGroup;
                    }
                }
            }

            // SingleCamera later makes MouseMove offer Move instead of Copy for the drag.
            if ((this.configTree.GetDataRecordByNode(this.selectedTreeNode) as CameraConfigViewModel) != null)
            {
                this.currTreelistMouseState |= TreelistMouseState.SingleCamera;
            }
        }

        /// <summary>
        /// A left release acts on the focused node, not the hit node: it calls OnClicked and makes
        /// the node active with false as the second argument. A right release on a user object
        /// focuses it, activates it with true and opens the matching context menu. The drag fields
        /// are cleared on every release that passes the disabled check.
        /// </summary>
        private void configTree_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.bConfigTreeDisabled) { return; }
            if (e.Button == MouseButtons.Left)
            {
                this.ptDragStart = Point.Empty;
                this.currTreelistMouseState = TreelistMouseState.None;

                IConfigTreeNode clickedViewModel = this.configTree.GetDataRecordByNode(this.configTree.FocusedNode) as IConfigTreeNode;
                if (clickedViewModel == null) { return; }
                clickedViewModel.OnClicked();

                this.configVm.SetActiveSelectedNode(clickedViewModel, false);

                TreeListHitInfo hitInfo = this.configTree.CalcHitInfo(new Point(e.X, e.Y));
                // A hit on the expand button is left to the tree so it can toggle; any other hit
                // expands the focused node.
                if (hitInfo != null && hitInfo.HitInfoType != HitInfoType.Button)
                {
                    this.configTree.FocusedNode.Expanded = true;
                }
            }
            else if (e.Button == MouseButtons.Right && this.selectedTreeNode != null)
            {
                // LocalUserObject is tested first, and MouseDown never sets both domain flags, so
                // at most one branch runs. Within the local branch, IsUserGroup chooses between
                // the group menu and the user menu.
                if ((this.currTreelistMouseState & TreelistMouseState.LocalUserObject) != 0)
                {
                    this.configTree.FocusedNode = selectedTreeNode;

                    IConfigTreeNode clickedViewModel = this.configTree.GetDataRecordByNode(selectedTreeNode) as IConfigTreeNode;
                    if (clickedViewModel != null)
                    {
                        clickedViewModel.OnClicked();
                        this.configVm.SetActiveSelectedNode(clickedViewModel, true);

                        if ((this.currTreelistMouseState & TreelistMouseState.IsUserGroup) == TreelistMouseState.IsUserGroup)
                        {
                            // The menu opens at the release point after converting it from tree
                            // coordinates to screen coordinates.
                            this.mnuContextUserGroup.ShowPopup(this.configTree.PointToScreen(e.Location));
                        }
                        else
                        {
                            this.mnuContextUser.ShowPopup(this.configTree.PointToScreen(e.Location));
                        }
                    }
                }
                else if ((this.currTreelistMouseState & TreelistMouseState.DomainUser) != 0)
                {
                    this.configTree.FocusedNode = this.selectedTreeNode;

                    IConfigTreeNode clickedViewModel = this.configTree.GetDataRecordByNode(this.selectedTreeNode) as IConfigTreeNode;
                    if (clickedViewModel != null)
                    {
                        clickedViewModel.OnClicked();
                        this.configVm.SetActiveSelectedNode(clickedViewModel, true);
                        this.mnuContextDomainUser.ShowPopup(this.configTree.PointToScreen(e.Location));
                    }
                }
                else if ((this.currTreelistMouseState & TreelistMouseState.DomainUserGroup) != 0)
                {
                    this.configTree.FocusedNode = this.selectedTreeNode;

                    IConfigTreeNode clickedViewModel = this.configTree.GetDataRecordByNode(this.selectedTreeNode) as IConfigTreeNode;
                    if (clickedViewModel != null)
                    {
                        clickedViewModel.OnClicked();
                        this.configVm.SetActiveSelectedNode(clickedViewModel, true);
                        this.mnuContextDomainUserGroup.ShowPopup(this.configTree.PointToScreen(e.Location));
                    }
                }
                // The state is cleared only after the branches because each of them reads the
                // flags set by MouseDown.
                this.currTreelistMouseState = TreelistMouseState.None;
            }
            // DragEnter and CalcNodeDragImageIndex fill these fields; clearing them on release
            // keeps a stale target from carrying into the next drag.
            this.DropNode = null;
            this.draggingUserObjects = null;
            this.draggingCamObjects = null;
        }

        /// <summary>
        /// Runs after the tree has already moved focus, so Up and Down activate the newly focused
        /// node as a left click would. Right or Return expand it, and Left collapses it. Each
        /// release also revalidates the body and sets bConfigTreeDisabled on failure.
        /// </summary>
        private void configTree_KeyUp(object sender, KeyEventArgs e)
        {
            this.bConfigTreeDisabled = !this.ValidateCurrentControl();
            if (this.bConfigTreeDisabled) { return; }

            if (e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                IConfigTreeNode clickedViewModel = this.configTree.GetDataRecordByNode(this.configTree.FocusedNode) as IConfigTreeNode;
                if (clickedViewModel == null) { return; }
                clickedViewModel.OnClicked();

                this.configVm.SetActiveSelectedNode(clickedViewModel, false);
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Right || e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                if (this.configTree.FocusedNode != null)
                {
                    this.configTree.FocusedNode.Expanded = true;
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Left)
            {
                if (this.configTree.FocusedNode != null)
                {
                    this.configTree.FocusedNode.Expanded = false;
                }
            }
        }


        /// <summary>
        /// Starts a drag in three stages. The first qualifying move records ptDragStart and sets
        /// StartDrag. Later moves wait until the pointer is at least MinMoveForDrag away. Then,
        /// with a config session open, the draggable objects are collected and DoDragDrop runs. The
        /// press must have set a flag shared with allowDragState.
        /// </summary>
        private void configTree_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.bConfigTreeDisabled) { return; }
            if (this.selectedTreeNode == null || this.currTreelistMouseState == TreelistMouseState.None || (this.currTreelistMouseState & this.allowDragState) == TreelistMouseState.None) { return; }

            if ((this.currTreelistMouseState & TreelistMouseState.StartDrag) != TreelistMouseState.StartDrag)
            {
                this.ptDragStart = e.Location;
                this.currTreelistMouseState |= TreelistMouseState.StartDrag;
                return;
            }
            else
            {
                // This is the straight-line distance from the recorded start. Example: a start of
                // (10,10) and a pointer at (13,14) give sqrt(9+16) = 5, and the drag proceeds only
                // if 5 is not below MinMoveForDrag.
                double dDistance = Math.Sqrt(Math.Pow(e.X - this.ptDragStart.X, 2) + Math.Pow(e.Y - this.ptDragStart.Y, 2));
                if (dDistance < MinMoveForDrag)
                    return;
            }

            // Without a config session the state keeps StartDrag, so every later move repeats the
            // distance check and nothing is dragged.
            if (this.configVm.HasConfigSession)
            {
                // delete StartDrag from state  => can only be set again when mouseUp happens
                this.currTreelistMouseState |= TreelistMouseState.Dragging;
                this.currTreelistMouseState &= ~TreelistMouseState.StartDrag;

                List<IDraggableObject> dragObjects = new List<IDraggableObject>();
                // With no multi-selection, only the pressed node is dragged. Otherwise every
                // selected node whose record is draggable and allows dragging is taken, and the
                // rest are skipped silently.
                if (this.configTree.Selection == null || this.configTree.Selection.Count == 0)
                {
                    IDraggableObject dragObject = this.configTree.GetDataRecordByNode(this.selectedTreeNode) as IDraggableObject;
                    if (dragObject != null && dragObject.AllowDrag)
                    {
                        dragObjects.Add(dragObject);
                    }
                }
                else
                {
                    foreach (TreeListNode tln in this.configTree.Selection)
                    {
                        IDraggableObject dragObject = null;

                        if (tln != null)
                        {
                            dragObject = this.configTree.GetDataRecordByNode(tln) as IDraggableObject;
                        }
                        if (dragObject != null && dragObject.AllowDrag)
                        {
                            dragObjects.Add(dragObject);
                        }
                    }
                }

                if (dragObjects.Count > 0)
                {
                    // The cursor offset is half the cursor width to the left and half its height
                    // down. DoDragDrop blocks until the drop completes or is cancelled, so the
                    // focus restore and state reset below run once the drag ends, and the using
                    // block then disposes the drag state.
                    using (DraggedTreeNode dragState = new DraggedTreeNode(dragObjects, new Point(-1 * this.Cursor.Size.Width / 2, this.Cursor.Size.Height / 2), this.configTree))
                    {
                        // Move is offered only when the press was on a camera node; every other
                        // drag offers Copy.
                        this.DoDragDrop(dragState, (this.currTreelistMouseState & TreelistMouseState.SingleCamera) == TreelistMouseState.None ? DragDropEffects.Copy : DragDropEffects.Move);

                        if (this.prevSelectedNode != null)
                        {
                            this.configTree.FocusedNode = this.prevSelectedNode;
                        }
                        this.ptDragStart = Point.Empty;
                        this.currTreelistMouseState = TreelistMouseState.None;
                    }
                }
            }
        }

        /// <summary>
        /// Vetoes any focus change while the tree is disabled, and limits Shift or Ctrl
        /// multi-selection to draggable nodes that share a parent.
        /// </summary>
        private void configTree_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e)
        {
            if (this.bConfigTreeDisabled)
            {
                e.CanFocus = false;
                return;
            }

            if (this.configTree.Selection == null || this.configTree.Selection.Count == 0) { return; }
            // The sibling rule applies only while a press is tracked and Shift or Ctrl is held;
            // plain clicks and arrow keys pass unchecked.
            if (this.currTreelistMouseState != TreelistMouseState.None && ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0))
            {
                bool dontAllowMultipleSelection = (this.currTreelistMouseState & this.allowDragState) == TreelistMouseState.None;
                if (!dontAllowMultipleSelection)
                {
                    // check if all selected nodes are at the same level
                    dontAllowMultipleSelection = e.OldNode == null || e.Node == null || e.OldNode.ParentNode == null || e.Node.ParentNode == null ||
                        e.OldNode.ParentNode != e.Node.ParentNode;
                }
                // Every node already selected must share the new node's parent, so a root node,
                // whose ParentNode is null, can never join a multi-selection. Example: with two
                // children of one parent selected, Ctrl-clicking a child of another parent is
                // refused.
                if (!dontAllowMultipleSelection)
                {
                    dontAllowMultipleSelection = this.configTree.Selection.Any(tn => tn.ParentNode == null || tn.ParentNode != e.Node.ParentNode);
                }
                if (dontAllowMultipleSelection)
                {
                    e.CanFocus = false;
                }
            }
        }

        /// <summary>
        /// Accepts only a DraggedTreeNode read from the first data format and fills
        /// draggingUserObjects or draggingCamObjects for the hover handler. Users pass when every
        /// item agrees on domain and on group status, and the items are local or mapped domain
        /// users that are not groups. Example: two local users pass, but a local user dragged with
        /// a domain user fails.
        /// </summary>
        private void configTree_DragEnter(object sender, DragEventArgs e)
        {
            if (this.bConfigTreeDisabled) { return; }
            if (e.Data != null)
            {
                string[] formats = e.Data.GetFormats();
                if (formats != null && formats.Length > 0)
                {
                    object draggedObject = e.Data.GetData(formats[0]);

                    if (draggedObject != null && typeof(DraggedTreeNode).IsAssignableFrom(draggedObject.GetType()))
                    {
                        DraggedTreeNode tns = (DraggedTreeNode)draggedObject;

                        // The camera test below runs only when this lookup returns false or no
                        // list; a user list that fails the later checks is rejected without
                        // reaching it.
                        if (tns.GetStatesOfType<UserViewModel>(false, out this.draggingUserObjects) && this.draggingUserObjects != null)
                        {
                            if (this.draggingUserObjects.Select(o => o.IsDomainObject).Distinct().Count() == 1)    // only dragging domain or local objects
                            {
                                if (this.draggingUserObjects.Select(o => o.IsUserGroup).Distinct().Count() == 1 &&
                                    (!this.draggingUserObjects[0].IsDomainObject || (!this.draggingUserObjects[0].IsUserGroup && this.draggingUserObjects[0].IsMapped)))  // only dragging users or groups
                                {
                                    e.Effect = e.AllowedEffect;
                                    return;
                                }
                            }
                        }
                        else if (tns.GetStatesOfType<CameraConfigViewModel>(false, out this.draggingCamObjects) && this.draggingCamObjects != null)
                        {
                            e.Effect = e.AllowedEffect;
                            return;
                        }
                    }
                }
            }

            // Any rejection clears both lists, so hover feedback and drop targets stay off for
            // this drag.
            this.draggingUserObjects = null;
            this.draggingCamObjects = null;
            e.Effect = DragDropEffects.None;
        }

        private void configTree_DragLeave(object sender, EventArgs e)
        {
            if (this.bConfigTreeDisabled) { return; }
            this.DropNode = null;
            this.draggingUserObjects = null;
            this.draggingCamObjects = null;
        }

        /// <summary>
        /// Recomputes DropNode on every hover update from the node under the cursor. Only cell hits
        /// count here, whereas MouseDown also accepts rows.
        /// </summary>
        private void configTree_CalcNodeDragImageIndex(object sender, CalcNodeDragImageIndexEventArgs e)
        {
            if (this.bConfigTreeDisabled) { return; }
            bool isuser = this.draggingUserObjects != null && this.draggingUserObjects.Count > 0;
            bool isCam = this.draggingCamObjects != null && this.draggingCamObjects.Count > 0;
            this.DropNode = null;

            if (isuser || isCam)
            {
                // Drag coordinates arrive in screen space and are converted to tree client
                // coordinates before hit-testing.
                TreeListHitInfo ti = this.configTree.CalcHitInfo(this.configTree.PointToClient(new Point(e.DragArgs.X, e.DragArgs.Y)));
                if (ti != null && ti.HitInfoType == HitInfoType.Cell && ti.HitTest != null)
                {
                    if (isuser)
                    {
                        UserViewModel vm = this.configTree.GetDataRecordByNode(ti.HitTest.Node) as UserViewModel;
                        // The XOR requires the target to differ from the dragged items in group
                        // status, so users drop onto groups and groups onto users. The target must
                        // also be local, or a mapped domain user that is not a group. Example:
                        // local users over a local group give true ^ false = true, and the add
                        // image is shown.
                        if (vm != null && vm.IsUserGroup ^ this.draggingUserObjects[0].IsUserGroup &&
                            (!vm.IsDomainObject || (!vm.IsUserGroup && vm.IsMapped)))
                        {
                            this.DropNode = ti.HitTest.Node;
                            e.ImageIndex = this.addDragImageIndex;
                            return;
                        }
                    }
                    else if (isCam)
                    {
                        CameraConfigViewModel vm = this.configTree.GetDataRecordByNode(ti.HitTest.Node) as CameraConfigViewModel;
                        // A camera target sets DropNode but falls through to an image index of -1,
                        // so no add image is shown for it.
                        if (vm != null)
                        {
                            this.DropNode = ti.HitTest.Node;
                        }
                    }
                }
            }

            e.ImageIndex = -1;
        }

        #endregion
    }
}
