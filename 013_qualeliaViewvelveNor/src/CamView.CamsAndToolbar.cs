/*
 * Removes camera controls from the view, keeps the synchronization master among the selected
 * cameras in step, and updates the toolbar or ribbon commands from the cameras' states. Bulk
 * commands go through AsyncInvokeForAllCamsWithoutHandling. It runs one background task per camera
 * with that camera's event handling suppressed. When every task has finished, it runs an optional
 * post action on the UI thread, typically UpdateCommandLayout or AfterRemoveCamActions. RemoveCam
 * marshals itself onto the UI thread, so the cams, selectedCams and aaTree collections are only
 * changed there. Changes to those collections then raise handlers that feed the video segments
 * worker and choose the synchronization master. UpdateCommandLayout sends command state to the
 * ribbon when one exists and to the toolbar otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.View.velveNor.Properties;
namespace qualelia.View.velveNor
{
	internal partial class CamView : Control, ICamView5, ICamView4, ICamView3, ICamView2, ICamView, IView, IDisposable, IViewWithProperties2, IViewWithProperties, IPrintable, IJoystickView, ICommandableView
	{
		private void RemoveCam(CamControl cam)
		{
			// Callers reach this from background tasks, so it re-enters through Invoke. Invoke
			// blocks the task until the removal has run on the UI thread, and a failed Invoke is
			// only logged.
			if (InvokeRequired)
			{
				try
				{
					Invoke(new Action<CamControl>(RemoveCam), cam);
				}
				catch (Exception e)
				{
					qualeliaLogger.Log(e, "CamView RemoveCam");
				}
				return;
			}
			if (cam != null)
			{
				// Every view handler is detached before the control is disposed, so the view no
				// longer handles events from it after removal.
				cam.VideoSegmentsChanged -= OnVideoSegmentsChanged;
				cam.StateChanged -= OnCamStateChanged;
				cam.CamPlayerModeChanged -= OnCamPlayerModeChanged;
				cam.InternalZoomChanged -= OnCamZoomChanged;
				cam.MouseUp -= OnChildMouseUp;
				cam.KeyDown -= OnChildKeyDown;
				cam.KeyUp -= OnChildKeyUp;
				cam.LoginChanged -= OnLoginChanged;
				cam.OnSelectCameraForJoystick -= OnSelectCameraForJoystick;
				cam.EosReached -= OnEosReached;
				// The control is taken out of the selection, the tree and the camera list in that
				// order before it is disposed.
				selectedCams.Remove(cam);
				aaTree.Remove(cam);
				cams.Remove(cam);

				cam.Dispose();
			}
			// When the timeline is hidden, the segment and layout refresh below is skipped
			// entirely.
			if (!timeLine.IsVisible)
			{
				return;
			}

			if (videoSegmentsHelper != null)
			{
				// UpdateTimeLineData is passed as the callback only once the handle exists;
				// otherwise null is passed.
				videoSegmentsHelper.UpdateSelections(bIsHandleCreated ? new Action(UpdateTimeLineData) : null);
			}

			if (!timeLine.Collapsed)
			{
				UpdateTimeLineData();
				DoLayout();
			}
		}

		/// <summary>
		/// Runs as the post action of a batch removal, so the layout, order, timeline and context
		/// refresh happens once per batch rather than once per camera.
		/// </summary>
		private void AfterRemoveCamActions()
		{
			if (InvokeRequired)
			{
				try
				{
					Invoke(new Action(AfterRemoveCamActions));
				}
				catch (Exception e)
				{
					qualeliaLogger.Log(e, "CamView AfterRemoveCamActions");
				}
				return;
			}
			UpdateCommandLayout();
			UpdateCamOrder();
			if (timeLine.IsVisible)
			{
				UpdateTimeLineData();
				DoLayout();
			}
			UpdatePlayerContextVisibility();
		}

		// execute the given action on the cams in a async manner
		private void AsyncInvokeForAllCamsWithoutHandling(Action<CamControl> action, IList<CamControl> camlist, Action postAction = null)
		{
			// Even with nothing to do, postAction still runs synchronously, so callers always get
			// their UI refresh.
			if (action == null || camlist == null || camlist.Count <= 0)
			{
				if (postAction != null)
				{
					postAction();
				}
				return;
			}
			// One task is started per list entry. The control is passed as the task state, so each
			// task works on its own camera.
			Task[] array = new Task[camlist.Count];
			for (int i = 0; i < camlist.Count; i++)
			{
				array[i] = Task.Factory.StartNew(state =>
				{
					CamControl camControl = state as CamControl;
					if (camControl == null)
					{
						return;
					}
					// Events from the control are suppressed while the action runs and re-enabled
					// in finally, including when the action throws.
					camControl.SuppressEventHandling = true;
					
					try
					{
						action.Invoke(camControl);
					}
					catch (Exception e)
					{
						// Only the delegate's method name is looked up for the log message. A
						// failure in that lookup is swallowed so the original exception is still
						// reported.
						string arg = string.Empty;
						try
						{
							if (action != null && action.Method != null)
							{
								arg = action.Method.Name;
							}
						} catch (Exception) { }
						CamViewExtensions.HandleException(e, "CamView AsyncInvokeForAllCamsWithoutHandling exception occured for method {0} and camera {1}", new object[] { arg, camControl != null ? camControl.CameraId : string.Empty });
					}
					finally
					{
						camControl.SuppressEventHandling = false;
					}
				}, camlist[i]);
			}
			// The continuation starts after every task has completed, whether or not it failed.
			// postAction is marshalled to the UI thread with a blocking Invoke.
			Task.Factory.ContinueWhenAll(array, delegate(Task[] tasks)
			{
				if (postAction == null)
				{
					return;
				}
				if (InvokeRequired)
				{
					try
					{
						Invoke(postAction);
					}
					catch (Exception e)
					{
						qualeliaLogger.Log(e, "CamView AsyncInvokeForAllCamsWithoutHandling");
					}
				}
				else
				{
					postAction();
				}
			});
		}

		private void OnCamCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (this._videoSegmentsWorker != null)
			{
				// Returns the player of a single-item change list. For an Add or Remove without
				// exactly one CamControl, it logs and returns null.
				Func<IList, qualeliaPlayer> func = delegate(IList lst)
				{
				    var camControl = (lst != null && lst.Count == 1) ? lst[0] as CamControl : null;
					if (camControl == null && (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove))
					{
						qualeliaLogger.Log(Level.Exception, "Invalid camcontrol added.");
						return null;
					}
					return camControl.QualeliaPlayer;
				};
				qualeliaPlayer arg = null;
				Action<qualeliaPlayer> action = null;
				// Only Add and Remove reach the video segments worker. An added camera's player is
				// registered and a removed camera's player is unregistered.
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					arg = func(e.NewItems);
					action = new Action<qualeliaPlayer>(this._videoSegmentsWorker.AddPlayer);
				}
				else if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					arg = func(e.OldItems);
					action = new Action<qualeliaPlayer>(this._videoSegmentsWorker.RemovePlayer);
				}
				// The worker call is handed to Parallellism.FireAndForget rather than called
				// directly from the handler, and only when a player was found.
				if (action != null && arg != null)
				{
					Parallellism.FireAndForget<qualeliaPlayer>(action, arg);
				}
			}
			// These updates run for every kind of collection change, whether or not a worker
			// exists.
			UpdateTimeLineMode();
			UpdatePlayerContextVisibility();
			camViewMonitor.NotifyCamCollectionChanged(cams);
		}

		private void OnSelectedCamCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// update syncronization master property on every player
			if (e.OldItems != null && (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset))
			{
				// Cameras that left the selection lose the synchronization handler, and their
				// players' master is reset to Guid.Empty. This only happens when the event carries
				// OldItems.
				foreach (object obj in e.OldItems)
				{
					CamControl camControl = obj as CamControl;
					if (camControl != null && camControl.QualeliaPlayer != null)
					{
						camControl.SynchronizationUpdated -= OnSynchronizationUpdated;
						camControl.QualeliaPlayer.SynchronizationMaster = Guid.Empty;
					}
				}
			}
			// With an empty selection, OnSynchronizationUpdated is raised with null arguments on a
			// background task and no master is chosen.
			if (selectedCams.Count <= 0)
			{
				Task.Factory.StartNew(delegate()
				{
					OnSynchronizationUpdated(null, null);
				});
				return;
			}

			// The handler is detached from every selected camera so that only the camera chosen
			// below ends up subscribed.
			foreach (CamControl camControl2 in selectedCams)
			{
				camControl2.SynchronizationUpdated -= OnSynchronizationUpdated;
			}

			// First choice is a selected camera with ForceCamAsMaster and a player. The loop does
			// not break, so the last such camera wins.
			CamControl mastercam = null;
			foreach (var selectedcam in selectedCams)
			{
				if (selectedcam.ForceCamAsMaster && selectedcam.QualeliaPlayer != null)
				{
					mastercam = selectedcam;
				}
			}
			// Second choice is a camera already flagged IsSynchronizationMaster. The loop stops at
			// the first one whose PlayerId is not empty.
			if (mastercam == null || mastercam.PlayerId == Guid.Empty)
			{
				foreach (CamControl selectedcam in selectedCams)
				{
					if (selectedcam.IsSynchronizationMaster)
					{
						mastercam = selectedcam;
					}
					if (mastercam != null && mastercam.PlayerId != Guid.Empty)
					{
						break;
					}
				}
			}

			// Last choice is the first selected camera that has a player. Example: selection [A
			// without player, B with player, C with player] and no forced or flagged master gives
			// B.
			if (mastercam == null || mastercam.PlayerId == Guid.Empty)
			{
				foreach (CamControl selectedcam in selectedCams)
				{
					if (selectedcam.QualeliaPlayer != null)
					{
						// if no cam is forced as master for synchronization, use then the first selected cams as synchronization master
						mastercam = selectedcam; 
						break;
					}
				}
			}

			// The chosen master's PlayerId goes to every selected player. If no camera qualifies,
			// Guid.Empty is written, which clears the master on all of them.
			var guid = Guid.Empty;
			if (mastercam != null)
			{
				mastercam.SynchronizationUpdated += OnSynchronizationUpdated;
				guid = mastercam.PlayerId;
			}

			foreach (CamControl camControl3 in selectedCams)
			{
				if (camControl3.QualeliaPlayer != null)
				{
					camControl3.QualeliaPlayer.SynchronizationMaster = guid;
				}
			}
		}

		/// <summary>
		/// A null ids array removes every camera, and an empty array removes none. Each id matches
		/// the first camera with that ChannelId, and unknown ids are skipped.
		/// </summary>
		public void RemoveCams(string[] ids)
		{
			if (cams == null || cams.Count <= 0)
			{
				return;
			}
			IList<CamControl> camlist = null;
			if (ids == null)
			{
				camlist = new List<CamControl>(cams);
			}
			else if (ids.Length != 0)
			{
				camlist = new List<CamControl>();
				foreach (string id in ids)
				{
					CamControl camControl = cams.FirstOrDefault(c => !(c == null) && c.ChannelId == id);
					if (camControl != null)
					{
						camlist.Add(camControl);
					}
				}
			}
			if (camlist != null && camlist.Count > 0)
			{
				AsyncInvokeForAllCamsWithoutHandling(RemoveCam,camlist, AfterRemoveCamActions);
			}
		}

		/// <summary>
		/// This query is lazy and is re-evaluated against selectedCams each time it is enumerated.
		/// </summary>
		private IEnumerable<CamControl> SelectedC21Cams
		{
			get
			{
				return from cam in selectedCams
					   where cam.QualeliaPlayer == null
					   select cam;
			}
		}

		private CamControl FirstSelectedQualeliaCam
		{
			get
			{
				return selectedCams.FirstOrDefault(cam => cam.QualeliaPlayer != null);
			}
		}

		/// <summary>
		/// Builds the list that playback commands target: every selected camera without a player,
		/// plus exactly one camera with a player. That is replayMaster when set, otherwise the
		/// first selected camera with a player. Example: selection [X without player, Y with
		/// player, Z with player] and no replayMaster gives [X, Y].
		/// </summary>
		private IList<CamControl> SynchronizedCams
		{
			get
			{
				List<CamControl> list = new List<CamControl>();
				IEnumerable<CamControl> selectedC21Cams = SelectedC21Cams;
				if (selectedC21Cams != null)
				{
					list.AddRange(selectedC21Cams);
				}
				if (replayMaster != null)
				{
					list.Add(replayMaster);
					return list;
				}
				CamControl firstSelectedQualeliaCam = FirstSelectedQualeliaCam;
				if (firstSelectedQualeliaCam != null)
				{
					list.Add(firstSelectedQualeliaCam);
				}
				return list;
			}
		}

		/// <summary>
		/// This query is lazy, and each camera costs one Contains lookup in selectedCams.
		/// </summary>
		private IEnumerable<CamControl> UnselectedCams
		{
			get
			{
				return from cam in cams
					   where !selectedCams.Contains(cam)
					   select cam;
			}
		}

		private void UpdateCommandLayout()
		{
			UpdateCommandLayout(false);
		}

		/// <summary>
		/// A ribbon takes precedence; the toolbar is updated only when no ribbon exists.
		/// </summary>
		private void UpdateCommandLayout(bool bForceReplayModeForSelectedCams)
		{
			if (this.viewRibbon != null)
			{
			    this.UpdateRibbon(bForceReplayModeForSelectedCams);
			    return;
			}
		    UpdateToolbar(bForceReplayModeForSelectedCams);
		}

		private void UpdateToolbar(bool bForceReplayModeForSelectedCams = false)
		{
			viewtoolBar.SuspendLayout();
			sepScenario.Visible = scenario.Enableable;
			btnScenarioStop.Visible = (scenario.Enableable && scenario.Enabled);
			btnScenarioStart.Visible = (scenario.Enableable && !scenario.Enabled);
			bool flag = false;
			// Every command is disabled while a scenario runs, when nothing is selected, or when
			// any selected entry is null or Busy.
			if (scenario.Enabled || selectedCams.Count == 0 || selectedCams.ToList().Exists((CamControl c) => c == null || c.State == CamState.Busy))
			{
				btnLiveAll.Enabled = false;
				btnSelectAll.Enabled = false;
				btnZoomOut.Enabled = false;
				btnRemoveCams.Enabled = false;
				btnSetCamsLive.Enabled = false;
				btnDockTimeline.Enabled = false;
				pickerStrip.Control.Enabled = false;
				btnPlay.Enabled = false;
				btnPrevImage.Control.Enabled = false;
				btnNextImage.Control.Enabled = false;
				btnSelectMaster.Enabled = false;
				speedStrip.Control.Enabled = false;
			}
			else
			{
				// flag means replay controls apply. It is true when at least one selected camera
				// is in replay, is paused or is forced into replay, and is not in Error.
				flag = selectedCams.Any((CamControl c) => (bForceReplayModeForSelectedCams || c.IsReplayMode || c.State == CamState.Paused) && c.State != CamState.Error);
				btnLiveAll.Enabled = (!scenario.Enabled && cams.Count > 0);
				if (btnLiveAll.Enabled)
				{
					// Live-all shows as checked only when every camera, selected or not, is in
					// live mode.
					SetLiveButtonState(cams.All((CamControl c) => c.IsLiveMode));
				}
				btnZoomOut.Enabled = selectedCams.Any((CamControl c) => c.IsZoomed);
				btnSelectAll.Enabled = (!scenario.Enabled && cams.Count > 1);
				SetSelectAllButtonState(aaTree.ForcedSelectAll);
				btnRemoveCams.Enabled = (selectedCams.Count > 0);
				btnSetCamsLive.Enabled = (btnLiveAll.Enabled && flag);
				pickerStrip.Control.Enabled = flag;
				btnDockTimeline.Enabled = true;
				btnPlay.Enabled = true;

				// Play shows the pause caption when any selected camera is replaying or live.
				// Forcing replay mode always yields the start caption.
				btnPlay.Text = (!scenario.Enabled && selectedCams.Any((CamControl c) => !bForceReplayModeForSelectedCams && (c.State == CamState.Replay || c.State == CamState.Live))) ? Resources.ReplayPause : Resources.ReplayStart;

				// The icon follows the caption, so the two cannot disagree.
				btnPlay.Image = btnPlay.Text.Equals(Resources.ReplayStart) ? CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Play) : CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Pause);

				btnPrevImage.Control.Enabled = btnPlay.Enabled;
				btnNextImage.Control.Enabled = btnPlay.Enabled;
				speedStrip.Control.Enabled = flag;
				// Choosing a master is offered only when a replay master exists and some other
				// selected camera can take the role.
				btnSelectMaster.Enabled = (replayMaster != null && selectedCams.Any((CamControl c) => c.CanBeMasterCam && c != replayMaster));
			}
			viewtoolBar.ResumeLayout();
			// Toolbar visibility comes from settings, independent of the enable states above.
			viewtoolBar.Visible = settings.showToolbar;
		}

		private void SetSelectAllButtonState(bool isChecked)
		{
		    if (viewRibbon != null && viewRibbon.ForceSelectItem != null)
		    {
		        viewRibbon.ForceSelectItem.SetValue(isChecked);
		        return;
		    }
		    btnSelectAll.Checked = isChecked;
		    // The caption is picked from the checked state.
		    btnSelectAll.Text = btnSelectAll.Checked ? Resources.SelectAllFixedOff : Resources.SelectAllFixedOn;
		}

		private void SetLiveButtonState(bool isChecked)
		{
		    // Toolbar path. When live-all is being switched off, the speed control is set to the
		    // selected cameras' speed if they share one. Example: speeds {1.0, 1.0} give
		    // SetSpeed(1.0), while {1.0, 2.0} leave it unchanged.
		    if (viewRibbon == null && btnLiveAll != null)
		    {
		        if (!isChecked && btnLiveAll.Checked)
		        {
		            List<double> list = selectedCams.Select(c => c.ReplaySpeed).Distinct().ToList();
		            if (list.Count == 1)
		            {
		                speedStrip.Control.SetSpeed(list.First());
		            }
		        }
		        btnLiveAll.Checked = isChecked;
		        btnLiveAll.Text = btnLiveAll.Checked ? Resources.ForceLiveOff : Resources.ForceLiveOn;
		        return;
		    }
		    if (viewRibbon != null)
		    {
		        // Ribbon path. The previous checked state is read from the ribbon item before the
		        // new value is written, so an on-to-off transition can be detected.
		        bool wasChecked = ToggleButtonIsChecked(btnLiveAll, viewRibbon.LiveAllItem);
		        if (viewRibbon.RibbonSpeedCommander != null && !isChecked && wasChecked)
		        {
		            List<double> speeds = selectedCams.Select(c => c.ReplaySpeed).Distinct().ToList();
		            if (speeds.Count == 1)
		            {
		                viewRibbon.RibbonSpeedCommander.SetSpeed(speeds.First());
		            }
		        }
		        if (viewRibbon.LiveAllItem != null)
		        {
		            viewRibbon.LiveAllItem.SetValue(isChecked);
		        }
		    }
		}

		/// <summary>
		/// A ribbon item wins when given, and its value is parsed as a bool from its string form. A
		/// null or unparseable value yields false. The toolbar button is used only without a ribbon
		/// item.
		/// </summary>
		private bool ToggleButtonIsChecked(ToolStripButton tbButton, ICamViewRibbonItem riButton)
		{
			bool result = false;
			if (riButton != null)
			{
				object value = riButton.GetValue();
				if (value != null)
				{
					bool.TryParse(value.ToString(), out result);
					return result;
				}
			}
			else if (tbButton != null)
			{
				result = tbButton.Checked;
			}
			return result;
		}

		private void ChangeLiveAll(bool forceLive)
		{
			// Ignored once disposing or while a scenario is enabled.
			if (Disposing || IsDisposed || scenario.Enabled)
			{
				return;
			}
			if (InvokeRequired)
			{
				// BeginInvoke queues the call on the UI thread without blocking the caller.
				BeginInvoke(new Action<bool>(ChangeLiveAll), forceLive);
				return;
			}
			SetLiveButtonState(forceLive);
			List<CamControl> list = new List<CamControl>();

			// Live-all targets the synchronized selection plus every unselected camera.
			list.AddRange(SynchronizedCams);
			list.AddRange(UnselectedCams);

			if (forceLive)
			{
				ForceLive(list);
				return;
			}
			// Switching live-all off pauses only the cameras currently in live mode and then
			// refreshes the commands.
			AsyncInvokeForAllCamsWithoutHandling(delegate(CamControl cam)
			{
				if (cam.IsLiveMode)
				{
					cam.Pause();
				}
			}, list, delegate
			{
				UpdateCommandLayout();
			});
		}

		public void BtnLiveAll_Click(object sender, EventArgs e)
		{
			// The toolbar state is inverted to get the requested state, while the ribbon item's
			// value is used as it is read.
			bool isChecked = ToggleButtonIsChecked(this.btnLiveAll, this.viewRibbon != null ? this.viewRibbon.LiveAllItem : null);
			if (this.viewRibbon == null)
			{
				isChecked = !isChecked;
			}
			this.ChangeLiveAll(isChecked);
		}

		private void ForceLive(IList<CamControl> collection)
		{
			// The timeline is switched to live mode only after every camera has been asked to go
			// live.
			AsyncInvokeForAllCamsWithoutHandling(delegate(CamControl cam)
			{
				cam.GoLive();
			}, collection, delegate()
			{
				this.UpdateCommandLayout();
				this.timeLine.IsLiveMode = true;
			});
		}

		private void SetToolbarCursor(Cursor c)
		{
			// Without a toolbar, or with a ribbon present, the cursor is left alone.
			if (viewtoolBar == null || viewRibbon != null)
			{
				return;
			}
			viewtoolBar.Cursor = c;
		}

		private void SelectionJump(DateTime dateTime)
		{
			foreach (CamControl camControl in cams)
			{
				camControl.Cursor = Cursors.WaitCursor;
			}
			timeLine.Cursor = Cursors.WaitCursor;
			SetToolbarCursor(Cursors.WaitCursor);
			aaTree.FlashSelection();
			// The jumps run on background tasks, so the speed sync, cursor reset and timeline move
			// below happen right after the jumps are started. Only UpdateCommandLayout waits for
			// them to finish.
			AsyncInvokeForAllCamsWithoutHandling(delegate(CamControl cam)
			{
				cam.JumpTo(dateTime, settings.pauseOnTimeJump);
			}, SynchronizedCams, UpdateCommandLayout);
			List<double> list = (from c in selectedCams
								 select c.ReplaySpeed).Distinct().ToList<double>();
			ISpeedCommander speedCommander;
			if (viewRibbon == null)
			{
				speedCommander = speedStrip.Control;
			}
			else
			{
				speedCommander = viewRibbon.RibbonSpeedCommander;
			}
			// The speed control is updated only when all selected cameras share one replay speed.
			if (speedCommander != null && list.Count == 1)
			{
				speedCommander.SetSpeed(list.First<double>());
			}
			foreach (CamControl camControl2 in cams)
			{
				camControl2.Cursor = Cursors.Default;
			}
			timeLine.Cursor = Cursors.Default;
			SetToolbarCursor(Cursors.Default);
			UpdateCamInfo();
			timeLine.Goto(dateTime);
		}

		private void aaTree_SelectionChanged(object sender, EventArgs e)
		{
			// Works on a copy because entries are removed during the loop. Cameras no longer
			// selected in the tree are dropped and their players are unmarked.
			foreach (CamControl camControl in selectedCams.ToList<CamControl>())
			{
				if (!aaTree.SelectedControls.Contains(camControl))
				{
					if (camControl != null && camControl.CamPlayer != null)
					{
						camControl.CamPlayer.IsSelected = false;
					}
					selectedCams.Remove(camControl);
				}
			}
			// Newly selected controls are added once each, and their players are marked as
			// selected.
			foreach (Control control in aaTree.SelectedControls)
			{
				CamControl camControl2 = control as CamControl;
				if (camControl2 != null)
				{
					if (camControl2.CamPlayer != null)
					{
						camControl2.CamPlayer.IsSelected = true;
					}
					if (!selectedCams.Contains(camControl2))
					{
						selectedCams.Add(camControl2);
					}
				}
			}
			// Only replaying cameras with a nonzero speed count when syncing the speed control.
			IEnumerable<CamControl> source = from c in selectedCams
											 where c != null && c.IsReplayMode && c.ReplaySpeed != 0.0
											 select c;
			ISpeedCommander speedCommander;
			if (viewRibbon == null)
			{
				speedCommander = speedStrip.Control;
			}
			else
			{
				speedCommander = viewRibbon.RibbonSpeedCommander;
			}
			List<double> list = (from c in source
								 select c.ReplaySpeed).Distinct().ToList<double>();
			if (speedCommander != null && list.Count == 1)
			{
				speedCommander.SetSpeed(list.First<double>());
			}
			// Keyframes are refreshed only when settings.keyFrameOnly equals 2, and the camera
			// info only if keys are also shown.
			if (settings.keyFrameOnly == 2)
			{
				UpdateCamKeyframes();
				if (settings.showCamKeys)
				{
					UpdateCamInfo();
				}
			}
			UpdateCommandLayout();
			// The segment selections and the timeline selection are refreshed only while the
			// timeline is docked.
			if (settings.lineDocked)
			{
				if (videoSegmentsHelper != null)
				{
					videoSegmentsHelper.UpdateSelections(bIsHandleCreated ? new Action(UpdateTimeLineData) : null);
				}

				timeLine.UpdateDataSelection();
			}
		}

		public void BtnZoomOut_Click(object sender, EventArgs e)
		{
			foreach (CamControl camControl in selectedCams)
			{
				if (camControl != null && camControl.IsZoomed)
				{
					camControl.ZoomOut();
				}
			}
			// After zooming out, the zoom-out command stays enabled only if some selected camera
			// is still zoomed.
			SetItemEnabled(btnZoomOut, viewRibbon != null ? viewRibbon.ZoomoutItem : null, selectedCams.Any(delegate(CamControl cam)
			{
				return cam != null && cam.IsZoomed;
			}));
		}

		public void BtnZoomOutAll_Click(object sender, EventArgs e)
		{
			foreach (CamControl camControl in selectedCams)
			{
				if (camControl != null && camControl.IsZoomed)
				{
					camControl.ZoomClear();
				}
			}
			// ZoomClear is used here instead of ZoomOut. The enable rule afterwards is the same.
			SetItemEnabled(btnZoomOut, viewRibbon != null ? viewRibbon.ZoomoutItem : null, selectedCams.Any(delegate(CamControl cam)
			{
				return cam != null && cam.IsZoomed;
			}));
		}

		public void BtnSelectAll_Click(object sender, EventArgs e)
		{
		    // As with live-all, the toolbar state is inverted to get the requested state. The
		    // result is stored in settings and applied to the tree.
		    var isChecked = ToggleButtonIsChecked(btnSelectAll, viewRibbon != null ? viewRibbon.ForceSelectItem : null);
		    if (viewRibbon == null)
		    {
		        isChecked = !isChecked;
		    }
	        SetSelectAllButtonState(isChecked);
	        settings.selectAll = isChecked;
	        aaTree.ForcedSelectAll = isChecked;
	        aaTree.FlashSelection();
	        UpdateCamInfo();
		    if (viewRibbon != null)
		    {
		        UpdateRibbon(false);
		    }
		}

	    public void BtnRemoveCams_Click(object sender, EventArgs e)
		{
			if (selectedCams == null || selectedCams.Count <= 0)
			{
				return;
			}
			if (UserConfirmToRemoveCam())
			{
				// The selection is copied because each RemoveCam call removes entries from
				// selectedCams.
				List<CamControl> camlist = new List<CamControl>(selectedCams);
				AsyncInvokeForAllCamsWithoutHandling(delegate(CamControl cam)
				{
					RemoveCam(cam);
				}, camlist, AfterRemoveCamActions);
			}
		}

		private bool UserConfirmToRemoveCam()
		{
			// With confirmation turned off in settings, removal proceeds without a dialog.
			if (!settings.confirmRemoveCams)
			{
				return true;
			}

			bool userConfirmed = false;
		    var confirmStatus = ExtendedDialogResult.No;
		    if (hostType == HostType.Manager)
			{
				// Manager hosts get a dialog whose text includes the number of selected cameras.
				// Escaped line breaks in the resource text are turned into real ones.
				confirmStatus = DialogForm.ShowYesNo(FindForm(), string.Format(Resources.DeleteSelectCamConfirmation.Replace("\\r\\n", "\r\n"), selectedCams.Count),
					true, FindForm(), true);
			}
			else
			{
				bool flag;
				// Other hosts get a message box whose checkbox can suppress it later. A Yes answer
				// maps to Yes, and the checkbox adds DoNotShowAnymore.
				confirmStatus = ((MessageBoxCheck.Show(
					"Software\\qualelia\\qualeliaPDA\\CamView\\MessageBoxes",
					"DoNotShowDialogRemoveCam",
					DialogResult.Yes,
					Resources.RemoveCam_ckPersistMessage,
					FindForm(),
					Resources.RemoveCam_Message.Replace("\\r\\n", "\r\n"),
					Resources.RemoveCam,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Exclamation,
					MessageBoxDefaultButton.Button2,
					out flag, false)) == DialogResult.Yes ? ExtendedDialogResult.Yes : ExtendedDialogResult.No);
				if (flag)
				{
					confirmStatus |= ExtendedDialogResult.DoNotShowAnymore;
				}
			}
			// DoNotShowAnymore turns confirmation off in settings only when the answer was Yes.
			if ((confirmStatus & (ExtendedDialogResult.Yes)) ==  ExtendedDialogResult.Yes)
			{
				if ((confirmStatus & (ExtendedDialogResult.DoNotShowAnymore)) == ExtendedDialogResult.DoNotShowAnymore)
				{
					settings.confirmRemoveCams = false;
				}
				userConfirmed = true;
			}
			return userConfirmed;
		}

		public void ClearCams_Click(object sender, EventArgs e)
		{
			// Removes every camera without asking for confirmation, working on a copy of the list.
			var camlist = new List<CamControl>(cams);
			AsyncInvokeForAllCamsWithoutHandling(delegate(CamControl cam)
			{
				RemoveCam(cam);
			}, camlist, AfterRemoveCamActions);
		}

		public void BtnSetCamsLive_Click(object sender, EventArgs e)
		{
			aaTree.FlashSelection();
		    // Only the synchronized selection goes live. The commands and timeline mode are
		    // refreshed after all cameras have switched.
		    AsyncInvokeForAllCamsWithoutHandling(delegate(CamControl cam)
			{
				cam.GoLive();
			}, SynchronizedCams, delegate
			{
				UpdateCommandLayout();
			    UpdateTimeLineMode();
			});
		}

		private void pickerStrip_ValueUpdated(object sender, EventArgs e)
		{
			// Jumps only when the picker holds a value.
			if (pickerStrip.Control.EditValue != null)
			{
				SelectionJump((DateTime)pickerStrip.Control.EditValue);
			}
		}

		private void SpeedStripControl_SpeedChanged(double oldSpeed, double newSpeed)
		{
			ChangeSpeed(newSpeed);
		}

		public void BtnPrevImageClicked(object sender, EventArgs e)
		{
			aaTree.FlashSelection();
			string value;
			if (viewRibbon != null)
			{
				value = viewRibbon.PlayItem.Caption;
			}
			else
			{
				value = btnPlay.Text;
			}
		    // If playback is running, shown by the pause caption, it is paused before stepping.
		    if (value.Equals(Resources.ReplayPause))
			{
				this.BtnPauseReplay_Click(null, null);
			}
			// A replay master steps alone. Otherwise each synchronized camera steps individually.
			if (replayMaster != null)
			{
				replayMaster.PrevImage();
				return;
			}
			foreach (CamControl camControl in SynchronizedCams)
			{
				camControl.PrevImage();
			}
		}

		public void BtnNextImageClicked(object sender, EventArgs e)
		{
			aaTree.FlashSelection();
			string value;
			if (viewRibbon != null)
			{
				value = viewRibbon.PlayItem.Caption;
			}
			else
			{
				value = btnPlay.Text;
			}
		    if (value.Equals(Resources.ReplayPause))
			{
				this.BtnPauseReplay_Click(null, null);
			}
			// Same rule as the previous-image step: pause if running, then step the master or each
			// synchronized camera.
			if (replayMaster != null)
			{
				replayMaster.NextImage();
				return;
			}
			foreach (CamControl camControl in SynchronizedCams)
			{
				camControl.NextImage();
			}
		}

		private void BtnScenario_Click(object sender, EventArgs e)
		{
			scenario.Enabled = !scenario.Enabled;
			if (!scenario.Enabled)
			{
				// When the scenario stops, ForcedSelectAll is set to true and then restored to its
				// saved value, so the tree goes through the setter before returning to its earlier
				// state.
				bool forcedSelectAll = aaTree.ForcedSelectAll;
				aaTree.ForcedSelectAll = true;
				aaTree.ForcedSelectAll = forcedSelectAll;
			}
			else
			{
				// Starting a scenario clears the tree selection.
				aaTree.UnSelectAll();
			}
			UpdateCommandLayout();
			UpdateLineDock(false);
			UpdateTreeInteraction();
			// Keyframes and camera info are refreshed only after the scenario has been turned off.
			if (!scenario.Enabled)
			{
				UpdateCamKeyframes();
				UpdateCamInfo();
			}
		}
	}
}
