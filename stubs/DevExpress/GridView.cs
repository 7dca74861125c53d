// Stand-in for DevExpress.XtraGrid.Views.Base.ColumnView and DevExpress.XtraGrid.Views.Grid (GridView, hit info, view info,
// row events, the grid's context menu) of DevExpress WinForms: rows of the data source shown in the grid control's DataGridView.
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
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>A view of rows and columns: row handles are the shown order of the data source's rows (sorted by SortInfo).</summary>
    public class ColumnView : BaseView
    {
        public const int InvalidRowHandle = -2147483648;
        private List<int> order = new List<int>();
        private IList rows = new ArrayList();
        private int focusedRowHandle = InvalidRowHandle;
        private readonly HashSet<int> selected = new HashSet<int>();
        private int updateCount;

        public ColumnView() { Columns = new GridColumnCollection(this); SortInfo = new GridColumnSortInfoCollection(this); }

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler SelectionChanged;
        public event EventHandler RowCountChanged;
        public event EventHandler DataSourceChanged;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event KeyEventHandler KeyDown;
        public event KeyPressEventHandler KeyPress;

        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; }
        public ColumnViewOptionsView OptionsView { get; } = new ColumnViewOptionsView();
        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();
        public ColumnViewOptionsSelection OptionsSelection { get; } = new ColumnViewOptionsSelection();
        public ColumnViewOptionsCustomization OptionsCustomization { get; } = new ColumnViewOptionsCustomization();
        public ColumnViewOptionsFilter OptionsFilter { get; } = new ColumnViewOptionsFilter();
        public ColumnViewOptionsMenu OptionsMenu { get; } = new ColumnViewOptionsMenu();
        public ColumnViewOptionsLayout OptionsLayout { get; } = new ColumnViewOptionsLayout();
        public ColumnViewOptionsPrint OptionsPrint { get; } = new ColumnViewOptionsPrint();
        public ColumnViewOptionsDetail OptionsDetail { get; } = new ColumnViewOptionsDetail();
        public ColumnViewOptionsNavigation OptionsNavigation { get; } = new ColumnViewOptionsNavigation();
        public ColumnViewOptionsFind OptionsFind { get; } = new ColumnViewOptionsFind();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        /// <summary>
        /// Kept as set but never applied: RefreshData shows every row of the data source. In
        /// DevExpress, setting a filter string hides the rows that do not match it.
        /// </summary>
        public string ActiveFilterString { get; set; } = "";
        public bool ActiveFilterEnabled { get; set; } = true;
        public GridColumn FocusedColumn { get; set; }
        public int RowCount { get { return order.Count; } }
        public int DataRowCount { get { return order.Count; } }
        public int SelectedRowsCount { get { return selected.Count; } }
        public int TopRowIndex { get { return GridControl?.Grid.FirstDisplayedScrollingRowIndex ?? 0; } set { if (GridControl != null && value >= 0 && value < order.Count) GridControl.Grid.FirstDisplayedScrollingRowIndex = value; } }
        /// <summary>
        /// Stored only; no cell editor buttons are drawn or hidden by it in this stub, unlike
        /// DevExpress, which uses it to decide when editor buttons show.
        /// </summary>
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public bool Editable { get { return OptionsBehavior.Editable && !OptionsBehavior.ReadOnly; } }
        public List<GridColumn> VisibleColumns { get { return Columns.Cast<GridColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList(); } }

        public int FocusedRowHandle
        {
            get { return focusedRowHandle; }
            set
            {
                if (value != InvalidRowHandle && (value < 0 || value >= order.Count)) value = order.Count > 0 ? Math.Max(0, Math.Min(order.Count - 1, value)) : InvalidRowHandle;
                if (value == focusedRowHandle) return;
                int previous = focusedRowHandle;
                focusedRowHandle = value;
                if (!OptionsSelection.MultiSelect) { selected.Clear(); if (value >= 0) selected.Add(value); }
                SyncGridFocus();
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, value));
            }
        }

        // the data source's list may have lost rows since the view read it (a list cleared and filled again before it is set anew)
        public bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < order.Count && order[rowHandle] < rows.Count; }
        public bool IsDataRow(int rowHandle) { return IsValidRowHandle(rowHandle); }
        /// <summary>
        /// Always false in this stub, which builds no group rows. In DevExpress, grouped views give
        /// group rows negative handles, and this returns true for them.
        /// </summary>
        public bool IsGroupRow(int rowHandle) { return false; }
        /// <summary>
        /// Always false here, because this stub shows no new item row. In DevExpress, that row has
        /// a special negative handle, and this returns true for it.
        /// </summary>
        public bool IsNewItemRow(int rowHandle) { return false; }
        /// <summary>
        /// Always false here, because this stub shows no auto filter row. In DevExpress, that row
        /// has its own negative handle, and this returns true for it.
        /// </summary>
        public bool IsFilterRow(int rowHandle) { return false; }
        public int GetDataSourceRowIndex(int rowHandle) { return IsValidRowHandle(rowHandle) ? order[rowHandle] : -1; }
        public int GetRowHandle(int dataSourceIndex) { int handle = order.IndexOf(dataSourceIndex); return handle < 0 ? InvalidRowHandle : handle; }
        public int GetVisibleIndex(int rowHandle) { return rowHandle; }
        public int GetVisibleRowHandle(int visibleIndex) { return IsValidRowHandle(visibleIndex) ? visibleIndex : InvalidRowHandle; }
        public object GetRow(int rowHandle) { return IsValidRowHandle(rowHandle) ? rows[order[rowHandle]] : null; }
        public object GetFocusedRow() { return GetRow(focusedRowHandle); }
        public object GetFocusedRowCellValue(GridColumn column) { return GetRowCellValue(focusedRowHandle, column); }
        public object GetFocusedRowCellValue(string fieldName) { return GetRowCellValue(focusedRowHandle, fieldName); }
        public string GetFocusedRowCellDisplayText(GridColumn column) { return GetRowCellDisplayText(focusedRowHandle, column); }
        public object GetRowCellValue(int rowHandle, string fieldName) { return GetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName) ?? new GridColumn { FieldName = fieldName }); }
        public int[] GetSelectedRows() { return selected.OrderBy(i => i).ToArray(); }
        public bool IsRowSelected(int rowHandle) { return selected.Contains(rowHandle); }
        public void SelectRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) { selected.Add(rowHandle); SelectionChanged?.Invoke(this, EventArgs.Empty); GridControl?.Grid.Invalidate(); } }
        public void UnselectRow(int rowHandle) { if (selected.Remove(rowHandle)) SelectionChanged?.Invoke(this, EventArgs.Empty); }
        public void SelectAll() { for (int i = 0; i < order.Count; i++) selected.Add(i); SelectionChanged?.Invoke(this, EventArgs.Empty); }
        public void ClearSelection() { selected.Clear(); SelectionChanged?.Invoke(this, EventArgs.Empty); }
        public void MoveFirst() { FocusedRowHandle = 0; }
        public void MoveLast() { FocusedRowHandle = order.Count - 1; }
        public void MoveNext() { FocusedRowHandle = focusedRowHandle + 1; }
        public void MovePrev() { FocusedRowHandle = focusedRowHandle - 1; }
        public void MakeRowVisible(int rowHandle) { if (GridControl != null && IsValidRowHandle(rowHandle)) GridControl.Grid.FirstDisplayedScrollingRowIndex = rowHandle; }
        public void ClearSorting() { SortInfo.Clear(); }
        public void ClearColumnsFilter() { ActiveFilterString = ""; }
        public void ShowEditor() { GridControl?.Grid.BeginEdit(true); }
        public void HideEditor() { GridControl?.Grid.EndEdit(); }
        public override void CloseEditor() { GridControl?.Grid.EndEdit(); }
        public override bool PostEditor() { return GridControl == null || GridControl.Grid.EndEdit(); }
        public void DeleteRow(int rowHandle) { IList list = rows; if (IsValidRowHandle(rowHandle) && !list.IsFixedSize && !list.IsReadOnly) { list.RemoveAt(order[rowHandle]); RefreshData(); } }
        public void DeleteSelectedRows() { foreach (int handle in GetSelectedRows().Reverse()) DeleteRow(handle); }
        public void PopulateColumns() { if (rows.Count == 0) return; foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(rows[0])) if (Columns.ColumnByFieldName(property.Name) == null) Columns.AddVisible(property.Name); }
        public virtual void BestFitColumns() { GridControl?.Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells); }
        public override void BeginUpdate() { updateCount++; }
        public override void EndUpdate() { if (updateCount > 0 && --updateCount == 0) RefreshData(); }
        public void BeginDataUpdate() { BeginUpdate(); }
        public void EndDataUpdate() { EndUpdate(); }
        public void BeginSort() { BeginUpdate(); }
        public void EndSort() { EndUpdate(); }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            if (!IsValidRowHandle(rowHandle) || column == null) return null;
            int index = order[rowHandle];
            return index < rows.Count ? GetListValue(index, column) : null;
        }

        private object GetListValue(int listIndex, GridColumn column)
        {
            object row = rows[listIndex];
            if (column.UnboundType != DevExpress.Data.UnboundColumnType.Bound || (CustomUnboundColumnData != null && FindProperty(row, column.FieldName) == null))
            {
                CustomColumnDataEventArgs args = new CustomColumnDataEventArgs(column, listIndex, null, true) { Row = row };
                CustomUnboundColumnData?.Invoke(this, args);
                return args.Value;
            }
            // a field name may be a path through nested objects (DeviceData.MACAddress)
            object value = row;
            foreach (string name in column.FieldName.Split('.')) value = FindProperty(value, name)?.GetValue(value);
            return value;
        }

        private static PropertyDescriptor FindProperty(object row, string fieldName)
        {
            if (row == null || string.IsNullOrEmpty(fieldName)) return null;
            return TypeDescriptor.GetProperties(row).Find(fieldName, true);
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (!IsValidRowHandle(rowHandle) || column == null) return;
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
            int index = order[rowHandle];
            object row = rows[index];
            PropertyDescriptor property = FindProperty(row, column.FieldName);
            if (column.UnboundType != DevExpress.Data.UnboundColumnType.Bound || property == null)
                CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, index, value, false) { Row = row });
            else if (!property.IsReadOnly) property.SetValue(row, value is IConvertible && property.PropertyType != value.GetType() && !(property.PropertyType == typeof(object)) ? ConvertTo(value, property.PropertyType) : value);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
            RefreshRow(rowHandle);
        }
        public void SetRowCellValue(int rowHandle, string fieldName, object value) { SetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName), value); }
        public void SetFocusedRowCellValue(GridColumn column, object value) { SetRowCellValue(focusedRowHandle, column, value); }

        private static object ConvertTo(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            try { return target.IsEnum ? Enum.ToObject(target, value) : Convert.ChangeType(value, target); }
            catch (InvalidCastException) { return value; }
            catch (FormatException) { return value; }
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            object value = GetRowCellValue(rowHandle, column);
            return GetDisplayText(column, value, GetDataSourceRowIndex(rowHandle), GetCellEdit(rowHandle, column));
        }
        public string GetRowCellDisplayText(int rowHandle, string fieldName) { return GetRowCellDisplayText(rowHandle, Columns.ColumnByFieldName(fieldName)); }

        /// <summary>The editor of a cell: its column's, or the one CustomRowCellEdit chooses for the row.</summary>
        internal virtual RepositoryItem GetCellEdit(int rowHandle, GridColumn column) { return column?.ColumnEdit; }

        internal string GetDisplayText(GridColumn column, object value, int listIndex, RepositoryItem edit = null)
        {
            if (column == null) return Convert.ToString(value);
            edit = edit ?? column.ColumnEdit;
            string text = edit != null ? edit.GetDisplayText(column.DisplayFormat.FormatString.Length > 0 ? column.DisplayFormat : edit.DisplayFormat, value) : column.DisplayFormat.GetDisplayText(value);
            if (CustomColumnDisplayText != null)
            {
                CustomColumnDisplayTextEventArgs args = new CustomColumnDisplayTextEventArgs(column, value, text, listIndex);
                CustomColumnDisplayText(this, args);
                text = args.DisplayText;
            }
            return text;
        }

        /// <summary>Reads the rows of the data source again and shows them.</summary>
        public override void RefreshData()
        {
            if (updateCount > 0) return;
            object focusedRow = GetFocusedRow();
            int oldCount = order.Count;
            object source = GridControl?.DataSource;
            IListSource listSource = source as IListSource;
            if (listSource != null) source = listSource.GetList();
            rows = source as IList ?? (source as IEnumerable)?.Cast<object>().ToList() ?? (IList)new ArrayList();
            order = Enumerable.Range(0, rows.Count).ToList();
            Sort();
            int count = order.Count;
            selected.RemoveWhere(h => h >= count);
            ShowRows();
            int newFocus = focusedRow == null ? -1 : order.FindIndex(i => ReferenceEquals(rows[i], focusedRow) || Equals(rows[i], focusedRow));
            if (newFocus < 0) newFocus = count > 0 ? Math.Min(Math.Max(0, focusedRowHandle), count - 1) : InvalidRowHandle;
            int previous = focusedRowHandle;
            focusedRowHandle = InvalidRowHandle;
            FocusedRowHandle = newFocus;
            if (newFocus == previous && newFocus == InvalidRowHandle) { }
            if (count != oldCount) RowCountChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Sort()
        {
            List<GridColumnSortInfo> sortInfos = SortInfo.Where(s => s.Column != null && s.SortOrder != DevExpress.Data.ColumnSortOrder.None).ToList();
            if (sortInfos.Count == 0) return;
            order.Sort((a, b) =>
            {
                foreach (GridColumnSortInfo info in sortInfos)
                {
                    object va = GetListValue(a, info.Column), vb = GetListValue(b, info.Column);
                    int result;
                    if (info.Column.SortMode == DevExpress.XtraGrid.ColumnSortMode.Custom && CustomColumnSort != null)
                    {
                        CustomColumnSortEventArgs args = new CustomColumnSortEventArgs(info.Column, va, vb, rows[a], rows[b], a, b, info.SortOrder);
                        CustomColumnSort(this, args);
                        result = args.Handled ? args.Result : Comparer.Default.Compare(va, vb);
                    }
                    else if (info.Column.SortMode == DevExpress.XtraGrid.ColumnSortMode.DisplayText)
                        result = string.Compare(GetDisplayText(info.Column, va, a), GetDisplayText(info.Column, vb, b), StringComparison.CurrentCulture);
                    else
                    {
                        try { result = Comparer.Default.Compare(va, vb); }
                        catch (ArgumentException) { result = string.Compare(Convert.ToString(va), Convert.ToString(vb), StringComparison.CurrentCulture); }
                    }
                    if (info.SortOrder == DevExpress.Data.ColumnSortOrder.Descending) result = -result;
                    if (result != 0) return result;
                }
                return a.CompareTo(b);
            });
        }

        internal void OnSortChanged() { if (!IsLoading && GridControl != null) RefreshData(); }
        internal void OnColumnsChanged() { if (!IsLoading && GridControl != null) BuildColumns(); }
        internal override void OnDataSourceChanged() { if (IsLoading || GridControl == null) return; BuildColumns(); RefreshData(); DataSourceChanged?.Invoke(this, EventArgs.Empty); }

        public void RefreshRow(int rowHandle) { if (GridControl != null && IsValidRowHandle(rowHandle) && rowHandle < GridControl.Grid.RowCount) GridControl.Grid.InvalidateRow(rowHandle); }
        public void RefreshRowCell(int rowHandle, GridColumn column) { RefreshRow(rowHandle); }
        public override void LayoutChanged() { BuildColumns(); GridControl?.Grid.Invalidate(); }

        private DataGridView Grid { get { return GridControl?.Grid; } }

        internal override void Attach(DevExpress.XtraGrid.GridControl grid)
        {
            base.Attach(grid);
            DataGridView view = grid.Grid;
            view.CellValueNeeded += OnCellValueNeeded;
            view.CellValuePushed += OnCellValuePushed;
            view.CellPainting += OnCellPainting;
            view.SelectionChanged += OnGridSelectionChanged;
            view.CellBeginEdit += OnCellBeginEdit;
            view.CellClick += OnCellClick;
            view.ColumnHeaderMouseClick += OnHeaderClick;
            view.MouseDown += (s, e) => { if (GridControl != null) { OnMouseDownInternal(e); MouseDown?.Invoke(this, e); } };
            view.MouseUp += (s, e) => { if (GridControl != null) { MouseUp?.Invoke(this, e); OnMouseUpInternal(e); } };
            view.MouseMove += (s, e) => { if (GridControl != null) MouseMove?.Invoke(this, e); };
            view.Click += (s, e) => { if (GridControl != null) Click?.Invoke(this, e); };
            view.DoubleClick += (s, e) => { if (GridControl != null) DoubleClick?.Invoke(this, e); };
            view.KeyDown += (s, e) => { if (GridControl != null) KeyDown?.Invoke(this, e); };
            view.KeyPress += (s, e) => { if (GridControl != null) KeyPress?.Invoke(this, e); };
            view.CurrentCellDirtyStateChanged += (s, e) => { if (view.IsCurrentCellDirty && view.CurrentCell is DataGridViewCheckBoxCell) view.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            view.DataError += (s, e) => { e.ThrowException = false; };
            OnDataSourceChanged();
        }

        internal virtual void OnMouseDownInternal(MouseEventArgs e) { }
        internal virtual void OnMouseUpInternal(MouseEventArgs e) { }

        private void BuildColumns()
        {
            DataGridView view = Grid;
            if (view == null) return;
            view.SuspendLayout();
            view.Columns.Clear();
            foreach (GridColumn column in VisibleColumns)
            {
                DataGridViewColumn viewColumn;
                RepositoryItemCheckEdit check = column.ColumnEdit as RepositoryItemCheckEdit;
                RepositoryItemComboBox combo = column.ColumnEdit as RepositoryItemComboBox;
                if (check != null && !(check is RepositoryItemToggleSwitch) || (column.ColumnEdit == null && column.ColumnType == typeof(bool))) viewColumn = new DataGridViewCheckBoxColumn();
                else if (combo != null) { DataGridViewComboBoxColumn comboColumn = new DataGridViewComboBoxColumn { FlatStyle = FlatStyle.Flat }; foreach (object item in combo.Items) comboColumn.Items.Add(item); viewColumn = comboColumn; }
                else viewColumn = new DataGridViewTextBoxColumn();
                viewColumn.HeaderText = column.OptionsColumn.ShowCaption ? column.Caption : "";
                viewColumn.Name = column.Name ?? column.FieldName;
                viewColumn.Tag = column;
                viewColumn.Width = Math.Max(column.MinWidth, column.Width);
                viewColumn.ReadOnly = !Editable || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly || (column.ColumnEdit != null && column.ColumnEdit.ReadOnly);
                viewColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                if (column.AppearanceCell.TextOptions.HAlignment == HorzAlignment.Center) viewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                else if (column.AppearanceCell.TextOptions.HAlignment == HorzAlignment.Far) viewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                view.Columns.Add(viewColumn);
            }
            view.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            view.ColumnHeadersVisible = OptionsView.ShowColumnHeaders && OptionsView.ShowColumns;
            view.RowHeadersVisible = false;
            view.MultiSelect = OptionsSelection.MultiSelect;
            view.ReadOnly = !Editable;
            view.CellBorderStyle = OptionsView.ShowVertLines == DefaultBoolean.False && OptionsView.ShowHorzLines == DefaultBoolean.False ? DataGridViewCellBorderStyle.None
                : OptionsView.ShowVertLines == DefaultBoolean.False ? DataGridViewCellBorderStyle.SingleHorizontal : DataGridViewCellBorderStyle.Single;
            view.ResumeLayout();
            ShowRows();
        }

        private void ShowRows()
        {
            DataGridView view = Grid;
            if (view == null) return;
            // without a visible column no row shows (Mono's grid would add a column of its own and, in virtual mode, throw)
            int count = view.Columns.Count == 0 ? 0 : order.Count;
            if (view.RowCount != count) view.RowCount = count;
            view.Invalidate();
        }

        private void SyncGridFocus()
        {
            DataGridView view = Grid;
            if (view == null || view.Columns.Count == 0) return;
            syncing = true;
            try
            {
                if (focusedRowHandle >= 0 && focusedRowHandle < view.RowCount)
                {
                    int columnIndex = view.CurrentCell != null ? view.CurrentCell.ColumnIndex : FirstVisibleColumnIndex(view);
                    if (columnIndex >= 0) view.CurrentCell = view.Rows[focusedRowHandle].Cells[columnIndex];
                    if (!OptionsSelection.MultiSelect) { view.ClearSelection(); view.Rows[focusedRowHandle].Selected = true; }
                }
                else view.ClearSelection();
            }
            catch (InvalidOperationException) { }
            finally { syncing = false; }
        }

        private static int FirstVisibleColumnIndex(DataGridView view) { foreach (DataGridViewColumn c in view.Columns) if (c.Visible) return c.Index; return -1; }

        private bool syncing;

        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            if (syncing) return;
            DataGridView view = Grid;
            if (view.CurrentCell != null) { syncing = true; try { FocusedRowHandle = view.CurrentCell.RowIndex; } finally { syncing = false; } }
            if (OptionsSelection.MultiSelect)
            {
                selected.Clear();
                foreach (DataGridViewRow row in view.SelectedRows) selected.Add(row.Index);
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            GridColumn column = Grid.Columns[e.ColumnIndex].Tag as GridColumn;
            object value = GetRowCellValue(e.RowIndex, column);
            if (Grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) { RepositoryItemCheckEdit check = column?.ColumnEdit as RepositoryItemCheckEdit; e.Value = check != null ? Equals(value, check.ValueChecked) : value is bool && (bool)value; }
            else if (Grid.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn) e.Value = value;
            else e.Value = GetDisplayText(column, value, GetDataSourceRowIndex(e.RowIndex), GetCellEdit(e.RowIndex, column));
        }

        private void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            GridColumn column = Grid.Columns[e.ColumnIndex].Tag as GridColumn;
            object value = e.Value;
            RepositoryItemCheckEdit check = column?.ColumnEdit as RepositoryItemCheckEdit;
            if (check != null && value is bool) value = (bool)value ? check.ValueChecked : check.ValueUnchecked;
            SetRowCellValue(e.RowIndex, column, value);
        }

        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            FocusedColumn = Grid.Columns[e.ColumnIndex].Tag as GridColumn;
            ShowingEditor?.Invoke(this, args);
            e.Cancel = args.Cancel;
            RepositoryItemPopupBase popup = GetCellEdit(e.RowIndex, FocusedColumn) as RepositoryItemPopupBase;
            if (!e.Cancel && popup != null && !(Grid.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn)) { e.Cancel = true; ShowPopupEditor(e.RowIndex, e.ColumnIndex, popup); }
        }

        /// <summary>A click in an editable cell whose editor drops down opens that editor.</summary>
        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            GridColumn column = e.RowIndex < 0 || e.ColumnIndex < 0 ? null : Grid.Columns[e.ColumnIndex].Tag as GridColumn;
            if (column == null || !Editable || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly) return;
            if (GetCellEdit(e.RowIndex, column) is RepositoryItemPopupBase) OnCellBeginEdit(Grid, new DataGridViewCellCancelEventArgs(e.ColumnIndex, e.RowIndex));
        }

        /// <summary>The cell's drop-down editor over the cell, opened; the value it closes up with goes into the cell.</summary>
        private void ShowPopupEditor(int rowHandle, int columnIndex, RepositoryItemPopupBase item)
        {
            DevExpress.XtraEditors.PopupBaseEdit editor = item.CreateEditor() as DevExpress.XtraEditors.PopupBaseEdit;
            if (editor == null) return;
            GridColumn column = Grid.Columns[columnIndex].Tag as GridColumn;
            FocusedRowHandle = rowHandle;
            editor.EditValue = GetRowCellValue(rowHandle, column);
            editor.Bounds = Grid.GetCellDisplayRectangle(columnIndex, rowHandle, false);
            editor.CloseUp += (s, e) =>
            {
                if (e.AcceptValue) SetRowCellValue(rowHandle, column, e.Value);
                Grid.BeginInvoke(new Action(editor.Dispose));
            };
            Grid.Controls.Add(editor);
            editor.Focus();
            editor.ShowPopup();
        }

        private void OnHeaderClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            GridColumn column = Grid.Columns[e.ColumnIndex].Tag as GridColumn;
            if (column == null || !OptionsCustomization.AllowSort || column.OptionsColumn.AllowSort == DefaultBoolean.False) return;
            GridColumnSortInfo current = SortInfo.FirstOrDefault(s => s.Column == column);
            DevExpress.Data.ColumnSortOrder next = current != null && current.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? DevExpress.Data.ColumnSortOrder.Descending : DevExpress.Data.ColumnSortOrder.Ascending;
            SortInfo.ClearAndAddRange(new[] { new GridColumnSortInfo(column, next) });
        }

        /// <summary>Lets CustomDrawCell, RowCellStyle and the column's painter draw a cell.</summary>
        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            GridColumn column = Grid.Columns[e.ColumnIndex].Tag as GridColumn;
            if (column == null) return;
            AppearanceObject appearance = new AppearanceObject();
            appearance.Assign(column.AppearanceCell);
            bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
            if (isSelected && OptionsSelection.EnableAppearanceFocusedRow) { appearance.BackColor = SystemColors.Highlight; appearance.ForeColor = SystemColors.HighlightText; }
            else if (OptionsView.EnableAppearanceOddRow && e.RowIndex % 2 == 1 && !Appearance.OddRow.BackColor.IsEmpty) appearance.BackColor = Appearance.OddRow.BackColor;
            else if (OptionsView.EnableAppearanceEvenRow && e.RowIndex % 2 == 0 && !Appearance.EvenRow.BackColor.IsEmpty) appearance.BackColor = Appearance.EvenRow.BackColor;
            OnRowCellStyle(e.RowIndex, column, appearance);
            if (!appearance.BackColor.IsEmpty) e.CellStyle.BackColor = e.CellStyle.SelectionBackColor = appearance.BackColor;
            if (!appearance.ForeColor.IsEmpty) e.CellStyle.ForeColor = e.CellStyle.SelectionForeColor = appearance.ForeColor;
            if (appearance.Options.UseFont && appearance.HasFont) e.CellStyle.Font = appearance.Font;
            object value = GetRowCellValue(e.RowIndex, column);
            string text = Convert.ToString(e.FormattedValue);
            DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics);
            if (CustomDrawCell != null)
            {
                RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(cache, e.CellBounds, appearance, e.RowIndex, column, value, text);
                CustomDrawCell(this, args);
                if (args.Handled) { e.Handled = true; return; }
                if (args.DisplayText != text) { e.PaintBackground(e.CellBounds, isSelected); appearance.DrawString(cache, args.DisplayText, Rectangle.Inflate(e.CellBounds, -2, 0)); e.Handled = true; return; }
            }
            if (column.ColumnEdit != null && !(Grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) && !(Grid.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn))
            {
                DevExpress.XtraEditors.Drawing.BaseEditPainter painter = column.ColumnEdit.CreatePainter();
                if (painter.GetType() != typeof(DevExpress.XtraEditors.Drawing.TextEditPainter))
                {
                    e.PaintBackground(e.CellBounds, isSelected);
                    DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo viewInfo = column.ColumnEdit.CreateViewInfo();
                    viewInfo.EditValue = value;
                    viewInfo.DisplayText = text;
                    viewInfo.Bounds = e.CellBounds;
                    viewInfo.ContentRect = Rectangle.Inflate(e.CellBounds, -2, -1);
                    viewInfo.Appearance.Assign(appearance);
                    viewInfo.Appearance.BackColor = Color.Empty;
                    painter.Draw(new DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs(viewInfo, cache, e.CellBounds));
                    e.Handled = true;
                }
            }
        }

        protected virtual void OnRowCellStyle(int rowHandle, GridColumn column, AppearanceObject appearance) { }

        public GridViewInfo GetViewInfo() { return new GridViewInfo(this as GridView); }

        public void ExportToCsv(string path) { ExportToCsv(path, null); }
        public void ExportToCsv(string path, object options)
        {
            DevExpress.XtraPrinting.CsvExportOptionsEx csv = options as DevExpress.XtraPrinting.CsvExportOptionsEx;
            string separator = csv?.Separator ?? ",";
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(path, false, csv?.Encoding ?? System.Text.Encoding.UTF8))
            {
                List<GridColumn> columns = VisibleColumns;
                writer.WriteLine(string.Join(separator, columns.Select(c => Quote(c.Caption))));
                for (int handle = 0; handle < order.Count; handle++)
                {
                    List<string> cells = columns.Select(c => Quote(GetRowCellDisplayText(handle, c))).ToList();
                    if (csv != null && csv.SkipEmptyRows && cells.All(string.IsNullOrEmpty)) continue;
                    writer.WriteLine(string.Join(separator, cells));
                }
            }
        }
        private static string Quote(string text) { text = text ?? ""; return text.IndexOfAny(new[] { ',', '"', '\n' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text; }

        internal Rectangle GetCellBounds(int rowHandle, GridColumn column)
        {
            DataGridView view = Grid;
            if (view == null || !IsValidRowHandle(rowHandle)) return Rectangle.Empty;
            foreach (DataGridViewColumn c in view.Columns) if (c.Tag == column) return view.GetCellDisplayRectangle(c.Index, rowHandle, false);
            return view.GetRowDisplayRectangle(rowHandle, false);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public enum GroupDrawMode { Default, Standard, Office2003, Office }
    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }
    public enum GridMenuType { User, Column, Group, Summary, Row, AutoFilter }

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, DevExpress.Utils.Drawing.ObjectState state, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; State = state; Appearance = appearance; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public DevExpress.Utils.Drawing.ObjectState State { get; }
        public AppearanceObject Appearance { get; }
        public object CellValue { get; internal set; }
    }
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; }
        public bool HighPriority { get; set; }
    }
    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem) { RowHandle = rowHandle; Column = column; RepositoryItem = repositoryItem; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
        public object CellValue { get; internal set; }
    }
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        /// <summary>
        /// Only Row, Column and User are chosen here. DevExpress also reports Group, Summary and
        /// AutoFilter menus for those areas, which this stub never detects.
        /// </summary>
        public PopupMenuShowingEventArgs(DevExpress.XtraGrid.Menu.GridViewMenu menu, GridHitInfo hitInfo) { Menu = menu; HitInfo = hitInfo; MenuType = hitInfo.InRow ? GridMenuType.Row : hitInfo.InColumn ? GridMenuType.Column : GridMenuType.User; }
        public DevExpress.XtraGrid.Menu.GridViewMenu Menu { get; set; }
        public GridHitInfo HitInfo { get; }
        public GridMenuType MenuType { get; }
        public bool Allow { get; set; } = true;
        public Point Point { get { return HitInfo.HitPoint; } }
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class RowClickEventArgs : MouseEventArgs
    {
        public RowClickEventArgs(MouseEventArgs e, int rowHandle) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public bool Handled { get; set; }
    }
    public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

    /// <summary>The table view of a grid.</summary>
    public class GridView : ColumnView
    {
        public GridView() { }
        public GridView(DevExpress.XtraGrid.GridControl grid) { grid.MainView = this; }

        public event RowCellStyleEventHandler RowCellStyle;
        public event RowStyleEventHandler RowStyle;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        /// <summary>
        /// Never raised in this stub. DevExpress raises it when a cell's editor is about to open,
        /// so a different editor can be chosen for editing than for display.
        /// </summary>
        public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        /// <summary>
        /// CustomDrawGroupRow, CustomDrawRowIndicator, CustomDrawColumnHeader and
        /// ColumnWidthChanged are declared but never raised in this stub. DevExpress raises them
        /// while painting group rows, row indicators and column headers, and after a column is
        /// resized.
        /// </summary>
        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;
        public event RowClickEventHandler RowClick;
        public event RowCellCustomDrawEventHandler CustomDrawRowIndicator;
        public event RowCellCustomDrawEventHandler CustomDrawColumnHeader;
        public event ColumnEventHandler ColumnWidthChanged;
        public event EventHandler TopRowChanged;
        public event EventHandler LostFocus;
        /// <summary>The images of the view's cells (kept as set).</summary>
        public object Images { get; set; }
        /// <summary>The top row before the last TopRowChanged.</summary>
        public int PrevTopRowIndex { get; private set; }
        private int lastTopRowIndex;

        internal override void Attach(DevExpress.XtraGrid.GridControl grid)
        {
            base.Attach(grid);
            grid.Grid.Scroll += (s, e) =>
            {
                int top = TopRowIndex;
                if (top == lastTopRowIndex) return;
                PrevTopRowIndex = lastTopRowIndex;
                lastTopRowIndex = top;
                TopRowChanged?.Invoke(this, EventArgs.Empty);
            };
            grid.Grid.LostFocus += (s, e) => LostFocus?.Invoke(this, e);
        }

        public new GridViewOptionsView OptionsView { get { return gridOptionsView; } }
        private readonly GridViewOptionsView gridOptionsView = new GridViewOptionsView();
        /// <summary>
        /// FocusRectStyle, RowHeight and IndicatorWidth are kept as set and not applied to the grid
        /// in this stub. In DevExpress, they change the focus frame, the row height and the row
        /// indicator width.
        /// </summary>
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public int RowHeight { get; set; } = -1;
        public int IndicatorWidth { get; set; } = -1;
        /// <summary>Kept as set: this grid shows no group rows.</summary>
        public int GroupCount { get; set; }
        /// <summary>
        /// Never raised in this stub. DevExpress raises it to let handlers change the text shown
        /// for the active filter.
        /// </summary>
        public event DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler CustomFilterDisplayText;
        public string GroupFormat { get; set; }
        public DevExpress.XtraGrid.GridGroupSummaryItemCollection GroupSummary { get; } = new DevExpress.XtraGrid.GridGroupSummaryItemCollection();
        public DevExpress.XtraGrid.GroupSummarySortInfoCollection GroupSummarySortInfo { get; } = new DevExpress.XtraGrid.GroupSummarySortInfoCollection();
        /// <summary>
        /// Stored only. In DevExpress, these control when the horizontal and vertical scroll bars
        /// are shown.
        /// </summary>
        public ScrollVisibility HorzScrollVisibility { get; set; }
        public ScrollVisibility VertScrollVisibility { get; set; }
        public int FixedLineWidth { get; set; }

        public GridHitInfo CalcHitInfo(Point point)
        {
            GridHitInfo info = new GridHitInfo { HitPoint = point, View = this };
            DataGridView view = GridControl?.Grid;
            if (view == null) return info;
            DataGridView.HitTestInfo hit = view.HitTest(point.X, point.Y);
            info.RowHandle = hit.RowIndex >= 0 ? hit.RowIndex : InvalidRowHandle;
            info.Column = hit.ColumnIndex >= 0 ? view.Columns[hit.ColumnIndex].Tag as GridColumn : null;
            switch (hit.Type)
            {
                case DataGridViewHitTestType.Cell: info.HitTest = GridHitTest.RowCell; break;
                case DataGridViewHitTestType.ColumnHeader: info.HitTest = GridHitTest.Column; break;
                case DataGridViewHitTestType.RowHeader: info.HitTest = GridHitTest.RowIndicator; break;
                // Any area other than a cell, column header or row header is reported as EmptyRow
                // here. DevExpress tells apart many more areas, such as the group panel, the
                // footer and column buttons.
                default: info.HitTest = GridHitTest.EmptyRow; break;
            }
            return info;
        }
        public GridHitInfo CalcHitInfo(int x, int y) { return CalcHitInfo(new Point(x, y)); }

        public object GetGroupRowValue(int rowHandle, GridColumn column) { return GetRowCellValue(rowHandle, column); }
        /// <summary>
        /// This stub has no group rows: the group value is null, child counts are 0, rows always
        /// report expanded, and the expand and collapse calls do nothing. In DevExpress, these act
        /// on the group rows of a grouped view.
        /// </summary>
        public object GetGroupRowValue(int rowHandle) { return null; }
        public int GetChildRowCount(int rowHandle) { return 0; }
        public bool GetRowExpanded(int rowHandle) { return true; }
        public void SetRowExpanded(int rowHandle, bool expanded) { }
        public void ExpandAllGroups() { }
        public void CollapseAllGroups() { }
        /// <summary>
        /// Empty in this stub. In DevExpress, this opens the Customization Form listing hidden
        /// columns.
        /// </summary>
        public void ShowCustomization() { }
        /// <summary>
        /// Empty here, and HideFindPanel is empty too. In DevExpress, these show and hide the find
        /// panel above the rows.
        /// </summary>
        public void ShowFindPanel() { }
        public void HideFindPanel() { }
        /// <summary>
        /// The full argument is ignored; this always fits columns to the displayed cells through
        /// DataGridView.AutoResizeColumns.
        /// </summary>
        public void BestFitColumns(bool full) { BestFitColumns(); }
        internal override RepositoryItem GetCellEdit(int rowHandle, GridColumn column) { return CustomRowCellEdit == null ? base.GetCellEdit(rowHandle, column) : GetRowCellRepositoryItem(rowHandle, column); }

        public RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column)
        {
            CustomRowCellEditEventArgs args = new CustomRowCellEditEventArgs(rowHandle, column, column?.ColumnEdit) { CellValue = GetRowCellValue(rowHandle, column) };
            CustomRowCellEdit?.Invoke(this, args);
            return args.RepositoryItem;
        }

        protected override void OnRowCellStyle(int rowHandle, GridColumn column, AppearanceObject appearance)
        {
            // This is raised once for every painted cell rather than once for each row as in
            // DevExpress. HighPriority is never read, so RowCellStyle, raised next, can always
            // override what a RowStyle handler sets.
            RowStyle?.Invoke(this, new RowStyleEventArgs(rowHandle, appearance));
            // The state passed is always Normal, even for selected cells. In DevExpress, the state
            // tells whether the cell is selected, focused or hot-tracked.
            RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(rowHandle, column, DevExpress.Utils.Drawing.ObjectState.Normal, appearance) { CellValue = GetRowCellValue(rowHandle, column) });
        }

        internal override void OnMouseDownInternal(MouseEventArgs e)
        {
            GridHitInfo hit = CalcHitInfo(e.Location);
            if (hit.InRow) RowClick?.Invoke(this, new RowClickEventArgs(e, hit.RowHandle));
        }

        internal override void OnMouseUpInternal(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || PopupMenuShowing == null) return;
            GridHitInfo hit = CalcHitInfo(e.Location);
            if (hit.InRow) FocusedRowHandle = hit.RowHandle;
            DevExpress.XtraGrid.Menu.GridViewMenu menu = new DevExpress.XtraGrid.Menu.GridViewMenu(this);
            PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(menu, hit);
            PopupMenuShowing(this, args);
            if (args.Allow && args.Menu != null && args.Menu.Items.Count > 0) args.Menu.ShowPopup(GridControl.Grid, e.Location);
        }
    }


    public class GridViewOptionsView : ColumnViewOptionsView
    {
        public bool ShowFocusedFrame { get; set; }
        public bool AllowCellMerge { get; set; }
        public bool ShowChildrenInGroupPanel { get; set; }
    }
}

