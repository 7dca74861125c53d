/*
 * Keeps the check boxes of a tree control consistent. Checking or unchecking a node gives all its
 * descendants the same state, and each ancestor is recomputed as checked, unchecked or
 * indeterminate from its children. IgnoreCheckChange attaches or detaches the AfterCheck handler;
 * the handler and UncheckAllNodes set it while they edit nodes, so their own edits do not re-enter
 * the handler. UpdateChecks rebuilds parent states from the leaves across the whole tree.
 */
namespace qualelia.Utility
{
    using Crownwood.DotNetMagic.Controls;
    internal class TreeCheckBoxProcessor
    {
        #region Fields

        Crownwood.DotNetMagic.Controls.TreeControl tree;
        /// <summary>
        /// Starts true so that the constructor's assignment of false is a real change and attaches
        /// the handler.
        /// </summary>
        private bool bIgnoreCheckChange = true;
        #endregion



        #region constructor
        public TreeCheckBoxProcessor(Crownwood.DotNetMagic.Controls.TreeControl tree)
        {
            this.tree = tree;
            IgnoreCheckChange = false;
        }
        #endregion

        #region event handlers

        /// <summary>
        /// True detaches the AfterCheck handler and false attaches it; assigning the current value
        /// returns early, so the handler is never attached twice.
        /// </summary>
        public bool IgnoreCheckChange
        {
            get
            {
                return bIgnoreCheckChange;
            }
            set
            {
                if (bIgnoreCheckChange == value)
                {
                    return;
                }
                bIgnoreCheckChange = value;
                if (bIgnoreCheckChange)
                {
                    tree.AfterCheck -= tree_AfterCheck;
                }
                else
                {
                    tree.AfterCheck += tree_AfterCheck;
                }
            }
        }

        /// <summary>
        /// Turns itself off while it pushes the new state down to the descendants and then up
        /// through the ancestors, since those assignments would raise AfterCheck again.
        /// </summary>
        void tree_AfterCheck(TreeControl tc, NodeEventArgs e)
        {
            if (bIgnoreCheckChange) return;
            IgnoreCheckChange = true;
            this.CheckChildNodes(e.Node, e.Node.Checked);
            if (e.Node.Parent != null)
            {
                this.UpdateCheckStateNode(e.Node.Parent);
            }
            IgnoreCheckChange = false;
        }

        #endregion

        #region processing methods

        #region Uncheck methods
        public void UncheckAllNodes()
        {
            IgnoreCheckChange = true;
            UncheckNodes(tree.Nodes);
            IgnoreCheckChange = false;
        }

        /// <summary>
        /// A node that is already unchecked is skipped together with its whole subtree; only
        /// checked or indeterminate nodes are cleared and descended into.
        /// </summary>
        private void UncheckNodes(NodeCollection nodes)
        {
            foreach (Node node in nodes)
            {
                if (node.CheckState != CheckState.Unchecked)
                {
                    node.CheckState = CheckState.Unchecked;
                    if (node.Nodes.Count > 0)
                    {
                        UncheckNodes(node.Nodes);
                    }
                }
            }                        
        }

        #endregion

        #region Update Checks

        public void UpdateChecks()
        {
            UpdateChecksForNodes(tree.Nodes);
        }

        /// <summary>
        /// Works bottom-up: each inner node first takes the state computed from its children, and
        /// leaves keep their own. The result is Indeterminate if any node is indeterminate or if
        /// checked and unchecked nodes are mixed, Unchecked if all are unchecked, and otherwise
        /// Checked. An empty collection yields Checked, but recursion only enters non-empty ones.
        /// </summary>
        protected CheckState UpdateChecksForNodes(NodeCollection nodes)
        {
            bool bHaveCheckedNodes = false;
            bool bHaveUncheckedNodes = false;
            bool bHaveIndeterminateNodes = false;

            foreach (Node node in nodes)
            {
                if (node.Nodes.Count > 0)
                {
                    node.CheckState = UpdateChecksForNodes(node.Nodes);
                }

                switch (node.CheckState)
                {
                    case CheckState.Checked:
                        bHaveCheckedNodes = true;
                        break;
                    case CheckState.Unchecked:
                        bHaveUncheckedNodes = true;
                        break;
                    default:
                        bHaveIndeterminateNodes = true;
                        break;
                }
            }


            if (bHaveIndeterminateNodes || (bHaveCheckedNodes && bHaveUncheckedNodes))
            {
                return CheckState.Indeterminate;
            }
            if (bHaveUncheckedNodes)
            {
                return CheckState.Unchecked;
            }

            return CheckState.Checked;
        }


        #endregion

        #region helper methods
        private void CheckChildNodes(Node parentNode, bool bCheck)
        {
            foreach (Node node in parentNode.Nodes)
            {
                node.Checked = bCheck;
                if (node.Nodes.Count > 0)
                {
                    this.CheckChildNodes(node, bCheck);
                }
            }
        }

        /// <summary>
        /// Derives a node's state from its direct children: none checked or indeterminate gives
        /// Unchecked, all checked gives Checked, and anything else gives Indeterminate. With three
        /// children, two of them checked, the node becomes Indeterminate. The walk moves to the
        /// next ancestor only when this node's state actually changed.
        /// </summary>
        private void UpdateCheckStateNode(Node node)
        {
            var checkState = node.CheckState;
            int nChecked = 0;
            int nIndeterminate = 0;

            foreach (Node child in node.Nodes)
            {
                var s = child.CheckState;
                switch (s)
                {
                    case CheckState.Indeterminate:
                        {
                            nIndeterminate++;
                            break;
                        }
                    case CheckState.Checked:
                        {
                            nChecked++;
                            break;
                        }
                }
            }

            if (nChecked == 0 && nIndeterminate == 0)
            {
                node.CheckState = CheckState.Unchecked;
            }
            else if (nChecked == node.Nodes.Count &&
                nIndeterminate == 0)
            {
                node.CheckState = CheckState.Checked;
            }
            else
            {
                node.CheckState = CheckState.Indeterminate;
            }

            //update recursively to the root
            if (checkState != node.CheckState && node.Parent != null)
            {
                this.UpdateCheckStateNode(node.Parent);
            }
        }
        #endregion

        #endregion
    }
}
