/*
 * Carries out the user actions of the server configuration screen: closing out a camera apply,
 * filling the apply message tree, user management, ONVIF and PTZ camera commands, launching
 * external GigE tools around stopping and restarting a local encoder process, and loading the
 * general settings page. Many methods first pass themselves, with the same arguments, to
 * serverConfigControl as an IFormInvoker and return when it reports the call finished. Otherwise
 * they run their body in the calling thread, except that with no control attached some do nothing.
 * Use of serverConfigControl is bracketed by increments and decrements of iViewControlRefCount,
 * and isDisposing stops work once disposal begins. The apply message tree is changed only under
 * validationLock, and the camera view models only under camConfigCollectionLock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using qualelia.Capture.GigE;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Controls.ServerConfig;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    [Obfuscation]
    public partial class ServerConfigViewmodel : BaseBindingObject, TreeList.IVirtualTreeListData, CameraConfig.IOnvifLoaderMonitor, IProgress
    {
        #region Wizard pages

        /// <summary>
        /// Closes out an apply. When applied is true it clears the pending-change flags of the
        /// service view models and the cameras. In every case it turns each camera's IsNewCamera
        /// into CameraIsAdded and then refreshes the config tree once. The call is first passed to
        /// the invoker, and the reset below runs only when the invoker does not report the call as
        /// finished.
        /// </summary>
        private void InformCamerasApplyFinishedSafe(bool applied)
        {
            // Returns at once during disposal, so no flags are reset on view models that are being
            // torn down.
            if (isDisposing)
                return;

            // The count is raised for as long as serverConfigControl is used and lowered in
            // finally, so it is restored even if SafeInvoke throws.
            Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                // Checked again after the increment, so a disposal that began between the first
                // check and the increment is still seen.
                if (isDisposing)
                    return;

                IFormInvoker invoker = serverConfigControl;
                if (invoker != null)
                {
                    bool tcFinished;
                    // Re-enters this same method through the invoker with the same applied value;
                    // when tcFinished is true the work was done there and this call stops.
                    invoker.SafeInvoke(new Action<bool>(InformCamerasApplyFinishedSafe), out tcFinished, applied);
                    if (tcFinished)
                        return;
                }
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }

            #region reset has pending changes flags
            // Only a successful apply clears pending changes; with applied false the service view
            // models keep their flags.
            if (applied)
            {
                if (generalSettingsVm != null)
                    generalSettingsVm.HasPendingChanges = false;

                if (pdaCommVm != null)
                    pdaCommVm.HasPendingChanges = false;

                if (snmpServerVm != null)
                    snmpServerVm.HasPendingChanges = false;

                if (rtspServerVm != null)
                    rtspServerVm.HasPendingChanges = false;

                if (livePriorityVm != null)
                    livePriorityVm.HasPendingChanges = false;

                if (ptpVm != null)
                    ptpVm.HasPendingChanges = false;

                if (globalCameraVm != null)
                    globalCameraVm.HasPendingChanges = false;
            }

            // Reset whether or not the apply succeeded, and before the lock is taken, so it still
            // happens when the lock below cannot be obtained.
            configIsCleared = false;
            using (Locker locker = Locker.AcquireLock(camConfigCollectionLock))
            {
                // If the lock is not obtained, the camera flags stay as they were and the tree is
                // not refreshed.
                if (!locker.LockAcquired)
                    return;

                if (cameraConfigurationCollection != null)
                {
                    //First disable node-updates and then reset HasPendingChanges
                    bSuppressUpdateConfigTree = true;
                    try
                    {
                        // Order per camera matters. With applied true, a new camera first gets
                        // CameraIsAdded false and then, because IsNewCamera is still true, gets
                        // CameraIsAdded true. After the loop CameraIsAdded is true exactly for the
                        // cameras that were new. With applied false only the IsNewCamera
                        // conversion happens.
                        foreach (CameraConfigViewModel vm in cameraConfigurationCollection.Values)
                        {
                            if (vm != null)
                            {
                                if (applied)
                                {
                                    vm.HasPendingChanges = false;
                                    vm.CameraIsAdded = false; //turn off ADD/DELETE buttons of all cameras
                                }
                                if (vm.IsNewCamera)
                                {
                                    vm.IsNewCamera = false;
                                    vm.CameraIsAdded = true;  //is 'remembered' when looking at another wizard page, so nobody works with 'old' IsNewCamera values
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Cleared in finally, so a throwing setter cannot leave tree updates
                        // switched off. The single UpdateConfigTree(false) replaces the per-camera
                        // refreshes that were suppressed.
                        bSuppressUpdateConfigTree = false;
                        UpdateConfigTree(false); //since we suppressed node-updates, refresh tree now
                    }
                }
            }
            #endregion reset has pending changes flags

        }

        /// <summary>
        /// Load the validation data into a <c>ValidationMessageTreeNode</c> and add it to the correct parent.
        /// </summary>
        /// <param name="message">Validation result</param>
        /// <param name="parent">Optional parent to add this node to. When NULL it will be added to the root node.</param>
        /// <param name="isError">Indicate if the message represents an error</param>
        /// <returns>The created <c>ValidationMessageTreeNode</c></returns>
        public ValidationMessageTreeNode ApplyMessageToTree(string message, ValidationMessageTreeNode parent, bool isError = false)
        {
            // Null or empty text creates no node and yields null. A null result passed back in as
            // parent makes the next message a root node.
            if (string.IsNullOrEmpty(message))
                return null;

            using (Locker locker = Locker.AcquireLock(validationLock))
            {
                // A failed lock also yields null, which the caller cannot tell apart from the
                // empty-message case.
                if (!locker.LockAcquired)
                    return null;

                //The rootnode will be needed.
                if (parent == null)
                {
                    //We will return this if we need to create the root node.
                    return applyMessageTree.AddRoot(message, isError);
                }

                return applyMessageTree.AddChild(parent, message, isError);
            }
        }


        /// <summary>
        /// Add a collection of <c>ValidationMessages</c> to the treeview.
        /// </summary>
        /// <param name="messages">Collection of validation messages</param>
        public void ApplyMessageToTree(ValidationMessage[] messages)
        {
            // A null array is ignored without touching the tree.
            if (messages == null)
                return;

            using (Locker locker = Locker.AcquireLock(validationLock))
            {
                if (!locker.LockAcquired)
                    return;

                // The whole array is added in one locked step, so other tree changes made under
                // validationLock cannot interleave with it.
                applyMessageTree.AddValidationMessages(messages);
            }
        }


        /// <summary>
        /// Apply finished, so we set the status of all nodes to done when not in error or on pending state when encountered an error.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isError"></param>
        public void HandleApplyCameraFinished(string id, bool isError)
        {
            using (Locker locker = Locker.AcquireLock(validationLock))
            {
                if (!locker.LockAcquired)
                    return;

                // Forwards the id and error state to the tree. When the lock cannot be obtained,
                // the status update is dropped silently.
                applyMessageTree.OnNodeValidationFinished(id, isError);
            }
        }

        #endregion Wizard pages

        #region helper methods
        /// <summary>
        /// Runs method with args through the invoker when serverConfigControl is present. If there
        /// is no control, or the invoker does not report the call finished, method runs on the
        /// calling thread via DynamicInvoke, which wraps any exception from method in a
        /// TargetInvocationException. During disposal nothing runs at all.
        /// </summary>
        public void SafeInvoke(Delegate method, params object[] args)
        {
            if (isDisposing)
                return;

            // Held only while serverConfigControl is in use; the direct DynamicInvoke below runs
            // after the count has been lowered again.
            Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                IFormInvoker invoker = serverConfigControl;
                if (invoker != null)
                {
                    bool tcFinished;
                    invoker.SafeInvoke(method, out tcFinished, args);
                    if (tcFinished)
                        return;
                }
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }

            //apparently no TC2D present --> tc2DLayoutControl disposed
            //since this apply has been initiated -> the TC2D must be closed but not yet disposed
            //so it is save to call the method here directly in this thread
            method.DynamicInvoke(args);
        }
        /// <summary>
        /// Same flow as SafeInvoke but returns a value. It gives defaultValue during disposal, the
        /// invoker's result when the invoker reports finished, and otherwise the cast result of
        /// invoking method directly. Example: SafeInvokeFunc(false, f) during disposal returns
        /// false without calling f.
        /// </summary>
        public T SafeInvokeFunc<T>(T defaultValue, Delegate method, params object[] args)
        {
            if (isDisposing)
                return defaultValue;

            Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                IFormInvoker invoker = serverConfigControl;
                if (invoker != null)
                {
                    bool tcPresent, tcFinished;
                    // Only tcFinished decides whether result is returned; defaultValue is handed
                    // to the invoker as well.
                    T result = invoker.SafeInvoke<T>(defaultValue, method, out tcPresent, out tcFinished, args);
                    if (tcFinished)
                        return result;
                }
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }

            //apparently no TC2D present --> tc2DLayoutControl disposed
            //since this apply has been initiated -> the TC2D must be closed but not yet disposed
            //so it is save to call the method here directly in this thread
            return (T)method.DynamicInvoke(args);
        }

        /// <summary>
        /// Gives callers the control as an invoker and raises iViewControlRefCount only when the
        /// control is non-null. After a true result the caller must call ReleaseInvokerRef once;
        /// after false it must not, or the count drifts.
        /// </summary>
        public bool TryGetVisualInvoker(out IFormInvoker invoker)
        {
            invoker = serverConfigControl;
            if (invoker != null)
            {
                Interlocked.Increment(ref iViewControlRefCount);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Counterpart to a successful TryGetVisualInvoker; it lowers the count without any check.
        /// </summary>
        public void ReleaseInvokerRef()
        {
            Interlocked.Decrement(ref iViewControlRefCount);
        }

        /// <summary>
        /// The owner window for dialogs is the config control itself, and it is null when no
        /// control is attached.
        /// </summary>
        public IWin32Window ParentWindow
        {
            get { return serverConfigControl; }
        }

        #endregion helper methods

        #region user management

        /// <summary>
        /// Decides whether the user management page may be closed. Every path returns true, so the
        /// effect is to offer saving pending permission changes and then wait for any apply to end.
        /// </summary>
        public bool CanCloseUserManagement()
        {
            if (userMgmtVm == null || !userMgmtVm.CanDoUserManagement)
                return true;

            // If the user answers No, the pending changes are not saved, yet the close still goes
            // ahead after the wait below.
            if (userMgmtVm.HasPendingChanges)
            {
                //user needs to apply or discard changes
                if (DialogForm.ShowYesNo(Program.Base,
                    Resources.UserManagement_PendingUserMgmt, true) == ExtendedDialogResult.Yes)
                {
                    userMgmtVm.SavePendingPermissions(null);
                }
            }

            // Waits for any apply in progress; this runs whether or not anything was saved.
            userMgmtVm.WaitForApplyFinished();
            return true;
        }

        /// <summary>
        /// Reacts to login and enablement changes of user management. It refreshes the config tree
        /// as needed and raises UserManagementChanged with the current enabled flag and logged-in
        /// user.
        /// </summary>
        private void userMgmtVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LoggedInUser")
            {
                // SetTreeAccessibility always returns true, so the tree is refreshed on every
                // login change; ShowConfigNodes only decides IsEditMode.
                if (SetTreeAccessibility(userMgmtVm.ShowConfigNodes))
                    UpdateConfigTree(true);
                // InitSession is not called here while iIsInitializing is non-zero.
                if (iIsInitializing == 0)
                    InitSession(true); // init session after login, when user mgmt is enabled
                UserManagementChanged?.Invoke(userMgmtVm.UserMgmtIsEnabled, userMgmtVm.LoggedInUser);
            }
            else if (e.PropertyName == "UserMgmtIsEnabled")
            {
                // Turning user management on changes nothing here besides the event; turning it
                // off puts the tree into edit mode and refreshes it.
                if (!userMgmtVm.UserMgmtIsEnabled)
                {
                    if (SetTreeAccessibility(true)) // when user mgmt is turned off, always show configuration tree
                        UpdateConfigTree(true);
                }
                UserManagementChanged?.Invoke(userMgmtVm.UserMgmtIsEnabled, userMgmtVm.LoggedInUser);
            }
        }


        /// <summary>
        /// Show the configuration tree nodes and set the edit mode
        /// </summary>
        /// <param name="bIsEnabled"></param>
        /// <returns></returns>
        private bool SetTreeAccessibility(bool bIsEnabled)
        {
            // All three roots are shown whatever bIsEnabled is. Only IsEditMode follows the
            // argument, and the constant true result makes callers refresh the tree each time.
            this[ConfigTreeNodeTypes.ServiceRoot].ShowNode = true;
            this[ConfigTreeNodeTypes.CameraConfigRoot].ShowNode = true;
            this[ConfigTreeNodeTypes.SACRoot].ShowNode = true;

            IsEditMode = bIsEnabled;
            return true;
        }

        public void RefreshUserManagement()
        {
            // Copied to a local, so the null check and the call use the same reference even if the
            // field is cleared in between.
            var control = serverConfigControl;
            control?.RefreshUserManagementControls();
        }

        #endregion

        #region ONVIF

        /// <summary>
        /// Opens the modal ONVIF configuration form for the selected ONVIF camera, with forProfiles
        /// passed to the view model. GetOnvifSettingsControl sits outside the try, so a wrong
        /// selection throws without being logged here. Errors inside are logged and rethrown, and
        /// the form and view model are disposed in every case, form first.
        /// </summary>
        public void StartOnvifManagement(bool forProfiles)
        {
            var settings = GetOnvifSettingsControl();
            OnvifConfigViewModel vm = null;
            OnvifConfigurationForm form = null;
            try
            {
                vm = new OnvifConfigViewModel(settings.DataContext, forProfiles);
                form = new OnvifConfigurationForm(vm);
                // ShowDialog blocks until the form closes, so the disposal in finally happens only
                // after the user is done.
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerConfigViewModel StartOnvifManagement Camera {0} (ID {1})",
                    settings.DataContext.CameraName, settings.DataContext.CameraId);
                throw;
            }
            finally
            {
                form?.Dispose();
                vm?.Dispose();
            }
        }


        /// <summary>
        /// Restarts loading of the selected ONVIF camera's device information and blocks until
        /// WaitForDeviceReady returns. A source that is not an OnvifSource throws a plain
        /// Exception.
        /// </summary>
        public void ReloadOnvif()
        {
            var settings = GetOnvifSettingsControl();
            //get the settings source of type OnvifSource
            OnvifSource onvifsource = settings.DataContext.CamSettingsSource as OnvifSource;
            if (onvifsource == null)
                throw new Exception();

            //aync start the loading process again
            onvifsource.UpdateDeviceInfoAsync();

            //wait till the source is finished loading it's capabilities
            // logs warning event in case of timeout
            onvifsource.WaitForDeviceReady(settings.DataContext.CameraName);
        }

        /// <summary>
        /// Returns the settings control of the selected tree node only when its camera type is
        /// ONVIF; every other case throws. typeName collects the reason text rather than only a
        /// type name. Example: a selected camera node whose CamType is another type puts
        /// CamType.ToString() into the message, while a node that is not a camera node gives
        /// "Selected treeitem is not CameraConfigTreeNode".
        /// </summary>
        private CameraSettingsControl GetOnvifSettingsControl()
        {
            //check if we have selected an onvif node in our tree
            CameraConfigTreeNode cameraNode = SelectedTreeNode as CameraConfigTreeNode;
            string typeName = string.Empty;
            if (cameraNode != null)
            {
                CameraSettingsControl settings;
                if (cameraNode.TryGetControl(out settings))
                {
                    if (settings.DataContext != null)
                    {
                        if (settings.DataContext.CamType != null)
                        {
                            if (settings.DataContext.CamType.Type == CameraType.ONVIF)
                                return settings;
                            typeName = settings.DataContext.CamType.ToString();
                        }
                        else
                            typeName = "CamType not set";
                    }
                    else
                        typeName = "DataContext not set";
                }
                else
                    typeName = "Selected treeitem is not CameraSettingsControl";
            }
            else
                typeName = "Selected treeitem is not CameraConfigTreeNode";

            // The message also shows the runtime type of the selected node, or NULL when nothing
            // is selected.
            throw new Exception($"Could not load ONVIF configuration for currently selected treeitem"
                + $"\r\n\tSelectedTreeNodeType : {(SelectedTreeNode != null ? SelectedTreeNode.GetType().ToString() : "NULL")}"
                + $"\r\n\tCamType : {typeName}");
        }

        /// <summary>
        /// Reboot the selected Axis camera after confirmation.
        /// </summary>
        /// <returns></returns>
        public bool RestartCamera()
        {
            // Returns true whenever an AxisSource is selected, whether the user confirms, declines
            // or the restart fails. It returns false when no Axis camera is selected or when an
            // exception escapes and is logged.
            try
            {
                AxisSource ourCamera;
                if (this.GetSelectedCameraConfigSource(out ourCamera))
                {
                    string cameraName;
                    // Falls back to the model name for the confirmation text when no camera name
                    // is available.
                    if (!ourCamera.TryGetName(out cameraName))
                        cameraName = ourCamera.Model;

                    if (DialogForm.ShowYesNo(Program.Base,
                        string.Format(Resources.AxisConfiguration_RebootCamera, cameraName, ourCamera.Address.HostName)) == ExtendedDialogResult.Yes)
                    {
                        var control = serverConfigControl;
                        // The wait indication starts before the reboot request and is stopped in
                        // finally, on failure as well.
                        control?.StartWaitForRestartCamera();
                        try
                        {
                            CameraConfigViewModel vm = ourCamera.CamConfigVm;
                            if (vm != null)
                            {
                                // IsRebooting is set before the restart request, and the property
                                // change is raised so bindings re-read
                                // CameraIsNotRebootingPropName.
                                vm.IsRebooting = true;
                                RaisePropertyChanged(CameraIsNotRebootingPropName);

                                string error = null;
                                // On failure the flag is cleared and the property change raised
                                // again via RestartCameraFinished. Then the error is shown, the
                                // camera is marked as error and, when its settings control holds a
                                // BaseCameraAccessControl, a new login is started. On success
                                // IsRebooting stays true here.
                                if (!ourCamera.RestartCamera(out error))
                                {
                                    vm.IsRebooting = false;
                                    RestartCameraFinished();
                                    DialogForm.ShowException(Program.Base, error);
                                    vm.IsErrorCamera = true;
                                    var camControl = vm.CamSettingsControl as CamConfigCategoryControl;
                                    if (camControl != null)
                                    {
                                        BaseCameraAccessControl cdac;
                                        if (camControl.TryGetControl(out cdac))
                                            cdac.StartLogin();
                                    }
                                }
                            }
                        }
                        finally
                        {
                            control?.StopWaitForm();
                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "ServerConfigViewmodel RestartCamera");
            }
            return false;
        }

        public void RestartCameraFinished()
        {
            // Raises the CameraIsNotRebootingPropName change through the invoker. With no control
            // attached it returns without raising anything, unlike SetCVBVersion, which then sets
            // its value directly.
            IFormInvoker invoker = serverConfigControl;
            if (invoker == null)
                return;

            bool tcFinished;
            invoker.SafeInvoke(new Action(RestartCameraFinished), out tcFinished);
            if (tcFinished)
                return;

            RaisePropertyChanged(CameraIsNotRebootingPropName);
        }

        #endregion ONVIF

        #region camera config

        public void OpenWebInterface()
        {
            // Opens the selected network camera's web interface; when no BaseNetworkSource is
            // selected this throws.
            BaseNetworkSource source;
            if (!this.GetSelectedCameraConfigSource(out source))
            {
                throw new Exception("no network camera was selected");
            }

            source.OpenWebInterface();
        }

        /// <summary>
        /// Check is stuff is installed and try to find the correct paths.
        /// </summary>
        /// <param name="data"> Root folder containing</param>
        public void SetMatroxPaths(GigeVisionSource.MilAssemblyData data)
        {
            // Both paths start null, so null data or any error clears the stored paths when they
            // are applied at the end.
            string assistantPath = null;
            string intellicamPath = null;

            if (data != null)
            {
                try
                {
                    //when CVB is installed -> locate CaptureAssistant and IntelliCam
                    //when GigE is installed -> locate GigeAssistant and Intelcam
                    string[] assistantList = new string[2];
                    string[] camList = new string[2];
                    // IsInstalled picks which pair of executable names to look for. Index 0 is the
                    // bare file name searched for anywhere, and index 1 is the expected relative
                    // location. Example: IsInstalled true and Directory C:\M first checks
                    // C:\M\Tools\CaptureAssistant.exe, then searches C:\M recursively for
                    // CaptureAssistant.exe.
                    if (data.IsInstalled)
                    {
                        assistantList[0] = "CaptureAssistant.exe";
                        assistantList[1] = @"Tools\CaptureAssistant.exe";
                        camList[0] = "Intellicam.exe";
                        camList[1] = @"Tools\Intellicam.exe";
                    }
                    else
                    {
                        assistantList[0] = "GigeAssistant.exe";
                        assistantList[1] = @"Tools\GigeAssistant.exe";
                        camList[0] = "Intelcam.exe";
                        camList[1] = @"Tools\Intelcam.exe";
                    }

                    assistantPath = GetMatroxAppPath(data.Directory, assistantList[0], assistantList[1]);
                    intellicamPath = GetMatroxAppPath(data.Directory, camList[0], camList[1]);
                }
                catch (Exception ex)
                {
                    Logging.HandleSilent(ex, "ServerConfigViewModel SetMatroxPaths Error when combining paths with root <<{0}>>",
                        data.Directory ?? "NULL");
                    assistantPath = null;
                    intellicamPath = null;
                }
            }

            // apply paths
            SetMatroxPaths(assistantPath, intellicamPath);
        }

        /// <summary>
        /// Looks for exeName first at directory combined with defaultLocation, then anywhere under
        /// directory, and returns null when neither finds it. Each step has its own try, so a
        /// failure in the first still lets the search run. A null directory makes both steps throw,
        /// and both failures are logged.
        /// </summary>
        private string GetMatroxAppPath(string directory, string exeName, string defaultLocation)
        {
            //Check if the exe is on the predefined location
            string fullPath = null;
            try
            {
                if (!string.IsNullOrEmpty(defaultLocation))
                {
                    fullPath = Path.Combine(directory, defaultLocation);
                    if (File.Exists(fullPath))
                        return fullPath;
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerConfigViewModel GetMatroxAppPath Error when combining <<{1}>> with root <<{0}>>",
                    directory ?? "NULL", defaultLocation ?? "NULL");
            }

            // Check if the exe is anywhere under the root -> worst case
            try
            {
                // The first entry returned is used; Directory.GetFiles gives no guaranteed order
                // when several copies exist.
                string[] exePaths = Directory.GetFiles(directory, exeName, SearchOption.AllDirectories);
                if (exePaths != null && exePaths.Length > 0)
                    return exePaths[0];
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerConfigViewModel GetMatroxAppPath Error when searching path for <<{1}>> with root <<{0}>>",
                    directory ?? "NULL", exeName ?? "NULL");
            }

            return null;
        }

        /// <summary>
        /// Stores both paths through the invoker, or directly when no control is attached. Any
        /// exception, including one from the invoker, is swallowed and not passed to the caller.
        /// </summary>
        private void SetMatroxPaths(string assistantPath, string intellicamPath)
        {
            try
            {
                IFormInvoker invoker = serverConfigControl;
                if (invoker != null)
                {
                    bool tcFinished;
                    invoker.SafeInvoke(new Action<string, string>(SetMatroxPaths), out tcFinished, assistantPath, intellicamPath);
                    if (tcFinished)
                        return;
                }

                GigEAssistantPath = assistantPath;
                GigEIntellicamPath = intellicamPath;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Same shape as SetMatroxPaths for the CVB version array, which is stored as given.
        /// </summary>
        public void SetCVBVersion(int[] cvbVersion)
        {
            try
            {
                IFormInvoker invoker = serverConfigControl;
                if (invoker != null)
                {
                    bool tcFinished;
                    invoker.SafeInvoke(new Action<int[]>(SetCVBVersion), out tcFinished, cvbVersion);
                    if (tcFinished)
                        return;
                }

                GigECVBVersion = cvbVersion;
            }
            catch (Exception)
            { }
        }

        public void LoadEBUSInstalled()
        {
            try
            {
                IFormInvoker invoker = serverConfigControl;
                if (invoker != null)
                {
                    bool tcFinished;
                    invoker.SafeInvoke(new Action(LoadEBUSInstalled), out tcFinished);
                    if (tcFinished)
                        return;
                }

                // The eBUS check runs inside the body, so it executes wherever the body executes
                // and not before the hand-off to the invoker.
                GigEeBUSInstalled = CebusGigECamSourceConfig.IsEBUSInstalled();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Starts the Intellicam tool only when the service is local, the path is known and the
        /// encoder was unloaded or not loaded. When the tool exits, OnIntelicamExit brings the
        /// encoder back.
        /// </summary>
        public void OpenMatroxIntellicam()
        {
            if (!CheckLocalHost())  // first check if service is running on localhost
                return;

            if (string.IsNullOrEmpty(GigEIntellicamPath))
                throw new Exception("GigEIntellicamPath not set");

            // Stop the liveview encoders otherwise the intelicam will not start
            if (!UnloadEncoder(true))
                return;

            // start the camera app
            Process p = Process.Start(this.GigEIntellicamPath);
            // Process.Exited is raised only when EnableRaisingEvents is true; the handler is
            // attached right after.
            p.EnableRaisingEvents = true;
            p.Exited += OnIntelicamExit;
        }

        /// <summary>
        /// Returns true when there is nothing to stop (channel closed or MIL not loaded), or when
        /// the user agreed and UnloadMIL succeeded. It returns false when the user declines, the
        /// unload reports failure or times out, or any other exception occurs. bForIntelliCam only
        /// picks the texts shown, and the client is disposed on every path.
        /// </summary>
        private bool UnloadEncoder(bool bForIntelliCam)
        {
            GigEClient client = null;
            try
            {
                client = new GigEClient(new EmptyGigeCallback());
                if (client.ChannelIsOpen && client.IsMILLoaded())
                {
                    if (DialogForm.ShowYesNo(Program.Base, bForIntelliCam ?  Resources.GigeVisionConfig_EncoderOpened_IntelliCam : Resources.GigeVisionConfig_EncoderOpened_CVB) == ExtendedDialogResult.Yes)
                    {
                        try
                        {
                            MILLoadReply result = client.UnloadMIL(false);
                            if (result.Success==false)
                            {
                                // The failure details come from result.ErrorMsg, wrapped in an
                                // Exception for the dialog.
                                DialogForm.ShowException(Program.Base, string.Format(Resources.GigeVisionConfig_EncoderStopFailed, (bForIntelliCam ? Resources.GigeVisionConfig_IntelliCam : Resources.GigeVisionConfig_CVB)), new Exception(result.ErrorMsg), "Encoder stop error details");
                                return false;
                            }
                        }
                        catch (TimeoutException te)
                        {
                            // TimeoutException is caught here so it gets the encoder-stop text;
                            // other exceptions reach the outer handler.
                            DialogForm.ShowException(Program.Base, string.Format(Resources.GigeVisionConfig_EncoderStopFailed, (bForIntelliCam ? Resources.GigeVisionConfig_IntelliCam : Resources.GigeVisionConfig_CVB)), te, "Encoder stop error details");
                            return false;
                        }
                    }
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.GigeVisionConfig_EncoderStopFailed, "ServerConfigViewModel UnloadEncoder closing GigEClient");
                return false;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Brings the encoder back after the external tool exits. If the client channel opens, MIL
        /// is reloaded asynchronously through it. If the channel does not open, every process named
        /// EncoderProcessName is killed and StartEncoder starts a fresh one. If creating the client
        /// throws, the error is shown and nothing is killed or started.
        /// </summary>
        private void OnIntelicamExit(object sender, EventArgs e)
        {
            // Now start the livecam encoder -> start if it is not running
            // Check if the app is running?
            bool encoderRunning = false;
            GigEClient client = null;
            try
            {
                client = new GigEClient(new EmptyGigeCallback());
                if (!client.ChannelIsOpen)
                {
                    // Set when the channel is not open, despite the variable's name.
                    encoderRunning = true;
                }
                else
                {
                    client.LoadMILAsync();
                }
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.GigeVisionConfig_EncoderReopenFailed, "ServerConfigViewmodel OnIntelicamExit");
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }

            if (encoderRunning)
            {
                // if it is running -> be nasty and kill it (crude but otherwise we get an annoying error message)
                Process[] eProc = Process.GetProcessesByName(EncoderProcessName);
                if (eProc != null && eProc.Length > 0)
                {
                    // One task per process kills it and waits up to 10000 ms for it to exit.
                    // Exceptions in a task are swallowed, so every task completes and the
                    // continuation runs. Example: two matching processes give two tasks, and
                    // StartEncoder runs once after both end.
                    Task[] closeAllEncoders = new Task[eProc.Length];
                    for (int i = 0; i < eProc.Length; i++)
                    {
                        closeAllEncoders[i] = Task.Factory.StartNew((state) =>
                        {
                            try
                            {
                                Process p = (Process)state;
                                p.Kill();
                                p.WaitForExit(10000);
                            }
                            catch (Exception)
                            { }
                        }, eProc[i]);
                    }
                    Task.Factory.ContinueWhenAll(closeAllEncoders, KillEncoderFinished);
                }
                else
                    KillEncoderFinished(null);
            }
        }

        /// <summary>
        /// Bridges ContinueWhenAll to StartEncoder; it is also called with null when no process was
        /// found.
        /// </summary>
        private void KillEncoderFinished(Task[] tasks)
        {
            StartEncoder();
        }

        /// <summary>
        /// Can be reached from a task continuation, so it first hands itself to the invoker. With
        /// no control attached, the encoder is not started at all.
        /// </summary>
        private void StartEncoder()
        {
            // We've killed the encoder process that was running right? Ehh right??? 
            // Let's try to reopen it.
            IFormInvoker invoker = serverConfigControl;
            if (invoker == null)
                return;

            bool tcFinished;
            invoker.SafeInvoke(new Action(StartEncoder), out tcFinished);
            if (tcFinished)
                return;

            try
            {
                string reg_path = null;
                string exe_path = null;
                // Evaluated left to right, so exe_path is assigned only after the install
                // directory was found and exists. Example: install directory D:\Enc and process
                // name Enc give D:\Enc\Enc.exe. Any missing piece becomes one Exception, shown
                // with the reopen-failed text.
                if (!RegistryHelper.GetEncoderInstallDir(ref reg_path)
                    || !Directory.Exists(reg_path)
                    || !File.Exists(exe_path = string.Format(@"{0}\{1}.exe", reg_path, EncoderProcessName)))
                {
                    throw new Exception("Encoder not installed or files not found");
                }

                Process.Start(exe_path);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.GigeVisionConfig_EncoderReopenFailed, "ServerConfigViewmodel OnIntelicamExit");
            }
        }

        /// <summary>
        /// Unlike OpenMatroxIntellicam, this leaves the encoder running and does not watch for the
        /// tool's exit.
        /// </summary>
        public void OpenMatroxCaptureAssistant()
        {
            if (!CheckLocalHost())  // first check if service is running on localhost
                return;

            if (string.IsNullOrEmpty(GigEAssistantPath))
                throw new Exception("GigEAssistantPath not set");

            // start the camera app
            Process.Start(this.GigEAssistantPath);
        }

        private bool CheckLocalHost()
        {
            // Shows the remote-service message and returns false when the service is not local.
            if (!IsLocalHost)
            {
                DialogForm.ShowMessage(Program.Base, Resources.GigeVisionConfig_MILRemote);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Retrieve the available list of cameras through a <c>CaptureWCFService</c> wcf service.
        /// You shouldn't execute this method on the UI thread.
        /// </summary>
        /// <exception cref="CommunicationException">If a communication error occurs.</exception>
        /// <exception cref="OperationCanceledException">If a cancelation was requested.</exception>
        /// <exception cref="TimeoutException">If the service<-> client communication times out.</exception>
        /// <returns>A list of available cameras.</returns>
        public List<GigECamera> GetGigECameras(int gigePortNr)
        {
            // A negative port and a zero port are reported as different causes with different
            // messages; only positive ports reach the client.
            if (gigePortNr < 0)
                throw new Exception(Resources.GigeVisionConfig_ServiceNotRunning);
            if (gigePortNr == 0)
                throw new Exception(Resources.GigeVisionConfig_EncoderNotRunning);

            GigEDiagClient client = null;
            try
            {
                client = new GigEDiagClient(ServerName, gigePortNr);
                return client.GetGigECams();
            }
            finally
            {
                // SafeClose runs in finally after a result and after an exception; an exception
                // still propagates to the caller.
                if (client != null)
                {
                    client.SafeClose();
                }
            }
        }

        /// <summary>
        /// Requires a local service and an unloaded encoder, and uses the CVB texts in the prompt.
        /// </summary>
        public bool CanOpenGenICamProps()
        {
            if (!CheckLocalHost())
                return false;

            return UnloadEncoder(false);
        }

        /// <summary>
        /// restart the encoder again
        /// </summary>
        public void ReloadEncoder()
        {
            // Reuses the exit handler; it does not read its sender or event arguments, so null is
            // passed.
            OnIntelicamExit(null, null);
        }

        /// <summary>
        /// Moves the selected camera to its home position. A missing camera node, control, data
        /// context or source makes it return silently.
        /// </summary>
        public void MoveToHomePosition()
        {
            CameraConfigTreeNode cameraNode = SelectedTreeNode as CameraConfigTreeNode;
            if (cameraNode == null)
                return;

            CameraSettingsControl settings;
            if (!cameraNode.TryGetControl(out settings))
                return;

            if (settings.DataContext == null || settings.DataContext.CamSettingsSource == null)
                return;

            // A camera without PTZ support raises PTZException and is reported with its own Error
            // text; all other exceptions get the generic PTZ error text. The PTZException catch
            // has to stay before the general one.
            try
            {
                //sanity check (should never go wrong unless someone tampers with the xml files)
                if (!settings.DataContext.CamSettingsSource.SupportPTZ)
                    throw new PTZException(Resources.PTZConfig_NotSupported);

                settings.DataContext.CamSettingsSource.GotoHomePosition();
            }
            catch (PTZException ptzEx)
            {
                ptzEx.HandleWithErrorForm(ptzEx.Error, "ServerConfigViewModel MoveToHomePosition");
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.PTZConfig_Error, "ServerConfigViewModel MoveToHomePosition");
            }
        }

        /// <summary>
        /// Same checks and error handling as MoveToHomePosition, but stores the current position as
        /// the home position.
        /// </summary>
        public void SaveCurrToHomePosition()
        {
            CameraConfigTreeNode cameraNode = SelectedTreeNode as CameraConfigTreeNode;
            if (cameraNode == null)
                return;

            CameraSettingsControl settings;
            if (!cameraNode.TryGetControl(out settings))
                return;

            if (settings.DataContext == null || settings.DataContext.CamSettingsSource == null)
                return;

            try
            {
                //sanity check (should never go wrong unless someone tampers with the xml files)
                if (!settings.DataContext.CamSettingsSource.SupportPTZ)
                    throw new PTZException(Resources.PTZConfig_NotSupported);

                settings.DataContext.CamSettingsSource.SaveCurrToHomePosition();
            }
            catch (PTZException ptzEx)
            {
                ptzEx.HandleWithErrorForm(ptzEx.Error, "ServerConfigViewModel SaveCurrToHomePosition");
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.PTZConfig_Error, "ServerConfigViewModel SaveCurrToHomePosition");
            }
        }


        /// <summary>
        /// Indicate that the ONVIF processing has started.
        /// </summary>
        public void StartOnvifLoading()
        {
            SetOnvifLoadingState(true);
        }

        /// <summary>
        /// Indicate that the ONVIF processing has finished.
        /// </summary>
        public void StopOnvifLoading()
        {
            SetOnvifLoadingState(false);
        }

        /// <summary>
        /// Sets CanConfigureOnvif to the inverse of isLoading through the invoker; with no control
        /// attached nothing changes.
        /// </summary>
        private void SetOnvifLoadingState(bool isLoading)
        {
            IFormInvoker invoker = serverConfigControl;
            if (invoker == null)
                return;

            bool tcFinished;
            invoker.SafeInvoke(new Action<bool>(SetOnvifLoadingState), out tcFinished, isLoading);
            if (tcFinished)
                return;

            //changing CanConfigureOnvif should disable onvif-management buttons
            CanConfigureOnvif = !isLoading;
        }

        #endregion camera config

        #region General settings

        /// <summary>
        /// Shows the general settings page. It returns quietly while disposing or while server
        /// configuration is loading, and hands itself to the invoker. It throws when the server
        /// lacks capability index 7 or serverConfiguration is null.
        /// </summary>
        private void LoadGeneralSettingsControl(bool bForceReload)
        {
            if (isDisposing || iIsLoadingServerConfig != 0)
                return;

            IFormInvoker invoker = serverConfigControl;
            if (invoker != null)
            {
                bool tcFinished;
                invoker.SafeInvoke(new Action<bool>(LoadGeneralSettingsControl), out tcFinished, bForceReload);
                if (tcFinished)
                    return;
            }

            //apparently no TC2D present --> tc2DLayoutControl closing/disposed
            Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                if (isDisposing)
                    return;

                // A null Capabilities array counts as missing. Example: a loaded version 3.2 gives
                // "General server settings functionality is not available for server version 3.2";
                // the build number is read but left out of the text.
                if (LiveServerVm.Capabilities == null || !LiveServerVm.Capabilities[7])
                {
                    string errorMsg = "General server settings";
                    int major, minor, build;
                    if (LiveServerVm.ServerVersionLoaded && LiveServerVm.GetVersion(true, CancellationToken.None, out major, out minor, out build))
                        errorMsg += string.Format(" functionality is not available for server version {0}.{1}", major, minor);
                    else
                        errorMsg += " functionality is not available for this server version.";

                    // Thrown inside the try, so the count is lowered in finally before the
                    // exception reaches the caller.
                    throw new Exception(errorMsg);
                }
                if (serverConfiguration == null)
                    throw new Exception("ServerConfigViewModel LoadGeneralSettingsControl ServerConfiguration not loaded");

                if (serverConfigControl != null)
                {
                    //reload when forced or when the body control was changed
                    if (bForceReload || serverConfigControl.ChangeControl<GeneralSettingsControl>())
                    {
                        serverConfigControl.UpdateBodyControl<GeneralSettingsControl>();
                    }
                }
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        #endregion
    }
}