namespace DevExpress.XtraGrid
{
    public class GroupSummarySortInfo
    {
        public GroupSummarySortInfo(GridSummaryItem item, GridColumn column, DevExpress.Data.ColumnSortOrder sortOrder) { SummaryItem = item; GroupColumn = column; SortOrder = sortOrder; }
        public GridSummaryItem SummaryItem { get; }
        public GridColumn GroupColumn { get; }
        public DevExpress.Data.ColumnSortOrder SortOrder { get; }
    }

    public class GroupSummarySortInfoCollection : List<GroupSummarySortInfo>
    {
        public GroupSummarySortInfo Add(GridSummaryItem item, DevExpress.Data.ColumnSortOrder sortOrder) { GroupSummarySortInfo info = new GroupSummarySortInfo(item, null, sortOrder); Add(info); return info; }
        public GroupSummarySortInfo Add(GridSummaryItem item, DevExpress.Data.ColumnSortOrder sortOrder, GridColumn column) { GroupSummarySortInfo info = new GroupSummarySortInfo(item, column, sortOrder); Add(info); return info; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest { None, EmptyRow, Row, RowCell, RowIndicator, Column, ColumnButton, GroupPanel, Footer, RowPreview, RowDetail }

    public class GridHitInfo
    {
        public GridHitTest HitTest { get; internal set; }
        public int RowHandle { get; internal set; } = DevExpress.XtraGrid.Views.Base.ColumnView.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
        public Point HitPoint { get; internal set; }
        public GridView View { get; internal set; }
        public bool IsValid { get { return View != null; } }
        public bool InRow { get { return RowHandle >= 0 && (HitTest == GridHitTest.RowCell || HitTest == GridHitTest.Row || HitTest == GridHitTest.RowIndicator); } }
        public bool InRowCell { get { return HitTest == GridHitTest.RowCell; } }
        public bool InColumn { get { return HitTest == GridHitTest.Column; } }
        /// <summary>
        /// Always false, because this stub shows no group rows; in DevExpress, it is true when the
        /// point is over a group row.
        /// </summary>
        public bool InGroupRow { get { return false; } }
        public bool InDataRow { get { return InRow; } }
    }

    public class GridDataRowInfo : GridRowInfo
    {
        public Rectangle DataBounds { get { return Bounds; } }
    }

    /// <summary>A group row's column and caption (this grid shows no group rows).</summary>
    public class GridGroupRowInfo
    {
        public GridColumn Column { get; internal set; }
        public string GroupText { get; set; }
    }

    public class GridViewRects
    {
        /// <summary>The rows' area (below the column headers).</summary>
        public Rectangle Scroll { get; internal set; }
        public int ColumnPanelWidth { get; internal set; }
    }

    public class GridCellInfo
    {
        public int RowHandle { get; internal set; }
        public GridColumn Column { get; internal set; }
        public Rectangle Bounds { get; internal set; }
        public GridRowInfo RowInfo { get; internal set; }
        public object CellValue { get; internal set; }
    }

    /// <summary>Where the grid shows its rows and cells.</summary>
    public class GridViewInfo
    {
        private readonly GridView view;
        internal GridViewInfo(GridView view) { this.view = view; }
        public GridViewRects ViewRects
        {
            get
            {
                DataGridView grid = view?.GridControl?.Grid;
                if (grid == null) return new GridViewRects();
                Rectangle area = grid.DisplayRectangle;
                int top = grid.ColumnHeadersVisible ? grid.ColumnHeadersHeight : 0;
                int columnsWidth = 0;
                foreach (DataGridViewColumn column in grid.Columns) if (column.Visible) columnsWidth += column.Width;
                return new GridViewRects { Scroll = new Rectangle(area.X, area.Y + top, area.Width, Math.Max(0, area.Height - top)), ColumnPanelWidth = columnsWidth };
            }
        }
        public GridDataRowInfo GetGridRowInfo(int rowHandle)
        {
            DataGridView grid = view?.GridControl?.Grid;
            if (grid == null || rowHandle < 0 || rowHandle >= grid.RowCount) return null;
            return new GridDataRowInfo { RowHandle = rowHandle, Bounds = grid.GetRowDisplayRectangle(rowHandle, false) };
        }
        public GridCellInfo GetGridCellInfo(int rowHandle, GridColumn column) { return new GridCellInfo { RowHandle = rowHandle, Column = column, Bounds = view.GetCellBounds(rowHandle, column) }; }
    }
}

namespace DevExpress.XtraGrid.Menu
{
    public class GridViewMenu : DevExpress.Utils.Menu.DXPopupMenu
    {
        public GridViewMenu(DevExpress.XtraGrid.Views.Grid.GridView view) { View = view; }
        public DevExpress.XtraGrid.Views.Grid.GridView View { get; }
        /// <summary>
        /// Empty in this stub; the menu stays with whatever items the PopupMenuShowing handlers
        /// add.
        /// </summary>
        public void Init(object hitInfo) { }
    }
}
