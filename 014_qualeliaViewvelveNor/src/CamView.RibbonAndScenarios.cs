/*
 * Connects ribbon and toolbar commands to the camera controls, and switches the view into a rule's
 * scenario layout. Command handlers read shared selection state (selectedCams, SynchronizedCams,
 * replayMaster). They run the work on each cam through AsyncInvokeForAllCamsWithoutHandling, often
 * with UpdateCommandLayout as the completion step. When viewRibbon is null, the classic toolbar
 * controls (btnPlay, speedStrip, btnDockTimeline) are used instead. Activate stores a pending
 * scenario in scenarioState, scenarioRule, scenarioNewCams and scenarioAtTimer; scenarioTimerTick
 * later applies the layout, swaps the cams collection, logs the outcome and clears those fields.
 * backToLiveTimer counts down the per-command values in backToLiveList and switches cams back to
 * live.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using qualelia.CaptureCAM;
using qualelia.Logging;
using qualelia.View.velveNor.Properties;
using qualelia.View.Utility;
using DevExpress.XtraEditors;
using qualelia.Client.View;
using qualelia.Client.Data;
using DevExpress.Utils;

namespace qualelia.View.velveNor
{
	/// <summary>
	/// This control is the View for qualelia.View.velveNor.
	/// The host of qualelia.View.velveNor can use this control's members to
	/// set up the view.
	/// </summary>
	internal partial class CamView : Control, ICamView5
	{
		#region Toolbar Buttons
		/// <summary>
		/// Chooses by the play button's current caption, not by cam state: ReplayStart starts, any
		/// other caption pauses. UpdateRibbon sets that caption, so the two must stay consistent.
		/// </summary>
		public void BtnStartPauseReplay_Click(Object sender, EventArgs e)
		{
			String cmd = (viewRibbon != null) ? viewRibbon.PlayItem.Caption : btnPlay.Text;

			if (cmd.Equals(Resources.ReplayStart))
			{
				BtnStartReplay_Click(sender, e);
			}
			else
			{
				BtnPauseReplay_Click(sender, e);
			}
		}

		/// <summary>
		/// With no replay master, DateTime.MinValue is passed to Resume. UpdateCommandLayout runs
		/// once the synchronized cams have been handled.
		/// </summary>
		public void BtnStartReplay_Click(Object sender, EventArgs e)
		{
			DateTime resumeTime = DateTime.MinValue;
			if (replayMaster != null)
				resumeTime = replayMaster.CurrentTime;
			AsyncInvokeForAllCamsWithoutHandling(cam => cam.Resume(resumeTime), SynchronizedCams, () => UpdateCommandLayout());            
		}

		public void BtnPauseReplay_Click(Object sender, EventArgs e)
		{
			// The time comes from the replay master if it is playing in replay mode. Otherwise it
			// comes from the first selected cam that is replaying with VideoOk. If neither gives a
			// time, each cam gets a plain Pause instead of JumpTo.
			DateTime? jumpToTime = null;
			if (replayMaster != null && replayMaster.IsPlayingInReplayMode())
			{
				jumpToTime = replayMaster.CurrentTime;
			}
			else
			{
				foreach (CamControl cam in selectedCams)
				{
					if (cam.IsPlayingInReplayMode() && cam.VideoOk)
					{
						jumpToTime = cam.CurrentTime;
						break;
					}
				}
			}
			AsyncInvokeForAllCamsWithoutHandling(cam => { if (jumpToTime != null) cam.JumpTo((DateTime)jumpToTime, true); else cam.Pause(); }, SynchronizedCams, () => UpdateCommandLayout());
		}

		/// <summary>
		/// Returns early without a ribbon. In scenario mode it only hides the player context.
		/// bForceReplayModeForSelectedCams counts every non-error selected cam as playable and
		/// forces the play caption to ReplayStart.
		/// </summary>
		private void UpdateRibbon(bool bForceReplayModeForSelectedCams = false)
		{
            if (viewRibbon == null) return;
			bool bAllSelectedCamsCanPlay = false;
			if (scenario.Enabled)
			{
				viewRibbon.HidePlayerContext();
				return;
			}
			viewRibbon.ShowPlayerContext();
            try
            {
                // An empty selection, or any null or Busy selected cam, disables the player
                // commands and returns. Items such as LiveAllItem and ZoomoutItem keep whatever
                // enabled state they had before.
                if (selectedCams.Count <= 0 ||
                    selectedCams.ToList().Exists(c => c == null || c.State == CamState.Busy))
                {
                    viewRibbon.SetCamsLiveItem.Enabled = false;
                    viewRibbon.PlayItem.Enabled = false;
                    viewRibbon.TimePickerItem.Enabled = false;
                    viewRibbon.SpeedBarItem.Enabled = false;

                    viewRibbon.PrevFrameItem.Enabled = false;
                    viewRibbon.NextFrameItem.Enabled = false;

                    viewRibbon.DeleteCamsItem.Enabled = false;
                    viewRibbon.CheckActiveTab();
                    return;
                }

                // At least 1 selected cam has to be in replay mode or paused and not in error
                bAllSelectedCamsCanPlay = selectedCams.Any(c => (bForceReplayModeForSelectedCams || (c.IsReplayMode || c.State == CamState.Paused)) && !(c.State == CamState.Error));

                // LiveAllItem needs at least one cam. Its checked state shows whether every cam is
                // in live mode.
                viewRibbon.LiveAllItem.Enabled = !scenario.Enabled && cams.Count > 0;
                if (viewRibbon.LiveAllItem.Enabled)
                    SetLiveButtonState(cams.All(c => c.IsLiveMode));
                viewRibbon.ZoomoutItem.Enabled = selectedCams.Any(c => c.IsZoomed);
                // Forced selection needs two or more cams. SelectAll is offered only when that
                // holds and the select-all toggle is not already checked.
                viewRibbon.ForceSelectItem.Enabled = !scenario.Enabled && cams.Count > 1;
                viewRibbon.SelectAllItem.Enabled = viewRibbon.ForceSelectItem.Enabled && !ToggleButtonIsChecked(btnSelectAll, viewRibbon.ForceSelectItem);
                SetSelectAllButtonState(aaTree.ForcedSelectAll);

                viewRibbon.SetCamsLiveItem.Enabled = viewRibbon.LiveAllItem.Enabled & bAllSelectedCamsCanPlay;
                viewRibbon.TimePickerItem.Enabled = bAllSelectedCamsCanPlay;
                viewRibbon.PlayItem.Enabled = true; // Is always enabled when at least one cam is selected
                // Becomes ReplayPause when any selected cam is in Replay or Live state and the
                // force flag is off; otherwise ReplayStart. Example: one Live and one Paused cam
                // selected gives ReplayPause, so the next click pauses.
                viewRibbon.PlayItem.Caption = (!scenario.Enabled && selectedCams.Any(c => !bForceReplayModeForSelectedCams && (c.State == CamState.Replay || c.State == CamState.Live)) ? Resources.ReplayPause : Resources.ReplayStart);
                viewRibbon.PlayItem.SetImage( viewRibbon.PlayItem.Caption.Equals(Resources.ReplayStart) ? CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ReplayPlay) : CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ReplayPause));
                // Enabled only with a replay master and at least one other selected cam that can
                // be master.
                viewRibbon.SelectMasterCamItem.Enabled = ((replayMaster != null) && selectedCams.Any(c => c.CanBeMasterCam && c != replayMaster));

                // Scans the drop-down for the first entry marked as selected, so its caption can
                // be shown on the button.
                var ddBItems = (viewRibbon.SelectMasterCamItem as DevExpressRibbonDropDownButton).AllItems;
                int len = ddBItems.Count;
                DynamicDropDownItem selItem = null;
                for (int i = 0; i < len && selItem == null; ++i)
                {
                    if (ddBItems[i].MarkAsSelected)
                    {
                        selItem = ddBItems[i];
                    }
                }

                if (selItem != null)
                {
                    // Truncates to maxChars_SelectMasterCaption characters including the three-dot
                    // suffix. Example: with a limit of 20, a 25-character caption keeps its first
                    // 17 characters plus "...".
                    if (selItem.Caption.Length > maxChars_SelectMasterCaption)
                    {
                        System.Text.StringBuilder newButtonCaption = new System.Text.StringBuilder();
                        newButtonCaption.Append(selItem.Caption.Substring(0, maxChars_SelectMasterCaption - 3));
                        newButtonCaption.Append("...");
                        viewRibbon.SelectMasterCamItem.Caption = newButtonCaption.ToString();
                    }
                    else
                    {
                        viewRibbon.SelectMasterCamItem.Caption = selItem.Caption;
                    }
                }
                else
                {
                    viewRibbon.SelectMasterCamItem.Caption = Resources.SelectMasterCam;
                }

                // Frame stepping follows PlayItem, which was just enabled, so both are available
                // whenever the selection passed the checks above.
                viewRibbon.PrevFrameItem.Enabled = viewRibbon.PlayItem.Enabled;
                viewRibbon.NextFrameItem.Enabled = viewRibbon.PlayItem.Enabled;

                viewRibbon.SpeedBarItem.Enabled = bAllSelectedCamsCanPlay;

                viewRibbon.DeleteCamsItem.Enabled = true;
                viewRibbon.CheckActiveTab();
            }
            catch (Exception ex)
            {
                // Any failure while updating the ribbon is passed to HandleException with this
                // context text instead of propagating.
                ex.HandleException("CamView UpdateRibbon");
            }
		}

		/// <summary>
		/// With a ribbon, only the ribbon item is changed and a null ribbon item is skipped. The
		/// toolbar item is used only when no ribbon exists.
		/// </summary>
		private void SetItemEnabled(ToolStripButton toolbarItem, ICamViewRibbonItem ribbonItem, Boolean bIsEnabled)
		{
			if (viewRibbon != null)
			{
				if (ribbonItem != null)
					ribbonItem.Enabled = bIsEnabled;
                return;
			}
            if (toolbarItem != null)
            {
                toolbarItem.Enabled = bIsEnabled;
            }
		}

		/// <summary>
		/// The rotation value comes from the drop-down item's Tag, which must be a boxed int. Any
		/// other sender or tag is ignored.
		/// </summary>
		private void btnRotate_Click(Object sender, EventArgs e)
		{
            DynamicDropDownItem dddItem = sender as DynamicDropDownItem;
			if (dddItem == null || dddItem.Tag == null || !(dddItem.Tag is int))
				return;
			AsyncInvokeForAllCamsWithoutHandling(cam => cam.Rotate((int)dddItem.Tag), selectedCams, null);
		}

		private void btnDSRotate_Click(Object sender, EventArgs e)
		{
			// Same as btnRotate_Click, for the ToolStrip drop-down used without a ribbon.
			ToolStripDropDownItem tsItem = sender as ToolStripDropDownItem;
			if (tsItem == null || tsItem.Tag == null || !(tsItem.Tag is int))
				return;
			AsyncInvokeForAllCamsWithoutHandling(cam => cam.Rotate((int)tsItem.Tag), selectedCams, null);
		}

		public void btnFlip_Click(Object sender, EventArgs e)
		{
			// Each selected cam's OnFlip handler is called with that cam itself as sender.
			AsyncInvokeForAllCamsWithoutHandling(cam => cam.OnFlip(cam, EventArgs.Empty), selectedCams, null);
		}

		public void BtnIncreaseSpeed_Click(Object sender, EventArgs e)
		{
			ChangeSpeed(sender, e, true);
		}

		public void BtnDecreaseSpeed_Click(Object sender, EventArgs e)
		{
			ChangeSpeed(sender, e, false);
		}

		/// <summary>
		/// Checks whether the click came through the currently hovered link of the "- , +" group's
		/// parent item, so keyboard focus can return to that link afterwards. A null or disabled
		/// speed commander means nothing changes.
		/// </summary>
		private void ChangeSpeed(Object sender, EventArgs e, Boolean bIncrease)
		{
			Boolean bSenderIsOptiongroupM1 = false;
			BarItemLink hoveredItemLink = null;
			if (sender != null && viewRibbon != null)
			{
				hoveredItemLink = viewRibbon.HoveredBarItemLink;
				BarItem BarItem_change = bIncrease ? (viewRibbon.IncreaseSpeedItem.Parent as DevExpressRibbonButtonGroup).Item
						    : (viewRibbon.DecreaseSpeedItem.Parent as DevExpressRibbonButtonGroup).Item;
				if (hoveredItemLink != null && BarItem_change != null)
				{
					// Check if the clicked menu item is a member of Group-Bar -> " - , + " 
					foreach (BarItemLink e1 in BarItem_change.Links)
					{
						if (e1 == hoveredItemLink)
						{
							bSenderIsOptiongroupM1 = true;
							break;
						}
					}
				}
			}

			// Without a ribbon the speed strip's control is the commander; with a ribbon, the
			// ribbon's own commander is used.
			ISpeedCommander tmpspeedCommander = (viewRibbon == null) ? speedStrip.Control : viewRibbon.RibbonSpeedCommander;

			if (tmpspeedCommander == null || !tmpspeedCommander.Enabled)
				return;
			if (bIncrease)
				tmpspeedCommander.Increase();
			else
				tmpspeedCommander.Decrease();

			if (bSenderIsOptiongroupM1)
			{
				hoveredItemLink.Focus();
			}
		}

		/// <summary>
		/// Uses the replay master's previous event, or without a master the latest previous event
		/// over the selected cams. Synchronized cams then jump one tick past that time: +1 tick
		/// when speed is negative, −1 tick otherwise. Example: event at 10:00:00 during forward
		/// play lands one tick before 10:00:00.
		/// </summary>
		public void BtnPrevEvent_Click(Object sender, EventArgs e)
		{
			aaTree.FlashSelection();
			if (replayMaster != null)
			{
				DateTime prevEvent;
				if (replayMaster.GetPreviousEvent(out prevEvent))
				{
					bool bAdd = (((viewRibbon == null) ? speedStrip.Control : viewRibbon.RibbonSpeedCommander).Speed < 0.0);
					AsyncInvokeForAllCamsWithoutHandling(cam => cam.JumpTo(prevEvent.AddTicks(bAdd ? 1 : -1), true), SynchronizedCams, UpdateCommandLayout);
				}
			}
			else
			{
				// first find maximum previous event over selected cams
				DateTime maxPrevEvent = DateTime.MinValue;
				// A cam that reports no previous event is skipped. If none reports one,
				// maxPrevEvent stays MinValue and no jump happens.
				foreach (CamControl cam in selectedCams)
				{
					DateTime prevEvent;
					if (cam.GetPreviousEvent(out prevEvent))
						if (prevEvent > maxPrevEvent)
							maxPrevEvent = prevEvent;
				}
				// if we found a max prev event then jump to it
				if (maxPrevEvent != DateTime.MinValue)
					AsyncInvokeForAllCamsWithoutHandling(cam =>
					                                     	{
					                                     		// Here the speed is read inside the lambda, when
					                                     		// each cam's action runs, not once at click time as
					                                     		// in the master branch.
					                                     		bool bAdd = (((viewRibbon == null) ? speedStrip.Control : viewRibbon.RibbonSpeedCommander).Speed < 0.0);
					                                     		cam.JumpTo(maxPrevEvent.AddTicks(bAdd ? 1 : -1), true);
					                                     	}, SynchronizedCams, UpdateCommandLayout);
			}
		}

		/// <summary>
		/// Mirrors BtnPrevEvent_Click with the next event. Without a master it uses the earliest
		/// next event over the selected cams, with DateTime.MaxValue meaning none was found.
		/// </summary>
		public void BtnNextEvent_Click(Object sender, EventArgs e)
		{
			aaTree.FlashSelection();
			if (replayMaster != null)
			{
				DateTime nextEvent;
				if (replayMaster.GetNextEvent(out nextEvent))
				{
					bool bAdd = (((viewRibbon == null) ? speedStrip.Control : viewRibbon.RibbonSpeedCommander).Speed < 0.0);
					AsyncInvokeForAllCamsWithoutHandling(cam => cam.JumpTo(nextEvent.AddTicks(bAdd ? 1 : -1), true), SynchronizedCams, UpdateCommandLayout);
				}
			}
			else
			{
				// first find minimum next event over selected cams
				DateTime minNextEvent = DateTime.MaxValue;
				foreach (CamControl cam in selectedCams)
				{
					DateTime nextEvent;
					if (cam.GetNextEvent(out nextEvent))
						if (nextEvent < minNextEvent)
							minNextEvent = nextEvent;
				}
				// if we found a min next event then jump to it
				if (minNextEvent != DateTime.MaxValue)
					AsyncInvokeForAllCamsWithoutHandling(cam =>
					                                     	{
					                                     		bool bAdd = (((viewRibbon == null) ? speedStrip.Control : viewRibbon.RibbonSpeedCommander).Speed < 0.0);
					                                     		cam.JumpTo(minNextEvent.AddTicks(bAdd ? 1 : -1), true);
					                                     	}, SynchronizedCams, UpdateCommandLayout);
			}
		}

		/// <summary>
		/// Ignored without a ribbon or when the value's text is not an int. The sending item is
		/// matched by Id against each lighting slider, and that value goes to all selected cams.
		/// Example: "15" from the brightness slider sets Brightness 15.
		/// </summary>
		public void LightningRibbonValueChanged(ICamViewRibbonItem button, Object value)
		{
			if (viewRibbon == null) return;

			int val = 0;
			if (button == null || value == null || !int.TryParse(value.ToString(), out val))
			{
				return;
			}

			if (viewRibbon.BrightnessItem != null && button.Id == viewRibbon.BrightnessItem.Id)
			{
				AsyncInvokeForAllCamsWithoutHandling(cam => cam.ChangeLighting(CamControl.LightingChange.Brightness, val), selectedCams, null);
			}
			else if (viewRibbon.ContrastItem != null && button.Id == viewRibbon.ContrastItem.Id)
			{
				AsyncInvokeForAllCamsWithoutHandling(cam => cam.ChangeLighting(CamControl.LightingChange.Contrast, val), selectedCams, null);
			}
			else if (viewRibbon.SaturationItem != null && button.Id == viewRibbon.SaturationItem.Id)
			{
				AsyncInvokeForAllCamsWithoutHandling(cam => cam.ChangeLighting(CamControl.LightingChange.Saturation, val), selectedCams, null);
			}
			else if (viewRibbon.HueItem != null && button.Id == viewRibbon.HueItem.Id)
			{
				AsyncInvokeForAllCamsWithoutHandling(cam => cam.ChangeLighting(CamControl.LightingChange.Hue, val), selectedCams, null);
			}
		}

		public void SelectAll_Click(Object sender, EventArgs e)
		{
			// Clears the select-all toggle before the tree selects every cam.
			SetSelectAllButtonState(false);
			aaTree.SelectAll();
		}

		/// <summary>
		/// Uses the ribbon's dock item when present, otherwise the toolbar's dock button.
		/// </summary>
		private void SetLineDockItemState(bool isDocked)
		{
			if ((viewRibbon != null) && (viewRibbon.DockTimeLineItem != null))
			{
				viewRibbon.DockTimeLineItem.SetValue(isDocked);
			}
			else
			{
				btnDockTimeline.Checked = isDocked;
			}
		}

		/// <summary>
		/// The value's text must parse as a DateTime; otherwise nothing happens. A valid time is
		/// handed to SelectionJump.
		/// </summary>
		public void RibbonTimepickerValueChanged(ICamViewRibbonItem button, Object value)
		{
			DateTime result = DateTime.MinValue;
			if (value == null || !DateTime.TryParse(value.ToString(), out result))
				return;

			SelectionJump(result);
		}

		/// <summary>
		/// Applies the speed to the synchronized cams. The exception is when the first synchronized
		/// cam with a QualeliaPlayer is Paused: then only the selected cams change. Only that first
		/// player-bearing cam is checked, because of the break.
		/// </summary>
		private void ChangeSpeed(double speed)
		{
			aaTree.FlashSelection();
			IList<CamControl> camsToUse = SynchronizedCams;
			foreach (CamControl cam in camsToUse)
			{
				if (cam.QualeliaPlayer != null)
				{
					if (cam.State == CamState.Paused) // Check if at least one of the synchronized cams is not yet hooked at offline position
					{
						camsToUse = selectedCams;
					}
					break;
				}
			}
			foreach (CamControl cam in camsToUse)
				cam.ReplaySpeed = speed;
			// Cam overlays are refreshed only when speeds are shown on them.
			if (settings.showCamSpeeds)
				UpdateCamInfo();

			UpdateCommandLayout();
		}

		/// <summary>
		/// Any value whose text does not parse as a double is ignored.
		/// </summary>
		public void RibbonSpeedChanged(ICamViewRibbonItem button, Object value)
		{			
			// Receive speed value
			double d;
			if ((value == null) || (!double.TryParse(value.ToString(), out d))) return;

			ChangeSpeed(d);
		}

		/// <summary>
		/// The check group's index maps onto CamViewItems and sets the matching settings flag. An
		/// unknown index returns before UpdateCamInfo redraws the overlays. Errors are logged, not
		/// rethrown.
		/// </summary>
		public void CamViewInfoChanged(Object sender, CamviewRibbonCheckGroupItemCheckChangedEventArgs e)
		{
			try
			{
				switch ((CamViewItems)e.Index)
				{
					case CamViewItems.Name:
						settings.showCamNames = e.Checked;
						break;
					case CamViewItems.PlayMode:
						settings.showCamModes = e.Checked;
						break;
					case CamViewItems.TimeStamp:
						settings.showCamTimes = e.Checked;
						break;
					case CamViewItems.PlaySpeed:
						settings.showCamSpeeds = e.Checked;
						break;
					case CamViewItems.KeyFrames:
						settings.showCamKeys = e.Checked;
						break;
					case CamViewItems.Recording:
						settings.showCamRecording = e.Checked;
						break;
					
					default: return;
				}
				UpdateCamInfo();
			}
			catch (Exception ex)
			{
				qualeliaLogger.Log(ex, "CamView CamViewInfoChanged");
			}
		}

		/// <summary>
		/// Only indexes 0 to 2, and only check events, change keyFrameOnly. Uncheck events are
		/// ignored, so the stored value changes only when an entry becomes checked.
		/// </summary>
		public void CamViewKeyframesOnlyChanged(Object sender, CamviewRibbonCheckGroupItemCheckChangedEventArgs e)
		{
			try
			{
				int count = 3;
				if (e.Index >= 0 && e.Index < count && e.Checked)
				{
					settings.keyFrameOnly = e.Index;
					UpdateCamKeyframes();
				}
			}
			catch (Exception ex)
			{
				qualeliaLogger.Log(ex, "CamView CamViewKeyframesOnlyChanged");
			}
		}

		/// <summary>
		/// Pushes the stored settings back into the ribbon: the reverse of CamViewInfoChanged and
		/// CamViewKeyframesOnlyChanged. keyFrameOnly is cast directly to KeyframesItems.
		/// </summary>
		private void UpdateRibbonInfoCommands()
		{
			if (viewRibbon == null || viewRibbon.CamviewInfoItem == null) return;
			viewRibbon.CamviewInfoItem.SetValue(CamViewItems.Name, settings.showCamNames);
			viewRibbon.CamviewInfoItem.SetValue(CamViewItems.PlayMode, settings.showCamModes);
			viewRibbon.CamviewInfoItem.SetValue(CamViewItems.TimeStamp, settings.showCamTimes);
			viewRibbon.CamviewInfoItem.SetValue(CamViewItems.PlaySpeed, settings.showCamSpeeds);
			viewRibbon.CamviewInfoItem.SetValue(CamViewItems.KeyFrames, settings.showCamKeys);
			viewRibbon.CamviewInfoItem.SetValue(CamViewItems.Recording, settings.showCamRecording);
			if (viewRibbon.KeyFramesItem != null)
			{
				KeyframesItems kitem = (KeyframesItems)(settings.keyFrameOnly);
				viewRibbon.KeyFramesItem.SetValue(kitem, true);
			}			
		}

		/// <summary>
		/// Protect passes command 0 to the dialog; lock passes 2.
		/// </summary>
		public void OnMarkerProtectClicked(Object sender, EventArgs e)
		{
			ProtectOrLock(0);
		}

		public void OnMarkerLockClicked(Object sender, EventArgs e)
		{
			ProtectOrLock(2);
		}

		/// <summary>
		/// Uses the timeline's marked range if one exists. Otherwise it builds a one-minute window
		/// ending at the earlier of the selected marker time and the earliest current time of the
		/// selected cams. If that end lies within the first minute of DateTime ticks, the end is
		/// DateTime.Now instead. Example: cams at 12:05 and a marker at 12:03 give 12:02–12:03. An
		/// empty selection makes Min throw, and that is logged.
		/// </summary>
		void ProtectOrLock(int cmd)
		{
			try
			{
				DateTime minStartTime = selectedCams.Min(cam => cam.CurrentTime);
				if (!timeLine.GetMarkedRange(out begin, out end)) // there is no marked range
				{
					DateTime selTime = timeLine.SelectedMarkerTime;
					DateTime min = minStartTime;
					end = (selTime != DateTime.MinValue && selTime < min) ? selTime : min; // end index is at most the current time of the selected cams, else marker or start of all cams...
					if (end.Ticks < OneMinuteTicks) end = DateTime.Now; // ... or now (for initial comparison)
					begin = end.AddMinutes(-1);
				}
				using (FormProtectLock dlg = new FormProtectLock(cmd, begin, end, cams.ToList(), selectedCams.ToList(), host as IViewHost3))
				{
					dlg.ShowDialog(this);
				}
			}
			catch (Exception ex)
			{
				qualeliaLogger.Log(ex, "CamView ProtectOrLock");
			}
		}

		/// <summary>
		/// Hides the player context when there are no cams. Otherwise it shows the context and
		/// brings its tab to front.
		/// </summary>
		void UpdatePlayerContextVisibility()
		{
			if (viewRibbon == null) return;

			if (cams == null || cams.Count == 0)
			{
				viewRibbon.HidePlayerContext();
				return;
			}
			viewRibbon.ShowPlayerContext();
			viewRibbon.ActivatePlayerTab();
		}

		/// <summary>
		/// Each default button sets its ribbon slider back to 0.
		/// </summary>
		public void OnBrightnessDefaultClicked(Object sender, EventArgs e)
		{
			viewRibbon.BrightnessItem.SetValue(0);
		}

		public void OnContrastDefaultClicked(Object sender, EventArgs e)
		{
			viewRibbon.ContrastItem.SetValue(0);
		}

		public void OnSaturationDefaultClicked(Object sender, EventArgs e)
		{
			viewRibbon.SaturationItem.SetValue(0);
		}

		public void OnHueDefaultClicked(Object sender, EventArgs e)
		{
			viewRibbon.HueItem.SetValue(0);
		}
		/// <summary>
		/// The ribbon's speed commander takes precedence. The speed strip is used only when the
		/// ribbon or its commander is missing.
		/// </summary>
		public void UpdateSpeedbar(double speed)
		{
			if (viewRibbon != null && viewRibbon.RibbonSpeedCommander != null)
			{
				viewRibbon.RibbonSpeedCommander.SetSpeed(speed);
			}
			else if (speedStrip != null)
			{
				speedStrip.Control.SetSpeed(speed);
			}
 		}
		#endregion

		#region Scenario Functions
		/// <summary>
		/// A scenarioState above 0 means an activation is already pending, so a rule firing
		/// meanwhile is only logged as ignored. Rules without a layout are also only logged.
		/// Otherwise cams are prepared, channel references are requested for the ids, and
		/// non-reused slots get their cam info. If Provider returns null channels, null info is
		/// passed.
		/// </summary>
		public void Activate(Rule rule)
		{
			if (scenarioState > 0)
			{
				scenario.Logger.Log(new LogEntry(rule, rule.LastFired, Color.FromArgb(255, 200, 200), Resources.RuleIgnored));
				return;
			}
			if (rule.Layout == null)
			{
				scenario.Logger.Log(new LogEntry(rule, rule.LastFired, Color.FromArgb(255, 200, 200), Resources.RuleNoLayout));
				return;
			}
			scenarioState = 1;
			scenarioNoJump = new List<int>();
			scenarioRule = rule;
			GetScenarioCams(rule);
			String[] ids = GetScenarioIds(rule);
			IChannelInfo[] channels = Provider.AddReferences(ids);
			for (int i = 0; i < scenarioNewCams.Length && (channels == null || i < channels.Length) && i < ids.Length && i < scenarioAtTimer.Length; i++)
			{
				if (ids[i] != "NOT_USED")
					scenarioNewCams[i].SetCamInfo(channels != null ? channels[i] : null, ids[i], true);
			}
		}

		/// <summary>
		/// For each layout leaf that has a command, reuses an existing cam: first one with the same
		/// ScenarioId and matching live mode, else one with the same source. Reused cams are
		/// removed from scenarioOldCams so none is picked twice, and scenarioAtTimer marks the
		/// reuse. Leaves left without a cam get a new CamControl subscribed to the view's cam
		/// events.
		/// </summary>
		void GetScenarioCams(Rule rule)
		{
			scenarioOldCams = new List<CamControl>(cams);
			scenarioAtTimer = new bool[rule.Layout.LeafCount];
			scenarioNewCams = new CamControl[rule.Layout.LeafCount];
			for (int i = 0; i < scenarioNewCams.Length && i < rule.Commands.Count; i++)
			{
				bool bLive = rule.Commands[i].Action.Mode == ActionMode.Live;
				scenarioNewCams[i] = scenarioOldCams.Find(cam => cam.ScenarioId == rule.Commands[i].ChannelId && cam.LiveMode == bLive);
				if (scenarioNewCams[i] == null)
					scenarioNewCams[i] = scenarioOldCams.Find(cam => cam.CamSource.SameInfo(rule.Commands[i].ChannelId));
				scenarioAtTimer[i] = scenarioNewCams[i] != null;
				scenarioOldCams.Remove(scenarioNewCams[i]);
			}
			for (int i = 0; i < scenarioNewCams.Length; i++)
			{
				if (scenarioNewCams[i] == null)
				{
					CamControl cam = new CamControl(this);
					cam.VideoSegmentsChanged += OnVideoSegmentsChanged;
					cam.StateChanged += OnCamStateChanged;
					cam.CamPlayerModeChanged += OnCamPlayerModeChanged;
					cam.InternalZoomChanged += OnCamZoomChanged;
					cam.MouseUp += OnChildMouseUp;
					cam.KeyDown += OnChildKeyDown;
					cam.KeyUp += OnChildKeyUp;
					cam.LoginChanged += OnLoginChanged;
					cam.OnSelectCameraForJoystick += OnSelectCameraForJoystick;
					cam.EosReached += OnEosReached;
					scenarioNewCams[i] = cam;
				}
			}
		}

		/// <summary>
		/// Must run after GetScenarioCams, because it reads scenarioAtTimer. Each leaf gets "" when
		/// it has no command, "NOT_USED" for a reused cam, and the command's channel id otherwise.
		/// </summary>
		String[] GetScenarioIds(Rule rule)
		{
			String[] ids = new String[rule.Layout.LeafCount];
			for (int i = 0; i < ids.Length; i++)
			{
				if (i >= rule.Commands.Count)
					ids[i] = "";
				else if (scenarioAtTimer[i])
					ids[i] = "NOT_USED";
				else
					ids[i] = rule.Commands[i].ChannelId;
			}
			return ids;
		}

		/// <summary>
		/// Stores the countdown in backToLiveTimer ticks for that cam index and starts the timer if
		/// it is idle.
		/// </summary>
		void SetBackToLive(int camIndex, int time)
		{
			backToLiveList[camIndex] = time;
			if (!backToLiveTimer.Enabled)
				backToLiveTimer.Start();
		}

		/// <summary>
		/// Pads backToLiveList with zeros up to the command count so every command index is valid.
		/// Example: 2 entries and 5 commands adds 3. Commands run only for slots whose
		/// scenarioAtTimer equals atTimerTick.
		/// </summary>
		void SetScenarioCommands(bool atTimerTick)
		{
			int addFillers = backToLiveList.Count;
			for (int i = 0; i < scenarioRule.Commands.Count - addFillers; i++)
				backToLiveList.Add(0);
			for (int i = 0; i < scenarioRule.Commands.Count && i < scenarioAtTimer.Length; i++)
				if (scenarioAtTimer[i] == atTimerTick)
				{
					CamControl cam = scenarioNewCams[i];
					Action action = scenarioRule.Commands[i].Action;
					if (action.Mode == ActionMode.Live)
					{
						// Going live clears this slot's countdown, and the timer stops once no
						// countdown remains.
						cam.GoLive();
						backToLiveList[i] = 0;
						if (backToLiveList.TrueForAll(el => el == 0)) backToLiveTimer.Stop();
					}
					else if (action.Mode == ActionMode.Offset)
					{
						cam.GoLiveOffset(action.Speed, action.Offset);
						if (action.BackToLiveTime > 0) SetBackToLive(i, action.BackToLiveTime);
					}
					else
					{
						DateTime time;
						// A fired action replays from its LastFired time. Otherwise the cam syncs
						// to its own prepared offline time, and the slot is recorded in
						// scenarioNoJump for the activation log.
						if (action.HasFired) // scenario is or has been running
						{							
							time = action.LastFired;
							cam.GoOffline(action.Speed, time);
						}
						else // scenario is just loaded or has been stopped before
						{
							time = cam.SyncPrepareOffline();
							cam.SyncExecuteOffline(time);
							scenarioNoJump.Add(i);
						}
						if (action.BackToLiveTime > 0) SetBackToLive(i, action.BackToLiveTime);
					}
					cam.KeyFramesOnly = scenarioRule.Commands[i].KeyFrameOnly;
				}
		}

		#region Event handling
		/// <summary>
		/// Each tick decrements every positive countdown, and a cam goes live while its value is 1.
		/// Example: 3 switches on the third tick. Indexes match command slots because
		/// scenarioTimerTick builds cams from scenarioNewCams in leaf order.
		/// </summary>
		private void backToLiveTimer_Tick(Object sender, EventArgs e)
		{
			for (int i = 0; i < backToLiveList.Count; i++)
			{
				if (backToLiveList[i] == 1)
					cams[i].GoLive();
				if (backToLiveList[i] > 0)
					backToLiveList[i]--;
			}
			if (backToLiveList.TrueForAll(el => el == 0))
				backToLiveTimer.Stop();
		}

		/// <summary>
		/// Stops its timer first, so it runs once per activation. The tree is hidden while the old
		/// tree is disposed, the reused cams' commands are run, and the cloned layout is applied.
		/// Unsubscribing from the old collection stops its change events from reaching the view.
		/// </summary>
		private void scenarioTimerTick(Object sender, EventArgs e)
		{
			scenarioTimer.Stop();
			ShowTree = false;
			DisposeOldCamTree();
			SetScenarioCommands(true);
			ApplyToTree(scenarioRule.Layout.Clone(), scenarioNewCams);
			if (cams != null)
				cams.CollectionChanged -= OnCamCollectionChanged;
			cams = new ObservableCollection<CamControl>(scenarioNewCams);
			cams.CollectionChanged += OnCamCollectionChanged;
			UpdateCamOrder();
			ShowTree = true;
			UpdateCamInfo();
			String err = Resources.RuleActivated;
			// Lists 1-based slot numbers. Example: slots 0 and 2 produce "{ 1, 3 }" once Substring
			// drops the trailing ", ".
			if (scenarioNoJump.Count > 0)
			{
				err += Resources.RuleActivatedError + " { ";
				foreach (int i in scenarioNoJump)
					err += (i + 1) + ", ";
				err = err.Substring(0, err.Length - 2) + " }";
			}
			// Green means every slot jumped; orange means some slots synced without jumping.
			Color co = (scenarioNoJump.Count == 0) ? Color.FromArgb(200, 255, 200) : Color.FromArgb(255, 220, 170);
			scenario.Logger.Log(new LogEntry(scenarioRule, dtActivate, co, err));
			// Resetting these fields lets Activate accept the next rule.
			scenarioState = 0;
			scenarioNoJump.Clear();
			scenarioRule = null;
			scenarioOldCams = null;
			scenarioNewCams = null;
			scenarioAtTimer = null;
		}
		#endregion
		#endregion

		/// <summary>
		/// Zooming is refused while a scenario is enabled.
		/// </summary>
		public bool AllowZoom
		{
			get
			{
				return !scenario.Enabled;
			}
		}

		/// <summary>
		/// Sets the visibility of every cam in cams and of the tree together; there is no getter.
		/// </summary>
		bool ShowTree
		{
			set
			{
				foreach (CamControl cam in cams)
					cam.Visible = value;
				aaTree.Visible = value;
			}
		}
	}
}
