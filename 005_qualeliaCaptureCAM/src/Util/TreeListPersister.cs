/*
 * Reloads a DevExpress TreeList and restores its expanded nodes, selection, focused node and
 * scroll offset. Nodes are matched by the NodeId of their IConfigTreeNode data records.
 * PersistState records the ids and the focused row's distance from the top visible row. ReloadData
 * then refreshes the data source, looks up the saved ids in one pass with FindNodesByIdOperation,
 * and reapplies expansion, selection, focus and scroll position inside BeginUpdate/EndUpdate.
 * Nodes without an IConfigTreeNode record or with an empty id cannot be restored.
 */
using System;
using System.Collections.Generic;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList;
using System.Linq;

namespace qualelia.CaptureCAM.Util
{

    public class TreeListPersister : IDisposable
    {
        #region DataMembers

        private TreeList tree;
        /// <summary>
        /// Guid.Empty stands for no focused node and is skipped during matching.
        /// </summary>
        private Guid focussedId = Guid.Empty;
        private List<Guid> expandedIds;
        private List<Guid> selectedIds;
        /// <summary>
        /// The number of visible rows between the top visible row and the focused row.
        /// </summary>
        private int topIndex;

        #endregion

        #region Constructor

        public TreeListPersister(TreeList tl)
        {
            if (tl == null)
                throw new Exception("Unreferenced TreeList passed to TreeListPersister object");

            this.tree = tl;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// When expandstatesAction is given, it replaces the restoring of saved expanded nodes;
        /// selection and focus are restored either way.
        /// </summary>
        public void ReloadData(Action expandstatesAction)
        {
            PersistState();

            tree.SuspendLayout();
            try
            {
                tree.RefreshDataSource();
                tree.BeginUpdate();
                try
                {
                    // All nodes are expanded while the ids are matched; CollapseAll afterwards
                    // leaves only the restored nodes expanded.
                    tree.ExpandAll();
                    // The three id lists map to MatchedNodes by position: 0 expanded, 1 selected,
                    // 2 focused.
                    FindNodesByIdOperation findNodes = new FindNodesByIdOperation(new List<Guid>[] {
                                                                                                expandedIds,
                                                                                                selectedIds,
                                                                                                new List<Guid> { focussedId }
                                                                                                });
                    tree.NodesIterator.DoOperation(findNodes);

                    tree.CollapseAll();
                    if (expandstatesAction == null)
                    {
                        // A matched list can be null when no node carried a usable id, hence the
                        // null checks.
                        List<TreeListNode> expndNodes = findNodes.MatchedNodes[0];
                        if (expndNodes != null && expndNodes.Count > 0)
                        {
                            foreach (TreeListNode n in expndNodes)
                                n.Expanded = true; //TreeListNode.Expanded = true doesn't fires updates, while trying to bulk update tree.
                        }
                    }
                    else
                        expandstatesAction();

                    tree.Selection.Clear();
                    List<TreeListNode> selectedNodes = findNodes.MatchedNodes[1];
                    if (selectedNodes != null && selectedNodes.Count > 0)
                    {
                        foreach (TreeListNode n in selectedNodes)
                            tree.Selection.Add(n);
                    }

                    List<TreeListNode> lstf = findNodes.MatchedNodes[2];
                    // If the focused node is gone, focus falls back to the first root node, if
                    // there is one.
                    tree.FocusedNode = lstf != null && lstf.Count > 0 ? lstf[0] : null;
                    if (tree.FocusedNode == null)
                    {
                        TreeListNode firstNode = tree.Nodes.FirstOrDefault<TreeListNode>();
                        if (firstNode != null)
                            tree.FocusedNode = firstNode;
                    }
                }
                finally
                {
                    tree.EndUpdate();
                    // Example: the focused row was 4 rows below the top. If it now has visible
                    // index 20, the top row becomes 16.
                    tree.TopVisibleNodeIndex = tree.GetVisibleIndexByNode(tree.FocusedNode) - topIndex;
                }
            }
            finally
            {
                tree.ResumeLayout();
            }

        }

        #endregion

        #region Peristing private methods

        private void PersistState()
        {
            // Without a focused node, all saved state is cleared. The reload then shows a
            // collapsed tree with nothing selected, focus on the first node and no scroll offset.
            if (tree.FocusedNode != null)
            {
                PersistExpandedNodes();
                PersistSelectedNodes();

                focussedId = Guid.Empty;
                TreeListNode fNode = tree.FocusedNode;
                if (fNode != null)
                {
                    IConfigTreeNode id = tree.GetDataRecordByNode(fNode) as IConfigTreeNode;
                    if (id != null)
                        focussedId = id.NodeId;
                }
                // Measured before the reload so that ReloadData can keep the focused row at the
                // same distance from the top.
                topIndex = tree.GetVisibleIndexByNode(tree.FocusedNode) - tree.TopVisibleNodeIndex;
            }
            else
                Clear();

        }

        /// <summary>
        /// Replaces the saved list with the ids of all currently expanded parent nodes.
        /// </summary>
        private void PersistExpandedNodes()
        {
            SaveExpandedStateOperation operation = new SaveExpandedStateOperation();
            tree.NodesIterator.DoOperation(operation);
            expandedIds = operation.ExpandedNodes;
        }

        private void PersistSelectedNodes()
        {
            this.selectedIds = new List<Guid>();
            foreach (TreeListNode node in tree.Selection)
            {
                IConfigTreeNode idnode = tree.GetDataRecordByNode(node) as IConfigTreeNode;
                if (idnode != null)
                    selectedIds.Add(idnode.NodeId);
            }
        }

        #endregion

        #region Clear State memebers

        private void Clear()
        {
            expandedIds = null;
            selectedIds = null;
            focussedId = Guid.Empty;
            this.topIndex = 0;
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Records the ids of nodes that have children and are expanded; leaves are skipped.
        /// </summary>
        private class SaveExpandedStateOperation : TreeListOperation
        {
            List<Guid> expanded = new List<Guid>();

            public List<Guid> ExpandedNodes
            {
                get { return expanded; }
            }

            #region Execute

            public override void Execute(TreeListNode node)
            {
                if (node != null && node.HasChildren && node.Expanded)
                {
                    IConfigTreeNode id = node.TreeList.GetDataRecordByNode(node) as IConfigTreeNode;

                    if (id != null)
                        expanded.Add(id.NodeId);
                }
            }

            #endregion


        }

        /// <summary>
        /// For each id list, collects the nodes whose NodeId appears in it. A node is added at most
        /// once per list, and duplicate ids do not duplicate nodes.
        /// </summary>
        private class FindNodesByIdOperation : TreeListOperation
        {
            private List<TreeListNode>[] resultedNodesArray;
            private List<Guid>[] matchingIdArray;
            /// <summary>
            /// Counts the visited nodes that have a non-empty NodeId.
            /// </summary>
            public int counter;

            public List<TreeListNode>[] MatchedNodes
            {
                get { return resultedNodesArray; }
            }

            #region Constructor

            public FindNodesByIdOperation(List<Guid>[] ids)
            {
                matchingIdArray = ids;
                // A null id array leaves MatchedNodes null, and Execute below would then fail.
                if (matchingIdArray != null)
                    resultedNodesArray = new List<TreeListNode>[matchingIdArray.Length];
            }

            #endregion

            #region Execute

            public override void Execute(TreeListNode node)
            {
                if (node != null)
                {
                    IConfigTreeNode idnode = node.TreeList.GetDataRecordByNode(node) as IConfigTreeNode;
                    Guid idToFind = Guid.Empty;
                    if (idnode != null && idnode.NodeId != Guid.Empty)
                    {
                        counter++;

                        for (int i = 0; i < matchingIdArray.Length; i++)
                        {
                            // Result lists are created on the first node with a usable id, so they
                            // stay null when no such node exists.
                            if (resultedNodesArray[i] == null)
                                resultedNodesArray[i] = new List<TreeListNode>();

                            if (matchingIdArray[i] != null)
                            {
                                foreach (Guid idNodeToCheck in matchingIdArray[i])
                                {
                                    if (idNodeToCheck != Guid.Empty && idnode.NodeId == idNodeToCheck)
                                    {
                                        resultedNodesArray[i].Add(node);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only drops the tree reference; the tree itself is not disposed.
        /// </summary>
        public void Dispose()
        {
            this.tree = null;
        }

        #endregion

    }

}
