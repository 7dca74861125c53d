/*
 * Shows the messages of a ValidationMessageTreeData as a read-only, headerless tree with one
 * column. Each node gets a state image from an image strip and its own font and color. Assigning
 * DataContext unsubscribes from the previous model, rebinds the tree and subscribes to two model
 * events. ApplyMessagesAdded reloads, expands and scrolls to the newest nodes, and
 * NodeProgressChanged updates one node's state image. Both handlers go through SafeInvoke using
 * the IFormInvoker members the class provides itself, and Dispose removes the subscriptions.
 */
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace qualelia.CaptureCAM.Controls.General
{
    public class ApplyConfigurationTree : TreeList, IFormInvoker
    {
        ValidationMessageTreeData vm;
        DevExpress.Utils.ImageCollection icProgress;
        private IContainer components;

        /// <summary>
        /// Write-only. Assigning the same instance does nothing, and assigning null leaves an empty
        /// tree with no subscriptions.
        /// </summary>
        public ValidationMessageTreeData DataContext
        {
            set
            {
                if (vm != value)
                {
                    if (vm != null)
                    {
                        vm.ApplyMessagesAdded -= ReloadTree;
                        vm.NodeProgressChanged -= InvalidateNodeData;
                    }
                    vm = value;
                    InitDataContext();
                }
            }
        }

        #region constructor
        // constructor
        public ApplyConfigurationTree()
        {
            this.BorderStyle = BorderStyles.NoBorder;
            OptionsBehavior.Editable = false; 
            OptionsDragAndDrop.ExpandNodeOnDrag = false; 
            OptionsBehavior.ImmediateEditor = false; 
            OptionsBehavior.KeepSelectedOnClick = false; 
            OptionsBehavior.ReadOnly = true; 
            OptionsLayout.AddNewColumns = false; 
            OptionsSelection.EnableAppearanceFocusedCell = false; 
            OptionsSelection.EnableAppearanceFocusedRow = false; 
            OptionsView.FocusRectStyle = DrawFocusRectStyle.None; 
            OptionsView.ShowColumns = false; 
            OptionsView.ShowHorzLines = false; 
            OptionsView.ShowIndicator = false; 
            OptionsView.ShowVertLines = false;
            // With AutoWidth off, the single column keeps its own width, which ReloadTree sizes
            // with BestFitColumns.
            OptionsView.AutoWidth = false;

            components = new Container();
            // The collection is owned by the components container; Resources.applytree is split
            // into images that RaiseGetStateImage and InvalidateNodeData select by index.
            icProgress = new DevExpress.Utils.ImageCollection(components);
            icProgress.AddImageStrip(Resources.applytree);
            this.StateImageList = icProgress;
        }
        #endregion

        #region InitDataContext
        private void InitDataContext()
        {
            // Columns and data source are reset before the early return, so a null model clears
            // the tree.
            this.Columns.Clear();
            this.DataSource = null;

            if (vm == null)
                return;

            this.Columns.Add(new DevExpress.XtraTreeList.Columns.TreeListColumn() { VisibleIndex = 0, Name = "applyConfigTreeColumn" });
            this.DataSource = vm;
            vm.ApplyMessagesAdded += ReloadTree;
            vm.NodeProgressChanged += InvalidateNodeData;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (vm != null)
                {
                    vm.ApplyMessagesAdded -= ReloadTree;
                    vm.NodeProgressChanged -= InvalidateNodeData;
                }
            }

            base.Dispose(disposing);
        }

        protected override AppearanceObject RaiseGetCustomNodeCellStyle(GetCustomNodeCellStyleEventArgs e)
        {
            // Nodes whose record is not an IConfigTreeNode get the default font in black.
            var dataRecord = GetDataRecordByNode(e.Node) as IConfigTreeNode;
            if (dataRecord != null)
            {
                e.Appearance.Font = dataRecord.GetNodeFont();
                e.Appearance.ForeColor = dataRecord.GetForeGround();
            }
            else
            {
                e.Appearance.Font = ServerConfigTreeNode.DefaultFont;
                e.Appearance.ForeColor = Color.Black;
            }
            return e.Appearance;
        }

        #region custom events
        private void ReloadTree(object sender, EventArgs e)
        {
            bool bProcessed;
            // The body below runs only when SafeInvoke reports through bProcessed that it did not
            // handle the call itself.
            this.SafeInvoke(
                new Action<object, EventArgs>(ReloadTree), out bProcessed, sender, e);
            if (bProcessed)
                return;


            this.SuspendLayout();
            try
            {
                this.RefreshDataSource();
                this.ExpandAll();
                if (ViewInfo != null)
                {
                    // Scrolls so the last nodes are in view. With 30 nodes and 10 visible rows,
                    // the top index becomes 20; when everything fits, lastIdx is 0 or less and the
                    // scroll position is left alone.
                    var lastIdx = AllNodesCount - ViewInfo.VisibleRowCount;
                    if (lastIdx > 0)
                        TopVisibleNodeIndex = lastIdx;
                }
                this.BestFitColumns();
            }
            finally { this.ResumeLayout(); }
        }

        public void InvalidateNodeData(object sender, IConfigTreeNode nodeData)
        {
            // A null node is ignored before any dispatch.
            if (nodeData == null)
                return;

            bool bProcessed;
            this.SafeInvoke(
                new Action<object, IConfigTreeNode>(InvalidateNodeData), out bProcessed, sender, nodeData);
            if (bProcessed)
                return;
            


            // FindNode compares records by reference, so only the node bound to this exact object
            // is updated; if none matches, nothing changes.
            var node = this.FindNode(tln => GetDataRecordByNode(tln) == nodeData);
            if (node != null)
            {
                node.StateImageIndex = nodeData.GetImageIndex();
            }
        }

        protected override void RaiseGetStateImage(TreeListNode node, ref int nodeImageIndex)
        {
            var dataRecord = GetDataRecordByNode(node) as IConfigTreeNode;
            if (dataRecord != null)
            {
                nodeImageIndex = dataRecord.GetImageIndex();
            }
            else
            {
                // -1 means no state image is drawn for this node.
                nodeImageIndex = -1;
            }
        }

        #endregion

        #region IFormInvoker Members

        /// <summary>
        /// Each tree has its own lock object, handed out through InvokeLock.
        /// </summary>
        private object formLock = new object();
        public object InvokeLock { get { return formLock; } }

        public Control FormObject { get { return this; } }

        public string FormName { get { return this.Name; } }

        #endregion
    }
}
