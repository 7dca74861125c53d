/*
 * Lets the user assign actions to the jog dial and keypad buttons of an axis control board for one
 * camera view, starting from that view's stored mapping. The constructor builds one grid per
 * connected device, each bound to a list of AxisButtonMappingData rows made by
 * GenerateMappingData. Action cells are edited through a popup holding a TreeView of action keys:
 * a tree click stores a pending key, and the popup's QueryResultValue commits it, while three
 * actions first open a parameter dialog. TrackChange records, per button, the action id in effect
 * at the last apply and the newest parameter set, and enables Apply. ApplyCurrentConfig hands rows
 * and parameter sets to mappingdata, cleans the replaced actions' parameters and resets the
 * tracking; cancelling the form disposes the tracked parameter sets instead.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.View.velveNor.Axis.ControlBoard;
using qualelia.View.velveNor.Dialogs.DialogData;
using qualelia.View.velveNor.Properties;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace qualelia.View.velveNor.Dialogs
{
    internal partial class AxisControlBoardConfigWindow : BaseQualeliaDxForm
    {
        /// <summary>
        /// Gap in pixels between the popup border and its tree view on each side; ResizePopup
        /// places the tree at this offset and adds it twice to both popup width and height.
        /// </summary>
        private const int PopupControlMargin = 3;
        /// <summary>
        /// Extra width added to the popup beyond the tree's measured width; with a tree 200 pixels
        /// wide the popup becomes 200 + 2 * 3 + 16 = 222 pixels.
        /// </summary>
        private const int PopupControlPixelWidth = 16;
        /// <summary>
        /// Spacing that OnResize keeps around and between the two device group boxes.
        /// </summary>
        private const int FormControlsMargin = 6;

        /// <summary>
        /// Names given to the action trees built by CreateTreeView, one per device.
        /// </summary>
        private const string JogDialTreeviewName = "tvJogDial";
        private const string KeypadTreeviewName = "tvKeypad";

        /// <summary>
        /// Camera view whose mapping is being edited; also supplies layout names, layouts, scenario
        /// rules and the host for the parameter dialogs.
        /// </summary>
        private CamView parent;
        /// <summary>
        /// Stored button-to-action mapping for the parent view; read to build the rows and dialog
        /// presets, and written by ApplyConfig and CleanPars.
        /// </summary>
        private AxisControlBoard.AxisDeviceActionMapping mappingdata;
        /// <summary>
        /// Board instance from AxisControlBoard.Get(), used to know which devices are present and
        /// to drive the keypad backlight.
        /// </summary>
        AxisControlBoard controlboard;

        /// <summary>
        /// Parameter sets built by ChangeParsToDefault while loading the default config, keyed by
        /// button; the load helper reads them to rebuild captions, and LoadDefaultConfig clears
        /// them before each load.
        /// </summary>
        private Dictionary<IAxisButtonData, IAxisButtonActionParameter[]> buttonsParameterCache = new Dictionary<IAxisButtonData, IAxisButtonActionParameter[]>();
        /// <summary>
        /// Display captions for jog dial buttons whose action carries parameters, keyed by button
        /// index; this same instance is the action repository's Tag, so it is cleared and refilled
        /// but never replaced.
        /// </summary>
        private Dictionary<int, string> jogdialCaptionOverrides = new Dictionary<int, string>();
        private Dictionary<int, string> keypadCaptionOverrides = new Dictionary<int, string>();
        /// <summary>
        /// Keypad button value whose backlight was last switched on from the grid focus, or -1 when
        /// none is on.
        /// </summary>
        private int lastLightedButtonIndex = -1;
        private BindingSource bsJogDial;
        private BindingList<AxisButtonMappingData> jogdialSettings = null;
        /// <summary>
        /// Action key clicked in the jog dial tree but not yet committed;
        /// repository_QueryResultValue writes it into the cell when the popup closes and then
        /// resets it to null.
        /// </summary>
        private AxisButtonActionKey currSelectedJogDialAction = null;
        private ImageList ilJogDialActions = null;
        private TreeView tvJogDialActions = null;
        /// <summary>
        /// Maps each action key id to its jog dial tree node so QueryPopUp can select the node of
        /// the cell's current action.
        /// </summary>
        private Dictionary<int, TreeNode> treeJogDialData = null;
        private AxisButtonActionsRepository repositoryJogDialActions = null;
        private PopupContainerControl repositoryJogDialPopupControl = null;
        private AxisButtonRepository repositoryJogDialButtons;

        private BindingSource bsKeypad;
        private BindingList<AxisButtonMappingData> keypadSettings = null;
        private AxisButtonActionKey currSelectedKeypadAction = null;
        private ImageList ilKeypadActions = null;
        private TreeView tvKeypadActions = null;
        private Dictionary<int, TreeNode> treeKeypadData = null;
        private AxisButtonActionsRepository repositoryKeypadActions = null;
        private PopupContainerControl repositoryKeypadPopupControl = null;
        /// <summary>
        /// Group summary taking the minimum GroupShowIndex of each keypad group; ApplyGroupSorting
        /// orders the groups by it instead of by group name.
        /// </summary>
        private GridSummaryItem keypadGroupSortItem;
        private AxisButtonRepository repositoryKeypadButtons;

        /// <summary>
        /// Per button, the action key id that was in effect at the last apply, kept only while the
        /// button's current action differs from it; after an apply each entry is passed to
        /// CleanPars.
        /// </summary>
        private Dictionary<IAxisButtonData, int> oldActionKeysTrack = new Dictionary<IAxisButtonData, int>();
        /// <summary>
        /// Per button, the newest parameter set chosen in this session; passed to ApplyConfig,
        /// disposed if the form is cancelled, and emptied after each apply.
        /// </summary>
        private Dictionary<IAxisButtonData, IAxisButtonActionParameter[]> parameterSetTrack = new Dictionary<IAxisButtonData, IAxisButtonActionParameter[]>();

        /// <param name="view">The camera view for the current window.</param>
        internal AxisControlBoardConfigWindow(CamView view)
        {
            // A view and its mapping are both required; without them the window cannot be built,
            // so construction fails with an exception instead of showing an empty dialog.
            if (view == null)
            {
                throw new Exception("CamView is not referenced. Unable to show the configuration window.");
            }
            parent = view;
            mappingdata = AxisControlBoard.GetDeviceMapping(view);
            if (mappingdata == null)
            {
                throw new Exception("AxisControlBoard contains unreferenced mappingdata for the current view. Unable to show the configuration window.");
            }
            // Fetched before InitializeComponent but only read after it, when deciding which grids
            // to build.
            controlboard = AxisControlBoard.Get();

            // The designer controls must exist before the checkbox and grids below are touched.
            InitializeComponent();

            // The stored flag is set before the CheckedChanged handler is attached, so this first
            // assignment neither rebuilds the keypad rows nor enables Apply; it must also precede
            // InitKeypadGrid, because GenerateMappingData copies the checkbox state into every
            // row.
            cbUseNumericPredefinedConfigs.Checked = mappingdata.UseNumericPredefinedConfigs;
            cbUseNumericPredefinedConfigs.CheckedChanged += cbUseNumericPredefinedConfigs_CheckedChanged;
            cbUseNumericPredefinedConfigs.MouseEnter += cbUseNumericPredefinedConfigs_MouseEnter;

            // A grid is only built for a device the board reports; for an absent device its
            // settings list stays null and CheckDevices disables its group box at load.
            if (controlboard.HasJogDial)
            {
                InitJogDialGrid();
            }
            if (controlboard.HasKeypad)
            {
                InitKeypadGrid();
            }

            // Apply starts disabled; TrackChange or a checkbox toggle enables it, and
            // ApplyCurrentConfig does nothing while it is disabled, so pressing Ok without changes
            // writes nothing.
            btnApply.Enabled = false;
            // Loading defaults is offered only when the board holds a default config.
            btnLoadDefault.Enabled = AxisControlBoard.DefaultConfig != null;

        }

        /// <summary>
        /// Init the gridview for devices with JogDial functionalities.
        /// </summary>
        private void InitJogDialGrid()
        {
            // The action column is edited through this popup repository; the popup shows the
            // action tree and closes without its own close button.
            this.repositoryJogDialActions = new AxisButtonActionsRepository()
            {
                Name = "repositoryJogDial",
                AutoHeight = false,
                PopupSizeable = false,
                ShowPopupCloseButton = false,
            };
            this.repositoryJogDialPopupControl = new PopupContainerControl()
            {
                Name = "repositoryJogdialPopupControl",
                AutoSize = true,
            };
            this.repositoryJogDialPopupControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.repositoryJogDialPopupControl.LookAndFeel.UseDefaultLookAndFeel = false;

            // CreateTreeView returns the image list, the tree and the id-to-node map for the jog
            // dial; the tree becomes the popup's only child, which the popup handlers look for by
            // type.
            this.CreateTreeView(JogDialTreeviewName, out this.ilJogDialActions, out this.tvJogDialActions, out this.treeJogDialData);
            this.repositoryJogDialPopupControl.Controls.Add(this.tvJogDialActions);

            this.repositoryJogDialActions.PopupControl = this.repositoryJogDialPopupControl;
            // The repository gets the caption override dictionary through Tag; GenerateMappingData
            // and the load helpers clear and refill this same dictionary, so the reference stays
            // valid.
            this.repositoryJogDialActions.Tag = this.jogdialCaptionOverrides;
            // QueryResultValue commits the pending tree selection into the cell, and QueryPopUp
            // preselects the node of the current action before the popup opens.
            this.repositoryJogDialActions.QueryResultValue += this.repository_QueryResultValue;
            this.repositoryJogDialActions.QueryPopUp += this.repository_QueryPopUp;

            this.gridJogDialConfig.RepositoryItems.Add(this.repositoryJogDialActions);
            this.gridColumnJogDialAction.ColumnEdit = this.repositoryJogDialActions;

            this.gridColumnJogDialButton.Tag = true;

            // The button column is shown through its own repository and is read-only in the
            // designer, so only the action column can be edited.
            this.repositoryJogDialButtons = new AxisButtonRepository()
            {
                Name = "repositoryJogDialButtons",
            };
            this.gridColumnJogDialButton.ColumnEdit = this.repositoryJogDialButtons;

            this.bsJogDial = new BindingSource();
            // Rows are built from the stored mapping for jog dial button indices 1 to 6; the list
            // is bound through a BindingSource so it can later be replaced.
            this.jogdialSettings = this.GenerateMappingData(AxisDevices.JogDial);
            this.bsJogDial.DataSource = this.jogdialSettings;
            this.gridJogDialConfig.DataSource = this.bsJogDial;
        }

        /// <summary>
        /// Init the gridview for devices with Keypad functionalities.
        /// </summary>
        private void InitKeypadGrid()
        {
            // Same popup setup as the jog dial, with its own tree, dictionaries and pending
            // selection.
            this.repositoryKeypadActions = new AxisButtonActionsRepository()
            {
                Name = "repositoryKeyPad",
                AutoHeight = false,
                PopupSizeable = false,
                ShowPopupCloseButton = false,
            };
            this.repositoryKeypadPopupControl = new PopupContainerControl()
            {
                Name = "repositoryKeypadPopupControl",
                AutoSize = true,
            };
            this.repositoryKeypadPopupControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.repositoryKeypadPopupControl.LookAndFeel.UseDefaultLookAndFeel = false;

            this.CreateTreeView(KeypadTreeviewName, out this.ilKeypadActions, out this.tvKeypadActions, out this.treeKeypadData);
            this.repositoryKeypadPopupControl.Controls.Add(this.tvKeypadActions);

            this.repositoryKeypadActions.PopupControl = this.repositoryKeypadPopupControl;
            this.repositoryKeypadActions.Tag = this.keypadCaptionOverrides;
            this.repositoryKeypadActions.QueryResultValue += this.repository_QueryResultValue;
            this.repositoryKeypadActions.QueryPopUp += this.repository_QueryPopUp;

            this.gridKeypadConfig.RepositoryItems.Add(this.repositoryKeypadActions);
            this.gridColumnKeypadAction.ColumnEdit = this.repositoryKeypadActions;

            this.gridColumnKeypadButtonData.Tag = true;

            // The summary is created here but only used for sorting in ApplyGroupSorting, which
            // runs at load and after each rebind of the keypad rows.
            this.keypadGroupSortItem = this.KeypadGridView.GroupSummary.Add(SummaryItemType.Min, "GroupShowIndex", null, string.Empty);
            // Moving the focused row lights the matching hardware key, and leaving the grid turns
            // the last lit key off.
            this.KeypadGridView.FocusedRowChanged += this.KeypadGridView_FocusedRowChanged;
            this.KeypadGridView.LostFocus += this.KeypadGridView_LostFocus;

            this.repositoryKeypadButtons = new AxisButtonRepository()
            {
                Name = "repositoryKeypadButtons",
            };
            this.gridColumnKeypadButtonData.ColumnEdit = this.repositoryKeypadButtons;

            this.bsKeypad = new BindingSource();
            // Rows are built for keypad indices 0 to 21; the grid groups them by GroupName as set
            // in the designer.
            this.keypadSettings = this.GenerateMappingData(AxisDevices.Keypad);
            this.bsKeypad.DataSource = this.keypadSettings;
            this.gridKeypadConfig.DataSource = this.bsKeypad;

            // Filters the keypad grid on the IsVisible column with the value true.
            this.gridColumnKeypadIsVisible.FilterInfo = new ColumnFilterInfo(string.Empty, true);
        }

        /// <summary>
        /// Generic implementation to generate the TreeView that contains the available 
        /// actions that can be assigned to the device.
        /// </summary>
        /// <param name="name">Name to assign to the TreeView.</param>
        /// <param name="ilActions">The output ImageList for the TreeView.</param>
        /// <param name="tvActions">The output TreeView</param>
        /// <param name="treeData">The output tree data</param>
        private void CreateTreeView(string name, out ImageList ilActions, out TreeView tvActions, out Dictionary<int, TreeNode> treeData)
        {
            // Nodes are added in the order of mappingdata.ActionKeys, so a child key only nests
            // under its parent when the parent key came earlier in that list.
            ilActions = new ImageList();

            tvActions = new TreeView()
            {
                Name = name,
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
            };

            treeData = new Dictionary<int, TreeNode>();
            var actionKeys = this.mappingdata.ActionKeys;
            if (actionKeys != null)
            {
                foreach (AxisButtonActionKey key in actionKeys)
                {
                    if (key != null)
                    {
                        // A key is skipped when its ToString text or its description is empty, or
                        // when it is not visible.
                        string keyID = key.ToString();
                        string keyName = key.KeyDescr;
                        if (!string.IsNullOrEmpty(keyID) && !string.IsNullOrEmpty(keyName) && key.IsVisible)
                        {
                            bool hasImage = key.Image != null;

                            if (hasImage)
                            {
                                // Images are keyed by the key description, and the node below uses
                                // that description as its image key for both states.
                                ilActions.Images.Add(keyName, key.Image);
                            }

                            TreeNode node = null;
                            if (key.ParentKeyId.HasValue)
                            {
                                TreeNode parentNode = null;
                                treeData.TryGetValue(key.ParentKeyId.Value, out parentNode);
                                if (parentNode != null)
                                {
                                    // The node key is the description and its text is the key's
                                    // ToString value; image keys are only given when an image was
                                    // added.
                                    node = hasImage ? parentNode.Nodes.Add(keyName, keyID, keyName, keyName) : parentNode.Nodes.Add(keyName, keyID);
                                }
                                else
                                {
                                    qualeliaLogger.Log(Level.Exception, string.Format("Parent action key id <<{0}>> not found for child action key id <<{1}>>", key.ParentKeyId.Value, key.KeyId));
                                }
                            }

                            // Keys without a parent id, and children whose parent was not found
                            // (logged above), are added as root nodes.
                            if (node == null)
                            {
                                node = (hasImage) ? tvActions.Nodes.Add(keyName, keyID, keyName, keyName) : tvActions.Nodes.Add(keyName, keyID);
                            }

                            node.Tag = key;
                            // The first node seen for a key id stays in the map; a later key with
                            // the same id still appears in the tree but QueryPopUp will not select
                            // it.
                            if (!treeData.ContainsKey(key.KeyId))
                            {
                                treeData.Add(key.KeyId, node);
                            }
                        }
                    }
                }

                // Scrolling is off because ResizePopup sizes the popup to the fully expanded tree;
                // these settings and handlers are only applied when the mapping has action keys.
                tvActions.ImageList = ilActions;
                tvActions.Scrollable = false;
                tvActions.AfterSelect += this.tvActions_AfterSelect;
                tvActions.NodeMouseClick += this.tvActions_NodeMouseClick;
            }
        }

        /// <summary>
        /// Generic implementation to generate the data object to handle the 
        /// action key and action data assigned to each button of a specific 
        /// device.
        /// </summary>
        /// <param name="deviceInfo">The device to get the data from.</param>
        /// <returns>The data object.</returns>
        private BindingList<AxisButtonMappingData> GenerateMappingData(AxisDevices deviceInfo)
        {
            // Chooses the stored mapping, the half-open index range and the caption dictionary for
            // the device; the jog dial covers indices 1 to 6 and the keypad 0 to 21. An
            // unsupported device leaves mapping null, which yields an empty list.
            Dictionary<IAxisButtonData, AxisButtonActionData> mapping = null;
            Dictionary<int, string> captionOverrides = null;
            int firstIndex = -1;
            int lastIndex = -1;
            switch (deviceInfo)
            {
                case AxisDevices.JogDial:
                    mapping = this.mappingdata.JogDialButtonActionMapping;
                    firstIndex = 1;
                    lastIndex = 7;
                    captionOverrides = this.jogdialCaptionOverrides;
                    break;
                case AxisDevices.Keypad:
                    mapping = this.mappingdata.KeypadButtonActionMapping;
                    firstIndex = 0;
                    lastIndex = 22;
                    captionOverrides = this.keypadCaptionOverrides;
                    break;
                default:
                    qualeliaLogger.Log(Level.Warning, string.Format("Unsupported deviceInfo in AxisControlBoardConfigWindow of type <<{0}>>", deviceInfo));
                    break;
            }
            return this.GenerateMappingData(mapping, captionOverrides, firstIndex, lastIndex, deviceInfo);
        }

        /// <summary>
        /// Builds one row per known button in the range and refills the caption dictionary for
        /// buttons whose action has parameters.
        /// </summary>
        private BindingList<AxisButtonMappingData> GenerateMappingData(Dictionary<IAxisButtonData, AxisButtonActionData> mapping, Dictionary<int, string> captionOverrides, int firstIndex, int lastIndex, AxisDevices deviceInfo)
        {
            BindingList<AxisButtonMappingData> result = new BindingList<AxisButtonMappingData>();
            // On missing input the empty list is returned and the existing captions are left
            // untouched.
            if (mapping == null || captionOverrides == null)
            {
                return result;
            }
            // Cleared in place rather than replaced, since the action repository holds this
            // instance in its Tag.
            captionOverrides.Clear();

            for (int idx = firstIndex; idx < lastIndex; idx++)
            {
                AxisButtonActionData action = null;
                // Indices the factory returns no button for get no row; buttons without a stored
                // action show the None action.
                IAxisButtonData button = AxisButtonDataFactory.CreateOrGet(deviceInfo, idx);
                if (button != null)
                {
                    if (!mapping.TryGetValue(button, out action))
                    {
                        action = AxisButtonActionData.NoneActionData;
                    }

                    // Config numeric override
                    if (AxisButtonActionDataFactory.IsNumericKeypadAction(action) && AxisKeypadWorker.IsNumeric(idx))
                    {
                        // For a numeric keypad key that holds the numeric keypad action, the row
                        // shows the action cached on it instead, or None when nothing is cached.
                        action = action.CachedAction ?? AxisButtonActionData.NoneActionData;
                    }

                    // Each row carries the device, index, action key and the current state of the
                    // numeric checkbox.
                    result.Add(new AxisButtonMappingData(deviceInfo, idx, action != null ? action.ActionKey : null, this.cbUseNumericPredefinedConfigs.Checked));

                    // Only the three parameterized actions get a caption; it is built from their
                    // stored parameters and keyed by the loop index, and an existing entry for
                    // that index is kept.
                    if (action.IsKeyOfThis(AxisButtonMappableActions.SwitchLayout))
                    {
                        // switchLayoutAction
                        Guid id = action.GetParValue<Guid>(button, 0);
                        if (!captionOverrides.ContainsKey(idx))
                        {
                            // The caption format is filled with the name the parent view gives for
                            // the stored layout id.
                            captionOverrides.Add(idx, string.Format(velveNor.Properties.Resources.SwitchLayoutActionValueFormat, this.parent.GetLayoutName(id)));
                        }
                    }
                    else if (action.IsKeyOfThis(AxisButtonMappableActions.ChannelWrite))
                    {
                        // setValueAction
                        string channelId = action.GetParValue<string>(button, 0);
                        string channelName = action.GetParValue<string>(button, 1);
                        DynValueText channelValue = action.GetParValue<DynValueText>(button, 2);

                        // The set-signal caption needs the value parameter; when it is null the
                        // row falls back to the plain action caption.
                        if (!captionOverrides.ContainsKey(idx) && channelValue != null)
                        {
                            string caption = string.Format(velveNor.Properties.Resources.SetSignalActionValue, ActionDynValueText.GetDynValueDescription(channelId, channelValue), channelName);
                            captionOverrides.Add(idx, caption);
                        }
                    }
                    else if (action.IsKeyOfThis(AxisButtonMappableActions.ScenarioLayoutSwitch))
                    {
                        // switchScenarioLayoutAction
                        Rule ruleObject = action.GetParValue<Rule>(button, 0);
                        // A scenario switch gets a caption only when its stored rule is present;
                        // the trigger name fills the format.
                        if (ruleObject != null)
                        {
                            string caption = string.Format(velveNor.Properties.Resources.SwitchScenarioLayoutAction, ruleObject.TriggerName);
                            if (!captionOverrides.ContainsKey(idx))
                            {
                                captionOverrides.Add(idx, caption);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Load the default config if any.
        /// </summary>
        private void LoadDefaultConfig()
        {
            // Replaces the grid rows with the board's default config without applying it; the user
            // still has to press Apply or Ok.
            AxisButtonActionConfigSetting defaultConfig = AxisControlBoard.DefaultConfig;
            if (defaultConfig == null)
            {
                return;
            }

            // update numeric checkbox
            if (this.cbUseNumericPredefinedConfigs.Checked != defaultConfig.UseNumericPredefinitions)
            {
                // Changing the checkbox fires CheckedChanged, which rebuilds the keypad rows from
                // the stored mapping and enables Apply; this runs before the keypad defaults below
                // so the defaults land on the rebuilt rows.
                this.cbUseNumericPredefinedConfigs.Checked = defaultConfig.UseNumericPredefinitions;
            }

            // Emptied before CloneConfig refills it through ChangeParsToDefault, so captions use
            // only parameters from this load.
            this.buttonsParameterCache.Clear();
            // The grid is refreshed only when the helper reports that it wrote at least one
            // caption override.
            if (defaultConfig.ContainsKeypadConfig && this.LoadDefaultConfig(defaultConfig.KeyPadSettings, this.keypadSettings, this.keypadCaptionOverrides, AxisDevices.Keypad))
            {
                this.KeypadGridView.RefreshData();
            }

            if (defaultConfig.ContainsJogDialConfig && this.LoadDefaultConfig(defaultConfig.JogDialSettings, this.jogdialSettings, this.jogdialCaptionOverrides, AxisDevices.JogDial))
            {
                this.JogDialGridView.RefreshData();
            }
        }

        /// <summary>
        /// Maps the default settings onto existing rows by button value and returns whether any
        /// caption override was written.
        /// </summary>
        private bool LoadDefaultConfig(List<AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton> buttonsDefaultConfig, BindingList<AxisButtonMappingData> target, Dictionary<int, string> captionOverrides, AxisDevices deviceInfo)
        {
            if (target == null)
            {
                return false;
            }

            if (captionOverrides != null)
            {
                // Existing captions are dropped so that only actions from the defaults keep one.
                captionOverrides.Clear();
            }

            Dictionary<IAxisButtonData, AxisButtonActionData> buttonActionMapping = new Dictionary<IAxisButtonData, AxisButtonActionData>();
            // CloneConfig fills the local button-to-action map from the defaults and calls
            // ChangeParsToDefault for buttons with parameters, which caches the built parameters
            // and tracks the change before the rows are updated below.
            this.mappingdata.CloneConfig(buttonsDefaultConfig, buttonActionMapping, this.parent, this.ChangeParsToDefault);
            bool config_changed = false;
            for (int i = 0; i < target.Count; i++)
            {
                AxisButtonMappingData data = target[i];
                if (data != null && data.ButtonData != null)
                {
                    // The button is resolved through the factory by value so that lookups in the
                    // map and the cache use the same button object.
                    IAxisButtonData button = AxisButtonDataFactory.CreateOrGet(deviceInfo, data.ButtonData.ButtonValue);
                    if (button != null)
                    {
                        AxisButtonActionData action = null;
                        buttonActionMapping.TryGetValue(button, out action);
                        if (action == null)
                        {
                            action = AxisButtonActionData.NoneActionData;
                        }

                        IAxisButtonActionParameter[] pars = null;
                        // A caption is only rebuilt for buttons whose parameters were cached
                        // during CloneConfig.
                        if (captionOverrides != null && this.buttonsParameterCache.TryGetValue(button, out pars) && pars != null)
                        {
                            if(action.IsKeyOfThis(AxisButtonMappableActions.SwitchLayout) && pars.Length > 0)
                            {
                                // switchLayoutAction
                                Guid id;
                                // The layout id comes from the first parameter's setting string; a
                                // value that does not parse as a Guid leaves the button without a
                                // caption.
                                if (pars[0] != null && Guid.TryParse(pars[0].ConfigSettingString, out id))
                                {
                                    this.ApplyOverride(captionOverrides, button, velveNor.Properties.Resources.SwitchLayoutActionValueFormat, this.parent.GetLayoutName(id));
                                    config_changed = true;
                                }
                            }
                            else if (action.IsKeyOfThis(AxisButtonMappableActions.ChannelWrite) && pars.Length >= 3)
                            {
                                // setValueAction
                                string channelId = pars[0] != null ? pars[0].ConfigSettingString : String.Empty;
                                string channelName = pars[1] != null ? pars[1].ConfigSettingString : String.Empty;
                                // When the third parameter is not an ActionDynValueText, the
                                // description is built from null settings.
                                ActionDynValueText dynamicValue = pars[2] as ActionDynValueText;
                                DynValueTextSettings channelValueSettings = dynamicValue != null ? dynamicValue.ValueSettings : null;

                                this.ApplyOverride(captionOverrides, button, velveNor.Properties.Resources.SetSignalActionValue, ActionDynValueText.GetDynValueDescription(channelId, channelValueSettings), channelName);
                                config_changed = true;
                            }
                            else if (action.IsKeyOfThis(AxisButtonMappableActions.ScenarioLayoutSwitch) && pars.Length > 0)
                            {
                                // switchScenarioLayoutAction
                                Rule val = (pars[0] != null ? (pars[0].ConfigSetting as Rule) : null);
                                if (val != null)
                                {
                                    this.ApplyOverride(captionOverrides, button, velveNor.Properties.Resources.SwitchScenarioLayoutAction, val.TriggerName);
                                    config_changed = true;
                                }
                            }
                        }

                        // Every row gets an action: the default one, or None for buttons the
                        // defaults leave out.
                        data.ButtonAction = action.ActionKey;
                    }
                }
            }

            return config_changed;
        }

        /// <summary>
        /// Callback from CloneConfig for each button that has default parameters: builds the
        /// parameter objects, caches them and records the change against the row's current action.
        /// </summary>
        private void ChangeParsToDefault(IAxisButtonActionParameterValue[] pars, AxisButtonActionData action, IAxisButtonData button, CamView view)
        {
            if (pars != null && action != null && button != null)
            {
                IAxisButtonActionParameter[] actPars = this.mappingdata.CreatePars(pars, action, view);
                try
                {
                    // If the button already has a cached set, Add throws and the catch keeps the
                    // first set.
                    this.buttonsParameterCache.Add(button, actPars);
                }
                catch (Exception)
                {

                }

                AxisButtonActionKey oldActionKey = null;
                BindingList<AxisButtonMappingData> target = null;
                // The device of the button decides which row list holds it.
                switch (button.Device)
                {
                    case AxisDevices.JogDial:
                        target = this.jogdialSettings;
                        break;
                    case AxisDevices.Keypad:
                        target = this.keypadSettings;
                        break;
                    default:
                        qualeliaLogger.LogFormat(Level.Exception, "Unsupported device in AxisControlBoardConfigWindow.ChangeParsToDefault: <<{0}>>", button.Device);
                        break;
                }

                if (target != null)
                {
                    // The old key is read from the row before the load helper overwrites
                    // ButtonAction, because CloneConfig runs before that loop.
                    AxisButtonMappingData current = target.FirstOrDefault((AxisButtonMappingData dm) => dm != null && dm.ButtonData != null && dm.ButtonData.ButtonValue == button.ButtonValue);
                    if (current != null)
                    {
                        oldActionKey = current.ButtonAction;
                    }
                }

                if (oldActionKey == null)
                {
                    oldActionKey = AxisButtonActionData.NoneActionData.ActionKey;
                }

                // The built parameters are tracked so Apply passes them to ApplyConfig, or closing
                // with Cancel disposes them.
                this.TrackChange(button, oldActionKey, action.ActionKey, true, actPars);
            }
        }

        /// <summary>
        /// Load event handler, triggered when the window is about to display.
        /// </summary>
        private void AxisControlBoardConfigWindow_Load(object sender, EventArgs e)
        {
            // Popup sizes are computed from tree node bounds once the form loads, and keypad group
            // sorting is applied here; a failure is only logged so the window still opens.
            try
            {
                if (this.controlboard.HasJogDial)
                {
                    //resize popup to fit
                    this.ResizePopup(this.tvJogDialActions, this.repositoryJogDialPopupControl);
                }
                if (this.controlboard.HasKeypad)
                {
                    // resize popup to fit
                    this.ResizePopup(this.tvKeypadActions, this.repositoryKeypadPopupControl);

                    // sort column group
                    this.ApplyGroupSorting();
                }

                // Group boxes of devices that are not present are marked and disabled.
                this.CheckDevices();
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow load failed: {0}", ex);
            }
        }

        /// <summary>
        /// Expands the whole tree so nested nodes have bounds, then sizes the popup to the largest
        /// right and bottom edge plus margins; for a tree reaching 180 by 240 pixels the popup
        /// becomes 202 by 246.
        /// </summary>
        private void ResizePopup(TreeView tvActions, PopupContainerControl popupcontainer)
        {
            if (tvActions != null && tvActions.Nodes.Count > 0)
            {
                tvActions.ExpandAll();
                int tvWidth = 0;
                int tvHeight = 0;
                foreach (TreeNode rootNode in tvActions.Nodes)
                {
                    this.CalcTvSize(rootNode, ref tvWidth, ref tvHeight);
                }

                tvActions.Location = new Point(PopupControlMargin, PopupControlMargin);
                popupcontainer.Width = tvWidth + (2 * PopupControlMargin) + PopupControlPixelWidth;
                popupcontainer.Height = tvHeight + (2 * PopupControlMargin);
            }
        }

        /// <summary>
        /// Walks the node and all its children depth-first, keeping the largest right edge and
        /// bottom edge seen in the two ref values.
        /// </summary>
        private void CalcTvSize(TreeNode node, ref int tvWidth, ref int tvHeight)
        {
            if (node != null)
            {
                Rectangle r = node.Bounds;
                int rWidth = r.IsEmpty ? node.Bounds.Right : r.Right;
                int rHeight = r.IsEmpty ? node.Bounds.Bottom : r.Bottom;

                if (rWidth > tvWidth)
                {
                    tvWidth = rWidth;
                }
                if (rHeight > tvHeight)
                {
                    tvHeight = rHeight;
                }

                foreach (TreeNode n in node.Nodes)
                {
                    this.CalcTvSize(n, ref tvWidth, ref tvHeight);
                }
            }
        }

        /// <summary>
        /// Orders keypad groups by their minimum GroupShowIndex ascending and expands every group
        /// so all rows are visible.
        /// </summary>
        private void ApplyGroupSorting()
        {
            this.KeypadGridView.GroupSummarySortInfo.Add(this.keypadGroupSortItem, ColumnSortOrder.Ascending, this.gridColumnKeypadGroup);
            this.KeypadGridView.ExpandAllGroups();
        }

        private void CheckDevices()
        {
            if (!this.controlboard.HasKeypad)
            {
                this.DisableDeviceGroup(this.gbKeypad);
            }
            if (!this.controlboard.HasJogDial)
            {
                this.DisableDeviceGroup(this.gbJogDial);
            }
        }

        /// <summary>
        /// Appends the unconnected text to the group caption, disables the box and removes its
        /// child controls.
        /// </summary>
        private void DisableDeviceGroup(GroupBox group)
        {
            group.Text += string.Format(" - {0}", Resources.AxisDeviceUnconnected);
            group.Enabled = false;
            group.Controls.Clear();
        }

        /// <summary>
        /// OnResize event handler to arrange the controls inside the window.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // Splits the client width into two equal group boxes with three margins; at a client
            // width of 818, each box is (818 - 18) / 2 = 400 wide, the keypad starts at 6 and the
            // jog dial at 409 + 3 = 412, and both end 6 pixels above panel1.
            base.OnResize(e);

            try
            {
                int width = (this.ClientSize.Width - (FormControlsMargin * 3)) / 2;
                int height = this.panel1.Top - (FormControlsMargin * 1);

                this.gbKeypad.Location = new Point(FormControlsMargin, FormControlsMargin);
                this.gbKeypad.Size = new Size(width, height);

                this.gbJogDial.Location = new Point((this.ClientSize.Width / 2) + FormControlsMargin / 2, FormControlsMargin);
                this.gbJogDial.Size = new Size(width, height);
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow OnResize failed: {0}", ex);
            }
        }

        private void tvActions_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Selections set from code, such as QueryPopUp preselecting the current action,
                // arrive with a non-mouse action and are ignored, so opening the popup never
                // reassigns a button.
                if (e.Action != TreeViewAction.ByMouse)
                {
                    return; // avoid node reselect failure
                }

                TreeView tvActions = sender as TreeView;
                if (tvActions == null)
                {
                    return;
                }

                GridView gView = null;
                GridControl grid = null;
                GridColumn editColumn = null;
                GridColumn assignedColumn = null;
                Dictionary<int, string> overrides = null;
                Action<AxisButtonActionKey> updateCurrentSelectionAction = null;
                AxisDevices deviceInfo;
                // The sender tree decides which grid, columns, caption dictionary,
                // pending-selection field and device are used for the rest of the handler.
                if (tvActions == this.tvJogDialActions)
                {
                    grid = this.gridJogDialConfig;
                    gView = this.JogDialGridView;
                    editColumn = this.gridColumnJogDialAction;
                    assignedColumn = this.gridColumnJogDialButton;
                    overrides = this.jogdialCaptionOverrides;
                    updateCurrentSelectionAction = delegate (AxisButtonActionKey curr)
                    {
                        this.currSelectedJogDialAction = curr;
                    };
                    deviceInfo = AxisDevices.JogDial;
                }
                else if (tvActions == this.tvKeypadActions)
                {
                    grid = this.gridKeypadConfig;
                    gView = this.KeypadGridView;
                    editColumn = this.gridColumnKeypadAction;
                    assignedColumn = this.gridColumnKeypadButtonData;
                    overrides = this.keypadCaptionOverrides;
                    updateCurrentSelectionAction = delegate (AxisButtonActionKey curr)
                    {
                        this.currSelectedKeypadAction = curr;
                    };
                    deviceInfo = AxisDevices.Keypad;
                }
                else
                {
                    return;
                }

                AxisButtonActionKey selectedAction = (e.Node != null) ? e.Node.Tag as AxisButtonActionKey : null;
                // Nodes whose key is not selectable are ignored; a node without a key still passes
                // and leads to a null pending selection.
                if (selectedAction == null || selectedAction.IsSelectable)
                {
                    int rowIndex = gView.FocusedRowHandle;
                    IAxisButtonData button = gView.GetRowCellValue(rowIndex, assignedColumn) as IAxisButtonData;
                    // The three parameterized actions are recognised by their description text and
                    // open a modal dialog before the cell changes.
                    if (selectedAction != null && selectedAction.KeyDescr == "SwitchLayoutAction")
                    {
                        this.AddActionWithParameters(grid, gView, editColumn, rowIndex, updateCurrentSelectionAction, new ShowAxisActionParameterConfigurationWindowDelegate(this.ConfigLayoutSwitch), selectedAction, button, overrides, deviceInfo);
                    }
                    else if (selectedAction != null && selectedAction.KeyDescr == "SetValueAction")
                    {
                        this.AddActionWithParameters(grid, gView, editColumn, rowIndex, updateCurrentSelectionAction, new ShowAxisActionParameterConfigurationWindowDelegate(this.ConfigSetSignal), selectedAction, button, overrides, deviceInfo);
                    }
                    else if (selectedAction != null && selectedAction.KeyDescr == "SwitchScenarioLayoutAction")
                    {
                        this.AddActionWithParameters(grid, gView, editColumn, rowIndex, updateCurrentSelectionAction, new ShowAxisActionParameterConfigurationWindowDelegate(this.ConfigScenarioLayoutSwitch), selectedAction, button, overrides, deviceInfo);
                    }
                    else
                    {
                        // Plain actions drop the button's caption, store the pending key and close
                        // the editor, which lets QueryResultValue write the key into the cell and
                        // track the change.
                        if (button != null)
                        {
                            overrides.Remove(button.ButtonValue);
                        }
                        updateCurrentSelectionAction(selectedAction);
                        grid.MainView.UpdateCurrentRow();
                        grid.MainView.CloseEditor();
                    }
                }
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow tvActions_AfterSelect failed: {0}", ex);
            }
        }

        /// <summary>
        /// Clicking the node that is already selected raises no AfterSelect, so this handler raises
        /// it by hand when the clicked key is the row's current action and that action allows
        /// reselection, for example to reopen its parameter dialog.
        /// </summary>
        private void tvActions_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // manually call AfterSelect node to allow a node reselect

                TreeView tvActions = sender as TreeView;
                if (tvActions == null)
                {
                    return;
                }

                GridView gView = null;
                GridColumn editColumn = null;
                if (tvActions == this.tvJogDialActions)
                {
                    gView = this.JogDialGridView;
                    editColumn = this.gridColumnJogDialAction;
                }
                else if (tvActions == this.tvKeypadActions)
                {
                    gView = this.KeypadGridView;
                    editColumn = this.gridColumnKeypadAction;
                }
                else
                {
                    return;
                }

                // The current value is read from the focused row's action cell, not from the tree
                // selection.
                AxisButtonActionKey selectedAction = gView.GetRowCellValue(gView.FocusedRowHandle, editColumn) as AxisButtonActionKey;
                if (selectedAction != null && selectedAction.CanBeReselectedInTree)
                {
                    AxisButtonActionKey clickedAction = e.Node.Tag as AxisButtonActionKey;
                    if (clickedAction != null && clickedAction == selectedAction)
                    {
                        this.tvActions_AfterSelect(tvActions, new TreeViewEventArgs(e.Node, TreeViewAction.ByMouse));
                    }
                }
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow tvActions_NodeMouseClick failed: {0}", ex);
            }
        }

        /// <summary>
        /// Runs when the action popup closes; if a tree click left a pending key it becomes the
        /// cell value, otherwise the cell keeps its value.
        /// </summary>
        private void repository_QueryResultValue(object sender, QueryResultValueEventArgs e)
        {
            try
            {
                AxisButtonActionKey currentKey = null;
                Action<AxisButtonActionKey> updateCurrentSelectionAction = null;
                IAxisButtonData button = null;
                PopupContainerEdit p = sender as PopupContainerEdit;
                if (p != null && p.Properties != null && p.Properties.PopupControl != null && p.Properties.PopupControl.HasChildren)
                {
                    // The popup's TreeView tells which device the edit belongs to, and the focused
                    // row gives the button.
                    TreeView t = p.Properties.PopupControl.Controls.OfType<TreeView>().FirstOrDefault();
                    if (t == this.tvJogDialActions)
                    {
                        currentKey = this.currSelectedJogDialAction;
                        updateCurrentSelectionAction = delegate (AxisButtonActionKey curr)
                        {
                            this.currSelectedJogDialAction = curr;
                        };
                        button = this.JogDialGridView.GetRowCellValue(this.JogDialGridView.FocusedRowHandle, this.gridColumnJogDialButton) as IAxisButtonData;
                    }
                    else if (t == this.tvKeypadActions)
                    {
                        currentKey = this.currSelectedKeypadAction;
                        updateCurrentSelectionAction = delegate (AxisButtonActionKey curr)
                        {
                            this.currSelectedKeypadAction = curr;
                        };
                        button = this.KeypadGridView.GetRowCellValue(this.KeypadGridView.FocusedRowHandle, this.gridColumnKeypadButtonData) as IAxisButtonData;
                    }
                }

                if (currentKey != null)
                {
                    // The change is tracked without parameters, so any parameter set tracked
                    // earlier for this button is dropped; e.Value still holds the previous key at
                    // this point.
                    this.TrackChange(button, e.Value as AxisButtonActionKey, currentKey, false);
                    e.Value = currentKey;
                    if (updateCurrentSelectionAction != null)
                    {
                        // The pending key is reset so the next popup close does not reuse it.
                        updateCurrentSelectionAction(null);
                    }
                }
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow repository_QueryResultValue failed: {0}", ex);
            }
        }

        /// <summary>
        /// Selects the tree node of the cell's current action before the popup shows, or clears the
        /// selection when the value has no node.
        /// </summary>
        private void repository_QueryPopUp(object sender, CancelEventArgs e)
        {
            try
            {
                bool res = false;
                PopupContainerEdit p = sender as PopupContainerEdit;
                if (p != null && p.Properties != null && p.Properties.PopupControl != null && p.Properties.PopupControl.HasChildren)
                {
                    TreeView tv = p.Properties.PopupControl.Controls.OfType<TreeView>().FirstOrDefault();
                    if (tv != null)
                    {
                        AxisButtonActionKey selectedAction = p.EditValue as AxisButtonActionKey;
                        Dictionary<int, TreeNode> treeData = null;
                        if (tv == this.tvJogDialActions)
                        {
                            treeData = this.treeJogDialData;
                        }
                        else if (tv == this.tvKeypadActions)
                        {
                            treeData = this.treeKeypadData;
                        }

                        if (selectedAction != null && treeData != null)
                        {
                            TreeNode selectedNode = null;
                            treeData.TryGetValue(selectedAction.KeyId, out selectedNode);
                            // Setting SelectedNode raises AfterSelect with a non-mouse action,
                            // which tvActions_AfterSelect ignores.
                            tv.SelectedNode = selectedNode;
                        }
                        else
                        {
                            tv.SelectedNode = null;
                        }

                        res = true;
                    }
                }

                // The popup opens only when a tree was found in it.
                e.Cancel = !res;
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow repository_QueryPopUp failed: {0}", ex);
            }
        }

        private void KeypadGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                // A row handle with no button value, such as a group row, yields null and that
                // side is skipped.
                IAxisButtonData oldButton = this.KeypadGridView.GetRowCellValue(e.PrevFocusedRowHandle, this.gridColumnKeypadButtonData) as IAxisButtonData;
                IAxisButtonData currButton = this.KeypadGridView.GetRowCellValue(e.FocusedRowHandle, this.gridColumnKeypadButtonData) as IAxisButtonData;
                this.lastLightedButtonIndex = -1;
                if (this.controlboard != null)
                {
                    if (oldButton != null)
                    {
                        // The previous key is switched off before the new one is lit, and the lit
                        // key's value is kept for KeypadGridView_LostFocus.
                        this.controlboard.SetKeypadBackLight(oldButton.ButtonValue, false);
                    }
                    if (currButton != null)
                    {
                        this.controlboard.SetKeypadBackLight(currButton.ButtonValue, true);
                        this.lastLightedButtonIndex = currButton.ButtonValue;
                    }
                }
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow KeypadGridView_FocusedRowChanged failed: {0}", ex);
            }
        }

        private void KeypadGridView_LostFocus(object sender, EventArgs e)
        {
            // The index is not reset here, so a later focus loss switches the same key off again.
            if (this.lastLightedButtonIndex > -1 && this.controlboard != null)
            {
                this.controlboard.SetKeypadBackLight(this.lastLightedButtonIndex, false);
            }
        }

        /// <summary>
        /// The numeric flag is stored in each keypad row, so the rows are rebuilt from mappingdata,
        /// rebound and regrouped; they then show the stored mapping, not earlier edits in this
        /// grid.
        /// </summary>
        private void cbUseNumericPredefinedConfigs_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.keypadSettings = this.GenerateMappingData(AxisDevices.Keypad);
                this.bsKeypad.DataSource = this.keypadSettings;
                // ResetBindings makes the grid reread the new list, after which the group sort
                // order has to be applied again.
                this.bsKeypad.ResetBindings(false);
                this.ApplyGroupSorting();

                this.btnApply.Enabled = true;
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow cbUseNumericPredefinedConfigs_CheckedChanged failed: {0}", ex);
            }
        }

        private void cbUseNumericPredefinedConfigs_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // The tooltip text is set from resources each time the pointer enters the
                // checkbox.
                this.toolTipcbUseNumericPredefinedConfigs.SetToolTip(this.cbUseNumericPredefinedConfigs, velveNor.Properties.Resources.AxisKeypadConfigCheckboxNumericToolTip);
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow cbUseNumericPredefinedConfigs_MouseEnter failed: {0}", ex);
            }
        }

        /// <summary>
        /// Runs a parameter dialog for a tree action: the pending key is cleared first so closing
        /// the editor commits nothing, then on OK the key is written into the row directly and
        /// tracked with its parameters; on cancel the row stays as it was.
        /// </summary>
        private void AddActionWithParameters(GridControl grid, GridView gView, GridColumn editColumn, int rowHandle, Action<AxisButtonActionKey> updateCurrentSelectionAction, ShowAxisActionParameterConfigurationWindowDelegate showParWindow, AxisButtonActionKey key, IAxisButtonData buttondata, Dictionary<int, string> overrides, AxisDevices deviceInfo)
        {
            updateCurrentSelectionAction(null);
            grid.MainView.CloseEditor();

            AxisButtonActionKey oldAction = null;
            bool canceled = false;
            // The old action comes from the stored mapping for this button, not from the grid row.
            IAxisButtonActionParameter[] parset = showParWindow(key, buttondata, overrides, deviceInfo, out oldAction, out canceled);
            if (!canceled)
            {
                gView.SetRowCellValue(rowHandle, editColumn, key);
                grid.MainView.UpdateCurrentRow();

                if (oldAction == null)
                {
                    // A button with no stored action is tracked as changing from None.
                    oldAction = AxisButtonActionData.NoneActionData.ActionKey;
                }

                this.TrackChange(buttondata, oldAction, key, true, parset);
            }
        }

        /// <summary>
        /// Opens the layout picker preset to the button's stored layout when its stored action is a
        /// layout switch, and on OK returns one parameter holding the chosen layout id and sets the
        /// button's caption.
        /// </summary>
        private IAxisButtonActionParameter[] ConfigLayoutSwitch(AxisButtonActionKey key, IAxisButtonData buttondata, Dictionary<int, string> overrides, AxisDevices deviceInfo, out AxisButtonActionKey oldKey, out bool canceled)
        {
            canceled = true;
            oldKey = null;
            if (key == null || this.parent == null || buttondata == null || overrides == null)
            {
                return null;
            }
            int actionid = key.KeyId;
            Guid? selectedLayout = null;

            // The stored actions for the device give the old key and the preset shown in the
            // dialog.
            var presets = this.mappingdata[deviceInfo];
            if (presets != null)
            {
                AxisButtonActionData data = null;
                if (presets.TryGetValue(buttondata, out data) && data != null)
                {
                    oldKey = data.ActionKey;
                    if (data.IsKeyOfThis(AxisButtonMappableActions.SwitchLayout))
                    {
                        selectedLayout = data.GetParValue<Guid>(buttondata, 0);
                    }
                }
            }

            IAxisButtonActionParameter[] result = null;
            using (SwitchLayoutForm diag = new SwitchLayoutForm(this.parent.Layouts, buttondata.DeviceDescription, buttondata.Caption, selectedLayout))
            {
                if (diag.ShowDialog() == DialogResult.OK)
                {
                    result = new IAxisButtonActionParameter[]
                    {
                        new NoWriterActionData<Guid>(diag.LayoutId)
                    };

                    // The caption shows the name of the chosen layout.
                    this.ApplyOverride(overrides, buttondata, velveNor.Properties.Resources.SwitchLayoutActionValueFormat, this.parent.GetLayoutName(diag.LayoutId));
                    canceled = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the signal dialog preset to the stored channel and value settings when the
        /// button's stored action writes a channel, and on OK returns three parameters: channel id,
        /// channel name and the value.
        /// </summary>
        private IAxisButtonActionParameter[] ConfigSetSignal(AxisButtonActionKey key, IAxisButtonData buttondata, Dictionary<int, string> overrides, AxisDevices deviceInfo, out AxisButtonActionKey oldKey, out bool canceled)
        {
            canceled = true;
            oldKey = null;
            if (key == null || this.parent == null || buttondata == null || overrides == null)
            {
                return null;
            }
            int actionid = key.KeyId;
            string selectedChannel = string.Empty;
            DynValueTextSettings selectedValueSettings = null;

            var presets = this.mappingdata[deviceInfo];
            if (presets != null)
            {
                AxisButtonActionData data = null;
                if (presets.TryGetValue(buttondata, out data) && data != null)
                {
                    oldKey = data.ActionKey;
                    if(data.IsKeyOfThis(AxisButtonMappableActions.ChannelWrite))
                    {
                        // The channel id is the first stored parameter and the value settings come
                        // from the third.
                        selectedChannel = data.GetParValue<string>(buttondata, 0);
                        ActionDynValueText par2 = data.GetPar(buttondata, 2) as ActionDynValueText; // to avoid writer exception
                        if (par2 != null)
                        {
                            selectedValueSettings = par2.ValueSettings;
                        }
                    }
                }
            }

            IAxisButtonActionParameter[] result = null;
            using (SetSignalValueForm diag = new SetSignalValueForm(buttondata.DeviceDescription, buttondata.Caption, this.parent.Host, selectedChannel, selectedValueSettings))
            {
                if (diag.ShowDialog() == DialogResult.OK)
                {
                    result = new IAxisButtonActionParameter[]
                    {
                        new NoWriterActionData<string>(diag.ChannelId),
                        new NoWriterActionData<string>(diag.ChannelName),
                        new ActionDynValueText(diag.SignalValueSettings, this.parent)
                    };

                    // The caption combines the chosen value description and channel name.
                    this.ApplyOverride(overrides, buttondata, velveNor.Properties.Resources.SetSignalActionValue, diag.SignalValueDescription, diag.ChannelName);
                    canceled = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the trigger dialog preset to the stored rule when the button's stored action is a
        /// scenario switch; on OK it returns a one-parameter set holding the rule, or null when the
        /// dialog gives no rule, and in both cases is not cancelled.
        /// </summary>
        private IAxisButtonActionParameter[] ConfigScenarioLayoutSwitch(AxisButtonActionKey key, IAxisButtonData buttondata, Dictionary<int, string> overrides, AxisDevices deviceInfo, out AxisButtonActionKey oldKey, out bool canceled)
        {
            canceled = true;
            oldKey = null;
            if (key == null || this.parent == null || buttondata == null || overrides == null)
            {
                return null;
            }
            int actionid = key.KeyId;
            int? selectedRuleId = null;

            var presets = this.mappingdata[deviceInfo];
            if (presets != null)
            {
                AxisButtonActionData data = null;
                if (presets.TryGetValue(buttondata, out data) && data != null)
                {
                    oldKey = data.ActionKey;
                    if (data.IsKeyOfThis(AxisButtonMappableActions.ScenarioLayoutSwitch))
                    {
                        Rule val = data.GetParValue<Rule>(buttondata, 0);
                        if (val != null)
                        {
                            selectedRuleId = val.Id;
                        }
                    }
                }
            }

            IAxisButtonActionParameter[] result = null;
            using (ConfigureTriggerForm diag = new ConfigureTriggerForm(this.parent.ScenarioRules, buttondata.DeviceDescription, buttondata.Caption, selectedRuleId))
            {
                if (diag.ShowDialog() == DialogResult.OK)
                {
                    Rule rule = diag.GetRule();
                    if (rule != null)
                    {
                        // The rule's id text is stored with the rule as its setting string.
                        result = new IAxisButtonActionParameter[]
                        {
                            new NoWriterActionData<Rule>(rule, rule.Id.ToString())
                        };
                    }

                    // With no rule the caption is built with an empty trigger name.
                    this.ApplyOverride(overrides, buttondata, velveNor.Properties.Resources.SwitchScenarioLayoutAction, rule != null ? rule.TriggerName : string.Empty);
                    canceled = false;
                }
            }

            return result;

        }

        /// <summary>
        /// Formats the caption and stores it under the button value, replacing any earlier caption
        /// for that button.
        /// </summary>
        private void ApplyOverride(Dictionary<int, string> overrides, IAxisButtonData buttondata, string captionFormat, params object[] captionPars)
        {
            if (overrides == null || buttondata == null)
            {
                return;
            }

            string newOverride = string.Format(captionFormat, captionPars);
            if (overrides.ContainsKey(buttondata.ButtonValue))
            {
                overrides[buttondata.ButtonValue] = newOverride;
            }
            else
            {
                overrides.Add(buttondata.ButtonValue, newOverride);
            }
        }

        /// <summary>
        /// Dispose the resources used by the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaches the handlers attached in code and disposes the objects built at run time;
            // the null checks cover the grids that were never built for absent devices.
            if (disposing)
            {
                // unsubscribe events
                if (this.KeypadGridView != null)
                {
                    this.KeypadGridView.FocusedRowChanged -= this.KeypadGridView_FocusedRowChanged;
                    this.KeypadGridView.LostFocus -= this.KeypadGridView_LostFocus;                    
                }
                if (this.cbUseNumericPredefinedConfigs != null)
                {
                    this.cbUseNumericPredefinedConfigs.CheckedChanged -= this.cbUseNumericPredefinedConfigs_CheckedChanged;
                    this.cbUseNumericPredefinedConfigs.MouseEnter -= this.cbUseNumericPredefinedConfigs_MouseEnter;
                }

                if (components != null)
                {
                    components.Dispose();
                }

                if (this.repositoryKeypadActions != null)
                {
                    this.repositoryKeypadActions.QueryResultValue -= this.repository_QueryResultValue;
                    this.repositoryKeypadActions.QueryPopUp -= this.repository_QueryPopUp;
                    this.repositoryKeypadActions.Dispose();
                }
                if (this.repositoryKeypadButtons != null)
                {
                    this.repositoryKeypadButtons.Dispose();
                }
                if (this.repositoryJogDialButtons != null)
                {
                    this.repositoryJogDialButtons.Dispose();
                }
                if (this.repositoryJogDialActions != null)
                {
                    this.repositoryJogDialActions.QueryResultValue -= this.repository_QueryResultValue;
                    this.repositoryJogDialActions.QueryPopUp -= this.repository_QueryPopUp;
                    this.repositoryJogDialActions.Dispose();
                }

                if (this.repositoryKeypadPopupControl != null)
                {
                    this.repositoryKeypadPopupControl.Dispose();
                }
                if (this.repositoryJogDialPopupControl != null)
                {
                    this.repositoryJogDialPopupControl.Dispose();
                }

                if (this.tvJogDialActions != null)
                {
                    this.tvJogDialActions.AfterSelect -= this.tvActions_AfterSelect;
                    this.tvJogDialActions.NodeMouseClick -= this.tvActions_NodeMouseClick;
                    this.tvJogDialActions.Dispose();
                }
                if (this.ilJogDialActions != null)
                {
                    this.ilJogDialActions.Dispose();
                }
                if (this.tvKeypadActions != null)
                {
                    this.tvKeypadActions.AfterSelect -= this.tvActions_AfterSelect;
                    this.tvKeypadActions.NodeMouseClick -= this.tvActions_NodeMouseClick;
                    this.tvKeypadActions.Dispose();
                }
                if (this.ilKeypadActions != null)
                {
                    this.ilKeypadActions.Dispose();
                }

                if (this.bsJogDial != null)
                {
                    this.bsJogDial.Dispose();
                }
                if (this.bsKeypad != null)
                {
                    this.bsKeypad.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing with Cancel disposes every parameter set chosen since the last apply, since
            // these were never handed to ApplyConfig; after an apply the track is empty and
            // nothing is disposed.
            base.OnFormClosing(e);
            try
            {
                if (base.DialogResult == DialogResult.Cancel && this.parameterSetTrack != null)
                {
                    qualeliaLogger.DebugFormat("Axis config form canceled: disposing pars");

                    foreach (IAxisButtonActionParameter[] currentSet in this.parameterSetTrack.Values)
                    {
                        if (currentSet != null)
                        {
                            foreach (IAxisButtonActionParameter par in currentSet)
                            {
                                if (par != null)
                                {
                                    par.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow OnFormClosing failed: {0}", ex);
            }
        }

        /// <summary>
        /// Writes the grid state into the mapping only when something changed since the last apply.
        /// </summary>
        private void ApplyCurrentConfig()
        {
            if (!this.btnApply.Enabled)
            {
                return;
            }

            // Both row lists, the numeric flag, the tracked parameter sets and the
            // apply-to-all-views flag go to ApplyConfig; a list is null for a device whose grid
            // was never built.
            this.mappingdata.ApplyConfig(this.jogdialSettings, this.keypadSettings, this.parent, this.cbUseNumericPredefinedConfigs.Checked, this.parameterSetTrack, this.cbApplyAllCamViews.Checked);
            this.btnApply.Enabled = false;

            if (this.oldActionKeysTrack.Count > 0)
            {
                foreach (KeyValuePair<IAxisButtonData, int> entry in this.oldActionKeysTrack)
                {
                    // For each button whose action changed, the parameters of its previous action
                    // id are cleaned in the mapping.
                    this.mappingdata.CleanPars(entry.Value, entry.Key);
                }
            }
            // Tracking restarts so the next changes are measured against this applied state.
            this.oldActionKeysTrack.Clear();
            this.parameterSetTrack.Clear();
        }

        /// <summary>
        /// Records a button's change and enables Apply. For a button stored with key 5: choosing
        /// key 7 saves 5 as its old id; choosing 5 again matches the saved id and removes the
        /// entry; choosing 9 afterwards saves 5 once more.
        /// </summary>
        private void TrackChange(IAxisButtonData buttondata, AxisButtonActionKey oldKey, AxisButtonActionKey currKey, bool updateParSet, IAxisButtonActionParameter[] parset = null)
        {
            // Without a button or an old key nothing is tracked and Apply is not enabled.
            if (buttondata == null || oldKey == null)
            {
                return;
            }

            qualeliaLogger.DebugFormat("Axis configuration changed tracked;\r\n\t* device = {0}\r\n\t* button = {1}\r\n\t* old action = {2}\r\n\t* new action = {3}\r\n\t* update parameters = {4}", buttondata.Device, buttondata.Caption, oldKey.Caption, currKey != null ? currKey.Caption : "NO CURRENT KEY", updateParSet);

            int oldActionKeyId;
            if (!this.oldActionKeysTrack.TryGetValue(buttondata, out oldActionKeyId))
            {
                // nothing stored since last applied configuration
                if (currKey == null || currKey.KeyId != oldKey.KeyId)
                {
                    // if new key is diverse from the old one, keep track of the old id
                    this.oldActionKeysTrack.Add(buttondata, oldKey.KeyId);
                }
            }
            else
            {
                // a change has been already registered since last apply
                if (currKey != null && oldActionKeyId == currKey.KeyId)
                {
                    // if new key is same as the old one, remove from the track list
                    this.oldActionKeysTrack.Remove(buttondata);
                }
            }

            // Any earlier parameter set for the button is dropped; a new one is stored only when
            // updateParSet is set, and it may be null.
            this.parameterSetTrack.Remove(buttondata);
            if (updateParSet)
            {
                this.parameterSetTrack.Remove(buttondata);
                this.parameterSetTrack.Add(buttondata, parset);
            }

            // Enabling Apply here is what lets ApplyCurrentConfig run on Apply or Ok.
            if (!this.btnApply.Enabled)
            {
                this.btnApply.Enabled = true;
            }
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                this.ApplyCurrentConfig();
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow btnApply_Click failed: {0}", ex);
            }
        }

        /// <summary>
        /// Ok applies pending changes before closing; its DialogResult is OK, so OnFormClosing
        /// keeps the parameter sets.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.ApplyCurrentConfig();
                this.Close();
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow btnOk_Click failed: {0}", ex);
            }
        }

        /// <summary>
        /// Only replaces the grid rows with the defaults; nothing is written to the mapping until
        /// Apply or Ok.
        /// </summary>
        private void btnLoadDefault_Click(object sender, EventArgs e)
        {
            try
            {
                this.LoadDefaultConfig();
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("AxisControlBoardConfigWindow btnLoadDefault_Click failed: {0}", ex);
            }
        }
    }
}
