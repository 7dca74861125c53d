/*
 * Shows and edits one camera's basic settings in a wizard page: name, enabled switch, camera type
 * picked from a tree, recording mode and live-video option, plus Status, Diagnostics and Preview
 * tabs for cameras that already exist. InitBindings must run before the page is used; it fills the
 * type tree and binds each editor to vm, some two-way and some one-way. The tree event handlers
 * keep the focused node, lastSelectedItem and vm.CamType in step, refuse focus to category nodes
 * and unsupported types, and draw those nodes in their own style. Tab switches and the host's show
 * and hide calls are passed on to the ICameraTabbedInfo control inside the selected tab.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraOverview;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.Utility.Forms;

namespace qualelia.CaptureCAM.Controls.ServerConfig.WizardPages {
  public partial class CameraInfoControl : WizardBaseDesigner, IBodyControlWatcher, IEditable {
    /// <summary>
    /// Identifies the one column the constructor adds; the tree hides its headers, so this name is
    /// never shown.
    /// </summary>
    private const string CamTypeTreeColumnName = "camTypeTreeColumn";
    /// <summary>
    /// Caption for any CameraRecordingMode value that has no entry in
    /// CameraConfigViewModel.RecModeTexts.
    /// </summary>
    private const string NotYetDefinedRecordingMode = "NOT YET DEFINED RECORDING MODE";
    /// <summary>
    /// These fonts and brushes are created on the first custom draw that needs them, reused for
    /// every later node and disposed in Dispose.
    /// </summary>
    private Font categoryFont;
    private Font notSupportedCamTypeFont;
    private Brush categoryForegroundBrush;
    private Brush notSupportedCamTypeForegroundBrush;
    /// <summary>
    /// Compared by reference to skip repeated work, and to stop the FocusedNodeChanged handler from
    /// calling back into the setter.
    /// </summary>
    private CamConfigType lastSelectedItem;
    private IBindableComponent[] bindedControls;
    /// <summary>
    /// True only while the IsEnabled binding is being added, so tsDisableCam_EditValueChanging does
    /// not prompt for the value the binding writes.
    /// </summary>
    private bool bIgnoreDisableChanges;
    private bool bReadOnly;

    public CamConfigType SelectedItem {
      get {
        // Returns null both when nothing is focused and when the focused node is a category, whose
        // record is not a CamConfigType.
        if(trCamTypes.FocusedNode == null) return null;
        return trCamTypes.GetDataRecordByNode(trCamTypes.FocusedNode) as CamConfigType;
      }
      set {
        // Setting FocusedNode below raises FocusedNodeChanged, which passes the same value back
        // here; this check ends that loop.
        if(lastSelectedItem == value) return;
        lastSelectedItem = value;

        // With a null value or an empty tree, only the focus is cleared; vm.CamType keeps its old
        // value.
        if(value == null || !trCamTypes.HasChildren) {
          if(trCamTypes.FocusedNode != null) {
            trCamTypes.FocusedNode = null;
          }
          return;
        }

        // Walks each top-level node depth-first; the first match gets focus and its type is
        // written to vm.CamType.
        foreach(var node in trCamTypes.Nodes) {
          var nextNode = SearchTypeNode(node as TreeListNode, value);
          if(nextNode != null) {
            if(trCamTypes.FocusedNode != nextNode) {
              trCamTypes.FocusedNode = nextNode;
            }
            if(vm != null) {
              vm.CamType = value;
            }
            return;
          }
        }

        // When no node matches, focus is cleared but vm.CamType still receives the value, so the
        // model can hold a type the tree does not show.
        if(trCamTypes.FocusedNode != null) {
          trCamTypes.FocusedNode = null;
        }
        if(vm != null) {
          vm.CamType = value;
        }
      }
    }

    /// <summary>
    /// Raised from FocusedNodeChanged whenever the new type differs from lastSelectedItem, even
    /// when that type is not taken over.
    /// </summary>
    public event Action CamTypeChanged;

    /// <summary>
    /// Indicates whether the controls value can be changed by the user.
    /// </summary>
    public bool ReadOnly {
      get { return bReadOnly; }
      // Only stores the flag; the editors get their read-only state from the bindings to vm's
      // ReadOnly property in InitBindings.
      set {
        if(bReadOnly == value) return;
        bReadOnly = value;
      }
    }

    public CameraInfoControl() {
      InitializeComponent();
      bReadOnly = false;

      // Replaces the designer's captions and page texts with the project's resource strings.
      tpStatus.Caption = Properties.Resources.CameraInfoControl_TabStatus_Caption;
      tpDiagnostics.Caption = Properties.Resources.CameraInfoControl_TabDiagnostics_Caption;
      tpPreview.Caption = Properties.Resources.CameraInfoControl_TabPreview_Caption;
      
      tpStatus.PageText = Properties.Resources.CameraInfoControl_TabStatus_Caption;
      tpDiagnostics.PageText = Properties.Resources.CameraInfoControl_TabDiagnostics_Caption;
      tpPreview.PageText = Properties.Resources.CameraInfoControl_TabPreview_Caption;

      // The tree shows nothing without a column; VisibleIndex 0 makes this one visible.
      trCamTypes.Columns.Add(new TreeListColumn() { VisibleIndex = 0, Name = CamTypeTreeColumnName });

      // Fills the image collection that tsDisableCam draws from in its CustomImage style.
      icSwitches.AddImageStrip(Properties.Resources.togglestrip);

      bindedControls = new IBindableComponent[]{
        txtCamName,
        tsDisableCam,
        trCamTypes,
        rgCamRecMode,
        chkEnableLiveVideo,
        lblCameraId,
        layoutItemCamStatus,
        layoutItemCamStatusCaption,
        layoutItemCamIdCaption,
        layoutItemCamId,
        tabPaneDetails,
        layoutItemChkEnableLiveVideo,
      };

      InitCamRecordModes();
    }

    private void InitCamRecordModes() {
      // AddEnum makes one radio item per CameraRecordingMode value and this lambda gives its
      // caption; a value missing from RecModeTexts is shown as NotYetDefinedRecordingMode.
      rgCamRecMode.Properties.Items.AddEnum(typeof(CameraRecordingMode), oItem => {
        var recordMode = (CameraRecordingMode)oItem;
        string recordModeTxt;
        if(!CameraConfigViewModel.RecModeTexts.TryGetValue(recordMode, out recordModeTxt))
          recordModeTxt = NotYetDefinedRecordingMode;
        return recordModeTxt;
      });
    }

    /// <summary>
    /// Replaces the page's content with the given control, filling the page; with a null control
    /// the page is hidden and its old content left in place.
    /// </summary>
    private void InitDetailsTabPage(TabNavigationPage tp, Control control) {
      if(control != null) {
        tp.Controls.Clear();
        control.Dock = DockStyle.Fill;
        tp.Controls.Add(control);
      }
      else {
        tp.PageVisible = false;
      }
    }

    /// <summary>
    /// Order matters here: the tree gets its data before SelectedItem searches it, and
    /// InitDetailsTab runs after the bindings.
    /// </summary>
    public override void InitBindings(CameraConfigViewModel camConfigViewModel) {
      bReadOnly = false;

      layout.UseLocalBindingContext = true;

      trCamTypes.DataSource = camConfigViewModel.ServerConfigVm.CamTypesTree;
      // The designer hides expand buttons and turns off expanding on double-click, so expanding
      // every node here is the only way the camera types become visible.
      trCamTypes.ExpandAll();

      // OnPropertyChanged writes each keystroke to vm at once rather than on validation.
      txtCamName.DataBindings.Add("Text", vm, "CameraName", false, DataSourceUpdateMode.OnPropertyChanged);
      errorprovider.DataSource = vm;

      // Adding the binding writes IsEnabled into the switch, which raises EditValueChanging; the
      // flag keeps that write from opening the revert dialog.
      bIgnoreDisableChanges = true;
      tsDisableCam.DataBindings.Add("EditValue", vm, "IsEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
      bIgnoreDisableChanges = false;

      // Focuses the node matching vm.CamType; if lastSelectedItem already holds that type, the
      // setter returns without doing anything.
      SelectedItem = vm.CamType;
      rgCamRecMode.DataBindings.Add("EditValue", vm, "RecordingMode", false, DataSourceUpdateMode.OnPropertyChanged);
      chkEnableLiveVideo.DataBindings.Add("Checked", vm, nameof(CameraConfigViewModel.EnableLiveVideoWhenNotRecording), false, DataSourceUpdateMode.OnPropertyChanged);
      // One-way binding with formatting on, so RecordingMode is converted before being written to
      // Enabled.
      chkEnableLiveVideo.DataBindings.Add("Enabled", vm, nameof(CameraConfigViewModel.RecordingMode), true, DataSourceUpdateMode.Never);
      lblCameraId.DataBindings.Add("Text", vm, "CameraId", false, DataSourceUpdateMode.Never);

      // These four layout items take their content visibility from IsNewCamera, one way and with
      // conversion.
      layoutItemCamStatus.DataBindings.Add("ContentVisible", vm, "IsNewCamera", true, DataSourceUpdateMode.Never);
      layoutItemCamStatusCaption.DataBindings.Add("ContentVisible", vm, "IsNewCamera", true, DataSourceUpdateMode.Never);
      layoutItemCamIdCaption.DataBindings.Add("ContentVisible", vm, "IsNewCamera", true, DataSourceUpdateMode.Never);
      layoutItemCamId.DataBindings.Add("ContentVisible", vm, "IsNewCamera", true, DataSourceUpdateMode.Never);

      // Two-way, so a tab picked by the user is written to vm and restored the next time the page
      // is bound.
      tabPaneDetails.DataBindings.Add("SelectedPageIndex", vm, nameof(CameraConfigViewModel.SelectedInfoTabIndex), false, DataSourceUpdateMode.OnPropertyChanged);

      txtCamName.DataBindings.Add("ReadOnly", vm, "ReadOnly", false, DataSourceUpdateMode.Never);
      tsDisableCam.DataBindings.Add("ReadOnly", vm, "ReadOnly", false, DataSourceUpdateMode.Never);
      rgCamRecMode.DataBindings.Add("ReadOnly", vm, "ReadOnly", false, DataSourceUpdateMode.Never);
      // The tree and the live-video layout item bind Enabled to vm's ReadOnly with formatting on,
      // while the other editors bind their own ReadOnly property.
      trCamTypes.DataBindings.Add("Enabled", vm, "ReadOnly", true, DataSourceUpdateMode.Never);
      chkEnableLiveVideo.DataBindings.Add("ReadOnly", vm, "ReadOnly", false, DataSourceUpdateMode.Never);
      layoutItemChkEnableLiveVideo.DataBindings.Add("Enabled", vm, "ReadOnly", true, DataSourceUpdateMode.Never);


      InitDetailsTab();
      // Taken from the camConfigViewModel parameter, not from vm.
      ReadOnly = camConfigViewModel.ConfigReadOnly;
    }

    public override IBindableComponent[] GetBindedControls() {
      return bindedControls;
    }

    private void InitDetailsTab() {
      // Called first so that CamStatusControl, CamStatisticsControl and CamPreviewControl are read
      // after it has run.
      vm.InitInfoControls();
      if(!vm.IsNewCamera) {
        layoutItemTabPaneDetails.ContentVisible = true;
        InitDetailsTabPage(tpStatus, vm.CamStatusControl);
        InitDetailsTabPage(tpDiagnostics, vm.CamStatisticsControl);
        InitDetailsTabPage(tpPreview, vm.CamPreviewControl);
        ICameraTabbedInfo camTabControl;
        // Stores the ICameraTabbedInfo of the selected page, or null, in vm.SelectedTabControl;
        // ReloadOwn later notifies that control.
        if (TryGetTabbedInfoControl(out camTabControl)) {
          vm.SelectedTabControl = camTabControl;
        }
        else {
          vm.SelectedTabControl = null;
        }
      }
      else {
        layoutItemTabPaneDetails.ContentVisible = false;
      }
    }

    /// <summary>
    /// Depth-first search that matches when type.CompareTo(nodeType.Type) returns 0; category nodes
    /// never match but their children are searched, and the first match in tree order is returned.
    /// </summary>
    private TreeListNode SearchTypeNode(TreeListNode node, CamConfigType type) {
      if(node == null) return null;
      var nodeType = trCamTypes.GetDataRecordByNode(node) as CamConfigType;
      if(nodeType != null && type.CompareTo(nodeType.Type) == 0) return node;

      if(!node.HasChildren) return null;

      foreach(var child in node.Nodes) {
        var retrievedNode = SearchTypeNode(child as TreeListNode, type);
        if(retrievedNode != null) {
          return retrievedNode;
        }
      }
      return null;
    }

    private void trCamTypes_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e) {
      // A node with no record is allowed to take focus; only categories and unsupported camera
      // types are refused.
      var data = trCamTypes.GetDataRecordByNode(e.Node);
      CamConfigType newFocusType = e.Node == null ? null : data as CamConfigType;
      if(data != null && newFocusType == null) {
        // only the category nodes are not of data type CamConfigType, the category shouldn't be focused
        e.CanFocus = false;
      }
      else if(newFocusType != null && !newFocusType.CamTypeSupportedByServer) {
        // shouldn't be able to select a camera node of the type that's disabled (unsupported by server)
        e.CanFocus = false;
      }
    }

    ///<summary>
    /// If the focused node changed, take over the camera type of the node
    /// and raise CamTypeChanged
    ///</summary>
    private void trCamTypes_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
      var data = trCamTypes.GetDataRecordByNode(e.Node);
      // A null node yields a null type, which clears SelectedItem if it is taken over below.
      CamConfigType newFocusType = e.Node == null ? null : data as CamConfigType;

      if(newFocusType == lastSelectedItem) return; // same selection shown, no change
      // An unsupported type is not written to SelectedItem, so lastSelectedItem and vm.CamType
      // keep their earlier values.
      if(newFocusType == null || newFocusType.CamTypeSupportedByServer) {
        // should be able to focus a category node (type null) OR focus a node when camera type is supported by server
        SelectedItem = newFocusType;
      }
      if(CamTypeChanged != null) CamTypeChanged();
    }

    /// <summary>
    /// Select the double clicked camera type and go to the next page
    /// </summary>
    private void trCamTypes_DoubleClick(object sender, EventArgs e) {
      var treeList = sender as TreeList;
      if(treeList == null) return;

      // MousePosition is in screen coordinates and must be converted to the tree's client
      // coordinates before hit testing.
      TreeListHitInfo hitInfo = treeList.CalcHitInfo(treeList.PointToClient(MousePosition));

      //check if we clicked on a valid node
      if(hitInfo.Node == null) return;

      var data = treeList.GetDataRecordByNode(hitInfo.Node);
      CamConfigType clickedType = data as CamConfigType;

      //a category node was clicked
      if(data != null && clickedType == null) return;

      // A null clickedType here means a node without a record; the setter then clears focus and no
      // page change follows.
      if(clickedType == null || clickedType.CamTypeSupportedByServer) {
        SelectedItem = clickedType;
        if(clickedType != null) {
          RaiseSelectNextPage(); // go to next when camera type selected
        }
      }
    }

    /// <summary>
    /// Category nodes are drawn bold black, unsupported camera types italic gray; both are offset 2
    /// pixels and marked Handled so default drawing is skipped, and all other nodes are drawn
    /// normally.
    /// </summary>
    private void trCamTypes_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) {
      if(e.Node == null) return;
      //only the category nodes are not of data type CamConfigType
      var data = trCamTypes.GetDataRecordByNode(e.Node);
      CamConfigType cType = data as CamConfigType;
      //if the cType is not supported by the server, draw it grey and italic
      if(cType != null && !cType.CamTypeSupportedByServer) {
        if(notSupportedCamTypeFont == null)
          notSupportedCamTypeFont = new Font(e.Appearance.Font.Name, e.Appearance.Font.Size, FontStyle.Italic);
        if(notSupportedCamTypeForegroundBrush == null)
          notSupportedCamTypeForegroundBrush = new SolidBrush(Color.Gray);
        var bounds = e.Bounds;
        bounds.Offset(2, 0);
        // Draws CamTypeDescription rather than the cell's display text.
        e.Cache.DrawString(cType.CamTypeDescription, notSupportedCamTypeFont, notSupportedCamTypeForegroundBrush, bounds, e.Appearance.GetStringFormat());
        e.Handled = true;
      }
      if(cType == null && data != null) {
        //if the data is a category, draw with custom font
        if(categoryFont == null) {
          categoryFont = new Font(e.Appearance.Font.Name, e.Appearance.Font.Size, FontStyle.Bold);
        }
        if(categoryForegroundBrush == null) {
          categoryForegroundBrush = new SolidBrush(Color.Black);
        }
        var bounds = e.Bounds;
        bounds.Offset(2, 0);
        // Categories show the display text of column 0.
        e.Cache.DrawString(e.Node.GetDisplayText((object)0), categoryFont, categoryForegroundBrush, bounds, e.Appearance.GetStringFormat());
        e.Handled = true;
      }
    }

    /// <summary>
    /// Shows a tooltip only over camera types the server does not support, with SupportedMajor and
    /// SupportedMinor formatted into the resource text.
    /// </summary>
    private void ttc_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e) {
      var treeList = e.SelectedControl as TreeList;
      if (treeList == null) return;

      TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.ControlMousePosition);
      if (hitInfo.Node == null) return;
      var camType = treeList.GetDataRecordByNode(hitInfo.Node) as CamConfigType;
      if (camType == null || camType.CamTypeSupportedByServer) return;

      // Tying the tooltip object to the node and column makes it refresh when the mouse moves to
      // another cell.
      var tooltipInfo = new TreeListCellToolTipInfo(hitInfo.Node, hitInfo.Column, null);
      var toolTipString = string.Format(Properties.Resources.CameraConfiguration_CamTypeNotSupported,
        camType.SupportedMajor, camType.SupportedMinor);
      e.Info = new ToolTipControlInfo(tooltipInfo, toolTipString);
    }

    protected override string NodeName { get { return Properties.Resources.CameraConfiguration_Info; } }

    public override void OnClicked() {
      this.UpdateBodyControl(this, vm.CamConfigVmId);
    }

    public override CamConfigControlType ControlType { get { return CamConfigControlType.Info; } }

    protected override void Dispose(bool disposing) {
      if(disposing) {
        // will dispose the nodes and columns
        trCamTypes.DataSource = null;
        trCamTypes.DataBindings.Clear();
        categoryFont?.Dispose();
        categoryFont = null;
        categoryForegroundBrush?.Dispose();
        categoryForegroundBrush = null;
        notSupportedCamTypeFont?.Dispose();
        notSupportedCamTypeForegroundBrush?.Dispose();
        // Control.Dispose also disposes child controls, so the tab contents placed by
        // InitDetailsTabPage are removed first and not disposed with this control.
        tpStatus?.Controls.Clear();
        tpDiagnostics?.Controls.Clear();
        tpPreview?.Controls.Clear();
        components?.Dispose();
      }
      base.Dispose(disposing);
    }
    private void tabPaneDetails_SelectedPageChanged(object sender, SelectedPageChangedEventArgs e) {
      if(vm != null) {
        // The page being left is told it is hidden before the new page is told it is shown, both
        // with vm.
        HandleTabChange(e.OldPage as TabNavigationPage, (inf) => inf.OnHide(vm));
        HandleTabChange(e.Page as TabNavigationPage, (inf) => inf.OnShown(vm));
      }
    }
    /// <summary>
    /// Only the first child of the page is checked, which is where InitDetailsTabPage puts the tab
    /// content.
    /// </summary>
    private void HandleTabChange(TabNavigationPage page, Action<ICameraTabbedInfo> action) {
      if(page != null && page.Controls.Count > 0 && action != null) {
        var tabPage = page.Controls[0] as ICameraTabbedInfo;
        if(tabPage != null) {
          action(tabPage);
        }
      }
    }

    /// <summary>
    /// When the host hides this control, the selected tab's content is notified with a null
    /// argument.
    /// </summary>
    public void HideControl(Control newControl) {
      ICameraTabbedInfo camTabbed;
      if (TryGetTabbedInfoControl(out camTabbed)) {
        camTabbed.OnHide(null);
      }
    }

    public void ShowControl(Control oldControl) {
      ICameraTabbedInfo camTabbed;
      if (TryGetTabbedInfoControl(out camTabbed)) {
        camTabbed.OnShown(null);
      }
    }

    /// <summary>
    /// Hides the tab control recorded in prevVm, then shows the one recorded in vm.
    /// </summary>
    public void ReloadOwn() {
      UpdateTabControl(prevVm, false);
      UpdateTabControl(vm, true);
    }

    /// <summary>
    /// Looks only at the first control of the selected page; returns false when there is no page,
    /// no child or a child that is not ICameraTabbedInfo.
    /// </summary>
    private bool TryGetTabbedInfoControl(out ICameraTabbedInfo infoControl) {
      var selectedPage = this.tabPaneDetails.SelectedPage;
      if (selectedPage != null && selectedPage.Controls.Count > 0) {
        infoControl = selectedPage.Controls[0] as ICameraTabbedInfo;
        return infoControl != null;
      }
      infoControl = null;
      return false;
    }

    /// <summary>
    /// Notifies the selected tab control of the view model that it is shown or hidden
    /// </summary>
    /// <param name="camVm">view model whose selected tab control is notified</param>
    /// <param name="isShown">true if the control is shown, false if it is hidden</param>
    private void UpdateTabControl(CameraConfigViewModel camVm, bool isShown) {
      if (camVm != null) {
        var viewModel = camVm.SelectedTabControl;
        if (viewModel != null) {
          if (isShown)
            viewModel.OnShown(null);
          else
            viewModel.OnHide(null);
        }
      }
    }

    private void tsDisableCam_EditValueChanging(object sender, ChangingEventArgs e) {
      // Only switching the camera off is checked; switching it on always goes through.
      if(bIgnoreDisableChanges || (bool)e.NewValue) return;
      if(vm != null && vm.HasPendingChanges) {
        // With pending changes, any answer other than No cancels the switch, so the camera stays
        // enabled.
        if(DialogForm.ShowYesNo(this.FindForm(), Properties.Resources.CameraConfiguration_RevertChanges, true, false) != ExtendedDialogResult.No) {
          e.Cancel = true;
        }
      }
    }
  }
}
