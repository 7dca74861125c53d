/*
 * Represents one leaf entry under a camera in the server configuration tree, pairing a display
 * name with a wizard page control and the camera's view model. The DevExpress virtual tree list
 * reads the name as the node's only cell, gets no children and has every edit cancelled. When the
 * node is clicked, the page control is initialised with the view model and its body is refreshed
 * according to the page type. The storage page also gets a storage editor that is built on first
 * use and kept until Dispose.
 */
using DevExpress.XtraTreeList;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using System;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree
{
	public class CameraConfigTreeNode : IConfigTreeNode, IDisposable, TreeList.IVirtualTreeListData
	{
		private string name = string.Empty;
		private WizardBase configControl;
		private Guid nodeId = Guid.Empty;
		private Guid camConfigId;
		private CameraConfigViewModel camVm;
		private StorageConfigControl storageChild;

		public CameraConfigViewModel CameraVm => camVm;

		/// <summary>
		/// The control may be null; in that case OnClicked does nothing, and TryGetControl and
		/// IsNode report false.
		/// </summary>
		public CameraConfigTreeNode(string nodeName, WizardBase control, Guid configId, CameraConfigViewModel cameraVm)
		{
			name = nodeName;
			configControl = control;
			camConfigId = configId;
			camVm = cameraVm;
		}

		public bool TryGetControl<T>(out T control) where T : WizardBase
		{
			// IsAssignableFrom accepts the exact type and any base of the control's runtime type,
			// so asking for WizardBase succeeds for every non-null control.
			if (configControl == null || !typeof(T).IsAssignableFrom(configControl.GetType()))
			{
				control = null;
				return false;
			}
			else
			{
				control = configControl as T;
				return true;
			}
		}

		public bool IsNode(CamConfigControlType configtype)
		{
			return configControl != null && configControl.ControlType == configtype;
		}

		public void PrepareStorageControl()
		{
			// Built once per node: later calls reuse the same storage editor, so
			// InitStorageLocation and the property-changed hookup run only on the first call.
			if (storageChild == null)
			{
				string offlineStorageLocation = camVm.InitStorageLocation();
				storageChild = new StorageConfigControl(camVm.CreateOrGetStorageConfig(),
                        camVm.ServerConfigVm.GetServerBrowser(), string.Format(Properties.Resources.ServerBrowseCaption, camVm.ServerConfigVm.ServerName),
                        offlineStorageLocation, false);
                camVm.AttachStoragePropertyChangedNotification();
			}
		}

		#region IConfigTreeNode

		public Guid NodeId
		{
			get
			{
				// Created lazily on first read and then kept, so the identifier stays the same for
				// this node but differs between node instances.
				if (nodeId == Guid.Empty)
				{
					nodeId = Guid.NewGuid();
				}
				return nodeId;
			}
		}

		public System.Drawing.Font GetNodeFont()
		{
			return ServerConfigTreeNode.DefaultFont;
		}

		public System.Drawing.Color GetForeGround()
		{
			return System.Drawing.Color.Black;
		}

		public int GetImageIndex()
		{
			return -1;
		}

		public void OnClicked()
		{
			if (configControl == null)
			{
				return;
			}

			// InitData runs before the switch, including for types without a case, so the page is
			// always given this camera's view model.
			configControl.InitData(camVm);
			switch (configControl.ControlType)
			{
				case CamConfigControlType.Info:
					configControl.UpdateBodyControl<CameraInfoControl>(configControl as CameraInfoControl, camConfigId);
					break;
				case CamConfigControlType.Settings:
					// The settings load is started without awaiting, so the body is refreshed
					// right after, before loading finishes.
					camVm.LoadSettingsAsync();
					configControl.UpdateBodyControl<CameraSettingsControl>(configControl as CameraSettingsControl, camConfigId);
					break;
				case CamConfigControlType.Storage:
					// The storage child must exist before LoadControl receives it.
					PrepareStorageControl();
					configControl.LoadControl(storageChild, false);
					configControl.UpdateBodyControl<StorageSettingsControl>(configControl as StorageSettingsControl, camConfigId);
					break;
				default:
					break;
			}
		}

		public string Tooltip { get { return ""; } }
		public bool IsLoading { get { return false; } }

		#endregion IConfigTreeNode

		#region IDisposable
		public void Dispose()
		{
			// Only the reference to the page control is dropped; the storage editor is the one
			// object disposed here, and OnClicked returns early afterwards.
			configControl = null;
			if (storageChild != null)
			{
				storageChild.Dispose();
				storageChild = null;
			}
		}
		#endregion

		#region IVirtualTreeListData

		public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
		{
			info.CellData = name;
		}

		public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
		{
			info.Children = null;
		}

		public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
		{
			info.Cancel = true;
		}
		#endregion

		private bool _showNode = true;
		public bool ShowNode
		{
			get
			{
				return _showNode;
			}
			set
			{
				_showNode = value;
			}
		}
	}
}
