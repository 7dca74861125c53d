/*
 * Lets the user edit a camera's joystick setup in two grids: which action each button fires, and
 * per-axis tuning values. Cam must be set before LoadJoystickData runs, which fills the button
 * rows, rebuilds the action tree under five named root nodes, and then loads the axis rows. The
 * action cell opens a popup holding that tree: QueryPopUp selects the node for the row's current
 * action, a mouse pick closes the editor, and QueryResultValue writes the picked action or preset
 * into the row. The OK and Apply buttons on each tab write the rows back to Cam and disable that
 * tab's Apply until the next edit.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using System.ComponentModel;
using qualelia.Logging;
using DevExpress.XtraBars.Docking2010;

namespace qualelia.View.velveNor
{
    public partial class JoystickHotkeysForm : BaseQualeliaDxForm
    {
        /// <summary>
        /// Gap in pixels used by OnResize. With a 400-pixel-high tab, a 23-pixel Cancel button and
        /// this value of 6, the hotkeys grid gets 400 - 23 - 12 = 365 pixels.
        /// </summary>
        private const int FormControlsMargin = 6;

        /// <summary>
        /// Rows of the hotkeys grid. A row's position in this list is the button index passed to
        /// SetJoystickButtonAction, so rows must stay in the order LoadJoystickData adds them.
        /// </summary>
        private BindingList<JoystickHotkeyAction> dataJoystickButtonsCfg = new BindingList<JoystickHotkeyAction>();

        /// <summary>
        /// Rows of the axis grid. Each row is subscribed to OnPropertyChanged while it is in the
        /// list and unsubscribed before the list is rebuilt.
        /// </summary>
        private BindingList<AxisConfigurationClassPresenter> dataJoystickAxisCfg = new BindingList<AxisConfigurationClassPresenter>();

        public JoystickHotkeysForm()
        {
            InitializeComponent();
            // Mono reads no tree node names from the resources: the action tree's root nodes get the
            // names LoadJoystickData looks them up by, in the order it fills them.
            string[] rootNodeNames = { "NodeNone", "NodeGotoPreset", "NodeMove", "NodeZoom", "NodeCamera" };
            // Bounded by both counts so a tree with fewer root nodes does not throw. Names that
            // are already present are left as they are.
            for (int n = 0; n < rootNodeNames.Length && n < treeViewButtonAction.Nodes.Count; n++)
                if (string.IsNullOrEmpty(treeViewButtonAction.Nodes[n].Name))
                    treeViewButtonAction.Nodes[n].Name = rootNodeNames[n];
            // Read-only help text shown above the axis grid on the second tab.
            this.richTextBox1.Rtf = global::qualelia.View.velveNor.Properties.Resources.PTZ_JoystickAxisConfigDescription;
        }

        /// <summary>
        /// LoadJoystickData returns early when this is null, but the save and reset handlers use it
        /// without a check.
        /// </summary>
        internal CamControl Cam { get; set; }

        internal void LoadJoystickData(AxisJoystickConfiguration[] axisConfiguration)
        {
            if (Cam == null)
                return;
            // If the button list or the action list is null, the method returns before the grids,
            // the tree and the axis rows are loaded, so the axis grid stays empty too.
            string[] joystickButtons = Cam.GetJoystickButtons();
            PTZClass.JoystickButtonActions[] actions = Cam.GetJoystickButtonActions();
            PTZPreset[] presets = Cam.PtzGetPresets(0); // Update presets by 0-th profile
            if (joystickButtons == null || actions == null)
                return;

            //Grid1 configuration
            dataJoystickButtonsCfg.Clear();
            if (joystickButtons.Length != 0)
            {
                for (int i = 0; i < joystickButtons.Length; i++)
                {
                    JoystickHotkeyAction jbc = new JoystickHotkeyAction();
                    jbc.JoystickButton = new JoystickButton(joystickButtons[i], i);
                    // Filled by GetJoystickButtonAction and matched against PTZPreset.Number. If
                    // no preset matches, the name and token stay empty. If several presets match,
                    // the last one wins.
                    int presetIndex = 0;
                    PTZClass.JoystickButtonActions jba = Cam.GetJoystickButtonAction(i, out presetIndex);
                    string presetName = string.Empty;
                    string presetToken = string.Empty;
                    if(presets != null)
                        foreach(PTZPreset preset in presets)
                            if(preset.Number == presetIndex)
                            {
                                presetName = preset.Name;
                                presetToken = preset.token;
                            }
                    jbc.ButtonAction = new ButtonActionClass(jba, presetIndex, presetToken, presetName);
                    dataJoystickButtonsCfg.Add(jbc);
                }
            }
            // The grid now matches the camera, so there is nothing to apply until QueryResultValue
            // enables the button again.
            btnApply.Enabled = false;
            gridCtrlJoystickHotkeys.DataSource = dataJoystickButtonsCfg;

            //tree configuration
            //clear all the nodes
            treeViewButtonAction.Nodes["NodeNone"].ImageIndex = 9;
            treeViewButtonAction.Nodes["NodeNone"].SelectedImageIndex = 9;
            treeViewButtonAction.Nodes["NodeNone"].Nodes.Clear();
            treeViewButtonAction.Nodes["NodeNone"].Tag = PTZClass.JoystickButtonActions.None;
            treeViewButtonAction.Nodes["NodeGotoPreset"].ImageIndex = 0;
            treeViewButtonAction.Nodes["NodeGotoPreset"].SelectedImageIndex = 0;
            treeViewButtonAction.Nodes["NodeGotoPreset"].Nodes.Clear();
            treeViewButtonAction.Nodes["NodeMove"].ImageIndex = 1;
            treeViewButtonAction.Nodes["NodeMove"].SelectedImageIndex = 1;
            treeViewButtonAction.Nodes["NodeMove"].Nodes.Clear();
            treeViewButtonAction.Nodes["NodeZoom"].ImageIndex = 5;
            treeViewButtonAction.Nodes["NodeZoom"].SelectedImageIndex = 5;
            treeViewButtonAction.Nodes["NodeZoom"].Nodes.Clear();
            treeViewButtonAction.Nodes["NodeCamera"].ImageIndex = 7;
            treeViewButtonAction.Nodes["NodeCamera"].SelectedImageIndex = 7;
            treeViewButtonAction.Nodes["NodeCamera"].Nodes.Clear();
            // Each action from Cam becomes a child node tagged with its enum value. GotoPreset
            // expands into one node per preset, tagged with the PTZPreset itself, and
            // QueryResultValue relies on that difference in Tag type.
            foreach(PTZClass.JoystickButtonActions jba in actions)
            {
                if(jba == PTZClass.JoystickButtonActions.GotoPreset)
                {
                    if (presets != null)
                    {
                        foreach(PTZPreset item in presets) // Then fill
                        {
                            TreeNode parentNode = new TreeNode(item.Name, 0, 0);
                            parentNode.Tag = item;
                            treeViewButtonAction.Nodes["NodeGotoPreset"].Nodes.Add(parentNode);
                        }
                    }
                }
                else
                {
                    TreeNode parentNode = new TreeNode(ButtonActionClass.GetLocalizedJoystickActionName(jba), (int)jba - 1, (int)jba - 1); // image index = value - 1
                    parentNode.Tag = jba;
                    // Zoom and camera-switch actions get their own groups. Any other action,
                    // including values this code does not name, goes under NodeMove.
                    if (jba == PTZClass.JoystickButtonActions.ZoomIn || jba == PTZClass.JoystickButtonActions.ZoomOut)
                        treeViewButtonAction.Nodes["NodeZoom"].Nodes.Add(parentNode);
                    else if (jba == PTZClass.JoystickButtonActions.NextCam || jba == PTZClass.JoystickButtonActions.PrevCam)
                        treeViewButtonAction.Nodes["NodeCamera"].Nodes.Add(parentNode);
                    else
                        treeViewButtonAction.Nodes["NodeMove"].Nodes.Add(parentNode);
                }

            }
            treeViewButtonAction.ExpandAll();

            //Grid2 configuration
            LoadJoystickAxisConfiguration(axisConfiguration);
        }

        /// <summary>
        /// Called when popup container is shown.
        /// Select the nesessary node in tree
        /// </summary>
        private void repositoryItemPopupContainerEditAction_QueryPopUp(object sender, CancelEventArgs e)
        {
            // Runs before the popup opens, so the tree shows the row's current choice. Setting
            // SelectedNode here is not a mouse action, so treeViewButtonAction_AfterSelect does
            // not close the editor.
            ButtonActionClass btnAction = (sender as PopupContainerEdit).EditValue as ButtonActionClass;
            if (btnAction == null)
            {
                qualeliaLogger.DebugFormat("QueryPopUp. btnAction == null");
                return;
            }
            qualeliaLogger.DebugFormat("QueryPopUp. {0} {1}", btnAction.Action, btnAction.Token);
            if (btnAction.Action == PTZClass.JoystickButtonActions.GotoPreset)
            {
                foreach (TreeNode tn in treeViewButtonAction.Nodes["NodeGotoPreset"].Nodes)
                {
                    // Presets are matched by token rather than by number. If nothing matches, the
                    // previous selection stays.
                    if (((PTZPreset)tn.Tag).token == btnAction.Token)
                    {
                        treeViewButtonAction.SelectedNode = tn;
                        break;
                    }
                }
            }
            else
            {
                if (btnAction.Action == PTZClass.JoystickButtonActions.None)
                {
                    treeViewButtonAction.SelectedNode = treeViewButtonAction.Nodes["NodeNone"];
                }
                else if (btnAction.Action == PTZClass.JoystickButtonActions.NextCam || btnAction.Action == PTZClass.JoystickButtonActions.PrevCam)
                {
                    foreach (TreeNode tn in treeViewButtonAction.Nodes["NodeCamera"].Nodes)
                    {
                        if ((PTZClass.JoystickButtonActions)tn.Tag == btnAction.Action)
                        {
                            treeViewButtonAction.SelectedNode = tn;
                            break;
                        }
                    }
                }
                else if (btnAction.Action == PTZClass.JoystickButtonActions.ZoomIn || btnAction.Action == PTZClass.JoystickButtonActions.ZoomOut)
                {
                    foreach (TreeNode tn in treeViewButtonAction.Nodes["NodeZoom"].Nodes)
                    {
                        if ((PTZClass.JoystickButtonActions)tn.Tag == btnAction.Action)
                        {
                            treeViewButtonAction.SelectedNode = tn;
                            break;
                        }
                    }
                }
                else
                {
                    // Mirrors the grouping in LoadJoystickData: every action that is not None,
                    // camera or zoom is searched under NodeMove.
                    foreach (TreeNode tn in treeViewButtonAction.Nodes["NodeMove"].Nodes)
                    {
                        if ((PTZClass.JoystickButtonActions)tn.Tag == btnAction.Action)
                        {
                            treeViewButtonAction.SelectedNode = tn;
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Called when the popup closes. It edits the row's ButtonActionClass in place instead of
        /// replacing e.Value.
        /// </summary>
        private void repositoryItemPopupContainerEditAction_QueryResultValue(object sender, DevExpress.XtraEditors.Controls.QueryResultValueEventArgs e)
        {
            if (treeViewButtonAction.SelectedNode == null)
                return;

            // Root group nodes have no Tag, so picking a group header leaves the row unchanged.
            if (treeViewButtonAction.SelectedNode.Tag == null)
                return;

            ButtonActionClass btnAction = e.Value as ButtonActionClass;
            if (btnAction == null)
                return;

            // The Tag is either a PTZPreset or a JoystickButtonActions value, and the 'as' cast
            // tells them apart.
            PTZPreset preset = treeViewButtonAction.SelectedNode.Tag as PTZPreset;
            if(preset == null)
            {
                // Preset fields are reset so a row switched away from GotoPreset carries no stale
                // preset index into SetJoystickButtonAction.
                btnAction.Action = (PTZClass.JoystickButtonActions)treeViewButtonAction.SelectedNode.Tag;
                btnAction.Token = string.Empty;
                btnAction.PresetName = string.Empty;
                btnAction.PresetIndex = 0;
            }
            else
            {
                btnAction.Action = PTZClass.JoystickButtonActions.GotoPreset;
                btnAction.Token = preset.token; ;
                btnAction.PresetName = preset.Name;
                btnAction.PresetIndex = preset.Number;
            }

            // Enabled even when the pick equals the old value.
            btnApply.Enabled = true;
        }

        /// <summary>
        /// A null array returns without touching the grid or the Apply button. Each array position
        /// becomes the row's axis number, so element 0 is axis 0.
        /// </summary>
        private void LoadJoystickAxisConfiguration(AxisJoystickConfiguration[] axisConfiguration)
        {
            if (axisConfiguration == null)
                return;
            //unsubscribe from event in case Load function was already called
            foreach (AxisConfigurationClassPresenter el in dataJoystickAxisCfg)
                el.PropertyChanged -= OnPropertyChanged;

            // Subscriptions are removed above before the rows are dropped, so old rows no longer
            // reach OnPropertyChanged.
            dataJoystickAxisCfg.Clear();
            for (int n = 0; n < axisConfiguration.Length; n++)
            {
                AxisConfigurationClassPresenter ac = new AxisConfigurationClassPresenter(
                    n, axisConfiguration[n].DeadZone, axisConfiguration[n].Overlap, axisConfiguration[n].Threshold,
                    axisConfiguration[n].Sensitivity, axisConfiguration[n].CurveCoeff, axisConfiguration[n].Inverted);
                ac.PropertyChanged += OnPropertyChanged;
                dataJoystickAxisCfg.Add(ac);
            }
            gridControlAxisConfig.DataSource = dataJoystickAxisCfg;
            // Disabled last because the rows now match the input.
            btnApplySettings.Enabled = false;
        }
        private void btnResetToDefault_Click(object sender, EventArgs e)
        {
            // Resets on the camera first, then reloads from Cam.JoystickAxisConfiguration. The
            // Apply button is re-enabled because the load just disabled it.
            Cam.JoystickAxisConfigurationReset();
            LoadJoystickAxisConfiguration(Cam.JoystickAxisConfiguration);
            btnApplySettings.Enabled = true;
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            SaveJoystickButtonsConfiguration();
        }

        private void btnApplySettings_Click(object sender, EventArgs e)
        {
            SaveJoystickSettingsConfiguration();
        }
        private void JoystickHotkeysForm_Load(object sender, EventArgs e)
        {
            ApplyPopupContainerCtrlWidth();
        }

        private void treeViewButtonAction_AfterSelect(object sender, TreeViewEventArgs e)
        {
            
            // Only a mouse click on a tagged node commits. UpdateCurrentRow and CloseEditor end
            // the edit, and closing the popup makes the editor call QueryResultValue. Keyboard
            // moves leave the popup open.
            if (e.Action == TreeViewAction.ByMouse && treeViewButtonAction.SelectedNode.Tag != null)
            {
                gridCtrlJoystickHotkeys.MainView.UpdateCurrentRow();
                gridCtrlJoystickHotkeys.MainView.CloseEditor();
            }
        }

        private void gridView1_ColumnWidthChanged(object sender, DevExpress.XtraGrid.Views.Base.ColumnEventArgs e)
        {
            ApplyPopupContainerCtrlWidth();
        }

        private void ApplyPopupContainerCtrlWidth()
        {
            // The popup and tree follow the action column. A 200-pixel column gives 200 - 5 - 16 =
            // 179.
            popupContainerControl1.Width = gridColumnButtonAction.VisibleWidth - 5 - 16;
            treeViewButtonAction.Width = popupContainerControl1.Width;
        }

        private void btnCancel2_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Saves inside the click handler. The button's DialogResult then closes the form.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            this.SaveJoystickButtonsConfiguration();
        }

        private void SaveJoystickButtonsConfiguration()
        {
            // Sends every row, edited or not, using its list index as the button number. The
            // checkbox decides whether Cam applies the setting to all cameras.
            for (int n = 0; n < dataJoystickButtonsCfg.Count; n++)
                this.Cam.SetJoystickButtonAction(n, dataJoystickButtonsCfg[n].ButtonAction.Action, dataJoystickButtonsCfg[n].ButtonAction.PresetIndex, cbApplyToAllCameras.Checked);
            btnApply.Enabled = false;
        }

        private void SaveJoystickSettingsConfiguration()
        {
            foreach(AxisConfigurationClassPresenter a in dataJoystickAxisCfg)
            {
                this.Cam.SetJoystickConfiguration(a.AxisNumber, a.DeadZone, a.Overlap, a.Threshold,
                    a.Sensitivity, a.CurveCoeff, a.Inverted);
                // If clearing the flag raises PropertyChanged, OnPropertyChanged turns Apply back
                // on. That is why Apply is disabled after the loop and not before.
                a.HasPendingChanges = false;
            }
            btnApplySettings.Enabled = false;
        }

        private void btnOk1_Click(object sender, EventArgs e)
        {
            SaveJoystickSettingsConfiguration();
        }

        #region Resize and Events

        /// <summary>
        /// Both grids are sized from whichever tab is selected and pinned to its top-left corner,
        /// leaving room below for that tab's buttons and, on the axis tab, the help text.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            TabPage selected = this.tabControl1.SelectedTab;
            if (gridControlAxisConfig != null && selected != null)
            {
                gridControlAxisConfig.Size = new Size(selected.Width,
                    selected.Height - this.btnCancel2.Height - this.richTextBox1.Height - 3 * FormControlsMargin);
                gridControlAxisConfig.Location = new Point(0, 0);
            }
            if (gridCtrlJoystickHotkeys != null && selected != null)
            {
                gridCtrlJoystickHotkeys.Size = new Size(selected.Width,
                    selected.Height - this.btnCancel.Height - FormControlsMargin * 2);
                gridCtrlJoystickHotkeys.Location = new Point(0, 0);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any HasPendingChanges notification enables Apply, whatever the new value is, while
            // the other properties are ignored.
            if (e.PropertyName == "HasPendingChanges")
                btnApplySettings.Enabled = true;
        }
        #endregion
    }
}
