/*
 * Holds the editable RTSP server settings for one server configuration page: the enabled flag, the
 * port, the all-cameras mode and a checkable list of cameras. These values are copied from a
 * RtspServerConfig when the object is built and are written back by SaveSettings. Camera view
 * models come in through SafeAdd and Remove. Their name and type changes keep each CameraWrapper's
 * name and editability current, and CamerasChanged is raised after every list update. The
 * constructor registers an RTSP status diagnose request with the live server; replies reach
 * HandleDiagnoseInfo and are moved to the Parent control's thread before they set Status and
 * StatusColor, and Dispose unregisters the request.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{

	[System.Reflection.Obfuscation]
	public class RtspServerViewModel : BaseBindingObject, IDiagnoseResponseHandler, IDisposable
	{
		/// <summary>
		/// Saved configuration that selection edits are compared against to decide whether a change
		/// is pending.
		/// </summary>
		private RtspServerConfig config;

		public bool ConfigReadOnly => config.ReadOnly;

		/// <summary>
		/// Editing is blocked when the configuration itself is read-only or when the owning server
		/// configuration is not in edit mode.
		/// </summary>
		public bool ReadOnly => ConfigReadOnly || !serverConfig.IsEditMode;

		private ServerConfigViewmodel serverConfig;
		private CCServer server;

		/// <summary>
		/// Guards _cameras and viewmodels; events and HasPendingChanges are raised only after the
		/// lock is released.
		/// </summary>
		private object changeLock;

		private List<CameraConfig.CameraConfigViewModel> viewmodels;
		
		public event Action CamerasChanged;

		public RtspServerViewModel(RtspServerConfig rtspConfig, ServerConfigViewmodel configVm)
		{
			// Throws when configVm is null; the live server is taken from it and must be set,
			// since it is used a few lines below.
			serverConfig = configVm ?? throw new Exception("Unreferenced ServerConfigViewmodel passed");
			server = serverConfig.LiveServerVm;
			changeLock = new object();
			viewmodels = new List<CameraConfig.CameraConfigViewModel>();
			_cameras = new List<CameraWrapper>();

			
			// A null config is replaced by a default RtspServerConfig, so config is never null
			// after construction.
			if(rtspConfig == null)
			{
				// no config
				config = new RtspServerConfig();
				// use default values initialized
			}
			else
			{
				// use config
				config = rtspConfig;
			}

			// Edits go to these fields, and config keeps the saved values until SaveSettings.
			_enabled = config.Enabled;
			_portNr = config.PortNr;
			_enabledAllCameras = config.EnabledAllCameras;

			_status = "";
			_statusColor = Color.LightGray;

			// Status replies come back through HandleDiagnoseInfo until Dispose calls
			// ClearRequests.
			server.SetRequests(new DiagnoseRequest[] { new DiagnoseRequest(CCDiagnoseType.RTSPServerStatus) }, 1000, this);
		}

		public Control Parent { get; set; }

		private bool _hasPendingChanges;
		public bool HasPendingChanges
		{
			get => _hasPendingChanges;
			set
			{
				// Only a real change notifies and refreshes the config tree, so repeated sets of
				// the same value do nothing.
				if(_hasPendingChanges != value)
				{
					_hasPendingChanges = value;
					RaisePropertyChanged(nameof(HasPendingChanges));
					serverConfig?.UpdateConfigTree();
				}
			}
		}

		private bool _enabled;
		public bool Enabled
		{
			get => _enabled;
			set
			{
				if(_enabled != value)
				{
					_enabled = value;
					RaisePropertyChanged(nameof(Enabled));
					HasPendingChanges = true;
				}
			}
		}

		private int _portNr;
		public int PortNr
		{
			get => _portNr;
			set
			{
				if(_portNr != value)
				{
					_portNr = value;
					RaisePropertyChanged(nameof(PortNr));
					HasPendingChanges = true;
				}
			}

		}

		private bool _enabledAllCameras;
		/// <summary>
		/// The value is inverted: true is exposed as 0 and false as 1. The setter treats only 1 as
		/// false, so 0, 2 or -1 all mean true.
		/// </summary>
		public int EnabledAllCameras // this is deliberatly in integer
		{
			get => _enabledAllCameras ? 0 : 1;
			set
			{
				bool newValue = value == 1 ? false : true;
				if(_enabledAllCameras != newValue)
				{
					_enabledAllCameras = newValue;
					RaisePropertyChanged(nameof(EnabledAllCameras));
					HasPendingChanges = true;
				}
			}
		}

		private List<CameraWrapper> _cameras;
		public List<CameraWrapper> Cameras
		{
			get
			{
				// Returns copies made under the lock, so callers can change or iterate them
				// without touching the internal wrappers or racing SafeAdd and Remove.
				List<CameraWrapper> cams = new List<CameraWrapper>();

				lock(changeLock)
				{
					foreach(var item in _cameras)
					{
						cams.Add(new CameraWrapper(item));
					}
				}

				return cams;
			}
		}


		private Color _statusColor;
		public Color StatusColor
		{
			get => _statusColor;
			set
			{
				if(_statusColor != value)
				{
					_statusColor = value;
					RaisePropertyChanged(nameof(StatusColor));
				}
			}
		}

		private string _status;
		public string Status
		{
			get => _status;
			set
			{
				if(_status != value)
				{
					_status = value;
					RaisePropertyChanged(nameof(Status));
				}
			}
		}


		/// <summary>
		/// The parameter shadows the config field, so the values are written to the object passed
		/// in, not to the saved configuration.
		/// </summary>
		public void SaveSettings(RtspServerConfig config)
		{
			if(config == null)
				return;

			config.Enabled = _enabled;
			config.PortNr = _portNr;

			config.EnabledAllCameras = _enabledAllCameras;

			// Only checked cameras are saved; unchecked and disallowed ones are left out of
			// SelectedCameras.
			List<string> cams = new List<string>();
			lock(changeLock)
			{
				foreach(var item in _cameras)
				{
					if(item.IsChecked)
						cams.Add(item.ID);
				}
			}

			config.SelectedCameras = cams;

		}

		/// <summary>
		/// If allowed to change, will set internal value and notify change
		/// </summary>
		/// <param name="id"></param>
		/// <param name="isChecked"></param>
		public void ChangeCameraSelectionState(string id, bool isChecked)
		{
			// The change counts only if the new state differs from the saved selection. Unchecking
			// a saved camera sets the flag, but checking it again does not clear it.
			bool hadPendingChanges = false;

			lock(changeLock)
			{
				foreach(var item in _cameras)
				{
					if(item.ID == id)
					{
						// Cameras that cannot be edited, and IDs not in the list, leave the
						// selection unchanged.
						if(!item.AllowEdit)
							break;

						hadPendingChanges = config.SelectedCameras.Contains(id) != isChecked;
						item.IsChecked = isChecked;
						break;
					}
				}
			}
			if(hadPendingChanges)
				HasPendingChanges = true;
		}


		public void Dispose()
		{
			// Unsubscribing stops the camera view models from calling OnVMPropertyChanged after
			// disposal.
			lock(changeLock)
			{
				foreach(var item in viewmodels)
				{
					item.PropertyChanged -= OnVMPropertyChanged;
				}
				viewmodels.Clear();
			}

			server.ClearRequests(this);

			Parent = null;
		}

		/// <summary>
		/// Unknown and Composite cameras can never be selected for RTSP.
		/// </summary>
		private bool IsCameraTypeAllowed(CameraType type)
		{
			return type != CameraType.Unknown
				&& type != CameraType.Composite;
		}

		public void SafeAdd(CameraConfigViewModel vm)
		{
			if(vm == null)
				return;
			bool changed = false;
			lock(changeLock)
			{
				vm.PropertyChanged += OnVMPropertyChanged;
				viewmodels.Add(vm);

				// add to list of CameraWrapper items
				CameraWrapper item = new CameraWrapper(vm.CameraId, vm.CameraName, IsCameraTypeAllowed(vm.CamType.Type));
				// A camera starts checked only if it was saved as selected and its type is
				// allowed.
				item.IsChecked = config.SelectedCameras.Contains(vm.CameraId) && IsCameraTypeAllowed(vm.CamType.Type);

				// A saved camera with a disallowed type ends up unchecked, so the next save would
				// differ from the stored selection; that is flagged as a pending change.
				changed = config.SelectedCameras.Contains(vm.CameraId) && !item.IsChecked;

				_cameras.Add(item);
			}
			CamerasChanged?.Invoke();
			if(changed)
				HasPendingChanges = true;

		}

		public void Remove(CameraConfigViewModel vm)
		{
			if(vm == null)
				return;
			bool changed = false;
			lock(changeLock)
			{
				// Matched by CameraId rather than by reference, so a different instance for the
				// same camera still removes the registered one.
				CameraConfigViewModel cameraConfigViewModel = viewmodels.Find(cam => cam.CameraId == vm.CameraId);
				if(cameraConfigViewModel != null)
				{
					viewmodels.Remove(cameraConfigViewModel);
					cameraConfigViewModel.PropertyChanged -= OnVMPropertyChanged;
					// Removing a saved camera changes what SaveSettings would write, so it counts
					// as a pending change.
					changed = config.SelectedCameras.Contains(cameraConfigViewModel.CameraId);
				}

				// remove from list of CameraWrapper items
				CameraWrapper item = _cameras.FirstOrDefault(w => w.ID == vm.CameraId);
				if(item != null)
					_cameras.Remove(item);
			}
			CamerasChanged?.Invoke();
			if(changed)
				HasPendingChanges = true;
		}

		private void OnVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(!(sender is CameraConfigViewModel vm))
				return;

			// react on name and type changes
			if(e.PropertyName != nameof(CameraConfigViewModel.CameraName)
				&& e.PropertyName != nameof(CameraConfigViewModel.CamType))
				return;

			bool changed = false;

			lock(changeLock)
			{
				foreach(var item in _cameras)
				{
					if(item.ID == vm.CameraId)
					{
						item.Name = vm.CameraName;
						// A disallowed type unchecks and locks the camera. It counts as a change
						// only if the camera was checked, and a type that becomes allowed again
						// does not re-check it.
						if(!IsCameraTypeAllowed(vm.CamType.Type))
						{
							changed = item.IsChecked;
							item.IsChecked = item.AllowEdit = false;
						}
						else
							item.AllowEdit = true;
						break;
					}
				}
			}
			CamerasChanged?.Invoke();
			if(changed)
				HasPendingChanges = true;

		}

		public void HandleDiagnoseInfo(string serverName, int requestId, List<object> res)
		{
			if(res != null && res.Count > 0)
			{
				// Only the first result is read; an object that is not an RTSPServerDiag becomes
				// null and is shown as server unavailable.
				RTSPServerDiag info = res[0] as RTSPServerDiag;
				UpdateInfo(info);
			}
			else
			{
				// display error in GUI
				UpdateInfo(null);
			}
		}

		private void UpdateInfo(RTSPServerDiag info)
		{
			// Without a live Parent, status updates are dropped because there is no thread to
			// marshal to.
			if(Parent == null)
				return;

			if(Parent.Disposing || Parent.IsDisposed)
				return;

			if(Parent != null && Parent.InvokeRequired)
			{
				// Re-enters UpdateInfo on the control's thread, where the Parent checks run again
				// before the properties change.
				Parent.BeginInvoke((Action<RTSPServerDiag>)UpdateInfo, info);
				return;
			}

			if(info == null)
			{
				// server not available
				Status = "";
				StatusColor = Color.LightGray;
				return;
			}

			switch(info.Status)
			{
				case RTSPStatus.Running:
					Status = string.Format(Resources.RTSP_Status_Running, info.PortNr);
					StatusColor = Color.Lime;
					break;
				case RTSPStatus.NotRunning:
					Status = Resources.RTSP_Status_Stopped;
					StatusColor = Color.LightGray;
					break;
				case RTSPStatus.Disabled:
					Status = Resources.RTSP_Status_Disabled;
					StatusColor = Color.LightGray;
					break;
				case RTSPStatus.Error:
					// The server's error text is shown when it is present; otherwise the generic
					// unknown-error text is used.
					Status = string.IsNullOrWhiteSpace(info.ErrorMessage) ? Resources.RTSP_Status_Error_Unknown : info.ErrorMessage;
					StatusColor = Color.Red;
					break;
				default:
					Status = Resources.RTSP_Status_Unknown;
					StatusColor = Color.LightGray;
					break;
			}
		}
	}


	////////////////////////////////////////////////////////////////////////////////////////
	// CameraWrapper class 
	////////////////////////////////////////////////////////////////////////////////////////
	public class CameraWrapper : IComparable<CameraWrapper>, qualelia.CaptureCAM.Controls.General.ICheckedListboxItem
	{
		public string ID;
		public string Name { get; set; }
		public bool AllowEdit { get; set; }

		public CameraWrapper(string id, string name, bool allowEdit)
		{
			ID = id;
			Name = name;
			AllowEdit = allowEdit;
		}

		public CameraWrapper(CameraWrapper cameraWrapper)
		{
			ID = cameraWrapper.ID;
			Name = cameraWrapper.Name;
			AllowEdit = cameraWrapper.AllowEdit;
			IsChecked = cameraWrapper.IsChecked;
		}

		/// <summary>
		/// A null other gives -1, placing this wrapper before null. Otherwise wrappers are ordered
		/// by ID alone.
		/// </summary>
		public int CompareTo(CameraWrapper other)
		{
			if(other == null)
				return -1;
			return ID.CompareTo(other.ID);
		}

		public bool IsChecked { get; set; }

		#region ICheckedListboxItem Members
		/// <summary>
		/// Equality is ID-based; an item that is not a CameraWrapper becomes null, compares as -1,
		/// and is therefore never equal.
		/// </summary>
		public bool Equals(qualelia.CaptureCAM.Controls.General.ICheckedListboxItem other)
		{
			return CompareTo(other as CameraWrapper) == 0;
		}

		public int[] GetCheckedIndices()
		{
			return null;
		}
		#endregion
	}
}
