/*
 * Drives the server configuration screen from the view model side. It refreshes and focuses the
 * virtual config tree, switches the body control when tree entries are clicked, and clears, saves
 * and exports the server configuration. It also tracks how many recording, virtual and
 * display-only camera licenses remain. Methods that touch serverConfigControl raise
 * iViewControlRefCount around the call and re-check isDisposing, and Dispose waits until that
 * count drops to zero, so the control is not released while one of them is using it.
 * serverConfiguration and cameraConfigurationCollection are guarded by serverConfigLock and
 * camConfigCollectionLock, taken in that order when both are needed. Capture service commands go
 * over a temporary management client that logs in first, adding mapped Active Directory group SIDs
 * for domain users.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Controls.ServerConfig;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Controls.UserManagement;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.AD;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ClientConnections;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.ViewModel.ServerConfig.License;
using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
using qualelia.Logging;
using qualelia.View.velveNor;
using Server = qualelia.CaptureCAM.ViewModel.LiveView.CCServer;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public partial class ServerConfigViewmodel : BaseBindingObject, DevExpress.XtraTreeList.TreeList.IVirtualTreeListData, IOnvifLoaderMonitor, IProgress
    {
        #region Update Config Tree

        /// <summary>
        /// Updates the tree to show or hide nodes that were added or removed from the configuration
        /// </summary>
        public void UpdateConfigTree(bool bInitialState, bool bFocusFirstNode, IConfigTreeNode nodeToFocus)
        {
            // Skips the refresh while updates are suppressed, during teardown, or while
            // iIsLoadingConfig is exactly 1.
            if (this.bSuppressUpdateConfigTree || this.isDisposing || iIsLoadingConfig == 1)
            {
                return;
            }

            Interlocked.Increment(ref iViewControlRefCount);  //need to make sure that ServerConfigControl isn't destroyed
            try
            {
                // Checked again after the increment. Dispose sets isDisposing before it waits on
                // the count, so either this check sees the flag or Dispose sees the raised count
                // and waits for this call.
                if (isDisposing)
                {
                    return;
                }

                // Copied to a local so that a concurrent Dispose nulling the field cannot cause a
                // null dereference in the calls below.
                ServerConfigControl serverConfigControlLocal = serverConfigControl;
                if (serverConfigControlLocal != null)
                {
                    serverConfigControlLocal.UpdateTree(bInitialState);
                    // bFocusFirstNode takes precedence over nodeToFocus. The service root is
                    // focused without expanding its parent, while an explicitly given node is
                    // focused with its parent expanded.
                    if (bFocusFirstNode)
                    {
                        serverConfigControlLocal.FocusNode(this[ConfigTreeNodeTypes.ServiceRoot], false);
                    }
                    else if (nodeToFocus != null)
                    {
                        serverConfigControlLocal.FocusNode(nodeToFocus, true);
                    }
                }
            }
            finally 
            {
                // Decremented in finally so that an exception from UpdateTree or FocusNode cannot
                // leave Dispose waiting forever.
                Interlocked.Decrement(ref iViewControlRefCount);
            }
        }
        #endregion Update Config Tree

        /// <summary>
        /// Called after loading of camera settings is finished.
        /// We don't know whether individual settings could be loaded or not
        /// </summary>
        public void OnCameraSettingsLoadFinished()
        {
            //also remove WaitForm when loading is finished
            StopWaitForLoadingSettings();
        }

        /// <summary>
        /// Empties the server configuration's camera list and the camera view model collection,
        /// detaching each camera from PDA signal assignments and the RTSP server, then rebuilds the
        /// camera branch of the tree. If serverConfigLock cannot be acquired, nothing changes. If
        /// only camConfigCollectionLock fails, serverConfiguration.Cameras is already cleared, but
        /// the tree and configIsCleared stay untouched.
        /// </summary>
        public void ClearServerConfiguration(bool registerClear)
        {
            using (var configLocker = Util.Locker.AcquireLock(serverConfigLock))
            {
                if (!configLocker.LockAcquired)
                {
                    return;
                }

                if (serverConfiguration != null && serverConfiguration.Cameras != null)
                    serverConfiguration.Cameras.Clear();

                // Taken inside serverConfigLock, the same nesting order that SaveConfiguration
                // uses.
                using (var cameraLocker = Util.Locker.AcquireLock(camConfigCollectionLock))
                {
                    if (!cameraLocker.LockAcquired)
                    {
                        return;
                    }

                    if (cameraConfigurationCollection != null)
                    {
                        foreach (CameraConfigViewModel camConfig in cameraConfigurationCollection.Values)
                        {
                            if (pdaCommVm != null && pdaCommVm.SignalAssignments != null)
                                pdaCommVm.SignalAssignments.Remove(camConfig, true);

                            rtspServerVm?.Remove(camConfig);
                        }
                        cameraConfigurationCollection.Clear();
                    }
                }

                ServerConfigTreeNode nodeCamera = this[ConfigTreeNodeTypes.CameraConfigRoot];

                //refresh tree
                if (nodeCamera != null)
                {
                    //clear child cameras but keep group setting node
                    DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo children = new DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo(nodeCamera);
                    // The children are fetched through the virtual-tree callback before Clear, so
                    // that the first child can be re-added afterwards.
                    nodeCamera.VirtualTreeGetChildNodes(children);

                    ServerConfigTreeNode node = children.Children[0] as ServerConfigTreeNode;  //camera settings group
                    nodeCamera.Clear();
                    // The first child is kept only if it is the GeneralCameraSettings node. Either
                    // way, the camera root ends up with at most that one settings node and no
                    // cameras.
                    if (node != null)
                    {
                        if (node.NodeType == ConfigTreeNodeTypes.GeneralCameraSettings)
                            nodeCamera.AddNode(node);
                    }
                    UpdateConfigTree();
                }

                // Reached only after both locks were obtained. configIsCleared is set only when
                // the caller asks for it.
                if (registerClear)
                    configIsCleared = true;
            }
        }

        /// <summary>
        /// Writes every section view model and every camera view model back into
        /// serverConfiguration, clones it under the lock, and then asks the user for a file to
        /// write the clone to. The suggested name follows ServerName_yyyy_MM_dd_HH_mm_ss.ext using
        /// the local time and ConfigFileExtension.
        /// </summary>
        public void SaveConfiguration()
        {
            // CompareExchange with equal values is an atomic read of iIsLoadingServerConfig. Any
            // nonzero value means a load is running.
            if (Interlocked.CompareExchange(ref iIsLoadingServerConfig, 0, 0) != 0)
                return; //preventing save during load as something might get changed in the form (i.e. with resize)

            VideoServerConfiguration clone = null;

            using (var configLocker = Util.Locker.AcquireLock(serverConfigLock))
            {
                if (!configLocker.LockAcquired || serverConfiguration == null)
                    return;

                // The wait form is shown only while the lock is held, and the finally block below
                // stops it on every path out of the try.
                ServerConfigControl sconfigControl = serverConfigControl;
                if (sconfigControl != null)
                    sconfigControl.StartWaitForSavingConfig();

                try
                {
                    generalSettingsVm?.SaveSettings(serverConfiguration.GeneralSettings);
                    pdaCommVm?.SaveSettings(serverConfiguration.PdaComm);
                    snmpServerVm?.SaveSettings(serverConfiguration.Snmp);
                    rtspServerVm?.SaveSettings(serverConfiguration.RtspServerConfig);
                    livePriorityVm?.SaveSettings(serverConfiguration.LiveViewPriorities);
                    ptpVm?.SaveSettings(serverConfiguration.PTP);
                    globalCameraVm?.SaveSettings(serverConfiguration.GlobalCameraSettings);
                    
                    using (var cameraLocker = Util.Locker.AcquireLock(camConfigCollectionLock))
                    {
                        // Returning here exits the whole method from inside the try. The wait form
                        // is still stopped, but no clone is made, and neither the file dialog nor
                        // the nothing-to-save message appears.
                        if (!cameraLocker.LockAcquired)
                        {
                            return;
                        }

                        if (cameraConfigurationCollection != null && cameraConfigurationCollection.Count > 0)
                        {
                            // One task per collection entry. Null entries get an already completed
                            // true result so the array has no unset slots that WaitAll would choke
                            // on.
                            var tasks = new System.Threading.Tasks.Task<bool>[cameraConfigurationCollection.Count];
                            int i = 0;
                            foreach (var item in cameraConfigurationCollection)
                            {
                                if (item.Value == null)
                                    tasks[i] = Utility.Parallellism.GetCompletedTask(true);
                                else
                                    tasks[i] = System.Threading.Tasks.Task<bool>.Factory.StartNew(item.Value.SaveSettings);
                                i++;
                            }
                            // Blocks until every camera has saved. A failure in any SaveSettings
                            // surfaces here as an AggregateException, after the wait form has been
                            // stopped by finally.
                            System.Threading.Tasks.Task.WaitAll(tasks);
                        }
                    }
                
                    // Cloned after all view models have written back, so the exported file
                    // reflects the state just saved. The clone is what gets written after the
                    // locks are released.
                    clone = VideoServerConfiguration.Clone(serverConfiguration);
                }
                finally
                {
                    if (sconfigControl != null)
                        sconfigControl.StopWaitForm();
                }
            }
            // The dialog and file write run outside both locks, so the modal dialog does not hold
            // them while waiting for the user. This branch sees a null clone only when Clone
            // returned null, because the earlier failure paths return before this point.
            if (clone != null)
            {
                string filename = null;
                using (var dialog = new SaveFileDialog())
                {
                    dialog.AddExtension = true;
                    dialog.DefaultExt = ConfigFileExtension;
                    dialog.Filter = Resources.FileFilter_ServerConfig;
                    dialog.FileName = string.Format("{0}_{1:yyyy_MM_dd_HH_mm_ss}.{2}", ServerName, DateTime.Now, ConfigFileExtension);

                    // Cancelling the dialog simply ends the method without writing anything.
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;

                    filename = dialog.FileName;
                }
                clone.SaveToFile(filename);
            }
            else
            {
                DialogForm.ShowMessage(Program.Base, Resources.ServerConfiguration_NothingToSave, true);
            }
        }

        /// <summary>
        /// Returns false both when there is no server and when the version query itself fails. A
        /// false result therefore does not distinguish an older server from one that could not be
        /// queried.
        /// </summary>
        public bool CheckServerVersion(int minMajor, int minMinor, int minRevision)
        {
            if (server == null)
                return false;
            
            bool bResult = false;
            bool success = server.TryCheckMinimalVersion(minMajor, minMinor, minRevision, out bResult);
            if (!success)
            {
                return false;
            }

            return bResult;
        }

        #region IVirtualTreeListData Members

        public void VirtualTreeGetCellValue(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo info)
        {
            // Root-level cells never carry data.
            info.CellData = null;    // no setup necessary
        }

        public void VirtualTreeGetChildNodes(DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo info)
        {
            // Root children are the entries of treeConfiguration whose ShowNode is true, in list
            // order. Toggling ShowNode and refreshing therefore shows or hides a root entry
            // without removing it from the list.
            info.Children = treeConfiguration.Where(tc => tc.ShowNode).ToList();
        }

        public void VirtualTreeSetCellValue(DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo info)
        {
            // Every in-place edit in the tree is rejected.
            info.Cancel = true;
        }

        #endregion

        #region Dispose And Destructor

        /// <summary>
        /// DisposeCameras runs before the isDisposing guard, so it runs on every call. On a repeat
        /// call it finds the collection null and does nothing more. The remaining steps run once:
        /// cancel ctsDispose, stop the timers, wait for UI callers, then release child view models,
        /// tree nodes, client connections and synchronisation objects.
        /// </summary>
        public void Dispose()
        {
            //must dispose cameras first, because we need to be able to commit still some remaining cameras
            DisposeCameras();

            if (isDisposing)
                return;  //prevent multiple disposal

            this.isDisposing = true;
            // Cancelled before the wait loop, so work observing this token can end while Dispose
            // waits for the reference count.
            this.ctsDispose.Cancel();

            StopProgressMonitor();
            StopRebootTimer();

            // Waits in 200 ms steps until every guarded method has left. DoEvents keeps the
            // message loop running, so a guarded method waiting on UI work on this thread can
            // finish and decrement the count.
            while (iViewControlRefCount > 0)
            {
                Thread.Sleep(200);
                Application.DoEvents();
            }

            StopWaitForLoadingSettings();

            // Cleared only after the count reached zero, so no guarded method is still between its
            // increment and its decrement.
            serverConfigControl = null;
            camOverviewFactory.Dispose();

            DisposeMonitor();
            DisposeConfigSession();

            if (this.CameraTypes != null)
            {
                CameraTypes.Clear();
            }

            // Unsubscribed before userMgmtVm is set to null further down, so the user management
            // view model no longer calls back into this object.
            if (userMgmtVm != null)
                userMgmtVm.PropertyChanged -= userMgmtVm_PropertyChanged;

            generalSettingsVm?.Dispose();
            pdaCommVm?.Dispose();
            snmpServerVm?.Dispose();
            rtspServerVm?.Dispose();
            livePriorityVm?.Dispose();
            ptpVm?.Dispose();
            globalCameraVm?.Dispose();

            if (licenseInfo != null)
            {
                licenseInfo.Dispose();
            }

            if (treeConfiguration != null)
            {
                for (int i = 0; i < treeConfiguration.Count; i++)
                {
                    //we may not use foreach because we might alter the list while disposing the items (removing from list)
                    IConfigTreeNode node = treeConfiguration[i];
                    if (node != null)
                        node.Dispose();
                }
                treeConfiguration.Clear();
            }

            if (clientConnections != null)
            {
                foreach (ClientInfo client in clientConnections)
                {
                    if (client != null)
                        client.Dispose();
                }
                clientConnections.Clear();
            }

            // The synchronisation objects are disposed last, after everything that might still use
            // them has been torn down.
            this.applyMessageTree.Dispose();

            this.ctsDispose.Dispose();
            this.userMgmtVm = null;

            evLoadingFinished.Dispose();

            this.server = null;
        }

        /// <summary>
        /// For each camera, detaches the diagnostics monitor if it is rebooting, removes the camera
        /// from PDA signal assignments and the RTSP server, and disposes it. The collection is then
        /// set to null. Any exception is logged silently so that Dispose can continue.
        /// </summary>
        private void DisposeCameras()
        {
            //dispose cameras if camConfigCollection is not null, do not wait for camConfigLocker
            //(we may already have acquired it because this function might occur within locker of ClearServerConfiguration)
            try
            {
                // The wait on camConfigCollectionLock is bounded by the 2000 timeout, and the body
                // runs whether or not the lock was acquired, as the comment above describes.
                using (Util.Locker.AcquireLock(camConfigCollectionLock, 2000))
                {
                    if (cameraConfigurationCollection != null)
                    {
                        foreach (CameraConfigViewModel camConfig in cameraConfigurationCollection.Values)
                        {
                            if (camConfig != null)
                            {
                                //MonitorMustBeDisposed should have already been handled
                                if (camConfig.IsRebooting)
                                    DetachMonitor(camConfig);

                                pdaCommVm?.SignalAssignments?.Remove(camConfig, true);

                                rtspServerVm?.Remove(camConfig);
                                camConfig.Dispose();
                            }
                        }
                        cameraConfigurationCollection.Clear();
                    }
                    cameraConfigurationCollection = null;
                }
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "ServerConfigViewModel DisposeCameras");
            } 
        }

        /// <summary>
        /// Unsubscribes OnApplyConfigFinished before disposing, so the disposed monitor cannot call
        /// back into this view model. The field is nulled so a repeat call does nothing.
        /// </summary>
        private void DisposeMonitor()
        {
            if (ccManagementMonitor != null)
            {
                ccManagementMonitor.ApplyConfigFinished -= OnApplyConfigFinished;
                ccManagementMonitor.Dispose();
                ccManagementMonitor = null;
            }
        }

        private void DisposeConfigSession()
        {
            if (_configSessionServiceHandler != null)
            {
                _configSessionServiceHandler.Dispose();
                ConfigSessionHandler = null;
            }
        }
        
        #endregion

        /// <summary>
        /// Does nothing unless a server exists and reports a service controller. The credentials
        /// are passed to the server as given.
        /// </summary>
        public void RestartServiceController(string username, string pwd, string domain)
        {
            Server _server = server;
            if (_server == null || !_server.HasServiceController)
                return;

            _server.StartServiceController(username, pwd, domain);
        }

        public void StartServiceController(IServiceMonitor monitor)
        {
            // server is read once into a local so that Dispose setting it to null cannot interfere
            // with the call.
            Server _server = server;
            if (_server == null )
                return;

            //attach monitor, but don't pass command back to server because we are already monitoring an 'apply config' command
            if (monitor != null)
                _server.AttachServiceMonitor(monitor);
        }

        /// <summary>
        /// Sets IsRestarting and starts the progress monitor. UnRegisterRestartService only clears
        /// the flag; the progress monitor is stopped in Dispose.
        /// </summary>
        public void RegisterRestartService()
        {
            IsRestarting = true;
            StartProgressMonitor();
        }

        public void UnRegisterRestartService()
        {
            IsRestarting = false;
        }

        /// <summary>
        /// Sends a capture service command over a temporary management client registered under
        /// clientFactoryId. When user management is on and a user is logged in, it logs in first,
        /// and a failed login returns false with error set to the login-failed text. The client is
        /// cleared in finally on every path, including early returns and exceptions.
        /// </summary>
        public bool ManageCaptureService(CaptureServiceManagementCommand cmd, out string error)
        {
            Guid clientFactoryId = DuplexClientFactory.InitCCManagementClient(ServerName, new EmptyServerManagementCallback());

            try
            {
                if (userMgmtVm.UserMgmtIsEnabled && userMgmtVm.LoggedInUser != null)
                {
                    LoginData data = null;
                    // Domain users are sent as already authenticated, together with the SIDs of
                    // the server's mapped AD groups the user belongs to. Local users send only
                    // name and password.
                    if (userMgmtVm.LoggedInUser.SecurityScope == Scope.Domain)
                    {
                        data = new LoginData(userMgmtVm.LoggedInUser.Name, userMgmtVm.LoggedInUser.Password, userMgmtVm.LoggedInUser.Domain, null);
                        data.IsAuthenticated = true;

                        List<MappedAdGroup> mappedGroups = null;
                        using (var proxy = new CCUserManagementClient(this.ServerName))
                        {
                            mappedGroups = proxy.GetMappedAdGroups();
                        }
                        // Initialised empty, so a user who belongs to no mapped group, or a server
                        // with no mapped groups, still sends a non-null list.
                        data.MappedAdGroupSids = new List<byte[]>();
                        if (mappedGroups != null)
                        {
                            try
                            {
                                Dictionary<int, System.Security.Principal.SecurityIdentifier> resultSids = null;
                                System.Security.Principal.SecurityIdentifier userSid = null;
                                List<ADHelper.ADGroup> adGroups = mappedGroups.Select(grp => new ADHelper.ADGroup(grp.Name, grp.Domain, grp.SID)).ToList();
                                // resultSids is keyed by an int that is also used as an index into
                                // mappedGroups. Each SID that converts to bytes is added, and any
                                // SID that fails conversion is left out.
                                if (ADHelper.TryGetGroupMembership(data.Domain, data.DomainUserName, data.Pwd, adGroups, ref resultSids, ref userSid))
                                {
                                    foreach (var kvPair in resultSids)
                                    {
                                        byte[] sidBytes = null;
                                        System.Security.Principal.SecurityIdentifier localSid = kvPair.Value;
                                        var mappedAdGroup = mappedGroups[kvPair.Key];

                                        if (ADHelper.TryGetSidBytes(localSid, ref sidBytes))
                                        {
                                            data.MappedAdGroupSids.Add(sidBytes);
                                        }
                                    }
                                }
                            }
                            catch (AdException ex)
                            {
                                // An AD failure during the membership lookup is reported to the
                                // caller as a login failure rather than thrown.
                                error = Resources.UserManagement_LoginFailed;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        data = new LoginData(userMgmtVm.LoggedInUser.Name, userMgmtVm.LoggedInUser.Password);
                    }

                    if (!CCManagementDuplexClientFactory.Login(clientFactoryId, data, this.ServerIsV4))
                    {
                        error = Resources.UserManagement_LoginFailed;
                        qualeliaLogger.DebugFormat(
                            string.Format("Could not login for user <<{0}>>", userMgmtVm.LoggedInUser.ToString()));
                        return false;
                    }
                }
                // Reached without logging in when user management is off or nobody is logged in.
                // error is filled in by the factory.
                return CCManagementDuplexClientFactory.ManageCaptureService(clientFactoryId, ConfigSessionId, cmd, out error);

            }
            finally
            {
                DuplexClientFactory.ClearClient(clientFactoryId);
            }
        }

        public void AttachMonitor(ICamDiagnosticsMonitor diagMonitor)
        {
            this.AttachMonitor(null, diagMonitor);
        }

        /// <summary>
        /// A null monitor or a missing server skips the service monitor. The diagnostics monitor is
        /// registered with the shared helper under ServerName, the same key DetachMonitor uses to
        /// remove it.
        /// </summary>
        public void AttachMonitor(IServiceMonitor monitor, ICamDiagnosticsMonitor diagMonitor)
        {
            if (server != null && monitor != null)
                server.AttachServiceMonitor(monitor);//will be detached on disposing of the apply form

            CamDiagnosticsHelper helper = CamDiagnosticsHelper.GetOrCreate();
            if (helper != null && diagMonitor != null)
            {
                diagMonitor.ForceUpdate = true; //force update of status
                helper.AddMonitor(diagMonitor, this.ServerName);
            }
        }

        public void DetachMonitor(ICamDiagnosticsMonitor diagMonitor)
        {
            this.DetachMonitor(null, diagMonitor);
        }

        /// <summary>
        /// Mirrors AttachMonitor. Each monitor is removed only if it is non-null, and the
        /// diagnostics monitor is removed under ServerName.
        /// </summary>
        public void DetachMonitor(IServiceMonitor monitor, ICamDiagnosticsMonitor diagMonitor)
        {
            if (server != null && monitor != null)
                server.DetachServiceMonitor(monitor);

            CamDiagnosticsHelper helper = CamDiagnosticsHelper.GetOrCreate();
            if (helper != null && diagMonitor != null)
            {
                helper.RemoveMonitor(diagMonitor, this.ServerName);
            }
        }

        #region XtraTree

        /// <summary>
        /// Uses the same count-and-recheck guard as UpdateConfigTree. The body control is refreshed
        /// only when ChangeControl reports success.
        /// </summary>
        public void OnServerStateSelectionClicked(object sender, EventArgs e)
        {
            if (isDisposing)
                return;

            Interlocked.Increment(ref iViewControlRefCount);  //need to make sure that ServerConfigControl isn't destroyed
            try
            {
                if (isDisposing)
                    return;

                ServerConfigControl serverConfigControlLocal = serverConfigControl;
                if (serverConfigControlLocal != null)
                {
                    if (serverConfigControlLocal.ChangeControl<ServerStatusControl>())
                        serverConfigControlLocal.UpdateBodyControl<ServerStatusControl>();
                }
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// Same pattern as OnServerStateSelectionClicked, switching to the license control instead.
        /// </summary>
        public void OnLicenseSelectionClicked(object sender, EventArgs e)
        {
            if (isDisposing)
                return;

            Interlocked.Increment(ref iViewControlRefCount);  //need to make sure that ServerConfigControl isn't destroyed
            try
            {
                if (isDisposing)
                    return;

                ServerConfigControl serverConfigControlLocal = serverConfigControl;
                if (serverConfigControlLocal != null)
                {
                    if (serverConfigControlLocal.ChangeControl<ServerLicenseControl>())
                        serverConfigControlLocal.UpdateBodyControl<ServerLicenseControl>();
                }
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// Exceptions from loading the control are shown in an error form that names the server, or
        /// "NULL" when none is set, so they do not escape the click handler. The handlers below
        /// follow the same pattern.
        /// </summary>
        public void OnSNMPServerClicked(object sender, EventArgs e)
        {
            try
            {
                LoadSNMPControl(false);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(string.Format(Resources.ErrorMsg_ServerCannotBeConfigured, server != null ? server.Name : "NULL"),
                    "ServerConfigViewModel OnSNMPServerClicked");
            }
        }

        public void OnRtspServerClicked(object sender, EventArgs e)
        {
            try
            {
                LoadRtspServerControl(false);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(string.Format(Resources.ErrorMsg_ServerCannotBeConfigured, server != null ? server.Name : "NULL"),
                    "ServerConfigViewModel OnRtspServerClicked");
            }
        }

        public void OnGeneralSettingsClicked(object sender, EventArgs e)
        {
            try
            {
                LoadGeneralSettingsControl(false);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(string.Format(Resources.ErrorMsg_ServerCannotBeConfigured, server != null ? server.Name : "NULL"),
                    "ServerConfigViewModel OnGeneralSettingsClicked");
            }
        }

        public void OnPDACommClicked(object sender, EventArgs e)
        {
            try
            {
                LoadPDACommControl(false);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(string.Format(Resources.ErrorMsg_ServerCannotBeConfigured, server != null ? server.Name : "NULL"),
                    "ServerConfigViewModel OnPDACommClicked");
            }
        }

        public void OnLivePrioritiesClicked(object sender, EventArgs e)
        {
            try
            {
                LoadLivePriorityControl(false);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(string.Format(Resources.ErrorMsg_ServerCannotBeConfigured, server != null ? server.Name : "NULL"),
                    "ServerConfigViewModel OnLivePrioritiesClicked");
            }
        }

        public void OnTimeSyncClicked(object sender, EventArgs e)
        {
            try
            {
                LoadTimeSyncControl(false);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(string.Format(Resources.ErrorMsg_ServerCannotBeConfigured, server != null ? server.Name : "NULL"),
                    "ServerConfigViewModel OnTimeSyncClicked");
            }
        }

        public void OnGlobalCameraClicked(object sender, EventArgs e)
        {
            try
            {
                LoadGlobalCameraControl(false);
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(string.Format(Resources.ErrorMsg_ServerCannotBeConfigured, server != null ? server.Name : "NULL"),
                    "ServerConfigViewModel OnGlobalCameraClicked");
            }
        }
        #endregion

        /// <summary>
        /// Returns false when no control exists; otherwise returns whatever ChangeControl returns,
        /// the same call the click handlers make before UpdateBodyControl.
        /// </summary>
        public bool CanChangeControl<T>() where T : UserControl
        {
            ServerConfigControl serverConfigControlLocal = serverConfigControl;
            if (serverConfigControlLocal == null)
                return false;
            return serverConfigControlLocal.ChangeControl<T>();
        }

        public bool ControlIsOfType<T>() where T : UserControl
        {
            ServerConfigControl serverConfigControlLocal = serverConfigControl;
            if (serverConfigControlLocal == null)
                return false;
            return serverConfigControlLocal.ControlIsOfType<T>();
        }

        #region User Management

        /// <summary>
        /// Returns quietly when no ServerConfigControl exists, but throws when one exists and
        /// yields no user management control. On success the control is initialised with the given
        /// user.
        /// </summary>
        public void SetUserManagementControl<T>(UserViewModel user) where T : BaseUserManagementControl
        {
            ServerConfigControl serverConfigControlLocal = serverConfigControl;
            if (serverConfigControlLocal == null)
                return;
            BaseUserManagementControl control = serverConfigControlLocal.SetUserManagementControl<T>();
            if (control == null)
                throw new Exception("ServerConfigViewModel SetUserManagementControl No control found");

            control.InitData(user);
        }
        #endregion

        #region License Handling

        /// <summary>
        /// Updates the list and then raises ClientConnectionsPropName so that bound views reload
        /// it.
        /// </summary>
        public void UpdateClientConnection(List<ClientConnectionInfo> conn)
        {
            clientConnections.UpdateList(conn);
            RaisePropertyChanged(ClientConnectionsPropName);
        }

        /// <summary>
        /// License amounts change here, so the remaining per-category usage is recomputed right
        /// after.
        /// </summary>
        public void UpdateLicenseInfo(LicenseInfo info, int serverstatus)
        {
            licenseInfo.UpdateLicense(info, serverstatus);
            UpdateLicenseUsage();
        }

        /// <summary>
        /// Counts the remaining licenses per category. Example: recording 10, virtual 2 and
        /// display-only 1, with enabled cameras of 2 display-only, 3 virtual and 1 normal. The
        /// first display-only camera leaves display-only at 0, and the second falls to recording,
        /// leaving 9. Two virtual cameras leave virtual at 0, and the third goes to recording,
        /// leaving 8. The normal camera leaves 7. The usages passed on are 7, 0 and 0.
        /// </summary>
        public void UpdateLicenseUsage()  //does not touch frames per second
        {
            CCLicenseOption recordingLicense = licenseInfo != null ? licenseInfo.RecordingCameras : null;
            CCLicenseOption virtualLicense = licenseInfo != null ? licenseInfo.VirtualCameras : null;
            CCLicenseOption displayOnlyCamsLicense = licenseInfo != null ? licenseInfo.DisplayOnlyCameras : null;

            if (recordingLicense == null || virtualLicense == null || displayOnlyCamsLicense == null)
                return;

            int recording = recordingLicense.Amount;
            int virt = virtualLicense.Amount;
            int displayOnlyCams = displayOnlyCamsLicense.Amount;

            using (var camLocker = Util.Locker.AcquireLock(camConfigCollectionLock))
            {
                if (camLocker.LockAcquired)
                {
                    if (cameraConfigurationCollection != null)
                    {
                        foreach (CameraConfigViewModel camConfig in cameraConfigurationCollection.Values)
                        {
                            //enabled camera takes a license
                            if (camConfig.IsEnabled)
                            {
                                // Display-only cameras use the display-only pool while it lasts.
                                // Once that pool is empty, they fall through to the checks below.
                                if (camConfig.RecordingMode == CameraRecordingMode.DisplayOnly &&
                                    displayOnlyCams > 0)
                                {
                                    displayOnlyCams--;
                                    continue;
                                }

                                // Virtual stream types use the virtual pool while it lasts. Once
                                // that pool is empty, they also take a recording license.
                                if (camConfig.CamType.Type == CameraType.VirtualStream ||
                                    camConfig.CamType.Type == CameraType.VirtualStreamCopy)
                                {
                                    if (virt > 0)
                                    {
                                        virt--;
                                        continue;
                                    }
                                }
                                // Everything else takes a recording license. The count is not
                                // clamped, so it goes below zero when more cameras are enabled
                                // than licensed.
                                recording--;
                            }
                        }
                    }
                }
            }

            // These are the remaining amounts. If the camera lock was not acquired, they equal the
            // full license amounts.
            recordingLicense.UpdateUsage(recording);
            virtualLicense.UpdateUsage(virt);
            displayOnlyCamsLicense.UpdateUsage(displayOnlyCams);
        }

        public void UpdateLicenseInfoNoConnection(int serverState)
        {
            // Delegates entirely to the license info, passing serverState through unchanged.
            licenseInfo.InitNoLicense(serverState);
        }

        /// <summary>
        /// Calls the event to update the fps license usage.
        /// </summary>
        /// <param name="frameRate">The fps.</param>
        private void UpdateFpsToLicense(int frameRate)
        {
            // The frame rate is passed to the delegate as an argument rather than captured.
            // CurrFpsUsagePropName is raised after the update so bindings refresh.
            this.SafeInvoke(new Action<int>((fps) =>
            {
                licenseInfo.UpdateFrameRate(fps);
                RaisePropertyChanged(CurrFpsUsagePropName);
            }),
            frameRate);
        }

        public void UpdateLiveConnectionsToLicense(int amountOfLiveConnections)
        {
            this.SafeInvoke(new Action<int>((amt) =>
            {
                // Unlike the fps update, this raises no property change.
                licenseInfo.UpdateLiveConnections(amt);
            }), amountOfLiveConnections);
        }

        /// <summary>
        /// Calculates the frame rate from the frameDuration and brings it in rang of what is also displayed in fps controls
        /// </summary>
        /// <param name="frameDuration">Duration of the frame in ticks</param>
        /// <returns>frame rate in frames per second</returns>
        private int CalcFrameRate(long frameDuration)
        {
            // Zero or negative durations return 0 instead of dividing by zero.
            if (frameDuration <= 0)
                return 0;

            // With 10,000,000 ticks per second, 400,000 ticks gives 25 fps. 333,333 ticks gives
            // 30.00003, which is truncated to 30.
            return (int)((1 / (double)frameDuration) * 10000000d);
        }

        #endregion

        #region Camera Wizard

        public void StartConfigWizard()
        {
            // The view model is created without an existing camera and given to the wizard.
            CameraConfigViewModel camConfig = new CameraConfigViewModel(this, null);
            using (CameraConfigWizard wizard = new CameraConfigWizard(camConfig))
            {
                if (wizard.ShowDialog() == DialogResult.OK)
                {
                    //do nothing, camera is already added in wizard
                    if (!evLoadingFinished.WaitOne(0))
                        throw new Exception("Loading is busy during configuration wizard, this should not happen !");
                    UpdateConfigTree();
                }
                else
                {
                    // On cancel, the view model created for the wizard is disposed because the
                    // wizard did not add it.
                    camConfig.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the camera names from Server
        /// </summary>
        /// <returns></returns>
        public List<string> GetCameraNames(bool toLower)
        {
            // Returns null, not an empty list, when no server is set.
            if (server == null)
                return null;
            return server.GetCameraNames(toLower);
        }

        /// <summary>
        /// Picks the larger of the server's highest camera id and the highest CamIdAsInt in the
        /// local collection, then adds one. Example: server 7 and config ids 3 and 5 give 8. If the
        /// config has cameras but no id above 0, the camera count stands in for the config id. With
        /// no server and no collection, both stay -1, which is corrected to 0 and gives 1.
        /// </summary>
        public string GetNewCameraName(out int newId)
        {
            //get the highest id from server
            int highestIdOnServer = -1;
            if (server != null)
            {
                highestIdOnServer = server.GetMaxCameraId();
            }

            int highestIdInConfig = -1;
            using (var lck = Util.Locker.AcquireLock(camConfigCollectionLock))
            {
                if (lck.LockAcquired && cameraConfigurationCollection != null)
                {

                    foreach (var kvp in cameraConfigurationCollection)
                    {
                        if (kvp.Value != null)
                        {
                            int currentId = kvp.Value.CamIdAsInt;
                            if (currentId > highestIdInConfig)
                                highestIdInConfig = currentId;
                        }
                    }

                    //in case no ids where found and cam count > 0 fake a correct id
                    if (highestIdInConfig <= 0)
                        highestIdInConfig = cameraConfigurationCollection.Values.Count;
                }
            }

            //new id will be the highest id found incremented
            if (highestIdOnServer > highestIdInConfig)
            {
                newId = highestIdOnServer;
            }
            else
            {
                newId = highestIdInConfig;
            }

            //correct negative ids
            if (newId < 0)
                newId = 0;

            // newId now holds the highest known id, never below 0, so the increment yields at
            // least 1.
            newId++;

            return string.Format(NewCameraNameFormat, newId);
        }

        public IServerBrowser GetServerBrowser()
        {
            // The server object itself is returned as the browser when it supports browsing;
            // otherwise null.
            if (server != null && server.IsServerBrowserSupported)
                return server;
            return null;
        }

        public WizardBase GetCameraConfigControl(CamConfigControlType type)
        {
            // The enum value is passed on as a plain int index to GetCamConfigControl.
            int i = (int)type;

            ServerConfigControl serverConfigControlLocal = serverConfigControl;
            if (serverConfigControlLocal == null)
                return null;

            return serverConfigControlLocal.GetCamConfigControl(i);
        }
        #endregion

        public void SetActiveSelectedNode(IConfigTreeNode node, bool focusNodeAfterSelect)
        {
            this.SetActiveSelectedNode(node, focusNodeAfterSelect, false);
        }

        /// <summary>
        /// SelectedTreeNode is always updated. Focusing happens only when requested and the view
        /// model is not being disposed.
        /// </summary>
        public void SetActiveSelectedNode(IConfigTreeNode node, bool focusNodeAfterSelect, bool bExpandParent)
        {
            this.SelectedTreeNode = node;

            if (focusNodeAfterSelect && !isDisposing)
            {
                // Selecting a user raises the three security visibility properties so that bound
                // tabs re-evaluate.
                if (node is UserViewModel)
                {
                    this.RaisePropertyChanged(ShowSecurityCategoryPropName);
                    this.RaisePropertyChanged(ShowLocalSecurityTabPropName);
                    this.RaisePropertyChanged(ShowDomainSecurityTabPropName);
                }

                //sets the clicked node also as FocusedNode
                //We cannot set FocusedNode automatically, e.g. from Properties .FocusedNode, because in some
                //circumstances we do not want to update the FocusedNode (e.g. disabling a node leads to reselect the parent node in the tree)
                Interlocked.Increment(ref iViewControlRefCount);  //need to make sure that ServerConfigControl isn't destroyed
                try
                {
                    // Re-checked after the increment, as in UpdateConfigTree, so Dispose and this
                    // call cannot both proceed.
                    if (isDisposing)
                        return;

                    ServerConfigControl serverConfigControlLocal = serverConfigControl;
                    if (serverConfigControlLocal != null)
                        serverConfigControlLocal.FocusNode(node, bExpandParent);
                }
                finally
                {
                    Interlocked.Decrement(ref iViewControlRefCount);
                }
            }
        }

        /// <summary>
        /// Throws when the selection is not a camera. The camera is only registered for removal,
        /// with bDeleteStorage passed on, but its PDA signal assignment and RTSP server entry are
        /// removed at once, and the tree is then refreshed.
        /// </summary>
        public void RemoveSelectedCamera(bool bDeleteStorage)
        {
            CameraConfigViewModel activeCamConfig = SelectedTreeNode as CameraConfigViewModel;
            if (activeCamConfig == null)
                throw new Exception("ServerConfigViewmodel RemoveSelectedCamera could not find a camera configuration");

            activeCamConfig.RegisterToRemove(bDeleteStorage);

            //50131: should immediatly remove signal assignment
            if (pdaCommVm != null && pdaCommVm.SignalAssignments != null)
                pdaCommVm.SignalAssignments.Remove(activeCamConfig, true);
            rtspServerVm?.Remove(activeCamConfig);

            UpdateConfigTree();
        }

        /// <summary>
        /// Throws, like RemoveSelectedCamera, when the selection is not a camera; otherwise returns
        /// the camera's pending-removal flag.
        /// </summary>
        public bool IsSelectedCameraMarkedForRemoval()
        {
            CameraConfigViewModel activeCamConfig = SelectedTreeNode as CameraConfigViewModel;
            if (activeCamConfig == null)
                throw new Exception("ServerConfigViewmodel IsSelectedCameraMarkedForRemoval could not find a camera configuration");
            return activeCamConfig.RequestToRemovePending;
        }

        #region WaitForm Handling

        /// <summary>
        /// Forwards to the control when one exists; otherwise the settings control is not shown
        /// anywhere.
        /// </summary>
        public void LoadSettingsControl(Control camSettingsControl, bool disposeCurrentChild)
        {
            ServerConfigControl serverConfigControlLocal = serverConfigControl;
            if (serverConfigControlLocal != null)
            {
                serverConfigControlLocal.LoadSettingsControl(camSettingsControl, disposeCurrentChild);
            }
        }

        /// <summary>
        /// Nulls the field after closing, so a second call does nothing. WaitForLoadingSettings
        /// relies on this when it calls it first.
        /// </summary>
        private void StopWaitForLoadingSettings()
        {
            if (loadCamWaitForm != null)
            {
                loadCamWaitForm.SafeClose();
                loadCamWaitForm = null;
            }
        }

        /// <summary>
        /// Closes any earlier wait form, then shows a new one modally, so this call blocks until
        /// the form closes, for example through OnCameraSettingsLoadFinished. The form receives cts
        /// as its CancelToken.
        /// </summary>
        public void WaitForLoadingSettings(CancellationTokenSource cts)
        {
            StopWaitForLoadingSettings();

            loadCamWaitForm = new LoadingSettingsWaitForm();
            loadCamWaitForm.CancelToken = cts;
            loadCamWaitForm.ShowDialog();
        }

        #endregion WaitForm Handling
    }
}
