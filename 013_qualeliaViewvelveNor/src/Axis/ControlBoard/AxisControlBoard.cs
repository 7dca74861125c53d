namespace qualelia.View.velveNor.Axis.ControlBoard
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Text;
	using qualelia.Logging;
	using qualelia.View.velveNor.Dialogs.DialogData;
	using qualelia.View.velveNor.Properties;
	using qualelia.View.Utility;

	/// <summary>
	/// This class serves as a central repository for axis control board devices (jog dial and keypad instances)
	/// and manages the association concerning which CamView gets which events from an Axis control board device.
	/// Also serves as entry point for a CamView (through its static CreateOrGet method) 
	/// and as the way to query or modify the action mapping
	    /// </summary>
	    internal class AxisControlBoard : IDisposable
		{
            #region STATICS
            /// <summary>
            /// string value to lookup the button-action defaults in the registry
            /// </summary>
            private const string AxisButtonDefaultConfigurationKeyName = "ACBDefaultConfig";

            /// <summary>
            /// The instance of this class <see cref="AxisControlBoard" /> - the singleton
            /// </summary>
            private static AxisControlBoard TheControlBoard;

            /// <summary>
            /// Action configurations per CamView is maintained here
            /// </summary>
            private Dictionary<CamView, AxisDeviceActionMapping> axisDeviceButtonEventsToViewMapping;

            /// <summary>
            /// The default control box action mapping
            /// </summary>
            private static AxisButtonActionConfigSetting defaultMapping;

            /// <summary>
            /// The jog dial device worker
            /// </summary>
            private AxisJogDialWorker jogdialWorker;

            /// <summary>
            /// The keypad device worker
            /// </summary>
            private AxisKeypadWorker keypadWorker;

            /// <summary>
            /// Lock object guarding the CamView mapping dictionary
            /// </summary>
            private object axisDeviceButtonEventsToViewMappingLock = new object();

            /// <summary>
            /// The handle of the main window of the current process
            /// </summary>
            private IntPtr processMainWindowHandle = IntPtr.Zero;

            /// <summary>
            /// Creates a new instance of <see cref="AxisControlBoard" /> if none exists, otherwise the existing instance is returned
            /// </summary>
            /// <param name="handlingControl">The handling control</param>
            /// <returns>An instance of <see cref="AxisControlBoard" /></returns>
            public static AxisControlBoard CreateOrGet(CamView handlingControl)
            {
                //// if our single instance is initialized, just reinit the handling control and return the instance
                if (TheControlBoard != null)
                {
                    // With an instance already present, only a mapping for this view is added, and
                    // only if it has none yet. The workers and the main window handle are kept as
                    // they were, so one set of devices serves every open view.
                    TheControlBoard.InitHandlerTarget(handlingControl);
                    return TheControlBoard;
                }

                // The first caller builds the instance. Its constructor creates the workers,
                // registers this view and captures the main window handle.
                TheControlBoard = new AxisControlBoard(handlingControl);
                return TheControlBoard;
            }

            /// <summary>
            /// Gets the instance
            /// </summary>
            /// <returns>When initialized, the instance; otherwise a null reference.</returns>
            public static AxisControlBoard Get()
            {
                return TheControlBoard;
            }

            /// <summary>
            /// static ctor
            /// </summary>
            static AxisControlBoard()
            {
                // Runs once, before the first instance exists. It loads the stored default
                // mapping. If nothing is stored or reading fails, defaultMapping stays null and
                // CheckMappingAndLoadDefault applies no default.
                AxisControlBoard.AxisDeviceActionMapping.LoadDefaultConfig(CamViewPlugin.Profiler);
            }
            #endregion STATICS

            #region METHODS
            #region Init
            /// <summary>
            /// Initialize action configuration dictionaries from control box device events
            /// </summary>
            /// <param name="handlingControl">The handling control</param>
            private AxisControlBoard(CamView handlingControl)
            {
                qualeliaLogger.DebugFormat("AxisControlBoard CONSTRUCTOR");

                axisDeviceButtonEventsToViewMapping = new Dictionary<CamView, AxisDeviceActionMapping>();
                this.InitWorkers(handlingControl);
                this.InitHandlerTarget(handlingControl);
                this.InitProcessWindowMainHandle();
            }

            /// <summary>
            /// Initializes controlboard device worker
            /// </summary>
            /// <param name="handlingControl">The handling control</param>
            private void InitWorkers(CamView handlingControl)
            {
                try
                {
                    jogdialWorker = new AxisJogDialWorker();
                    jogdialWorker.OnJogDialButtonUp += this.jogdialWorker_OnJogDialButtonUp;
                    jogdialWorker.OnJogMove += this.jogdialWorker_OnJogMove;
                    jogdialWorker.OnShuttleMove += this.jogdialWorker_OnShuttleMove;

                    keypadWorker = new AxisKeypadWorker();
                    keypadWorker.OnKeyPadButtonUp += this.keypadWorker_OnKeyPadButtonUp;

                    // A keypad access violation is reported on the view but does not stop set-up.
                    // The worker is kept and HasKeypad depends on its IsActivated.
                    if (keypadWorker.HasAccessViolation)
                    {
                        handlingControl.ReportError(qualelia.CaptureCAM.CamviewMessage.Message, Resources.AxisKeypadAccessViolation);
                    }
                }
                catch (Exception ex)
                {
                    // If creating the jog dial throws, the keypad worker is never created. Both
                    // HasKeypad and HasJogDial then report false when their worker is null.
                    qualeliaLogger.DebugFormat("AxisControlBoard InitWorkers: Failed to create workers: {0}", ex);
                }
            }

            /// <summary>
            /// Initializes an action data mapping for controlboard devices for a CamView.
            /// Only when a CamView does not yet have a mapping existing.
            /// </summary>
            /// <param name="handlingControl">The handling control</param>
            private void InitHandlerTarget(CamView handlingControl)
            {
                if (handlingControl != null)
                {
                    bool taken = false;
                    object lockobject = axisDeviceButtonEventsToViewMappingLock;
                    try
                    {
                        // Enter with a ref flag reports whether the lock was really taken. The
                        // finally block then releases it only in that case, even when Enter itself
                        // throws.
                        System.Threading.Monitor.Enter(lockobject, ref taken);
                        // A view that is registered again keeps its existing mapping and
                        // parameters; no second entry is created.
                        if (!axisDeviceButtonEventsToViewMapping.ContainsKey(handlingControl))
                        {
                            axisDeviceButtonEventsToViewMapping.Add(handlingControl, new AxisDeviceActionMapping(handlingControl));
                        }
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisControlBoard InitHandlerTarget: Failed to create mapping: {0}", ex);
                    }
                    finally
                    {
                        if (taken)
                        {
                            System.Threading.Monitor.Exit(lockobject);
                        }
                    }
                }
            }

            /// <summary>
            /// applies a mapping to a CamView instance
            /// </summary>
            /// <param name="handlingControl">The camview to load our config for</param>
            public void LoadMapping(CamView handlingControl)
            {
                if (handlingControl != null)
                {
                    try
                    {
                        AxisDeviceActionMapping mapping = this.QueryDeviceMapping(handlingControl);
                        if (mapping == null)
                        {
                            return;
                        }

                        mapping.LoadConfiguration(handlingControl);
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisControlBoard LoadMapping: error in loading the mapping for camview {0}: {1}", handlingControl.camViewId, ex);
                    }
                }
            }
            
            /// <summary>
            /// Check's the mapping status and applies the default configuration if that has not been loaded yet. It will always return true when a camview is passed as parameter (as long as there are any axis devices found)
            /// </summary>
            /// <param name="view">The camview to query</param>
            /// <param name="forceReload">specifies to reapply the configuration (for use in Test)</param>
            /// <returns>False if no camview as parameter is passed or there is not at least 1 axis device capable for the mapping scheme. Otherwise true.</returns>
            public bool CheckMappingAndLoadDefault(CamView view, bool forceReload = false)
            {
                // A null view or an unregistered view yields no mapping, so the result is false.
                AxisDeviceActionMapping mapping = QueryDeviceMapping(view);
                if (mapping == null)
                {
                    return false;
                }
                else if ((!mapping.MappingLoaded || forceReload) && defaultMapping != null)
                {
                    // load default mapping and apply it to our config object
                    qualeliaLogger.DebugFormat("Cloning axis configuration for view {0}", view.camViewId);
                    mapping.LoadConfiguration(view, defaultMapping);
                }

                return true;
            }

            /// <summary>
            /// Initializes the process window main handle.
            /// </summary>
            private void InitProcessWindowMainHandle()
            {
                try
                {
                    // MainWindowHandle is zero when the process has no visible main window. Focus
                    // handling then stays off for the life of this instance.
                    processMainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
                }
                catch (Exception ex)
                {
                    qualeliaLogger.DebugFormat("AxisControlBoard InitProcessWindowMainHandle: Failed to get the handle of the mainwindow for the current proces: {0}", ex);
                    processMainWindowHandle = IntPtr.Zero;
                }
            }
            #endregion Init

            #region EVENT INITIATIONS
            /// <summary>
            /// <b>ScheduleEvent</b> Schedules the handler for execution on the GuiThread of the passed window
            /// </summary>
            /// <param name="handlerTarget">The CamView who needs to handle the event</param>
            /// <param name="handler">Method to be executed</param>
            /// <param name="pars">Parameters for the method to be executed</param>
            private void ScheduleEvent(CamView handlerTarget, Delegate handler, params object[] pars)
            {
                try
                {
                    // BeginInvoke needs a created window handle. Views without one are skipped
                    // silently rather than throwing.
                    if ((handlerTarget != null) ? handlerTarget.IsHandleCreated : false)
                    {
                        // Focus is requested on the device thread before the handler is queued, so
                        // the window can come to the front even while the GUI thread is busy.
                        this.SetApplicationFocus();

                        // Parameters that implement IAxisButtonActionParameter are passed on as
                        // their ConfigSetting, and all other values unchanged. For example { p, 3
                        // } becomes { p.ConfigSetting, 3 }. A null pars leaves handlerpars null,
                        // which suits parameterless handlers.
                        object[] handlerpars = null;
                        if (pars != null)
                        {
                            handlerpars = new object[pars.Length];
                            for (int i = 0; i < pars.Length; i++)
                            {
                                IAxisButtonActionParameter parvalue = pars[i] as IAxisButtonActionParameter;
                                if (parvalue == null)
                                {
                                    handlerpars[i] = pars[i];
                                }
                                else
                                {
                                    handlerpars[i] = parvalue.ConfigSetting;
                                }
                            }
                        }

                        // The call only posts to the view's GUI thread and returns at once. The
                        // caller's lock is therefore not held while the handler runs, and a
                        // handler that waits on the device thread cannot block it.
                        handlerTarget.BeginInvoke(new Action<Delegate, object[]>(
                            (del, args) =>
                                {
                                    // Exceptions raised by the handler surface on the GUI thread,
                                    // where the outer catch cannot see them. They are logged here
                                    // so that one failing action does not stop the message loop.
                                    try
                                    {
                                        del.DynamicInvoke(args);
                                    }
                                    catch (Exception ex)
                                    {
                                        qualeliaLogger.DebugFormat("Exception occured while executing an Axis Controlboard handler: {0}", ex);
                                    }
                                }), new object[] { handler, handlerpars });
                    }
                }
                catch (Exception ex)
                {
                    qualeliaLogger.DebugFormat("AxisControlBoard ScheduleEvent, exception occured: {0}", ex);
                }
            }

            /// <summary>
            /// <b>HandleKeyUp</b> Schedules the action mapped to the released button for each CamView.
            /// </summary>
            /// <param name="buttondata">The buttondata for which the event is requested.</param>
            private void HandleKeyUp(IAxisButtonData buttondata)
            {
                bool taken = false;
                object lockobject = axisDeviceButtonEventsToViewMappingLock;
                try
                {
                    if (buttondata != null)
                    {
                        System.Threading.Monitor.Enter(lockobject, ref taken);
                        // Every registered view receives the same button press. Each runs the
                        // action from its own mapping, so one button can do different things in
                        // different views.
                        foreach (KeyValuePair<CamView, AxisDeviceActionMapping> map in axisDeviceButtonEventsToViewMapping)
                        {
                            AxisDeviceActionMapping deviceMap = map.Value;
                            CamView handlingControl = map.Key;

                            Dictionary<IAxisButtonData, AxisButtonActionData> buttonActionDict = null;
                            // The indexer returns null for a device other than jog dial or keypad.
                            // Such views are skipped without being logged.
                            if ((deviceMap != null) && ((buttonActionDict = deviceMap[buttondata.Device]) != null))
                            {
                                AxisButtonActionData action = null;
                                buttonActionDict.TryGetValue(buttondata, out action);
                                Action handler = null;
                                Delegate parhandler = null;

                                // A plain Handler takes precedence. The parameterized handler is
                                // used only when the action has no plain one.
                                if ((action != null) && ((handler = action.Handler) != null))
                                {
                                    ScheduleEvent(handlingControl, handler);
                                }
                                else if ((action != null) && ((parhandler = action.ParameterizedHandler) != null))
                                {
                                    // The parameters are looked up for this exact button, because
                                    // one action may be mapped to several buttons with different
                                    // parameters.
                                    ScheduleEvent(handlingControl, parhandler, action.GetPars(buttondata));
                                }
                                else
                                {
                                    // This is logged once per view that has no handler for the
                                    // button, so with three views one unmapped press can log three
                                    // times.
                                    qualeliaLogger.LogFormat(Level.Exception, "Unmapped Button for Axis device {1} found : <<{0}>>", buttondata.Caption, buttondata.DeviceDescription);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    qualeliaLogger.DebugFormat("AxisControlBoard HandleKeyUp, exception occured: {0}", ex);
                }
                finally
                {
                    if (taken)
                    {
                        System.Threading.Monitor.Exit(lockobject);
                    }
                }
            }

            /// <summary>
            /// Brings the process to foreground if our process is not the capturing process and it is the active window ...
            /// </summary>
            private void SetApplicationFocus()
            {
                try
                {
                    if (!this.ThisProcessCapturesKeyboard())
                    {
                        qualeliaLogger.DebugFormat("BRING OUR PROCESS TO FOREGROUND");

                        // Bring the window to foreground
                        SetForegroundWindow(processMainWindowHandle);

                        // if our process' window is minimized, restore it,
                        // otherwise just make sure it is visible
                        int nCmdShow = ((IsIconic(processMainWindowHandle))) ? SW_RESTORE : SW_SHOW;
                        qualeliaLogger.DebugFormat("SHOW WINDOW WITH nCmdShow {0}", nCmdShow);
                        ShowWindow(processMainWindowHandle, nCmdShow);
                    }
                }
                catch (Exception ex)
                {
                    qualeliaLogger.DebugFormat("AxisControlBoard SetApplicationFocus, exception occured: {0}", ex);
                }
            }

            /// <summary>
            /// Determines whether this process captures the keyboard.
            /// </summary>
            /// <returns>Whether this process is the active process - that captures the keyboard of the system</returns>
            private bool ThisProcessCapturesKeyboard()
            {
                // A zero handle means the main window could not be found. Reporting "captures"
                // makes SetApplicationFocus skip every window call that would need the handle.
                if (processMainWindowHandle == IntPtr.Zero)
                {
                    return true;
                }

                try
                {
                    GUITHREADINFO activeWindow = new GUITHREADINFO();
                    // GetGUIThreadInfo requires cbSize to be set to the structure size before the
                    // call.
                    activeWindow.cbSize = Marshal.SizeOf(typeof(GUITHREADINFO));

                    // fill the struct with the foreground thread id info
                    GetGUIThreadInfo(0, ref activeWindow);

                    // Only the main window counts. When another top-level window of this process
                    // is active, this returns false and focus is requested again.
                    return processMainWindowHandle == activeWindow.hwndActive;
                }
                catch (Exception ex)
                {
                    qualeliaLogger.DebugFormat("AxisControlBoard ThisProcessCapturesKeyboard, exception occured: {0}", ex);
                    // On failure the code assumes it already has the keyboard, so a broken query
                    // never pulls the window to the front.
                    return true;
                }
            }
            #endregion EVENT INITIATIONS

            #region JOGDIAL
            /// <summary>
            /// Handles JogDial's event
            /// </summary>
            /// <param name="button">The button that was clicked</param>
            private void jogdialWorker_OnJogDialButtonUp(JogDialButton button)
            {
                IAxisButtonData buttondata = AxisButtonDataFactory.GetButtonData(button);
                if (buttondata != null)
                {
                    HandleKeyUp(buttondata);
                }
            }

            /// <summary>
            /// Handles JogDial's shuttle change event
            /// </summary>
            /// <param name="direction">jogdial direction</param>
            /// <param name="state">direction state</param>
            private void jogdialWorker_OnShuttleMove(JogDialDirection direction, JogDialState state)
            {
                lock (axisDeviceButtonEventsToViewMappingLock)
                {
                    foreach (KeyValuePair<CamView, AxisDeviceActionMapping> map in axisDeviceButtonEventsToViewMapping)
                    {
                        CamView handlingControl = map.Key;
                        // The shuttle is not part of the per-view mapping. It always goes to
                        // ChangeSpeed on every registered view.
                        Action<JogDialDirection, JogDialState> handler = handlingControl.ChangeSpeed;
                        if (handler != null)
                        {
                            ScheduleEvent(
                            handlingControl, 
                            handler,
                            direction,
                            state);
                        }
                    }
                }
            }

            /// <summary>
            /// Handles JogDial's move event
            /// </summary>
            /// <param name="direction">jogdial direction</param>
            private void jogdialWorker_OnJogMove(JogDialDirection direction)
            {
                lock (axisDeviceButtonEventsToViewMappingLock)
                {
                    foreach (KeyValuePair<CamView, AxisDeviceActionMapping> map in axisDeviceButtonEventsToViewMapping)
                    {
                        CamView handlingControl = map.Key;
                        if (handlingControl != null)
                        {
                            Action handler = null;
                            // Only Left and Right move images. Any other direction leaves handler
                            // null, and nothing is scheduled.
                            switch (direction)
                            {
                                case JogDialDirection.Left:
                                    handler = handlingControl.PreviousImageHandler;
                                    break;
                                case JogDialDirection.Right:
                                    handler = handlingControl.NextImageHandler;
                                    break;
                            }

                            if (handler != null)
                            {
                                ScheduleEvent(handlingControl, handler);
                            }
                        }
                    }
                }
            }
            #endregion JOGDIAL

            #region KEYPAD
            /// <summary>
            /// Handles Keypads's event
            /// </summary>
            /// <param name="button">The button that was clicked</param>
            private void keypadWorker_OnKeyPadButtonUp(KeyPadButton button)
            {
                IAxisButtonData buttondata = AxisButtonDataFactory.GetButtonData(button);
                if (buttondata != null)
                {
                    HandleKeyUp(buttondata);
                }
            }

            /// <summary>
            /// Sets the backlight of the keypad.
            /// </summary>
            /// <param name="buttonIndex">Index of the keypad button.</param>
            /// <param name="turnOn">The backlight state (whether to turn it on or off)</param>
            public void SetKeypadBackLight(int buttonIndex, bool turnOn)
            {
                if (keypadWorker == null)
                {
                    return;
                }

                keypadWorker.SetBackLight(buttonIndex, turnOn);
            }
            #endregion KEYPAD

            #region DISPOSE
            /// <summary>
            /// Disposes CAM VIEW
            /// </summary>
            /// <param name="view">The view.</param>
            public void DisposeCamView(CamView view)
            {
                if (view != null)
                {
                    bool isDisposeOfControlBoardNeeded = true;
                    lock (axisDeviceButtonEventsToViewMappingLock)
                    {
                        if (axisDeviceButtonEventsToViewMapping != null)
                        {
                            AxisDeviceActionMapping mapping = null;
                            bool found = axisDeviceButtonEventsToViewMapping.TryGetValue(view, out mapping);
                            // The view's mapping is disposed before its entry is removed, which
                            // releases the parameter instances held by its factory.
                            if (mapping != null)
                            {
                                mapping.Dispose();
                            }

                            if (found)
                            {
                                axisDeviceButtonEventsToViewMapping.Remove(view);
                            }

                            // When the last view has been removed, the whole board is disposed and
                            // its workers are released. If the dictionary were null, the flag
                            // keeps its initial true and the board is disposed anyway.
                            isDisposeOfControlBoardNeeded = axisDeviceButtonEventsToViewMapping.Count <= 0;
                        }
                    }

                    if (isDisposeOfControlBoardNeeded)
                    {
                        Dispose();
                    }
                }
            }

            /// <summary>
            /// Disposes the axis control board
            /// </summary>
            public void Dispose()
            {
                qualeliaLogger.DebugFormat("AxisControlBoard DISPOSE");

                if (jogdialWorker != null)
                {
                    jogdialWorker.OnJogDialButtonUp -= this.jogdialWorker_OnJogDialButtonUp;
                    jogdialWorker.OnJogMove -= this.jogdialWorker_OnJogMove;
                    jogdialWorker.OnShuttleMove -= this.jogdialWorker_OnShuttleMove;

                    jogdialWorker.Dispose();
                    jogdialWorker = null;
                }

                if (keypadWorker != null)
                {
                    keypadWorker.OnKeyPadButtonUp -= this.keypadWorker_OnKeyPadButtonUp;
                    keypadWorker.Dispose();
                    keypadWorker = null;
                }

                // Clearing the singleton makes the next CreateOrGet build fresh workers.
                // defaultMapping is static and outlives this instance.
                TheControlBoard = null;

                GC.Collect();

                qualeliaLogger.DebugFormat("AxisControlBoard DISPOSED");
            }
            #endregion DISPOSE

            #region QUERIES
            /// <summary>
            /// Gets a value indicating whether this instance has a jog dial.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance has a jog dial; otherwise, <c>false</c>.
            /// </value>
            public bool HasJogDial
            {
                get
                {
                    return (jogdialWorker != null) && jogdialWorker.IsActivated;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this instance has a keypad.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance has a keypad; otherwise, <c>false</c>.
            /// </value>
            public bool HasKeypad
            {
                get
                {
                    return (keypadWorker != null) && keypadWorker.IsActivated;
                }
            }

            /// <summary>
            /// Gets the default config.
            /// </summary>
            /// <value>
            /// The default config.
            /// </value>
            public static AxisButtonActionConfigSetting DefaultConfig
            {
                get
                {
                    return defaultMapping;
                }
            }

            /// <summary>
            /// Gets the <see cref="AxisDeviceActionMapping" /> instance that provides the mapping of data for the calling userControl
            /// </summary>
            /// <param name="view">The CamView instance as the querying party</param>
            /// <returns>AN instance of <see cref="AxisDeviceActionMapping" /> or null when there is no <see cref="AxisControlBoard" /> instance.</returns>
            public static AxisDeviceActionMapping GetDeviceMapping(CamView view)
            {
                AxisDeviceActionMapping mapping = null;
                if ((TheControlBoard != null) && (view != null))
                {
                    mapping = TheControlBoard.QueryDeviceMapping(view);
                }

                return mapping;
            }

            /// <summary>
            /// Queries the axis device mapping for given camview instance.
            /// </summary>
            /// <param name="view">The camview instance for which a mapping is needed</param>
            /// <returns>The mapping or null</returns>
            private AxisDeviceActionMapping QueryDeviceMapping(CamView view)
            {
                AxisDeviceActionMapping mapping = null;
                if (view != null)
                {
                    lock (axisDeviceButtonEventsToViewMappingLock)
                    {
                        axisDeviceButtonEventsToViewMapping.TryGetValue(view, out mapping);
                    }
                }

                return mapping;
            }
            #endregion QUERIES

            #region UI Interop

            /// <summary>
            /// prepares for the configuration window to show for configuring the axis devices
            /// </summary>
            /// <param name="view">The view for whom this instance is queried</param>
            /// <returns>False when there is no view or no axis device; otherwise true.</returns>
            public bool PrepareForConfigurationWindowToShow(CamView view)
            {
                // At least one activated device is needed. A present but inactive worker does not
                // count.
                if ((view == null) || (!HasJogDial && !HasKeypad))
                {
                    return false;
                }

                return true;
            }

            public void ChangeVisibility(CamView view, AxisButtonMappableActions mappingType, bool isVisible)
            {
                try
                {
                    AxisDeviceActionMapping mapping = QueryDeviceMapping(view);
                    if (mapping != null)
                    {
                        mapping.ChangeVisibility(mappingType, isVisible);
                    }
                }
                catch (Exception ex)
                {
                    qualeliaLogger.DebugFormat("AxisControlBoard ChangeVisibility exception occured: {0}", ex);
                }
            }
            #endregion UI Interop
            #endregion METHODS

            #region INNER CLASS
            /// <summary>
            /// Provides an action configuration mapping which is used to respond to axis controlboard device events
            /// </summary>
            public class AxisDeviceActionMapping : IDisposable
            {
                /// <summary>
                /// The CamView that may act upon an axis keypad/jogdial event
                /// </summary>
                private CamView camview;

                /// <summary>
                /// Provides accessor to all button/action possibilities
                /// </summary>
                private AxisButtonActionDataFactory buttonActionsFactory;

                /// <summary>
                /// List of available actions which may be associated with a certain button
                /// </summary>
                private List<AxisButtonActionKey> actionKeys;

                /// <summary>
                /// Value indicating whether to use the numeric predefinitions available (through the keypad)
                /// </summary>
                private bool useNumericPredefinedConfigs;

                /// <summary>
                /// Gets a list of items that contains the possible button - action associations
                /// </summary>
                /// <value>Collection of action items</value>
                public List<AxisButtonActionKey> ActionKeys
                {
                    get
                    {
                        if (this.actionKeys == null)
                        {
                            // The list is built once and cached. Without a factory it is an empty
                            // list that is never refreshed.
                            this.actionKeys = this.buttonActionsFactory != null ? this.buttonActionsFactory.GetKeyCollection() : new List<AxisButtonActionKey>();
                        }

                        return this.actionKeys;
                    }
                }

                /// <summary>
                /// Gets the jogdial button and its action mapping
                /// </summary>
                /// <value>
                /// The jogdial button action mapping.
                /// </value>
                public Dictionary<IAxisButtonData, AxisButtonActionData> JogDialButtonActionMapping
                {
                    get
                    {
                        return this.jogDialButtonMapping;
                    }
                }

                /// <summary>
                /// Gets the keypad button and its action mapping
                /// </summary>
                /// <value>
                /// The keypad button action mapping.
                /// </value>
                public Dictionary<IAxisButtonData, AxisButtonActionData> KeypadButtonActionMapping
                {
                    get
                    {
                        return this.keypadButtonMapping;
                    }
                }

                /// <summary>
                /// Gets a value indicating whether Numeric keypad-pad predefinitions are used or not.
                /// </summary>
                /// <value>
                ///   <c>true</c> if [use numeric predefined configs]; otherwise, <c>false</c>.
                /// </value>
                public bool UseNumericPredefinedConfigs
                {
                    get
                    {
                        return this.useNumericPredefinedConfigs;
                    }
                }

                public bool MappingLoaded
                {
                    get;
                    private set;
                }

                /// <summary>
                /// The jog dial deviceInfo action configuration
                /// </summary>
                private Dictionary<IAxisButtonData, AxisButtonActionData> jogDialButtonMapping = new Dictionary<IAxisButtonData, AxisButtonActionData>();

                /// <summary>
                /// The keypad deviceInfo action configuration
                /// </summary>
                private Dictionary<IAxisButtonData, AxisButtonActionData> keypadButtonMapping = new Dictionary<IAxisButtonData, AxisButtonActionData>();

                /// <summary>
                /// A null view leaves the factory null. Every method that needs the factory then
                /// does nothing or returns null.
                /// </summary>
                public AxisDeviceActionMapping(CamView view)
                {
                    this.camview = view;
                    this.MappingLoaded = false;

                    if (view != null)
                    {
                        this.buttonActionsFactory = new AxisButtonActionDataFactory(view);
                    }
                    else
                    {
                        qualeliaLogger.Log(Level.Exception, "NULL referenced CamView passed to AxisDeviceActionMapping");
                    }
                }

                /// <summary>
                /// Sets up the action mapping configuration from the passed configuration
                /// </summary>
                /// <param name="jogdialConfig">Jog Dial deviceInfo action configuration</param>
                /// <param name="keypadConfig">Keypad deviceInfo action configuration</param>
                /// <param name="view">CamView to apply</param>
                /// <param name="bUseNumericPredefinedConfigs">Value indicating whether we must use the predefined numerical keypad-pad configurations</param>
                /// <param name="parameters">Parameters for parameterized Actions</param>
                /// <param name="bApplyAsDefault">whether to save as default configuration</param>
                public void ApplyConfig(IList<AxisButtonMappingData> jogdialConfig, IList<AxisButtonMappingData> keypadConfig, CamView view, bool bUseNumericPredefinedConfigs, Dictionary<IAxisButtonData, IAxisButtonActionParameter[]> parameters, bool bApplyAsDefault)
                {
                    try
                    {
                        // The flag must be set first, because ApplyConfig(list, ...) reads it to
                        // filter numeric keypad actions.
                        useNumericPredefinedConfigs = bUseNumericPredefinedConfigs;
                        ApplyConfig(jogdialConfig, jogDialButtonMapping, parameters);
                        ApplyConfig(keypadConfig, keypadButtonMapping, parameters);
                        // The predefined numeric actions run after the keypad list, so they
                        // override what the user chose for pads 0 to 11.
                        ApplyNumericPredefinedMapping();
                        // Settings are written last, so they reflect the final mapping including
                        // the numeric predefinitions.
                        ApplyConfigToSettings(view, bApplyAsDefault);
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisDeviceActionMapping ApplyConfig: exception occured; {0}", ex);
                    }
                }

                /// <summary>
                /// Applies the configuration.
                /// </summary>
                /// <param name="configdata">The config.</param>
                /// <param name="mappings">The mappings.</param>
                /// <param name="parameters">The parameters.</param>
                private void ApplyConfig(IList<AxisButtonMappingData> configdata, Dictionary<IAxisButtonData, AxisButtonActionData> mappings, Dictionary<IAxisButtonData, IAxisButtonActionParameter[]> parameters)
                {
                    if ((configdata == null) || (mappings == null))
                    {
                        return;
                    }

                    // A non-null list replaces the mapping completely. A null list returns before
                    // this point and leaves the previous mapping untouched.
                    mappings.Clear();
                    foreach (AxisButtonMappingData mapping in configdata)
                    {
                        if ((mapping != null) && (this.buttonActionsFactory != null))
                        {
                            AxisButtonActionData action = this.buttonActionsFactory[mapping];
                            if (action == null)
                            {
                                // Unknown actions fall back to NoneActionData so that every listed
                                // button still gets an entry.
                                action = AxisButtonActionData.NoneActionData;
                            }

                            // With numeric predefinitions off, numeric keypad actions are replaced
                            // by their cached action, or by None if there is none.
                            if (!this.useNumericPredefinedConfigs && AxisButtonActionDataFactory.IsNumericKeypadAction(action))
                            {
                                action = action.CachedAction ?? AxisButtonActionData.NoneActionData;
                            }

                            // The first entry for a button wins. Later duplicates are ignored, and
                            // their parameters are neither activated nor stored.
                            if (!mappings.ContainsKey(mapping.ButtonData))
                            {
                                mappings.Add(mapping.ButtonData, action);
                                IAxisButtonActionParameter[] pars = null;
                                if ((parameters != null) && parameters.TryGetValue(mapping.ButtonData, out pars))
                                {
                                    if (pars != null)
                                    {
                                        foreach (IAxisButtonActionParameter valuepar in pars)
                                        {
                                            if (valuepar != null)
                                            {
                                                valuepar.Activate();
                                            }
                                        }
                                    }

                                    // Parameters are stored in the factory under the action key id
                                    // and the button, not on the mapping entry.
                                    this.SetPars(action.ActionKey.KeyId, mapping.ButtonData, pars);
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Applies the current config to the settings.
                /// </summary>
                /// <param name="view">The view instance.</param>
                /// <param name="bApplyAsDefault">specifies whether to save as default</param>
                private void ApplyConfigToSettings(CamView view, bool bApplyAsDefault)
                {
                    if (view != null)
                    {
                        if (view.Settings != null)
                        {
                            // The keys are rebuilt through AxisButtonDataFactory.CreateOrGet from
                            // device and value. Dictionary.Add throws on a repeated key, and
                            // ApplyConfig's catch logs that.
                            Dictionary<IAxisButtonData, AxisButtonActionData> defaults = new Dictionary<IAxisButtonData, AxisButtonActionData>();
                            ApplyConfigToSettings(jogDialButtonMapping, defaults);
                            ApplyConfigToSettings(keypadButtonMapping, defaults);
                            view.Settings.SetAxisButtonsConfig(defaults, useNumericPredefinedConfigs, view.Provider);

                            if (bApplyAsDefault)
                            {
                                // The default becomes the view's own settings object, shared by
                                // reference through the static field, and is then written to the
                                // profile.
                                defaultMapping = view.Settings.AxisButtonActionConfigSetting;
                                Profiler p = CamViewPlugin.Profiler;
                                this.SaveDefaultConfig(p);
                            }
                        }
                    }
                }

                private void ApplyConfigToSettings(Dictionary<IAxisButtonData, AxisButtonActionData> mappings, Dictionary<IAxisButtonData, AxisButtonActionData> target)
                {
                    if (mappings == null)
                    {
                        return;
                    }

                    foreach (KeyValuePair<IAxisButtonData, AxisButtonActionData> map in mappings)
                    {
                        IAxisButtonData mappingdata = AxisButtonDataFactory.CreateOrGet(map.Key.Device, map.Key.ButtonValue);
                        target.Add(mappingdata, map.Value);
                    }
                }

                /// <summary>
                /// Saves the default config to registry (as serialized).
                /// </summary>
                /// <param name="p">the profiler to save/load registry profile</param>
                private void SaveDefaultConfig(Profiler p)
                {
                    if ((p == null) || (defaultMapping == null))
                    {
                        return;
                    }

                    MemoryStream ms = null;
                    try
                    {
                        byte[] data = null;
                        ms = new MemoryStream();
                        var serializer = new BinaryFormatter();
                        serializer.Serialize(ms, defaultMapping);
                        ms.Seek(0, SeekOrigin.Begin);

                        // The serialized length is cast to int. An empty stream writes nothing and
                        // keeps any stored value.
                        int msLength = (int)ms.Length;
                        if (msLength > 0)
                        {
                            data = new byte[msLength];
                            ms.Read(data, 0, msLength);

                            p.WriteProfileObject(AxisButtonDefaultConfigurationKeyName, data);
                        }
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.Log(ex, "Exception in AxisDeviceActionMapping.SaveDefaultConfig to registry");
                    }
                    finally
                    {
                        if (ms != null)
                        {
                            ms.Dispose();
                        }
                    }
                }

                /// <summary>
                /// Loads the default config.
                /// </summary>
                /// <param name="p">the profiler to save/load registry profile</param>
                public static void LoadDefaultConfig(Profiler p)
                {
                    // The binder limits deserialization to the types IsAllowed accepts. Any other
                    // type stops loading with a SerializationException, which the catch below
                    // logs.
                    var deserializer = new BinaryFormatter { Binder = new DefaultConfigBinder() };
                    MemoryStream ms = null;

                    try
                    {
                        // A missing entry, or one that is not a byte array, returns quietly with
                        // no default.
                        byte[] data = p.ReadProfileObject(AxisButtonDefaultConfigurationKeyName, null) as byte[];
                        if (data == null)
                        {
                            return;
                        }

                        ms = new MemoryStream(data);
                        ms.Seek(0, SeekOrigin.Begin);
                        defaultMapping = deserializer.Deserialize(ms) as AxisButtonActionConfigSetting;
                        if (defaultMapping == null)
                        {
                            // Data of the wrong type leaves defaultMapping null. The throw only
                            // routes this case to the log.
                            throw new Exception("Unable to deserialize Axis Controlboard Default Configuration from registry.");
                        }
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.Log(ex, "Exception in AxisDeviceActionMapping.LoadDefaultConfig from registry");
                    }
                    finally
                    {
                        if (ms != null)
                        {
                            ms.Dispose();
                        }
                    }
                }

                /// <summary>
                /// Limits the types that may be read back from the stored default configuration
                /// </summary>
                private sealed class DefaultConfigBinder : SerializationBinder
                {
                    public override Type BindToType(string assemblyName, string typeName)
                    {
                        Assembly ownAssembly = typeof(AxisControlBoard).Assembly;
                        // The own assembly is matched by full name so it is not loaded again. Any
                        // other name is loaded before its type is checked.
                        Assembly assembly = (assemblyName == ownAssembly.FullName) ? ownAssembly : Assembly.Load(assemblyName);
                        Type type = assembly.GetType(typeName, false);
                        if ((type == null) || !IsAllowed(type))
                        {
                            throw new SerializationException("Type not allowed in Axis Controlboard Default Configuration: " + typeName);
                        }

                        return type;
                    }

                    /// <summary>
                    /// Arrays are judged by their element type. Types from this assembly,
                    /// primitives, enums and the listed value types pass. Generic types pass only
                    /// for List, Dictionary, KeyValuePair, or a core-library type whose name ends
                    /// in EqualityComparer`1, which dictionaries serialize with themselves. All
                    /// type arguments must pass in turn: Dictionary&lt;int, string&gt; passes,
                    /// List&lt;object&gt; does not.
                    /// </summary>
                    private static bool IsAllowed(Type type)
                    {
                        if (type.IsArray)
                        {
                            return IsAllowed(type.GetElementType());
                        }

                        if ((type.Assembly == typeof(AxisControlBoard).Assembly) || type.IsPrimitive || type.IsEnum || (type == typeof(string)) || (type == typeof(decimal)) || (type == typeof(DateTime)) || (type == typeof(TimeSpan)) || (type == typeof(Guid)))
                        {
                            return true;
                        }

                        if (!type.IsGenericType)
                        {
                            return false;
                        }

                        Type definition = type.GetGenericTypeDefinition();
                        bool knownDefinition = (definition == typeof(List<>)) || (definition == typeof(Dictionary<,>)) || (definition == typeof(KeyValuePair<,>))
                            || ((definition.Assembly == typeof(object).Assembly) && definition.Name.EndsWith("EqualityComparer`1", StringComparison.Ordinal));
                        if (!knownDefinition)
                        {
                            return false;
                        }

                        foreach (Type argument in type.GetGenericArguments())
                        {
                            if (!IsAllowed(argument))
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                }

                /// <summary>
                /// Will apply the predefined mapping of Numeric-only keypad-pad numbers
                /// Only if UseNumericPredefinedConfigs is set to true, nothing is done otherwise
                /// </summary>
                private void ApplyNumericPredefinedMapping()
                {
                    if (!this.useNumericPredefinedConfigs || (this.buttonActionsFactory == null))
                    {
                        return;
                    }

                    // Pads 0 to 11 inclusive, which is twelve keypad buttons.
                    int firstpad = 0;
                    int lastpad = 11;
                    if (keypadButtonMapping == null)
                    {
                        keypadButtonMapping = new Dictionary<IAxisButtonData, AxisButtonActionData>();
                    }

                    for (int i = firstpad; i <= lastpad; i++)
                    {
                        IAxisButtonData button = AxisButtonDataFactory.CreateOrGet(AxisDevices.Keypad, i);
                        if (button != null)
                        {
                            AxisButtonActionData action;
                            if (keypadButtonMapping.TryGetValue(button, out action))
                            {
                                // The current action is handed to the factory, which returns the
                                // action to store. Pads without an entry get one built from null.
                                keypadButtonMapping[button] = this.buttonActionsFactory.ApplyNumericPredefinedAction(AxisDevices.Keypad, i, action);
                            }
                            else
                            {
                                keypadButtonMapping.Add(button, this.buttonActionsFactory.ApplyNumericPredefinedAction(AxisDevices.Keypad, i, null));
                            }
                        }
                    }
                }

                /// <summary>
                /// Loads the configuration.
                /// </summary>
                /// <param name="view">the camview that needs this configuration</param>
                /// <param name="setting">The configuration.</param>
                public void LoadConfiguration(CamView view, AxisButtonActionConfigSetting setting)
                {
                    if ((view != null) && (setting != null))
                    {
                        this.useNumericPredefinedConfigs = setting.UseNumericPredefinitions;
                        if (setting.ContainsKeypadConfig)
                        {
                            this.CloneConfig(
                                setting.KeyPadSettings,
                                keypadButtonMapping,
                                view,
                                        (pars, action, button, ownerView) =>
                                        {
                                            //// apply pars
                                            ApplyParsFromSettings(pars, action, button, ownerView);
                                        });
                        }

                        if (setting.ContainsJogDialConfig)
                        {
                            this.CloneConfig(
                                setting.JogDialSettings,
                                jogDialButtonMapping,
                                view,
                                        (pars, action, button, ownerView) =>
                                        {
                                            //// apply pars
                                            ApplyParsFromSettings(pars, action, button, ownerView);
                                        });
                        }

                        // This is set even when cloning stopped early, so a partly filled mapping
                        // is not overwritten by the default later.
                        this.MappingLoaded = true;

                        // to make sure the camview settings are OK - needed for the tests
                        try
                        {
                            // The loaded mapping is written back to the view's settings but not
                            // saved as the default.
                            ApplyConfigToSettings(view, false);
                        }
                        catch (Exception ex)
                        {
                            qualeliaLogger.DebugFormat("AxisDeviceActionMapping LoadConfiguration: applying configuration to settings (xml) failed: {0}", ex);
                        }
                    }
                }

                public void CloneConfig(
                    List<AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton> source,
                    Dictionary<IAxisButtonData, AxisButtonActionData> target,
                    CamView view,
                    Action<IAxisButtonActionParameterValue[], AxisButtonActionData, IAxisButtonData, CamView> parhandler)
                {
                    if ((source == null) || (target == null) || (this.buttonActionsFactory == null))
                    {
                        return;
                    }

                    try
                    {
                        target.Clear();
                        foreach (AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton info in source)
                        {
                            if (info != null)
                            {
                                AxisButtonActionData action = this.buttonActionsFactory[info.ActionKeyId];
                                // View-specific actions are not carried over from a shared default
                                // and become None for this view.
                                if ((action == null) || action.IsViewSpecific)
                                {
                                    action = AxisButtonActionData.NoneActionData;
                                }

                                IAxisButtonData button = AxisButtonDataFactory.CreateOrGet(info.DeviceInfo, info.ButtonIndex);
                                if (button != null)
                                {
                                    IAxisButtonActionParameterValue[] pars = info.GetPars();
                                    // The parameter handler runs only for a non-empty array, so
                                    // buttons without parameters keep whatever their action holds.
                                    if ((parhandler != null) && (pars != null) && (pars.Length != 0))
                                    {
                                        parhandler(pars, action, button, view);
                                    }

                                    // A repeated button makes Add throw. The catch then ends
                                    // cloning, and the entries added so far stay.
                                    target.Add(button, action);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisDeviceActionMapping CloneConfig failed: {0}", ex);
                    }
                }

                /// <summary>
                /// Applies the pars from settings.
                /// </summary>
                /// <param name="pars">The pars.</param>
                /// <param name="action">The action.</param>
                /// <param name="button">The button.</param>
                /// <param name="view">The camview instance.</param>
                private void ApplyParsFromSettings(IAxisButtonActionParameterValue[] pars, AxisButtonActionData action, IAxisButtonData button, CamView view)
                {
                    if ((pars != null) && (action != null) && (button != null))
                    {
                        IAxisButtonActionParameter[] newpars = CreatePars(pars, action, view);
                        action.SetPars(button, newpars);
                    }
                }

                /// <summary>
                /// Loads the configuration.
                /// </summary>
                /// <param name="view">the camview instance that asks for this config</param>
                public void LoadConfiguration(CamView view)
                {
                    try
                    {
                        // Both maps are emptied first. Without settings or a config they stay
                        // empty and MappingLoaded keeps its old value.
                        this.jogDialButtonMapping.Clear();
                        this.keypadButtonMapping.Clear();
                        if ((view != null) && (view.Settings != null) && (this.buttonActionsFactory != null))
                        {
                            AxisButtonActionConfigSetting config = view.Settings.AxisButtonActionConfigSetting;
                            if (config != null)
                            {
                                this.useNumericPredefinedConfigs = config.UseNumericPredefinitions;
                                foreach (AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton info in config)
                                {
                                    if (info != null)
                                    {
                                        AxisButtonActionData action = this.buttonActionsFactory[info.ActionKeyId];
                                        if (action == null)
                                        {
                                            action = AxisButtonActionData.NoneActionData;
                                        }

                                        IAxisButtonData button = AxisButtonDataFactory.CreateOrGet(info.DeviceInfo, info.ButtonIndex);
                                        if (button != null)
                                        {
                                            if (info.ParValues != null)
                                            {
                                                IAxisButtonActionParameter[] pars = new IAxisButtonActionParameter[info.ParValues.Length];
                                                for (int i = 0; i < pars.Length; i++)
                                                {
                                                    pars[i] = this.buttonActionsFactory.CreateAxisButtonActionParameter(info.ParValues[i], action, i, view);
                                                }

                                                action.SetPars(button, pars);
                                            }

                                            // The first entry per button wins, and entries for
                                            // other devices are ignored. Parameters were already
                                            // set on the action before this check.
                                            switch (info.DeviceInfo)
                                            {
                                                case AxisDevices.JogDial:
                                                    if (this.jogDialButtonMapping.ContainsKey(button))
                                                    {
                                                        break;
                                                    }

                                                    this.jogDialButtonMapping.Add(button, action);
                                                    break;

                                                case AxisDevices.Keypad:
                                                    if (!this.keypadButtonMapping.ContainsKey(button))
                                                    {
                                                        this.keypadButtonMapping.Add(button, action);
                                                    }

                                                    break;
                                            }
                                        }
                                    }
                                }

                                // Predefinitions are applied after loading, so pads 0 to 11 follow
                                // them when the flag is on.
                                this.ApplyNumericPredefinedMapping();
                                // This is reached only when the view had a stored config.
                                // Otherwise CheckMappingAndLoadDefault may still apply the
                                // default.
                                this.MappingLoaded = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisDeviceActionMapping LoadConfiguration(CamView) failed: {0}", ex);
                    }
                }

                /// <summary>
                /// Sets the pars.
                /// </summary>
                /// <param name="keyId">The key id.</param>
                /// <param name="buttondata">The buttondata.</param>
                /// <param name="pars">The pars.</param>
                private void SetPars(int keyId, IAxisButtonData buttondata, params IAxisButtonActionParameter[] pars)
                {
                    if (this.buttonActionsFactory != null)
                    {
                        this.buttonActionsFactory.SetPars(keyId, buttondata, pars);
                    }
                }

                /// <summary>
                /// Cleans the pars.
                /// </summary>
                /// <param name="keyId">The key id.</param>
                /// <param name="buttondata">The buttondata.</param>
                public void CleanPars(int keyId, IAxisButtonData buttondata)
                {
                    try
                    {
                        if (this.buttonActionsFactory != null)
                        {
                            this.buttonActionsFactory.CleanPars(keyId, buttondata);
                        }
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisDeviceActionMapping CleanPars failed: {0}", ex);
                    }
                }

                /// <summary>
                /// gets the reference to the action collection keyed on user selectable actions
                /// </summary>
                /// <param name="deviceInfo">device id, identifying which controller device it is</param>
                /// <returns>A dictionary object of IAxisButtonData and the Action associated with it</returns>
                public Dictionary<IAxisButtonData, AxisButtonActionData> this[AxisDevices deviceInfo]
                {
                    get
                    {
                        switch (deviceInfo)
                        {
                            case AxisDevices.JogDial:
                                return this.jogDialButtonMapping;
                            case AxisDevices.Keypad:
                                return this.keypadButtonMapping;
                            default:
                                return null;
                        }
                    }
                }

                /// <summary>
                /// Gets an action via the action's key
                /// note; the instance this information is retrieved from is the preset
                /// instance that will never be altered (except for viewinks which are a bit special)
                /// </summary>
                /// <param name="keyId">key to identify the action (needed when you do not want to change the preset instances)</param>
                /// <returns>An instance of action if it exists and is cached ; otherwise null</returns>
                public AxisButtonActionData GetActionFromKey(int keyId)
                {
                    try
                    {
                        if (this.buttonActionsFactory == null)
                        {
                            return null;
                        }

                        return this.buttonActionsFactory[keyId];
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisDeviceActionMapping CleanPars failed: {0}", ex);
                        return AxisButtonActionData.NoneActionData;
                    }
                }

                /// <summary>
                /// Creates the pars.
                /// </summary>
                /// <param name="pars">The pars.</param>
                /// <param name="action">The action.</param>
                /// <param name="view">The view.</param>
                /// <returns>An array of action parameters</returns>
                public IAxisButtonActionParameter[] CreatePars(IAxisButtonActionParameterValue[] pars, AxisButtonActionData action, CamView view)
                {
                    try
                    {
                        if (this.buttonActionsFactory == null)
                        {
                            return null;
                        }

                        // A null pars throws here, and the catch then returns null.
                        IAxisButtonActionParameter[] localPars = new IAxisButtonActionParameter[pars.Length];
                        for (int i = 0; i < pars.Length; i++)
                        {
                            localPars[i] = this.buttonActionsFactory.CreateAxisButtonActionParameter(pars[i], action, i, view);
                        }

                        return localPars;
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisDeviceActionMapping CreatePars failed: {0}", ex);
                        return null;
                    }
                }

                public void ChangeVisibility(AxisButtonMappableActions mappingType, bool isVisible)
                {
                    try
                    {
                        if (this.buttonActionsFactory == null)
                        {
                            return;
                        }

                        this.buttonActionsFactory.ChangeVisibility(mappingType, isVisible);
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisDeviceActionMapping ChangeVisibility failed: {0}", ex);
                    }
                }

                /// <summary>
                /// Disposes all (disposable) instances that are being used as configuration parameters
                /// </summary>
                public void Dispose()
                {
                    if (this.buttonActionsFactory != null)
                    {
                        this.buttonActionsFactory.Dispose();
                    }
                }

                public override string ToString()
                {
                    // Builds a text dump of both mappings for diagnostics.
                    StringBuilder sbDump = new StringBuilder("useNumericPredefinedConfigs = ");
                    sbDump.Append(this.useNumericPredefinedConfigs);
                    sbDump.AppendLine();

                    this.DumpButtonData(keypadButtonMapping, "KEYPAD CONFIG", sbDump);
                    this.DumpButtonData(jogDialButtonMapping, "JOGDIAL CONFIG", sbDump);

                    return sbDump.ToString();
                }

                /// <summary>
                /// Dumps the dictionary content to a ToString override string
                /// </summary>
                /// <param name="mappingdata">The mapping data.</param>
                /// <param name="deviceInfo">The device's information.</param>
                /// <param name="sbDump">The sb dump.</param>
                private void DumpButtonData(Dictionary<IAxisButtonData, AxisButtonActionData> mappingdata, string deviceInfo, StringBuilder sbDump)
                {
                    try
                    {
                        if (mappingdata == null)
                        {
                            return;
                        }

                        sbDump.AppendLine(deviceInfo);
                        sbDump.AppendLine("===================");

                        foreach (var map in mappingdata)
                        {
                            var button = map.Key;
                            var action = map.Value;
                            if (button != null)
                            {
                                sbDump.Append("ButtonData: value = ");
                                sbDump.Append(button.ButtonValue);
                                sbDump.Append(", caption = ");
                                sbDump.Append(button.Caption);
                            }
                            else
                            {
                                sbDump.Append("NO BUTTON DATA");
                            }

                            if ((action != null) && (action.ActionKey != null))
                            {
                                sbDump.Append(" | actiondata: action = ");
                                sbDump.Append(action.ActionKey.ActionValue);
                            }
                            else
                            {
                                sbDump.Append(" | NO ACTION DATA");
                            }

                            var pars = action.GetPars(button);
                            if (pars != null)
                            {
                                sbDump.AppendLine();
                                sbDump.AppendLine("\tPARAMETERS");
                                sbDump.AppendLine("\t********************");

                                for (int i = 0; i < pars.Length; i++)
                                {
                                    var par = pars[i];
                                    if (par == null)
                                    {
                                        sbDump.AppendLine("PARAMETER IS NULL");
                                    }
                                    else
                                    {
                                        string configHash = string.Empty;
                                        string typeString = string.Empty;
                                        if (par.ConfigSetting != null)
                                        {
                                            // The hash is written in hexadecimal so dumps can show
                                            // which parameters share one config object.
                                            configHash = par.ConfigSetting.GetHashCode().ToString("X");
                                            typeString = par.ConfigSetting.GetType().ToString();
                                        }

                                        sbDump.Append("partype: ");
                                        sbDump.Append(par.ParType);
                                        sbDump.Append(", ConfigSettingString: <<");
                                        sbDump.Append(par.ConfigSettingString);
                                        sbDump.Append(">>, configObjectHash: <<");
                                        sbDump.Append(configHash);
                                        sbDump.Append(">>, configObjectType: ");
                                        sbDump.AppendLine(typeString);
                                    }
                                }
                            }
                            else
                            {
                                sbDump.AppendLine(" | NO PARAMETERS");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        qualeliaLogger.DebugFormat("AxisDeviceActionMapping DumpButtonData failed: {0}", ex);
                    }
                }
            }
            #endregion INNER CLASS

            #region PINVOKE
            /// <summary>
            /// ShowWindow command that restores a minimized window
            /// </summary>
            private const int SW_RESTORE = 9;

            /// <summary>
            /// ShowWindow command that shows a window
            /// </summary>
            private const int SW_SHOW = 5;

            /// <summary>
            /// rect Struct
            /// </summary>
            internal struct Rect
            {
                public int Left, Top, Right, Bottom;
            }

            /// <summary>
            /// GuiThreadInfo Struct
            /// </summary>
            internal struct GUITHREADINFO
            {
                public int cbSize;
                public uint flags;
                public IntPtr hwndActive;
                public IntPtr hwndFocus;
                public IntPtr hwndCapture;
                public IntPtr hwndMenuOwner;
                public IntPtr hwndMoveSize;
                public IntPtr hwndCaret;
                public Rect rectCaret;
            }

            /// <summary>
            /// Gets the GUI thread info for the foreground thread.
            /// </summary>
            /// <param name="idThread">The unique Id of the thread that is to be polled</param>
            /// <param name="lpgui">the object that is to be filled with info</param>
            /// <returns>True if succes otherwise false</returns>
            [DllImport("user32.dll")]
            private static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);

            /// <summary>
            /// Will bring the window matching the passed handle to foreground
            /// </summary>
            /// <param name="hWnd">The window handle to bring to foreground</param>
            /// <returns>True if succes otherwise false</returns>
            [DllImport("user32.dll")]
            private static extern IntPtr SetForegroundWindow(IntPtr hWnd);

            /// <summary>
            /// Whether Window is minimized
            /// </summary>
            /// <param name="hWnd">window to query</param>
            /// <returns>True if window is minimized or iconized</returns>
            [DllImport("user32.dll")]
            private static extern bool IsIconic(IntPtr hWnd);

            /// <summary>
            /// Shows a window
            /// </summary>
            /// <param name="hWnd">Window to display</param>
            /// <param name="nCmdShow">the way it is displayed</param>
            /// <returns>True if succes otherwise false</returns>
            [DllImport("user32.dll")]
            private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
            #endregion PINVOKE
        }
}
