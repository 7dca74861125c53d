/*
 * Shows a live preview of one camera inside a settings tab, or a red notice when the logged-in
 * user lacks view rights. OnShown asks CamViewManager for a preview manager keyed by this
 * control's Guid and docks either the manager's view control or the notice label to fill the
 * control. OnHide and Dispose release the view through DisposeCamview, which cleans up the manager
 * under the same Guid.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.LiveView.Channel;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraOverview {
	public class CameraPreviewControl : Control, ICameraTabbedInfo {

		private CamViewManager mgr;
		private string _server;
		private string _camera;
		private string _camId;

		/// <summary>
		/// Fixed for the control's lifetime, so every request and cleanup refers to the same
		/// manager entry.
		/// </summary>
		private Guid camViewMgrId = Guid.NewGuid();
		private LabelControl lblNotAuthorized;
		/// <summary>
		/// Static, so one bold font is shared by all instances.
		/// </summary>
		private static Font _notAuthorizedFont = null;
		private Control camview = null;
		private ServerConfigViewmodel _serverVm;

		public CameraPreviewControl(string serverName, string cameraName, string camId, ServerConfigViewmodel serverVm) {
			if(serverVm == null) {
				throw new Exception("Unreferenced ServerConfigViewmodel passed in CameraPreviewControl ctor");
			}
			_serverVm = serverVm;
			_server = serverName;
			_camera = cameraName;
            _camId = camId;
		}

		protected override void Dispose(bool disposing) {
			DisposeCamview();
			if(lblNotAuthorized != null) {
				lblNotAuthorized.Dispose();
				lblNotAuthorized = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Detaches the view and drops the manager reference, so a later OnShown starts fresh.
		/// </summary>
		private void DisposeCamview() {
			if(camview != null) {
				this.Controls.Remove(camview);
			}
			camview = null;
			CamViewManager.CleanupCamManager(camViewMgrId);
			mgr = null;
		}

		#region ICameraTabbedInfo
		// DO NOT REMOVE EVEN IF SEEMINGLY NOT USED ANYMORE

		public void OnHide(CameraConfigViewModel callingVm) {
			DisposeCamview();
		}
		public void OnShown(CameraConfigViewModel callingVm) {

			var usrLoggedIn = _serverVm.CurrentLoggedInUser;
			
			// Tears down a manager left from an earlier show before requesting a new one.
			if(mgr != null) {
				DisposeCamview();
			}
			if(CamViewManager.GetPreviewCamManager(camViewMgrId, CamViewManagerNamespace.Preview, _server, _camera, _camId, usrLoggedIn, out mgr)) {

				// Removes whatever child is present; when no manager is obtained, nothing is
				// added.
				this.Controls.Clear();
				camview = null;
                // A null user skips the rights check and gets the preview.
                if(usrLoggedIn != null && !usrLoggedIn.IsAllowed(_camId, (uint)CamRights.ListenView)) {
					// The label is built once and reused, since clearing only detaches it.
					if(lblNotAuthorized == null) {
						lblNotAuthorized = new LabelControl();
						lblNotAuthorized.AutoSizeMode = LabelAutoSizeMode.Vertical;

						lblNotAuthorized.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
						lblNotAuthorized.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
						lblNotAuthorized.Font = GetNotAuthorizedFont();
						lblNotAuthorized.ForeColor = FormSkinManager.QualeliaColors.Red;
						lblNotAuthorized.Dock = DockStyle.Fill;
						lblNotAuthorized.Text = Properties.Resources.CameraPreview_NotAllowed;
					}
					this.Controls.Add(lblNotAuthorized);
					return; 
				}
				else {
					camview = mgr.CamViewControl;
					camview.Dock = DockStyle.Fill;
                    this.Controls.Add(camview);
				}
			}
		}
        #endregion

		private Font GetNotAuthorizedFont() {
			if(_notAuthorizedFont != null) {
				return _notAuthorizedFont;
			}
			// Reads the label's font family, so the label must exist first.
			_notAuthorizedFont = new Font(lblNotAuthorized.Appearance.Font.FontFamily, 12, FontStyle.Bold);
			return _notAuthorizedFont;
		}
	}
}
