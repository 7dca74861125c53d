/*
 * View-model for an analog source on a UxH264 board. It adds board, frame-rate divider, maximum
 * bitrate and video quality to the base analog properties. Init copies values from
 * UxH264SourceConfig into properties through CheckSpinValue against the editor controls or static
 * ranges. UpdateSettings writes them back and then calls the base class. Board and connector are
 * zero-based in the config but one-based in the UI.
 */
using System.Reflection;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using qualelia.CaptureCAM.Util;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
	[Obfuscation]
	public class UxH264AnalogSource : BaseAnalogSource
	{
		#region Properties

		public const string BoardPropName = "Board";

		private int _board;
		public int Board
		{
			get { return _board; }
			set
			{
				if (_board != value)
				{
					_board = value;
					RaisePropertyChanged(BoardPropName);
				}
			}
		}

		public const string FrameRateDividerPropName = "FrameRateDivider";

		private int _frameRateDivider;
		public int FrameRateDivider
		{
			get { return _frameRateDivider; }
			set
			{
				if (_frameRateDivider != value)
				{
					_frameRateDivider = value;
					RaisePropertyChanged(FrameRateDividerPropName);
				}
			}
		}

		public const string MaxBitRatePropName = "MaxBitRate";

		private int _maxBitRate;
		public int MaxBitRate
		{
			get { return _maxBitRate; }
			set
			{
				if (_maxBitRate != value)
				{
					_maxBitRate = value;
					RaisePropertyChanged(MaxBitRatePropName);
				}
			}
		}

		public const string VideoQualityPropName = "VideoQuality";

		private int _videoQuality;
		public int VideoQuality
		{
			get { return _videoQuality; }
			set
			{
				if (_videoQuality != value)
				{
					_videoQuality = value;
					RaisePropertyChanged(VideoQualityPropName);
				}
			}
		}

		#endregion Properties

		/// <summary>
		/// The base receives the config together with the config type this source expects.
		/// </summary>
		public UxH264AnalogSource(CameraSourceConfig camSourceConfig)
			: base(camSourceConfig, (typeof(UxH264SourceConfig)))
		{
		}

		public override void Init(Control configControl, bool bIsNew)
		{
			// The base init always runs. If the control is not a UxH264AnalogControl, only the
			// base values are loaded.
			base.Init(configControl, bIsNew);

			UxH264AnalogControl ctrl = configControl as UxH264AnalogControl;
			if (ctrl == null)
				return;

			UxH264SourceConfig camConfig = ((UxH264SourceConfig)this.CamSourceConfig);
			// Stored 0 is shown as 1. UpdateSettings subtracts 1 again on the way back.
			this.Board = (camConfig.Board + 1).CheckSpinValue(ctrl.BoardControl);
			this.Connector = (camConfig.Connector + 1).CheckSpinValue(ctrl.ConnectorControl);
			this.GopSize = ((CameraSourceConfig)camConfig).GopSize.CheckSpinValue(ctrl.GopSizeControl);
			// The config's Decimation is exposed as FrameRateDivider.
			this.FrameRateDivider = camConfig.Decimation.CheckSpinValue(ctrl.FrameRateDivControl);
			this.Standard = camConfig.VideoStandard;
			this.BitRateControl = camConfig.BitrateControl;
			// Average bitrate and video quality are checked against the static min and max at
			// indexes 0 and 1 of the control's arrays, not against an editor instance.
			this.AvgBitRate = camConfig.AverageBitRate.CheckSpinValue(UxH264AnalogControl.MinMaxIncrementVBR[0], UxH264AnalogControl.MinMaxIncrementVBR[1]);
			this.VideoQuality = camConfig.VideoQuality.CheckSpinValue(UxH264AnalogControl.MinMaxIncrementCPQ[0], UxH264AnalogControl.MinMaxIncrementCPQ[1]);
			this.MaxBitRate = camConfig.MaximumBitRate.CheckSpinValue(ctrl.MaxBitrateControl);
		}

		public override void UpdateSettings()
		{
			UxH264SourceConfig camConfig = ((UxH264SourceConfig)this.CamSourceConfig);
			// Shown 1 becomes stored 0, the reverse of Init.
			camConfig.Board = this.Board - 1;
			camConfig.Connector = this.Connector - 1;
			((CameraSourceConfig)camConfig).GopSize = this.GopSize;
			camConfig.Decimation = this.FrameRateDivider;
			camConfig.VideoStandard = this.Standard;
			camConfig.BitrateControl = this.BitRateControl;
			camConfig.AverageBitRate = this.AvgBitRate;
			camConfig.VideoQuality = this.VideoQuality;
			camConfig.MaximumBitRate = this.MaxBitRate;
			// The base class writes its part after the board-specific fields are stored.
			base.UpdateSettings();
		}
	}
}
