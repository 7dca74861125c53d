/*
 * Supports the server configuration view's storage copying, camera insertion, close check and
 * apply work. ApplyCurrentConfiguration opens a modal apply form and runs
 * DoApplyCurrentConfiguration on a task. That task saves every camera view model, removes cameras
 * flagged for removal, writes each settings section into serverConfiguration, then calls
 * PrepareApply and ApplyConfigToServer. DoApplyCurrentConfigurationFinished closes the form on a
 * fault or cancel. The camera dictionary is read only under camConfigCollectionLock, PrepareApply
 * replaces the shared ccManagementMonitor on each apply, and iIsApplyingConfig is claimed with
 * Interlocked so only one immediate apply runs at a time.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel;
using System.ServiceModel.Description;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Controls.ServerConfig;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes.Operations;
using System.Xml.Serialization;
using System.Reflection;


#endregion

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public partial class ServerConfigViewmodel : BaseBindingObject, TreeList.IVirtualTreeListData
        , CameraConfig.IOnvifLoaderMonitor, IProgress
    {
        #region methods

        #region Storage
        /// <summary>
        /// Yields the selected camera node's settings source as T, but only when the node has a
        /// control with a data context. IsAssignableFrom is checked on the source's runtime type,
        /// so a subclass of T also matches. Any other case gives default(T) and false.
        /// </summary>
        bool GetSelectedCameraConfigSource<T>(out T source)
            where T : BaseCameraSource
        {
            CameraConfigTreeNode node = SelectedTreeNode as CameraConfigTreeNode;
            if (node != null)
            {
                CameraSettingsControl control = null;
                if (node.TryGetControl(out control))
                {
                    if (control.DataContext != null && typeof(T).IsAssignableFrom(control.DataContext.CamSettingsSource.GetType()))
                    {
                        source = (T)control.DataContext.CamSettingsSource;
                        return true;
                    }
                }
            }
            source = default(T);
            return false;
        }

        /// <summary>
        /// True only when the selected node is a CameraConfigTreeNode whose CameraVm is non-null; a
        /// node without a view model still sets vm to null.
        /// </summary>
        bool GetSelectedCamera(out CameraConfigViewModel vm)
        {
            CameraConfigTreeNode node = SelectedTreeNode as CameraConfigTreeNode;
            if (node != null)
            {
                vm = node.CameraVm;
                return vm != null;
            }

            vm = null;
            return false;
        }

        /// <summary>
        /// True only when every link exists: a camera node, its control, the control's data context
        /// and a category control that hosts a PTZConfigControl. Any missing link gives false.
        /// </summary>
        public bool PtzCategoryIsSelected()
        {
            CameraConfigTreeNode node = SelectedTreeNode as CameraConfigTreeNode;
            if (node != null)
            {
                CameraSettingsControl control = null;
                if (node.TryGetControl(out control))
                {
                    if (control.DataContext != null)
                    {
                        CamConfigCategoryControl category = control.DataContext.CamSettingsControl as CamConfigCategoryControl;
                        if (category != null)
                        {
                            return category.IsOfControlType<qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.PTZ.PTZConfigControl>();
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the selected camera's storage configuration onto the other cameras after the user
        /// confirms. A missing selection or a busy collection lock throws instead of doing a
        /// partial copy.
        /// </summary>
        public void ApplyStorageToCams()
        {
            if (DialogForm.ShowYesNo(Program.Base, Properties.Resources.StorageConfig_ApplyToAllCamsWarning) != ExtendedDialogResult.Yes)
            {
                return;
            }

            CameraConfigViewModel vm;
            if (!GetSelectedCamera(out vm))
            {
                throw new Exception("Current selected camera configuration not retrieved");
            }

            // The lock attempt does not wait here: when LockAcquired is false it throws, so the
            // dictionary is never enumerated while another holder has it.
            using (Locker nbCCaccessLock = Locker.AcquireLock(camConfigCollectionLock))
            {
                if (!nbCCaccessLock.LockAcquired)
                {
                    throw new Exception("camera configuration is loading, please retry later");
                }

                if (cameraConfigurationCollection != null)
                {
                    foreach (var keyValuePair in cameraConfigurationCollection)
                    {
                        // The source camera is skipped by id. Disabled cameras, cameras without a
                        // storage config and cameras whose storage is read-only keep their own
                        // settings.
                        if ((vm.CamConfigVmId != keyValuePair.Key) && keyValuePair.Value.IsEnabled && keyValuePair.Value.StorageConfig != null && !keyValuePair.Value.StorageConfig.ConfigReadOnly)
                        {
                            // CreateOrGetStorageConfig is called for each target, so a selected
                            // camera that had no storage config gains one before the first copy.
                            keyValuePair.Value.CopyStorage(vm.CreateOrGetStorageConfig());
                        }
                    }
                }
            }
        }
        #endregion

        #region Add new cameras

        /// <summary>
        /// Wraps the cameras as virtual tree nodes and inserts them ahead of beforeCam under the
        /// camera root. A null list changes nothing.
        /// </summary>
        public void InsertCamsBefore(List<CameraConfigViewModel> cams, CameraConfigViewModel beforeCam)
        {
            if (cams == null)
            {
                return;
            }

            List<TreeList.IVirtualTreeListData> nodes = new List<TreeList.IVirtualTreeListData>();
            foreach (CameraConfigViewModel newCam in cams)
            {
                nodes.Add(newCam);
            }

            // The |= keeps the flag set once any insertion reports a change. A later insertion
            // that changes nothing cannot clear the order rewrite that DoApplyCurrentConfiguration
            // performs.
            bCamOrderChanged |= CamConfigRootNode.InsertNodesBefore(nodes, beforeCam);
        }

        /// <summary>
        /// Closing is allowed without a prompt while applying, without a config session, when live
        /// configuration is off, or when the user may not configure cameras. A busy camera lock
        /// shows a message and refuses to close. In every other case the method ends with true.
        /// </summary>
        public bool CanCloseServerConfig()
        {
            if (IsApplying || !HasConfigSession || !AllowLiveServerConfiguration
                    || ((userMgmtVm != null) && !userMgmtVm.CanConfigureCameras))
            {
                return true;
            }

            // A reordered camera list counts as a pending change even when no camera view model
            // reports one.
            bool bChanges = bCamOrderChanged;

            using (Locker nbCCaccessLock = Locker.AcquireLock(camConfigCollectionLock))
            {
                if (!nbCCaccessLock.LockAcquired)
                {
                    DialogForm.ShowMessage(Program.Base, Properties.Resources.ServerConfiguration_NoCloseBusyCams);
                    return false;
                }

                if (cameraConfigurationCollection != null)
                {
                    foreach (KeyValuePair<Guid, CameraConfigViewModel> keyValuePair in cameraConfigurationCollection)
                    {
                        CameraConfigViewModel camVm = keyValuePair.Value;
                        // A newly added camera counts as a change even without edits; the loop
                        // stops at the first camera found.
                        if (camVm.HasPendingChanges || camVm.CameraIsAdded)
                        {
                            bChanges = true;
                            break;
                        }
                    }
                }
            }

            // Sections are checked in this fixed order only while no change has been found, and
            // null sections are skipped. For example, with no general or PDA changes but an SNMP
            // change, the SNMP check sets bChanges and the RTSP, live priority, PTP and global
            // camera checks are skipped.
            if (!bChanges && generalSettingsVm != null)
            {
                bChanges = generalSettingsVm.HasPendingChanges;
            }
            if (!bChanges && pdaCommVm != null)
            {
                bChanges = pdaCommVm.HasPendingChanges;
            }
            if (!bChanges && snmpServerVm != null)
            {
                bChanges = snmpServerVm.HasPendingChanges;
            }
            if (!bChanges && rtspServerVm != null)
            {
                bChanges = rtspServerVm.HasPendingChanges;
            }
            if (!bChanges && livePriorityVm != null)
            {
                bChanges = livePriorityVm.HasPendingChanges;
            }
            if (!bChanges && ptpVm != null)
            {
                bChanges = ptpVm.HasPendingChanges;
            }
            if (!bChanges && globalCameraVm != null)
            {
                bChanges = globalCameraVm.HasPendingChanges;
            }

            if (!bChanges)
            {
                return true;
            }

            // ApplyCurrentConfiguration blocks on its modal form, so closing continues only after
            // that apply ends. Answering No discards nothing here and still lets the view close.
            if (DialogForm.ShowYesNo(Program.Base, Properties.Resources.ServerConfiguration_PendingChanges) == ExtendedDialogResult.Yes)
            {
                ApplyCurrentConfiguration();
            }
            return true;
        }

        /// <summary>
        /// Validates a wizard camera, then either sends the configuration to the server or finishes
        /// locally. A null view model throws, and cancellation is checked between stages. The
        /// returned monitor is the one PrepareApply has just recreated.
        /// </summary>
        public ICCManagementMonitor AddNewCamera(CameraConfigViewModel newCamVm, CancellationToken ct)
        {
            if (newCamVm == null)
            {
                throw new Exception("Unreferenced CameraConfigViewModel passed");
            }
            ct.ThrowIfCancellationRequested();
            newCamVm.SetApplyDescription(Properties.Resources.CameraConfigurationWizard_Finish_Validating);

            applyMessageTree.Clear();
            bool configIsValid = false;
            string[] applyError = null;
            ValidationMessageTreeNode validationMessageRoot = null;
            // Passing false skips the iIsApplyingConfig claim, so the call always returns true and
            // its result is not needed. The camera view model serves as the visualizer, which
            // ValidateConfig then receives as the camera to check.
            PrepareApply(newCamVm, false, out configIsValid, out applyError, out validationMessageRoot);
            // Invalid with no error list: the monitor gets no feedback and its wait handle is set,
            // so anyone waiting on it is released at once.
            if (!configIsValid && applyError == null)
            {
                ccManagementMonitor.Feedback = null;
                ccManagementMonitor.WaitHandle.Set();
                return ccManagementMonitor;
            }

            ct.ThrowIfCancellationRequested();
            // Invalid with errors: the feedback and error texts go on the monitor, and each error
            // is listed under the validation node. The wait handle is not set on this path.
            if (!configIsValid)
            {
                ccManagementMonitor.Feedback = Properties.Resources.CameraConfigurationWizard_Finish_NotValid;
                ccManagementMonitor.ValidationErrors = applyError;
                foreach (string appErr in applyError)
                {
                    applyMessageTree.AddChild(validationMessageRoot, appErr, true);
                }
                return ccManagementMonitor;
            }

            ct.ThrowIfCancellationRequested();

            //add the camera to the signal assignment list
            if (newCamVm.WizardCommand != CustomWizardCommand.Cancel)
            {
                // The camera joins the signal assignment list and the RTSP streaming list only
                // when the wizard was not cancelled.
                pdaCommVm.SignalAssignments.SafeAdd(newCamVm);
            }

            //Update RTSP Server's All Streaming List
            if (newCamVm.WizardCommand != CustomWizardCommand.Cancel)
            {
                rtspServerVm.SafeAdd(newCamVm);
            }

            // Only FinishWithApply sends the config to the server. Any other non-cancel command finishes
            // locally, marks the monitor as wizard-applied and selects the new camera.
            if (newCamVm.WizardCommand == CustomWizardCommand.FinishWithApply)
            {
                newCamVm.SetApplyDescription(Properties.Resources.CameraConfigurationWizard_Finish_Applying);
                ApplyConfigToServer(ccManagementMonitor);
            }
            else
            {
                ccManagementMonitor.IsAppliedFromWizard = true;
                // No server round trip happens on this path, so the finish handler is called
                // directly, with the monitor as sender.
                OnApplyConfigFinished(ccManagementMonitor, EventArgs.Empty);
                SetActiveSelectedNode(newCamVm, true, true);
            }

            // The live view tree is flagged for refresh on every path that passed validation,
            // including a cancelled wizard.
            RefreshLiveViewTree = true;
            return ccManagementMonitor;
        }

        #endregion

        #region apply

        /// <summary>
        /// The apply work runs on a task while this thread waits inside the form's modal loop. An
        /// Abort result rethrows the exception captured by the continuation, and OK re-resolves the
        /// selected node. The finally block always disposes the form and clears bApplyFormOpened.
        /// </summary>
        public void ApplyCurrentConfiguration()
        {
            ApplyConfigurationForm frm = null;
            try
            {
                frm = new ApplyConfigurationForm(this);

                // Storage deletion marks are cleared whenever the form closes, whatever the
                // result, so marks from one apply never carry into the next.
                frm.FormClosed += (sender, e)=>
                {
                    serverConfiguration.CamIdsMarkedForStorageDeletion.Clear();
                };
                bApplyFormOpened = true;
                // The finished flag, the message tree and the feedback text are reset before the
                // task starts, so the new apply begins from empty state.
                Interlocked.Exchange(ref iIsApplyingFinished, 0);
                applyMessageTree.Clear();
                RaiseIsApplyingSafe();
                ApplyFeedback = string.Empty;

                // The form is the task's state, so both the worker and the continuation reach it
                // through AsyncState. The continuation runs however the task ends.
                Task<bool>.Factory.StartNew(DoApplyCurrentConfiguration, frm)
                    .ContinueWith(DoApplyCurrentConfigurationFinished);

                // Blocks until the continuation calls CloseForm or the form closes itself.
                var formdialog = frm.ShowDialog();
                if (formdialog == DialogResult.Abort)
                {
                    if (frm.ApplyException != null)
                    {
                        // The rethrown exception is the inner exception of the faulted task, so
                        // the caller sees the original error rather than an AggregateException.
                        throw frm.ApplyException;
                    }
                }
                else if (formdialog == DialogResult.OK)
                {
                    //successfully applied,
                    //retrieve again the control linked to the selected tree node, as it might have been recreated
                    CameraConfigViewModel camVm = SelectedTreeNode as CameraConfigViewModel;
                    // The selected node can be the camera view model itself or a tree node
                    // wrapping it, so both forms are tried.
                    if (camVm==null)
                    {
                        camVm = ( SelectedTreeNode as CameraConfigTreeNode)?.CameraVm;
                    }
                    // A disposed view model means the apply removed that camera, so selection
                    // moves to the first configuration tree node.
                    if (camVm != null && camVm.IsDisposed)
                    {
                        SetActiveSelectedNode(treeConfiguration[0], true);

                    }
                    else
                    {
                        CameraConfigTreeNode node = SelectedTreeNode as CameraConfigTreeNode;
                        qualelia.CaptureCAM.Controls.ServerConfig.WizardPages.CameraSettingsControl control = null;

                        // The control is fetched again because the apply may have recreated it;
                        // the settings control then reloads through RefreshAfterApply.
                        if (node != null && node.TryGetControl(out control) )
                        {
                            ICameraConfig config = control.ConfigControl;
                            if (config != null)
                            {
                                config.RefreshAfterApply();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (frm != null)
                {
                    frm.Dispose();
                }
                bApplyFormOpened = false;
            }
        }

        /// <summary>
        /// Runs on a pool thread. The continuation reads the return value as "cancelled": true
        /// closes the form with Cancel, while false leaves it open for validation messages or the
        /// server apply to finish. Any exception faults the task, which aborts the form.
        /// </summary>
        bool DoApplyCurrentConfiguration(object state)
        {
            Thread.Sleep(500);

            ApplyConfigurationForm frm = (ApplyConfigurationForm)state;

            var checkChangesTreeNode = ApplyMessageToTree(Properties.Resources.ApplyForm_CheckChanges, null);

            bool bNew = false;

            //check camera swap:
            if (bCamOrderChanged)
            {
                bNew = true;
                VirtualTreeGetChildNodesInfo nodeInfo = new VirtualTreeGetChildNodesInfo(CamConfigRootNode);
                CamConfigRootNode.VirtualTreeGetChildNodes(nodeInfo);
                if ((nodeInfo != null) && (nodeInfo.Children != null))
                {
                    List<qualelia.CaptureCAM.CameraConfig> configs = new List<qualelia.CaptureCAM.CameraConfig>();
                    foreach (object element in nodeInfo.Children)
                    {
                        CameraConfigViewModel camVm = element as CameraConfigViewModel;
                        if (camVm != null)
                        {
                            configs.Add(camVm.CamConfig);
                        }
                    }
                    serverConfiguration.Cameras = configs;
                }
            }

            // Failing to get the lock throws, which faults the task and makes the continuation
            // close the form with Abort.
            using (Locker nbCCaccessLock = Locker.AcquireLock(camConfigCollectionLock))
            {
                if (!nbCCaccessLock.LockAcquired)
                {
                    throw new Exception("camCollectionLock is busy");
                }

                if (cameraConfigurationCollection != null)
                {
                    List<Guid> removalCollection = new List<Guid>();

                    foreach (KeyValuePair<Guid, CameraConfigViewModel> keyValuePair in cameraConfigurationCollection)
                    {
                        CameraConfigViewModel camVm = keyValuePair.Value;
                        if (camVm != null)
                        {
                            if (camVm.HasPendingChanges || camVm.CameraIsAdded)
                            {
                                bNew = true;
                            }

                            // Cameras pending removal are only collected here. Removing them from
                            // the dictionary while it is being enumerated would throw
                            // InvalidOperationException.
                            if (camVm.RequestToRemovePending)
                            {
                                RefreshLiveViewTree = true;
                                //remove the camera
                                bNew = true;
                                removalCollection.Add(keyValuePair.Key);
                            }
                            else
                            {
                                frm.SetProgressDescription(string.Format(Properties.Resources.ApplyForm_Saving, camVm.CameraName));
                                bool modified;
                                // A failed save throws and aborts the whole apply. A save that
                                // reports modified forces an apply even when no change was pending
                                // before.
                                bool bSaved = camVm.SaveSettings(out modified);

                                if (!bSaved)
                                {
                                    throw new Exception(string.Format("Unable to save settings for camera {0}", camVm.CameraName));
                                }
                                if (modified)
                                {
                                    bNew = true;    //something could changed the config, and we don't know
                                }
                            }
                        }
                    }

                    ServerConfigTreeNode parent = null;

                    // The parent node is looked up once, at the first removal. Each removed camera
                    // leaves the dictionary, the server camera list, the tree, the signal
                    // assignment list and the RTSP list, in that order. It gets a storage deletion
                    // mark when DeleteStorage is set, and is disposed last.
                    foreach (Guid removalCamGuid in removalCollection)
                    {
                        if (parent == null)
                        {
                            parent = this[ConfigTreeNodeTypes.CameraConfigRoot];
                        }
                        CameraConfigViewModel camVm = cameraConfigurationCollection[removalCamGuid];

                        cameraConfigurationCollection.Remove(removalCamGuid);
                        serverConfiguration.Cameras.Remove(camVm.CamConfig);
                        if (camVm.DeleteStorage)
                        {
                            serverConfiguration.CamIdsMarkedForStorageDeletion.Add(camVm.CameraId);
                        }

                        if (parent != null)
                        {
                            parent.UpdateChildNode(camVm, false);
                        }

                        pdaCommVm?.SignalAssignments?.Remove(camVm);
                        rtspServerVm?.Remove(camVm);
                        camVm.Dispose();
                    }

                }
            }

            bool bGeneralChanges  = (generalSettingsVm != null) && generalSettingsVm.HasPendingChanges;
            bool bPdaChanges      = (pdaCommVm != null) && pdaCommVm.HasPendingChanges;
            bool bSnmpChanges     = (snmpServerVm != null) && snmpServerVm.HasPendingChanges;
            bool bRtspChanges     = (rtspServerVm != null) && rtspServerVm.HasPendingChanges;
            bool bLiveViewChanges = (livePriorityVm != null) && livePriorityVm.HasPendingChanges;
            bool bPtpChanges      = (ptpVm != null) && ptpVm.HasPendingChanges;
            bool bCameraChanges   = (globalCameraVm != null) && globalCameraVm.HasPendingChanges;

            // With nothing changed and the configuration not cleared, the form asks whether to go
            // on. Going on sets EnforceValidation; declining returns true, which closes the form
            // as cancelled.
            if (!bNew && !bGeneralChanges && !bPdaChanges && !bSnmpChanges && !bRtspChanges && !bLiveViewChanges && !bPtpChanges && !bCameraChanges && !configIsCleared)
            {
                if (frm.ContinueWithNoPendingChanges())
                {
                    serverConfiguration.EnforceValidation = true;
                }
                else
                {
                    return true;
                }
            }

            // Each section view model writes into its own part of serverConfiguration. Only
            // serverConfiguration is null-checked, not the section view models.
            if (serverConfiguration != null)
            {
                generalSettingsVm.SaveSettings(serverConfiguration.GeneralSettings);
                pdaCommVm.SaveSettings(serverConfiguration.PdaComm);
                snmpServerVm.SaveSettings(serverConfiguration.Snmp);
                rtspServerVm.SaveSettings(serverConfiguration.RtspServerConfig);
                livePriorityVm.SaveSettings(serverConfiguration.LiveViewPriorities);
                ptpVm.SaveSettings(serverConfiguration.PTP);
                globalCameraVm.SaveSettings(serverConfiguration.GlobalCameraSettings);
            }


            frm.SetProgressDescription(Properties.Resources.ApplyForm_Validate);
            bool configIsValid = false;
            string[] applyError = null;
            ValidationMessageTreeNode validationMessageRoot = null;
            // This call claims iIsApplyingConfig; if another apply already holds it, the worker
            // throws and the form aborts.
            if (!PrepareApply(frm, true, out configIsValid, out applyError, out validationMessageRoot))
            {
                throw new Exception("Another apply process is busy");
            }

            // On invalid config the errors are listed under the validation node and the apply is
            // ended through OnApplyConfigFinished. The result is true only when there is no error
            // list, which closes the form; with errors it stays open showing them.
            if (!configIsValid)
            {
                if (applyError != null)
                {
                    SetApplyFeedback(Properties.Resources.CameraConfiguration_ApplyValidationError, true);
                    foreach (string id in applyError)
                    {
                        applyMessageTree.AddChild(validationMessageRoot, id, true);
                    }
                }
                OnApplyConfigFinished(this, EventArgs.Empty);
                return applyError == null;
            }

            // After the send, non-empty monitor feedback is shown as an error, otherwise an
            // applying status. Returning false keeps the form open while the monitor's
            // ApplyConfigFinished subscription reports the end.
            ApplyConfigToServer(ccManagementMonitor);

            if (!string.IsNullOrEmpty(ccManagementMonitor.Feedback))
            {
                SetApplyFeedback(ccManagementMonitor.Feedback, true);
            }else
            {
                SetApplyFeedback(Properties.Resources.CameraConfiguration_Applying, false);
            }

            return false;
        }

        /// <summary>
        /// A fault stores the inner exception on the form and closes it with Abort. A cancelled
        /// task or a true result closes it with Cancel, and a false result leaves it open.
        /// </summary>
        void DoApplyCurrentConfigurationFinished(Task<bool> applyTask)
        {
            ApplyConfigurationForm frm = (ApplyConfigurationForm)applyTask.AsyncState;

            if (applyTask.IsFaulted)
            {
                if (applyTask.Exception != null)
                {
                    frm.ApplyException = applyTask.Exception.InnerException;
                }
                frm.CloseForm(DialogResult.Abort);

                // iIsApplyingConfig is 1 only if PrepareApply claimed it, so a fault before
                // validation skips the finish handler.
                if (iIsApplyingConfig == 1)
                {
                    OnApplyConfigFinished(this, EventArgs.Empty);
                }
                return;
            }

            bool bIsCancelled = applyTask.IsCanceled;
            if (!bIsCancelled)
            {
                bIsCancelled = applyTask.Result;
            }

            if (bIsCancelled)
            {
                frm.CloseForm(DialogResult.Cancel);
                return;
            }
        }

        /// <summary>
        /// Routes the feedback through serverConfigControl's SafeInvoke. isDisposing is checked
        /// both before and after raising the reference count, so disposal that starts in between
        /// still stops the call. When SafeInvoke reports it executed, the nested call handled the
        /// update; otherwise, or with no control, the properties are set on the current thread.
        /// </summary>
        private void SetApplyFeedback(string feedback, bool isError)
        {
            if (isDisposing)
            {
                return;
            }

            Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                if (isDisposing)
                {
                    return;
                }

                IFormInvoker frm = serverConfigControl;

                if (frm != null)
                {
                    bool executed = false;
                    frm.SafeInvoke(new Action<string, bool>(SetApplyFeedback), out executed, feedback, isError);

                    if (executed)
                    {
                        return;
                    }
                }
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }

            ApplyFeedback = feedback;
            ApplyFeedbackIsError = isError;
        }

        /// <summary>
        /// Starts one apply round. With bWithImmediateApply it claims iIsApplyingConfig atomically
        /// and returns false, leaving the outputs at defaults, if another round holds it. It then
        /// replaces the old monitor with one tied to the visualizer, disables CanApplyConfiguration
        /// and validates. It returns true whenever it got past the claim, valid or not.
        /// </summary>
        bool PrepareApply(ICCVisualManagementMonitor applyVisualizer, bool bWithImmediateApply, out bool configIsValid, out string[] applyError, out ValidationMessageTreeNode validationMessageRoot)
        {
            configIsValid = false;
            applyError = null;
            validationMessageRoot = null;

            if (bWithImmediateApply && Interlocked.Exchange(ref iIsApplyingConfig, 1) != 0)
            {
                //another apply process is already busy
                return false;
            }

            RaiseIsApplyingSafe();

            DisposeMonitor();

            ccManagementMonitor = new ServerManagementMonitor(applyVisualizer);
            ccManagementMonitor.ApplyConfigFinished += OnApplyConfigFinished;

            SetBindingPropSafe((bool bCanApply) => { CanApplyConfiguration = bCanApply; }, false);

            validationMessageRoot = ApplyMessageToTree(Properties.Resources.ApplyForm_Validate, null);
            // The cast gives null when the visualizer is the apply form and the wizard camera when
            // called from AddNewCamera.
            configIsValid = ValidateConfig(applyVisualizer as CameraConfigViewModel, validationMessageRoot, out applyError);

            return true;
        }

        #endregion

        #endregion
    }
}
