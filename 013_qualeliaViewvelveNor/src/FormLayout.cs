/*
 * A dialog for editing a named layout. A tree control inside a panel shows the layout's leaves as
 * numbered black labels, which the user can drag, resize or extend by dropping on a side. A
 * sorted, owner-drawn preset list replaces the tree with a clone of whichever preset is clicked.
 * The shared leaves list is rebuilt on each apply and after each move, so label numbers follow the
 * tree's leaf order. SelectedLayout reads the name box and the tree's current root, and OK rejects
 * any name already in otherNames.
 */
namespace qualelia.View.velveNor
{
    using qualelia.CaptureCAM.Utility;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;

    internal class FormLayout : BaseQualeliaDxForm
    {
        /// <summary>
        /// Clears the preset selection 250 ms after a pick, so clicking the same preset again still
        /// changes the index and raises SelectedIndexChanged.
        /// </summary>
        private Timer timerSelection;
        /// <summary>
        /// Names the OK button rejects, matched by exact, case-sensitive string comparison.
        /// </summary>
        private List<string> otherNames;

        /// <summary>
        /// Leaves of the current tree in AddSubLeafsTo order; a leaf's index plus one is the number
        /// its label shows.
        /// </summary>
        private List<AALeaf> leaves;
        private AATreeControl aaTree;
        
        /// <summary>
        /// Each of these objects is reused for every list item, so DrawItem resets its counter and
        /// graphics before each paint.
        /// </summary>
        private LayoutPaintArgs paintArgsNormal;
        private LayoutPaintArgs paintArgsSelected;

        public FormLayout(Layout layout, List<string> otherNames, Layout[] presets,
            LayoutPaintArgs normal, LayoutPaintArgs selected)
        {
            this.otherNames = otherNames;
            this.paintArgsNormal = normal;
            this.paintArgsSelected = selected;

            this.timerSelection = new Timer();
            this.timerSelection.Interval = 250;
            this.timerSelection.Tick += new EventHandler(timerSelection_Tick);

            this.leaves = new List<AALeaf>();
            this.aaTree = new AATreeControl();
            this.aaTree.BackColor = Color.LightGray;            

            // Must run before ApplyToTree and the panel insertion, because pnlTree, tbName and
            // lbPresets are created here.
            InitializeComponent();

            this.aaTree.AllowDrop = false;
            this.aaTree.ShowSelection = false;
            this.aaTree.AllowMinMaximize = false;
            this.aaTree.AllowLeafDrag = true;
            this.aaTree.AllowLeafResize = true;
            this.aaTree.LeafMoved += new EventHandler(aaTree_LeafMoved);
            this.aaTree.ExternalSideDrop += new EventHandler(aaTree_ExternalSideDrop);

            ApplyToTree(layout);

            pnlTree.Controls.Add(aaTree);

            // Called directly so the tree fills the panel before any real Resize event arrives.
            pnlTree_Resize(this, EventArgs.Empty);

            this.tbName.Text = layout.Name;

            foreach (var l in presets)
            {
                this.lbPresets.Items.Add(l);
            }
        }

        public Layout SelectedLayout
        {
            get
            {
                // Built anew on each read from the current name text and tree root.
                return new Layout(this.tbName.Text, this.aaTree.Root);
            }
        }

        private void ApplyToTree(Layout layout)
        {
            // Old labels are unhooked and their leaves disposed before the new root's leaves are
            // collected.
            RemoveChildren();

            AddChildren(layout.Root);
            this.aaTree.Root = layout.Root;
            this.aaTree.ShowSidePickers = false;
            this.aaTree.ShowRootPicker = true;
            this.aaTree.Root.Bounds = this.aaTree.ClientRectangle;
        }

        private void AddChildren(AAGroup group)
        {
            leaves.Clear();
            group.AddSubLeafsTo(leaves);
            // Numbering starts at 1, so a root with three leaves gets labels "1", "2" and "3".
            int n = 1;
            foreach (var l in leaves)
            {
                var lbl = GetLabel(n++);
                l.Child = lbl;
                l.Tree = this.aaTree;
            }
        }

        private void RemoveChildren()
        {
            foreach(var l in leaves)
            {
                // A new delegate for the same target and method compares equal, so this removes
                // the handler that GetLabel added.
                l.Child.MouseEnter -= new EventHandler(lbl_MouseEnter);
                l.Dispose();
            }
            leaves.Clear();            
        }

        private Label GetLabel(int i)
        {
            Label lbl = new Label();
            lbl.MouseEnter += new EventHandler(lbl_MouseEnter);
            lbl.AutoSize = false;
            lbl.BackColor = Color.Black;
            lbl.ForeColor = Color.Yellow;
            lbl.Text = i.ToString();
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            lbl.Font = new System.Drawing.Font(Font.FontFamily, 12, FontStyle.Bold);
            return lbl;
        }

