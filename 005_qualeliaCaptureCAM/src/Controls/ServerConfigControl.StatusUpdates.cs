/*
 * Handles drops onto the configuration tree, the wait form and status callbacks of the service
 * monitor, the diagnostics-monitor switches, and the lock indicator for the server configuration
 * control. A drop reads the dragged user or camera lists and DropNode from shared fields, applies
 * the change through configVm or the dropped view model, then clears those fields. The wait-form
 * methods move onto the UI thread and share the iWaitingFormDisplay flag, so a Start call shows a
 * form only when the flag is 0, and StopWaitForm sets it back to 0. Among the Monitor properties
 * only MonitorLicense returns true, and SetLicenseInfo uses the incoming license to set the
 * MaxValue of repFpsExhaustion.
 */
namespace qualelia.CaptureCAM.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Windows.Forms;
	using DevExpress.Data;
	using DevExpress.Data.Filtering;
	using DevExpress.Utils;
	using DevExpress.XtraBars;
	using DevExpress.XtraEditors;
	using DevExpress.XtraTreeList;
	using DevExpress.XtraTreeList.Nodes;
	using qualelia.CaptureCAM.Utility;
	using qualelia.CaptureCAM.ViewModel.ServerConfig;
	using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
	using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
	using qualelia.CaptureCAM.ViewModel.ServerConfig.License;
	using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
	using qualelia.CaptureCAM.Properties;
	using qualelia.CaptureCAM.Util;
	using qualelia.View.velveNor;
	using DevExpress.XtraLayout;
	using DevExpress.XtraSplashScreen;
	using LayoutVisibility = DevExpress.XtraLayout.Utils.LayoutVisibility;

	public partial class ServerConfigControl : BaseQualeliaDxControl, IVisualRibbonProvider, IServiceMonitor, IBodyControlContainer, IFormInvoker, ICamDiagnosticsMonitor
	{

        #region DragDrop Node code
        private void configTree_DragDrop(object sender, DragEventArgs e)
        {
            if (bConfigTreeDisabled)
                return;

            // User objects are checked first, so if both lists hold items only the user branch
            // runs because of the else-if below.
            bool isDraggingUserObject = draggingUserObjects != null && draggingUserObjects.Count > 0;
            bool isDraggingCamObject = draggingCamObjects != null && draggingCamObjects.Count > 0;

            // This early return leaves DropNode and both drag lists as they are; only a drop that
            // gets past here clears them at the end.
            if (DropNode == null || !(isDraggingUserObject || isDraggingCamObject))
                return;

            configTree.Selection.Clear();
            prevSelectedNode = DropNode;

            // Check user objects
            if (isDraggingUserObject)
            {
                // The as-cast gives null when the target row is not a UserViewModel, so nothing is
                // applied, but the drag fields are still reset below.
                UserViewModel droppedTreeNode = configTree.GetDataRecordByNode(DropNode) as UserViewModel;

                if (droppedTreeNode != null)
                {
                    droppedTreeNode.OnClicked();
                    configVm.SetActiveSelectedNode(droppedTreeNode,false);

                    // A group target receives each dragged object through AddMembers; any other
                    // user target has AddToGroup called once for each dragged object.
                    if (droppedTreeNode.IsUserGroup)
                        draggingUserObjects.ForEach(draggingObject => droppedTreeNode.AddMembers(draggingObject));
                    else
                        draggingUserObjects.ForEach(draggingObject => droppedTreeNode.AddToGroup(draggingObject));
                }
            }
                // Check cameraconfig objects
            else if (isDraggingCamObject)
            {
                var droppedTreeNode = configTree.GetDataRecordByNode(DropNode) as CameraConfigViewModel;

                if (droppedTreeNode != null)
                {
                    // The dragged cameras are inserted ahead of the target camera, and
                    // RefreshDataSource makes the tree show the new order.
                    configVm.InsertCamsBefore(draggingCamObjects, droppedTreeNode);
                    configTree.RefreshDataSource();
                }
            }

            // Clearing these fields means a later DragDrop returns early unless a new drag fills
            // them again.
            DropNode = null;
            draggingUserObjects = null;
            draggingCamObjects = null;
        }

        /// <summary>
        /// Allows the drop only while DropNode is non-null, passing on whatever effect the source
        /// allows; when the tree is disabled, Effect is left unchanged.
        /// </summary>
        private void configTree_DragOver(object sender, DragEventArgs e)
        {
            if (bConfigTreeDisabled)
                return;

            if (DropNode == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            else
            {
                e.Effect = e.AllowedEffect;
            }
        }
	    #endregion

        #region IServiceMonitor Members

        /// <summary>
        /// All three Start methods go through ShowWaitingForm and differ only in the message they
        /// show.
        /// </summary>
        public void StartWaitForLoading()
        {
            ShowWaitingForm(Resources.CameraConfiguration_Loading);
        }

        public void StartWaitForSavingConfig()
        {
            ShowWaitingForm(Resources.ServerConfiguration_SavingConfig);
        }

        public void StartWaitForRestartCamera()
        {
            ShowWaitingForm(Resources.ServerConfiguration_RebootCamera);
        }

	    private void ShowWaitingForm(string message)
	    {
	        bool ret;
	        // Off the UI thread this re-runs ShowWaitingForm on the UI thread and returns here; ret
	        // is true in that case.
	        this.SafeInvoke(new Action<string>(ShowWaitingForm), out ret, message);
	        if (ret)
	        {
	            return;
	        }
	        // The flag is claimed on the UI thread, so only one wait form is requested until
	        // StopWaitForm resets the flag to 0.
	        if (Interlocked.Exchange(ref iWaitingFormDisplay, 1) != 0)
	            return;
	        // The flag is already 1 at this point, so later Start calls also return until
	        // StopWaitForm runs, even if no form was shown.
	        if (SplashScreenManager.FormInPendingState)
	            return;// don't show another waitform
	        // Resources.Progress_PleaseWait is passed as the caption and the given message as the
	        // description.
	        SplashScreenManager.ShowDefaultWaitForm(Resources.Progress_PleaseWait, message);
	    }

        /// <summary>
        /// Moves onto the UI thread like ShowWaitingForm, and resets the flag in finally so that a
        /// failed close still lets the next Start call show a form.
        /// </summary>
        public void StopWaitForm()
        {
            bool ret;
            this.SafeInvoke(new Action(StopWaitForm),out ret);
            if (ret)
                return;
            try
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
            catch (Exception) { } // when the spooler fails (e.g. it is down), exceptions are generated
            finally
            {
                Interlocked.Exchange(ref iWaitingFormDisplay, 0);
            }
        }

        public void UpdateStatus(string servername, CCStatus status)
        {
           
		}

        public void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly)
        {
           
        }

        public void SetLicenseInfo(string servername, LicenseInfo licenseInfo)
        {
            bool ret;
            // SafeInvoke re-runs this method on the UI thread when needed, because it writes to an
            // editor.
            this.SafeInvoke(new Action<string, LicenseInfo>(SetLicenseInfo), out ret, servername, licenseInfo);
            if (ret)
                return;

            // No change is made while the editor is missing or no license arrived.
            if (repFpsExhaustion != null && licenseInfo != null)
            {
                // The received LicenseInfo is loaded into a new CCLicense, and its
                // ServerLicense.FrameRate becomes the upper bound of repFpsExhaustion.
                CCLicense cci = new CCLicense();
                cci.UpdateLicense(licenseInfo);

                (repFpsExhaustion).SetNumValue("MaxValue", cci.ServerLicense.FrameRate);
            }
        }
        public void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo)
        {
        }

        public void ConnectionLost(string servername)
        {
        }
        #endregion
        
        #region ICamDiagnosticsMonitor Members

        public void UpdateCameraStatistics(List<byte[]> diagnostics)
        {
        }

        /// <summary>
        /// These fixed answers turn on license monitoring only, which matches SetLicenseInfo above.
        /// </summary>
        public bool MonitorCameraStatus
        {
            get { return false; }
        }

        public bool MonitorCameraStatusOnly
        {
            get { return false; }
        }

        public string CameraIdToMonitor
        {
            get { return null; }
        }

        public bool MonitorLicense
        {
            get { return true; }
        }
		public bool MonitorClientsInfo
		{
			get { return false; }
		}

        public bool MonitorCameraStatistics
        {
            get { return false; }
        }
		public bool MonitorRtspClientsInfo
		{
			get
			{
				return false;
			}
		}

        public List<DiagnoseRequest> GetCameraStatisticsRequests()
        {
            return null; 
        }

        public bool ForceUpdate { get; set; }

       
        #endregion
        /// <summary>
        /// Returns at once if the control is disposed or being disposed. Off the UI thread it
        /// queues itself with BeginInvoke and returns without waiting.
        /// </summary>
        private void SwitchLockVisibility(bool bVisible)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(SwitchLockVisibility), new object[] { bVisible });
                return;
            }

            // The server label keeps 15 of right padding in both cases. Its left padding is 0
            // while the lock is shown and 15 while the lock is hidden.
            if (bVisible)
            {
                layoutLock.Visibility = LayoutVisibility.Always;
                lblServerName.Padding = new Padding(0, 0, 15, 0);
            }
            else
            {
                layoutLock.Visibility = LayoutVisibility.Never;
                lblServerName.Padding = new Padding(15, 0, 15, 0);
            }
        }

	}
}
