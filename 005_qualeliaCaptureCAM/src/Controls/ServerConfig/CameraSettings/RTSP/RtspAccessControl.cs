/*
 * Builds the editor for an RTSP camera source and lets the user choose which servers apply through
 * a radio group. The constructor requires an RtspSource, fills the radio group with RtspServerMask
 * options, moves the server group out of this control through AttachExtraControl, and then wires
 * the data bindings. Changes to the bound ServerMask set or clear the address input mask.
 */
using System;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP
{
	public class RtspAccessControl : BaseCameraAccessControl
	{
        qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.RtspSource config;
        qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.RtspServerMask _serverMask;
	
		public const string ServerMaskPropName = nameof(ServerMask);
		
		public RtspAccessControl(qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.BaseCameraSource source)
		: base(source)
		{
			// For any source that is not an RtspSource the cast gives null, so construction throws
			// before any control is built.
			this.config = source as qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.RtspSource;
			if (this.config == null)
				throw new Exception("Unreferenced OnvifSource passed");

			InitializeComponent();
			
			// This must run after InitializeComponent, which creates the radio group.
			this.radiogroupApplyServer.Properties.Items.AddRange(qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.RtspServerMask.CreateRadioGroups());
			
			//move out of tab
			Controls.Remove(this.groupServer);
			AttachExtraControl(this.groupServer);

			InitBinding();
		}
		
		void InitBinding()
		{
			// DataSourceUpdateMode.Never makes this binding one-way, so config sets ServerMask
			// here and this control never writes it back.
			this.DataBindings.Add(ServerMaskPropName, config, ServerMaskPropName, false, DataSourceUpdateMode.Never);
			
			// The radio group writes its selection into config's ServerMask as soon as the
			// selection changes.
			this.radiogroupApplyServer.DataBindings.Add("EditValue", config, ServerMaskPropName, false, DataSourceUpdateMode.OnPropertyChanged);
						
			config.BindEditMode(this.radiogroupApplyServer);
			// Runs only after both bindings exist.
			config.LoadServerMask();
		}

		public qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.RtspServerMask ServerMask
		{
			get
			{ 
				return _serverMask;
			}
			set
			{
				if (this._serverMask != value)
				{
					// The old mask is kept before the overwrite so it can be removed. For example,
					// a change from a mask to null calls RemoveAddressInputMask with the old mask.
					string oldMask = this._serverMask?.Mask;
					_serverMask = value;
					if (this._serverMask?.Mask != null)
					{
						this.SetAddressInputMask(this._serverMask.Mask);
					}
					else
					{
						this.RemoveAddressInputMask(oldMask);
						this.DisableAddressInputMask();
					}
				}
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Designer Generated Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RtspAccessControl));
			this.groupServer = new DevExpress.XtraEditors.GroupControl();
			this.radiogroupApplyServer = new DevExpress.XtraEditors.RadioGroup();
			((System.ComponentModel.ISupportInitialize)(this.groupServer)).BeginInit();
			this.groupServer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.radiogroupApplyServer.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// groupServer
			// 
			this.groupServer.Controls.Add(this.radiogroupApplyServer);
			resources.ApplyResources(this.groupServer, "groupServer");
			this.groupServer.Name = "groupServer";
			// 
			// radiogroupApplyServer
			// 
			resources.ApplyResources(this.radiogroupApplyServer, "radiogroupApplyServer");
			this.radiogroupApplyServer.Name = "radiogroupApplyServer";
			this.radiogroupApplyServer.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			// 
			// RtspAccessControl
			// 
			this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("RtspAccessControl.Appearance.BackColor")));
			this.Appearance.Options.UseBackColor = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupServer);
			this.Name = "RtspAccessControl";
			this.Controls.SetChildIndex(this.groupServer, 0);
			((System.ComponentModel.ISupportInitialize)(this.groupServer)).EndInit();
			this.groupServer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.radiogroupApplyServer.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.GroupControl groupServer;
		private DevExpress.XtraEditors.RadioGroup radiogroupApplyServer;
		#endregion
	}
}
