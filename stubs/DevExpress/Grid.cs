// Stand-in for DevExpress.XtraGrid (GridControl, GridView, columns, hit info, draw and data events) and DevExpress.Data
// of DevExpress WinForms: a WinForms DataGridView in virtual mode showing the rows of the data source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.Data
{
    /// <summary>
    /// Mimics the data, filtering and grid types of a WinForms grid library. A GridControl hosts a
    /// virtual-mode DataGridView, keeps one MainView attached, and forwards data source, update and
    /// refresh calls to that view. When a binding list is given as the data source, directly or
    /// through a RealTimeSource, its ListChanged events become a view refresh. That refresh is
    /// posted to the control's thread, or held back until the window handle exists. Columns and
    /// sort lists report their changes to their owning view, and the option and appearance classes
    /// only hold values.
    /// </summary>
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

    /// <summary>Hands its data source's rows on in a list that reports their changes: all rows when the source is set,
    /// a row when its item raises PropertyChanged (a grid bound to it follows both).</summary>
    public class RealTimeSource : Component, IListSource
    {
        private readonly BindingList<object> rows = new BindingList<object>();
        private object dataSource;
        public RealTimeSource() { }
        public RealTimeSource(IContainer container) { container?.Add(this); }
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                foreach (INotifyPropertyChanged item in rows.OfType<INotifyPropertyChanged>()) item.PropertyChanged -= OnItemChanged;
                dataSource = value;
                rows.RaiseListChangedEvents = false;
                rows.Clear();
                foreach (object item in (value as IListSource)?.GetList() ?? value as IEnumerable ?? new object[0]) rows.Add(item);
                rows.RaiseListChangedEvents = true;
                rows.ResetBindings();
                foreach (INotifyPropertyChanged item in rows.OfType<INotifyPropertyChanged>()) item.PropertyChanged += OnItemChanged;
            }
        }
        private void OnItemChanged(object sender, PropertyChangedEventArgs e) { int i = rows.IndexOf(sender); if (i >= 0) rows.ResetItem(i); }
        public bool UseWeakEventHandler { get; set; }
        public string DisplayableProperties { get; set; }
        /// <summary>
        /// This stub never reads IgnoreItemEvents or DisplayableProperties, so item PropertyChanged
        /// events are always followed. In DevExpress, a true IgnoreItemEvents makes the source
        /// ignore changes to item properties.
        /// </summary>
        public bool IgnoreItemEvents { get; set; }
        public bool ContainsListCollection { get { return false; } }
        public IList GetList() { return rows; }
    }
}

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        /// <summary>
        /// DevExpress parses the text into an operator tree and fills its ? placeholders from
        /// parameters. This stub instead keeps the raw text in an OperandValue and ignores
        /// parameters, so ToString gives the text back unchanged.
        /// </summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters) { return new OperandValue(criteria); }
        public static string ToString(CriteriaOperator criteria) { return criteria?.ToString(); }
    }
    public class OperandValue : CriteriaOperator { public OperandValue(object value) { Value = value; } public object Value { get; } public override string ToString() { return Convert.ToString(Value); } }
    public class OperandProperty : CriteriaOperator { public OperandProperty(string name) { PropertyName = name; } public string PropertyName { get; } public override string ToString() { return "[" + PropertyName + "]"; } }
    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Like }
    /// <summary>
    /// Keeps a property name and value but overrides no ToString, so CriteriaOperator.ToString
    /// gives the type name here. DevExpress gives criteria text such as [Name] = 'x'.
    /// </summary>
    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(string propertyName, object value) : this(propertyName, value, BinaryOperatorType.Equal) { }
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type) { PropertyName = propertyName; Value = value; OperatorType = type; }
        public string PropertyName { get; }
        public object Value { get; }
        public BinaryOperatorType OperatorType { get; }
    }
}


namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
    public enum ColumnFilterMode { Value, DisplayText }
    public enum ColumnGroupInterval { Default, Value, Date, DateMonth, DateYear, DateRange, Alphabetical, DisplayText }

    public class GridSummaryItem
    {
        public GridSummaryItem() { }
        public GridSummaryItem(DevExpress.Data.SummaryItemType type, string fieldName, string displayFormat) { SummaryType = type; FieldName = fieldName; DisplayFormat = displayFormat; }
        public DevExpress.Data.SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
        public object Tag { get; set; }
    }

    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridGroupSummaryItem() { }
        public GridGroupSummaryItem(DevExpress.Data.SummaryItemType type, string fieldName, GridColumn showInColumn, string displayFormat) : base(type, fieldName, displayFormat) { ShowInGroupColumnFooter = showInColumn; }
        public GridColumn ShowInGroupColumnFooter { get; set; }
    }

    public class GridGroupSummaryItemCollection : List<GridGroupSummaryItem>
    {
        public GridGroupSummaryItem Add(DevExpress.Data.SummaryItemType type, string fieldName, GridColumn showInColumn, string displayFormat)
        { GridGroupSummaryItem item = new GridGroupSummaryItem(type, fieldName, showInColumn, displayFormat); Add(item); return item; }
    }

    public class GridToolTipInfo
    {
        public GridToolTipInfo(DevExpress.XtraGrid.Views.Base.BaseView view, DevExpress.XtraGrid.Views.Base.CellToolTipInfo info) { View = view; Info = info; }
        public DevExpress.XtraGrid.Views.Base.BaseView View { get; }
        public DevExpress.XtraGrid.Views.Base.CellToolTipInfo Info { get; }
        public override bool Equals(object obj) { GridToolTipInfo other = obj as GridToolTipInfo; return other != null && other.View == View && other.Info.RowHandle == Info.RowHandle && other.Info.Column == Info.Column; }
        public override int GetHashCode() { return Info.RowHandle ^ (Info.Column?.GetHashCode() ?? 0); }
    }

    public class ViewRepositoryCollection : List<BaseView>
    {
        public new void AddRange(IEnumerable<BaseView> views) { base.AddRange(views); }
    }

    /// <summary>The grid: shows its MainView's rows of DataSource in a DataGridView.</summary>
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = -2147483648;
        private BaseView mainView;
        private object dataSource;
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersVisible = false, AutoGenerateColumns = false, MultiSelect = false,
            BackgroundColor = SystemColors.Window, BorderStyle = BorderStyle.None, AllowUserToResizeRows = false
        };

        public GridControl()
        {
            Controls.Add(Grid);
            Grid.MouseUp += (s, e) => OnMouseUp(e);
            ViewCollection = new ViewRepositoryCollection();
            Size = new Size(400, 200);
        }

        public BaseView MainView
        {
            get { return mainView; }
            set { mainView?.Detach(); mainView = value; if (mainView != null) { if (!ViewCollection.Contains(mainView)) ViewCollection.Add(mainView); mainView.Attach(this); } }
        }
        public ViewRepositoryCollection ViewCollection { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public ToolTipController ToolTipController { get; set; }
        public bool UseEmbeddedNavigator { get; set; }
        public bool ShowOnlyPredefinedDetails { get; set; }
        /// <summary>A binding list's changes show once the grid's thread is free (its caller may hold locks), or as it gets its window.</summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                if ((dataSource as IBindingList ?? (dataSource as DevExpress.Data.RealTimeSource)?.GetList()) is IBindingList old) old.ListChanged -= OnListChanged;
                dataSource = value;
                if ((value as IBindingList ?? (value as DevExpress.Data.RealTimeSource)?.GetList()) is IBindingList list) list.ListChanged += OnListChanged;
                mainView?.OnDataSourceChanged();
            }
        }
        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (IsHandleCreated) BeginInvoke(new Action(() => mainView?.RefreshData()));
            else listChangedUnshown = true;
        }
        private bool listChangedUnshown;
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (listChangedUnshown) { listChangedUnshown = false; mainView?.RefreshData(); }
        }
        public string DataMember { get; set; }
        public BaseView FocusedView { get { return mainView; } }
        public BaseView DefaultView { get { return mainView; } }
        public override bool AllowDrop { get { return base.AllowDrop; } set { base.AllowDrop = value; Grid.AllowDrop = value; } }
        public void BeginInit() { }
        public void EndInit() { mainView?.OnDataSourceChanged(); }
        public void BeginUpdate() { mainView?.BeginUpdate(); }
        public void EndUpdate() { mainView?.EndUpdate(); }
        public void RefreshDataSource() { mainView?.RefreshData(); }
        public void ForceInitialize() { mainView?.OnDataSourceChanged(); }
        /// <summary>
        /// Does nothing in this stub, whereas DevExpress opens a print preview of the grid.
        /// </summary>
        public void ShowPrintPreview() { }
        public void ExportToCsv(string path) { (mainView as GridView)?.ExportToCsv(path); }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public DefaultBoolean AllowSort { get; set; }
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public DefaultBoolean AllowGroup { get; set; }
        public bool ReadOnly { get; set; }
        public bool FixedWidth { get; set; }
        public bool ShowCaption { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; } = true;
        public bool AllowShowHide { get; set; } = true;
        public bool ShowInExpressionEditor { get; set; } = true;
        public bool TabStop { get; set; } = true;
        public DefaultBoolean AllowMerge { get; set; }
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowAutoFilter { get; set; } = true;
        public bool ShowEmptyDateFilter { get; set; }
    }

    /// <summary>A column of a grid view: a field of the rows, or unbound data from CustomUnboundColumnData.</summary>
    public class GridColumn : Component
    {
        private bool visible;
        private int visibleIndex = -1;
        private string caption = "";
        private int width = 75;

        public GridColumn() { }
        public string Name { get; set; }
        public string Caption { get { return caption; } set { caption = value ?? ""; View?.OnColumnsChanged(); } }
        public string CustomizationCaption { get; set; }
        public string FieldName { get; set; } = "";
        public string FieldNameSortGroup { get; set; }
        public int Width { get { return width; } set { width = value; View?.OnColumnsChanged(); } }
        public int MinWidth { get; set; } = 20;
        public int MaxWidth { get; set; }
        public int VisibleWidth { get { return width; } }
        public bool Visible { get { return visible; } set { visible = value; if (value && visibleIndex < 0) visibleIndex = View?.Columns.Count ?? 0; View?.OnColumnsChanged(); } }
        public int VisibleIndex { get { return visible ? visibleIndex : -1; } set { visibleIndex = value; visible = value >= 0; View?.OnColumnsChanged(); } }
        public int AbsoluteIndex { get { return View == null ? -1 : View.Columns.IndexOf(this); } }
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public Type ColumnType { get; set; }
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; View?.OnColumnsChanged(); } }
        private RepositoryItem columnEdit;
        /// <summary>
        /// Gives null when ColumnEdit is unset, whereas DevExpress returns the default editor the
        /// column actually uses.
        /// </summary>
        public RepositoryItem RealColumnEdit { get { return columnEdit; } }
        public ColumnFilterInfo FilterInfo { get; set; } = new ColumnFilterInfo();
        public DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum ShowButtonMode { get; set; }
        protected bool IsLoading { get { return View != null && View.IsLoading; } }
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo GroupFormat { get; } = new FormatInfo();
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        public string UnboundExpression { get; set; }
        public DevExpress.Data.ColumnSortOrder SortOrder { get; set; }
        public int SortIndex { get; set; } = -1;
        public DevExpress.XtraGrid.ColumnSortMode SortMode { get; set; }
        public DevExpress.XtraGrid.ColumnFilterMode FilterMode { get; set; }
        public DevExpress.XtraGrid.ColumnGroupInterval GroupInterval { get; set; }
        public int GroupIndex { get; set; } = -1;
        public DevExpress.XtraGrid.GridSummaryItem SummaryItem { get; } = new DevExpress.XtraGrid.GridSummaryItem();
        public ColumnView View { get; internal set; }
        public bool ReadOnly { get { return OptionsColumn.ReadOnly; } }
        /// <summary>
        /// Calls the view's BestFitColumns, which in DevExpress fits every column. DevExpress
        /// GridColumn.BestFit resizes only this column.
        /// </summary>
        public void BestFit() { View?.BestFitColumns(); }
    }

    public class GridColumnCollection : CollectionBase, IEnumerable<GridColumn>
    {
        private readonly ColumnView view;
        internal GridColumnCollection(ColumnView view) { this.view = view; }
        public GridColumn this[int index] { get { return (GridColumn)List[index]; } }
        public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }
        public int Add(GridColumn column) { return List.Add(column); }
        public GridColumn Add() { GridColumn column = new GridColumn(); Add(column); return column; }
        public void AddRange(GridColumn[] columns) { foreach (GridColumn c in columns) List.Add(c); }
        public GridColumn AddField(string fieldName) { GridColumn column = new GridColumn { FieldName = fieldName, Caption = fieldName }; Add(column); return column; }
        public GridColumn AddVisible(string fieldName) { GridColumn column = AddField(fieldName); column.Visible = true; return column; }
        public GridColumn AddVisible(string fieldName, string caption) { GridColumn column = AddVisible(fieldName); column.Caption = caption; return column; }
        public void Remove(GridColumn column) { List.Remove(column); }
        public int IndexOf(GridColumn column) { return List.IndexOf(column); }
        public bool Contains(GridColumn column) { return List.Contains(column); }
        public GridColumn ColumnByFieldName(string fieldName) { foreach (GridColumn c in List) if (c.FieldName == fieldName) return c; return null; }
        public GridColumn ColumnByName(string name) { foreach (GridColumn c in List) if (c.Name == name) return c; return null; }
        protected override void OnInsertComplete(int index, object value) { ((GridColumn)value).View = view; view.OnColumnsChanged(); }
        protected override void OnRemoveComplete(int index, object value) { ((GridColumn)value).View = null; view.OnColumnsChanged(); }
        protected override void OnClearComplete() { view.OnColumnsChanged(); }
        IEnumerator<GridColumn> IEnumerable<GridColumn>.GetEnumerator() { foreach (GridColumn c in List) yield return c; }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, DevExpress.Data.ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public DevExpress.Data.ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : List<GridColumnSortInfo>
    {
        private readonly ColumnView view;
        internal GridColumnSortInfoCollection(ColumnView view) { this.view = view; }
        public new void AddRange(IEnumerable<GridColumnSortInfo> infos) { base.AddRange(infos); view.OnSortChanged(); }
        public new void Add(GridColumnSortInfo info) { base.Add(info); view.OnSortChanged(); }
        public void Add(GridColumn column, DevExpress.Data.ColumnSortOrder order) { Add(new GridColumnSortInfo(column, order)); }
        public new void Clear() { base.Clear(); view.OnSortChanged(); }
        public void ClearAndAddRange(GridColumnSortInfo[] infos) { base.Clear(); AddRange(infos); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedCell, ShowForFocusedRow, ShowOnlyInEditor }
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(DevExpress.Utils.Drawing.GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object value, string displayText)
        { Cache = cache; Bounds = bounds; Appearance = appearance; RowHandle = rowHandle; Column = column; CellValue = value; DisplayText = displayText; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }
        public bool Handled { get; set; }
        /// <summary>
        /// Draws nothing in this stub. In DevExpress it paints the cell the default way, so a
        /// handler can draw on top of it.
        /// </summary>
        public void DefaultDraw() { }
    }
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowObjectCustomDrawEventArgs : EventArgs
    {
        public RowObjectCustomDrawEventArgs(DevExpress.Utils.Drawing.GraphicsCache cache, int rowHandle, Rectangle bounds, AppearanceObject appearance) { Cache = cache; RowHandle = rowHandle; Bounds = bounds; Appearance = appearance; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public int RowHandle { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public object Info { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object value, bool isGetData) { Column = column; ListSourceRowIndex = listSourceRowIndex; Value = value; IsGetData = isGetData; }
        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Value { get; set; }
        public bool IsGetData { get; }
        public bool IsSetData { get { return !IsGetData; } }
        public object Row { get; internal set; }
    }
    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText, int listSourceRowIndex) { Column = column; Value = value; DisplayText = displayText; ListSourceRowIndex = listSourceRowIndex; }
        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; }
        public int GroupRowHandle { get; set; }
        public bool IsForGroupRow { get; set; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, object value1, object value2, object row1, object row2, int listSourceRowIndex1, int listSourceRowIndex2, DevExpress.Data.ColumnSortOrder sortOrder)
        { Column = column; Value1 = value1; Value2 = value2; RowObject1 = row1; RowObject2 = row2; ListSourceRowIndex1 = listSourceRowIndex1; ListSourceRowIndex2 = listSourceRowIndex2; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public object RowObject1 { get; }
        public object RowObject2 { get; }
        public int ListSourceRowIndex1 { get; }
        public int ListSourceRowIndex2 { get; }
        public DevExpress.Data.ColumnSortOrder SortOrder { get; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    public class ColumnEventArgs : EventArgs { public ColumnEventArgs(GridColumn column) { Column = column; } public GridColumn Column { get; } }
    public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellToolTipInfo { public CellToolTipInfo(int rowHandle, GridColumn column, object obj) { RowHandle = rowHandle; Column = column; Object = obj; } public int RowHandle { get; } public GridColumn Column { get; } public object Object { get; } }

    public class ColumnViewOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public DefaultBoolean ShowHorzLines { get; set; }
        public DefaultBoolean ShowVertLines { get; set; }
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowDetailButtons { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
        public DefaultBoolean ShowPreviewRowLines { get; set; }
        public bool RowAutoHeight { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public DevExpress.XtraGrid.Views.Grid.GroupDrawMode GroupDrawMode { get; set; }
        public DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode GroupFooterShowMode { get; set; }
        public bool ShowColumns { get; set; } = true;
    }

    public class ColumnViewOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public bool ImmediateEditor { get; set; } = true;
        public bool AutoExpandAllGroups { get; set; }
        public bool AutoSelectAllInEditor { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; }
        public bool KeepFocusedRowOnUpdate { get; set; } = true;
        public DevExpress.XtraVerticalGrid.PropertySort PropertySort { get; set; }
    }

    public class ColumnViewOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool EnableAppearanceHideSelection { get; set; } = true;
        public bool UseIndicatorForSelection { get; set; } = true;
        public bool InvertSelection { get; set; }
        public DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public class ColumnViewOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowBandMoving { get; set; } = true;
        public bool AllowBandResizing { get; set; } = true;
        public bool ShowBandsInCustomizationForm { get; set; } = true;
        public bool AllowRowSizing { get; set; }
    }

    public class ColumnViewOptionsFilter
    {
        public bool AllowFilterEditor { get; set; } = true;
        public bool AllowMRUFilterList { get; set; } = true;
        public bool AllowColumnMRUFilterList { get; set; } = true;
        public bool AllowFilterIncrementalSearch { get; set; } = true;
        public bool AllowMultiSelectInCheckedFilterPopup { get; set; } = true;
        public bool ShowAllTableValuesInCheckedFilterPopup { get; set; } = true;
    }

    public class ColumnViewOptionsMenu { public bool EnableColumnMenu { get; set; } = true; public bool EnableFooterMenu { get; set; } = true; public bool EnableGroupPanelMenu { get; set; } = true; public bool ShowAutoFilterRowItem { get; set; } = true; }
    public class ColumnViewOptionsLayout { public bool AddNewColumns { get; set; } = true; public bool StoreAppearance { get; set; } }
    public class ColumnViewOptionsPrint { public bool AutoWidth { get; set; } = true; public bool ShowPrintExportProgress { get; set; } = true; public bool PrintHeader { get; set; } = true; }
    public class ColumnViewOptionsDetail { public bool EnableMasterViewMode { get; set; } = true; public bool AllowZoomDetail { get; set; } = true; public bool AllowExpandEmptyDetails { get; set; } public bool ShowDetailTabs { get; set; } = true; }
    public class ColumnViewOptionsNavigation { public bool AutoMoveRowFocus { get; set; } public bool AutoFocusNewRow { get; set; } public bool EnterMoveNextColumn { get; set; } }
    public class ColumnViewOptionsFind { public bool AllowFindPanel { get; set; } = true; public bool AlwaysVisible { get; set; } }

    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject GroupRow { get; } = new AppearanceObject();
        public AppearanceObject GroupPanel { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject FooterPanel { get; } = new AppearanceObject();
        public AppearanceObject ViewCaption { get; } = new AppearanceObject();
    }

    /// <summary>The base of the grid's views.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        public DevExpress.XtraGrid.GridControl GridControl { get; set; }
        public string Name { get; set; }
        public string ViewCaption { get; set; }
        public object Tag { get; set; }
        public bool IsLoading { get; protected set; }
        public virtual void BeginInit() { IsLoading = true; }
        public virtual void EndInit() { IsLoading = false; OnDataSourceChanged(); }
        public virtual void BeginUpdate() { }
        public virtual void EndUpdate() { }
        public virtual void RefreshData() { }
        public virtual void LayoutChanged() { }
        /// <summary>
        /// In this base class, CloseEditor, UpdateCurrentRow and PostEditor do nothing, and the
        /// last two always report success. In DevExpress they close the in-place editor and save
        /// and validate its value, and they can return false.
        /// </summary>
        public virtual void CloseEditor() { }
        public virtual bool UpdateCurrentRow() { return true; }
        public virtual bool PostEditor() { return true; }
        public void Invalidate() { GridControl?.Grid.Invalidate(); }
        internal virtual void Attach(DevExpress.XtraGrid.GridControl grid) { GridControl = grid; }
        internal virtual void Detach() { GridControl = null; }
        internal virtual void OnDataSourceChanged() { }
        /// <summary>
        /// Always null in this stub, while DevExpress gives the cell editor that is open at the
        /// moment.
        /// </summary>
        public DevExpress.XtraEditors.BaseEdit ActiveEditor { get { return null; } }
        public object DataSource { get { return GridControl?.DataSource; } }
    }
}