        private void lbl_MouseEnter(object sender, EventArgs e)
        {       
            // Shows the side picker only on the leaf whose label the mouse entered and hides it on
            // all others.
            Control lbl = sender as Label;     
            foreach (var l in leaves)
            {
                l.ShowSidePicker = (l.Child == lbl);
            }
        }

        private void aaTree_LeafMoved(object sender, EventArgs e)
        {
            // A move can reorder leaves, so the list is collected again and every label
            // renumbered. Swapping the first two leaves, for example, makes the former "2" read
            // "1".
            leaves.Clear();
            this.aaTree.Root.AddSubLeafsTo(leaves);
            for (int n = 0; n < leaves.Count; n++ )
            {
                (leaves[n].Child as Label).Text = (n + 1).ToString();
            }

        }

        private void aaTree_ExternalSideDrop(object sender, EventArgs e)
        {
            // The -1 text is temporary; the renumbering call right after replaces it with the new
            // leaf's position.
            this.aaTree.Insert(GetLabel(-1));
            aaTree_LeafMoved(this, EventArgs.Empty);
        }

        private void pnlTree_Resize(object sender, EventArgs e)
        {
            Rectangle r = pnlTree.ClientRectangle;
            aaTree.Bounds = r;
        }

        private void lbPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            int n = lbPresets.SelectedIndex;
            // The index is -1 when the timer clears the selection, and nothing is applied then.
            if (n >= 0)
            {
                Layout l = lbPresets.Items[n] as Layout;
                // A clone is applied, so later edits in the tree work on the clone rather than on
                // the list's item.
                ApplyToTree(l.Clone());
                timerSelection.Start();
            }
        }

        void timerSelection_Tick(object sender, EventArgs e)
        {
            timerSelection.Stop();
            lbPresets.SelectedIndex = -1;
        }

        private void lbPresets_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                e.DrawBackground();

                LayoutPaintArgs args = ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    ? paintArgsSelected : paintArgsNormal;
                // Resetting the counter numbers each preset's leaves from 1. The graphics are
                // attached only for this paint and cleared afterwards.
                args.LeafCounter = 1;
                args.Gfx = e.Graphics;

                (lbPresets.Items[e.Index] as Layout).Paint(e.Bounds, args);
                args.Gfx = null;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Setting DialogResult to None overrides the OK result the button carries, so the
            // dialog stays open and focus returns to the name box.
            if (otherNames.Contains(tbName.Text))
            {
                MessageBox.Show(this, Properties.Resources.NameMsgText, Properties.Resources.NameMsgCaption,
                   MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = System.Windows.Forms.DialogResult.None;
                tbName.Focus();
            }
        }        

        private void btnXml_Click(object sender, EventArgs e)
        {
            // Writes the current layout's XML to console output, followed by a newline.
            XmlTextWriter xtw = new XmlTextWriter(Console.Out);
            SelectedLayout.SaveToXml(xtw);
            Console.Out.Write("\n");
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLayout));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbPresets = new System.Windows.Forms.ListBox();
            this.pnlTree = new System.Windows.Forms.Panel();
            this.btnXml = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbName
            // 
            this.tbName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lbPresets
            // 
            resources.ApplyResources(this.lbPresets, "lbPresets");
            this.lbPresets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbPresets.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lbPresets.Name = "lbPresets";
            this.lbPresets.Sorted = true;
            this.lbPresets.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lbPresets_DrawItem);
            this.lbPresets.SelectedIndexChanged += new System.EventHandler(this.lbPresets_SelectedIndexChanged);
            // 
            // pnlTree
            // 
            resources.ApplyResources(this.pnlTree, "pnlTree");
            this.pnlTree.BackColor = System.Drawing.Color.Gray;
            this.pnlTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTree.Name = "pnlTree";
            this.pnlTree.Resize += new System.EventHandler(this.pnlTree_Resize);
            // 
            // btnXml
            // 
            resources.ApplyResources(this.btnXml, "btnXml");
            this.btnXml.Name = "btnXml";
            this.btnXml.UseVisualStyleBackColor = true;
            this.btnXml.Click += new System.EventHandler(this.btnXml_Click);
            // 
            // FormLayout
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnXml);
            this.Controls.Add(this.pnlTree);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lbPresets);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLayout";
            this.ShowIcon = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox lbPresets;
        private System.Windows.Forms.Panel pnlTree;
        private Button btnXml;
        private IContainer components;        
    }
}
