// Stand-in for DevExpress.XtraTreeList (TreeList with columns, nodes, virtual data mode IVirtualTreeListData, hit info,
// node operations) of DevExpress WinForms: a WinForms TreeView under a column header, each node drawn with its column values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool FixedWidth { get; set; }
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool AllowMoveToCustomizationForm { get; set; } = true;
    }

    public class TreeListColumn : Component
    {
        private bool visible;
        public TreeListColumn() { }
        public string Name { get; set; }
        public string Caption { get; set; } = "";
        public string FieldName { get; set; } = "";
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; } = 20;
        public int VisibleIndex { get { return visible ? visibleIndex : -1; } set { visibleIndex = value; visible = value >= 0; TreeList?.OnColumnsChanged(); } }
        private int visibleIndex = -1;
        public bool Visible { get { return visible; } set { visible = value; if (value && visibleIndex < 0) visibleIndex = TreeList?.Columns.Count ?? 0; TreeList?.OnColumnsChanged(); } }
        public int AbsoluteIndex { get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); } }
        public object Tag { get; set; }
        public Type ColumnType { get; set; }
        public DevExpress.XtraEditors.Repository.RepositoryItem ColumnEdit { get; set; }
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public FormatInfo Format { get; } = new FormatInfo();
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        /// <summary>
        /// SortOrder and SortIndex are only stored in this stub and no node is ever reordered by
        /// them, whereas DevExpress sorts the nodes by the sort columns.
        /// </summary>
        public DevExpress.Data.ColumnSortOrder SortOrder { get; set; }
        public int SortIndex { get; set; } = -1;
        public TreeList TreeList { get; internal set; }
        public string ToolTip { get; set; }
        /// <summary>
        /// BestFit does nothing in this stub, unlike DevExpress, where it widens the column to fit
        /// its contents. TreeList.BestFitColumns here does measure the text.
        /// </summary>
        public void BestFit() { }
    }

    public class TreeListColumnCollection : CollectionBase, IEnumerable<TreeListColumn>
    {
        private readonly TreeList treeList;
        internal TreeListColumnCollection(TreeList treeList) { this.treeList = treeList; }
        public TreeListColumn this[int index] { get { return (TreeListColumn)List[index]; } }
        public TreeListColumn this[string fieldName] { get { foreach (TreeListColumn c in List) if (c.FieldName == fieldName) return c; return null; } }
        public int Add(TreeListColumn column) { return List.Add(column); }
        public TreeListColumn Add() { TreeListColumn column = new TreeListColumn(); Add(column); return column; }
        public void AddRange(TreeListColumn[] columns) { foreach (TreeListColumn c in columns) List.Add(c); }
        public TreeListColumn AddField(string fieldName) { TreeListColumn column = new TreeListColumn { FieldName = fieldName, Caption = fieldName }; Add(column); return column; }
        public TreeListColumn AddVisible(string fieldName) { TreeListColumn column = AddField(fieldName); column.Visible = true; return column; }
        public TreeListColumn AddVisible(string fieldName, string caption) { TreeListColumn column = AddVisible(fieldName); column.Caption = caption; return column; }
        public void Remove(TreeListColumn column) { List.Remove(column); }
        public int IndexOf(TreeListColumn column) { return List.IndexOf(column); }
        public TreeListColumn ColumnByFieldName(string fieldName) { return this[fieldName]; }
        public TreeListColumn ColumnByName(string name) { foreach (TreeListColumn c in List) if (c.Name == name) return c; return null; }
        protected override void OnInsertComplete(int index, object value) { ((TreeListColumn)value).TreeList = treeList; treeList.OnColumnsChanged(); }
        protected override void OnRemoveComplete(int index, object value) { ((TreeListColumn)value).TreeList = null; treeList.OnColumnsChanged(); }
        protected override void OnClearComplete() { treeList.OnColumnsChanged(); }
        IEnumerator<TreeListColumn> IEnumerable<TreeListColumn>.GetEnumerator() { foreach (TreeListColumn c in List) yield return c; }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node of a TreeList: the data record it shows and its child nodes.</summary>
    public class TreeListNode
    {
        private bool expanded;
        private bool isChecked;
        internal TreeNode ViewNode;
        internal object Data;
        internal readonly Dictionary<TreeListColumn, object> Values = new Dictionary<TreeListColumn, object>();

        internal TreeListNode(TreeList treeList, TreeListNode parent, object data, int id)
        {
            TreeList = treeList; ParentNode = parent; Data = data; Id = id;
            Nodes = new TreeListNodes(treeList, this);
        }

        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public TreeListNodes Nodes { get; }
        public int Id { get; }
        public object Tag { get; set; }
        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
        public bool HasChildren { get { return Nodes.Count > 0; } }
        public bool HasAsParent(TreeListNode node) { for (TreeListNode p = ParentNode; p != null; p = p.ParentNode) if (p == node) return true; return false; }
        public TreeListNode FirstNode { get { return Nodes.FirstNode; } }
        public TreeListNode LastNode { get { return Nodes.LastNode; } }
        public TreeListNode NextNode { get { TreeListNodes owner = ParentNode?.Nodes ?? TreeList.Nodes; int i = owner.IndexOf(this); return i + 1 < owner.Count ? owner[i + 1] : null; } }
        public TreeListNode PrevNode { get { TreeListNodes owner = ParentNode?.Nodes ?? TreeList.Nodes; int i = owner.IndexOf(this); return i > 0 ? owner[i - 1] : null; } }
        public TreeListNode RootNode { get { TreeListNode node = this; while (node.ParentNode != null) node = node.ParentNode; return node; } }
        /// <summary>
        /// Setting Visible here does not rebuild the view, so the node shows or hides only at the
        /// next rebuild, while DevExpress updates the display at once.
        /// </summary>
        public bool Visible { get; set; } = true;
        public int ImageIndex { get; set; } = -1;
        public int SelectImageIndex { get; set; } = -1;
        public int StateImageIndex { get; set; } = -1;
        public bool Selected
        {
            get { return TreeList.Selection.Contains(this); }
            set { if (value) { if (!TreeList.Selection.Contains(this)) TreeList.Selection.Add(this); } else TreeList.Selection.Remove(this); }
        }
        public bool Focused { get { return TreeList.FocusedNode == this; } }
        public bool Expanded
        {
            get { return expanded; }
            set { expanded = value; if (ViewNode != null) { if (value) ViewNode.Expand(); else ViewNode.Collapse(); } }
        }
        public bool Checked
        {
            get { return isChecked; }
            set { isChecked = value; if (ViewNode != null && ViewNode.Checked != value) ViewNode.Checked = value; }
        }
        /// <summary>
        /// This stub folds Indeterminate into Unchecked, while DevExpress keeps a third,
        /// indeterminate check state for a node.
        /// </summary>
        public CheckState CheckState { get { return isChecked ? CheckState.Checked : CheckState.Unchecked; } set { Checked = value == CheckState.Checked; } }

        public object this[object columnId] { get { return GetValue(columnId); } set { SetValue(columnId, value); } }

        public object GetValue(object columnId) { TreeListColumn column = TreeList.ResolveColumn(columnId); return column == null ? null : TreeList.GetNodeValue(this, column); }
        public void SetValue(object columnId, object value) { TreeListColumn column = TreeList.ResolveColumn(columnId); if (column != null) TreeList.SetNodeValue(this, column, value); }
        public string GetDisplayText(object columnId)
        {
            TreeListColumn column = TreeList.ResolveColumn(columnId);
            object value = column == null ? null : TreeList.GetNodeValue(this, column);
            return column == null ? Convert.ToString(value) : column.Format.GetDisplayText(value);
        }
        public void ExpandAll() { Expanded = true; foreach (TreeListNode n in Nodes) n.ExpandAll(); }
        public void CollapseAll() { Expanded = false; foreach (TreeListNode n in Nodes) n.CollapseAll(); }
        public void Remove() { (ParentNode?.Nodes ?? TreeList.Nodes).Remove(this); }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>, IList
    {
        private readonly List<TreeListNode> nodes = new List<TreeListNode>();
        internal TreeListNodes(TreeList treeList, TreeListNode parent) { TreeList = treeList; ParentNode = parent; }
        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public int Count { get { return nodes.Count; } }
        public TreeListNode this[int index] { get { return nodes[index]; } }
        public TreeListNode FirstNode { get { return nodes.Count > 0 ? nodes[0] : null; } }
        public TreeListNode LastNode { get { return nodes.Count > 0 ? nodes[nodes.Count - 1] : null; } }
        public int IndexOf(TreeListNode node) { return nodes.IndexOf(node); }
        public bool Contains(TreeListNode node) { return nodes.Contains(node); }
        internal void AddInternal(TreeListNode node) { nodes.Add(node); }
        internal void ClearInternal() { nodes.Clear(); }
        public TreeListNode Add(object[] values) { return TreeList.AppendNode(values, ParentNode); }
        public void Remove(TreeListNode node) { if (nodes.Remove(node)) TreeList.OnNodesChanged(); }
        public void Clear() { nodes.Clear(); TreeList.OnNodesChanged(); }
        // a copy: a loop over the nodes goes on when a handler reloads the tree meanwhile
        public IEnumerator<TreeListNode> GetEnumerator() { return nodes.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        object IList.this[int index] { get { return nodes[index]; } set { } }
        bool IList.IsReadOnly { get { return true; } }
        bool IList.IsFixedSize { get { return false; } }
        int IList.Add(object value) { return -1; }
        bool IList.Contains(object value) { return nodes.Contains(value as TreeListNode); }
        int IList.IndexOf(object value) { return nodes.IndexOf(value as TreeListNode); }
        void IList.Insert(int index, object value) { }
        void IList.Remove(object value) { Remove(value as TreeListNode); }
        void IList.RemoveAt(int index) { Remove(nodes[index]); }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)nodes).CopyTo(array, index); }
        object ICollection.SyncRoot { get { return this; } }
        bool ICollection.IsSynchronized { get { return false; } }
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    /// <summary>Work done on each node by NodesIterator.DoOperation.</summary>
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);
        public virtual bool NeedsVisitChildren(TreeListNode node) { return true; }
        public virtual bool CanContinueIteration(TreeListNode node) { return true; }
        public virtual bool NeedsFullIteration { get { return true; } }
        public virtual void FinalizeOperation() { }
    }

    public class TreeListNodesIterator
    {
        private readonly TreeList treeList;
        internal TreeListNodesIterator(TreeList treeList) { this.treeList = treeList; }
        public void DoOperation(TreeListOperation operation) { DoOperation(operation, treeList.Nodes); }
        public void DoOperation(TreeListOperation operation, TreeListNodes nodes)
        {
            Visit(operation, nodes);
            operation.FinalizeOperation();
        }
        public void DoOperation(Action<TreeListNode> action) { foreach (TreeListNode node in All(treeList.Nodes)) action(node); }
        public void DoLocalOperation(TreeListOperation operation, TreeListNodes nodes) { foreach (TreeListNode node in nodes.ToList()) operation.Execute(node); operation.FinalizeOperation(); }
        private bool Visit(TreeListOperation operation, TreeListNodes nodes)
        {
            foreach (TreeListNode node in nodes.ToList())
            {
                if (!operation.CanContinueIteration(node)) return false;
                operation.Execute(node);
                if (operation.NeedsVisitChildren(node) && !Visit(operation, node.Nodes)) return false;
            }
            return true;
        }
        internal static IEnumerable<TreeListNode> All(TreeListNodes nodes) { foreach (TreeListNode node in nodes) { yield return node; foreach (TreeListNode child in All(node.Nodes)) yield return child; } }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum HitInfoType { None, Empty, Button, Cell, Column, ColumnEdge, Row, RowIndent, RowIndicator, SelectImage, StateImage, ColumnButton, HScrollBar, VScrollBar, SummaryFooter, FilterPanel, BehindColumn, Band, RowPreview, RowFooter, CustomizationForm, AutoFilterRow, NodeCheckBox }
    public enum TreeListLineStyle { None, Percent50, Dark, Light, Solid, Large, Wide }
    public enum DrawFocusRectStyle { None, RowFocus, CellFocus, RowFullFocus }
    public enum TreeListState { Regular, Editing }

    public class TreeListHitInfo
    {
        public HitInfoType HitInfoType { get; internal set; }
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
        public Point MousePoint { get; internal set; }
        public bool InRowCell { get { return HitInfoType == HitInfoType.Cell; } }
        public bool InRow { get { return Node != null; } }
        /// <summary>What the point hit: the node and column (the same as this info's).</summary>
        public TreeListHitTest HitTest { get { return new TreeListHitTest(Node, Column, HitInfoType); } }
    }

    public class TreeListHitTest
    {
        internal TreeListHitTest(TreeListNode node, TreeListColumn column, HitInfoType hitInfoType) { Node = node; Column = column; HitInfoType = hitInfoType; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public HitInfoType HitInfoType { get; }
    }

    /// <summary>How many rows the tree shows.</summary>
    public class TreeListViewInfo
    {
        private readonly TreeView view;
        internal TreeListViewInfo(TreeView view) { this.view = view; }
        public int VisibleRowCount { get { return view.VisibleCount; } }
    }

    /// <summary>The images shown beside a dragged node (CalcNodeDragImageIndex picks one by index).</summary>
    public class TreeListPainter
    {
        public ImageCollection NodeDragImages { get; } = new ImageCollection();
    }

    public class VirtualTreeGetChildNodesInfo
    {
        public VirtualTreeGetChildNodesInfo(object node) { Node = node; }
        public object Node { get; }
        public IList Children { get; set; }
    }

    public class VirtualTreeGetCellValueInfo
    {
        public VirtualTreeGetCellValueInfo(object node, TreeListColumn column) { Node = node; Column = column; }
        public object Node { get; }
        public TreeListColumn Column { get; }
        public object CellData { get; set; }
        public bool IsCheckState { get; set; }
    }

    public class VirtualTreeSetCellValueInfo
    {
        public VirtualTreeSetCellValueInfo(object oldCellData, object newCellData, object node, TreeListColumn column) { OldCellData = oldCellData; NewCellData = newCellData; Node = node; Column = column; }
        public object OldCellData { get; }
        public object NewCellData { get; }
        public object Node { get; }
        public TreeListColumn Column { get; }
        public bool Cancel { get; set; }
    }

    public class NodeEventArgs : EventArgs { public NodeEventArgs(TreeListNode node) { Node = node; } public TreeListNode Node { get; } }
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class BeforeFocusNodeEventArgs : NodeEventArgs
    {
        public BeforeFocusNodeEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
        public bool CanFocus { get; set; } = true;
    }
    public delegate void BeforeFocusNodeEventHandler(object sender, BeforeFocusNodeEventArgs e);

    public class GetStateImageEventArgs : NodeEventArgs
    {
        public GetStateImageEventArgs(TreeListNode node, int imageIndex) : base(node) { NodeImageIndex = imageIndex; }
        public int NodeImageIndex { get; set; }
    }
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

    public class GetSelectImageEventArgs : GetStateImageEventArgs
    {
        public GetSelectImageEventArgs(TreeListNode node, int imageIndex, bool focusedNode) : base(node, imageIndex) { FocusedNode = focusedNode; }
        public bool FocusedNode { get; }
    }
    public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

    public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListColumn column, TreeListNode node, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        public CustomDrawNodeCellEventArgs(DevExpress.Utils.Drawing.GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, TreeListColumn column, string text, object value)
        { Cache = cache; Bounds = bounds; Appearance = appearance; Node = node; Column = column; CellText = text; CellValue = value; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public string CellText { get; set; }
        public object CellValue { get; }
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class CalcNodeDragImageIndexEventArgs : NodeEventArgs
    {
        public CalcNodeDragImageIndexEventArgs(TreeListNode node, int imageIndex, Point pt, DragEventArgs dragArgs) : base(node) { ImageIndex = imageIndex; PtClient = pt; DragArgs = dragArgs; }
        public int ImageIndex { get; set; }
        public Point PtClient { get; }
        public DragEventArgs DragArgs { get; }
    }
    public delegate void CalcNodeDragImageIndexEventHandler(object sender, CalcNodeDragImageIndexEventArgs e);

    public class CellValueChangedEventArgs : NodeEventArgs
    {
        public CellValueChangedEventArgs(TreeListColumn column, TreeListNode node, object value) : base(node) { Column = column; Value = value; }
        public TreeListColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CheckNodeEventArgs : NodeEventArgs
    {
        public CheckNodeEventArgs(TreeListNode node, CheckState state) : base(node) { State = state; }
        public CheckState State { get; set; }
        public bool CanCheck { get; set; } = true;
    }
    public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(DevExpress.Utils.Menu.DXPopupMenu menu, Point point) { Menu = menu; Point = point; }
        public DevExpress.Utils.Menu.DXPopupMenu Menu { get; }
        public Point Point { get; }
        public bool Allow { get; set; } = true;
        public TreeListHitInfo HitInfo { get; set; }
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);


    /// <summary>
    /// Of these flags the stub reads only ShowColumns, ShowCheckBoxes, ShowButtons, ShowRoot,
    /// ShowTreeLines and AutoWidth. Flags such as ShowIndicator or ShowHorzLines change nothing
    /// here, unlike DevExpress, which draws by them.
    /// </summary>
    public class TreeListOptionsView
    {
        public bool ShowColumns { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowButtons { get; set; } = true;
        public bool ShowRoot { get; set; } = true;
        public bool ShowCheckBoxes { get; set; }
        public bool ShowFocusedFrame { get; set; } = true;
        public bool ShowSummaryFooter { get; set; }
        public DefaultBoolean ShowTreeLines { get; set; }
        public bool AutoWidth { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowPreview { get; set; }
        public bool ShowRootCategories { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool ShowDetailButtons { get; set; }
        public bool RowAutoHeight { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public TreeListLineStyle TreeLineStyle { get; set; }
    }

    /// <summary>
    /// None of these options is read by this stub, which has no in-place editing, filtering or
    /// recursive checking, although DevExpress acts on them.
    /// </summary>
    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool ImmediateEditor { get; set; } = true;
        public bool EnableFiltering { get; set; }
        public bool AllowExpandOnDblClick { get; set; } = true;
        public bool KeepSelectedOnClick { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; }
        public bool AllowRecursiveNodeChecking { get; set; }
        public bool AutoSelectAllInEditor { get; set; } = true;
        public bool CloseEditorOnLostFocus { get; set; } = true;
        public bool PopulateServiceColumns { get; set; }
        public DevExpress.XtraVerticalGrid.PropertySort PropertySort { get; set; }
    }

    public enum DragNodesMode { None, Single, Multiple, Standard, Advanced }

    public class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool InvertSelection { get; set; }
        public bool UseIndicatorForSelection { get; set; }
        public bool SelectNodesOnRightClick { get; set; }
    }

    public class TreeListOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowBandMoving { get; set; } = true;
        public bool AllowBandResizing { get; set; } = true;
        public bool ShowBandsInCustomizationForm { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class TreeListOptionsLayout { public bool AddNewColumns { get; set; } = true; public bool StoreAppearance { get; set; } }
    public class TreeListOptionsDragAndDrop { public bool ExpandNodeOnDrag { get; set; } = true; public DragNodesMode DragNodesMode { get; set; } public bool AcceptOuterNodes { get; set; } }
    public class TreeListOptionsPrint { public bool PrintTree { get; set; } = true; public bool AutoWidth { get; set; } = true; }
    public class TreeListOptionsMenu { public bool EnableColumnMenu { get; set; } = true; public bool EnableFooterMenu { get; set; } = true; public bool EnableNodeMenu { get; set; } = true; }
    public class TreeListOptionsFind { public bool AllowFindPanel { get; set; } }
    public class TreeListOptionsFilter { public bool AllowFilterEditor { get; set; } = true; public bool AllowMRUFilterList { get; set; } = true; public bool AllowColumnMRUFilterList { get; set; } = true; }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject TreeLine { get; } = new AppearanceObject();
    }

    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly TreeList treeList;
        private readonly List<TreeListNode> nodes = new List<TreeListNode>();
        internal TreeListMultiSelection(TreeList treeList) { this.treeList = treeList; }
        public int Count { get { return nodes.Count; } }
        public TreeListNode this[int index] { get { return nodes[index]; } }
        public void Add(TreeListNode node) { if (node != null && !nodes.Contains(node)) { nodes.Add(node); treeList.OnSelectionChanged(); } }
        public void Add(IEnumerable<TreeListNode> list) { foreach (TreeListNode node in list) Add(node); }
        public void Remove(TreeListNode node) { if (nodes.Remove(node)) treeList.OnSelectionChanged(); }
        public void Clear() { if (nodes.Count == 0) return; nodes.Clear(); treeList.OnSelectionChanged(); }
        public void Set(TreeListNode node) { nodes.Clear(); if (node != null) nodes.Add(node); treeList.OnSelectionChanged(); }
        public bool Contains(TreeListNode node) { return nodes.Contains(node); }
        internal void ClearInternal() { nodes.Clear(); }
        public IEnumerator<TreeListNode> GetEnumerator() { return nodes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return nodes.GetEnumerator(); }
    }

    /// <summary>A tree with columns. Nodes come from DataSource (an IVirtualTreeListData root, or a list of records) or from AppendNode.</summary>
    public partial class TreeList : Control, ISupportInitialize
    {
        /// <summary>A record that gives its child records and cell values to the tree.</summary>
        public interface IVirtualTreeListData
        {
            void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info);
            void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info);
            void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info);
        }

        private readonly TreeView view = new TreeView { Dock = DockStyle.Fill, HideSelection = false, DrawMode = TreeViewDrawMode.OwnerDrawText, FullRowSelect = true, BorderStyle = System.Windows.Forms.BorderStyle.None };
        private readonly Panel header = new Panel { Dock = DockStyle.Top, Height = 20 };
        private object dataSource;
        private TreeListNode focusedNode;
        private int updateCount;
        private int nextId;
        private bool syncing;
        private object stateImageList, selectImageList;

        public TreeList()
        {
            Nodes = new TreeListNodes(this, null);
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            NodesIterator = new TreeListNodesIterator(this);
            Controls.Add(view);
            Controls.Add(header);
            header.Paint += PaintHeader;
            view.DrawNode += DrawViewNode;
            view.AfterSelect += (s, e) => { if (!syncing) SetFocusedNodeCore(e.Node?.Tag as TreeListNode, true); };
            view.BeforeSelect += (s, e) => { if (syncing) return; BeforeFocusNodeEventArgs args = new BeforeFocusNodeEventArgs(focusedNode, e.Node?.Tag as TreeListNode); BeforeFocusNode?.Invoke(this, args); e.Cancel = !args.CanFocus; };
            view.AfterExpand += (s, e) => { TreeListNode node = e.Node.Tag as TreeListNode; if (node != null && !syncing) { SetExpanded(node, true); AfterExpand?.Invoke(this, new NodeEventArgs(node)); } };
            view.AfterCollapse += (s, e) => { TreeListNode node = e.Node.Tag as TreeListNode; if (node != null && !syncing) { SetExpanded(node, false); AfterCollapse?.Invoke(this, new NodeEventArgs(node)); } };
            // The handlers' CanExpand is never read in this stub, so a node expands even when a
            // handler sets it false. DevExpress cancels the expansion in that case.
            view.BeforeExpand += (s, e) => { TreeListNode node = e.Node.Tag as TreeListNode; if (node != null && !syncing) BeforeExpand?.Invoke(this, new BeforeExpandEventArgs(node)); };
            view.AfterCheck += (s, e) => { TreeListNode node = e.Node.Tag as TreeListNode; if (node == null || syncing) return; node.Checked = e.Node.Checked; AfterCheckNode?.Invoke(this, new NodeEventArgs(node)); };
            view.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right && OptionsSelection.SelectNodesOnRightClick) view.SelectedNode = e.Node; };
            foreach (string name in new[] { "MouseDown", "MouseUp", "MouseMove", "MouseClick", "MouseDoubleClick", "DoubleClick", "Click", "KeyDown", "KeyUp", "MouseLeave", "DragEnter", "DragOver", "DragDrop", "DragLeave" }) ForwardEvent(name);
            view.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowPopupMenu(e.Location); };
            // a left press on a row (not its expand button) focuses and selects it, after the MouseDown handlers and before a drag starts
            view.MouseDown += (s, e) => { TreeListHitInfo hit = CalcHitInfo(Translate(e).Location); if (e.Button == MouseButtons.Left && hit.Node != null && hit.HitInfoType != HitInfoType.Button) FocusedNode = hit.Node; };
            Size = new Size(200, 200);
        }

        private void ForwardEvent(string name)
        {
            switch (name)
            {
                case "MouseDown": view.MouseDown += (s, e) => OnMouseDown(Translate(e)); break;
                case "MouseUp": view.MouseUp += (s, e) => OnMouseUp(Translate(e)); break;
                case "MouseMove": view.MouseMove += (s, e) => OnMouseMove(Translate(e)); break;
                case "MouseClick": view.MouseClick += (s, e) => OnMouseClick(Translate(e)); break;
                case "MouseDoubleClick": view.MouseDoubleClick += (s, e) => OnMouseDoubleClick(Translate(e)); break;
                case "DoubleClick": view.DoubleClick += (s, e) => OnDoubleClick(e); break;
                case "Click": view.Click += (s, e) => OnClick(e); break;
                case "KeyDown": view.KeyDown += (s, e) => OnKeyDown(e); break;
                case "KeyUp": view.KeyUp += (s, e) => OnKeyUp(e); break;
                case "MouseLeave": view.MouseLeave += (s, e) => OnMouseLeave(e); break;
                case "DragEnter": view.DragEnter += (s, e) => OnDragEnter(e); break;
                case "DragOver": view.DragOver += (s, e) => { Point at = PointToClient(new Point(e.X, e.Y)); RaiseCalcNodeDragImageIndex(CalcHitInfo(at).Node, at, e); OnDragOver(e); }; break;
                case "DragDrop": view.DragDrop += (s, e) => OnDragDrop(e); break;
                case "DragLeave": view.DragLeave += (s, e) => OnDragLeave(e); break;
            }
        }

        private MouseEventArgs Translate(MouseEventArgs e) { return new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y + (header.Visible ? header.Height : 0), e.Delta); }

        public override bool AllowDrop { get { return base.AllowDrop; } set { base.AllowDrop = value; view.AllowDrop = value; } }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event BeforeFocusNodeEventHandler BeforeFocusNode;
        public event GetStateImageEventHandler GetStateImage;
        public event GetSelectImageEventHandler GetSelectImage;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event NodeEventHandler AfterExpand;
        public event NodeEventHandler AfterCollapse;
        public event BeforeExpandEventHandler BeforeExpand;
        public event NodeEventHandler AfterCheckNode;
        /// <summary>
        /// BeforeCheckNode is never raised in this stub, so CanCheck cannot veto a check.
        /// DevExpress raises it before a node's check state changes.
        /// </summary>
        public event CheckNodeEventHandler BeforeCheckNode;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event EventHandler SelectionChanged;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event CalcNodeDragImageIndexEventHandler CalcNodeDragImageIndex;
        /// <summary>
        /// ShowingEditor is never raised in this stub, which opens no editor, unlike DevExpress,
        /// which raises it before showing a cell editor.
        /// </summary>
        public event CancelEventHandler ShowingEditor;
        public event EventHandler NodesReloaded;
        /// <summary>
        /// NodeChanged is never raised in this stub, unlike DevExpress, which reports node changes
        /// such as additions, removals, expansion and checking through it.
        /// </summary>
        public event NodeChangedEventHandler NodeChanged;

        public TreeListNodes Nodes { get; }
        public TreeListColumnCollection Columns { get; }
        public TreeListMultiSelection Selection { get; }
        public TreeListNodesIterator NodesIterator { get; }
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public TreeListOptionsLayout OptionsLayout { get; } = new TreeListOptionsLayout();
        public TreeListOptionsDragAndDrop OptionsDragAndDrop { get; } = new TreeListOptionsDragAndDrop();
        public TreeListOptionsPrint OptionsPrint { get; } = new TreeListOptionsPrint();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();
        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public DevExpress.XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraEditors.Repository.RepositoryItemCollection();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public ToolTipController ToolTipController { get; set; }
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        public object RootValue { get; set; } = 0;
        /// <summary>
        /// In this stub TreeLevelWidth only enters BestFitColumns, and the tree view keeps its own
        /// indent, whereas DevExpress indents each level by this width.
        /// </summary>
        public int TreeLevelWidth { get; set; } = 18;
        public int RowHeight { get { return view.ItemHeight; } set { if (value > 0) view.ItemHeight = value; } }
        /// <summary>
        /// ColumnPanelRowHeight is ignored in this stub, where the header stays 20 pixels high.
        /// DevExpress sizes the column header panel by it.
        /// </summary>
        public int ColumnPanelRowHeight { get; set; }
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        public TreeListPainter Painter { get; } = new TreeListPainter();
        protected TreeListViewInfo ViewInfo { get { return new TreeListViewInfo(view); } }
        public bool IsLoading { get { return updateCount > 0; } }
        /// <summary>
        /// State is always Regular in this stub, which never edits a cell, whereas DevExpress
        /// reports Editing while an in-place editor is open.
        /// </summary>
        public TreeListState State { get { return TreeListState.Regular; } }
        public int TopVisibleNodeIndex { get { TreeNode top = view.TopNode; return top == null ? -1 : GetVisibleIndexByNode(top.Tag as TreeListNode); } set { TreeListNode node = GetNodeByVisibleIndex(value); if (node?.ViewNode != null) view.TopNode = node.ViewNode; } }
        public TreeListColumn FocusedColumn { get; set; }
        /// <summary>
        /// ActiveEditor is always null in this stub, while DevExpress returns the in-place editor
        /// that is open in a cell.
        /// </summary>
        public DevExpress.XtraEditors.BaseEdit ActiveEditor { get { return null; } }

        public object StateImageList { get { return stateImageList; } set { stateImageList = value; UpdateImageList(); } }
        public object SelectImageList { get { return selectImageList; } set { selectImageList = value; UpdateImageList(); } }

        private void UpdateImageList()
        {
            object images = selectImageList ?? stateImageList;
            ImageCollection collection = images as ImageCollection;
            view.ImageList = collection != null ? collection.ImageList : images as ImageList;
        }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; RefreshDataSource(); }
        }

        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set { SetFocusedNodeCore(value, false); }
        }

        public void SetFocusedNode(TreeListNode node) { FocusedNode = node; }

        private void SetFocusedNodeCore(TreeListNode node, bool fromView)
        {
            if (node == focusedNode) return;
            if (!fromView)
            {
                BeforeFocusNodeEventArgs before = new BeforeFocusNodeEventArgs(focusedNode, node);
                BeforeFocusNode?.Invoke(this, before);
                if (!before.CanFocus) return;
            }
            TreeListNode old = focusedNode;
            focusedNode = node;
            if (!OptionsSelection.MultiSelect || !Selection.Contains(node)) { Selection.ClearInternal(); if (node != null) Selection.Add(node); else OnSelectionChanged(); }
            syncing = true;
            try { for (TreeListNode p = node?.ParentNode; p != null; p = p.ParentNode) if (!p.Expanded) p.Expanded = true; view.SelectedNode = node?.ViewNode; }
            finally { syncing = false; }
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        internal void OnSelectionChanged() { SelectionChanged?.Invoke(this, EventArgs.Empty); view.Invalidate(); }

        private void SetExpanded(TreeListNode node, bool expanded)
        {
            syncing = true;
            try { node.Expanded = expanded; }
            finally { syncing = false; }
        }

        internal TreeListColumn ResolveColumn(object columnId)
        {
            TreeListColumn column = columnId as TreeListColumn;
            if (column != null) return column;
            if (columnId is int) { int index = (int)columnId; return index >= 0 && index < Columns.Count ? Columns[index] : null; }
            string name = columnId as string;
            return name == null ? null : Columns[name] ?? Columns.ColumnByName(name);
        }

        /// <summary>The record a node shows (the virtual data object, the list row, or the appended values).</summary>
        public object GetDataRecordByNode(TreeListNode node) { return node?.Data; }

        public TreeListNode FindNode(Predicate<TreeListNode> match) { return TreeListNodesIterator.All(Nodes).FirstOrDefault(n => match(n)); }
        public TreeListNode FindNodeByID(int id) { return TreeListNodesIterator.All(Nodes).FirstOrDefault(n => n.Id == id); }
        public TreeListNode FindNodeByKeyID(object key) { return TreeListNodesIterator.All(Nodes).FirstOrDefault(n => Equals(GetMember(n.Data, KeyFieldName), key)); }
        public TreeListNode FindNodeByFieldValue(string fieldName, object value) { return TreeListNodesIterator.All(Nodes).FirstOrDefault(n => Equals(n.GetValue(fieldName), value)); }
        public List<TreeListNode> GetNodeList() { return TreeListNodesIterator.All(Nodes).ToList(); }

        internal object GetNodeValue(TreeListNode node, TreeListColumn column)
        {
            object value;
            if (node.Values.TryGetValue(column, out value)) return value;
            IVirtualTreeListData virtualData = node.Data as IVirtualTreeListData;
            if (virtualData != null)
            {
                VirtualTreeGetCellValueInfo info = new VirtualTreeGetCellValueInfo(node.Data, column);
                virtualData.VirtualTreeGetCellValue(info);
                return info.CellData;
            }
            return GetMember(node.Data, column.FieldName);
        }

        internal void SetNodeValue(TreeListNode node, TreeListColumn column, object value)
        {
            object old = GetNodeValue(node, column);
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(column, node, value));
            IVirtualTreeListData virtualData = node.Data as IVirtualTreeListData;
            if (virtualData != null)
            {
                VirtualTreeSetCellValueInfo info = new VirtualTreeSetCellValueInfo(old, value, node.Data, column);
                virtualData.VirtualTreeSetCellValue(info);
                if (info.Cancel) return;
            }
            else if (node.Data != null && !(node.Data is object[]))
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(node.Data).Find(column.FieldName, true);
                if (property != null && !property.IsReadOnly) property.SetValue(node.Data, value); else node.Values[column] = value;
            }
            else node.Values[column] = value;
            if (node.ViewNode != null) node.ViewNode.Text = NodeText(node);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(column, node, value));
            view.Invalidate();
        }

        private static object GetMember(object record, string member)
        {
            if (record == null || string.IsNullOrEmpty(member)) return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(record).Find(member, true);
            return property?.GetValue(record);
        }

        /// <summary>Rebuilds the nodes from DataSource, keeping the focused record and expanded records.</summary>
        public void RefreshDataSource()
        {
            if (updateCount > 0) return;
            object focusedData = focusedNode?.Data;
            HashSet<object> expanded = new HashSet<object>(TreeListNodesIterator.All(Nodes).Where(n => n.Expanded && n.Data != null).Select(n => n.Data));
            if (dataSource != null)
            {
                Nodes.ClearInternal();
                Selection.ClearInternal();
                IVirtualTreeListData root = dataSource as IVirtualTreeListData;
                if (root != null) LoadVirtualChildren(root, null, Nodes, 0);
                else LoadList();
            }
            foreach (TreeListNode node in TreeListNodesIterator.All(Nodes)) if (node.Data != null && expanded.Contains(node.Data)) node.Expanded = true;
            TreeListNode newFocus = focusedData == null ? null : TreeListNodesIterator.All(Nodes).FirstOrDefault(n => Equals(n.Data, focusedData));
            focusedNode = null;
            BuildView();
            if (newFocus != null) FocusedNode = newFocus;
            else if (Nodes.Count > 0) FocusedNode = Nodes[0];
            else FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(null, null));
            NodesReloaded?.Invoke(this, EventArgs.Empty);
        }

        private void LoadVirtualChildren(object data, TreeListNode parent, TreeListNodes target, int depth)
        {
            IVirtualTreeListData virtualData = data as IVirtualTreeListData;
            // This stub reads the whole virtual tree at load time and stops below depth 64, while
            // DevExpress asks a record for its children when they are needed.
            if (virtualData == null || depth > 64) return;
            VirtualTreeGetChildNodesInfo info = new VirtualTreeGetChildNodesInfo(data);
            virtualData.VirtualTreeGetChildNodes(info);
            if (info.Children == null) return;
            foreach (object child in info.Children)
            {
                TreeListNode node = new TreeListNode(this, parent, child, nextId++);
                target.AddInternal(node);
                LoadVirtualChildren(child, node, node.Nodes, depth + 1);
            }
        }

        private void LoadList()
        {
            object source = dataSource;
            IListSource listSource = source as IListSource;
            if (listSource != null) source = listSource.GetList();
            IEnumerable rows = source as IEnumerable;
            if (rows == null) return;
            List<object> all = rows.Cast<object>().ToList();
            Dictionary<object, TreeListNode> byKey = new Dictionary<object, TreeListNode>();
            List<TreeListNode> created = new List<TreeListNode>();
            foreach (object row in all)
            {
                TreeListNode node = new TreeListNode(this, null, row, nextId++);
                object key = GetMember(row, KeyFieldName);
                if (key != null && !byKey.ContainsKey(key)) byKey[key] = node;
                created.Add(node);
            }
            foreach (TreeListNode node in created)
            {
                object parentKey = GetMember(node.Data, ParentFieldName);
                TreeListNode parent;
                if (parentKey != null && byKey.TryGetValue(parentKey, out parent) && parent != node) parent.Nodes.AddInternal(Reparent(node, parent));
                else Nodes.AddInternal(node);
            }
        }

        private TreeListNode Reparent(TreeListNode node, TreeListNode parent)
        {
            TreeListNode copy = new TreeListNode(this, parent, node.Data, node.Id);
            foreach (TreeListNode child in node.Nodes) copy.Nodes.AddInternal(child);
            return copy;
        }

        /// <summary>Adds a node with the given column values (unbound mode).</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            TreeListNode node = new TreeListNode(this, parentNode, nodeData, nextId++);
            object[] values = nodeData as object[];
            if (values != null) for (int i = 0; i < values.Length && i < Columns.Count; i++) node.Values[Columns[i]] = values[i];
            (parentNode?.Nodes ?? Nodes).AddInternal(node);
            OnNodesChanged();
            return node;
        }
        public TreeListNode AppendNode(object nodeData, int parentNodeId) { return AppendNode(nodeData, FindNodeByID(parentNodeId)); }
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag) { TreeListNode node = AppendNode(nodeData, parentNode); node.Tag = tag; return node; }
        public void DeleteNode(TreeListNode node) { node?.Remove(); }
        public void ClearNodes() { Nodes.ClearInternal(); Selection.ClearInternal(); focusedNode = null; OnNodesChanged(); }

        internal void OnNodesChanged() { if (updateCount == 0) BuildView(); }
        internal void OnColumnsChanged() { if (updateCount == 0) { header.Invalidate(); view.Invalidate(); } }

        public void BeginUpdate() { updateCount++; view.BeginUpdate(); }
        public void EndUpdate() { view.EndUpdate(); if (updateCount > 0 && --updateCount == 0) { if (dataSource != null) RefreshDataSource(); else BuildView(); } }
        public void BeginUnboundLoad() { BeginUpdate(); }
        public void EndUnboundLoad() { EndUpdate(); }
        public void BeginInit() { updateCount++; }
        public void EndInit() { if (updateCount > 0 && --updateCount == 0) { if (dataSource != null) RefreshDataSource(); else BuildView(); } }
        /// <summary>
        /// ForceInitialize does nothing in this stub, where data loads when DataSource is set or
        /// when the last EndUpdate or EndInit runs. DevExpress uses it to complete initialization
        /// and load data ahead of time.
        /// </summary>
        public void ForceInitialize() { }
        public void ExpandAll() { foreach (TreeListNode node in Nodes) node.ExpandAll(); }
        public void CollapseAll() { foreach (TreeListNode node in Nodes) node.CollapseAll(); }
        public void ExpandToLevel(int level) { foreach (TreeListNode node in TreeListNodesIterator.All(Nodes)) if (node.Level < level) node.Expanded = true; }
        public void RefreshNode(TreeListNode node) { if (node?.ViewNode != null) { node.ViewNode.Text = NodeText(node); ApplyImages(node); } view.Invalidate(); }
        public void RefreshCell(TreeListNode node, TreeListColumn column) { RefreshNode(node); }
        public void MakeNodeVisible(TreeListNode node) { node?.ViewNode?.EnsureVisible(); }
        public void SelectNode(TreeListNode node) { Selection.Add(node); }
        public void UnselectNode(TreeListNode node) { Selection.Remove(node); }
        public void SelectAll() { Selection.Add(TreeListNodesIterator.All(Nodes)); }
        /// <summary>
        /// PostEditor, CloseEditor, ShowEditor and HideEditor are empty in this stub, which has no
        /// in-place editors. In DevExpress these open, post and close the cell editor.
        /// </summary>
        public void PostEditor() { }
        public void CloseEditor() { }
        public void ShowEditor() { }
        public void HideEditor() { }
        /// <summary>Widens each visible column to its widest text (the first column with the node's indent and image).</summary>
        public void BestFitColumns()
        {
            List<TreeListColumn> columns = VisibleColumns;
            for (int i = 0; i < columns.Count; i++)
                foreach (TreeListNode node in TreeListNodesIterator.All(Nodes))
                    columns[i].Width = Math.Max(columns[i].Width, TextRenderer.MeasureText(columns[i].Format.GetDisplayText(GetNodeValue(node, columns[i])) ?? "", Font).Width + 8 + (i == 0 ? (node.Level + 2) * TreeLevelWidth : 0));
            LayoutChanged();
        }
        public void LayoutChanged() { view.Invalidate(); header.Invalidate(); }
        public new void Refresh() { RefreshDataSourceView(); base.Refresh(); }
        private void RefreshDataSourceView() { foreach (TreeListNode node in TreeListNodesIterator.All(Nodes)) if (node.ViewNode != null) { node.ViewNode.Text = NodeText(node); ApplyImages(node); } view.Invalidate(); }
        public int GetVisibleIndexByNode(TreeListNode node) { return VisibleNodes().IndexOf(node); }
        public TreeListNode GetNodeByVisibleIndex(int index) { List<TreeListNode> nodes = VisibleNodes(); return index >= 0 && index < nodes.Count ? nodes[index] : null; }
        public int AllNodesCount { get { return TreeListNodesIterator.All(Nodes).Count(); } }
        public int VisibleNodesCount { get { return VisibleNodes().Count; } }
        public List<TreeListColumn> VisibleColumns { get { return Columns.Cast<TreeListColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList(); } }

        private List<TreeListNode> VisibleNodes()
        {
            List<TreeListNode> list = new List<TreeListNode>();
            AddVisible(Nodes, list);
            return list;
        }
        private static void AddVisible(TreeListNodes nodes, List<TreeListNode> list) { foreach (TreeListNode node in nodes) { if (!node.Visible) continue; list.Add(node); if (node.Expanded) AddVisible(node.Nodes, list); } }

        public TreeListHitInfo CalcHitInfo(Point point)
        {
            TreeListHitInfo info = new TreeListHitInfo { MousePoint = point };
            if (header.Visible && point.Y < header.Height) { info.HitInfoType = HitInfoType.Column; info.Column = ColumnAt(point.X); return info; }
            Point inView = new Point(point.X, point.Y - (header.Visible ? header.Height : 0));
            TreeViewHitTestInfo hit = view.HitTest(inView);
            info.Node = hit.Node?.Tag as TreeListNode;
            if (info.Node == null) { info.HitInfoType = HitInfoType.Empty; return info; }
            switch (hit.Location)
            {
                case TreeViewHitTestLocations.PlusMinus: info.HitInfoType = HitInfoType.Button; break;
                case TreeViewHitTestLocations.Image: info.HitInfoType = view.ImageList != null && stateImageList != null && selectImageList == null ? HitInfoType.StateImage : HitInfoType.SelectImage; break;
                case TreeViewHitTestLocations.StateImage: info.HitInfoType = HitInfoType.NodeCheckBox; break;
                case TreeViewHitTestLocations.Indent: info.HitInfoType = HitInfoType.RowIndent; break;
                case TreeViewHitTestLocations.Label: // the node's cell spans its column, right of the text too
                case TreeViewHitTestLocations.RightOfLabel: info.HitInfoType = HitInfoType.Cell; info.Column = ColumnAt(point.X) ?? VisibleColumns.FirstOrDefault(); break;
                default: info.HitInfoType = HitInfoType.Row; info.Column = ColumnAt(point.X); break;
            }
            return info;
        }

        private TreeListColumn ColumnAt(int x)
        {
            int left = 0;
            foreach (TreeListColumn column in VisibleColumns) { int width = ColumnWidth(column); if (x >= left && x < left + width) return column; left += width; }
            return null;
        }

        private int ColumnWidth(TreeListColumn column)
        {
            List<TreeListColumn> columns = VisibleColumns;
            if (!OptionsView.AutoWidth || columns.Count == 0) return column.Width;
            int total = columns.Sum(c => Math.Max(1, c.Width));
            return (int)((long)Math.Max(1, column.Width) * Math.Max(1, view.ClientSize.Width) / total);
        }

        private string NodeText(TreeListNode node)
        {
            TreeListColumn first = VisibleColumns.FirstOrDefault();
            if (first == null) return Convert.ToString(node.Data);
            return first.Format.GetDisplayText(GetNodeValue(node, first));
        }

        private void ApplyImages(TreeListNode node)
        {
            int image = node.SelectImageIndex >= 0 ? node.SelectImageIndex : node.ImageIndex;
            if (GetSelectImage != null) { GetSelectImageEventArgs args = new GetSelectImageEventArgs(node, image, node == focusedNode); GetSelectImage(this, args); image = args.NodeImageIndex; }
            int state = node.StateImageIndex;
            RaiseGetStateImage(node, ref state);
            node.StateImageIndex = state;
            int shown = selectImageList != null ? image : state;
            node.ViewNode.ImageIndex = shown;
            node.ViewNode.SelectedImageIndex = shown;
        }

        private bool building, buildAgain;

        /// <summary>Shows the nodes in the tree view (once more when the nodes are reloaded while it does).</summary>
        private void BuildView()
        {
            if (building) { buildAgain = true; return; }
            building = true;
            try { do { buildAgain = false; BuildViewOnce(); } while (buildAgain); }
            finally { building = false; }
        }

        private void BuildViewOnce()
        {
            syncing = true;
            view.BeginUpdate();
            try
            {
                view.Nodes.Clear();
                view.CheckBoxes = OptionsView.ShowCheckBoxes;
                view.ShowPlusMinus = OptionsView.ShowButtons;
                view.ShowRootLines = OptionsView.ShowRoot;
                view.ShowLines = OptionsView.ShowTreeLines != DefaultBoolean.False;
                // DevExpress shows the column header whenever ShowColumns is set, but this stub
                // also hides it when no more than one column is visible.
                header.Visible = OptionsView.ShowColumns && VisibleColumns.Count > 1;
                AddViewNodes(Nodes, view.Nodes);
                view.SelectedNode = focusedNode?.ViewNode;
            }
            finally { view.EndUpdate(); syncing = false; }
            header.Invalidate();
        }

        private void AddViewNodes(TreeListNodes nodes, TreeNodeCollection target)
        {
            foreach (TreeListNode node in nodes)
            {
                if (!node.Visible) continue;
                TreeNode viewNode = new TreeNode(NodeText(node)) { Tag = node, Checked = node.Checked };
                node.ViewNode = viewNode;
                target.Add(viewNode);
                ApplyImages(node);
                AddViewNodes(node.Nodes, viewNode.Nodes);
                if (node.Expanded) viewNode.Expand();
            }
        }

        private void PaintHeader(object sender, PaintEventArgs e)
        {
            int left = 0;
            foreach (TreeListColumn column in VisibleColumns)
            {
                int width = ColumnWidth(column);
                Rectangle bounds = new Rectangle(left, 0, width, header.Height - 1);
                ControlPaint.DrawButton(e.Graphics, bounds, ButtonState.Flat);
                TextRenderer.DrawText(e.Graphics, column.Caption, Font, Rectangle.Inflate(bounds, -3, 0), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                left += width;
            }
        }

        /// <summary>Draws a node: the first column from the node's indent, the other columns at their header positions.</summary>
        private void DrawViewNode(object sender, DrawTreeNodeEventArgs e)
        {
            TreeListNode node = e.Node.Tag as TreeListNode;
            if (node == null || e.Bounds.IsEmpty) { e.DrawDefault = true; return; }
            List<TreeListColumn> columns = VisibleColumns;
            bool selected = (e.State & TreeNodeStates.Selected) != 0 || Selection.Contains(node);
            Rectangle row = new Rectangle(e.Bounds.X, e.Bounds.Y, view.ClientSize.Width - e.Bounds.X, e.Bounds.Height);
            DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics);
            int left = 0;
            for (int i = 0; i < Math.Max(1, columns.Count); i++)
            {
                TreeListColumn column = columns.Count > 0 ? columns[i] : null;
                int width = column == null ? row.Width : ColumnWidth(column);
                Rectangle cell = i == 0 ? new Rectangle(row.X, row.Y, Math.Max(0, left + width - row.X), row.Height) : new Rectangle(left, row.Y, width, row.Height);
                left += width;
                if (cell.Width <= 0) continue;
                AppearanceObject appearance = new AppearanceObject();
                if (column != null) appearance.Assign(column.AppearanceCell);
                if (appearance.Options.UseFont == false) appearance.Font = Font;
                if (selected) { appearance.BackColor = view.Focused ? SystemColors.Highlight : SystemColors.ControlLight; appearance.ForeColor = view.Focused ? SystemColors.HighlightText : SystemColors.ControlText; }
                appearance = RaiseGetCustomNodeCellStyle(new GetCustomNodeCellStyleEventArgs(column, node, appearance)) ?? appearance;
                object value = column == null ? node.Data : GetNodeValue(node, column);
                string text = column == null ? Convert.ToString(value) : column.Format.GetDisplayText(value);
                if (CustomDrawNodeCell != null)
                {
                    CustomDrawNodeCellEventArgs args = new CustomDrawNodeCellEventArgs(cache, cell, appearance, node, column, text, value);
                    CustomDrawNodeCell(this, args);
                    if (args.Handled) continue;
                    text = args.CellText;
                }
                if (!appearance.BackColor.IsEmpty) using (Brush back = new SolidBrush(appearance.BackColor)) e.Graphics.FillRectangle(back, cell);
                TextRenderer.DrawText(e.Graphics, text, appearance.Font, Rectangle.Inflate(cell, -2, 0), appearance.ForeColor.IsEmpty ? ForeColor : appearance.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
        }

        private void ShowPopupMenu(Point location)
        {
            if (PopupMenuShowing == null) return;
            DevExpress.Utils.Menu.DXPopupMenu menu = new DevExpress.Utils.Menu.DXPopupMenu();
            Point point = new Point(location.X, location.Y + (header.Visible ? header.Height : 0));
            PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(menu, point) { HitInfo = CalcHitInfo(point) };
            PopupMenuShowing(this, args);
            if (args.Allow && menu.Items.Count > 0) menu.ShowPopup(view, location);
        }

        /// <summary>Asks GetStateImage for the node's state image.</summary>
        protected virtual void RaiseGetStateImage(TreeListNode node, ref int nodeImageIndex)
        {
            if (GetStateImage == null) return;
            GetStateImageEventArgs args = new GetStateImageEventArgs(node, nodeImageIndex);
            GetStateImage(this, args);
            nodeImageIndex = args.NodeImageIndex;
        }

        /// <summary>Asks NodeCellStyle for the look of a cell; returns the appearance to draw with.</summary>
        protected virtual AppearanceObject RaiseGetCustomNodeCellStyle(GetCustomNodeCellStyleEventArgs e)
        {
            NodeCellStyle?.Invoke(this, e);
            return e.Appearance;
        }

        internal int RaiseCalcNodeDragImageIndex(TreeListNode node, Point point, DragEventArgs e)
        {
            CalcNodeDragImageIndexEventArgs args = new CalcNodeDragImageIndexEventArgs(node, -1, point, e);
            CalcNodeDragImageIndex?.Invoke(this, args);
            return args.ImageIndex;
        }
    }

    public class BeforeExpandEventArgs : NodeEventArgs { public BeforeExpandEventArgs(TreeListNode node) : base(node) { } public bool CanExpand { get; set; } = true; }
    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    public enum NodeChangeTypeEnum { Add, Remove, Expanded, Collapsed, CheckedState, ImageIndex, SelectImageIndex, StateImageIndex, Tag, User1, User2, User3 }
    public class NodeChangedEventArgs : NodeEventArgs { public NodeChangedEventArgs(TreeListNode node, NodeChangeTypeEnum changeType) : base(node) { ChangeType = changeType; } public NodeChangeTypeEnum ChangeType { get; } }
    public delegate void NodeChangedEventHandler(object sender, NodeChangedEventArgs e);
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    public class TreeListCellToolTipInfo
    {
        public TreeListCellToolTipInfo(DevExpress.XtraTreeList.Nodes.TreeListNode node, DevExpress.XtraTreeList.Columns.TreeListColumn column, object obj) { Node = node; Column = column; Object = obj; }
        public DevExpress.XtraTreeList.Nodes.TreeListNode Node { get; }
        public DevExpress.XtraTreeList.Columns.TreeListColumn Column { get; }
        public object Object { get; }
    }
}

