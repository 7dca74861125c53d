/*
 * Handles the camera view's playback, speed, event-navigation, lighting, display-option and
 * protect/lock commands, and builds camera layouts when scenario rules fire. Click and
 * value-changed handlers work out a target time, speed or value from the replay master or the
 * selected cams. They then run a per-camera action through AsyncInvokeForAllCamsWithoutHandling,
 * often with UpdateCommandLayout as the completion step. UpdateRibbon works out the ribbon's
 * enabled states and captions from the selection and the scenario flag, and each command goes to
 * the ribbon when one exists and to the toolbar otherwise. Scenario activation takes two calls:
 * Activate picks, creates and assigns cams and sets scenarioState, and scenarioTimerTick later
 * runs the commands, swaps in the new cams and layout, logs the result and clears that state.
 * backToLiveList holds per-slot tick countdowns that backToLiveTimer decrements until a cam is
 * sent back to live.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraLayout.Customization;
using qualelia.CaptureCAM;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.velveNor.Properties;
using System.Drawing;
using qualelia.View.Utility;
using Action = qualelia.View.velveNor.Scenario.Action;

using qualelia.Logging;

namespace qualelia.View.velveNor
{
    internal partial class CamView : Control, ICamView5, ICamView4, ICamView3, ICamView2, ICamView, IView, IDisposable, IViewWithProperties2, IViewWithProperties, IPrintable, IJoystickView, ICommandableView
    {
        /// <summary>
        /// The current caption of the play item (the ribbon item if a ribbon exists, else the
        /// toolbar button) serves as the toggle state, because UpdateRibbon sets it to ReplayStart
        /// or ReplayPause. Only an exact ReplayStart caption starts replay; any other caption
        /// pauses.
        /// </summary>
        public void BtnStartPauseReplay_Click(object sender, EventArgs e)
        {
            string caption;
            if (viewRibbon != null)
                caption = viewRibbon.PlayItem.Caption;
            else
                caption = btnPlay.Text;

            if (caption.Equals(Resources.ReplayStart))
                BtnStartReplay_Click(sender, e);
            else
                BtnPauseReplay_Click(sender, e);
        }

        public void BtnStartReplay_Click(object sender, EventArgs e)
        {
            // With no replay master, resumeTime stays DateTime.MinValue and that value is passed
            // to every cam's Resume unchanged.
            DateTime resumeTime = DateTime.MinValue;

            if (replayMaster != null)
                resumeTime = replayMaster.CurrentTime;
            
            // Resume goes to SynchronizedCams rather than only to selectedCams, and the command
            // layout is refreshed once the per-cam calls finish.
            AsyncInvokeForAllCamsWithoutHandling(cam =>
                cam.Resume(resumeTime), 
                SynchronizedCams,
                () => UpdateCommandLayout());
        }

        public void BtnPauseReplay_Click(object sender, EventArgs e)
        {
            // The pause time is found in this order: the replay master's current time if it is
            // playing in replay mode, else the first selected cam that is replaying with working
            // video. If neither exists, jumpToTime stays null and each cam simply pauses where it
            // is.
            DateTime? jumpToTime = null;

            if (replayMaster != null && replayMaster.IsPlayingInReplayMode())
            {
                jumpToTime = replayMaster.CurrentTime;
            }
            else
            {
                foreach (CamControl testCam in selectedCams)
                {
                    if (testCam.IsPlayingInReplayMode() && testCam.VideoOk)
                    {
                        jumpToTime = testCam.CurrentTime;
                        // Stopping at the first match means selection order decides which cam's
                        // time all synchronized cams jump to.
                        break;
                    }
                }
            }

            AsyncInvokeForAllCamsWithoutHandling(cam =>
                {
                    if (jumpToTime.HasValue)
                        cam.JumpTo(jumpToTime.Value, true);
                    else
                        cam.Pause();
                },
                SynchronizedCams,
                () => UpdateCommandLayout());
        }

        /// <summary>
        /// bForceReplayModeForSelectedCams makes every selected cam count as replay-capable and
        /// stops the play item from showing the pause caption. Without a ribbon nothing happens,
        /// and callers still update the toolbar separately.
        /// </summary>
        private void UpdateRibbon(bool bForceReplayModeForSelectedCams = false)
        {
            if (viewRibbon == null)
                return;

            bool bHasValidSelection = false;
            // While a scenario is enabled, only the player context is hidden; item states and
            // captions keep whatever values they had before.
            if (scenario.Enabled)
            {
                viewRibbon.HidePlayerContext();
            }
            else
            {
                viewRibbon.ShowPlayerContext();

                try
                {
                    // An empty selection, or any null or busy cam in it, disables the playback
                    // items. Items such as LiveAllItem, ZoomoutItem and SelectAllItem are not
                    // changed in this branch.
                    if (selectedCams.Count <= 0 || selectedCams.ToList().Exists(c => c == null || c.State == CamState.Busy))
                    {
                        viewRibbon.SetCamsLiveItem.Enabled = false;
                        viewRibbon.PlayItem.Enabled = false;
                        viewRibbon.TimePickerItem.Enabled = false;
                        viewRibbon.SpeedBarItem.Enabled = false;
                        viewRibbon.PrevFrameItem.Enabled = false;
                        viewRibbon.NextFrameItem.Enabled = false;
                        viewRibbon.DeleteCamsItem.Enabled = false;
                    }
                    else
                    {
                        // A selection counts as valid when at least one selected cam is replaying,
                        // paused or forced into replay, and is not in error. Example: one live cam
                        // plus one paused cam gives true; one live cam plus one errored replay cam
                        // gives false.
                        bHasValidSelection = selectedCams.Any(
                            c => (bForceReplayModeForSelectedCams || c.IsReplayMode || c.State == CamState.Paused)
                                 && !(c.State == CamState.Error));
                        viewRibbon.LiveAllItem.Enabled = !scenario.Enabled && cams.Count > 0;
                        if (viewRibbon.LiveAllItem.Enabled)
                            SetLiveButtonState(cams.All(c => c.IsLiveMode));

                        viewRibbon.ZoomoutItem.Enabled = selectedCams.Any(c => c.IsZoomed);
                        viewRibbon.ForceSelectItem.Enabled = !scenario.Enabled && cams.Count > 1;
                        // Select-all is offered only while force-select is available and its
                        // toggle is not already checked.
                        viewRibbon.SelectAllItem.Enabled =
                            viewRibbon.ForceSelectItem.Enabled &&
                            !ToggleButtonIsChecked(btnSelectAll, viewRibbon.ForceSelectItem);
                        SetSelectAllButtonState(aaTree.ForcedSelectAll);
                        viewRibbon.SetCamsLiveItem.Enabled = viewRibbon.LiveAllItem.Enabled
                                                              && bHasValidSelection;
                        viewRibbon.TimePickerItem.Enabled = bHasValidSelection;
                        viewRibbon.PlayItem.Enabled = true;
                        // The play item shows pause when any selected cam is in Replay or Live
                        // state and replay mode is not forced; otherwise it shows start. Example:
                        // all selected cams paused gives ReplayStart and the play image. The image
                        // below is chosen from this caption, so the two always agree.
                        viewRibbon.PlayItem.Caption = (!scenario.Enabled && selectedCams.Any(
                            c =>
                            !bForceReplayModeForSelectedCams && (c.State == CamState.Replay || c.State == CamState.Live)))
                            ? Resources.ReplayPause
                            : Resources.ReplayStart;
                        viewRibbon.PlayItem.SetImage(viewRibbon.PlayItem.Caption.Equals(Resources.ReplayStart)
                            ? CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Play)
                            : CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Pause));
                        // Choosing a master is possible only when a master already exists and some
                        // other selected cam could take its place.
                        viewRibbon.SelectMasterCamItem.Enabled = replayMaster != null && selectedCams.Any(c=> c.CanBeMasterCam && c != replayMaster);

                        List<DynamicDropDownItem> allItems = (viewRibbon.SelectMasterCamItem as DevExpressRibbonDropDownButton).AllItems;

                        int i = 0;
                        DynamicDropDownItem selectedMasterItem = null;

                        // Finds the first drop-down entry marked as selected; any later marked
                        // entries are ignored.
                        while (i < allItems.Count && selectedMasterItem == null)
                        {
                            if(allItems[i].MarkAsSelected)
                                selectedMasterItem = allItems[i];
                            i++;
                        }

                        if (selectedMasterItem != null)
                        {
                            // Long captions are cut so that the shown text, including the "...",
                            // is exactly maxChars_SelectMasterCaption characters long. Example:
                            // with a limit of 20, a 25-character name becomes its first 17
                            // characters plus "...". Substring requires the limit to be at least
                            // 3.
                            if (selectedMasterItem.Caption.Length > maxChars_SelectMasterCaption)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.Append(selectedMasterItem.Caption.Substring(0, maxChars_SelectMasterCaption - 3));
                                sb.Append("...");
                                viewRibbon.SelectMasterCamItem.Caption = sb.ToString();
                            }
                            else
                                viewRibbon.SelectMasterCamItem.Caption = selectedMasterItem.Caption;
                        }
                        else
                            viewRibbon.SelectMasterCamItem.Caption = Resources.SelectMasterCam;

                        // PlayItem.Enabled was set to true just above, so both frame-step items
                        // are always enabled in this branch.
                        viewRibbon.PrevFrameItem.Enabled = viewRibbon.PlayItem.Enabled;
                        viewRibbon.NextFrameItem.Enabled = viewRibbon.PlayItem.Enabled;
                        viewRibbon.SpeedBarItem.Enabled = bHasValidSelection;
                        viewRibbon.DeleteCamsItem.Enabled = true;
                    }
                    viewRibbon.CheckActiveTab();
                }
                catch (Exception ex)
                {
                    // A failure part-way through leaves the items already set as they are; the
                    // rest keep their earlier states.
                    ex.HandleException("CamView UpdateRibbon");
                }
            }
        }

        /// <summary>
        /// When a ribbon exists the toolbar item is never touched, even if ribbonItem is null; the
        /// toolbar is used only when there is no ribbon.
        /// </summary>
        private void SetItemEnabled(ToolStripButton toolbarItem, ICamViewRibbonItem ribbonItem, bool bIsEnabled)
        {
            if (viewRibbon != null)
            {
                if (ribbonItem != null)
                    ribbonItem.Enabled = bIsEnabled;
            }
            else if (toolbarItem != null)
                toolbarItem.Enabled = bIsEnabled;
        }

        /// <summary>
        /// The rotation amount comes from the Tag of the clicked drop-down entry; any sender
        /// without an int Tag is ignored. Only the selected cams rotate, not the synchronized set.
        /// </summary>
        private void btnRotate_Click(object sender, EventArgs e)
        {
            var dddItem = sender as DynamicDropDownItem;
            if (dddItem == null || dddItem.Tag == null || !(dddItem.Tag is int))
                return;

            AsyncInvokeForAllCamsWithoutHandling(cam => cam.Rotate((int)dddItem.Tag), selectedCams, null);
        }

        /// <summary>
        /// Toolbar counterpart of btnRotate_Click, with the same int-Tag check.
        /// </summary>
        private void btnDSRotate_Click(object sender, EventArgs e)
        {
            var tsItem = sender as ToolStripDropDownItem;
            if (tsItem == null || tsItem.Tag == null || !(tsItem.Tag is int))
                return;

            AsyncInvokeForAllCamsWithoutHandling(cam => cam.Rotate((int)tsItem.Tag), selectedCams, null);
        }

        public void btnFlip_Click(object sender, EventArgs e)
        {
            // Each cam gets its own OnFlip call, with itself as the sender.
            AsyncInvokeForAllCamsWithoutHandling(cam => cam.OnFlip(cam, EventArgs.Empty), selectedCams, null);
        }

        public void BtnIncreaseSpeed_Click(object sender, EventArgs e)
        {
            ChangeSpeed(sender, e, true);
        }

        public void BtnDecreaseSpeed_Click(object sender, EventArgs e)
        {
            ChangeSpeed(sender, e, false);
        }

        /// <summary>
        /// Increases or decreases speed through whichever speed commander is active (the ribbon's,
        /// else speedStrip's), and does nothing when that commander is missing or disabled. When
        /// the click came through the ribbon, it checks whether the hovered link belongs to the
        /// matching speed button group, so that focus can be put back on that link afterwards.
        /// </summary>
        private void ChangeSpeed(object sender, EventArgs e, bool bIncrease)
        {
            bool bSpeedChangedFromRibbon = false;
            BarItemLink itemLink = null;

            if (sender != null && viewRibbon != null)
            {
                itemLink = viewRibbon.HoveredBarItemLink;
                BarItem item = (bIncrease) ? (viewRibbon.IncreaseSpeedItem.Parent as DevExpressRibbonButtonGroup).Item : (viewRibbon.DecreaseSpeedItem.Parent as DevExpressRibbonButtonGroup).Item;

                if (itemLink != null && item != null)
                {
                    foreach (BarItemLink link in item.Links)
                    {
                        if (link == itemLink)
                        {
                            bSpeedChangedFromRibbon = true;
                            break;
                        }
                    }
                }
            }
            ISpeedCommander sc = viewRibbon == null ? speedStrip.Control : viewRibbon.RibbonSpeedCommander;

            if (sc == null || !sc.Enabled)
                return;

            if (bIncrease)
                sc.Increase();
            else
                sc.Decrease();

            if (bSpeedChangedFromRibbon)
            {
                // Putting focus back on the clicked link keeps repeated speed clicks working on
                // the same ribbon button.
                itemLink.Focus();
            }
        }

        /// <summary>
        /// The jump target is one tick away from the event: one tick later when the speed is
        /// negative (reverse play), one tick earlier otherwise. Example: an event at 10:00:00 in
        /// forward play gives a jump to 09:59:59.9999999. If the master reports no previous event,
        /// the method ends without jumping.
        /// </summary>
        public void BtnPrevEvent_Click(object sender, EventArgs e)
        {
            aaTree.FlashSelection();
            if(replayMaster!=null)
            {
                DateTime prevEvent;
                if (replayMaster.GetPreviousEvent(out prevEvent))
                {
                    ISpeedCommander sc = viewRibbon == null ? speedStrip.Control : viewRibbon.RibbonSpeedCommander;
                    bool bAdd = sc.Speed < 0; // reverse

                    AsyncInvokeForAllCamsWithoutHandling(
                        cam =>
                            cam.JumpTo(prevEvent.AddTicks(bAdd ? 1 : -1), true),
                            SynchronizedCams,
                            () => UpdateCommandLayout());
                    return;
                }
            }
            else
            {
                // Without a master, the latest previous event across the selected cams is used,
                // which is the one nearest behind the current position. DateTime.MinValue marks
                // that no cam reported one.
                DateTime maxPrevEvent = DateTime.MinValue;

                foreach (CamControl cam in selectedCams)
                {
                    DateTime eventTime;
                    if (cam.GetPreviousEvent(out eventTime))
                    {
                        if (eventTime > maxPrevEvent)
                            maxPrevEvent = eventTime;
                    }
                }
                
                if (maxPrevEvent == DateTime.MinValue)
                    return;

                AsyncInvokeForAllCamsWithoutHandling(
                    cam =>
                    {
                        // The speed commander is read inside the lambda, so its value is the one
                        // current when each cam's action runs.
                        ISpeedCommander sc = viewRibbon == null ? speedStrip.Control : viewRibbon.RibbonSpeedCommander;
                        bool bAdd = sc.Speed < 0; // reverse

                        cam.JumpTo(maxPrevEvent.AddTicks(bAdd ? 1 : -1), true);
                    },
                    SynchronizedCams,
                    () => UpdateCommandLayout());
            }
        }

        /// <summary>
        /// Mirrors BtnPrevEvent_Click with the same one-tick offset, but moves to the next event
        /// instead.
        /// </summary>
        public void BtnNextEvent_Click(object sender, EventArgs e)
        {
            aaTree.FlashSelection();
            if (replayMaster != null)
            {
                DateTime nextEvent;
                if (replayMaster.GetNextEvent(out nextEvent))
                {
                    ISpeedCommander sc = viewRibbon == null ? speedStrip.Control : viewRibbon.RibbonSpeedCommander;
                    bool bAdd = sc.Speed < 0; // reverse

                    AsyncInvokeForAllCamsWithoutHandling(
                        cam =>
                            cam.JumpTo(nextEvent.AddTicks(bAdd ? 1 : -1), true),
                            SynchronizedCams,
                            () => UpdateCommandLayout());
                    return;
                }
            }
            else
            {
                // Without a master, the earliest next event across the selected cams is used;
                // DateTime.MaxValue marks that none was found.
                DateTime minNextEvent = DateTime.MaxValue;
                foreach (CamControl cam in selectedCams)
                {
                    DateTime eventTime;
                    if (cam.GetNextEvent(out eventTime))
                    {
                        if (eventTime < minNextEvent)
                            minNextEvent = eventTime;
                    }
                }

                if (minNextEvent == DateTime.MaxValue)
                    return;

                AsyncInvokeForAllCamsWithoutHandling(
                    cam =>
                    {
                        ISpeedCommander sc = viewRibbon == null ? speedStrip.Control : viewRibbon.RibbonSpeedCommander;
                        bool bAdd = sc.Speed < 0; // reverse

                        cam.JumpTo(minNextEvent.AddTicks(bAdd ? 1 : -1), true);
                    },
                    SynchronizedCams,
                    () => UpdateCommandLayout());
            }
        }

        /// <summary>
        /// The value is parsed as an int from its string form, so a value such as "1.5" is ignored.
        /// The sending item is matched by Id against brightness, contrast, saturation and hue in
        /// that order, and the first match sets that lighting value on the selected cams.
        /// </summary>
        public void LightningRibbonValueChanged(ICamViewRibbonItem button, object value)
        {
            if (viewRibbon == null)
                return;

            int val = 0;

            if (button == null || value == null || !int.TryParse(value.ToString(), out val))
                return;

            if (viewRibbon.BrightnessItem != null && button.Id == viewRibbon.BrightnessItem.Id)
                AsyncInvokeForAllCamsWithoutHandling(cam => cam.ChangeLighting(CamControl.LightingChange.Brightness, val), selectedCams, null);
            else if (viewRibbon.ContrastItem != null && button.Id == viewRibbon.ContrastItem.Id)
                AsyncInvokeForAllCamsWithoutHandling(cam => cam.ChangeLighting(CamControl.LightingChange.Contrast, val), selectedCams, null);
            else if (viewRibbon.SaturationItem != null && button.Id == viewRibbon.SaturationItem.Id)
                AsyncInvokeForAllCamsWithoutHandling(cam => cam.ChangeLighting(CamControl.LightingChange.Saturation, val), selectedCams, null);
            else if (viewRibbon.HueItem != null && button.Id == viewRibbon.HueItem.Id)
                AsyncInvokeForAllCamsWithoutHandling(cam => cam.ChangeLighting(CamControl.LightingChange.Hue, val), selectedCams, null);
        }

        /// <summary>
        /// Resets the forced select-all toggle before the tree selects every cam.
        /// </summary>
        public void SelectAll_Click(object sender, EventArgs e)
        {
            SetSelectAllButtonState(false);
            aaTree.SelectAll();
        }

        /// <summary>
        /// The ribbon's dock item is preferred; the toolbar button is used only when there is no
        /// ribbon or dock item.
        /// </summary>
        void SetLineDockItemState(bool isDocked)
        {
            if (viewRibbon != null && viewRibbon.DockTimeLineItem != null)
                viewRibbon.DockTimeLineItem.SetValue(isDocked);
            else
                btnDockTimeline.Checked = isDocked;
        }

        /// <summary>
        /// DateTime.TryParse reads the value with the current culture; text that does not parse is
        /// ignored.
        /// </summary>
        public void RibbonTimepickerValueChanged(ICamViewRibbonItem button, object value)
        {
            DateTime jumpPos = DateTime.MinValue;
            if (value == null || !DateTime.TryParse(value.ToString(), out jumpPos))
                return;

            SelectionJump(jumpPos);
        }

        /// <summary>
        /// Speed normally goes to SynchronizedCams. The first of those cams that has a player
        /// decides the target: if it is paused, only the selected cams get the new speed. Example:
        /// a master with a player that is paused means unselected synchronized cams keep their old
        /// speed.
        /// </summary>
        private void ChangeSpeed(double speed)
        {
            aaTree.FlashSelection();

            IList<CamControl> selectedCamsOrMaster = SynchronizedCams;
            foreach (CamControl cam in selectedCamsOrMaster)
            {
                if (cam.QualeliaPlayer != null)
                {
                    if (cam.State == CamState.Paused)
                    {
                        selectedCamsOrMaster = selectedCams;
                    }
                    break;
                }
            }

            foreach(CamControl cam in selectedCamsOrMaster)
                cam.ReplaySpeed = speed;

            if (settings.showCamSpeeds)
                UpdateCamInfo();

            UpdateCommandLayout();     // update the state of the buttons
        }

        /// <summary>
        /// The value is parsed as a double with the current culture, and anything unparsable is
        /// ignored.
        /// </summary>
        public void RibbonSpeedChanged(ICamViewRibbonItem button, object value)
        {
            double val = 0.0;

            if (value == null || !double.TryParse(value.ToString(), out val))
                return;

            ChangeSpeed(val);
        }

        /// <summary>
        /// The item index maps to one display flag in settings. An unknown index returns before
        /// UpdateCamInfo, so nothing is redrawn.
        /// </summary>
        public void CamViewInfoChanged(object sender, CamviewRibbonCheckGroupItemCheckChangedEventArgs e)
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
                    default:
                        return;
                }
                UpdateCamInfo();
              
            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex, "CamView CamViewInfoChanged");
            }
        }

        public void CamViewKeyframesOnlyChanged(object sender, CamviewRibbonCheckGroupItemCheckChangedEventArgs e)
        {
            try
            {
                // Only indexes 0 to 2 and only check events are applied, so unchecking an item
                // never clears the setting and one keyframe option always stays in effect. The
                // index is stored as is and cast back to KeyframesItems in
                // UpdateRibbonInfoCommands.
                int maxItems = 3;
                if (e.Index >= 0 && e.Index < maxItems && e.Checked)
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
        /// Writes the stored settings back into the ribbon check items, the reverse of
        /// CamViewInfoChanged and CamViewKeyframesOnlyChanged.
        /// </summary>
        private void UpdateRibbonInfoCommands()
        {
            if (viewRibbon == null || viewRibbon.CamviewInfoItem == null)
                return;

            viewRibbon.CamviewInfoItem.SetValue(CamViewItems.Name, settings.showCamNames);
            viewRibbon.CamviewInfoItem.SetValue(CamViewItems.PlayMode, settings.showCamModes);
            viewRibbon.CamviewInfoItem.SetValue(CamViewItems.TimeStamp, settings.showCamTimes);
            viewRibbon.CamviewInfoItem.SetValue(CamViewItems.PlaySpeed, settings.showCamSpeeds);
            viewRibbon.CamviewInfoItem.SetValue(CamViewItems.KeyFrames, settings.showCamKeys);
            viewRibbon.CamviewInfoItem.SetValue(CamViewItems.Recording, settings.showCamRecording);

            if (viewRibbon.KeyFramesItem != null)
            {
                KeyframesItems keyFrameOnly = (KeyframesItems)(settings.keyFrameOnly);
                viewRibbon.KeyFramesItem.SetValue(keyFrameOnly, true);
            }
        }

        public void OnMarkerProtectClicked(object sender, EventArgs e)
        {
            ProtectOrLock(0);
        }

        public void OnMarkerLockClicked(object sender, EventArgs e)
        {
            ProtectOrLock(2);
        }

        /// <summary>
        /// cmd is passed through unchanged to FormProtectLock. begin and end are class fields,
        /// filled either from the timeline's marked range or by the fallback below. With no
        /// selected cams, Min throws, the exception is logged and no dialog is shown.
        /// </summary>
        private void ProtectOrLock(int cmd)
        {
            try
            {
                DateTime endTime = selectedCams.Min(cam => cam.CurrentTime);
                DateTime currentTime;

                if (!timeLine.GetMarkedRange(out begin, out end))
                {
                    // Fallback range: end is the selected marker time if one is set and it is
                    // earlier than the earliest current time of the selected cams, otherwise that
                    // earliest time; begin is one minute before end. Example: cams at 10:05 and
                    // 10:07 with a marker at 10:03 give 10:02 to 10:03.
                    currentTime = timeLine.SelectedMarkerTime;
                    end = currentTime != DateTime.MinValue && currentTime < endTime ? currentTime : endTime;
                    if (end.Ticks < OneMinuteTicks)
                        end = DateTime.Now;
                    begin = end.AddMinutes(-1.0);
                }

                // The form gets new list instances, so later changes to cams or selectedCams do
                // not change its lists; the using block disposes the form after the modal dialog
                // closes.
                using (var form = new FormProtectLock(cmd, begin, end, new List<CamControl>(cams), new List<CamControl>(selectedCams), host as IViewHost3))
                    form.ShowDialog(this);
            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex, "CamView ProtectOrLock");
            }
        }

        /// <summary>
        /// The player context is hidden when there are no cams; otherwise it is shown and its tab
        /// is brought to the front.
        /// </summary>
        private void UpdatePlayerContextVisibility()
        {
            if (viewRibbon == null)
                return;

            if (cams == null || cams.Count == 0)
            {
                viewRibbon.HidePlayerContext();
                return;
            }
            
            viewRibbon.ShowPlayerContext();
            viewRibbon.ActivatePlayerTab();
        }

        /// <summary>
        /// Each of these default handlers sets its ribbon slider to 0 and does not talk to the cams
        /// itself.
        /// </summary>
        public void OnBrightnessDefaultClicked(object sender, EventArgs e)
        {
            viewRibbon.BrightnessItem.SetValue(0);
        }

        public void OnContrastDefaultClicked(object sender, EventArgs e)
        {
            viewRibbon.ContrastItem.SetValue(0);
        }

        public void OnSaturationDefaultClicked(object sender, EventArgs e)
        {
            viewRibbon.SaturationItem.SetValue(0);
        }

        public void OnHueDefaultClicked(object sender, EventArgs e)
        {
            viewRibbon.HueItem.SetValue(0);
        }

        /// <summary>
        /// The ribbon speed commander is preferred; speedStrip is used only when there is none.
        /// </summary>
        public void UpdateSpeedbar(double speed)
        {
            if (viewRibbon != null && viewRibbon.RibbonSpeedCommander != null)
                viewRibbon.RibbonSpeedCommander.SetSpeed(speed);
            else if (speedStrip != null)
                speedStrip.Control.SetSpeed(speed);
        }

        /// <summary>
        /// First phase of a scenario rule. A rule is ignored and logged while another activation is
        /// still being built (scenarioState above 0) or when it has no layout. Otherwise cams are
        /// chosen, channel references are requested from the Provider, and each slot that is not
        /// reused gets its cam info. scenarioTimerTick finishes the work.
        /// </summary>
        public void Activate(Rule rule)
        {
            if (scenarioState > 0)
            {
                scenario.Logger.Log(new LogEntry(rule, rule.LastFired, Color.FromArgb(0xFF, 0xC8, 0xC8), Resources.RuleIgnored));
                return;
            }

            if (rule.Layout == null)
            {
                scenario.Logger.Log(new LogEntry(rule, rule.LastFired, Color.FromArgb(0xFF, 0xC8, 0xC8), Resources.RuleNoLayout));
                return;
            }

            scenarioState = ScenarioConstructionStates.AddCams;
            scenarioNoJump = new List<int>();
            scenarioRule = rule;
            GetScenarioCams(rule);

            string[] channelIds = GetScenarioIds(rule);

            IChannelInfo2[] data;
            Provider.AddReferencesEx(channelIds, out data);

            // The loop is bounded by every array involved, and data may be null. Slots marked
            // NOT_USED keep the reused cam's current channel and are skipped.
            for (int i = 0; i < scenarioNewCams.Length && (data == null || i < data.Length) && i < channelIds.Length && i < scenarioAtTimer.Length; i++)
            {
                if (channelIds[i] != "NOT_USED")
                    scenarioNewCams[i].SetCamInfo(data != null ? data[i] : null, channelIds[i], true);
            }
        }

        /// <summary>
        /// Sizes the slot arrays to the layout's leaf count. For each command slot it reuses an old
        /// cam, preferring one whose replay mode matches the command. Example: four leaves,
        /// commands (live, replay, live), old cams A (live) and B (replay) give A, B, new, new and
        /// scenarioAtTimer [true, true, false, false]. Each reused cam is removed from
        /// scenarioOldCams so it fills only one slot.
        /// </summary>
        private void GetScenarioCams(Rule rule)
        {
            scenarioOldCams = new List<CamControl>(cams);
            scenarioAtTimer = new bool[rule.Layout.LeafCount];
            scenarioNewCams = new CamControl[rule.Layout.LeafCount];

            for (int i = 0; i < scenarioNewCams.Length && i < rule.Commands.Count; i++)
            {
                bool bLive = rule.Commands[i].Action.Mode == ActionMode.Live;
                // A live command takes an existing cam whose IsReplayMode is false, and a replay
                // command takes one whose IsReplayMode is true. If no cam has the matching mode, any
                // remaining old cam is used.
                scenarioNewCams[i] = scenarioOldCams.Find(el => el.IsReplayMode == !bLive);
                if (scenarioNewCams[i] == null)
                    scenarioNewCams[i] = scenarioOldCams.Find(el => true);
                scenarioAtTimer[i] = scenarioNewCams[i] != null;

                scenarioOldCams.Remove(scenarioNewCams[i]);
            }

            for (int i = 0; i < scenarioNewCams.Length; i++)
            {
                if (scenarioNewCams[i] == null)
                {
                    // Slots still empty get a fresh CamControl, with this view's handlers attached
                    // for segment, state, player-mode, zoom, mouse, key, login, joystick and
                    // end-of-stream events.
                    CamControl cam = new CamControl(this);

                    // hook events
                    cam.VideoSegmentsChanged += new EventHandler(OnVideoSegmentsChanged);
                    cam.StateChanged += new CamChangeEventHandler(OnCamStateChanged);
                    cam.CamPlayerModeChanged += new CamPlayerModeChangedHandler(OnCamPlayerModeChanged);
                    cam.InternalZoomChanged += new CamChangeEventHandler(OnCamZoomChanged);
                    cam.MouseUp += new MouseEventHandler(OnChildMouseUp);
                    cam.KeyDown += new KeyEventHandler(OnChildKeyDown);
                    cam.KeyUp += new KeyEventHandler(OnChildKeyUp);
                    cam.LoginChanged += new EventHandler<CCLoginEventArgs>(OnLoginChanged);
                    cam.OnSelectCameraForJoystick += new CamControl.OnSelectCameraForJoystickDelegate(OnSelectCameraForJoystick);
                    cam.EosReached += new CamChangeEventHandler(OnEosReached);

                    scenarioNewCams[i] = cam;
                }
            }
        }

        /// <summary>
        /// Builds one channel id per leaf: an empty string when there is no command for the slot,
        /// the marker NOT_USED for reused cams, and the command's ChannelId otherwise.
        /// GetScenarioCams must run first to fill scenarioAtTimer. In the example above this gives
        /// NOT_USED, NOT_USED, the third command's id, and an empty string.
        /// </summary>
        private string[] GetScenarioIds(Rule rule)
        {
            string[] channelIds = new string[rule.Layout.LeafCount];
            for (int i = 0; i < channelIds.Length; i++)
            {
                if (i >= rule.Commands.Count)
                    channelIds[i] = "";
                else if (scenarioAtTimer[i])
                    channelIds[i] = "NOT_USED";
                else
                    channelIds[i] = rule.Commands[i].ChannelId;
            }

            return channelIds;
        }

        /// <summary>
        /// Stores a countdown in timer ticks for the slot and starts the timer if it is idle.
        /// camIndex must already exist in backToLiveList, which SetScenarioCommands pads
        /// beforehand.
        /// </summary>
        private void SetBackToLive(int camIndex, int time)
        {
            backToLiveList[camIndex] = time;
            if (!backToLiveTimer.Enabled)
                backToLiveTimer.Start();
        }

        /// <summary>
        /// Runs the command of each slot whose scenarioAtTimer flag equals atTimerTick; the timer
        /// tick passes true, so reused cams are handled there. Live cancels that slot's countdown
        /// and stops the timer once every countdown is zero. Offset and replay commands may start a
        /// countdown back to live. A replay command that has not fired syncs offline at the cam's
        /// own time, and its index is kept for the log.
        /// </summary>
        private void SetScenarioCommands(bool atTimerTick)
        {
            // numAdd is the current list length, so the list is padded with zeros up to the
            // command count. Example: one entry and three commands adds two zeros; a longer list
            // is left alone.
            int numAdd = backToLiveList.Count;
            for (int i = 0; i < scenarioRule.Commands.Count - numAdd; i++)
                backToLiveList.Add(0);

            for (int i = 0; i < scenarioRule.Commands.Count && i < scenarioAtTimer.Length && i < scenarioNewCams.Length; i++)
            {
                if (scenarioAtTimer[i] == atTimerTick)
                {
                    CamControl cam = scenarioNewCams[i];

                    Action act = scenarioRule.Commands[i].Action;
                    if (act.Mode == ActionMode.Live)
                    {
                        cam.GoLive();
                        backToLiveList[i] = 0;
                        if (backToLiveList.TrueForAll(el => el == 0))
                            backToLiveTimer.Stop();
                    }
                    else if(act.Mode == ActionMode.Offset)
                    {
                        cam.GoLiveOffset(act.Speed, act.Offset);

                        if (act.BackToLiveTime > 0)
                            SetBackToLive(i, act.BackToLiveTime);
                    }
                    else
                    {
                        DateTime jumpTime;
                        if (act.HasFired)
                        {
                            jumpTime = act.LastFired;
                            cam.GoOffline(act.Speed, jumpTime, false, false);
                        }
                        else
                        {
                            jumpTime = cam.SyncPrepareOffline();
                            cam.SyncExecuteOffline(jumpTime);

                            scenarioNoJump.Add(i);
                        }
                        if (act.BackToLiveTime > 0)
                            SetBackToLive(i, act.BackToLiveTime);
                    }

                    cam.KeyFramesOnly = scenarioRule.Commands[i].KeyFrameOnly;
                }
            }
        }

        /// <summary>
        /// Counts each slot down once per tick, and a slot at 1 sends cams[i] live before reaching
        /// 0. Example: a BackToLiveTime of 3 goes 3→2, 2→1, then goes live on the third tick. cams
        /// is built from scenarioNewCams, so its positions match the slot indexes.
        /// </summary>
        private void backToLiveTimer_Tick(object sender, EventArgs e)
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
        /// Second phase of a scenario rule. The timer is stopped first so the rebuild runs only
        /// once. The tree is hidden, the old tree disposed, the commands for reused cams run, and
        /// the cloned layout applied to the new cams.
        /// </summary>
        private void scenarioTimerTick(object sender, System.EventArgs e)
        {
            scenarioTimer.Stop();

            ShowTree = false;

            DisposeOldCamTree();
            SetScenarioCommands(true);
            ApplyToTree(scenarioRule.Layout.Clone(), scenarioNewCams);

            // The handler is moved from the old collection to the new one, so the view reacts only
            // to changes in the current collection.
            if (cams != null)
                cams.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCamCollectionChanged);
            cams = new ObservableCollection<CamControl>(scenarioNewCams);
            cams.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCamCollectionChanged);

            UpdateCamOrder();
            ShowTree = true;
            UpdateCamInfo();
            // log the rule activation
            string desc = Resources.RuleActivated;
            Color col;
            if (scenarioNoJump.Count > 0)
            {
                // Lists the 1-based slot numbers of cams that synced offline without a fired time.
                // Example: scenarioNoJump [0, 2] adds "{ 1, 3 }" after trimming the trailing ", ".
                desc += Resources.RuleActivatedError + " { ";
                foreach (int i in scenarioNoJump)
                {
                    desc += i + 1 + ", ";
                }
                desc = desc.Substring(0, desc.Length - 2) + " }";
            }

            col = scenarioNoJump.Count == 0 ? Color.FromArgb(0xC8, 0xFF, 0xC8) : Color.FromArgb(0xFF, 0xDC, 0xAA);
            scenario.Logger.Log(new LogEntry(scenarioRule, dtActivate, col, desc));
            // Resetting scenarioState lets the next Activate proceed; the slot fields are cleared
            // so nothing from this rule carries over.
            scenarioState = 0;

            scenarioNoJump.Clear();
            scenarioRule = null;
            scenarioOldCams = null;
            scenarioNewCams = null;
            scenarioAtTimer = null;
        }

        /// <summary>
        /// Zoom is turned off whenever a scenario is enabled.
        /// </summary>
        public bool AllowZoom
        {
            get
            {
                return !scenario.Enabled;
            }
        }

        /// <summary>
        /// Write-only: sets the visibility of every cam in the current collection and of the tree
        /// together. scenarioTimerTick hides the old cams and shows the new ones this way.
        /// </summary>
        private bool ShowTree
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
