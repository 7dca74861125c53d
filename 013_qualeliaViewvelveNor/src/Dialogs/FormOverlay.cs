/*
 * Edits overlay text settings: the source channel, font, alignment, and foreground and background
 * colors. The constructor swaps three designer placeholder text boxes for richer editors (an
 * alignment editor, a font editor and a channel tree combo), copying each placeholder's layout and
 * then disposing it. Callers set and read the values through the public properties. Alignment goes
 * in as a StringAlignment pair and comes back split into AlignX and AlignY. When the registry box
 * is checked, pressing OK also writes the current values to the profile.
 */
namespace qualelia.View.velveNor.Dialogs
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using qualelia.View.Utility;
	using qualelia.Client.View;
	using qualelia.CaptureCAM.Utility;

	public class FormOverlay : BaseQualeliaDxForm
	{
		private ChannelTreeCombobox combo;
		private qualelia.View.Utility.GenericValueEditor edAlign;
		private qualelia.View.Utility.GenericValueEditor edFont;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox tbAlign;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox tbFont;
		private System.Windows.Forms.Label label3;
		private qualelia.View.Utility.ButtonColorEdit btnColorFore;
		private System.Windows.Forms.Label label2;
		private qualelia.View.Utility.ButtonColorEdit btnColorBack;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbSignal;
		private System.Windows.Forms.CheckBox checkRegistry;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolTip toolTip1;

		public FormOverlay(IViewHost host)
			{
			InitializeComponent();

			// Both color buttons share one ColorDialog. Only the background button may pick a
			// transparent color.
			ColorDialog cd = new ColorDialog();
			this.btnColorBack.AllowTransparant = true;
			this.btnColorBack.ColorDialog = this.btnColorFore.ColorDialog = cd;

			// align
			edAlign = new GenericValueEditor(typeof(ContentAlignment));
			Switch(edAlign, tbAlign);

			// font
			edFont = new GenericValueEditor(typeof(Font));
			Switch(edFont, tbFont);

			// combo box
			combo = new ChannelTreeCombobox(host as IViewHost2);
			combo.Tree.Filter = ChannelTreeFilter.Videoset;
			combo.MultiSource = true;
			Switch(combo, tbSignal);
			}

		/// <summary>
		/// The new control takes over the placeholder's tab order, position, anchoring and size,
		/// joins the placeholder's parent, and the placeholder is then detached and disposed. cOld
		/// must already have a parent, so this has to run after InitializeComponent.
		/// </summary>
		private void Switch(Control cNew, Control cOld)
			{
			cNew.TabIndex = cOld.TabIndex;
			cNew.Location = cOld.Location;
			cNew.Anchor = cOld.Anchor;
			cNew.Size = cOld.Size;
			cOld.Parent.Controls.Add(cNew);
			cOld.Parent = null;
			cOld.Dispose();
			}

		#region 'public' properties
		public bool SaveToRegistry
			{
			get
				{
				return checkRegistry.Checked;
				}
			}

		public string SignalId
			{
			get
				{
				return combo.ChannelId;
				}
			set
				{
				combo.ChannelId = value;
				}
			}

		public Font Font
			{
			get
				{
				return (Font)edFont.Value;
				}
			set
				{
				edFont.Value = value;
				}
			}

		/// <summary>
		/// x chooses the column and y the row. Any value other than Near or Center counts as Far,
		/// so (Far, Near) gives TopRight.
		/// </summary>
		public void SetAlign(StringAlignment x, StringAlignment y)
			{
			if (x == StringAlignment.Near)
				{
				// left
				if (y == StringAlignment.Near)
					edAlign.Value = ContentAlignment.TopLeft;
				else if (y == StringAlignment.Center)
					edAlign.Value = ContentAlignment.MiddleLeft;
				else
					edAlign.Value = ContentAlignment.BottomLeft;
				}
			else if (x == StringAlignment.Center)
				{
				// center
				if (y == StringAlignment.Near)
					edAlign.Value = ContentAlignment.TopCenter;
				else if (y == StringAlignment.Center)
					edAlign.Value = ContentAlignment.MiddleCenter;
				else
					edAlign.Value = ContentAlignment.BottomCenter;
				}
			else
				{
				// right
				if (y == StringAlignment.Near)
					edAlign.Value = ContentAlignment.TopRight;
				else if (y == StringAlignment.Center)
					edAlign.Value = ContentAlignment.MiddleRight;
				else
					edAlign.Value = ContentAlignment.BottomRight;
				}
			}

		public StringAlignment AlignX
			{
			get
				{
				StringAlignment x = StringAlignment.Near;
				ContentAlignment alignment = (ContentAlignment)edAlign.Value;
				// Each ContentAlignment value is a separate bit, so masking with the three center
				// flags tests the column whatever the row. MiddleRight fails the center mask,
				// passes the right mask and yields Far. Left alignments fall through to Near.
				if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0) // center
					x = StringAlignment.Center;
				else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0) //right
					x = StringAlignment.Far;
				return x;
				}
			}

		public StringAlignment AlignY
			{
			get
				{
				StringAlignment y = StringAlignment.Near;
				ContentAlignment alignment = (ContentAlignment)edAlign.Value;
				// This is the same test applied to rows: BottomCenter misses the middle mask and
				// hits the bottom mask, giving Far, while top rows stay Near.
				if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0) // middle
					y = StringAlignment.Center;
				else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0) // bottom
					y = StringAlignment.Far;
				return y;
				}
			}

		public Color Fore
			{
			get
				{
				return btnColorFore.SelectedColor;
				}
			set
				{
				btnColorFore.SelectedColor = value;
				}
			}

		public Color Back
			{
			get
				{
				return btnColorBack.SelectedColor;
				}
			set
				{
				btnColorBack.SelectedColor = value;
				}
			}
		#endregion

		private void btnOk_Click(object sender, EventArgs e)
			{
			// Values are written only when the box is checked. The dialog closes with OK either
			// way, because the button's DialogResult is set to OK. Each alignment is stored as the
			// integer value of its StringAlignment.
			if (checkRegistry.Checked)
				{
				CamViewPlugin.Profiler.WriteProfileFont("", "overlayFont", this.Font);
				CamViewPlugin.Profiler.WriteProfileColor("", "overlayFore", this.Fore);
				CamViewPlugin.Profiler.WriteProfileColor("", "overlayBack", this.Back);
				CamViewPlugin.Profiler.WriteProfileInt("", "overlayAlignX", (int)this.AlignX);
				CamViewPlugin.Profiler.WriteProfileInt("", "overlayAlignY", (int)this.AlignY);
				}
			}

		#region Windows Form Designer generated code
		protected override void Dispose(bool disposing)
			{
			if (disposing)
				{
				if (components != null) { components.Dispose(); }
				}
			base.Dispose(disposing);
			}

		private void InitializeComponent()
			{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOverlay));
			this.label10 = new System.Windows.Forms.Label();
			this.tbAlign = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.tbFont = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnColorFore = new qualelia.View.Utility.ButtonColorEdit();
			this.label2 = new System.Windows.Forms.Label();
			this.btnColorBack = new qualelia.View.Utility.ButtonColorEdit();
			this.btnOk = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.tbSignal = new System.Windows.Forms.TextBox();
			this.checkRegistry = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// tbAlign
			// 
			resources.ApplyResources(this.tbAlign, "tbAlign");
			this.tbAlign.Name = "tbAlign";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// tbFont
			// 
			resources.ApplyResources(this.tbFont, "tbFont");
			this.tbFont.Name = "tbFont";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// btnColorFore
			// 
			this.btnColorFore.AllowTransparant = false;
			resources.ApplyResources(this.btnColorFore, "btnColorFore");
			this.btnColorFore.ColorDialog = null;
			this.btnColorFore.Name = "btnColorFore";
			this.btnColorFore.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.btnColorFore.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// btnColorBack
			// 
			this.btnColorBack.AllowTransparant = false;
			resources.ApplyResources(this.btnColorBack, "btnColorBack");
			this.btnColorBack.ColorDialog = null;
			this.btnColorBack.Name = "btnColorBack";
			this.btnColorBack.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.toolTip1.SetToolTip(this.btnColorBack, resources.GetString("btnColorBack.ToolTip"));
			this.btnColorBack.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tbSignal
			// 
			resources.ApplyResources(this.tbSignal, "tbSignal");
			this.tbSignal.Name = "tbSignal";
			// 
			// checkRegistry
			// 
			resources.ApplyResources(this.checkRegistry, "checkRegistry");
			this.checkRegistry.Name = "checkRegistry";
			this.checkRegistry.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Name = "panel1";
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 10000;
			this.toolTip1.InitialDelay = 250;
			this.toolTip1.ReshowDelay = 100;
			this.toolTip1.ShowAlways = true;
			this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.toolTip1.ToolTipTitle = "Right-click for transparency";
			// 
			// FormOverlay
			// 
			this.AcceptButton = this.btnOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.checkRegistry);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbSignal);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.tbAlign);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.btnColorBack);
			this.Controls.Add(this.tbFont);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnColorFore);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOverlay";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
			}
		#endregion
		}
	}
