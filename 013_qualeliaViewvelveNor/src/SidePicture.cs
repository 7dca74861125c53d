/*
 * Provides the side-arrow drop targets and the separator dragging for the AATreeControl layout.
 * Each SidePicker owns four SidePicture arrows. An arrow lights up under the mouse or a drag and,
 * on click or drop, calls back into its picker, which passes the chosen side on to a leaf or to
 * the tree control. LeafSidePicker arranges the arrows as a cross around a center point, and
 * RootSidePicker pins them just inside the edges of a rectangle. SeparatorControl is popped up
 * over a separator, lets the user drag it within limits set by its neighbours, then writes the new
 * position back as a fraction and asks the group to lay out again.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;


using System.Xml.Serialization;

using System.Xml;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Picture box standing for one side; it starts hidden and accepts drops, and AutoSize makes
    /// its size follow the current image, which the pickers' layout arithmetic depends on.
    /// </summary>
    internal class SidePicture : PictureBox
    {
        SidePicker picker;
        Side side;          
        /// <summary>
        /// Normal and highlighted images shared by all instances; Highlight swaps between the pair
        /// that matches this picture's side.
        /// </summary>
        static Image img_left = Properties.Resources.side_left;
        static Image img_right = Properties.Resources.side_right;
        static Image img_top = Properties.Resources.side_top;
        static Image img_bottom = Properties.Resources.side_bottom;
        static Image img_left_over = Properties.Resources.side_left_over;
        static Image img_right_over = Properties.Resources.side_right_over;
        static Image img_top_over = Properties.Resources.side_top_over;
        static Image img_bottom_over = Properties.Resources.side_bottom_over;

        public SidePicture(SidePicker picker, Side side)
        {
            this.Visible = false;
            this.AllowDrop = true;
            this.SizeMode = PictureBoxSizeMode.AutoSize;
            this.side = side;
            this.picker = picker;
            // Picks the normal image for the side; any value other than Left, Top or Right gets
            // the bottom image, and the Highlight setter uses the same fallback.
            if (side == Side.Left) 
            {
                this.Image = Properties.Resources.side_left;
            }
            else if (side == Side.Top)
            {
                this.Image = Properties.Resources.side_top;
            }
            else if (side == Side.Right)
            {
                this.Image = Properties.Resources.side_right;
            }
            else
            {
                this.Image = Properties.Resources.side_bottom;
            }            
        }

        public Side Side
        {
            get 
            {
                return this.side;
            }
        }

        /// <summary>
        /// Write-only; true shows the hover image and false the normal one, so the arrow reacts the
        /// same way to a mouse hover and to a drag passing over it.
        /// </summary>
        private bool Highlight
        {
            set
            {
                if (side == Side.Left)
                {
                    Image = (value) ? img_left_over : img_left;
                }
                else if (side == Side.Top)
                {
                    this.Image = (value) ? img_top_over : img_top;
                }
                else if (side == Side.Right)
                {
                    this.Image = (value) ? img_right_over : img_right;
                }
                else
                {
                    this.Image = (value) ? img_bottom_over : img_bottom;
                }            
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            this.Highlight = true;
        }

        /// <summary>
        /// A plain click reports the side just like a drop does, so the picker gets the same call
        /// either way.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            this.picker.OnDragDropped(this.side);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.Highlight = false;
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            this.Highlight = true;
            // Accepting whatever effect the source allows lets the drop go through; left at None,
            // OnDragDrop would not be raised.
            e.Effect = e.AllowedEffect;            
        }

        protected override void OnDragLeave(EventArgs e)
        {
            this.Highlight = false;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            // The highlight is cleared here because a completed drop is not followed by a
            // DragLeave.
            this.Highlight = false;
            this.picker.OnDragDropped(this.side );
        }
    }

    /// <summary>
    /// Base for a set of four side arrows. Subclasses must call Init in their constructor before
    /// Visible or any layout property is used, since those dereference the four pictures; they also
    /// decide how the arrows are raised and where a chosen side is sent.
    /// </summary>
    internal abstract class SidePicker
    {
        protected SidePicture left;
        protected SidePicture right;
        protected SidePicture top;
        protected SidePicture bottom;

        /// <summary>
        /// Mirrors the arrows' visibility; the pictures start hidden, so false matches their
        /// initial state.
        /// </summary>
        private bool visible = false;

        protected abstract void BringToFront();
        public abstract void OnDragDropped(Side side);
        protected void Init()
        {
            this.left = new SidePicture(this, Side.Left);
            this.right = new SidePicture( this, Side.Right );
            this.top = new SidePicture( this, Side.Top );
            this.bottom = new SidePicture( this, Side.Bottom );
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                // Only a real change touches the pictures, and showing them also raises them so
                // sibling controls do not cover them.
                if (value != visible)
                {
                    visible = value;
                    this.top.Visible = value;
                    this.left.Visible = value;
                    this.right.Visible = value;
                    this.bottom.Visible = value;
                    if( value )
                    {
                        this.BringToFront();
                    }
                }
            }
        }

        /// <summary>
        /// Hit-tests the current cursor against each arrow in screen coordinates; a hidden picker
        /// never reports a hit.
        /// </summary>
        public bool ContainsCursor()
        {
            if (!visible) return false;
            var pictures = new SidePicture[] { top, left, right, bottom };
            foreach( var picture in pictures )
            {
                if (picture.RectangleToScreen(picture.ClientRectangle).Contains(Cursor.Position))
                {
                    return true;
                }
            }
            return false;
        }

    }

    /// <summary>
    /// Arrows shown for a single leaf, added to the leaf's container and laid out around Center.
    /// </summary>
    internal class LeafSidePicker : SidePicker
    {
        public LeafSidePicker(AALeaf leaf)
        {
            this.leaf = leaf;
            this.Init();
            this.leaf.Container.Controls.AddRange( new Control[] { this.left, this.right, this.top, this.bottom } );
            this.BringToFront();
        }

        AALeaf leaf;
        Point center;
        /// <summary>
        /// Setting Center lays the arrows out as a cross: top and bottom are centred horizontally
        /// above and below the taller of left and right, while left and right sit beside the wider
        /// of top and bottom. With center (100,100) and 20x20 images this gives top (90,70), bottom
        /// (90,110), left (70,90) and right (110,90).
        /// </summary>
        public Point Center 
        {   get
            {
                return this.center;
            }
            set
            {
                if (value != center)
                {
                    this.center = value;
                    this.top.Location = new Point(center.X - top.Width / 2,
                        center.Y - (Math.Max(left.Height, right.Height) / 2) - top.Height);
                    this.bottom.Location = new Point(center.X - bottom.Width / 2,
                        center.Y + (Math.Max(left.Height, right.Height) / 2));
                    this.left.Location = new Point(center.X - (Math.Max(top.Width, bottom.Width) / 2) - left.Width,
                        center.Y - left.Height / 2);
                    this.right.Location = new Point(center.X + (Math.Max(top.Width, bottom.Width) / 2),
                        center.Y - right.Height / 2);
                }
            }
        }

        protected override void BringToFront()
        {
            // Raising the arrows is handed to the leaf rather than done on the pictures directly.
            this.leaf.ChildToBack();
        }

        public override void OnDragDropped(Side side)
        {
            this.leaf.SidePickerDrop(side);
        }
    }

    /// <summary>
    /// Arrows for the whole tree, added to the tree control and pinned SIDE pixels inside the edges
    /// of Bounds.
    /// </summary>
    internal class RootSidePicker: SidePicker
    {
        public RootSidePicker(AATreeControl tree)
        {
            this.tree = tree;
            this.Init();
            this.tree.Controls.AddRange( new Control[] { this.bottom, this.top, this.right,  this.left} );
            this.BringToFront();
        }

        AATreeControl tree;
        private const int SIDE = 4;
        private Rectangle bounds;
        /// <summary>
        /// Each arrow is centred along its edge and inset by SIDE. With bounds (0,0,200,100) and
        /// 20x20 images: left (4,40), right (176,40), top (90,4), bottom (90,76).
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                if (value != bounds)
                {
                    bounds = value;
                    left.Location = new Point(bounds.X + SIDE, bounds.Y + (bounds.Height - left.Height) / 2);
                    right.Location = new Point(bounds.Right - right.Width - SIDE, bounds.Y + (bounds.Height - right.Height) / 2);
                    top.Location = new Point(bounds.X + (bounds.Width - top.Width) / 2, bounds.Y + SIDE);
                    bottom.Location = new Point(bounds.X + (bounds.Width - bottom.Width) / 2, bounds.Bottom - bottom.Height - SIDE);
                }
            }
        }

        protected override void BringToFront()
        {
            // Control.BringToFront moves a control to index 0 of the collection, the front of the
            // z-order, so after this sequence bottom sits at index 0; the check skips the
            // reordering when bottom already leads the collection.
            if ( this.tree.Controls[0] != this.bottom)
            {
                this.top.BringToFront();
                this.left.BringToFront();
                this.right.BringToFront();
                this.bottom.BringToFront();
            }
        }

        public override void OnDragDropped(Side side)
        {
            this.tree.SidePickerDrop(null, side);
        }
    }

    /// <summary>
    /// One divider inside a group: Percentage is its offset as a fraction of the group's extent
    /// (0.5, the middle, by default) and Bounds is its on-screen rectangle.
    /// </summary>
    internal class AASeparator
    {
        public float Percentage;
        public Rectangle Bounds;

        public AASeparator()
            : this(0.5f)
        {
        }

        public AASeparator(float percentage)
        {
            this.Percentage = percentage;
            this.Bounds = new Rectangle();
        }
    }

    /// <summary>
    /// Overlay that appears over a separator when PopUp is called and shows a resize cursor. The
    /// user can drag it: releasing stores the new fraction in the separator and lays out the group
    /// again, and Escape abandons the drag.
    /// </summary>
    internal class SeparatorControl : Control
    {
        Brush borderBrush;

        public SeparatorControl()
        {
            // The brush tracks ForeColor; the ForeColor setter replaces it and Dispose releases
            // it.
            borderBrush = new SolidBrush(this.ForeColor);
        }


        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
            borderBrush.Dispose();
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                this.borderBrush.Dispose();
                this.borderBrush = new SolidBrush(value);
                this.Invalidate();
            }
        }

        AAGroup group;
        AASeparator sep;
        /// <summary>
        /// Takes the separator's rectangle and shows the overlay; sep and group must be set this
        /// way before a drag, because the mouse handlers read both.
        /// </summary>
        public void PopUp( AASeparator sep, AAGroup group )
        {
            this.sep = sep;
            this.group = group;
            this.Bounds = sep.Bounds;
            this.Visible = true;
        }

        protected override void OnMouseEnter( EventArgs e )
        {
            // A horizontal group's separators move along X (see OnMouseMove), so they get the
            // west-east cursor; vertical ones get north-south.
            this.Cursor = (this.group.Alignment == Align.Horizontal) ? Cursors.SizeWE : Cursors.SizeNS;
        }


        protected override void OnMouseLeave( EventArgs e )
        {
            this.Cursor = Cursors.Arrow;
            // Leaving the overlay hides it again, so it stays up only while the mouse is over the
            // separator.
            this.Visible = false;
        }

        /// <summary>
        /// Minimum gap kept between a dragged separator and the group edge or a neighbouring
        /// separator.
        /// </summary>
        public const int SPACE = 15;
        int min, max;
        Point mouseDown;
        bool moving = false;
        /// <summary>
        /// Sets the drag range [min, max] from the separator's index in the group's list. A lone
        /// separator uses both group edges, the first uses the group start and the next separator,
        /// the last uses the previous separator and the group end, and any other uses both
        /// neighbours. For example, a lone separator in a horizontal group spanning 0..300 gets min
        /// 15 and max 285. A separator missing from the list, or a range with min &gt;= max, starts
        /// no drag.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs e )
        {
            if (group != null && sep != null)
            {
                int index = this.group.Separators.IndexOf(sep);
                if ( index != -1)
                {
                    if (!this.Focused)
                    {
                        // Focus is taken so the Escape key reaches OnKeyDown during the drag.
                        this.Focus();
                    }
                    if (this.group.Separators.Count == 1)
                    {
                        if (this.group.Alignment == Align.Horizontal)
                        {
                            min = this.group.Bounds.Left + SPACE;
                            max = this.group.Bounds.Right - SPACE;
                        }
                        else
                        {
                            min = this.group.Bounds.Top + SPACE;
                            max = this.group.Bounds.Bottom - SPACE;
                        }
                    }
                    else if (index == 0)
                    {
                        if (this.group.Alignment == Align.Horizontal)
                        {
                            min = this.group.Bounds.Left + SPACE;
                            max = this.group.Separators[index + 1].Bounds.Left - SPACE;
                        }
                        else
                        {
                            min = this.group.Bounds.Top + SPACE;
                            max = this.group.Separators[index + 1].Bounds.Top - SPACE;
                        }
                    }
                    else if (index == (this.group.Separators.Count - 1))
                    {
                        if (this.group.Alignment == Align.Horizontal)
                        {
                            min = this.group.Separators[index - 1].Bounds.Right + SPACE;
                            max = this.group.Bounds.Right - SPACE;
                        }
                        else
                        {
                            min = this.group.Separators[index - 1].Bounds.Bottom + SPACE;
                            max = this.group.Bounds.Bottom - SPACE;
                        }
                    }
                    else
                    {
                        if (this.group.Alignment == Align.Horizontal)
                        {
                            min = this.group.Separators[index-1].Bounds.Right + SPACE;
                            max = this.group.Separators[index + 1].Bounds.Left - SPACE;
                        }
                        else
                        {
                            min = this.group.Separators[index-1].Bounds.Bottom + SPACE;
                            max = this.group.Separators[index + 1].Bounds.Top - SPACE;
                        }
                    }
                    if (min < max)
                    {
                        // Remembers the grab point in client coordinates; OnMouseMove shifts the
                        // control by the mouse's offset from it.
                        mouseDown = e.Location;
                        this.moving = true;
                        this.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the overlay by how far the mouse is from the grab point, clamped so the whole
        /// overlay stays inside [min, max]. With min 15, max 285 and width 4, a requested x of 290
        /// becomes 281 and a requested x of 10 becomes 15.
        /// </summary>
        protected override void OnMouseMove( MouseEventArgs e )
        {
            if (this.moving)
            {
                if (this.group.Alignment == Align.Horizontal)
                {
                    int x = this.Location.X + e.X - this.mouseDown.X;
                    if( x < min )
                    {
                        x = min;
                    }
                    else if( x + this.Width > max )
                    {
                        x = max - this.Width;
                    }
                    this.Location = new Point(x, this.Location.Y );
                }
                else
                {
                    int y = this.Location.Y + e.Y - this.mouseDown.Y;
                    if( y < min )
                    {
                        y = min;
                    }
                    else if( y + this.Height > max )
                    {
                        y = max - this.Height;
                    }
                    this.Location = new Point(this.Location.X, y);
                }                
            }
        }

        protected override void OnKeyDown( KeyEventArgs e )
        {
            base.OnKeyDown( e );
            if (this.moving )
            {
                // Escape ends the drag without writing Percentage, so the separator keeps its old
                // position.
                if (e.KeyData == Keys.Escape)
                {
                    this.Cursor = Cursors.Arrow;
                    this.Visible = false;
                    this.moving = false;
                }
            }
        }

        /// <summary>
        /// Turns the overlay's final offset into a fraction of the group's size: for example, X 150
        /// in a group at X 0 with width 300 gives 0.5. DoLayout is then called so the group picks
        /// up the new value.
        /// </summary>
        protected override void OnMouseUp( MouseEventArgs e )
        {
            if (this.moving)
            {
                if (this.group.Alignment == Align.Horizontal)
                {
                    this.sep.Percentage = (float)(this.Bounds.X - this.group.Bounds.X) / (float)(this.group.Bounds.Width);
                }
                else
                {
                    this.sep.Percentage = (float)(this.Bounds.Y - this.group.Bounds.Y) / (float)(this.group.Bounds.Height);
                }
                this.group.DoLayout();
                this.Visible = false;
                this.moving = false;
            }
        }

        /// <summary>
        /// Paints only during a drag: a bar filling the overlay, inset 2 pixels at both ends along
        /// the axis the separator does not move on.
        /// </summary>
        protected override void OnPaint( PaintEventArgs e )
        {
            if (this.moving)
            {
                if (this.group.Alignment == Align.Horizontal)
                {
                    e.Graphics.FillRectangle(this.borderBrush, new Rectangle(0, 2, this.Width, this.Height - 4));
                }
                else
                {
                    e.Graphics.FillRectangle(this.borderBrush, new Rectangle(2, 0, this.Width - 4, this.Height ));
                }
            }
        }
    }

    /// <summary>
    /// Shared contract for layout-tree nodes; it only declares the members that every concrete node
    /// type must implement.
    /// </summary>
    internal abstract class AANode
    {
        public abstract Rectangle Bounds { get; set; }
        public abstract void ProhibitChildDrop();
        public abstract void RestoreChildDrop();
        public abstract void Dispose();
        public abstract void SaveToXml(XmlTextWriter xmlOut);
        public abstract bool GetLocation( Control c, List<int> nrList );
        public abstract void GetOrderedControls( List<Control> list );
        public abstract AALeaf GetLeafFromControl( Control ctrl );
    }
}
