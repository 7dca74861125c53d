/*
 * Arranges a tree of panes: a group holds an ordered list of children (leaves or nested groups)
 * split along one axis by separators, each separator storing its position as a fraction of the
 * group's extent. Structural changes such as Add, Delete, Insert and DeleteEmptyGroups adjust the
 * separators, reset the fractions to even spacing and call DoLayout. DoLayout pushes rectangles
 * down through the children's Bounds setters, so it lays out the whole subtree. PaintLayout draws
 * the same split as a preview into any rectangle. XML save/load and index paths (GetLocation,
 * GetLeaf) translate between the tree and outside data.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// A node that divides its Bounds among its children along its alignment; leaves added through
    /// Add or Insert get ParentGroup set to it.
    /// </summary>
    class AAGroup : AANode
    {
        #region fields
        /// <summary>
        /// Thickness in pixels of each separator strip, which DoLayout places between neighbouring
        /// children.
        /// </summary>
        public const int SPACE = 2;
        private Align align;
        /// <summary>
        /// Children in display order, left to right or top to bottom; a linked list so Insert can
        /// place a leaf directly before or after a neighbour.
        /// </summary>
        private LinkedList<AANode> nodes;
        /// <summary>
        /// Separator i lies between node i and node i+1; DoLayout indexes up to nodes.Count - 2, so
        /// it needs at least nodes.Count - 1 separators whenever there is more than one node.
        /// </summary>
        private List<AASeparator> separators;
        /// <summary>
        /// Backing store for Bounds; assigning through the property also relays out the children.
        /// </summary>
        private Rectangle bounds;
        #endregion

        #region construction

        public AAGroup(Align align)
        {
            this.align = align;
            this.nodes = new LinkedList<AANode>();
            this.separators = new List<AASeparator>();
        }

        /// <summary>
        /// Wraps a single leaf in a horizontal group; the leaf's ParentGroup is not changed here.
        /// </summary>
        public AAGroup(AALeaf leaf) : this(Align.Horizontal)
        {
            nodes.AddLast(leaf);
        }

        #endregion

        #region copy

        /// <summary>
        /// Copies the shape of the tree only: alignments and separator fractions are duplicated,
        /// but each leaf becomes a fresh AALeaf with no child control and no tree, parented to the
        /// copied group.
        /// </summary>
        public AAGroup Copy()
        {
            AAGroup group = new AAGroup(align);
            InternalCopy(group);
            return group;
        }

        private void InternalCopy(AAGroup dest)
        {
            foreach (AASeparator sep in separators)
            {
                dest.separators.Add(new AASeparator(sep.Percentage));
            }

            foreach (AANode node in nodes)
            {

                AAGroup grp = node as AAGroup;
                if (grp == null) // leaf
                {
                    dest.nodes.AddLast(new AALeaf(null, dest, null));
                }
                else
                {
                    AAGroup newGrp = new AAGroup(grp.align);
                    grp.InternalCopy(newGrp);
                    dest.nodes.AddLast(newGrp);
                }
            }
        }
        #endregion

        #region IDisposable Members

        public override void Dispose()
        {
            foreach (AANode node in nodes)
            {
                node.Dispose();
            }
        }

        public override void ProhibitChildDrop()
        {
            foreach (AANode node in nodes)
            {
                node.ProhibitChildDrop();
            }
        }

        public override void RestoreChildDrop()
        {
            foreach (AANode node in nodes)
            {
                node.RestoreChildDrop();
            }
        }

        #endregion

        #region add/del/insert

        /// <summary>
        /// Called after one node is appended: a separator is added only once there are two or more
        /// nodes, then all fractions are reset evenly, e.g. with 3 nodes the 2 separators get 1/3
        /// and 2/3, discarding any earlier positions.
        /// </summary>
        private void OnNodeAdded()
        {
            if (nodes.Count > 1)
            {
                separators.Add(new AASeparator());
            }

            for (int i = 0; i < separators.Count; i++)
            {
                separators[i].Percentage = (1f + i) / (separators.Count + 1);
            }
            DoLayout();
        }

        /// <summary>
        /// Used after bulk changes to the node list: compares the separator count with nodes.Count
        /// - 1 and adds or removes separators, then respaces them evenly and relays out.
        /// </summary>
        private void OnNodesAltered()
        {
            if (separators.Count < nodes.Count - 1)
            {
                for (int i = 0; i < nodes.Count - 1 - separators.Count; i++)
                {
                    separators.Add(new AASeparator());
                }
            }
            else if (separators.Count > nodes.Count - 1)
            {
                int n = separators.Count - nodes.Count;
                separators.RemoveRange(n, n + 1);
            }

            for (int i = 0; i < separators.Count; i++)
            {
                separators[i].Percentage = (1f + i) / (separators.Count + 1);
            }
            DoLayout();
        }

        public void Add(AANode node)
        {
            AALeaf leaf = node as AALeaf;
            if (leaf != null)
            {
                leaf.ParentGroup = this;
            }
            nodes.AddLast(node);
            OnNodeAdded();
        }

        /// <summary>
        /// Appends two nodes with one layout pass; on an empty group node1 goes in without a
        /// separator and the nested Add(node2) then creates the single separator at 0.5.
        /// </summary>
        public void Add(AANode node1, AANode node2)
        {
            if (nodes.Count > 1)
            {
                separators.Add(new AASeparator());
            }

            AALeaf leaf = node1 as AALeaf;
            if (leaf != null)
            {
                leaf.ParentGroup = this;
            }
            nodes.AddLast(node1);

            Add(node2);
        }

        /// <summary>
        /// Only removes a direct child; if the leaf is not in this group nothing changes. The last
        /// separator is dropped rather than the one next to the leaf, and the remaining ones are
        /// respaced evenly.
        /// </summary>
        public void Delete(AALeaf leaf)
        {
            if (nodes.Remove(leaf))
            {
                leaf.ParentGroup = null;

                if (separators.Count > 0)
                {
                    separators.RemoveAt(separators.Count - 1);
                }

                for (int i = 0; i < separators.Count; i++)
                {
                    separators[i].Percentage = (1f + i) / (separators.Count + 1);
                }

                DoLayout();
            }
        }

        /// <summary>
        /// Drops sourceLeaf beside destinationNode on the given side. If the side's axis matches
        /// this group, the leaf joins this group's list. Otherwise a new group of the side's axis
        /// is built over the destination's rectangle holding both nodes. When the destination is a
        /// leaf, that new group replaces it in place and null is returned; when the destination is
        /// a group, the new group is returned unplaced for the caller to position.
        /// </summary>
        public AAGroup Insert(AALeaf sourceLeaf, AANode destinationNode, Side side)
        {
            AALeaf destLeaf = destinationNode as AALeaf;

            if (align == AATreeControl.GetAlign(side))
            {
                // Destination is not a leaf, so the source leaf goes to the start or end of this
                // group's list.
                if (destLeaf == null)
                {
                    if (AATreeControl.InsertsBefore(side))
                    {
                        nodes.AddFirst(sourceLeaf);
                    }
                    else
                    {
                        nodes.AddLast(sourceLeaf);
                    }
                }
                else
                {
                    // Locates destLeaf among the direct children so the source leaf can be linked
                    // next to it.
                    LinkedListNode<AANode> ptr = nodes.Find(destLeaf);
                    if (AATreeControl.InsertsBefore(side))
                    {
                        nodes.AddBefore(ptr, sourceLeaf);
                    }
                    else
                    {
                        nodes.AddAfter(ptr, sourceLeaf);
                    }
                }
                sourceLeaf.ParentGroup = this;
                OnNodeAdded();
            }
            else
            {
                AAGroup newGroup = new AAGroup(AATreeControl.GetAlign(side));
                // Taking the destination's rectangle first lets the two Add calls lay out the pair
                // inside the space the destination occupied.
                newGroup.Bounds = destinationNode.Bounds;

                if (AATreeControl.InsertsBefore(side))
                {
                    newGroup.Add(sourceLeaf, destinationNode);
                }
                else
                {
                    newGroup.Add(destinationNode, sourceLeaf);
                }
                sourceLeaf.ParentGroup = newGroup;

                if (destLeaf == null)
                {
                    return newGroup;
                }
                else
                {
                    destLeaf.ParentGroup = newGroup;
                    // The new group is linked at the old leaf's position and the leaf removed, so
                    // the list order and count are unchanged and no separator update is needed
                    // here.
                    nodes.AddBefore(nodes.Find(destinationNode), newGroup);
                    nodes.Remove(destLeaf);
                }
            }

            return null;
        }

        /// <summary>
        /// Removes child groups that have no nodes at this level and recurses into non-empty ones;
        /// iterating over a copy of the list allows removal during the loop.
        /// </summary>
        public void DeleteEmptyGroups()
        {
            foreach (AANode node in new List<AANode>(nodes))
            {
                AAGroup g = node as AAGroup;
                if (g != null)
                {
                    if (g.nodes.Count == 0)
                    {
                        nodes.Remove(node);

                        if (separators.Count > 0)
                        {
                            separators.RemoveAt(separators.Count - 1);
                        }

                        for (int i = 0; i < separators.Count; i++)
                        {
                            separators[i].Percentage = (1f + i) / (separators.Count + 1);
                        }

                        DoLayout();
                    }
                    else
                    {
                        g.DeleteEmptyGroups();
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the hierarchy: a subgroup with one child is replaced by that child, and a
        /// subgroup whose alignment equals this group's has all its children spliced in its place.
        /// When firstTime is true and exactly one node remains, that node is returned if it is a
        /// group (null otherwise), so the caller can use it as the new root.
        /// </summary>
        public AAGroup DeleteObsoleteGroups(bool firstTime)
        {
            List<AANode> groups = new List<AANode>();
            List<List<AANode>> childs = new List<List<AANode>>();

            // collect subgroups with 1 child or same alignment of this group
            foreach (AANode node in nodes)
            {
                AAGroup g = node as AAGroup;
                if (g != null)
                {
                    if (g.nodes.Count == 1)
                    {
                        groups.Add(g);
                        List<AANode> l = new List<AANode>(1);
                        l.Add(g.nodes.First.Value);
                        childs.Add(l);
                    }
                    else if (g.align == align)
                    {
                        groups.Add(g);
                        List<AANode> l = new List<AANode>(g.nodes.Count);
                        foreach (AANode child in g.nodes)
                        {
                            l.Add(child);
                        }
                        childs.Add(l);
                    }
                }
            }

            // move their childs 1 level up in the hierarchy
            bool bAltered = false;
            for (int i = 0; i < childs.Count; i++)
            {
                // Only multi-child splices change nodes.Count; a one-child replacement keeps the
                // count, so the existing separators still fit.
                bAltered = bAltered || childs[i].Count > 1;

                LinkedListNode<AANode> ptr = nodes.Find(groups[i]);
                foreach (AANode node in childs[i])
                {
                    // Children are inserted before the old group's list node, preserving their
                    // order, and that node is removed after the loop.
                    nodes.AddBefore(ptr, node);

                    AALeaf l = node as AALeaf;
                    if (l != null)
                    {
                        l.ParentGroup = this;
                    }

                    // A separator is added per spliced child here; OnNodesAltered below then
                    // adjusts the count, recomputes the fractions and relays out.
                    if (childs[i].Count > 1)
                    {
                        separators.Add(new AASeparator());
                    }
                }
                nodes.Remove(ptr);
            }

            if (bAltered)
            {
                OnNodesAltered();
            }

            // one run per level
            if (groups.Count > 0 && !bAltered)
            {
                DeleteObsoleteGroups(false);
            }

            // do recursion for the rest
            foreach (AANode node in nodes)
            {
                AAGroup g = node as AAGroup;
                if (g != null)
                {
                    g.DeleteObsoleteGroups(false);
                }
            }

            if (firstTime && nodes.Count == 1)
            {
                return nodes.First.Value as AAGroup;
            }

            return null;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Setting the rectangle relays out all children immediately, which reaches every nested
        /// group and leaf through their own Bounds setters.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
                DoLayout();
            }
        }

        #endregion

        #region layout

        /// <summary>
        /// Each separator sits at X + (int)(Percentage * Width) and is SPACE wide; the first child
        /// fills from the edge to the first separator, middle children fill between neighbouring
        /// separators, and the last fills to the far edge. Example, horizontal, X = 0, Width = 100,
        /// three nodes with fractions 1/3 and 2/3: separators at 33 and 66, children 0–33 (width
        /// 33), 35–66 (31) and 68–100 (32).
        /// </summary>
        public void DoLayout()
        {
            // With zero or one node no separators are used; a single child gets the whole
            // rectangle.
            if (nodes.Count <= 1)
            {
                foreach (AANode node in nodes)
                {
                    node.Bounds = this.Bounds;
                }
            }
            else
            {
                if (align == Align.Horizontal)
                {
                    foreach (AASeparator sep in separators)
                    {
                        sep.Bounds = new Rectangle(
                            Bounds.X + (int)(sep.Percentage * Bounds.Width),
                            Bounds.Y,
                            AAGroup.SPACE,
                            Bounds.Height);
                    }

                    nodes.First.Value.Bounds = new Rectangle(
                        Bounds.X,
                        Bounds.Y,
                        separators[0].Bounds.X - Bounds.X,
                        Bounds.Height);

                    LinkedListNode<AANode> ptr = nodes.First.Next;
                    // i indexes the separator to the right of the current middle node; the loop
                    // stops before the last node, which is handled below.
                    for (int i = 1; ptr != nodes.Last; ptr = ptr.Next)
                    {
                        ptr.Value.Bounds = new Rectangle(
                            separators[i - 1].Bounds.Right,
                            Bounds.Y,
                            separators[i].Bounds.X - separators[i - 1].Bounds.Right,
                            Bounds.Height);
                        i++;
                    }

                    // nodes.Count - 2 is the index of the separator before the last node.
                    nodes.Last.Value.Bounds = new Rectangle(
                        separators[nodes.Count - 2].Bounds.Right,
                        Bounds.Y,
                        Bounds.Right - separators[nodes.Count - 2].Bounds.Right,
                        Bounds.Height);
                }
                else // Vertical
                {
                    // Same scheme on the vertical axis, using Y and Height.
                    foreach (AASeparator sep in separators)
                    {
                        sep.Bounds = new Rectangle(
                            Bounds.X,
                            Bounds.Y + (int)(sep.Percentage * Bounds.Height),
                            Bounds.Width,
                            AAGroup.SPACE);
                    }

                    nodes.First.Value.Bounds = new Rectangle(
                        Bounds.X,
                        Bounds.Y,
                        Bounds.Width,
                        separators[0].Bounds.Y - Bounds.Y);

                    LinkedListNode<AANode> ptr = nodes.First.Next;
                    for (int i = 1; ptr != nodes.Last; ptr = ptr.Next)
                    {
                        ptr.Value.Bounds = new Rectangle(
                            Bounds.X,
                            separators[i - 1].Bounds.Bottom,
                            Bounds.Width,
                            separators[i].Bounds.Y - separators[i - 1].Bounds.Bottom);
                        i++;
                    }

                    nodes.Last.Value.Bounds = new Rectangle(
                        Bounds.X,
                        separators[nodes.Count - 2].Bounds.Bottom,
                        Bounds.Width,
                        Bounds.Bottom - separators[nodes.Count - 2].Bounds.Bottom);
                }
            }
        }

        /// <summary>
        /// Draws a preview of the layout into the given rectangle: positions come from the
        /// separator fractions applied to that rectangle, with no SPACE gap, and the stored Bounds
        /// are neither read nor changed. Leaves are drawn as filled, double-bordered boxes,
        /// optionally numbered; groups recurse with their own slice.
        /// </summary>
        public void PaintLayout(Rectangle bounds, LayoutPaintArgs args)
        {
            // total size along the alignment
            int total = (align == Align.Horizontal) ? bounds.Width : bounds.Height;
            // left and right are the start and end coordinates along the alignment axis; the other
            // axis of bounds is kept as given.
            int left = (align == Align.Horizontal) ? bounds.Left : bounds.Top;
            int right = (align == Align.Horizontal) ? bounds.Right : bounds.Bottom;

            int leftnew = left;
            int rightnew;

            int i = 0;
            foreach (AANode node in nodes)
            {
                // Node i ends at its separator's fraction, and the last node runs to the far edge.
                // E.g. a width of 200 starting at 10 with one fraction of 0.5 gives 10–110 for the
                // first node and 110–210 for the second.
                rightnew = (i < separators.Count) ? left + (int)(separators[i].Percentage * total) : right;

                AAGroup grp = node as AAGroup;

                // compute bounds to paint node
                if (align == Align.Horizontal)
                {
                    // bounds is a local copy of the struct, so reassigning its axis per node does
                    // not affect the caller's rectangle.
                    bounds.X = leftnew;
                    bounds.Width = rightnew - leftnew;
                }
                else
                {
                    bounds.Y = leftnew;
                    bounds.Height = rightnew - leftnew;
                }

                // paint node
                if (grp == null)
                {
                    args.Gfx.FillRectangle(args.BackBrush, bounds);
                    args.Gfx.DrawRectangle(args.ForePen, bounds);
                    args.Gfx.DrawRectangle(args.SidePen, Rectangle.Inflate(bounds, -1, -1));
                    if (args.DrawNumbers)
                    {
                        // The counter is post-incremented, so the next numbered leaf gets the
                        // following value.
                        args.Gfx.DrawString(args.LeafCounter++.ToString(), args.Font,
                            args.ForeBrush, bounds, LayoutPaintArgs.Format);
                    }
                }
                else
                {
                    grp.PaintLayout(bounds, args);
                }

                leftnew = rightnew;
                i++;
            }
        }

        #endregion

        public Align Alignment
        {
            get
            {
                return align;
            }
        }

        /// <summary>
        /// Exposes the live list; LoadNodesFromXml fills a new group's separators through it.
        /// </summary>
        public List<AASeparator> Separators
        {
            get
            {
                return separators;
            }
        }

        /// <summary>
        /// Collects controls depth first in node order.
        /// </summary>
        public override void GetOrderedControls(List<Control> list)
        {
            foreach (AANode node in nodes)
            {
                node.GetOrderedControls(list);
            }
        }

        /// <summary>
        /// Adds this group first, then every nested group in depth-first order.
        /// </summary>
        public void AddSubGroupsTo(IList<AAGroup> groupList)
        {
            groupList.Add(this);
            foreach (AANode node in nodes)
            {
                AAGroup g = node as AAGroup;
                if (g != null)
                {
                    g.AddSubGroupsTo(groupList);
                }
            }
        }

        /// <summary>
        /// Collects only leaves, depth first; any node that is not an AALeaf is treated as an
        /// AAGroup.
        /// </summary>
        public void AddSubLeafsTo(IList<AALeaf> leafList)
        {
            foreach (AANode node in nodes)
            {
                if (node is AALeaf)
                    leafList.Add(node as AALeaf);
                else
                    (node as AAGroup).AddSubLeafsTo(leafList);
            }
        }
        
        public override string ToString()
        {
            return "[g: " + GetHashCode() + "(" + nodes.Count + ") (" + align + ")]";
        }

        public string ToString2()
        {
            return GetHashCode().ToString();
        }

        public void Print(string space)
        {
            // space shows nesting level of group
            space += "\t\t";
            foreach (AANode node in nodes)
            {
                if (node is AAGroup)
                {
                    (node as AAGroup).Print(space);
                }            
            }
        }

        /// <summary>
        /// Searches children in order and stops at the first leaf whose child control is ctrl;
        /// returns null if none matches.
        /// </summary>
        public override AALeaf GetLeafFromControl(Control ctrl)
        {
            AALeaf leaf = null;
            foreach (AANode node in nodes)
            {

                if (leaf != null)
                    break; // done

                AALeaf l = node as AALeaf;
                if (l != null)
                {
                    // node is a single leaf
                    leaf = l.GetLeafFromControl(ctrl);
                }
                else
                {
                    // node is a group
                    leaf = node.GetLeafFromControl(ctrl);
                }
            }

            return leaf;
        }

        /// <summary>
        /// Writes an AANode element with Type Group and Align as an integer, one AASeparator
        /// element per fraction, then the children inside an AANodes element, which is the
        /// structure LoadNodesFromXml reads back.
        /// </summary>
        public override void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("AANode");
            xmlOut.WriteAttributeString("Type", "Group");
            xmlOut.WriteAttributeString("Align", ((int)Alignment).ToString());

            foreach (AASeparator sep in separators)
            {
                qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "AASeparator", sep.Percentage);
            }

            xmlOut.WriteStartElement("AANodes");
            foreach (AANode node in nodes)
            {
                node.SaveToXml(xmlOut);
            }

            xmlOut.WriteEndElement(); // AANodes

            xmlOut.WriteEndElement(); // AANode
        }

        /// <summary>
        /// Depth-first search that builds the index path to c: each level pushes the child index
        /// before descending and pops it on a miss, so on success nrList holds, e.g., [1, 0] for
        /// the first child of the second node.
        /// </summary>
        public override bool GetLocation(Control c, List<int> nrList)
        {
            int i = 0;
            foreach (AANode node in nodes)
            {
                nrList.Add(i);
                if (node.GetLocation(c, nrList))
                {
                    return true;              
                }
                nrList.RemoveAt(nrList.Count - 1);
                i++;
            }

            return false;       
        }

        /// <summary>
        /// Follows an index path as produced by GetLocation. It consumes nrList, removing the first
        /// entry at each group level, so the caller's list is altered. It returns null if an index
        /// is out of range, if the path ends on a group, or if an intermediate index points to a
        /// leaf.
        /// </summary>
        public AALeaf GetLeaf(List<int> nrList)
        {
            if (nrList.Count > 0)
            {
                int ind = nrList[0];
                if (nrList.Count == 1)
                {
                    // last
                    if (this.nodes.Count <= ind)
                        return null;

                    // Copying to a List gives indexed access to the linked list.
                    List<AANode> set = new List<AANode>(this.nodes);
                    
                    return set[ind] as AALeaf;
                }
                else
                {
                    nrList.RemoveAt(0);

                    if (this.nodes.Count <= ind)
                        return null;
                    
                    List<AANode> set = new List<AANode>(this.nodes);
                    
                    AAGroup g = set[ind] as AAGroup;
                    if (g != null)
                    {
                        return g.GetLeaf(nrList);
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds children from an AANode element. Leaves come back with no child control and
        /// with Selected restored, and their containers are added to the tree's controls when a
        /// tree is given. Groups read their Align (Horizontal if missing) and their separator
        /// fractions parsed with XmlHelper.NumberFormat, then recurse into their AANodes element.
        /// Only nodes is cleared here, and no layout is run.
        /// </summary>
        public void LoadNodesFromXml(XmlNode node, AATreeControl tree)
        {
            nodes.Clear();

            XmlNodeList list = node.SelectNodes("child::AANode");
            foreach (XmlNode n in list)
            {
                // The Type attribute is read unconditionally; elements whose type is neither Leaf
                // nor Group are skipped.
                string type = n.Attributes["Type"].Value;
                if (type == "Leaf")
                {
                    AALeaf leaf = new AALeaf(null, this, tree);
                    leaf.Selected = qualelia.View.Utility.XmlHelper.LoadElementBool(n, "Selected", false);
                    nodes.AddLast(leaf);

                    if (tree != null)
                    {
                        tree.Controls.Add(leaf.Container);
                    }
                }
                else if (type == "Group")
                {
                   XmlNode alignAtt = n.Attributes["Align"];
                   AAGroup g = new AAGroup((alignAtt == null) ? Align.Horizontal : (Align)int.Parse(alignAtt.Value));
                   nodes.AddLast(g);

                   
                   XmlNodeList sepList = n.SelectNodes("child::AASeparator");
                   foreach (XmlNode sep in sepList)
                   {
                       g.Separators.Add(new AASeparator((float)double.Parse(sep.InnerText, qualelia.View.Utility.XmlHelper.NumberFormat)));
                   }

                   g.LoadNodesFromXml(n.SelectSingleNode("child::AANodes"), tree);
                }
            }
        }
    }
}
