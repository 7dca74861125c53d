/*
 * Builds and owns the list of actions that can be assigned to axis controller buttons, binding
 * most entries to a handler on a CamView, and answers lookups against that list. The constructor
 * fills two arrays. The first is a general list in which each group parent is followed by the
 * entries that reference it. The second holds twelve numeric keypad entries created in a loop. The
 * indexers search the general list by mapping or by key id, and SetPars, CleanPars and
 * ChangeVisibility all go through the key-id indexer. ApplyNumericPredefinedAction swaps in a
 * numeric entry for keypad buttons, and Dispose releases the entries of both arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Logging;
using qualelia.View.velveNor.Axis.ControlBoard;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    /// <summary>
    /// Contains the single button action data, transforms from a action key/delegate map to a list of AxisButtonActionDatas
    /// and offers some getter methods
    /// </summary>
    internal class AxisButtonActionDataFactory : IDisposable
    {
        /// <summary>
        /// Passed as the third constructor argument of the layout, signal-write and scenario
        /// entries below; being public, code outside the class can use the same strings.
        /// </summary>
        public const string SwitchLayoutActionName = "SwitchLayoutAction";
        public const string SetValueActionName = "SetValueAction";
        public const string SwitchScenarioLayoutActionName = "SwitchScenarioLayoutAction";

        /// <summary>
        /// General action list in declaration order; stays null when there is no handler target or
        /// construction fails early, so every reader checks it for null.
        /// </summary>
        private AxisButtonActionData[] actions;
        /// <summary>
        /// Numeric keypad entries, where index i stands for keypad button i; also null when the
        /// constructor returns early or throws first.
        /// </summary>
        private AxisButtonActionData[] numericActions;

        /// <summary>
        /// Disposes every non-null entry of both arrays; it also works when either array is null,
        /// as after a null handler target or a failed constructor.
        /// </summary>
        public void Dispose()
        {
            if (actions != null)
            {
                foreach (var item in actions)
                {
                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
            }

            if (numericActions != null)
            {
                foreach (var item in numericActions)
                {
                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
            }
        }

        public AxisButtonActionDataFactory(CamView handlerTarget)
        {
            // With no handler target the factory stays empty: both arrays remain null,
            // GetKeyCollection returns an empty list and the indexers return null.
            if (handlerTarget == null)
            {
                return;
            }
            // An exception here is only logged, and entries built before the failure stay in
            // place; this is why Dispose checks each item for null.
            try
            {
                // The four group parents carry no action delegate and are passed as the parent
                // argument to the entries that follow them in the array.
                AxisButtonActionData referenceData = new AxisButtonActionData(AxisButtonMappableActions.CamModeParent,
                    Properties.Resources.AxisJogDialButtonActionCameraMode,
                    "AxisJogDialButtonActionCameraModeAction",
                    qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.CaptionLayoutLive),
                    (Action)null,
                    true);
                AxisButtonActionData referenceDataCam = new AxisButtonActionData(AxisButtonMappableActions.SelectParent,
                    Properties.Resources.AxisJogDialButtonActionCamSelection,
                    "AxisJogDialButtonActionCamSelectionAction",
                    Properties.Resources.cam_small,
                    (Action)null,
                    true);
                AxisButtonActionData referenceDataReplay = new AxisButtonActionData(AxisButtonMappableActions.ReplayParent,
                    Properties.Resources.AxisJogDialButtonActionReplay,
                    "AxisJogDialButtonActionReplayAction",
                    qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.MediaPlayBack),
                    (Action)null,
                    true);
                AxisButtonActionData referenceDataZoom = new AxisButtonActionData(AxisButtonMappableActions.ZoomParent,
                    Properties.Resources.AxisJogDialButtonActionZoom,
                    "AxisJogDialButtonActionZoomAction",
                    Properties.Resources.img_maginfier,
                    (Action)null,
                    true);

                // Array order is the order GetKeyCollection returns, with each parent placed
                // directly before its children; the first entry is the "none" choice, built by the
                // two-argument constructor with only a caption and an image.
                actions = new[]
                {
                    new AxisButtonActionData(Properties.Resources.AxisJogDialButtonActionNone, Properties.Resources.img_forbidden),
                    new AxisButtonActionData(AxisButtonMappableActions.TimeLineDockToggle,
                        Properties.Resources.AxisJogDialButtonActionTimeLineDockToggle,
                        "AxisJogDialButtonActionTimeLineDockToggleAction",
                        qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.CameraTimeLine),
                        handlerTarget.TimeLineDockHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.ActivatePanicMode, 
                        Properties.Resources.AxisButtonPanicModeOn,
                        "AxisButtonPanicModeOn",
                        Properties.Resources.PanicOn,
                        handlerTarget.PanicModeOnHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.SwitchLayout,
                        Properties.Resources.SwitchLayout,
                        SwitchLayoutActionName,
                        Properties.Resources.layoutPreview,
                        (Action<Guid>)handlerTarget.SwitchLayout,
                        handlerTarget.CanSwitchLayout),
                    new AxisButtonActionData(AxisButtonMappableActions.ChannelWrite,
                        Properties.Resources.SetSignalValue,
                        SetValueActionName,
                        Properties.Resources.pencil_16,
                        (Action<string, string, Utility.DynValueText>)handlerTarget.SetSignalHandler,
                        handlerTarget.CanChannelWrite),
                    new AxisButtonActionData(AxisButtonMappableActions.ScenarioLayoutSwitch,
                        Properties.Resources.ScenarioLayoutSwitch,
                        SwitchScenarioLayoutActionName,
                        Properties.Resources.img_scenario_enable,
                        (Action<Rule>)handlerTarget.SwitchScenarioLayout,
                        handlerTarget.CanTriggerScenarioRules),
                    referenceData,
                    new AxisButtonActionData(AxisButtonMappableActions.GoLive,
                        Properties.Resources.ShowLive,
                        "ShowLiveAction",
                        qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.SingleGotoCurrent),
                        referenceData,
                        handlerTarget.GoLiveHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.GoOffline,
                        Properties.Resources.ShowRecorded,
                        "ShowRecordedAction", 
                        Properties.Resources.img_scenario,
                        referenceData,
                        handlerTarget.GoOfflineHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.ToggleCamMode,
                        Properties.Resources.ToggleCamModeText,
                        "ToggleCamModeText",
                        qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.LiveOrReplayToggle),
                        referenceData,
                        handlerTarget.ToggleLiveResumeHandler,
                        true),
                    referenceDataCam,
                    new AxisButtonActionData(AxisButtonMappableActions.SelectAllToggle,
                        Properties.Resources.SelectAll,
                        "SelectAllAction",
                        qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.ButtonLiveSelectAll),
                        referenceDataCam,
                        handlerTarget.SelectAllCamsHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.SelectNextCam,
                        Properties.Resources.PTZ_JoystickAction_NextCam,
                        "PTZ_JoystickAction_NextCamAction",
                        Properties.Resources.arrow_right,
                        referenceDataCam,
                        handlerTarget.SelectNextCameraHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.SelectPrevCam,
                        Properties.Resources.PTZ_JoystickAction_PrevCam,
                        "PTZ_JoystickAction_PrevCamAction",
                        Properties.Resources.arrow_left,
                        referenceDataCam,
                        handlerTarget.SelectPrevCameraHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.ToggleMaximizeCam,
                        Properties.Resources.MaximizeCameraToggleAction,
                        "MaximizeCameraToggleAction",
                        Properties.Resources.img_resize,
                        referenceDataCam,
                        handlerTarget.ToggleMaximizeCamHandler,
                        true),
                    referenceDataReplay,
                    new AxisButtonActionData(AxisButtonMappableActions.NextImage,
                        Properties.Resources.NextImage,
                        "NextImageAction",
                        qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.NavigateForward),
                        referenceDataReplay,
                        handlerTarget.NextImageHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.PrevImage,
                        Properties.Resources.PrevImage,
                        "PrevImageAction",
                        qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.NavigateBackward),
                        referenceDataReplay,
                        handlerTarget.PreviousImageHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.LeftArr,
                        Properties.Resources.AxisJogDialButtonActionReplayLeft,
                        "AxisJogDialButtonActionReplayLeftAction",
                        Properties.Resources.img_arrowLeft,
                        referenceDataReplay,
                        handlerTarget.LeftKeyHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.RightArr, 
                        Properties.Resources.AxisJogDialButtonActionReplayRight,
                        "AxisJogDialButtonActionReplayRightAction",
                        Properties.Resources.img_arrowRight,
                        referenceDataReplay,
                        handlerTarget.RightKeyHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.UppArr,
                        Properties.Resources.IncreaseSpeed,
                        "IncreaseSpeedAction",
                        Properties.Resources.img_arrowUp,
                        referenceDataReplay,
                        handlerTarget.UpKeyHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.DownArr,
                        Properties.Resources.DecreaseSpeed,
                        "DecreaseSpeedAction",
                        Properties.Resources.img_arrowDown,
                        referenceDataReplay,
                        handlerTarget.DownKeyHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.PgUp,
                        Properties.Resources.AxisJogDialButtonActionReplayPgUp,
                        "AxisJogDialButtonActionReplayPgUpAction",
                        Properties.Resources.img_PgUp,
                        referenceDataReplay,
                        handlerTarget.PgUpKeyHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.PgDn,
                        Properties.Resources.AxisJogDialButtonActionReplayPgDn,
                        "AxisJogDialButtonActionReplayPgDnAction",
                        Properties.Resources.img_PgDn,
                        referenceDataReplay,
                        handlerTarget.PgDownKeyHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.PauseReplay,
                        Properties.Resources.AxisJogDialButtonActionPauseResume,
                        "AxisJogDialButtonActionPauseResumeAction",
                        Properties.Resources.img_pauseresume,
                        referenceDataReplay,
                        handlerTarget.PauseResumeHandler,
                        true),
                    referenceDataZoom,
                    new AxisButtonActionData(AxisButtonMappableActions.ZoomIn,
                        Properties.Resources.ZoomIn,
                        "ZoomInAction",
                        qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.ZoomIn),
                        referenceDataZoom,
                        handlerTarget.ZoomInHandler,
                        true),
                    new AxisButtonActionData(AxisButtonMappableActions.ZoomOut,
                        Properties.Resources.ZoomOut,
                        "ZoomOutAction",
                        qualelia.CaptureCAM.CamviewRibbonButtonImages.GetSmallImage(qualelia.CaptureCAM.CamviewRibbonButtonImageIndex.ZoomOut),
                        referenceDataZoom,
                        handlerTarget.ZoomOutHandler,
                        true)
                };

                // Twelve entries for keypad buttons 0 to 11 with action ids starting at 28, so
                // entry i gets action id 28 + i. For example, i = 0 gives id 28 and button 0, and
                // i = 11 gives id 39 and button 11, which is the range IsNumericKeypadAction
                // tests.
                numericActions = new AxisButtonActionData[12];
                var startActionId = 28;
                var startButtonId = 0;

                for (int i = 0; i < numericActions.Length; i++)
                {
                    // Plain integer casts: whichever enum members have the values 28 + i and i are
                    // used, whatever their names.
                    var actionId = (AxisButtonMappableActions)(i + startActionId);
                    var buttonKey = (KeyPadButton)(i + startButtonId);
                    // buttonKey is declared inside the loop body, so each lambda captures its own
                    // variable; entry 3 calls KeypadNumericKeyHandler with button 3, not with the
                    // last loop value. Caption is empty and image is null for these entries.
                    numericActions[i] = new AxisButtonActionData(actionId, string.Empty, string.Format("Numeric{0}Action", i), null, () => handlerTarget.KeypadNumericKeyHandler(buttonKey), true);
                }
            }
            catch (Exception ex)
            {
                // The failure is not rethrown; the caller gets a factory whose arrays may be null
                // or partly filled, and the null checks in the getters and Dispose cover that.
                qualeliaLogger.DebugFormat("AxisButtonActionDataFactory constructor failed: {0}", ex);
            }
        }

        // gets all action keys in sorted order
        public List<AxisButtonActionKey> GetKeyCollection()
        {
            // Returns an empty list rather than null when the constructor built no actions.
            if (actions == null)
                return new List<AxisButtonActionKey>();

            // One key per entry, parents included, in the array's declaration order.
            return actions.Select(act => act.ActionKey).ToList();
        }

        // gets the ui and action data of a single action , selected via the mapping data of a button ( key translation happens in AxisButtonActionData)
        public AxisButtonActionData this[AxisButtonMappingData mapping]
        {
            get
            {
                AxisButtonActionData ret = null;
                // A null mapping or missing actions gives null; otherwise the first entry whose
                // IsInMapping accepts the mapping wins, so earlier array entries take precedence.
                if (actions != null && mapping != null)
                {
                    ret = actions.FirstOrDefault(act => act.IsInMapping(mapping));
                }
                return ret;
            }
        }

        // gets the ui and action data of a single action , selected directly via the action key identifier
        public AxisButtonActionData this[int keyId]
        {
            get
            {
                AxisButtonActionData ret = null;
                if (actions != null)
                {
                    // First entry whose IsKeyOfThis matches the id, or null when none does; the
                    // numeric entries in numericActions are not searched.
                    ret = actions.FirstOrDefault(act => act.IsKeyOfThis(keyId));
                }
                return ret;
            }
        }


        public AxisButtonActionData ApplyNumericPredefinedAction(AxisDevices deviceInfo, int buttonIndex, AxisButtonActionData currAction)
        {
            // Only keypad buttons with an index from 0 to 11 are replaced. Everything else,
            // including a null numericActions, returns currAction unchanged; for example, keypad
            // index 12 or any jog dial button keeps currAction.
            if (numericActions == null || deviceInfo != AxisDevices.Keypad)
            {
                return currAction;
            }
            if (numericActions.Length <= buttonIndex || buttonIndex < 0)
            {
                return currAction;
            }
            // The shared numeric entry itself is returned, not a copy, and its CachedAction is
            // overwritten with the caller's action, so the latest call for a given button decides
            // what is cached.
            var replacement = numericActions[buttonIndex];
            replacement.CachedAction = currAction;
            return replacement;
        }


        // sets the parameters in the butteonData, uses the action with key = keyId 
        public void SetPars(int keyId, IAxisButtonData buttondata, params IAxisButtonActionParameter[] pars)
        {
            // An unknown key id makes this a no-op; the parameter handling itself is in
            // AxisButtonActionData.SetPars.
            AxisButtonActionData act = this[keyId];
            if (act != null)
            {
                act.SetPars(buttondata, pars);
            }
        }

        // removes all parameters from the butteonData, uses the action with key = keyId 
        public void CleanPars(int keyId, IAxisButtonData buttondata)
        {
            // Same lookup as SetPars; nothing happens when no action has this key id.
            AxisButtonActionData act = this[keyId];
            if (act != null)
            {
                act.CleanPars(buttondata);
            }
        }

        // action parameter creation from value. This method was done to work arouond a problem with player settings Serialization
        // The problem was that certain objects we wanted to store as value type could not be serialized, despite try the contract decoration of the involved dataContracts
        // In the end we came to the conclusion that stopping the use of values were the quickers way, as good looking as it may
        public IAxisButtonActionParameter CreateAxisButtonActionParameter(IAxisButtonActionParameterValue par, AxisButtonActionData action, int index, CamView view)
        {
            // A null value or action yields null; otherwise the parameter type and then the
            // action's key pick the concrete parameter class.
            if (par == null)
            {
                return null;
            }
            if (action == null)
            {
                return null;
            }

            switch (par.ParType)
            {
                case AxisButtonActionParameterTypes.NoWriterActionData:
                    // Layout switch: the stored string is parsed as a Guid. TryParse leaves
                    // Guid.Empty on failure, so an empty or malformed string still yields a
                    // parameter holding Guid.Empty.
                    if (action.IsKeyOfThis(AxisButtonMappableActions.SwitchLayout))
                    {
                        var guid = Guid.Empty;
                        Guid.TryParse(par.ConfigSettingString, out guid);
                        return new NoWriterActionData<Guid>(guid);
                    }
                    else if (action.IsKeyOfThis(AxisButtonMappableActions.ChannelWrite) && index == 0 && string.IsNullOrEmpty(par.ConfigSettingString))
                    {
                        // Only the first parameter of a channel write with no stored text gets the
                        // "unassigned" placeholder; a later index or non-empty text falls through
                        // to the plain string branch.
                        return new NoWriterActionData<string>("unassigned");
                    }
                    else if (action.IsKeyOfThis(AxisButtonMappableActions.ScenarioLayoutSwitch) && view != null)
                    {
                        // Scenario switch resolves the rule through the view, with the stored
                        // string as the rule id. For example, "7" looks up GetRuleFromId(7) and
                        // keeps "7" as the second argument. A non-numeric id or an unknown rule
                        // returns null, and without a view this branch is skipped in favour of the
                        // string branch.
                        int ruleid;
                        if (int.TryParse(par.ConfigSettingString, out ruleid))
                        {
                            var rule = view.GetRuleFromId(ruleid);
                            if (rule != null)
                            {
                                return new NoWriterActionData<Rule>(rule, ruleid.ToString());
                            }
                        }
                        return null;
                    }
                    else
                    {
                        // Any other action keeps the stored text as a string parameter.
                        return new NoWriterActionData<string>(par.ConfigSettingString);
                    }

                case AxisButtonActionParameterTypes.DynValueText:
                    // ConfigSetting must be an ActionDynValueText; anything else yields null, and
                    // a match is wrapped in a new instance bound to the given view.
                    var dynValue = par.ConfigSetting as ActionDynValueText;
                    if (dynValue == null)
                    {
                        return null;
                    }
                    return new ActionDynValueText(dynValue, view);
            }
            // Parameter types not handled above produce null.
            return null;
        }

        // toggles the visbility of a single action
        public void ChangeVisibility(AxisButtonMappableActions mappingType, bool isVisibile)
        {
            // The enum is cast to int to use the key-id indexer; an action with no entry or no key
            // is left unchanged.
            AxisButtonActionData action = this[(int)mappingType];
            if (action != null && action.ActionKey != null)
            {
                action.ActionKey.IsVisible = isVisibile;
            }
        }

        // utility method to find out if a action key points to a single numeric keypad action
        public static bool IsNumericKeypadAction(AxisButtonActionData action)
        {
            if (action == null)
            {
                return false;
            }
            // 28 to 39 is the id range the constructor gives the twelve numeric entries, from 28 +
            // 0 through 28 + 11.
            return action.ActionKey.KeyId >= 28 && action.ActionKey.KeyId <= 39;
        }
    }
}
