/*
 * Wraps one hosted control in a container that a group positions and sizes, drawing a border and,
 * when selected, corner brackets around it. The leaf hooks mouse events on the child and its
 * descendant controls, including ones added later, to drive selection through the tree and to show
 * a small icon in the top-left corner. Dragging that icon starts a leaf drag, and double-clicking
 * it asks the tree to maximize or restore. During drags it shows a side picker when another leaf
 * of the same tree enters, and it can switch off AllowDrop on its child controls and restore the
 * saved values afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;

using qualelia.Logging;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// A layout node holding at most one child control; ParentGroup points back to the group that
    /// lays it out.
    /// </summary>
    class AALeaf : AANode
    {
        #region fields

        public const int SPACE = 2;
        private Control child;
        private Control container;
        private AAGroup group;
        private AATreeControl tree;
        /// <summary>
        /// Hides the corner icon 1500 ms after it was started unless a press on the icon stops it.
        /// </summary>
        private Timer dragTimer;
        private PictureBox dragMaxBox;
        private LeafSidePicker sidePicker;
        /// <summary>
        /// Ends a flash 300 ms after the last DoFlash call.
        /// </summary>
        private Timer flashTimer;
        private bool flashing;

        /// <summary>
        /// AllowDrop values saved by ProhibitChildDrop, keyed by control, for RestoreChildDrop to
        /// put back.
        /// </summary>
        Dictionary<Control, bool> allowDropList = new Dictionary<Control, bool>();

        /// <summary>
        /// Length in pixels of each arm of the selection corner brackets.
        /// </summary>
        public const int SelectLength = 40;
        /// <summary>
        /// Set while the left button is held on the corner icon (or by a double-click in the
        /// child), with dragMaxDown as the press point used to detect a drag.
        /// </summary>
        private bool bDragMaxDown;
        private Point dragMaxDown;
        private bool maximized;
        /// <summary>
        /// After the timer hides the icon, this keeps it hidden until the pointer has left the
        /// corner region once.
        /// </summary>
        private bool mustLeaveDragRect;
        private bool selected;
        #endregion

        #region construction

        /// <summary>
        /// child and tree may be null, as for leaves rebuilt from XML or copied; a child can be
        /// attached later through Child.
        /// </summary>
        public AALeaf(Control child, AAGroup group, AATreeControl tree)
        {
            this.tree = tree;
            this.group = group;
            this.child = child;

            // allow drop is disabled initially
            // because drag and drop of leaf is not allowed initially
            container = new Control();
            container.AllowDrop = false;


            
            if (tree != null)
            {
                container.BackColor = tree.BackColor;
            }

            container.Paint += new PaintEventHandler(container_Paint);
            container.DragLeave += new EventHandler(container_DragLeave);
            container.MouseLeave += new EventHandler(container_MouseLeave);

            container.DragEnter += new DragEventHandler(container_DragEnter);

            dragMaxBox = new PictureBox();
            dragMaxBox.Visible = false;
            dragMaxBox.Image = Properties.Resources.img_resize;
            dragMaxBox.SizeMode = PictureBoxSizeMode.AutoSize;
            // Fixed near the container's top-left corner, which is the region tested in
            // OnChildMouseMove.
            dragMaxBox.Location = new Point(4, 4);

            dragMaxBox.MouseUp += new MouseEventHandler(dragMax_MouseUp);
            dragMaxBox.MouseEnter += new EventHandler(dragMax_MouseEnter);
            dragMaxBox.DoubleClick += new EventHandler(dragMax_DoubleClick);
            dragMaxBox.MouseDown += new MouseEventHandler(dragMax_MouseDown);
            dragMaxBox.MouseMove += new MouseEventHandler(dragMax_MouseMove);

            dragTimer = new Timer();
            dragTimer.Interval = 1500;
            dragTimer.Tick += new EventHandler(dragTimer_Tick);

            container.Controls.Add(dragMaxBox);

            sidePicker = new LeafSidePicker(this);

            flashTimer = new Timer();
            flashTimer.Interval = 300;
            flashTimer.Tick += new EventHandler(flashTimer_Tick);

            if (child != null)
            {
                child.MouseDown += OnChildMouseDown;
                child.MouseMove += OnChildMouseMove;
                container.Controls.Add(child);

                // Hooks every existing descendant, and later additions, so presses and moves
                // anywhere inside the child reach the leaf.
                Monitor(child, true);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unhooks the child and removes it from the container before the container is disposed, so
        /// the child control is not disposed along with it.
        /// </summary>
        public override void Dispose()
        {
            if (child != null)
            {
                child.MouseDown -= OnChildMouseDown;
                child.MouseMove -= OnChildMouseMove;
                Monitor(child, false);
                container.Controls.Remove(child);
            }

            dragMaxBox.Dispose();
            dragTimer.Dispose();
            flashTimer.Dispose();
            container.Dispose();
            child = null;
        }

        #endregion

        #region public properties

        public Control Container
        {
            get
            {
                return container;
            }
        }

        #endregion

        #region drag and side picker handling

        private void container_DragEnter(object sender, DragEventArgs e)
        {
            // Only a different leaf of the same tree shows the side picker; drags of other data or
            // from other trees are ignored.
            AALeaf leaf = e.Data.GetData(typeof(AALeaf)) as AALeaf;
            if (leaf != null && leaf.tree == tree && leaf != this)
            {
                sidePicker.Visible = true;
            }
        }

        public bool PickerContainsCursor()
        {
            return sidePicker.ContainsCursor();
        }

        private void container_DragLeave(object sender, EventArgs e)
        {
            // Keeps the picker visible while the cursor is over the picker itself.
            if (!sidePicker.ContainsCursor())
            {
                sidePicker.Visible = false;
            }
        }

        /// <summary>
        /// Starts a flash and repaints at once with Update; restarting the timer on every call
        /// makes the flash last until 300 ms after the last call.
        /// </summary>
        public void DoFlash()
        {
            if (!flashing)
            {
                flashing = true;
                container.Invalidate();
                container.Update();
            }

            flashTimer.Stop();
            flashTimer.Start();
        }

        void flashTimer_Tick(object sender, EventArgs e)
        {
            flashing = false;
            container.Invalidate();
        }

        /// <summary>
        /// Draws a 1-pixel border just outside the child. When selection is shown, it adds eight
        /// 40-pixel lines forming brackets at the corners 2 pixels further out, using the flash pen
        /// during a flash. GDI+ errors are logged with the clip and child rectangles instead of
        /// being thrown.
        /// </summary>
        private void container_Paint(object sender, PaintEventArgs e)
        {
            // don't paint when child is null
            if (child != null)
            {
                try
                {
                    e.Graphics.DrawRectangle(tree.BorderPen,
                        new Rectangle(
                        child.Bounds.X - 1,
                        child.Bounds.Y - 1,
                        child.Bounds.Width + 1,
                        child.Bounds.Height + 1));

                    if (tree.ShowSelection && selected)
                    {
                        Pen pen = flashing ? tree.FlashPen : tree.ForePen;
                        Rectangle r = new Rectangle(
                            child.Bounds.X - 2,
                            child.Bounds.Y - 2,
                            child.Bounds.Width + 2,
                            child.Bounds.Height + 2);

                        e.Graphics.DrawLine(pen, r.X, r.Y, r.X, r.Y + SelectLength);
                        e.Graphics.DrawLine(pen, r.X, r.Bottom, r.X, r.Bottom - SelectLength);
                        e.Graphics.DrawLine(pen, r.Right, r.Y, r.Right, r.Y + SelectLength);
                        e.Graphics.DrawLine(pen, r.Right, r.Bottom, r.Right, r.Bottom - SelectLength);

                        e.Graphics.DrawLine(pen, r.X, r.Y, r.X + SelectLength, r.Y);
                        e.Graphics.DrawLine(pen, r.Right, r.Y, r.Right - SelectLength, r.Y);
                        e.Graphics.DrawLine(pen, r.X, r.Bottom, r.X + SelectLength, r.Bottom);     
                        e.Graphics.DrawLine(pen, r.Right + 2, r.Bottom, r.Right - SelectLength, r.Bottom); 
                    }
                }
                catch (System.Runtime.InteropServices.ExternalException externalException)
                {
                    string clipRegion = string.Format("({0},{1}) : {2}x{3}", e.Graphics.ClipBounds.X, e.Graphics.ClipBounds.Y,
                        e.Graphics.ClipBounds.Width, e.Graphics.ClipBounds.Height);
                    string childRegion = string.Format("({0},{1}) : {2}x{3}", child.Bounds.X, child.Bounds.Y,
                        child.Bounds.Width, child.Bounds.Height);
                    qualeliaLogger.LogFormat(Level.Exception, "AALeaf container_Paint ExternalException clip region: {0}, child region; {1}", clipRegion, childRegion);
                    qualeliaLogger.Log(externalException);
                }
                catch (Exception ex)
                {
                    qualeliaLogger.Log(ex);
                }
            }
        }

        private void container_MouseLeave(object sender, EventArgs e)
        {
            if (dragMaxBox.Visible)
            {
                // Leaving the container hides the icon unless the leaf is maximized, in which case
                // the icon stays as the restore control.
                dragMaxBox.Visible = maximized;
            }
        }

        public void DragStart()
        {
            sidePicker.Visible = false;
        }

        public void DragEnd()
        {
            dragMaxBox.Visible = false;
            sidePicker.Visible = false;
        }

        /// <summary>
        /// Walks the control tree depth first, recording each control's AllowDrop before turning it
        /// off; Dictionary.Add throws if a control is recorded twice, which is why the public
        /// overload clears the list first.
        /// </summary>
        private void ProhibitChildDrop(Control control)
        {
            if (control.HasChildren)
            {
                    foreach (Control child in control.Controls)
                    {
                        ProhibitChildDrop(child);
                    }
            }

            allowDropList.Add(control, control.AllowDrop);
            control.AllowDrop = false;
        }

        /// <summary>
        /// Restores only controls found in the saved list; controls added since then keep their
        /// current value.
        /// </summary>
        private void RestoreChildDrop(Control control)
        {
            if (control.HasChildren)
            {
                    foreach (Control child in control.Controls)
                    {
                        RestoreChildDrop(child);
                    }
            }

            bool originalallowed;
            if( allowDropList.TryGetValue(control, out originalallowed) )
                control.AllowDrop = originalallowed;
        }

        /// <summary>
        /// Clearing the saved values first gives each call a fresh record.
        /// </summary>
        public override void ProhibitChildDrop()
        {
            allowDropList.Clear();
            if (child != null)
            {
                ProhibitChildDrop(child);
            }
        }

        public override void RestoreChildDrop()
        {
            if (child != null)
            {
                RestoreChildDrop(child);
            }
        }

        public void SidePickerDrop(Side side)
        {
            // The tree performs the actual move for a drop on one of the picker's sides.
            tree.SidePickerDrop(this, side);
        }

        #endregion

        #region maximize handling

        /// <summary>
        /// Hovering restarts the hide timer, so the icon disappears 1500 ms after the pointer last
        /// entered it.
        /// </summary>
        void dragMax_MouseEnter(object sender, EventArgs e)
        {
            dragTimer.Stop();
            dragTimer.Start();
        }

        void dragMax_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragTimer.Stop();
                bDragMaxDown = true;
                dragMaxDown = e.Location;
            }
        }

        /// <summary>
        /// Releasing over the icon rearms the hide timer; releasing elsewhere leaves it stopped.
        /// </summary>
        void dragMax_MouseUp(object sender, MouseEventArgs e)
        {
            if (dragMaxBox.ClientRectangle.Contains(e.Location))
            {
                dragTimer.Start();
            }
            bDragMaxDown = false;
        }

        /// <summary>
        /// A move of more than 5 pixels on either axis from the press point turns the press into a
        /// leaf drag, if the tree allows it.
        /// </summary>
        void dragMax_MouseMove(object sender, MouseEventArgs e)
        {
            if (bDragMaxDown)
            {
                if (Math.Abs(e.X - dragMaxDown.X) > 5 || Math.Abs(e.Y - dragMaxDown.Y) > 5)
                {
                    dragTimer.Stop();
                    bDragMaxDown = false;
                    if (tree.AllowLeafDrag)
                    {
                        tree.LeafDragStart(this);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when a press was recorded, which both a press on the icon and a double-click
        /// in the child provide. After the tree toggles maximize, the icon stays visible only while
        /// the leaf is maximized.
        /// </summary>
        void dragMax_DoubleClick(object sender, EventArgs e)
        {
            if (bDragMaxDown)
            {
                dragTimer.Stop();
                bDragMaxDown = false;
                if (tree.AllowMinMaximize)
                {
                    tree.MinMaximize(this);
                    dragTimer.Stop();
                    mustLeaveDragRect = false;
                    dragMaxBox.Visible = maximized;
                }
            }
        }

        /// <summary>
        /// Hides the icon and sets mustLeaveDragRect so the icon does not reappear until the
        /// pointer leaves the corner region.
        /// </summary>
        void dragTimer_Tick(object sender, EventArgs e)
        {
            dragTimer.Stop();
            bDragMaxDown = false;
            dragMaxBox.Visible = false;
            mustLeaveDragRect = true;
        }

        /// <summary>
        /// Switches the icon between the minimize and resize images; the mouse handlers also read
        /// the stored flag to keep the icon visible while maximized.
        /// </summary>
        public bool Maximized
        {
            set
            {
                maximized = value;
                if (value)
                {
                    dragMaxBox.Image = Properties.Resources.img_minimize;
                }
                else
                {
                    dragMaxBox.Image = Properties.Resources.img_resize;
                }
            }
        }

        #endregion

        #region child handling

        /// <summary>
        /// Subscribes or unsubscribes the mouse handlers on every descendant of control, and
        /// ControlAdded/ControlRemoved on each level so later changes are tracked. Unsubscribing
        /// with a newly created delegate works because delegates compare equal by target and
        /// method.
        /// </summary>
        private void Monitor(Control control, bool activate)
        {
            if (activate)
            {
                control.ControlAdded += new ControlEventHandler(OnChildControlAdded);
                control.ControlRemoved += new ControlEventHandler(OnChildControlRemoved);
            }
            else
            {
                control.ControlAdded -= new ControlEventHandler(OnChildControlAdded);
                control.ControlRemoved -= new ControlEventHandler(OnChildControlRemoved);
            }

            foreach (Control c in control.Controls)
            {
                if (activate)
                {
                    c.MouseDown += OnChildMouseDown;
                    c.MouseMove += OnChildMouseMove;
                }
                else
                {
                    c.MouseDown -= OnChildMouseDown;
                    c.MouseMove -= OnChildMouseMove;
                }

                Monitor(c, activate);
            }
        }

        public void OnChildControlAdded(object sender, ControlEventArgs e)
        {
            e.Control.MouseDown += OnChildMouseDown;
            e.Control.MouseMove += OnChildMouseMove;
            Monitor(e.Control, true);
        }

        public void OnChildControlRemoved(object sender, ControlEventArgs e)
        {
            e.Control.MouseDown -= OnChildMouseDown;
            e.Control.MouseMove -= OnChildMouseMove;
            Monitor(e.Control, false);
        }

        /// <summary>
        /// On a left press, Shift or Ctrl toggles this leaf in the tree's selection, and otherwise
        /// the leaf becomes the only selection; selection is left alone while the tree forces
        /// everything selected.
        /// </summary>
        private void OnChildMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (!tree.ForcedSelectAll)
                {
                    if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0)
                    {
                        tree.ChangeSelection(this);
                    }
                    else
                    {
                        tree.SetSelection(this);
                    }
                }

                // double click maximizes, except on a camera control in PTZ mode
                if (e.Clicks > 1 && Control.ModifierKeys == Keys.None)
                {
                    var camctrl = sender as CamControl;
                    if (camctrl == null || !camctrl.PtzMode)
                    {
                        bDragMaxDown = true; // light up max/min box
                        dragMaxDown = e.Location;
                        // The recorded press satisfies the bDragMaxDown check in
                        // dragMax_DoubleClick.
                        dragMax_DoubleClick(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Tracks the pointer in container coordinates against the icon's area plus an 8-pixel
        /// margin; e.g. with a 16×16 image the corner region covers x and y up to 24. Outside that
        /// region, a shown icon is hidden (kept if maximized) and mustLeaveDragRect is cleared.
        /// Inside it, with no pending leave, the icon appears if dragging or min/maximize is
        /// allowed.
        /// </summary>
        private void OnChildMouseMove(object sender, MouseEventArgs e)
        {
            Control c = sender as Control;
            if (c != null)
            {
                Point location = container.PointToClient(c.PointToScreen(e.Location));

                if (dragMaxBox.Visible || mustLeaveDragRect)
                {
                    if (location.X > dragMaxBox.Width + 8 || location.Y > dragMaxBox.Height + 8)
                    {
                        dragMaxBox.Visible = maximized;
                        mustLeaveDragRect = false;
                    }
                }
                else
                {
                    if (!mustLeaveDragRect && location.X <= dragMaxBox.Width + 8 && location.Y <= dragMaxBox.Height + 8 )
                    {
                        dragMaxBox.Visible = (tree.AllowLeafDrag || tree.AllowMinMaximize);
                    }
                }
            }
        }

        #endregion

        public AATreeControl Tree
        {
            set
            {
                tree = value;
            }
        }

        public Control Child
        {
            get
            {
                return child;
            }
            // Attaches a control only when none is set; later assignments, including null, are
            // ignored.
            set
            {
                if (child == null && value != null)
                {
                    child = value;

                    child.MouseDown += OnChildMouseDown;
                    child.MouseMove += OnChildMouseMove;
                    container.Controls.Add(child);
                    Monitor(child, true);
                }
            }
        }

        public AAGroup ParentGroup
        {
            get
            {
                return group;
            }
            set
            {
                group = value;
            }
        }

        public override Rectangle Bounds
        {
            get
            {
                return container.Bounds;
            }
            // Sizes the container to the slot and the child inside it with a 2-pixel margin, e.g.
            // a 100×80 slot gives the child (2, 2, 96, 76); the side picker is recentred in the
            // container.
            set
            {
                container.Bounds = value;
                container.Invalidate(false); // invalidate border, fill is always overpainted
                if (child != null)
                {
                    child.Bounds = new Rectangle(2, 2, container.Width - 4, container.Height - 4);
                }
                sidePicker.Center = new Point(value.Width / 2, value.Height / 2);
            }
        }

        public bool Selected
        {
            get
            { 
                return selected; 
            }
            set
            {
                // Only a real change repaints the container, so that the brackets appear or
                // disappear.
                if (value != this.selected)
                {
                    selected = value;
                    if ( tree.ShowSelection)
                    {
                        container.Invalidate(false); // invalidate border, fill is always overpainted
                    }
                    container.Invalidate();
                }
            }
        }

        public override void GetOrderedControls(List<Control> list)
        {
            list.Add(child);
        }

        public void ChildToBack()
        {
            if (child != null)
            {
                child.SendToBack();
            }
        }

        public bool ShowSidePicker
        {
            set
            {
                sidePicker.Visible = value;
            }
        }

        /// <summary>
        /// Compares the tree reference the leaf was given, rather than walking up the parent
        /// groups.
        /// </summary>
        public bool IsDescendantOf(AATreeControl tree)
        {
            // NOTE: TreeControl --> Group --> Group --> ... --> Group --> Leaf
            return this.tree == tree;
        }

        public override string ToString()
        {
            return "[l: " + GetHashCode() + "(g:" + ParentGroup.ToString2() + ")]";
        }

        /// <summary>
        /// Persists only the Selected flag; the hosted control is not written, matching
        /// LoadNodesFromXml, which recreates leaves without one.
        /// </summary>
        public override void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("AANode");
            xmlOut.WriteAttributeString("Type", "Leaf");

            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "Selected", Selected);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// True when c is this leaf's child; AAGroup.GetLocation builds the index path around this
        /// test.
        /// </summary>
        public override bool GetLocation(Control c, List<int> nrList)      
        {
            return (c == child);        
        }

        public override AALeaf GetLeafFromControl(Control ctrl)
        {
            if (ctrl == child)
                return this;
            return null;
        }
    }
}
