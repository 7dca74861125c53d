/*
 * View-model for a camera's replay and live stream ports, bound to the UI through property-change
 * notifications. Init loads values from CameraStreamConfig into properties, and UpdateSettings
 * writes them back. The sign of LiveStreamPortNr records whether the live port is fixed. An
 * optional additional stream source receives the same init, refresh and update calls and supplies
 * extra controls; AttachAdditionalStreamSource decides whether such streams are supported and
 * collects the reasons when they are not. It must be attached before Init for the source to
 * receive the default live port.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
	public class StreamPortConfig : BaseBindingObject
	{
		#region Properties

		public CameraConfigViewModel CameraVm { get; private set; }

		public const string ReplayPortNrPropName = "ReplayPortNr";

		private int _replayPortNr;
		public int ReplayPortNr
		{
			get { return _replayPortNr; }
			set
			{
				// Each setter raises a change only when the value actually differs.
				if (_replayPortNr != value)
				{
					_replayPortNr = value;
					RaisePropertyChanged(ReplayPortNrPropName);
				}
			}
		}

		public const string LivePortNrPropName = "LivePortNr";

		private int _livePortNr;
		public int LivePortNr
		{
			get { return _livePortNr; }
			set
			{
				if (_livePortNr != value)
				{
					_livePortNr = value;
					RaisePropertyChanged(LivePortNrPropName);
				}
			}
		}

		public const string WithFixedLivePortNrPropName = "WithFixedLivePortNr";

		private bool _withFixedLivePortNr;
		public bool WithFixedLivePortNr
		{
			get { return _withFixedLivePortNr; }
			set
			{
				if (_withFixedLivePortNr != value)
				{
					_withFixedLivePortNr = value;
					RaisePropertyChanged(WithFixedLivePortNrPropName);
				}
			}
		}

		private CameraStreamConfig camStreamConfig;
		public CameraStreamConfig CamStreamConfig
		{
			get { return camStreamConfig; }
		}

		public const string SourceSupportsAdditionalStreamsPropName = "SourceSupportsAdditionalStreams";
		private bool _sourceSupportsAdditionalStreams;
		public bool SourceSupportsAdditionalStreams
		{
			get { return _sourceSupportsAdditionalStreams; }
			set
			{
				if (_sourceSupportsAdditionalStreams != value)
				{
					_sourceSupportsAdditionalStreams = value;
					RaisePropertyChanged(SourceSupportsAdditionalStreamsPropName);
				}
			}
		}
		private IAdditionalStreamSource additionalStreamSource;
		/// <summary>
		/// Version triple passed to CheckServerVersion when deciding whether secondary streaming is
		/// supported.
		/// </summary>
		private static int[] minServerVersionForSecondaryStreaming = new int[] { 4, 1, 0 };

		#endregion Properties

		public StreamPortConfig(CameraStreamConfig config, CameraConfigViewModel camVm)
		{
			// A null config is replaced by a new default one so later members can read it.
			camStreamConfig = (config == null) ? new CameraStreamConfig() : config;
			CameraVm = camVm;
		}

		public void Init(DevExpress.XtraEditors.SpinEdit seReplayPort, DevExpress.XtraEditors.SpinEdit seLivePort)
		{
			ReplayPortNr = camStreamConfig.ReplayStreamPortNr.CheckSpinValue(seReplayPort);
			int liveStreamPort = camStreamConfig.LiveStreamPortNr;
			// A positive stored value means a fixed port. Zero or a negative value means not
			// fixed, with the absolute value shown. For example, -8554 gives WithFixedLivePortNr
			// false and LivePortNr 8554.
			if (liveStreamPort > 0)
			{
				WithFixedLivePortNr = true;
				LivePortNr = liveStreamPort.CheckSpinValue(seLivePort);
			}
			else
			{
				WithFixedLivePortNr = false;
				LivePortNr = (liveStreamPort * -1).CheckSpinValue(seLivePort);
			}

			if (additionalStreamSource != null)
			{
				// The additional source is given the live port only after that port has been set.
				additionalStreamSource.InitDefaultLivePortNr(this.LivePortNr);
			}
		}

		public void RefreshEnabledBindings()
		{
			// Re-raising this change, even though the value is unchanged, makes bound enabled
			// states re-evaluate.
			RaisePropertyChanged(WithFixedLivePortNrPropName);

			if (additionalStreamSource != null)
			{
				#region Secondary Streaming

				additionalStreamSource.RefreshEnabledBindings();

				#endregion Secondary Streaming
			}
		}

		public void UpdateSettings(qualelia.CaptureCAM.CameraConfig camConfig)
		{
			if (camStreamConfig == null)
				return;

			camStreamConfig.ReplayStreamPortNr = ReplayPortNr;
			// This reverses the sign encoding from Init: port 8554, not fixed, is stored as -8554.
			// A port of 0 is stored as 0 and reads back as not fixed.
			camStreamConfig.LiveStreamPortNr = LivePortNr * (WithFixedLivePortNr ? 1 : -1);

			if (additionalStreamSource != null)
			{
				#region Secondary Streaming

				additionalStreamSource.UpdateAdditionalStreamSettings(camConfig);

				#endregion Secondary Streaming
			}
		}

		internal void AttachAdditionalStreamSource(IAdditionalStreamSource source)
		{
			additionalStreamSource = source;
			AdditionalStreamNotSupportedMessages.Clear();

			// Both checks always run, so both reasons can be collected. Support is false if either
			// check fails.
			bool bResult = true;
			if (source == null || source.AllowAdditionalStreaming == false)
			{
				AdditionalStreamNotSupportedMessages.Add(Resources.CameraConfiguration_SecondaryStreaming_SourceNotSupported);
				bResult = false;
			}

			if (!this.CameraVm.ServerConfigVm.CheckServerVersion(minServerVersionForSecondaryStreaming[0], minServerVersionForSecondaryStreaming[1], minServerVersionForSecondaryStreaming[2]))
			{
				AdditionalStreamNotSupportedMessages.Add(Resources.CameraConfiguration_SecondaryStreaming_ServerNotSupported);
				bResult = false;
			}

			this.SourceSupportsAdditionalStreams = bResult;
		}

		public List<string> AdditionalStreamNotSupportedMessages = new List<string>();

		public bool ConfigReadOnly
		{
			get { return camStreamConfig.ReadOnly; }
		}

		/// <summary>
		/// Locked when the config itself is read-only or the server view model is not in edit mode.
		/// ReadOnlyAltStream ignores the config flag and uses the source's own ReadOnly instead.
		/// </summary>
		public bool ReadOnly
		{
			get { return (ConfigReadOnly || (CameraVm != null && CameraVm.ServerConfigVm != null && !CameraVm.ServerConfigVm.IsEditMode)); }
		}

		public bool ReadOnlyAltStream
		{
			get { return ((CameraVm != null && CameraVm.ServerConfigVm != null && !CameraVm.ServerConfigVm.IsEditMode) || (additionalStreamSource != null && additionalStreamSource.ReadOnly)); }
		}

		internal bool GetAdditionalControls(out Control[] controls)
		{
			// Returns true only when a source is attached and it supplies a non-null control
			// array.
			if (additionalStreamSource != null)
			{
				controls = additionalStreamSource.AdditionalStreamConfigControls;
				return (controls != null);
			}
			else
			{
				controls = null;
				return false;
			}
		}

		internal void DisposeAdditionalControls()
		{
			if (additionalStreamSource != null)
			{
				additionalStreamSource.DisposeAdditionalStreamControls();
			}
		}
	}
}
