/*
 * Manages the cameras shown in CamView and the toolbar or ribbon commands that act on them. Camera
 * removal, going live, pausing and jumping in time run through
 * AsyncInvokeForAllCamsWithoutHandling, which starts one task per camera and then runs a follow-up
 * step on the UI thread. The selectedCams list is kept in step with the selection tree. Each
 * change to it picks one synchronization master whose player id is pushed to every selected
 * player. UpdateCommandLayout works out which command items are enabled, checked or captioned from
 * the selection, the scenario flag and the camera states, using the ribbon when one exists and
 * otherwise the tool strip.
 */
namespace qualelia.View.velveNor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraLayout;
    using qualelia;
    using qualelia.CaptureCAM;
    using qualelia.CaptureCAM.DataModel;
    using qualelia.CaptureCAM.Utility;
    using qualelia.CaptureCAM.Utility.Exceptions;
    using qualelia.CaptureCAM.Utility.Forms;
    using qualelia.Client.View;
    using qualelia.Logging;
    using qualelia.Struct;
    using qualelia.Utility;
    using qualelia.View.velveNor.Classes;
    using qualelia.View.velveNor.Controls;
    using qualelia.View.velveNor.Dialogs;
    using qualelia.View.velveNor.Properties;

    internal partial class CamView : Control, ICamView5, ICamView3, ICamView2, ICamView,
                                    qualelia.Client.View.IView,
                                    IDisposable,
                                    qualelia.Client.View.IViewWithProperties2,
                                    IViewWithProperties,
                                    IPrintable,
                                    IJoystickView,
                                    ICommandableView
    {

        #region --------- Member Functions ---------

        /// <summary>
        /// Detaches every handler CamView attached to the camera, drops it from the selection, the
        /// tree and the camera list, and disposes it. When called from a worker task, as
        /// AsyncInvokeForAllCamsWithoutHandling does, the call is re-run synchronously on the UI
        /// thread through Invoke. Any exception raised there is logged and swallowed, so the task
        /// still completes. A null cam skips removal but still refreshes the timeline.
        /// </summary>
        private void RemoveCam(CamControl cam)
        {
            if (InvokeRequired)
            {
                try
                {
                    // Invoke blocks until the UI thread has finished, so the task sees the removal
                    // as complete when it returns.
                    Invoke((Action<CamControl>)this.RemoveCam, new object[] { cam });
                }
                catch (Exception ex)
                {
                    qualeliaLogger.Log(ex, "CamView RemoveCam");
                }

                return;
            }

            if (cam != null)
            {
                cam.VideoSegmentsChanged -= this.OnVideoSegmentsChanged;
                cam.StateChanged -= this.OnCamStateChanged;
                cam.CamPlayerModeChanged -= this.OnCamPlayerModeChanged;
                cam.InternalZoomChanged -= this.OnCamZoomChanged;
                cam.MouseUp -= this.OnChildMouseUp;
                cam.KeyDown -= this.OnChildKeyDown;
                cam.KeyUp -= this.OnChildKeyUp;
                cam.LoginChanged -= this.OnLoginChanged;
                cam.OnSelectCameraForJoystick -= this.OnSelectCameraForJoystick;
                cam.EosReached -= this.OnEosReached;

                // The order matters: removing the cam from selectedCams first lets selection
                // handlers run while the cam is still registered with the tree and the camera
                // list.
                this.selectedCams.Remove(cam);
                this.aaTree.Remove(cam);
                this.cams.Remove(cam);

                cam.Dispose();
            }

            if (timeLine.IsVisible)
            {
                if (videoSegmentsHelper != null)
                {
                    // The refresh callback is passed only once the window handle exists, so no
                    // timeline update is posted to a control without a handle.
                    videoSegmentsHelper.UpdateSelections(bIsHandleCreated ? (Action) UpdateTimeLineData : null);
                }

                // A collapsed timeline keeps its segment selection in sync but skips the data
                // reload and relayout.
                if (!timeLine.Collapsed)
                {
                    UpdateTimeLineData();
                    DoLayout();
                }
            }
        }

        /// <summary>
        /// Follow-up step after a batch of removals. It refreshes command states and camera order,
        /// reloads a visible timeline and updates the player context. It also marshals itself to
        /// the UI thread, where a failure is logged rather than thrown.
        /// </summary>
        private void AfterRemoveCamActions()
        {
            if(InvokeRequired)
            {
                try
                {
                    this.Invoke((Action)AfterRemoveCamActions);
                }
                catch (Exception ex)
                {
                    qualeliaLogger.Log(ex, "CamView AfterRemoveCamActions");
                }

                return;
            }

            this.UpdateCommandLayout();
            this.UpdateCamOrder();

            if (timeLine.IsVisible)
            {
                UpdateTimeLineData();
                DoLayout();
            }

            UpdatePlayerContextVisibility();
        }

        /// <summary>
        /// Runs the action on each camera in its own task, so cameras are processed in parallel and
        /// in no set order. Exceptions from the action are passed to
        /// CamViewExtensions.HandleException and never fault a task. Once all tasks finish,
        /// postAction runs, marshaled to the UI thread when needed. The method returns as soon as
        /// the tasks are started. If action is null or the list is null or empty, postAction runs
        /// at once on the calling thread instead.
        /// </summary>
        private void AsyncInvokeForAllCamsWithoutHandling(Action<CamControl> action, IList<CamControl> camlist, Action postAction)
        {
            if (action != null && camlist != null && camlist.Count > 0)
            {
                Task[] tasks = new Task[camlist.Count];
                for (int i = 0; i < camlist.Count; ++i)
                {
                    // The camera is passed as task state rather than captured from camlist[i], so
                    // each task is bound to its own element.
                    tasks[i] = Task.Factory.StartNew((state) =>
                    {
                        CamControl cam = state as CamControl;
                        if (cam == null) return;
                        // While the action runs, the camera has SuppressEventHandling set, and the
                        // finally block always clears it, even when the action throws.
                        cam.SuppressEventHandling = true;
                        try
                        {
                            action.Invoke(cam);
                        }
                        catch (Exception ex)
                        {
                            // The action's method name is only used to label the error. Any
                            // failure reading it is ignored, so the label stays empty.
                            string method = string.Empty;
                            try
                            {
                                if (action != null && action.Method != null)
                                {
                                    method = action.Method.Name;
                                }
                            }
                            catch (Exception)
                            {
                            }

                            CamViewExtensions.HandleException(ex, "CamView AsyncInvokeForAllCamsWithoutHandling exception occured for method {0} and camera {1}", method, cam != null ? cam.CameraId : string.Empty);
                        }
                        finally
                        {
                            cam.SuppressEventHandling = false;
                        }
                    }, camlist[i]);
                }

                // Because every task catches its own exceptions, this continuation always runs
                // after the last camera finishes.
                Task.Factory.ContinueWhenAll(tasks, (Task[] ts) =>
                {
                    if (postAction == null) return;
                    if (InvokeRequired)
                    {
                        try
                        {
                            Invoke(postAction);
                        }
                        catch (Exception ex)
                        {
                            qualeliaLogger.Log(ex, "CamView AsyncInvokeForAllCamsWithoutHandling");
                        }
                    }
                    else
                    {
                        postAction.Invoke();
                    }
                });
            }
            else
            {
                if (postAction != null)
                {
                    postAction.Invoke();
                }
            }
        }

        /// <summary>
        /// Keeps the video-segments worker's player list in step with the camera collection. Only
        /// single-item Add or Remove changes are forwarded. A change carrying several items yields
        /// no camera, which is logged and forwards nothing. After that, the timeline mode, player
        /// context and camera-view monitor are refreshed for every change kind.
        /// </summary>
        private void OnCamCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_videoSegmentsWorker != null)
            {
                Func<IList, qualeliaPlayer> fcn = (lst) => 
                {
                    CamControl cam = (lst != null && lst.Count == 1) ? lst[0] as CamControl : null;
                    if (cam == null && (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove))
                    {
                        qualeliaLogger.Log(Level.Exception, "Invalid camcontrol added.");
                        return null;
                    }
                    return cam.QualeliaPlayer;
                };

                qualeliaPlayer player = null;
                Action<qualeliaPlayer> act = null;
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    player = fcn(e.NewItems);
                    act = (t) => _videoSegmentsWorker.AddPlayer(t);
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    player = fcn(e.OldItems);
                    act = (t) => _videoSegmentsWorker.RemovePlayer(t);
                }

                if (act != null && player != null)
                {
                    // Adding or removing the player runs fire-and-forget, so the worker may update
                    // after this handler has returned.
                    Parallellism.FireAndForget(act, player);
                }
            }

            UpdateTimeLineMode();
            UpdatePlayerContextVisibility();
            camViewMonitor.NotifyCamCollectionChanged(cams);
        }

        /// <summary>
        /// Chooses one synchronization master among the selected cameras. First choice is the last
        /// selected cam with ForceCamAsMaster and a player. Next is the first cam flagged
        /// IsSynchronizationMaster that has a non-empty PlayerId. Last is the first cam with a
        /// player. Example: A has a player, B has IsSynchronizationMaster and PlayerId G, and
        /// neither forces master; B wins and both players get SynchronizationMaster G.
        /// </summary>
        private void OnSelectedCamCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //old cam is removed from new list
            if (e.OldItems != null && (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset))
            {
                // Cameras that left the selection lose their SynchronizationUpdated subscription,
                // and their master id is reset to Guid.Empty.
                foreach (var oldCam in e.OldItems)
                {
                    if (oldCam is CamControl && ((CamControl)oldCam).QualeliaPlayer != null)
                    {
                        ((CamControl)oldCam).SynchronizationUpdated -= this.OnSynchronizationUpdated;
                        ((CamControl)oldCam).QualeliaPlayer.SynchronizationMaster = Guid.Empty;
                    }
                }
            }

            if (this.selectedCams.Count <= 0)
            {
                // With nothing selected, OnSynchronizationUpdated is still raised with null
                // arguments on a background task, and no master is chosen.
                Task.Factory.StartNew(() => this.OnSynchronizationUpdated(null, null));
                return;
            }

            // Every selected cam is unsubscribed first, so after the += below only the chosen
            // master stays subscribed and no handler is attached twice.
            foreach (CamControl cc in this.selectedCams)
            {
                cc.SynchronizationUpdated -= this.OnSynchronizationUpdated;
            }

            CamControl playerMaster = null;
            foreach (CamControl cc in this.selectedCams)
            {
                // This loop does not break, so with several forcing cams the last one in selection
                // order wins.
                if (cc.ForceCamAsMaster && cc.QualeliaPlayer != null)
                {
                    playerMaster = cc;
                }
            }

            if (playerMaster == null || playerMaster.PlayerId == Guid.Empty)
            {
                foreach (CamControl cc in this.selectedCams)
                {
                    if (cc.IsSynchronizationMaster)
                    {
                        playerMaster = cc;
                    }

                    if (playerMaster != null && playerMaster.PlayerId != Guid.Empty)
                    {
                        break;
                    }
                }
            }

            if (playerMaster == null || playerMaster.PlayerId == Guid.Empty)
            {
                foreach (CamControl cc in this.selectedCams)
                {
                    if (cc.QualeliaPlayer != null)
                    {
                        playerMaster = cc;
                        break;
                    }
                }
            }

            Guid id = Guid.Empty;
            if (playerMaster != null)
            {
                playerMaster.SynchronizationUpdated += this.OnSynchronizationUpdated;
                id = playerMaster.PlayerId;
            }

            foreach (CamControl cc in this.selectedCams)
            {
                if (cc.QualeliaPlayer != null)
                {
                    // A master without a player id leaves every player with Guid.Empty as master.
                    cc.QualeliaPlayer.SynchronizationMaster = id;
                }
            }
        }

        /// <summary>
        /// Removes cameras by ChannelId without asking for confirmation. A null ids array removes
        /// all cameras, while an empty array removes none. Each id matches the first camera with
        /// that ChannelId, and ids without a match are skipped.
        /// </summary>
        public void RemoveCams(string[] ids)
        {
            if(this.cams == null || this.cams.Count <= 0)
            {
                return;
            }

            IList<CamControl> camList = null;
            if (ids == null)
            {
                // The list is copied because RemoveCam removes entries from this.cams while the
                // tasks are still running.
                camList = new List<CamControl>(this.cams);
            }
            else if (ids.Length != 0)
            {
                camList = new List<CamControl>();

                foreach (string id in ids)
                {
                    CamControl cam = this.cams.FirstOrDefault((c) => 
                    {
                        return c != null && c.ChannelId == id;
                    });

                    if(cam != null)
                    {
                        camList.Add(cam);
                    }
                } 
            }

            if(camList != null && camList.Count > 0)
            {
                AsyncInvokeForAllCamsWithoutHandling(this.RemoveCam, camList, AfterRemoveCamActions);
            }
        }

        /// <summary>
        /// Selected cameras that have no QualeliaPlayer; this query is lazy and reflects the
        /// selection at the time it is enumerated.
        /// </summary>
        private IEnumerable<CamControl> SelectedC21Cams
        {
            get
            {
                return this.selectedCams.Where(cam => cam.QualeliaPlayer == null);
            }
        }

        private CamControl FirstSelectedQualeliaCam
        {
            get
            {
                return this.selectedCams.FirstOrDefault(cam => cam.QualeliaPlayer != null);
            }
        }

        /// <summary>
        /// The cameras that replay commands drive directly: every selected camera without a
        /// QualeliaPlayer, plus exactly one Qualelia camera. That is the replayMaster when set,
        /// otherwise the first selected cam with a player. Example: selected X (no player), Q1 and
        /// Q2 with no replayMaster gives [X, Q1]. The other Qualelia cams are left out; their
        /// players carry Q1's SynchronizationMaster id set in OnSelectedCamCollectionChanged.
        /// </summary>
        private IList<CamControl> SynchronizedCams
        {
            get
            {
                List<CamControl> list = new List<CamControl>();

                IEnumerable<CamControl> c21Cams = SelectedC21Cams;
                if(c21Cams != null)
                {
                    list.AddRange(c21Cams);
                }

                if(this.replayMaster != null)
                {
                    list.Add(this.replayMaster);
                    return list;
                }

                CamControl firstQualeliaCam = FirstSelectedQualeliaCam;
                if(firstQualeliaCam != null)
                {
                    list.Add(firstQualeliaCam);
                }

                return list;
            }
        }

        /// <summary>
        /// Lazily filters this.cams against the current selection, so callers that need a snapshot
        /// copy it into a list, as ChangeLiveAll does.
        /// </summary>
        private IEnumerable<CamControl> UnselectedCams
        {
            get
            {
                return this.cams.Where(cam => !this.selectedCams.Contains(cam));
            } 
        }


        private void UpdateCommandLayout()
        {
            UpdateCommandLayout(false);
        }

        /// <summary>
        /// The ribbon takes precedence; the tool strip is only updated when no ribbon exists.
        /// </summary>
        private void UpdateCommandLayout(bool bForceReplayModeForSelectedCams)
        {
            if (viewRibbon != null)
            {
                UpdateRibbon(bForceReplayModeForSelectedCams);
            }
            else
            {
                UpdateToolbar(bForceReplayModeForSelectedCams);
            }
        }

        /// <summary>
        /// Recomputes enabled, checked, caption and image states of the tool strip items.
        /// SuspendLayout and ResumeLayout bracket the changes so the strip lays out once.
        /// </summary>
        private void UpdateToolbar(bool bForceReplayModeForSelectedCams = false)
        {
            viewtoolBar.SuspendLayout();

            sepScenario.Visible = this.scenario.Enableable;
            btnScenarioStop.Visible = this.scenario.Enableable && this.scenario.Enabled;
            btnScenarioStart.Visible = this.scenario.Enableable && !this.scenario.Enabled;

            bool bReplayMode = false;

            // With an active scenario, an empty selection, or any selected cam that is null or
            // Busy, every camera command is disabled and replay mode stays false.
            if (this.scenario.Enabled
                || this.selectedCams.Count == 0
                || this.selectedCams.ToList().Exists(c => c == null || c.State == CamState.Busy))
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
                // Replay mode holds when any selected cam is forced into replay, is in replay
                // mode, or is paused, and is not in Error.
                bReplayMode = this.selectedCams.Any(c => ((bForceReplayModeForSelectedCams || c.IsReplayMode || c.State == CamState.Paused) && !(c.State == CamState.Error)));

                btnLiveAll.Enabled = !this.scenario.Enabled && this.cams.Count > 0;
                if (btnLiveAll.Enabled)
                {
                    SetLiveButtonState(this.cams.All(c => c.IsLiveMode));
                }

                btnZoomOut.Enabled = this.selectedCams.Any(c => c.IsZoomed);
                btnSelectAll.Enabled = !this.scenario.Enabled && this.cams.Count > 1;
                this.SetSelectAllButtonState(this.aaTree.ForcedSelectAll);
                btnRemoveCams.Enabled = this.selectedCams.Count > 0;
                // Setting cams live needs both the live-all command and at least one cam in replay
                // mode.
                btnSetCamsLive.Enabled = btnLiveAll.Enabled & bReplayMode;

                pickerStrip.Control.Enabled = bReplayMode;
                btnDockTimeline.Enabled = true;
                btnPlay.Enabled = true;
                // The caption becomes pause when some selected cam is replaying or live and replay
                // is not being forced; otherwise it becomes start. The image is then picked by
                // comparing against the start caption.
                btnPlay.Text = !this.scenario.Enabled && this.selectedCams.Any(c => !bForceReplayModeForSelectedCams && (c.State == CamState.Replay || c.State == CamState.Live)) ? Resources.ReplayPause : Resources.ReplayStart;
                btnPlay.Image = btnPlay.Text.Equals(Resources.ReplayStart) ? CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.BtnPlay) : CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.BtnPause);
                btnPrevImage.Control.Enabled = btnPlay.Enabled;
                btnNextImage.Control.Enabled = btnPlay.Enabled;
                speedStrip.Control.Enabled = bReplayMode;
                // Choosing a master needs an existing replayMaster and another selected cam that
                // can take over.
                btnSelectMaster.Enabled = this.replayMaster != null && this.selectedCams.Any(c => c.CanBeMasterCam && c != this.replayMaster);
            }

            viewtoolBar.ResumeLayout();
            // Visibility is applied after the state update and follows settings.showToolbar
            // regardless of the selection.
            viewtoolBar.Visible = settings.showToolbar;
        }

        /// <summary>
        /// Writes the checked state to the ribbon's force-select item when present. Otherwise it
        /// checks the tool strip button and switches its caption between the two select-all
        /// resources.
        /// </summary>
        private void SetSelectAllButtonState(bool isChecked)
        {
            if (viewRibbon != null && viewRibbon.ForceSelectItem != null)
            {
                viewRibbon.ForceSelectItem.SetValue(isChecked);
            }
            else
            {
                this.btnSelectAll.Checked = isChecked;
                this.btnSelectAll.Text = this.btnSelectAll.Checked ? Resources.SelectAllFixedOff : Resources.SelectAllFixedOn;
            }
        }

        /// <summary>
        /// Sets the live-all check state on the ribbon or the tool strip. When it moves from
        /// checked to unchecked and every selected cam has the same replay speed, the speed control
        /// is set to that speed. With differing speeds the control is left alone.
        /// </summary>
        private void SetLiveButtonState(bool isChecked)
        {
            if (viewRibbon == null && this.btnLiveAll != null)
            {
                if (!isChecked && this.btnLiveAll.Checked)
                {
                    List<double> distinctSpeeds = this.selectedCams.Select(c => c.ReplaySpeed).Distinct().ToList();
                    if (distinctSpeeds.Count == 1)
                    {
                        this.speedStrip.Control.SetSpeed(distinctSpeeds.First());
                    }
                }

                this.btnLiveAll.Checked = isChecked;
                this.btnLiveAll.Text = this.btnLiveAll.Checked ? Resources.ForceLiveOff : Resources.ForceLiveOn;
            }
            else if (viewRibbon != null)
            {
                // For the ribbon the previous state is read from its live-all item, since
                // ToggleButtonIsChecked prefers the ribbon item over the button.
                bool bOldState = ToggleButtonIsChecked(btnLiveAll, viewRibbon.LiveAllItem);
                if(viewRibbon.RibbonSpeedCommander != null && !isChecked && bOldState)
                {
                    List<double> distinctSpeeds = this.selectedCams.Select(c => c.ReplaySpeed).Distinct().ToList();
                    if (distinctSpeeds.Count == 1)
                    {
                        viewRibbon.RibbonSpeedCommander.SetSpeed(distinctSpeeds.First());
                    }
                }

                if (viewRibbon.LiveAllItem != null)
                {
                    viewRibbon.LiveAllItem.SetValue(isChecked);
                }
            }
        }

        /// <summary>
        /// Returns the checked state of a toggle. A ribbon item wins over the tool strip button;
        /// its value's string form is parsed as a bool. A null value or text such as "1" that
        /// bool.TryParse rejects gives false, while "True" gives true.
        /// </summary>
        private bool ToggleButtonIsChecked(ToolStripButton tbButton, ICamViewRibbonItem riButton)
        {
            bool bIsChecked = false;

            if (riButton != null)
            {
                object o = riButton.GetValue();
                if (o != null)
                {
                    bool.TryParse(o.ToString(), out bIsChecked);
                }
            }
            else if (tbButton != null)
            {
                bIsChecked = tbButton.Checked;
            }

            return bIsChecked;
        }

        /// <summary>
        /// Forces live or pauses live playback for the synchronized cams and all unselected cams.
        /// Other selected Qualelia cams are not in the list. The call is ignored while disposing or
        /// while a scenario runs. From another thread it is posted with BeginInvoke, so the caller
        /// returns before anything changes.
        /// </summary>
        private void ChangeLiveAll(bool forceLive)
        {
            if (this.Disposing || this.IsDisposed || this.scenario.Enabled)
            {
                return;
            }

            if(this.InvokeRequired)
            {
                this.BeginInvoke((Action<bool>)this.ChangeLiveAll, new object[] { forceLive });
                return;
            }

            SetLiveButtonState(forceLive);

            // The list is built from the lazy properties here, so it is a snapshot of the
            // selection at this moment.
            List<CamControl> list = new List<CamControl>();
            list.AddRange(SynchronizedCams);
            list.AddRange(UnselectedCams);

            if (forceLive)
            {
                ForceLive(list);
            }
            else
            {
                // Turning live off pauses only the cams currently in live mode; cams already
                // replaying keep their state.
                AsyncInvokeForAllCamsWithoutHandling(
                cam =>
                {
                    if(cam.IsLiveMode)
                    {
                        cam.Pause();
                    }
                },
                list,
                () => this.UpdateCommandLayout());
            }
        }

        /// <summary>
        /// On the tool strip the stored checked state is the old one, so it is inverted to get the
        /// requested state. The ribbon item's value is used as it stands.
        /// </summary>
        public void BtnLiveAll_Click([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            bool isChecked = this.ToggleButtonIsChecked(btnLiveAll, viewRibbon != null ? viewRibbon.LiveAllItem : null);
            if (viewRibbon == null)
            {
                isChecked = !isChecked;
            }

            ChangeLiveAll(isChecked);
        }

        /// <summary>
        /// Puts every camera in the collection into live mode in parallel. After all are done, the
        /// commands are refreshed and the timeline is switched to live on the UI thread.
        /// </summary>
        private void ForceLive(IList<CamControl> collection)
        {
            AsyncInvokeForAllCamsWithoutHandling(
                cam =>
                {
                    cam.GoLive();
                },
                collection,
                () =>
                {
                    UpdateCommandLayout();
                    timeLine.IsLiveMode = true;
                });
        }

        /// <summary>
        /// Only the tool strip gets a cursor; with a ribbon, or without a tool strip, the call does
        /// nothing.
        /// </summary>
        private void SetToolbarCursor(Cursor c)
        {
            if (viewtoolBar == null || viewRibbon != null)
            {
                return;
            }

            viewtoolBar.Cursor = c;
        }

        /// <summary>
        /// Jumps the synchronized cams to dateTime, pausing afterwards if settings.pauseOnTimeJump
        /// asks for it. It shows wait cursors and moves the timeline to the same time.
        /// </summary>
        private void SelectionJump(DateTime dateTime)
        {
            foreach (CamControl cam in this.cams)
            {
                cam.Cursor = Cursors.WaitCursor;
            }

            timeLine.Cursor = Cursors.WaitCursor;
            SetToolbarCursor(Cursors.WaitCursor);           
            this.aaTree.FlashSelection();

            // The jumps run as background tasks and this call returns at once. The cursor reset
            // and timeline move below therefore happen while jumps may still be in progress, and
            // the command refresh follows after all have finished.
            AsyncInvokeForAllCamsWithoutHandling(
                cam =>
                {
                    cam.JumpTo(dateTime, settings.pauseOnTimeJump);
                },
                SynchronizedCams,
                () => this.UpdateCommandLayout());

            // The speed control is updated only when all selected cams share one replay speed, for
            // example 2.0 and 2.0, but not 1.0 and 2.0.
            List<double> distinctSpeeds = this.selectedCams.Select(c => c.ReplaySpeed).Distinct().ToList();
            ISpeedCommander commander = viewRibbon == null ? this.speedStrip.Control : viewRibbon.RibbonSpeedCommander;
            if (commander != null && distinctSpeeds.Count == 1)
            {
                commander.SetSpeed(distinctSpeeds.First());
            }

            foreach (CamControl cam in this.cams)
            {
                cam.Cursor = Cursors.Default;
            }

            timeLine.Cursor = Cursors.Default;
            SetToolbarCursor(Cursors.Default);
            
            UpdateCamInfo();
            timeLine.Goto(dateTime);
        }

        /// <summary>
        /// Brings selectedCams in line with the tree's selected controls. Deselected cams are
        /// removed and their player's IsSelected flag is cleared; newly selected cams are added
        /// with IsSelected set. Only the difference is applied, so cams that stay selected are
        /// neither removed nor re-added.
        /// </summary>
        private void aaTree_SelectionChanged(object sender, EventArgs e)
        {           
            // ToList gives a snapshot, since removing from selectedCams while enumerating it
            // directly would throw.
            foreach (CamControl cam in this.selectedCams.ToList())
            {
                if (!this.aaTree.SelectedControls.Contains(cam))
                {
                    if (cam != null && cam.CamPlayer != null)
                    {
                        cam.CamPlayer.IsSelected = false;
                    }

                    this.selectedCams.Remove(cam);
                }
            }

            foreach (Control c in this.aaTree.SelectedControls)
            {
                var cam = c as CamControl;
                if (cam == null) continue;
                if (cam.CamPlayer != null)
                {
                    cam.CamPlayer.IsSelected = true;
                }

                if (!this.selectedCams.Contains(cam))
                {
                    this.selectedCams.Add(cam);
                }
            }

            // Only cams that are replaying at a non-zero speed count toward the shared speed shown
            // in the speed control.
            var replayCams = this.selectedCams.Where(c => c != null && c.IsReplayMode && c.ReplaySpeed != 0);

            ISpeedCommander commander = viewRibbon == null ? this.speedStrip.Control : viewRibbon.RibbonSpeedCommander;
            List<double> distinctSpeeds = replayCams.Select(c => c.ReplaySpeed).Distinct().ToList();
            if (commander != null && distinctSpeeds.Count == 1)
            {
                commander.SetSpeed(distinctSpeeds.First());
            }

            if (settings.keyFrameOnly == 2)
            {
                UpdateCamKeyframes();
                if (settings.showCamKeys)
                {
                    UpdateCamInfo();
                }
            }

            UpdateCommandLayout();

            // Segment selections and timeline data are only refreshed when the timeline is docked.
            if (settings.lineDocked)
            {
                if(videoSegmentsHelper != null)
                {
                    videoSegmentsHelper.UpdateSelections(bIsHandleCreated ? (Action)UpdateTimeLineData : null);
                }
                timeLine.UpdateDataSelection();
            }
        }

        /// <summary>
        /// Steps each zoomed selected cam out via ZoomOut, then enables the zoom-out item only if
        /// some selected cam is still zoomed.
        /// </summary>
        public void BtnZoomOut_Click([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            foreach (CamControl cam in this.selectedCams)
            {
                if (cam != null && cam.IsZoomed)
                {
                    cam.ZoomOut();
                }
            }

            SetItemEnabled(this.btnZoomOut, this.viewRibbon != null ? this.viewRibbon.ZoomoutItem : null, this.selectedCams.Any(cam => cam != null && cam.IsZoomed));
        }

        /// <summary>
        /// Same as BtnZoomOut_Click but calls ZoomClear, so the zoom-out item is disabled
        /// afterwards unless a cam stays zoomed.
        /// </summary>
        public void BtnZoomOutAll_Click([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            foreach (CamControl cam in this.selectedCams)
            {
                if (cam != null && cam.IsZoomed)
                {
                    cam.ZoomClear();
                }
            }

            SetItemEnabled(this.btnZoomOut, this.viewRibbon != null ? this.viewRibbon.ZoomoutItem : null, this.selectedCams.Any(cam => cam != null && cam.IsZoomed));
        }

        /// <summary>
        /// Toggles forced select-all, stores it in settings.selectAll and applies it to the tree.
        /// The toggle state is read and inverted the same way as in BtnLiveAll_Click.
        /// </summary>
        public void BtnSelectAll_Click([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            bool isChecked = this.ToggleButtonIsChecked(btnSelectAll, viewRibbon != null ? viewRibbon.ForceSelectItem : null);
            if (viewRibbon == null)
            {
                isChecked = !isChecked;
            }

            SetSelectAllButtonState(isChecked);
            settings.selectAll = isChecked;
            this.aaTree.ForcedSelectAll = isChecked;
            this.aaTree.FlashSelection();

            UpdateCamInfo();

            if (viewRibbon != null)
            {
                UpdateRibbon(false);
            }
        }

        /// <summary>
        /// Removes the selected cams after confirmation. A copy of the selection is taken, since
        /// RemoveCam shrinks selectedCams while the removal tasks run.
        /// </summary>
        public void BtnRemoveCams_Click([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            if (this.selectedCams == null || this.selectedCams.Count <= 0)
            {
                return;
            }

            if(UserConfirmToRemoveCam())
            {
                List<CamControl> camList = new List<CamControl>(this.selectedCams);
                AsyncInvokeForAllCamsWithoutHandling(
                    cam =>
                    {
                        this.RemoveCam(cam);
                    },
                    camList,
                    AfterRemoveCamActions);
            }
        }

        /// <summary>
        /// Returns true at once when confirmation is switched off. Otherwise it asks with a yes/no
        /// dialog: the manager host gets a dialog showing the selected cam count, and other hosts
        /// get a message box with a do-not-show option stored under a registry key. Confirming with
        /// the checkbox set turns confirmation off for later removals; declining with it set
        /// changes nothing.
        /// </summary>
        private bool UserConfirmToRemoveCam()
        {
            if (!settings.confirmRemoveCams) return true;

            bool confirmed = false;
            ExtendedDialogResult res = ExtendedDialogResult.No;

            if (this.hostType == HostType.Manager)
            {
                // The resource text holds literal backslash-r-backslash-n sequences, which are
                // replaced by real line breaks before display.
                res = DialogForm.ShowYesNo(FindForm(), string.Format(Resources.DeleteSelectCamConfirmation.Replace(@"\r\n", "\r\n"), selectedCams.Count), true, FindForm(), true);
            }
            else
            {
                DialogResult dialogResult = MessageBoxCheck.Show("Software\\qualelia\\qualeliaPDA\\CamView\\MessageBoxes",
                    "DoNotShowDialogRemoveCam",
                    DialogResult.Yes,
                    Resources.RemoveCam_ckPersistMessage,
                    this.FindForm(),
                    Resources.RemoveCam_Message.Replace(@"\r\n", "\r\n"),
                    Resources.RemoveCam,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button2,
                    out var donotShowChecked, false);
                // The message box result is mapped onto the ExtendedDialogResult flags, so both
                // dialogs are checked by the same bit tests below.
                res = (dialogResult == DialogResult.Yes) ? ExtendedDialogResult.Yes : ExtendedDialogResult.No;                
                if(donotShowChecked)
                {
                    res |= ExtendedDialogResult.CheckboxChecked;
                }
            }
            if ((res & ExtendedDialogResult.Yes) == ExtendedDialogResult.Yes)
            {
                if ((res & ExtendedDialogResult.CheckboxChecked) == ExtendedDialogResult.CheckboxChecked)
                {
                    settings.confirmRemoveCams = false;
                }
                confirmed = true;
            }

            return confirmed;
        }

        /// <summary>
        /// Removes every camera without asking for confirmation, working on a copy because
        /// RemoveCam shrinks this.cams.
        /// </summary>
        public void ClearCams_Click([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            List<CamControl> camList = new List<CamControl>(this.cams);
            AsyncInvokeForAllCamsWithoutHandling(
                cam =>
                {
                    this.RemoveCam(cam);
                },
                camList,
                AfterRemoveCamActions);
        }

        /// <summary>
        /// Sends only the synchronized cams live, then refreshes the commands and timeline mode
        /// once all have switched.
        /// </summary>
        public void BtnSetCamsLive_Click([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            this.aaTree.FlashSelection();
            AsyncInvokeForAllCamsWithoutHandling(
                cam =>
                {
                    cam.GoLive();
                },
                SynchronizedCams,
                () =>
                {
                    UpdateCommandLayout();
                    UpdateTimeLineMode();
                });
        }

        /// <summary>
        /// A null picker value is ignored; any other value is treated as a DateTime and jumps the
        /// selection there.
        /// </summary>
        private void pickerStrip_ValueUpdated(object sender, EventArgs e)
        {
            if (this.pickerStrip.Control.EditValue != null)
            {
                this.SelectionJump((DateTime)this.pickerStrip.Control.EditValue);
            }
        }

        private void SpeedStripControl_SpeedChanged(double oldSpeed, double newSpeed)
        {
            ChangeSpeed(newSpeed);
        }

        /// <summary>
        /// Steps one image back. If the play command currently shows the pause caption, playback is
        /// paused first. A replayMaster alone is stepped; otherwise each synchronized cam steps on
        /// its own.
        /// </summary>
        public void BtnPrevImageClicked([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            this.aaTree.FlashSelection();

            // With a ribbon, the play state is read from the ribbon item's caption instead of the
            // tool strip button.
            string strBtnPlayCaption = viewRibbon != null ? viewRibbon.PlayItem.Caption : btnPlay.Text;
            bool bIsReplay = strBtnPlayCaption.Equals(Resources.ReplayPause);
            if (bIsReplay)
            {
                BtnPauseReplay_Click(null, null);
            }
  
            if (this.replayMaster != null)
            {
                this.replayMaster.PrevImage();
                return;
            }

            foreach (CamControl cam in this.SynchronizedCams)
            {
                cam.PrevImage();
            }
        }

        /// <summary>
        /// Mirror of BtnPrevImageClicked that steps forward: it pauses first when playing, then
        /// steps either the replayMaster alone or every synchronized cam.
        /// </summary>
        public void BtnNextImageClicked([SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]object sender, EventArgs e)
        {
            this.aaTree.FlashSelection();

            string strBtnPlayCaption = viewRibbon != null ? viewRibbon.PlayItem.Caption : btnPlay.Text;
            bool bIsReplay = strBtnPlayCaption.Equals(Resources.ReplayPause);
            if (bIsReplay)
            {
                BtnPauseReplay_Click(null, null);
            }

            if (this.replayMaster != null)
            {
                this.replayMaster.NextImage();
                return;
            }

            foreach (CamControl cam in this.SynchronizedCams)
            {
                cam.NextImage();
            }
        }

        /// <summary>
        /// Toggles scenario mode. Entering it clears the tree selection. Leaving it sets
        /// ForcedSelectAll to true and then back to its previous value, and afterwards refreshes
        /// keyframes and camera info. Commands, line docking and tree interaction are updated in
        /// both directions.
        /// </summary>
        private void BtnScenario_Click(object sender, EventArgs e)
        {
            this.scenario.Enabled = !this.scenario.Enabled;

            if (!this.scenario.Enabled)
            {
                bool wasSelectedAll = this.aaTree.ForcedSelectAll;
                this.aaTree.ForcedSelectAll = true;
                this.aaTree.ForcedSelectAll = wasSelectedAll;
            }
            else
            {
                this.aaTree.UnSelectAll();
            }

            this.UpdateCommandLayout();
            UpdateLineDock(false);
            UpdateTreeInteraction();

            if (!this.scenario.Enabled)
            {
                this.UpdateCamKeyframes();
                this.UpdateCamInfo();
            }
        }
        #endregion
    }
}
