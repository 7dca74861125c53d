/*
 * A DevExpress grid that lists the permissions of an AssignPermissionViewModel, grouped by
 * PermissionType, and lets the user choose the cameras each permission applies to. The caller
 * builds it for a user or a group, then calls InitData to bind the view model's Permissions list
 * and the two lists that feed the row editors. UpdateData and ReInitialize rebind later and run
 * themselves on the GUI thread through SafeInvoke. For each row, CustomRowCellEdit picks a lookup
 * for Full rights and a checked combo otherwise, and both editors write the chosen value back into
 * the focused Permission when their popup closes. For users only, a read-only final value column
 * marks values overwritten by inheritance and lists the overriding group names in a tooltip.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Controls;
using qualelia.CaptureCAM.Data;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Utils;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using System.Drawing;

using GridControl = DevExpress.XtraGrid.GridControl;
using QualeliaColumn = DevExpress.XtraGrid.Columns.GridColumn;
using System.ComponentModel;

namespace qualelia.CaptureCAM.Controls.UserManagement
{
    #region AssignPermissionsGrid

    /// <summary>
    /// Grid used to assign permissions
    /// </summary>
    [System.Reflection.Obfuscation]
	public class AssignPermissionsGrid : GridControl, IFormInvoker
	{		
		#region Members

        /// <summary>
        /// Column names, not field names, which the event handlers compare against to find the
        /// assigned column and the final value column, shown only for users.
        /// </summary>
        private const string AssignedColumnName = "colValue";
        private const string FinalValueColumnName = "colFinalValue";

		private RepositoryItemCheckedComboBoxEdit repChooseCams;
		private RepositoryItemLookUpEdit repGrantAllCams;
		private GridView view;
		private QualeliaColumn colDescription;
		private QualeliaColumn colAssigned;
        private QualeliaColumn colType;
        private QualeliaColumn colFinalValue;
        private DevExpress.Utils.ToolTipController ttController;
        private DevExpress.Utils.ToolTipControlInfo ttCurrInfo;
        /// <summary>
        /// Cell for which ttCurrInfo was last built. The tooltip handler builds a new info only
        /// when the hovered cell differs from this one, and the fields start with no cell cached.
        /// </summary>
        private QualeliaColumn ttLastColumn = null;
        private int ttLastRowHandle = -1;

        /// <summary>
        /// Static fonts shared by every grid instance. The two italic fonts mark final values with
        /// and without an inheritance override.
        /// </summary>
        private static Font NoInheritanceFont = new Font("Tahoma", 7.5F, FontStyle.Italic);
        private static Font InheritanceFont = new Font("Tahoma", 8.25F, FontStyle.Bold | FontStyle.Italic);
        private static Font HeaderFont = new Font("Tahoma", 8.25F, FontStyle.Bold);

        /// <summary>
        /// Rights as the view model held them before editing. Returns null until InitData has
        /// supplied a view model.
        /// </summary>
        public List<CCUserCamerasRights> OriginalRights
        {
            get
            {
                if (dataContext == null)
                    return null;
                return dataContext.OrgRights;
            }
        }

        private AssignPermissionViewModel dataContext = null;

		#endregion
        #region Initing Stuff
        /// <summary>
        /// isGroup sets the caption of the assigned column and decides whether the final value
        /// column exists. The view and its columns are built before the repository editors that the
        /// per-row handler hands out.
        /// </summary>
        public AssignPermissionsGrid(bool isGroup)
        {
            InitGridView(isGroup);
            InitRepository();
        }

        private void InitGridView(bool isGroup)
        {
            view = new GridView();
            view.Name = "view";

            #region ColDescription
            colDescription = new QualeliaColumn();
            colDescription.Name = "colName";
            colDescription.Caption = Properties.Resources.PermissionsGrid_ColumnHeader_Description;
            colDescription.FieldName = "Description";
            colDescription.OptionsColumn.AllowEdit = false;
            colDescription.OptionsColumn.AllowFocus = false;
            colDescription.OptionsColumn.AllowGroup = DefaultBoolean.False;
            colDescription.OptionsColumn.AllowSort = DefaultBoolean.False;
            colDescription.OptionsColumn.ReadOnly = true;
            colDescription.OptionsColumn.FixedWidth = false;
            colDescription.OptionsFilter.AllowAutoFilter = false;
            colDescription.OptionsFilter.AllowFilter = false;
            colDescription.Visible = true;
            colDescription.VisibleIndex = 0;
            #endregion
            #region ColAssigned
            // The only column meant for editing. Its editor is not set here but chosen for each
            // row in view_CustomRowCellEdit.
            colAssigned = new QualeliaColumn();
            colAssigned.Name = AssignedColumnName;
            colAssigned.Caption = isGroup ? Properties.Resources.PermissionsGrid_ColumnHeader_AssignedValueUserGroup : Properties.Resources.PermissionsGrid_ColumnHeader_AssignedValueUser;
            colAssigned.FieldName = "AssignedValue";

            colAssigned.OptionsColumn.AllowGroup = DefaultBoolean.False;
            colAssigned.OptionsColumn.AllowSort = DefaultBoolean.False;
            colAssigned.OptionsFilter.AllowAutoFilter = false;
            colAssigned.OptionsFilter.AllowFilter = false;
            colAssigned.Visible = true;
            colAssigned.VisibleIndex = 1;
            #endregion
            #region ColType
            // GroupIndex 0 together with GroupCount 1 places the rows under one group row per
            // PermissionType value.
            colType = new QualeliaColumn();
            colType.Name = "colType";
            colType.Caption = Properties.Resources.PermissionsGrid_ColumnHeader_EffectiveValue;
            colType.FieldName = "PermissionType";
            colType.OptionsColumn.AllowGroup = DefaultBoolean.True;
            colType.GroupIndex = 0;
            colType.GroupInterval = DevExpress.XtraGrid.ColumnGroupInterval.Value;
            colDescription.OptionsColumn.AllowEdit = false;
            colType.OptionsColumn.AllowSort = DefaultBoolean.True;
            colType.OptionsFilter.AllowAutoFilter = false;
            colType.OptionsFilter.AllowFilter = false;
            colType.Visible = true;
            colType.VisibleIndex = 2;
            #endregion

            view.Columns.AddRange(new QualeliaColumn[] { colDescription, colAssigned, colType });

            // For groups colFinalValue stays null. The handlers still work because they match
            // columns by name, and Dispose skips a null column.
            if (!isGroup)
            {
                #region ColFinal
                colFinalValue = new QualeliaColumn();
                colFinalValue.Name = FinalValueColumnName;
                colFinalValue.Caption = Properties.Resources.PermissionsGrid_ColumnHeader_FinalValue;
                colFinalValue.FieldName = "FinalValue";
                colFinalValue.OptionsColumn.AllowEdit = false;
                colFinalValue.OptionsColumn.AllowFocus = false;
                colFinalValue.OptionsColumn.AllowGroup = DefaultBoolean.False;
                colFinalValue.OptionsColumn.AllowSort = DefaultBoolean.False;
                colFinalValue.OptionsColumn.ReadOnly = true;
                colFinalValue.OptionsColumn.FixedWidth = false;
                colFinalValue.OptionsFilter.AllowAutoFilter = false;
                colFinalValue.OptionsFilter.AllowFilter = false;
                colFinalValue.Visible = true;
                colFinalValue.VisibleIndex = 2;
                #endregion
                
                view.Columns.Add(colFinalValue);
            }

            view.GridControl = this;
            view.OptionsPrint.AutoWidth = false;
            view.OptionsView.ColumnAutoWidth = true;
            view.OptionsView.RowAutoHeight = true;
            view.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            view.OptionsView.ShowGroupPanel = false;
            view.OptionsView.ShowDetailButtons = false;
            view.OptionsView.ShowIndicator = false;
            view.OptionsView.ShowColumnHeaders = true;
            view.OptionsView.GroupDrawMode = DevExpress.XtraGrid.Views.Grid.GroupDrawMode.Office;
            view.OptionsBehavior.AutoExpandAllGroups = true;
            // _canDoUserManagement is still false at this point, so a new grid starts read-only
            // until CanDoUserManagement is set to true.
            view.OptionsBehavior.ReadOnly = !_canDoUserManagement;


            view.GroupCount = 1;
            // Group rows show only the value text, without the column caption in front of it.
            view.GroupFormat = "{1}";

            view.Appearance.HeaderPanel.Font = HeaderFont;

            
            // The grid uses this controller for its tooltips. Its GetActiveObjectInfo handler
            // supplies the inheritance tooltips for final value cells.
            ttController = new DevExpress.Utils.ToolTipController();
            ToolTipController = ttController;
            ttController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(ttController_GetActiveObjectInfo);

            // Group summary holding the largest ShowUpSequence in each group. It is used below to
            // order the groups.
            DevExpress.XtraGrid.GridSummaryItem useStepItem = view.GroupSummary.Add(DevExpress.Data.SummaryItemType.Max, "ShowUpSequence", null, String.Empty);            

            view.CustomRowCellEdit += new CustomRowCellEditEventHandler(view_CustomRowCellEdit);
            view.RowCellStyle += new RowCellStyleEventHandler(view_RowCellStyle);

            MainView = view;
            ViewCollection.Add(view);
            Dock = DockStyle.Fill;

			view.BestFitColumns();

            // Groups are sorted by that summary in ascending order. A group whose rows have
            // ShowUpSequence 1 and 2 (max 2) comes before a group with 3 and 5 (max 5), whatever
            // their names.
            view.GroupSummarySortInfo.Add(useStepItem, DevExpress.Data.ColumnSortOrder.Ascending);
        }

        private void InitRepository()
        {
            // Checked combo for rights limited to selected cameras. It lists AssignedPermissions,
            // keyed by Id and showing Description.
            repChooseCams = new RepositoryItemCheckedComboBoxEdit();
            repChooseCams.AutoHeight = false;
            repChooseCams.Name = "repPermissionsComboApplyAllCams";            
            
            repChooseCams.ValueMember = "Id";
            repChooseCams.DisplayMember = "Description";
            repChooseCams.CustomDisplayText += new CustomDisplayTextEventHandler(repPermissionsCombo_CustomDisplayText);
            
            repChooseCams.CloseUp += new CloseUpEventHandler(repChooseCams_CloseUp);
            
            

            // Lookup for Full rights, listing AssignedPermissionAll keyed by Value. Text editing
            // is disabled, so only listed entries can be picked.
            repGrantAllCams = new RepositoryItemLookUpEdit();
            repGrantAllCams.AutoHeight = false;
            repGrantAllCams.Name = "repPermissionsComboApplyList";

            repGrantAllCams.ValueMember = "Value";
            repGrantAllCams.DisplayMember = "Description";
            repGrantAllCams.ReadOnly = false;
            repGrantAllCams.TextEditStyle = TextEditStyles.DisableTextEditor;
            repGrantAllCams.Columns.Add(new LookUpColumnInfo("Description"));
            repGrantAllCams.ShowHeader = false;
            repGrantAllCams.CustomDisplayText += new CustomDisplayTextEventHandler(repGrantAllCams_CustomDisplayText);

            // Uses the same close-up handler as the checked combo, so both editors store their
            // value in the focused row in the same way.
            repGrantAllCams.CloseUp += new CloseUpEventHandler(repChooseCams_CloseUp);

            RepositoryItems.AddRange(new RepositoryItem[] { repChooseCams, repGrantAllCams });
        }        
        #endregion

        #region EventHandling
        /// <summary>
        /// Refreshes the view model and then rebinds the grid. Without a view model it does
        /// nothing.
        /// </summary>
        public void ReInitialize()
        {
            if (dataContext == null)
                return;

            //windows forms rubbish now the control must be updated by the gui thread, Non via the Bindingproxy
            bool needGuiUpdate = false;
            // When SafeInvoke reports that the call had to be handed to the GUI thread, this call
            // stops here and the handed-over call does the work.
            this.SafeInvoke(new Action(ReInitialize), out needGuiUpdate);
            if (needGuiUpdate)
                return;
            
            // The view model refresh runs on the GUI thread, before UpdateData rebinds the lists
            // it produces.
            dataContext.ReInitialize();
            
            UpdateData();
        }


        /// <summary>
        /// Binds the grid and both editors to the view model and keeps it for later rebinding. A
        /// null model throws. Unlike UpdateData, this method does not move itself onto the GUI
        /// thread.
        /// </summary>
        public void InitData(AssignPermissionViewModel data)
        {
            if (data == null)
                throw new Exception("Unreferenced AssignPermissionViewModel passed");

            dataContext = data;
            this.DataSource = dataContext.Permissions;
            repChooseCams.DataSource = dataContext.AssignedPermissions;
            repGrantAllCams.DataSource = dataContext.AssignedPermissionAll;
        }

        /// <summary>
        /// Rebinds the grid and the editors to the view model's current lists, or clears all three
        /// when no view model has been set.
        /// </summary>
        public void UpdateData()
        {
            bool needGuiUpdate = false;
            this.SafeInvoke(new Action(UpdateData), out needGuiUpdate);
            if (needGuiUpdate)
                return;
            
            if (dataContext != null)
            {
                this.DataSource = dataContext.Permissions;
                repChooseCams.DataSource = dataContext.AssignedPermissions;
                repGrantAllCams.DataSource = dataContext.AssignedPermissionAll;
            }
            else
            {
                this.DataSource = null;
                repChooseCams.DataSource = null;
                repGrantAllCams.DataSource = null;
            }
        }

        /// <summary>
        /// Chooses the editor cell by cell for the assigned and final value columns. RightKind.Full
        /// gets the lookup and every other kind gets the checked combo. Rows that are not
        /// Permission objects keep the column default.
        /// </summary>
        void view_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column.Name == AssignedColumnName || e.Column.Name == FinalValueColumnName)
            {
                AssignPermissionViewModel.Permission permission = view.GetRow(e.RowHandle) as AssignPermissionViewModel.Permission;
                if (permission != null)
                {
                    if (permission.RightKind == RightKind.Full)
                        e.RepositoryItem = repGrantAllCams;
                    else
                        e.RepositoryItem = repChooseCams;
                }
            }
        }

        /// <summary>
        /// Text shown by the checked combo. A null or empty value reads as the None resource, and a
        /// value equal to the view model's AllText reads as the All resource. Any other value keeps
        /// the editor's own text, and an empty AllText is never matched.
        /// </summary>
        private void repPermissionsCombo_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            if (e.Value == null || String.IsNullOrEmpty(e.Value.ToString()))
                e.DisplayText = Properties.Resources.UserManagement_Permission_None;
            else if (dataContext != null && !String.IsNullOrEmpty(dataContext.AllText) && e.Value.ToString() == dataContext.AllText)
                e.DisplayText = Properties.Resources.UserManagement_Permission_All;
        }

        /// <summary>
        /// The edit is applied only when the popup closes normally, so a cancelled popup leaves the
        /// row unchanged. The value goes to the focused row, and null is stored as an empty string,
        /// which the display handlers show as None or Denied.
        /// </summary>
        void repChooseCams_CloseUp(object sender, CloseUpEventArgs e)
        {
            if (e.CloseMode == PopupCloseMode.Normal)
            {
                AssignPermissionViewModel.Permission permission = view.GetRow(view.FocusedRowHandle) as AssignPermissionViewModel.Permission;
                if (permission != null)
                {
                    permission.AssignedValue = e.Value != null ? e.Value.ToString() : String.Empty;
                }
            }
        }

        /// <summary>
        /// A null or empty lookup value reads as the Denied resource. Any other value shows the
        /// editor's normal text.
        /// </summary>
        void repGrantAllCams_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            if (e.Value == null || string.IsNullOrEmpty(e.Value.ToString()))
                e.DisplayText = Properties.Resources.Permissions_Denied;
        }

        /// <summary>
        /// Styles final value cells only. A permission overwritten by inheritance gets bold italic
        /// orange, and every other row gets the smaller italic font in black, so reused appearances
        /// are reset.
        /// </summary>
        void view_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (e.Column.Name == FinalValueColumnName)
            {
                AssignPermissionViewModel.Permission permission = view.GetRow(e.RowHandle) as AssignPermissionViewModel.Permission;
                if (permission != null && permission.IsOverwrittenByInheritance)
                {
                    e.Appearance.Font = InheritanceFont;
                    e.Appearance.ForeColor = Color.Orange;
                }
                else
                {
                    e.Appearance.Font = NoInheritanceFont;
                    e.Appearance.ForeColor = Color.Black;
                }

            }
        }

        /// <summary>
        /// Adds a tooltip only when none has been set yet and the hovered control is this grid. It
        /// must be over a final value cell whose permission is overwritten by inheritance and has
        /// at least one overriding group name.
        /// </summary>
        void ttController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.Info == null && e.SelectedControl == this)
            {
                GridHitInfo hi = view.CalcHitInfo(e.ControlMousePosition);
                if (hi.InRowCell && hi.Column != null && hi.Column.Name == FinalValueColumnName)
                {
                    AssignPermissionViewModel.Permission perm = view.GetRow(hi.RowHandle) as AssignPermissionViewModel.Permission;
                    if (perm != null && perm.IsOverwrittenByInheritance)
                    {
                        List<string> overridingGroups = perm.OverridingGroupNames;
                        if (overridingGroups != null && overridingGroups.Count > 0)
                        {
                            if (ttLastRowHandle != hi.RowHandle || ttLastColumn != hi.Column)
                            {
                                ttLastRowHandle = hi.RowHandle;
                                ttLastColumn = hi.Column as QualeliaColumn;
                                // Each name gets a line break in front of it. ["A","B"] becomes
                                // "\r\nA\r\nB", so every name starts on its own line in the
                                // formatted resource text.
                                string names = overridingGroups.Aggregate(String.Empty, (res, name) => res + "\r\n" + name);
                                ttCurrInfo = new DevExpress.Utils.ToolTipControlInfo(new DevExpress.XtraGrid.GridToolTipInfo(view, new DevExpress.XtraGrid.Views.Base.CellToolTipInfo(hi.RowHandle, hi.Column, perm)), String.Format(Properties.Resources.UserManagement_Permission_Overriden, names));
                            }
                            // While the mouse stays in the cached cell, the same info object is
                            // returned again.
                            e.Info = ttCurrInfo;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears the data sources first. It then detaches the handlers and disposes the editors,
        /// columns, view and tooltip controller, setting each field to null so a second call skips
        /// them. Base disposal runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearDataSource();

                if (repChooseCams != null)
                {
                    repChooseCams.CustomDisplayText -= new CustomDisplayTextEventHandler(repPermissionsCombo_CustomDisplayText);
                    repChooseCams.CloseUp -= new CloseUpEventHandler(repChooseCams_CloseUp);
                    repChooseCams.Dispose();
                    repChooseCams = null;
                }

                if (repGrantAllCams != null)
                {
                    repGrantAllCams.CustomDisplayText -= new CustomDisplayTextEventHandler(repGrantAllCams_CustomDisplayText);
                    repGrantAllCams.CloseUp -= new CloseUpEventHandler(repChooseCams_CloseUp);
                    repGrantAllCams.Dispose();
                    repGrantAllCams = null;
                }

                if (colDescription != null)
                {
                    colDescription.Dispose();
                    colDescription = null;
                }

                if (colAssigned != null)
                {
                    colAssigned.Dispose();
                    colAssigned = null;
                }

                if (colType != null)
                {
                    colType.Dispose();
                    colType = null;
                }

                if (colFinalValue != null)
                {
                    colFinalValue.Dispose();
                    colFinalValue = null;
                }

                if (view != null)
                {
                    view.CustomRowCellEdit -= new CustomRowCellEditEventHandler(view_CustomRowCellEdit);
                    view.RowCellStyle -= new RowCellStyleEventHandler(view_RowCellStyle);
                    view.Dispose();
                    view = null;
                }

                if (ttController != null)
                {
                    ttController.GetActiveObjectInfo -= new ToolTipControllerGetActiveObjectInfoEventHandler(ttController_GetActiveObjectInfo);
                    ttController.Dispose();
                    ttController = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Unbinds the grid and both editors. The null checks cover editors that have already been
        /// released.
        /// </summary>
        private void ClearDataSource()
        {
            DataSource = null;
            if (repChooseCams != null)
                repChooseCams.DataSource = null;
            if (repGrantAllCams != null)
                repGrantAllCams.DataSource = null;
        }

		#region WinForms Helper
        
        // Following code is for tuning the designer
        private bool _canDoUserManagement;
		/// <summary>
		/// Setting a new value switches the view's read-only state. The XOR test ignores
		/// assignments equal to the current value.
		/// </summary>
		[Bindable(BindableSupport.Yes, BindingDirection.OneWay)]
		public bool CanDoUserManagement
		{
			get
			{
				return _canDoUserManagement;
			}
			set
			{
				if (_canDoUserManagement ^ value)
				{
					_canDoUserManagement = value;
					view.OptionsBehavior.ReadOnly = !value;
				}
			}
		}
				
		#endregion

		#region IFormInvo functions

		/// <summary>
		/// IFormInvoker members: a lock object per instance, the grid itself as the control to
		/// invoke on, and a fixed form name.
		/// </summary>
		public object InvokeLock
		{
			get { return invokeLock; }
		}
		private object invokeLock = new object();
		public Control FormObject
		{
			get { return (Control)this; }
		}
		public string FormName
		{
			get { return "gridPermissions";	}
		}
		#endregion
	}

	#endregion
}
