/*
 * Wraps a CCPlayer video control so a CamControl host can drive one camera through the ICamPlayer
 * interface. Player events are raised again through RaiseEvent helpers, which use the host's UI
 * thread when needed. Player statuses are turned into CamState values, and repeats are filtered
 * out. The play commands (live, goto, pause, freeze and resume) share a freeze snapshot and an
 * export flag, so Freeze(true), ExportToVideo and a later Resume or Freeze(false) affect one
 * another. Facts such as PTZ support, recording state and recording range come from short-lived
 * CCDiagnosticsClient queries that are closed in finally blocks. The constructor creates and wires
 * the player, Dispose unwires it, and a nested class offers a second, independent small player.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;

using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Data;

using System.Linq;
using qualelia.View.Utility;
using System.ServiceModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace qualelia.View.velveNor
{
	// container class for CCPlayer
	// acts in a way like a qualeliaAnalyzer display class

	internal class qualeliaPlayer : ICamPlayer, IDisposable, IVideoSegmentMonitor
	{
		#region ICamPlayer Members

		/// <summary>
		/// Every event is raised through one of the RaiseEvent helpers, which use the parent
		/// CamControl to reach its UI thread when needed. The sender is this wrapper, except for
		/// MouseWheel, KeyDown and KeyUp, which pass on the CCPlayer sender.
		/// </summary>
		public event EventHandler<CamStateChangedEventArgs> StateChanged;
		public event EventHandler<CCCommandChangedEventArgs> CommandChanged;
		public event EventHandler VideoSegmentsChanged;
		public event EventHandler<CCLoginEventArgs> LoginChanged;
		public event MouseEventHandler MouseUp;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseMove;
		public event MouseEventHandler MouseClick;
		public event MouseEventHandler MouseDoubleClick;
		public event MouseEventHandler MouseWheel;
		public event EventHandler RedrawOverlay;
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;
		public event EventHandler OnPtzSupportChanged;
		public event EventHandler EosReached;
		public event EventHandler ExportFileDeleted;
		public event EventHandler VideoFormatChanged;
		public event EventHandler SpeedChanged;
		public event EventHandler KeyFramesOnlyChanged;

		/// <summary>
		/// This generic overload runs the handler synchronously with Control.Invoke when called off
		/// the control's thread, so the caller waits until the handler finishes. A null control, or
		/// a call already on its thread, calls the handler directly. Exceptions from the handler
		/// are logged through HandleException and are not passed on.
		/// </summary>
		private static void RaiseEvent<T>(EventHandler<T> evHandler, object sender, T evArgs, Control control)
			where T : EventArgs
		{
			if (evHandler == null) return;

			try
			{
				if (control != null && control.InvokeRequired)
					control.Invoke(evHandler, new object[] { sender, evArgs });
				else
					evHandler(sender, evArgs);
			}
			catch (Exception ex)
			{
				ex.HandleException("Unknown exception");
			}
		}

		/// <summary>
		/// Unlike the generic overload, this one and the mouse and key overloads queue the handler
		/// with BeginInvoke and return at once. An exception inside a queued handler therefore
		/// arises on the UI thread, not in this catch.
		/// </summary>
		private static void RaiseEvent(EventHandler evHandler, object sender, Control control)
		{
			if (evHandler == null) return;

			try
			{
				if (control != null && control.InvokeRequired)
					control.BeginInvoke(evHandler, new object[] { sender, EventArgs.Empty });
				else
					evHandler(sender, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				ex.HandleException("Unknown exception");
			}
		}

		private static void RaiseEvent(MouseEventHandler evHandler, object sender, MouseEventArgs evArgs, Control control)
		{
			if (evHandler == null) return;

			try
			{
				if (control != null && control.InvokeRequired)
					control.BeginInvoke(evHandler, new object[] { sender, evArgs });
				else
					evHandler(sender, evArgs);
			}
			catch (Exception ex)
			{
				ex.HandleException("Unknown exception");
			}
		}

		private static void RaiseEvent(KeyEventHandler evHandler, object sender, KeyEventArgs evArgs, Control control)
		{
			if (evHandler == null) return;

			try
			{
				if (control != null && control.InvokeRequired)
					control.BeginInvoke(evHandler, new object[] { sender, evArgs });
				else
					evHandler(sender, evArgs);
			}
			catch (Exception ex)
			{
				ex.HandleException("Unknown exception");
			}
		}

		/// <summary>
		/// True while frames are playing (status Ok) or while the host reports Paused. Most of the
		/// mouse handlers below drop input while this is false.
		/// </summary>
		public bool VideoVisible
		{
			get
			{
				return display.Status == CCPlayerStatus.Ok ||
				       parentControl.State == CamState.Paused;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return display.Bounds;
			}
		}
		public int ImageWidth
		{
			get
			{
				return display.ImageWidth;
			}
		}

		public int ImageHeight
		{
			get
			{
				return display.ImageHeight;
			}
		}

		/// <summary>
		/// NoRecords, Idle and NoSignal count as acceptable along with Ok. Any other status, such
		/// as AccessDenied or NoData, makes this false, as does a player that is not installed.
		/// </summary>
		public bool VideoOk
		{
			get
			{
				return CCPlayer.PlayerInstalled && (display.Status == CCPlayerStatus.NoRecords || display.Status == CCPlayerStatus.Ok ||
				       display.Status == CCPlayerStatus.Idle || display.Status == CCPlayerStatus.NoSignal);
			}
		}

		/// <summary>
		/// All four image adjustments read the player's value directly. They write through
		/// SetImagePropValue, which narrows the value to float and skips unchanged values.
		/// </summary>
		public double Contrast
		{
			get
			{
				return display.ImageAdjustment.Contrast.Value;
			}
			set
			{
				SetImagePropValue(display.ImageAdjustment.Contrast, value);
			}
		}

		public double Brightness
		{
			get
			{
				return display.ImageAdjustment.Brightness.Value;
			}

			set
			{
				SetImagePropValue(display.ImageAdjustment.Brightness, value);
			}
		}

		public double Saturation
		{
			get
			{
				return display.ImageAdjustment.Saturation.Value;
			}

			set
			{
				SetImagePropValue(display.ImageAdjustment.Saturation, value);
			}
		}

		public double Hue
		{
			get
			{
				return display.ImageAdjustment.Hue.Value;
			}

			set
			{
				SetImagePropValue(display.ImageAdjustment.Hue, value);
			}
		}

		public bool IsImageAdjustmentSupported
		{
			get
			{
				return display.IsImageAdjustmentSupported;
			}
		}

		public int Rotation
		{
			get
			{
				return display.Rotation;
			}

			set
			{
				// The host's DoResize is called right after the rotation is set, so its layout
				// follows the new value.
				display.Rotation = value;
				parentControl.DoResize();
			}
		}

		public bool Flip
		{
			get
			{
				return display.Flip;
			}

			set
			{
				display.Flip = value;
			}
		}

		public bool MouseCapture
		{
			get
			{
				return display.Capture;
			}

			set
			{
				display.Capture = value;
			}
		}

		public DateTime CurrentTime
		{
			get
			{
				// While frozen, the stored freeze time code is reported, so the time stays at the
				// moment of freezing. Without an installed player, MinValue is returned.
				if (!CCPlayer.PlayerInstalled)
					return DateTime.MinValue;

				return ConvertTimeCode(frozen ? freezeTimeCode : display.CurrentTimeCode);
			}
		}

		public string Server
		{
			get
			{
				return display.ServerAddress;
			}
		}

		public string CameraId
		{
			get
			{
				return display.SourceName;
			}
		}

		public string UserName
		{
			get
			{
				return display.UserName;
			}
		}

		public string Password
		{
			get
			{
				return display.Password;
			}
		}

		public Rectangle ZoomRect
		{
			get
			{
				return display.ZoomRectangle;
			}
		}

		public bool KeyFramesOnly
		{
			get
			{
				return display.KeyFramesOnly;
			}
			set
			{
				display.KeyFramesOnly = value;
			}
		}

		public bool IsSelected
		{
			get;
			set;
		}

		public TimeSpan FrameDuration
		{
			get
			{
				VideoFormat format = display.Format;
				// A null format gives a zero duration. Otherwise FrameDuration is taken as ticks,
				// so 400000 ticks give 40 ms.
				if (format == null)
					return TimeSpan.FromTicks(0);

				return TimeSpan.FromTicks(format.FrameDuration);
			}
		}

		public StreamMode LiveStreamMode
		{
			get
			{
				return display.LiveStreamMode;
			}
			set
			{
				display.LiveStreamMode = value;
			}
		}
		
		public bool IsLiveMode
		{
			get
			{
				// A paused host makes this false even while the command is still GoLive.
				return (display.Command == CCPlayerCommand.GoLive) && !(parentControl.State == CamState.Paused);
			}
		}

		public bool IsReplayMode
		{
			get
			{
				return display.Command == CCPlayerCommand.Goto;
			}
		}

		public bool IsConfigMode
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Cached flag kept by UpdatePTZSupported; reading it does not contact the server.
		/// </summary>
		public bool PTZSupported
		{
			get
			{
				return bPTZSupported;
			}
		}

		public bool PTZAllowed
		{
			get
			{
				return display.IsPTZAllowed();
			}
		}

		/// <summary>
		/// Result of the last IsRecordingMode call; false until that has run.
		/// </summary>
		public bool RecordingMode
		{
			get
			{
				return bCamRecording;
			}
		}

		public bool Freeze
		{
			get
			{
				return frozen;
			}

			set
			{
				DoFreeze(value);
			}
		}

		public Control PlayerControl
		{
			get
			{
				return display;
			}
		}

		public bool ServerVersionIsV4
		{
			get
			{
				// Any exception from the player while reading ServerIsV4 is treated as false.
				try
				{
					return display.ServerIsV4;
				} 
				catch (Exception)
				{
					return false;
				}
			}
		}

		public Guid SynchronizationMaster
		{
			get
			{
				return display.PreferredSynchronizationMaster;
			}
			set
			{
				display.PreferredSynchronizationMaster = value;
			}
		}

		public bool IsSynchronizationMaster
		{
			get
			{
				return display.IsSynchronizationMaster;
			}
		}

		public bool CanBeSynchronizationMaster
		{
			get
			{
				return display.CanBeSynchronizationMaster;
			}
		}

		public Guid Id
		{
			get
			{
				return display.Id;
			}
		}

		#region SetCamInfo
		public string CamChannelId
		{
			get;
			private set;
		}

		/// <summary>
		/// Reconfigures only when the server, camera, user or password differs from the player's
		/// current values. Repeated calls with the same data therefore leave the running stream
		/// alone.
		/// </summary>
		public void SetCamInfo(string channelId, string serverName, string cameraId, string cameraName, string username, string password, bool bSetToLive)
		{
			if ((display.ServerAddress != serverName) || (display.SourceName != cameraId) ||
			    (display.UserName != username) || (display.Password != password))
			    SetCamInfoInternal(
					channelId, 
					serverName, 
					cameraId, 
					cameraName,
					bSetToLive,
					player => player.SetLogin(username, password));
		}

		public void SetCamInfo(string channelId, string serverName, string cameraId, string cameraName, LoginData logindata, bool bSetToLive)
		{
			if (CamView.CheckPlayerVersion(new Version(4,0,0,1)))
				SetCamInfoLoginData(channelId, serverName, cameraId, cameraName, logindata, bSetToLive);
			else
			{
				string user = string.Empty;
				string pw = string.Empty;
				if (logindata != null)
				{
					user = logindata.UserName;
					pw = logindata.Pwd;
				}
				SetCamInfo(channelId, serverName, cameraId, cameraName, user, pw, bSetToLive);
			}
		}

		private void SetCamInfoLoginData(string channelId, string serverName, string cameraId, string cameraName, LoginData logindata, bool bSetToLive)
		{
			// Only server and camera are compared, so a changed login alone does not trigger
			// reconfiguration on this path.
			if ((display.ServerAddress != serverName) || (display.SourceName != cameraId))
				SetCamInfoInternal(
					channelId,
					serverName,
					cameraId,
					cameraName,
					bSetToLive,
					player => player.SetLogin(logindata));
		}

		/// <summary>
		/// Order matters. The host is first told Error, and the command is set to None before
		/// login, server and source change. A command is issued again only after the new values are
		/// in place. With valid info the player goes live when bSetToLive is set, or otherwise
		/// returns to its previous command. With an empty server or camera id, the command stays
		/// None and CamChannelId keeps its old value.
		/// </summary>
		private void SetCamInfoInternal(string channelId, string serverName, string cameraId, string cameraName, bool bSetToLive, Action<CCPlayer> loginaction)
		{
			if (!string.IsNullOrEmpty(serverName) && !string.IsNullOrEmpty(cameraId))
			{
				bCamInfoIsValid = true;
			}
			else
				bCamInfoIsValid = false;

			SetState(CamState.Error);

			CCPlayerCommand oldCommand = display.Command;
			display.Command = CCPlayerCommand.None;

			loginaction(display);
			display.ServerAddress = serverName;
			display.SourceName = cameraId;

			if (bCamInfoIsValid)
			{
				display.Command = bSetToLive ? CCPlayerCommand.GoLive : oldCommand;
				CamChannelId = channelId;
			}
		}
		#endregion


		/// <summary>
		/// Uses the synchronous generic RaiseEvent, so StateChanged handlers have finished when
		/// this returns.
		/// </summary>
		private void SetState(CamState newState)
		{
			RaiseEvent(StateChanged, this, new CamStateChangedEventArgs(newState), parentControl);
		}

		public void DoResize(Rectangle arRect)
		{
			display.Bounds = arRect;
		}

		//static helper function
		public static CamState ConvertToCamState(CCPlayerStatus ccState, CCPlayer ccPlayer)
		{
			// Maps player status to host state, and Ok is split by speed and command. For example,
			// Ok with ReplaySpeed 100 gives Replay under Goto and Live under GoLive, while speed
			// exactly 0.0 gives Paused. NoRecords and AccessDenied map one to one. Every other
			// status, and a null player, gives Error.
			if (ccPlayer == null)
				return CamState.Error;

			switch (ccState)
			{
				case CCPlayerStatus.Ok:
					// we need to distinguish 'live' and 'replay'
					if (ccPlayer.ReplaySpeed != 0.0)
					{
						if (ccPlayer.Command != CCPlayerCommand.GoLive)
							return CamState.Replay;
						else
							return CamState.Live;
					} 
					else
						return CamState.Paused;
				case CCPlayerStatus.NoRecords:
					return CamState.NoRecords;
				case CCPlayerStatus.AccessDenied:
					return CamState.AccessDenied;
				default:
					return CamState.Error;
			}
		}

		/// <summary>
		/// Cast or setter failures are logged and swallowed. The value is written only when the
		/// float differs, so writing 0.5 over a stored 0.5 makes no setter call.
		/// </summary>
		void SetImagePropValue(CImageAdjustmentProperty prop, double value)
		{
			if (prop == null) return;
			try
			{
				float newFValue = (float)value;
				if (newFValue != prop.Value)
					prop.Value = newFValue;
			}
			catch (Exception ex)
			{
				ex.HandleException("Unable to cast double <<{0}>> to float", value);
			}
		}

		public void ChangeSpeed(double speed)
		{
			// Only applies in replay (Goto). The speed is a factor while the player works in
			// percent, so 1.5 becomes ReplaySpeed 150. In live or no-command state the call does
			// nothing.
			if (CCPlayer.PlayerInstalled)
				if (display.Command == CCPlayerCommand.Goto)
					display.ReplaySpeed = speed * 100.0;				
		}

		public bool IsExportAllowed()
		{
			return display.IsExportAllowed();
		}

		public void ExportToImage(string destFileName)
		{
			try
			{
				// Picks the encoder from the file extension, ignoring case. A null image from the
				// player means nothing is written and no error is raised. An unknown extension
				// throws with a resource message, which, like every failure here, is logged and
				// then rethrown to the caller.
				string extension = Path.GetExtension(destFileName);
				if (extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
					|| extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase))
					display.GetCurrentImage()?.Save(destFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
				else if (extension.Equals(".png", StringComparison.OrdinalIgnoreCase))
					display.GetCurrentImage()?.Save(destFileName, System.Drawing.Imaging.ImageFormat.Png);
				else if (extension.Equals(".bmp", StringComparison.OrdinalIgnoreCase))
					display.GetCurrentImage()?.Save(destFileName, System.Drawing.Imaging.ImageFormat.Bmp);
				else if (extension.Equals(".tif", StringComparison.OrdinalIgnoreCase)
					|| extension.Equals(".tiff", StringComparison.OrdinalIgnoreCase))
					display.GetCurrentImage()?.Save(destFileName, System.Drawing.Imaging.ImageFormat.Tiff);
				else
					throw new Exception(Properties.Resources.Export_Error_UnsupportedImageFormat);
			}
			catch (Exception ex)
			{ 
				ex.HandleException("Failed exporting to image for destination <<{0}>>", destFileName?? string.Empty);
				throw;
			}
		}

		public void ExportToVideo(string destFileName, DateTime begin, DateTime end, ICCExportProgress progress)
		{
			// The export is marked before it starts, and Resume checks this flag to restore the
			// speed and command saved by the last freeze. Failures are reported through
			// progress.Finished(false, ...) instead of thrown. A false return gives a fixed
			// message and an exception gives its own message. An exception from the progress
			// callback itself is ignored.
			bVideoExported = true;
			try
			{
				if (!display.Export(destFileName, CCTimeConverter.ConvertToTimestamp(begin), CCTimeConverter.ConvertToTimestamp(end), progress)
					&& (progress != null))
					progress.Finished(false, "Unexpected error");
			}
			catch (Exception ex)
			{
				ex.HandleException("Failed exporting to video for destination <<{0}>>", destFileName ?? string.Empty);
				if (progress != null)
				{
					try
					{
						progress.Finished(false, ex.Message);
					}
					catch (Exception)
					{ }
				}
			}
		}

		/// <summary>
		/// Returns the Graphics for drawing on the player's overlay; pair each call with
		/// EndPaintOverlay.
		/// </summary>
		public Graphics BeginPaintOverlay()
		{
			return display.ImageOverlay.BeginPaint();
		}

		public void EndPaintOverlay(Graphics g, bool bCompose)
		{
			display.ImageOverlay.EndPaint();
		}

		public void DisableOverlay()
		{
			display.ImageOverlay.Disable();			
		}
		
		/// <summary>
		/// Time codes are turned into DateTime values by the shared segments helper that the host
		/// supplied at construction.
		/// </summary>
		public DateTime ConvertTimeCode(long timeCode)
		{
			return videoSegmentsHelper.ConvertTimeCode(timeCode);
		}

		/// <summary>
		/// Never returns null. An empty LineData stands for either no helper or no data stored for
		/// this player.
		/// </summary>
		public LineData GetVideoSegments()
		{
			if (videoSegmentsHelper == null)
				return new LineData();
			LineData data;
			if (videoSegmentsHelper.TryGetLineData(this, out data))
				return data;
			return new LineData();
		}

		public void UpdateVideoSegments()
		{
			// Asks the shared diagnostics helper, if one exists, to refresh data for this player's
			// server.
			var helper = CamDiagnosticsHelper.GetOrCreate();
			helper?.ForceUpdate(Server);
		}

		public void UpdateVideoSegments(CCSegment[] segments)
		{
			// Interlocked gate: a call that arrives while another is inside the helper finds state
			// 1 and returns. Overlapping updates are therefore dropped, not queued. The finally
			// clears the gate and raises VideoSegmentsChanged even if the helper threw, and the
			// exception then still reaches the caller.
			if (Interlocked.Exchange(ref iVideoSegmentsUpdatingState, 1) == 0)
			{
				try
				{
					videoSegmentsHelper.UpdateVideoSegments(this, segments, IsSelected);
				}
				finally
				{
					Interlocked.Exchange(ref iVideoSegmentsUpdatingState, 0);
					RaiseEvent(VideoSegmentsChanged, this, parentControl);
				}
			}
		}
		 
		// called from CCDisplay
		private void display_StatusChanged(object sender, CCStatusChangedEventArgs e)
		{
			if (e == null)
				return;

			CamState camState = ConvertToCamState(e.Status, display);
			// Idle updates the remembered values but raises nothing. Other statuses raise
			// StateChanged on the first call and whenever the raw status or the derived state
			// differs from the previous call. So a speed change that turns Replay into Paused is
			// reported even though the raw status stays Ok.
			if (e.Status != CCPlayerStatus.Idle)
			{
				if (!prevCCPlayerStatus.HasValue || e.Status != prevCCPlayerStatus.Value
					|| !prevCamState.HasValue || camState != prevCamState.Value)
				{
					SetState(camState);

					// The PTZ check contacts the diagnostics service, so it runs on a pool thread
					// instead of the event thread. UpdatePTZSupported guards itself against
					// overlapping runs.
					ThreadPool.QueueUserWorkItem(obj => UpdatePTZSupported());
				}
			}
			prevCCPlayerStatus = e.Status;
			prevCamState = camState;
		}

		private void display_CommandChanged(object sender, CCCommandChangedEventArgs e)
		{
			RaiseEvent(CommandChanged, this, e, parentControl);
		}

		private void display_LoginChanged(object sender, CCLoginEventArgs e)
		{
			RaiseEvent(LoginChanged, this, e, parentControl);
		}

		#region player event handlers

		/// <summary>
		/// Adds the player control's Location, so the coordinates become relative to the control
		/// that contains it. Unlike the other mouse events, the release is forwarded even while
		/// VideoVisible is false.
		/// </summary>
		private void display_MouseUp(object sender, MouseEventArgs e)
		{
			//recalculate points to screen coords
			RaiseEvent(MouseUp, this,
				new MouseEventArgs(e.Button, e.Clicks,
				                   e.X + display.Location.X,
				                   e.Y + display.Location.Y, e.Delta), parentControl);
		}

		/// <summary>
		/// Press, move, click and double-click are dropped while VideoVisible is false; the
		/// position is shifted the same way as in display_MouseUp.
		/// </summary>
		private void display_MouseDown(object sender, MouseEventArgs e)
		{
			//make sure Video is visible
			if (!VideoVisible) return;

			//recalculate points to screen coords
			RaiseEvent(MouseDown, this,
				new MouseEventArgs(e.Button, e.Clicks,
				                   e.X + display.Location.X,
				                   e.Y + display.Location.Y, e.Delta), parentControl);
		}

		private void display_MouseMove(object sender, MouseEventArgs e)
		{
			//make sure Video is visible
			if (!VideoVisible) return;

			//recalculate points to screen coords
			RaiseEvent(MouseMove, this,
				new MouseEventArgs(e.Button, e.Clicks,
				                   e.X + display.Location.X,
				                   e.Y + display.Location.Y, e.Delta), parentControl);
		}

		private void display_MouseClick(object sender, MouseEventArgs e)
		{
			//make sure Video is visible
			if (!VideoVisible) return;

			//recalculate points to screen coords
			RaiseEvent(MouseClick, this,
				new MouseEventArgs(e.Button, e.Clicks,
				                   e.X + display.Location.X,
				                   e.Y + display.Location.Y, e.Delta), parentControl);
		}

		private void display_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			//make sure Video is visible
			if (!VideoVisible) return;

			//recalculate points to screen coords
			RaiseEvent(MouseDoubleClick, this,
				new MouseEventArgs(e.Button, e.Clicks,
				                   e.X + display.Location.X,
				                   e.Y + display.Location.Y, e.Delta), parentControl);
		}

		/// <summary>
		/// Passes the player's own sender and the unshifted event args, unlike the other mouse
		/// handlers.
		/// </summary>
		private void display_MouseWheel(object sender, MouseEventArgs e)
		{
			RaiseEvent(MouseWheel, sender, e, parentControl);
		}

		private void display_RedrawOverlay(object sender, EventArgs e)
		{
			//pass event to parent
			RaiseEvent(RedrawOverlay, this, parentControl);
		}

		/// <summary>
		/// Key events also keep the player as sender and pass the original args.
		/// </summary>
		private void display_KeyDown(object sender, KeyEventArgs e)
		{
			RaiseEvent(KeyDown, sender, e, parentControl);
		}

		private void display_KeyUp(object sender, KeyEventArgs e)
		{
			RaiseEvent(KeyUp, sender, e, parentControl);
		}

		private void display_EosReached(object sender, EventArgs e)
		{
			RaiseEvent(EosReached, this, parentControl);
		}

		/// <summary>
		/// With a null control, the handler runs on whatever thread raised the player's event.
		/// </summary>
		private void display_ExportFileDeleted(object sender, EventArgs e)
		{
			//Export Helper isn't part of TableLayoutPanel, so no Invoke is needed
			RaiseEvent(ExportFileDeleted, this, (Control)null);
		}

		private void display_VideoFormatChanged(object sender, EventArgs e)
		{
			RaiseEvent(VideoFormatChanged, this, parentControl);
		}

		private void display_SpeedChanged(object sender, EventArgs e)
		{
			RaiseEvent(SpeedChanged, this, parentControl);
		}

		private void display_KeyFramesOnlyChanged(object sender, EventArgs e)
		{
			RaiseEvent(KeyFramesOnlyChanged, this, parentControl);
		}
		
		#endregion

		public void SetLogin(string userName, string password)
		{
			display.SetLogin(userName, password);
		}

		public void SetLogin(LoginData logindata)
		{
			if (CamView.CheckPlayerVersion(new Version(4, 0, 0, 1)))
				SetLoginData(logindata);
			else
			{
				string user = string.Empty;
				string pw = string.Empty;
				if (logindata != null)
				{
					user = logindata.UserName;
					pw = logindata.Pwd;
				}
				SetLogin(user, pw);
			}
		}

		private void SetLoginData(LoginData logindata)
		{
			display.SetLogin(logindata);
		}

		public LoginData GetLoginData()
		{
			if (CamView.CheckPlayerVersion(new Version(4, 0, 0, 0)))
				return GetLoginDataV4();
			return new LoginData(display.UserName, display.Password);
		}

		private LoginData GetLoginDataV4()
		{
			return display.LoginData;
		}

		/// <summary>
		/// Passes center and factor from the ZoomData; GetZoom builds one back with its third
		/// argument false.
		/// </summary>
		public void SetZoom(ZoomData zoomData)
		{
			display.SetZoom(zoomData.Center,zoomData.Factor);
		}

		public ZoomData GetZoom()
		{
			return new ZoomData(display.ZoomFactor, display.ZoomCenter, false);
		}

		private void UpdatePTZSupported()
		{
			// Only one run happens at a time; a call made meanwhile returns at once. The flag is
			// reset to false first, so a state other than Live, a null CameraStatus or a failed
			// query leaves PTZ unsupported. OnPtzSupportChanged fires only when the final value
			// differs from the old one.
			if (Interlocked.Exchange(ref bUpdatingPTZSupported, 1) == 0)
			{
				bool oldPTZSupported = bPTZSupported;
				bPTZSupported = false;

				// PTZ supported means cam is live
				if (parentControl.State == CamState.Live)
				{
					// try to find out if camera supports PTZ -> update player status
					CCDiagnosticsClient diagClient = null;
					try
					{
						diagClient = new CCDiagnosticsClient(display.ServerAddress);
						diagClient.Open();
						CameraStatus camStatus = diagClient.GetCameraStatus(display.SourceName);

						// Bit 0 of Capabilities decides the flag; other bits are ignored.
						if (camStatus != null)
							bPTZSupported = (camStatus.Capabilities & 1) == 1;
					}
					catch (Exception ex)
					{
						ex.HandleException("Unable to retrieve CameraStatus for source <<{0}>> on server <<{1}>>", display.SourceName ?? string.Empty, display.ServerAddress ?? string.Empty);
					}
					finally
					{
						if (diagClient != null)
							diagClient.SafeClose();
					}
				}

				if (oldPTZSupported != bPTZSupported)
					RaiseEvent(OnPtzSupportChanged, this, parentControl);

				Interlocked.Exchange(ref bUpdatingPTZSupported, 0);
			}
		}

		public DateTime GetMaxValidReplayTime()
		{
			// Returns the end of continuous recording as local time, or MinValue in these cases:
			// no player installed, invalid camera info, an active command with status NoData, live
			// mode with NoSignal, a server value of 0, or a failed query. A null CameraStatus
			// throws inside the try and so also ends in MinValue.
			if (CCPlayer.PlayerInstalled)
			{
				if (!bCamInfoIsValid)
					return DateTime.MinValue;

				if (display.Command != CCPlayerCommand.None &&
				    display.Status == CCPlayerStatus.NoData) // player not in Goto-state
					return DateTime.MinValue;

				if (IsLiveMode && display.Status == CCPlayerStatus.NoSignal) // camera not live
					return DateTime.MinValue;

				// get recordings info
				CCDiagnosticsClient diagClient = null;
				try
				{
					diagClient = new CCDiagnosticsClient(display.ServerAddress);
					diagClient.Open();
					CameraStatus camStatus = diagClient.GetCameraStatus(display.SourceName);
					if (camStatus.ContinuousEnd == 0)
						return DateTime.MinValue;

					return CCTimeConverter.ConvertToLocal(camStatus.ContinuousEnd);
				}
				catch (Exception ex)
				{
					ex.HandleException("Unable to get CameraStatus for source <<{0}>> on server <<{1}>>", display.SourceName ?? string.Empty, display.ServerAddress ?? string.Empty);
				}
				finally
				{
					if (diagClient != null)
						diagClient.SafeClose();
				}

			}

			return DateTime.MinValue;

		}

		public void NextImage()
		{
			if (display.Command == CCPlayerCommand.None)
				return;

			// Stepping needs replay. From live, the player is switched to Goto at the frame now
			// shown, with GotoTimeCode set before the command, and is then moved one frame
			// forward. With no command, nothing happens.
			if (display.Command == CCPlayerCommand.GoLive)
			{
				//emulate replay mode
				display.GotoTimeCode = display.CurrentTimeCode;
				display.Command = CCPlayerCommand.Goto;
			}
			display.Seek(1);
		}

		/// <summary>
		/// Mirror of NextImage that steps one frame back.
		/// </summary>
		public void PrevImage()
		{
			if (display.Command == CCPlayerCommand.None)
				return;

			if (display.Command == CCPlayerCommand.GoLive)
			{
				//emulate replay mode
				display.GotoTimeCode = display.CurrentTimeCode;
				display.Command = CCPlayerCommand.Goto;
			}
			display.Seek(-1);
		}

		/// <summary>
		/// Freezing saves the command, speed (ReplaySpeed 200 becomes 2.0), time code and host
		/// state, then pauses. Unfreezing restores from that snapshot. A paused host goes offline
		/// paused at the frozen time, and a live command goes live again without keeping the frozen
		/// time. A Goto command gets its speed back and resumes at the frozen time. Repeating the
		/// current value, or having no player installed, does nothing.
		/// </summary>
		private void DoFreeze(bool bFreeze)
		{
			if (!CCPlayer.PlayerInstalled) return;
			if (frozen == bFreeze) return;
			frozen = bFreeze;
			if (bFreeze)
			{
				freezeCmd = display.Command;
				freezeStamp = DateTime.Now.Ticks;
				freezeSpeed = display.ReplaySpeed / 100.0;
				freezeTimeCode = display.CurrentTimeCode;
				freezeState = parentControl.State;
				Pause();
				return;
			}
			else
			{
				if (freezeState == CamState.Paused)
					GoOffline(freezeSpeed, ConvertTimeCode(freezeTimeCode), true);
				else
				{
					if (freezeCmd == CCPlayerCommand.GoLive)
						GoLive();
					else if (freezeCmd == CCPlayerCommand.Goto)
					{
						display.ReplaySpeed = freezeSpeed * 100.0;
						Resume(ConvertTimeCode(freezeTimeCode));
					}
				}
			}

			// Reached only on unfreeze. The export flag is cleared, so later Resume calls use the
			// host's speed and the current command again.
			bVideoExported = false;
		}

		/// <summary>
		/// Changes camera state to "Live"
		/// </summary>
		public void GoLive()
		{
			// Both branches raise Busy before changing the command. When the player is already
			// live, it is switched to Goto and straight back to GoLive. Without a player or valid
			// camera info, only Error is raised.
			if (CCPlayer.PlayerInstalled && bCamInfoIsValid)
			{
				var command = display.Command;
				if (command != CCPlayerCommand.GoLive)
				{
					//looks like <<replay>> state is here (at start)
					//so we should switch to live state
					SetState(CamState.Busy);
					display.Command = CCPlayerCommand.GoLive;
				}
				else
				{
					//we're in live state but update still needed, to display new gui settings
					SetState(CamState.Busy);
					display.Command = CCPlayerCommand.Goto; //to live RTP session and open a new one
					display.Command = CCPlayerCommand.GoLive; //to live RTP session and open a new one
				}
			}
			else
				SetState(CamState.Error);
		}

		public void GoLiveOffset(DateTime liveTime, double replaySpeed, TimeSpan offset)
		{
			if (CCPlayer.PlayerInstalled)
			{
				// A MinValue liveTime is replaced by the end of continuous recording. The player
				// then goes offline offset before that time: 10:00:00 with a 30 s offset replays
				// from 09:59:30. If the time is MinValue, or no later than MinValue plus the
				// offset, it falls back to GoLive.
				if (liveTime == DateTime.MinValue)
					liveTime = GetMaxValidReplayTime(); // last retrieved camstatus
				if (liveTime > DateTime.MinValue + offset) // MinValue or limit reached, only go live
				{
					GoOffline(replaySpeed, liveTime - offset, false);
				}
				else
					GoLive();
			}
			else
				SetState(CamState.Error);
		}

		/// <summary>
		/// Let CCPlayer set to a fresh generated timestamp from client,
		/// if disabled also the command Goto is reseted.
		/// </summary>
		public void GoOffline(double replaySpeed, DateTime stamp, bool isPaused)
		{
			// Busy is raised only when coming from another command, so jumping within replay keeps
			// the host state. The speed is set (or the pause applied) and the command switched to
			// Goto before the target time code is written. Speed is a factor, so 2.0 becomes 200.
			if (CCPlayer.PlayerInstalled && bCamInfoIsValid)
			{
				if (display.Command != CCPlayerCommand.Goto)
					SetState(CamState.Busy);

				if (isPaused)
					Pause();
				else
					display.ReplaySpeed = replaySpeed * 100.0;
				display.Command = CCPlayerCommand.Goto;
				display.GotoTimeCode = CCTimeConverter.ConvertToTimestamp(stamp);
			}
			else
				SetState(CamState.Error);
		}

		/// <summary>
		/// Reuses the host's current replay speed.
		/// </summary>
		public void JumpTo(DateTime camTime, bool bPausePlayer)
		{
			GoOffline(parentControl.ReplaySpeed, camTime, bPausePlayer);
		}


		public bool Pause()
		{
			// Sets a tiny non-zero speed instead of 0, keeping the sign of the host's replay
			// speed; always returns true.
			if (parentControl.ReplaySpeed < 0)
				display.ReplaySpeed = -0.0000001;
			else
				display.ReplaySpeed = 0.0000001;
			return true;
		}

		public bool Resume(DateTime resumeTime)
		{
			double speed;
			CCPlayerCommand cmd;
			// After an export, the snapshot from the last freeze is used: its speed is written
			// back to the player and its command decides the path. Otherwise the host's speed and
			// the player's current command are used.
			if (bVideoExported)
			{
				display.ReplaySpeed = freezeSpeed * 100.0;
				speed = freezeSpeed;
				cmd = freezeCmd;
			}
			else
			{
				speed = parentControl.ReplaySpeed;
				cmd = display.Command;
			}

			// A zero speed leaves the player untouched. From live, or from a saved Goto after an
			// export, the player jumps to resumeTime in Goto mode and calls
			// WaitGotoComplete(2000). ChangeSpeed then applies the speed, which takes effect only
			// in Goto; a speed of 1.0 ends as ReplaySpeed 100.
			if (speed != 0.0)
			{
				if (cmd == CCPlayerCommand.GoLive || (bVideoExported && cmd == CCPlayerCommand.Goto))
				{
					display.Command = CCPlayerCommand.Goto;
					display.GotoTimeCode = CCTimeConverter.ConvertToTimestamp(resumeTime);
					display.WaitGotoComplete(2000);
				}
				ChangeSpeed(speed);
			}

			return true;
		}
		
		/// <summary>
		/// The cached flag is cleared first, so a failed query reports not recording; this includes
		/// a null CameraStatus, which throws inside the try. The result is also kept for
		/// RecordingMode.
		/// </summary>
		public bool IsRecordingMode()
		{
			bCamRecording = false;
			//set flag bCamRecording
			CCDiagnosticsClient diagClient = null;
			try
			{
				diagClient = new CCDiagnosticsClient(display.ServerAddress);
				diagClient.Open();
				CameraStatus camStatus = diagClient.GetCameraStatus(display.SourceName);

				bCamRecording = (camStatus.State == CameraState.Recording);
			}
			catch (Exception ex)
			{
				ex.HandleException("Unable to got CameraStatus from <<{0}>> on server <<{1}>>", display.SourceName ?? string.Empty, display.ServerAddress ?? string.Empty);
			}
			finally
			{
				if (diagClient != null)
					diagClient.SafeClose();
			}

			return bCamRecording;
		}

		public bool Print(Graphics printGfx, Rectangle printRect, Brush foreBrush, Brush backBrush, out Rectangle printDisplayRect)
		{
			// Throws for null Graphics, brushes or host, then fills printRect with the background.
			// The current frame is drawn into the host's MaintainAspectRatio rectangle, the bitmap
			// is disposed, and true is returned with that rectangle. Without a frame, an error
			// image and text are drawn when both exist. False is returned either way, with an
			// empty printDisplayRect.
			if (printGfx == null || foreBrush == null || backBrush == null)
				throw new Exception("Unreferenced input received in qualeliaPlayer.Print");
			if (parentControl == null)
				throw new Exception("Unreferenced CamControl in qualeliaPlayer.Print");

			printDisplayRect = Rectangle.Empty;

			printGfx.FillRectangle(backBrush, printRect);

			Bitmap currentImage = display.GetCurrentImage();
			if (currentImage != null)
			{
				printDisplayRect = parentControl.MaintainAspectRatio(printRect);
				printGfx.DrawImage(currentImage, printDisplayRect);
				currentImage.Dispose();
				return true;
			}
			else
			{
				Image errorImage = null;
				string errorText = null;
				display.GetErrorImageAndText(ref errorImage, ref errorText);
				if (!string.IsNullOrEmpty(errorText) && errorImage != null)
				{
					// Center error image on printed rectangle

					// Get image layout
					ProportionalPrintLayout layout = new ProportionalPrintLayout(parentControl.ClientRectangle, printRect);
					Size imageSize = new Size(errorImage.Width, errorImage.Height);
					Size canvasSize = layout.GetSize(imageSize, false);

					// A layout size that overflows printRect is scaled down along one axis. For
					// example, 500x200 in a 400x300 rect scales by 0.8 to 400x160, and centering
					// puts it 70 pixels below the top. Width is checked first, so height is fitted
					// only when the width already fits.
					if (canvasSize.Width > printRect.Width)
					{
						// Fit to width
						double scale = (double)printRect.Width / (double)canvasSize.Width;
						canvasSize = new Size(printRect.Width, (int)(scale * canvasSize.Height));
					}
					else if (canvasSize.Height > printRect.Height)
					{
						// Fit to height
						double scale = (double)printRect.Height / (double)canvasSize.Height;
						canvasSize = new Size((int)(scale * canvasSize.Width), printRect.Height);
					}

					// Center on printed rectangle
					Rectangle imageRect = new Rectangle(
						printRect.X + (printRect.Width - canvasSize.Width) / 2,
						printRect.Y + (printRect.Height - canvasSize.Height) / 2,
						canvasSize.Width,
						canvasSize.Height);

					// The text area spans the full print width, from the image's bottom edge to
					// the bottom of printRect.
					Rectangle textRect = new Rectangle(
						printRect.X,
						imageRect.Bottom,
						printRect.Width,
						printRect.Bottom - imageRect.Bottom);

					// Draw image
					printGfx.DrawImage(errorImage, imageRect);

					// Write text below image
					PrintHelper.PrintText(
						printGfx,
						errorText,
						parentControl.Font,
						foreBrush,
						ContentAlignment.TopCenter,
						parentControl.Width,
						textRect);

					return false;
				}
				else
					return false;
			}
		}

		/// <summary>
		/// The mini control gets its own CCPlayer for the same server, source and login, so it runs
		/// independently of this player.
		/// </summary>
		public IMiniCamControl CreateMiniCamControl()
		{
			return new qualeliaMiniCamControl(display.ServerAddress, display.SourceName, GetLoginData());
		}

		public CCPlayerLiveStream LiveStreamSelection
		{
			get
			{
				return display.LiveStreamSelection;
			}
			set
			{
				display.LiveStreamSelection = value;
			}
		}

		public int CurrentLiveStream
		{
			get
			{
				// Returns 0 whenever the command is not GoLive.
				if (display.Command == CCPlayerCommand.GoLive)
					return display.CurrentLiveStream;
				return 0;
			}
		}

		public CCLiveStreamData[] LiveStreams
		{
			get
			{
				return display.LiveStreams;
			}
		}

		#endregion

		/// <summary>
		/// Shared helper taken from the host; when it is null, GetVideoSegments returns empty data.
		/// </summary>
		private VideoSegmentsHelper videoSegmentsHelper = null;
		/// <summary>
		/// 0 when no segment update is running and 1 while one is; changed only with Interlocked.
		/// </summary>
		private int iVideoSegmentsUpdatingState = 0;

		#region ctor / dtor
		public qualeliaPlayer(CamControl camControl)
		{

			// Registers with the host's segments helper before the player is created; Dispose
			// undoes the registration.
			if (camControl == null)
				throw new Exception("Unreferenced CamControl passed to qualeliaPlayer ctor");

			// store parent
			parentControl = camControl;
			videoSegmentsHelper = camControl.VideoSegmentsHelper;
			if (videoSegmentsHelper != null)
				videoSegmentsHelper.RegisterPlayer(this);

			//Init player
			InitCCPlayer();
		}

		/// <summary>
		/// Initializes the CCPlayer instance.
		/// </summary>
		private void InitCCPlayer()
		{
			// The handlers wired here are the same ones Dispose removes, so any handler added here
			// must also be removed there.
			display = new CCPlayer();

			// KeepAspectRatio is off here, while the mini control turns it on.
			display.KeepAspectRatio = false;

			display.ImageOverlay.KeyColor = Color.Black;
			display.ImageOverlay.Alpha = 1f;

			display.LiveStreamSelection = CCPlayerLiveStream.Unset;

			display.StatusChangedEx += new EventHandler<CCStatusChangedEventArgs>(display_StatusChanged);
			display.CommandChanged += new EventHandler<CCCommandChangedEventArgs>(display_CommandChanged);
			display.LoginChanged += new EventHandler<CCLoginEventArgs>(display_LoginChanged);

			display.MouseUp += new MouseEventHandler(display_MouseUp);
			display.MouseDown += new MouseEventHandler(display_MouseDown);
			display.MouseMove += new MouseEventHandler(display_MouseMove);
			display.MouseDoubleClick += new MouseEventHandler(display_MouseDoubleClick);
			display.MouseClick += new MouseEventHandler(display_MouseClick);

			display.MouseWheel += new MouseEventHandler(display_MouseWheel);

			display.RedrawOverlay += new EventHandler(display_RedrawOverlay);

			display.KeyDown += new KeyEventHandler(display_KeyDown);
			display.KeyUp += new KeyEventHandler(display_KeyUp);

			display.EosReached += new EventHandler(display_EosReached);
			display.ExportFileDeleted += new EventHandler(display_ExportFileDeleted);
			display.VideoFormatChanged += new EventHandler(display_VideoFormatChanged);
			display.SpeedChanged += new EventHandler(display_SpeedChanged);
			display.KeyFramesOnlyChanged += new EventHandler(display_KeyFramesOnlyChanged);

			//Version
			string verString = display.ProductVersion;
			if (!string.IsNullOrEmpty(verString))
			{
				string[] verArray = verString.Split(new[] { '.', ',' }, StringSplitOptions.RemoveEmptyEntries);
				int majorVersion = 0;
				int minorVersion = 0;
				int buildVersion = 0;
				if (verArray.Length >= 3 && int.TryParse(verArray[0], out majorVersion) && int.TryParse(verArray[1], out minorVersion) &&
				    int.TryParse(verArray[2], out buildVersion))
				{
					playerversion = (uint) ((majorVersion << 16) | (minorVersion << 8) | buildVersion);
				}
			}
		}

		public void Dispose()
		{
			// Unregisters from the segments helper, then detaches each handler. Removing a newly
			// created delegate works because delegates with the same target and method compare
			// equal. The player is disposed last.
			if (videoSegmentsHelper != null)
				videoSegmentsHelper.UnRegisterPlayer(this);

			if (display != null)
			{
				display.StatusChangedEx -= new EventHandler<CCStatusChangedEventArgs>(display_StatusChanged);
				display.CommandChanged -= new EventHandler<CCCommandChangedEventArgs>(display_CommandChanged);
				display.LoginChanged -= new EventHandler<CCLoginEventArgs>(display_LoginChanged);

				display.MouseUp -= new MouseEventHandler(display_MouseUp);
				display.MouseDown -= new MouseEventHandler(display_MouseDown);
				display.MouseMove -= new MouseEventHandler(display_MouseMove);
				display.MouseDoubleClick -= new MouseEventHandler(display_MouseDoubleClick);
				display.MouseClick -= new MouseEventHandler(display_MouseClick);

				display.MouseWheel -= new MouseEventHandler(display_MouseWheel);

				display.RedrawOverlay -= new EventHandler(display_RedrawOverlay);

				display.KeyDown -= new KeyEventHandler(display_KeyDown);
				display.KeyUp -= new KeyEventHandler(display_KeyUp);

				display.EosReached -= new EventHandler(display_EosReached);
				display.ExportFileDeleted -= new EventHandler(display_ExportFileDeleted);
				display.VideoFormatChanged -= new EventHandler(display_VideoFormatChanged);
				display.SpeedChanged -= new EventHandler(display_SpeedChanged);
				display.KeyFramesOnlyChanged -= new EventHandler(display_KeyFramesOnlyChanged);

				display.Dispose();
			}
		}
		#endregion

		#region member variabeks

		public CCPlayer Display
		{
			get
			{
				return display;
			}
		}

		private CCPlayer display;
		public CamControl ParentControl
		{
			get
			{
				return parentControl;
			}
		}
		private CamControl parentControl;


		//player internal states
		private CCPlayerStatus? prevCCPlayerStatus = null;
		/// <summary>
		/// Null until the first status event, so that event always raises StateChanged when its
		/// status is not Idle. Both values are updated on every event, Idle included.
		/// </summary>
		private CamState? prevCamState = null;
		

		// if this flag is set -> we have seteverything to setup a cam
		// in this case we start with command Live
		private bool bCamInfoIsValid = false;

		/// <summary>
		/// An int so Interlocked.Exchange can use it as a busy flag; it is 1 while
		/// UpdatePTZSupported runs.
		/// </summary>
		private int bUpdatingPTZSupported = 0;
		private bool bPTZSupported = false;

		//a couple of Member-bools
		private bool bCamRecording = false;

		//state and timestamp of "Freeze"
		private bool frozen = false;
		/// <summary>
		/// Freeze snapshot written by DoFreeze. freezeSpeed is a factor (percent / 100), and
		/// freezeTimeCode is a raw player time code converted when used.
		/// </summary>
		private CCPlayerCommand freezeCmd = CCPlayerCommand.None;
		private long freezeStamp = 0;
		private long freezeTimeCode = 0;
		private double freezeSpeed = 1.0;
		private CamState freezeState = CamState.Error;
		private uint playerversion = 0;

		/// <summary>
		/// Same packing as playerversion: 0x040004 is major 4, minor 0, build 4.
		/// </summary>
		private const uint SyncSupportPlayerVersion = 0x040004;

		// export
		private bool bVideoExported;
		#endregion

		#region Nested type: qualeliaMiniCamControl

		/// <summary>
		/// Second, separate CCPlayer bound to one server and source. It starts at speed 0 and keeps
		/// the aspect ratio, and it forwards status changes as CamState through the outer class's
		/// RaiseEvent.
		/// </summary>
		[ToolboxItem(false)] // prevent from placing on top level design forms

		internal class qualeliaMiniCamControl : IMiniCamControl, IDisposable
		{

			private CCPlayer display;
			private Control parentContol;

			public qualeliaMiniCamControl(string host, string camName, LoginData ld)
			{
				display = new CCPlayer();
				display.ServerAddress = host;
				display.SourceName = camName;
				SetLogin(display, ld);
				// Speed 0 makes an Ok status map to Paused in ConvertToCamState.
				display.ReplaySpeed = 0;
				display.KeepAspectRatio = true;
				display.StatusChangedEx += new EventHandler<CCStatusChangedEventArgs>(display_StatusChanged);
			}

			private void SetLogin(CCPlayer player, LoginData ld)
			{
				// This threshold is 4.0.0.0. Older players get the user name and password, both
				// empty when ld is null.
				if (CamView.CheckPlayerVersion(new Version(4, 0, 0, 0)))
					SetLoginData(player, ld);
				else
				{
					string user = "";
					string pw = "";
					if (ld != null)
					{
						user = ld.UserName;
						pw = ld.Pwd;
					}
					display.SetLogin(user, pw);
				}
			}

			private void SetLoginData(CCPlayer player, LoginData ld)
			{
				player.SetLogin(ld);
			}
			#region IMiniCamControl Members

			public event EventHandler<CamStateChangedEventArgs> StatusChanged;

			/// <summary>
			/// Until Parent is set the control is null, so the handler then runs directly on the
			/// thread raising the player's event.
			/// </summary>
			void display_StatusChanged(object sender, CCStatusChangedEventArgs e)
			{
				//pass event to parent
				RaiseEvent(StatusChanged, this, new CamStateChangedEventArgs(qualeliaPlayer.ConvertToCamState(e.Status, display)), parentContol);
			}

			public bool NetworkFailure
			{
				get
				{
					// True when a replay (Goto) command is active but the player reports NoData.
					return ((display.Command == CCPlayerCommand.Goto) &&
					        (display.Status == CCPlayerStatus.NoData));
				}
			}

			public Control VideoControl
			{
				get
				{
					return display;
				}
			}

			public Control Parent
			{
				set
				{
					parentContol = value;
				}
			}

			public void SetGotoTimeCode(DateTime timeCode)
			{
				// Sets the command before the time code, the same order GoOffline uses.
				display.Command = CCPlayerCommand.Goto;
				display.GotoTimeCode = CCTimeConverter.ConvertToTimestamp(timeCode);
			}

			public void GetMinMax(out DateTime min, out DateTime max)
			{
				// The defaults stay MinValue and MaxValue when the query fails or returns null.
				// Otherwise the start is the earlier of protected begin and continuous begin, and
				// the end is continuous end, both converted to local time.
				min = DateTime.MinValue;
				max = DateTime.MaxValue;
				// minimum is min( ContinuousBegin, ProtectedBegin) (we don't support recording to gaps)
				// maximum is ContinuousEnd
				CCDiagnosticsClient diagClient = null;
				try
				{
					diagClient = new CCDiagnosticsClient(display.ServerAddress);
					diagClient.Open();
					CameraStatus camStatus = diagClient.GetCameraStatus(display.SourceName);
					if (camStatus != null)
					{
						long ts = Math.Min(camStatus.ProtectedBegin, camStatus.ContinuousBegin);
						min = CCTimeConverter.ConvertToLocal(ts);
						max = CCTimeConverter.ConvertToLocal(camStatus.ContinuousEnd);
					}
				}
				catch (Exception ex)
				{
					ex.HandleException("Unable to get CameraStatus for <<{0}>> on <<{1}>>", display.SourceName ?? string.Empty, display.ServerAddress ?? string.Empty);
				}
				finally
				{
					if (diagClient != null)
						diagClient.SafeClose();
				}
			}

			#endregion

			#region IDisposable Members

			public void Dispose()
			{
				// Detaches the status handler before disposing the player; the parent reference is
				// left as it is.
				if (display != null)
				{
					display.StatusChangedEx -= new EventHandler<CCStatusChangedEventArgs>(display_StatusChanged);
					display.Dispose();
				}
			}

			#endregion
		}

		#endregion

	}
}
