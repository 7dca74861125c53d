/*
 * Routes external input (joystick, jog dial, keypad and control-board buttons) into camera
 * selection, replay speed, time-picker entry, panic commands and layout switches, and writes
 * dynamic values to host channels. Host services such as the joystick manager, channel writer,
 * host command object and error reporter are fetched through GetService; when one is missing, that
 * feature logs or simply does nothing. Joystick focus moves through the cameras in the order given
 * by camOrderIndices. Choosing the replay master keeps replayMaster, the master drop-down and each
 * player's SynchronizationMaster in step, with UI updates marshalled to the control's thread. A
 * nested PrintSettings class keeps print colors in the profile and in XML, and CheckPlayerVersion
 * checks the player assembly against a minimum version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Reflection;
using System.Linq;

using qualelia.Client.View;
using qualelia.CaptureCAM;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.velveNor.Axis.ControlBoard;

namespace qualelia.View.velveNor
{
    partial class CamView : Control, ICamView3, IJoystickView
    {
        #region IView members
        /// <summary>
        /// Moves joystick focus to the next or previous PTZ-capable camera in display order. If the
        /// active camera is last, focus passes to the joystick manager, or wraps when there is
        /// none. Example: order A(active), B(no PTZ), C(PTZ) with bNext: A is cleared and arms
        /// selection, B is skipped, C is activated and the method returns.
        /// </summary>
        internal void SelectCameraForJoystick(bool bNext)
        {
            bool bSelect = false;
            // When this view does not hold the joystick, the first PTZ camera met in the walk
            // takes it.
            if (!JoystickActive)
            {
                bSelect = true;
            }
            List<CamControl> orderedCams = GetOrderedCameras();

            for (int i = 0; i < orderedCams.Count; ++i)
            {
                // With bNext false the index runs from the end, so the same loop walks the cameras
                // backwards.
                CamControl cam = orderedCams[bNext ? i : cams.Count - 1 - i];
                // Clearing the active camera arms bSelect, so the next PTZ camera after it takes
                // the joystick; if none follows, the loop ends with no camera active.
                if (cam.JoystickActive)
                {
                    cam.JoystickActive = false;
                    bSelect = true;
                }
                else if (bSelect && cam.PtzSupported)
                {
                    cam.JoystickActive = true;
                    return;
                }
            }
            // Reached only when no camera after the active one could take the joystick, so another
            // view gets the chance.
            IJoystickManager jsManager = Host.GetService(typeof(IJoystickManager)) as IJoystickManager;
            if (jsManager != null)
            {
                if (bNext)
                {
                    jsManager.ActivateNextJoystickView(this);
                }
                else
                {
                    jsManager.ActivatePrevJoystickView(this);
                }
            }
            else
            {
                // With no joystick manager, selection wraps to the first PTZ camera in walk order.
                for (int i = 0; i < orderedCams.Count; ++i)
                {
                    CamControl cam = orderedCams[bNext ? i : cams.Count - 1 - i];
                    if (cam.PtzSupported)
                    {
                        cam.JoystickActive = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Makes the view joystick-active through the manager if needed, then clears the flag on
        /// all other cameras so the given camera is the only one holding it.
        /// </summary>
        internal void ActivateJoystickOnCamera(CamControl cam)
        {
            if (!JoystickActive)
            {
                IJoystickManager jsManager = Host.GetService(typeof(IJoystickManager)) as IJoystickManager;
                if (jsManager != null)
                {
                    jsManager.ActivateJoystickView(this);
                }
            }
            foreach (CamControl c in cams)
                if (c != cam)
                    c.JoystickActive = false;
            cam.JoystickActive = true;
        }
        #endregion

        #region private helper methods

        /// <summary>
        /// Maps each entry of camOrderIndices to its camera, so the list has one entry per index,
        /// and every index must be valid for cams.
        /// </summary>
        internal List<CamControl> GetOrderedCameras()
        {
            List<CamControl> ret = new List<CamControl>(cams.Count);
            foreach (int index in camOrderIndices)
                ret.Add(cams[index]);

            return ret;
        }

        /// <summary>
        /// Toggles the joystick on sendCam: clears it when set, otherwise routes through
        /// ActivateJoystickOnCamera so other cameras lose it.
        /// </summary>
        void OnPTZJoystickActiveClick(object sender, EventArgs e)
        {
            if (sendCam.JoystickActive)
                sendCam.JoystickActive = false;
            else
                ActivateJoystickOnCamera(sendCam);
           
        }
        #endregion
        #region ICamView members
        /// <summary>
        /// Handles only SelectEvent commands that are EventRowCommands. BtnSelectAll_Click toggles,
        /// so it runs only when select-all is unchecked, and the jump to the event's stamp follows.
        /// </summary>
        public void ExecuteCommand(IViewCommand command)
        {
            if (command.Type == ViewCommandType.SelectEvent)
            {
                EventRowCommand eventCommand = command as EventRowCommand;
                if (eventCommand != null)
                {
                    if (!ToggleButtonIsChecked(btnSelectAll, viewRibbon?.ForceSelectItem))
                    {                // make sure all cameras are selected for the ezample of the jump to event functionality
                        BtnSelectAll_Click(this, EventArgs.Empty);
                    }
                    SelectionJump(eventCommand.Stamp);
                }

            }
        }

        /// <summary>
        /// Matches the single command type that ExecuteCommand acts on.
        /// </summary>
        public ViewCommandType SupportedCommandTypes
        {
            get { return ViewCommandType.SelectEvent; }
        }

        /// <summary>
        /// True only after InitChannelWriter obtained a writer from the host.
        /// </summary>
        public bool CanChannelWrite
        {
            get { return channelWriter != null; }
        }

        #endregion

        #region Write to IViewHost or Channel

        #region Channel-output creation and usage

        /// <summary>
        /// Either failure leaves channelWriter null, which makes CanChannelWrite false and turns
        /// WriteChannel into a no-op.
        /// </summary>
        private void InitChannelWriter()
        {
            IViewHost3 hostV3 = host as IViewHost3;
            if (hostV3 == null)
            {
                qualeliaLogger.Log(Level.Exception, "host is not implementing IViewHost3 interface");
                return;
            }
            channelWriter = hostV3.GetService(typeof(qualelia.Client.Data.IChannelDataWriter)) as qualelia.Client.Data.IChannelDataWriter;
            if (channelWriter == null)
            {
                qualeliaLogger.Log(Level.Info, "host does not support channel writing");
                return;
            }
        }

        /// <summary>
        /// Refreshes dynValue for currActivateTime, renders it for the channel, and writes it as
        /// text or as a float. A null channelId still refreshes the value before returning.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        void WriteChannel(string channelId, DynValueText dynValue)
        {
            qualeliaLogger.DebugFormat("WriteChannel : entered for channelId, <<{0}>>", channelId);
            if (channelWriter == null || dynValue == null)
            {
                return;
            }

            try
            {
                // first, check if the dyn value has to be updated
                dynValue.UpdateValue(currActivateTime);
                // evaluate the new value
                if (channelId == null) return;
                bool isTextValue = false;
                float floatValue = 0.0f;
                // isTextValue chooses the writer call; floatValue is used only when it is false.
                string textValue = qualelia.View.velveNor.Dialogs.DialogData.ActionDynValueText.GetDynValueText(channelId, dynValue, out isTextValue, out floatValue);

                if (isTextValue)
                {
                    channelWriter.WriteTextChannelValue(channelId, textValue);
                }
                else
                {
                    channelWriter.WriteChannelValue(channelId, floatValue);
                }
            }
            catch (Exception e) { qualeliaLogger.Log(e); }
            qualeliaLogger.DebugFormat("WriteChannel : FINISHED for channelId, <<{0}>>", channelId);
        }
        #endregion
        #endregion
        #region Control Implementation
        /// <summary>
        /// Runs once, because a created board ends later calls. The layout manager and channel
        /// writer are set up before the board is created for this view.
        /// </summary>
        public void InitAxisControlBoard()
        {
            if (axisCtrlBrd != null)
                return;
            InitLayoutManager();
            InitChannelWriter();
            axisCtrlBrd = AxisControlBoard.CreateOrGet(this);
        }

        public void TimeLineDockHandler()
        {
            // Forwards the dock change with the board as sender.
            OnLineDockChanged(axisCtrlBrd, EventArgs.Empty);
        }

        /// <summary>
        /// Each key handler first performs the key's action and then raises OnChildKeyUp with the
        /// board as sender, as if a child control had reported the key.
        /// </summary>
        public void NextImageHandler()
        {
            HandleControlLeftRightKeys(Keys.Right);
            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Control));
        }

        public void PreviousImageHandler()
        {
            HandleControlLeftRightKeys(Keys.Left);

            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.LButton | Keys.MButton | Keys.Space | Keys.Control));
        }

        public void LeftKeyHandler()
        {
            HandleLeftRightKeys(Keys.Left);
            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.Left));
        }

        public void RightKeyHandler()
        {
            HandleLeftRightKeys(Keys.Right);
            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.Right));
        }

        public void UpKeyHandler()
        {
            HandleUpDownKeys(Keys.Up, true);
            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.Up));
        }

        public void DownKeyHandler()
        {
            HandleUpDownKeys(Keys.Down, true);
            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.Down));
        }

        /// <summary>
        /// Page Up and Page Down go through the left/right key path with Prior and Next.
        /// </summary>
        public void PgUpKeyHandler()
        {
            HandleLeftRightKeys(Keys.Prior);
            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.Prior));
        }

        public void PgDownKeyHandler()
        {
            HandleLeftRightKeys(Keys.Next);
            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.Next));
        }

        public void PauseResumeHandler()
        {
            HandleSpacebar();
            OnChildKeyUp(axisCtrlBrd, new KeyEventArgs(Keys.Space));
        }

        public void SelectAllCamsHandler()
        {
            BtnSelectAll_Click(axisCtrlBrd, EventArgs.Empty);
        }

        /// <summary>
        /// BtnLiveAll_Click toggles, so it is clicked only when live-all is off; repeated calls
        /// keep the view live.
        /// </summary>
        public void GoLiveHandler()
        {
            if (!ToggleButtonIsChecked(btnLiveAll, viewRibbon?.LiveAllItem))
            {
                BtnLiveAll_Click(axisCtrlBrd, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mirror of GoLiveHandler: it clicks only while live-all is checked, so the view ends
        /// offline.
        /// </summary>
        public void GoOfflineHandler()
        {
            if (ToggleButtonIsChecked(btnLiveAll, viewRibbon?.LiveAllItem))
            {
                BtnLiveAll_Click(axisCtrlBrd, EventArgs.Empty);
            }
        }

        public void ZoomOutHandler()
        {
            BtnZoomOut_Click(axisCtrlBrd, EventArgs.Empty);
        }

        /// <summary>
        /// Zooms each selected camera one step and enables the zoom-out control.
        /// </summary>
        public void ZoomInHandler()
        {
            foreach (CamControl c in selectedCams)
            {
                c.ZoomIn();
            }
            SetItemEnabled(btnZoomOut, viewRibbon?.ZoomoutItem, true);
        }

        /// <summary>
        /// Shows the tree selection, turns select-all off if it is on (the click toggles it) so one
        /// camera can be picked, then moves the selection forward.
        /// </summary>
        public void SelectNextCameraHandler()
        {
            if(!aaTree.ShowSelection)
            {
                aaTree.ShowSelection = true;
            }
            if (ToggleButtonIsChecked(btnSelectAll, viewRibbon?.ForceSelectItem))
            {
                BtnSelectAll_Click(axisCtrlBrd, EventArgs.Empty);
            }
            aaTree.MoveSelection(true);
        }

        public void SelectPrevCameraHandler()
        {
            if (!aaTree.ShowSelection)
            {
                aaTree.ShowSelection = true;
            }
            if (ToggleButtonIsChecked(btnSelectAll, viewRibbon?.ForceSelectItem))
            {
                BtnSelectAll_Click(axisCtrlBrd, EventArgs.Empty);
            }
            aaTree.MoveSelection(false);
        }

        /// <summary>
        /// Maps a jog-dial position to a speed fraction. When a max speed is known, each state maps
        /// to a fixed multiplier over it, capped at 1: with maxSpeed 16, state Four gives 10/16 =
        /// 0.625 and Eight gives 50/16, capped to 1.0. Center gives 0, which pauses. With no speed
        /// control, the state's numeric value is divided by maxPositiveSpeed.
        /// </summary>
        public void ChangeSpeed(JogDialDirection direction, JogDialState state)
        {
            double speed = 0.0;
            bool bForward = direction == JogDialDirection.Right;
            int maxPositiveSpeed = 8;
            // maxPositiveSpeed is 7 forward and 8 backward; it is used only in the fallback when
            // no max speed is available.
            if (bForward) maxPositiveSpeed--;       // item is not present double times, see CSLLINTF-380
            // NaN marks that no speed control is present; the ribbon commander wins over the speed
            // strip.
            double maxSpeed = double.NaN;
            if (viewRibbon != null && viewRibbon.RibbonSpeedCommander != null)
            {
                maxSpeed = viewRibbon.RibbonSpeedCommander.MaxSpeed;
            }
            else if (speedStrip != null)
            {
               maxSpeed = speedStrip.Control.MaxSpeed;
            }
            if (direction == JogDialDirection.Center)
                speed = 0.0;
            else if (!Double.IsNaN(maxSpeed))
            {
                switch (state)
                {
                    case JogDialState.One:
                        speed = 1.0 / maxSpeed;
                        break;
                    case JogDialState.Two:
                        speed = 2.0 / maxSpeed;
                        break;
                    case JogDialState.Three:
                        speed = 5.0 / maxSpeed;
                        break;
                    case JogDialState.Four:
                        speed = 10.0 / maxSpeed;
                        break;
                    case JogDialState.Five:
                        speed = 20.0 / maxSpeed;
                        break;
                    case JogDialState.Six:
                        speed = 30.0 / maxSpeed;
                        break;
                    case JogDialState.Seven:
                        speed = (bForward ? 50.0 : 40.0) / maxSpeed;    // item is not present double times, see CSLLINTF-380
                        break;
                    case JogDialState.Eight:
                        speed = 50.0 / maxSpeed;
                        break;
                }
                // Caps the result so a multiplier larger than maxSpeed cannot exceed full speed.
                if (speed > 1.0)
                    speed = 1.0;
            }
            else if (maxPositiveSpeed > 0)
            {
                speed = (double)state / (double)maxPositiveSpeed;
            }
            ChangeSpeed(speed, bForward);
        }


        /// <summary>
        /// A fraction of exactly 0.0 pauses replay and returns. Otherwise the speed control is
        /// updated (ribbon first, then strip), and every synchronized camera resumes at the
        /// master's current time, with the command layout refreshed afterwards.
        /// </summary>
        public void ChangeSpeed(double fraction, bool bForward)
        {
            qualeliaLogger.DebugFormat("changing speed with fraction {0} and direction {1}", fraction, bForward ? "Forward" : "Backward");
            if (0.0 == fraction)
            {
                BtnPauseReplay_Click(null, null);
                return;
            }

            if (viewRibbon != null && viewRibbon.RibbonSpeedCommander != null)
            {
                    viewRibbon.RibbonSpeedCommander.ChangeSpeed(fraction, bForward);
            }
            else if (speedStrip != null)
            {
                speedStrip.Control.ChangeSpeed(fraction, bForward);
            }

            // Without a replay master, cameras resume with DateTime.MinValue.
            DateTime resumeTime = DateTime.MinValue;
            if (replayMaster != null)
            {
                resumeTime = replayMaster.CurrentTime;
            }

            AsyncInvokeForAllCamsWithoutHandling((CamControl cam) => cam.Resume(resumeTime),
                    SynchronizedCams,
                    UpdateCommandLayout);
        }

        /// <summary>
        /// The host command lookup is attempted once and its result cached, even when it is null,
        /// so a host without IHostCommand makes every later call skip the switch without asking
        /// again.
        /// </summary>
        public void SwitchLayout(Guid layId)
        {
            qualeliaLogger.DebugFormat("SwitchLayout : entered for GUID <<{0}>> in camview {1}", layId.ToString(), camViewId);

            if (!bHostCommandObjQueried)
            {
                IViewHost3 hostV3 = host as IViewHost3;
                hostCommandObj = hostV3.GetService(typeof(IHostCommand)) as IHostCommand;
                bHostCommandObjQueried = true;
            }

            if (hostCommandObj != null)
            {
                if (layId == Guid.Empty)
                {
                    qualeliaLogger.DebugFormat("SwitchLayout : Commanded previous layout");
                    hostCommandObj.DoCommand(HostCommand.SwitchToLastSavedLayout, null);         // we got an empty Guid => Switch to Previous Layout
                }
                else
                {
                    qualeliaLogger.DebugFormat("SwitchLayout : Commanded switch layout");
                    hostCommandObj.DoCommand(HostCommand.SwitchToLayout, layId.ToString());
                }
            }
            qualeliaLogger.DebugFormat("SwitchLayout : FINISHED for GUID <<{0}>>", layId.ToString());
        }
        /// <summary>
        /// Feeds keypad keys into the time picker, ribbon item first, then picker strip. Keys that
        /// IsNumeric rejects are ignored, so the Tab and Alt cases are reached only if IsNumeric
        /// accepts their numeric values. A disabled picker is enabled and the view is taken offline
        /// before input is sent.
        /// </summary>
        public void KeypadNumericKeyHandler(KeyPadButton button)
        {
            int keyNum = (int)button;
            if (!AxisKeypadWorker.IsNumeric(keyNum))
                return;

            IDatetimePickerCommander pickerCmd = null;

            if (viewRibbon == null)
            {
                if (pickerStrip == null || pickerStrip.Control == null)
                    return;

                if (!pickerStrip.Control.Enabled)
                {
                    pickerStrip.Enabled = true;
                    pickerStrip.Control.Enabled = true;
                    GoOfflineHandler();
                }

                pickerCmd = pickerStrip.Control;
            }
            else
            {
                if (viewRibbon.TimePickerItem != null)
                {
                    if (!viewRibbon.TimePickerItem.Enabled)
                    {
                        viewRibbon.TimePickerItem.Enabled = true;
                        GoOfflineHandler();
                    }

                    pickerCmd = viewRibbon.TimePickerItem as qualelia.CaptureCAM.IDatetimePickerCommander;
                }
                else
                    return;
            }
            if (pickerCmd == null)
                return;
            switch (button)
            {
                case KeyPadButton.Tab:
                    pickerCmd.FocusNextPickerPart();
                    break;
                case KeyPadButton.Alt:
                    pickerCmd.ProcessNewValue();
                    break;
                default:
                    pickerCmd.SendKeyboardInputToPicker(keyNum);
                    break;
            }
        }

        /// <summary>
        /// ctsPanicOnSilent doubles as a busy flag, so a call made while panic commands are still
        /// running returns at once. One ServerCommand is sent per distinct server address, using
        /// the credentials of the first camera seen for it, and seeds run 0, 1, 2 in that order.
        /// </summary>
        public void PanicModeOnHandler()
        {
            qualeliaLogger.DebugFormat("PanicModeToggleHandler ENTERED");

            if (cams == null || ctsPanicOnSilent != null)
                return;

            List<ServerCommand> commands = new List<ServerCommand>();
            // create one command for each server of the cameras
            int seed = 0;
            List<Task> tasks = new List<Task>();

            ctsPanicOnSilent = new CancellationTokenSource();
            foreach (CamControl cam in cams)
            {
                // Deduplicates by comparing each command's ServerAddress with the camera's Server.
                if (!commands.Any(command => command.ServerAddress == cam.Server))
                {
                    ServerCommand cmd = new ServerCommand(
                            cam.Server,
                            (byte)4,        // panic on silent
                            cam.UserName,
                            cam.Password,
                            string.Empty,
                            0,
                            0,
                            cam.ServerIsV4,
                            null
                        );
                    commands.Add(cmd);
                    tasks.Add(cmd.ExecuteAsync(ctsPanicOnSilent.Token, seed++, null));
                }
            }
            // With no cameras no task starts, so the token source is released here instead of by
            // the continuation.
            if (tasks.Count == 0)
            {
                ctsPanicOnSilent.Dispose();
                ctsPanicOnSilent = null;
                return;
            }

            // The continuation runs once all tasks end, whether they failed or not. Invoke moves
            // the cleanup and the error dialog onto the UI thread, and the dialog lists every
            // command when any of them has an error message.
            Task.Factory.ContinueWhenAll(tasks.ToArray(), (Task[] taskArray) =>
            {
                qualeliaLogger.DebugFormat("All panic on tasks silently finished");
                Invoke(new System.Action(() =>
                {
                    if (ctsPanicOnSilent != null)
                    {
                        ctsPanicOnSilent.Dispose();
                        ctsPanicOnSilent = null;
                    }
                    if (commands.Any(cmd => !string.IsNullOrEmpty(cmd.ErrorMessage)))
                    {
                        using (FormProtectLock dlg = new FormProtectLock(commands, Properties.Resources.StatusForm_Errors))
                            dlg.ShowDialog();
                    }
                }));
            });
        }

        #region Scenario/Rule/Layout handling
        /// <summary>
        /// Toggles the selected camera between maximized and normal size in the tree.
        /// </summary>
        public void ToggleMaximizeCamHandler()
        {
            if (aaTree == null)
                return;
            aaTree.MinMaximize();
        }

        /// <summary>
        /// If every selected camera is live the view goes offline, otherwise live. An empty
        /// selection counts as all live, so it goes offline.
        /// </summary>
        public void ToggleLiveResumeHandler()
        {
            if (selectedCams == null)
                return;
            if (selectedCams.All(cam => cam.IsLiveMode))
                GoOfflineHandler();
            else
                GoLiveHandler();
        }

        /// <summary>
        /// Writes value to channelId; channelName is not passed on.
        /// </summary>
        public void SetSignalHandler(string channelId, string channelName, DynValueText value)
        {
            WriteChannel(channelId, value);
        }

        /// <summary>
        /// Activates the rule's layout only when a scenario exists and is enabled.
        /// </summary>
        public void SwitchScenarioLayout(Rule rule)
        {
            if (scenario != null && scenario.Enabled && rule != null)
            {
                Activate(rule);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Empty messages are dropped. The local host shadows the field, and without a reporter
        /// service the error is discarded.
        /// </summary>
        public void ReportError(CamviewMessage kind, string message)
        {
            if (string.IsNullOrEmpty(message))
                return;
            IViewHost3 host = this.host as IViewHost3;
            ICamviewReporter camviewReporter = null;

            if (host != null)
            {
                camviewReporter = host.GetService(typeof(ICamviewReporter)) as ICamviewReporter;
            }

            if (camviewReporter != null)
            {
                camviewReporter.ReportError(kind, message);
            }
        }

        /// <summary>
        /// Keeps the background and text print colors. The list is filled Background then Text and
        /// read through (int)ColorPurpose, so those enum values must be 0 and 1 for the accessors
        /// to match.
        /// </summary>
        internal class PrintSettings : PrintColorSettings
        {
            private const string section = @"Printing";
            public PrintSettings()
            {
                LoadFromRegistry();
            }
            #region properties
            public Color BackColor { get { return printColors[(int)ColorPurpose.Background].Color; } }
            public Color ForeColor { get { return printColors[(int)ColorPurpose.Text].Color; } }
            #endregion
            #region interface implementation
            /// <summary>
            /// Rebuilds the list from the Printing profile section, keyed by purpose name, falling
            /// back to white background and black text, and marks the settings as defaults.
            /// </summary>
            public void LoadFromRegistry()
            {
                defaults = true;
                printColors = new List<PrintColor>(2);
                Profiler profiler = CamViewPlugin.Profiler;
                printColors.Add(new PrintColor(Properties.Resources.Background, ColorPurpose.Background, profiler.ReadProfileColor(section, ColorPurpose.Background.ToString(), Color.White)));
                printColors.Add(new PrintColor(Properties.Resources.Foreground, ColorPurpose.Text, profiler.ReadProfileColor(section, ColorPurpose.Text.ToString(), Color.Black)));
            }
            /// <summary>
            /// Writes each color back under its purpose name in the Printing section.
            /// </summary>
            public override void SaveToRegistry()
            {
                foreach (var offline in printColors)
                {
                    CamViewPlugin.Profiler.WriteProfileColor(section, offline.Purpose.ToString(), offline.Color);
                }
            }
            /// <summary>
            /// Needs the list built by the constructor. A null xmlIn makes the indexer throw a
            /// NullReferenceException, which is swallowed so the loaded colors are kept, while
            /// defaults stays false.
            /// </summary>
            public void LoadFromXml(XmlNode xmlIn)
            {
                defaults = false;
                try
                {
                    xmlIn = xmlIn[section];
                    printColors[(int)ColorPurpose.Background].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Background.ToString(), Color.White);
                    printColors[(int)ColorPurpose.Text].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Text.ToString(), Color.Black);
                }
                catch (NullReferenceException)
                {
                }
            }
            /// <summary>
            /// Writes a Printing element that holds the background and text colors as child
            /// elements.
            /// </summary>
            public void SaveToXml(XmlTextWriter xmlOut)
            {
                xmlOut.WriteStartElement(section);
                XmlHelper.AddElement(xmlOut, ColorPurpose.Background.ToString(), BackColor);
                XmlHelper.AddElement(xmlOut, ColorPurpose.Text.ToString(), ForeColor);
                xmlOut.WriteEndElement();
            }
            #endregion
        }

        public static bool CheckPlayerVersion(Version minVersion)
        {
            if (minVersion == null)
                return false;
            try
            {
                // The version is cached in a static field, so the assembly is read once until an
                // error clears it.
                if (currPlayerVersion == null)
                    currPlayerVersion = Assembly.GetAssembly(typeof(CCPlayer)).GetName().Version;
                if (currPlayerVersion == null)
                    throw new Exception("Could not retrieve version of qualeliaCCPlayer");             // cannot proceed without knowing ibCCPlayer version

                int[] minNums = { minVersion.Major, minVersion.Minor, minVersion.Build, minVersion.Revision };
                int[] currNums = { currPlayerVersion.Major, currPlayerVersion.Minor, currPlayerVersion.Build, currPlayerVersion.Revision };
                for (int i = 0; i < 4; ++i)
                {
                    if (currNums[i] < minNums[i])
                        return false;
                    if (currNums[i] > minNums[i])
                        return true;
                }

                // players version equals to minVersion, return true
                return true;
            }
            catch (Exception x)
            {
                x.HandleException("CamView GetPlayerVersion");
                // Clearing the cache makes the next call read the assembly version again.
                currPlayerVersion = null;
                return false;           // in case of any problems, do not allow scenarios

            }
        }
        #endregion

        #region IView3 implementation
        /// <summary>
        /// Recomputes the master first, so the drop-down then shows the current master.
        /// </summary>
        private void OnSynchronizationUpdated(object sender, EventArgs e)
        {
            UpdateReplaySync();
            UpdateMasterSelector();
        }

        /// <summary>
        /// Skipped while disposing; calls from other threads are re-posted with BeginInvoke. Under
        /// replayLock the old master marker is hidden, the first selected camera reporting itself
        /// master becomes replayMaster (or null), and its marker is shown.
        /// </summary>
        private void UpdateReplaySync()
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke((System.Action)UpdateReplaySync);
                return;
            }

            lock (replayLock)
            {
                replayMaster?.SetMasterVisibility(false);
                replayMaster = null;
                foreach (var cam in selectedCams)
                {
                    if (cam.IsSynchronizationMaster)
                    {
                        replayMaster = cam;
                        break;
                    }
                }
                replayMaster?.SetMasterVisibility(true);
                UpdateCamInfo();
            }
        }

        /// <summary>
        /// Syncs the master drop-down with the selected cameras. Existing items are updated in
        /// place, new cameras are collected, and items still in itemsToRemove belong to cameras no
        /// longer selected. The list is rebuilt only when items are added or removed; otherwise it
        /// is repainted only if an update changed something.
        /// </summary>
        private void UpdateMasterSelector()
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke((System.Action)UpdateMasterSelector);
                return;
            }

            if (btnDropdownSelectMaster == null)
                return;

            List<DynamicDropDownItem> oldItems = btnDropdownSelectMaster.AllItems;
            List<DynamicDropDownItem> itemsToRemove = new List<DynamicDropDownItem>(oldItems);
            List<DynamicDropDownItem> itemsToAdd = new List<DynamicDropDownItem>();
            bool forceVisualRefresh = false;

            foreach (var cam in selectedCams)
            {
                if (cam != null)
                {
                    DynamicDropDownItem enumerateItem = null;
                    bool isPlaying = cam.CanBeMasterCam;
                    bool isMarked = (cam == replayMaster);
                    bool isConnected = cam.State == CamState.Connected;
                    // UpdateItem reports whether the item changed, and only a change forces a
                    // repaint.
                    if (btnDropdownSelectMaster.Exists(cam.PlayerId, out enumerateItem))
                    {
                        DynamicDropDownItem change = new DynamicDropDownItem(cam.PlayerId, 1000, cam.CameraName, isMarked, isPlaying);
                        if (btnDropdownSelectMaster.UpdateItem(cam.PlayerId, change))
                        {
                            forceVisualRefresh = true;
                        }

                        itemsToRemove.Remove(enumerateItem);
                    }
                    else
                    {
                        var camItem = new DynamicDropDownItem(cam.PlayerId, 1000, cam.CameraName, OnMasterSelected, CamviewRibbonButtonImageIndex.Undefined);
                        camItem.CanBeSelected = isPlaying;
                        camItem.MarkAsSelected = isMarked;
                        itemsToAdd.Add(camItem);
                    }
                }
            }

            if (itemsToAdd.Count > 0 || itemsToRemove.Count > 0)
            {
                List<DynamicDropDownItem> sortedItems = new List<DynamicDropDownItem>(oldItems);
                foreach (var remove in itemsToRemove)
                    sortedItems.Remove(remove);
                foreach (var add in itemsToAdd)
                    sortedItems.Add(add);
                // Orders items by their camera's position in the tree's ordered controls.
                sortedItems.Sort(new DynamicDropdownComparer(aaTree.OrderedControls));

                btnDropdownSelectMaster.ApplyItems(sortedItems.ToArray());
            }
            else if (forceVisualRefresh)
                btnDropdownSelectMaster.RefreshVisuals();

            UpdateCommandLayout();
        }

        /// <summary>
        /// Picks the master from the requested id, else the current replayMaster, else the first
        /// selected camera that has a player. Only the chosen camera keeps a SynchronizationUpdated
        /// handler, and its id, or Guid.Empty when none is found, is written to every selected
        /// player.
        /// </summary>
        private void SetMaster(Guid masterId)
        {
            // use given masterId if possible
            CamControl realMaster = null;
            foreach (var cam in selectedCams)
            {
                // Removing the handler from every selected camera before adding it once to the
                // master leaves a selected master with a single subscription, even when it is
                // chosen again.
                cam.SynchronizationUpdated -= OnSynchronizationUpdated;
                if (cam.PlayerId == masterId)
                    realMaster = cam;
            }

            if (realMaster == null)
            {
                // try to keep current master
                if (replayMaster != null)
                    realMaster = replayMaster;
                else
                {
                    // take one with an qualeliaPlayer
                    foreach (var cam in selectedCams)
                    {
                        if (cam.QualeliaPlayer != null)
                        {
                            realMaster = cam;
                            break;
                        }
                    }
                }
            }
            // update the master id
            if (realMaster != null)
            {
                realMaster.SynchronizationUpdated += OnSynchronizationUpdated;
                masterId = realMaster.PlayerId;
            }
            else
                masterId = Guid.Empty;

            foreach (var cam in selectedCams)
            {
                if (cam.QualeliaPlayer != null)
                {
                    cam.QualeliaPlayer.SynchronizationMaster = masterId;
                }
            }
        }

        /// <summary>
        /// Senders that are not drop-down items, and items whose Tag is not a Guid, are ignored.
        /// </summary>
        public void OnMasterSelected(object sender, EventArgs e)
        {
            var item = sender as DynamicDropDownItem;

            if (item != null)
            {
                if(!(item.Tag is Guid))
                    return;
                SetMaster((Guid)item.Tag);
            }
        }
        #endregion

        #region inner class for dynamic dropdown sorting
        /// <summary>
        /// Sorts drop-down items by where their player id appears among the CamControls in the
        /// given controls. Ids not found go after found ones, and two ids not found compare equal.
        /// Example: cams [A, B, C] with items for C and A gives 2 - 0 = 2, so A comes first.
        /// </summary>
        private class DynamicDropdownComparer : Comparer<DynamicDropDownItem>
        {
            List<CamControl> cams;
            public DynamicDropdownComparer(List<Control> controls)
            {
                cams = new List<CamControl>();
                if (controls == null)
                    return;
                foreach (var c in controls)
                if (c as CamControl != null)
                        cams.Add((CamControl)c);
            }

            public override int Compare(DynamicDropDownItem x, DynamicDropDownItem y)
            {
                if (cams == null)
                    return 0;

                int posX = -1, posY = -1;
                // Stops as soon as both positions are found. Each Tag is cast to Guid, so an item
                // with another Tag type throws here.
                for (int i = 0; i < cams.Count && (posX == -1 || posY == -1); ++i)
                {
                    if ((Guid)x.Tag == cams[i].PlayerId)
                    {
                        posX = i;
                    }
                    if ((Guid)y.Tag == cams[i].PlayerId)
                    {
                        posY = i;
                    }
                }
                if (posX == posY)
                    return 0;

                if (posX == -1 || posY == -1)
                {
                    if (posX == -1)
                        return 1;
                    else
                        return -1;
                }
                else
                    return posX - posY;
            }
        }
        #endregion
    }
}
