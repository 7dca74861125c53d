/*
 * Lets the user pick a signal channel and the value to assign to it for a named device button. The
 * whole layout is built in code: a bold title label, a body panel holding a channel tree combo and
 * a dynamic value editor, and a bottom panel with OK and Cancel, all positioned in OnResize.
 * Choosing a signal switches the value editor between text and numeric modes using the channel
 * properties service. After the dialog closes, the result properties expose the chosen channel,
 * its display name and the value, along with a readable description of that value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.Client.Data;

using qualelia.CaptureCAM.Utility;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor.Dialogs
	{
	public class SetSignalValueForm : BaseQualeliaDxForm
		{
		/// <summary>
		/// These are layout sizes in pixels. toolboxHeight is only used in the form height computed
		/// in OnResize.
		/// </summary>
		private const int comboHeight = 21;
		private const int margin = 6;
		private const int toolboxHeight = 30;
		/// <summary>
		/// This is the id of the special "unassigned" tree node. ChannelId reports it to callers as
		/// an empty string.
		/// </summary>
		public const string invalidId = "unassigned";

		#region MemberVariables
		private Label lbTitle;
		private Label lbSignal;
		private Label lbValue;
		private Panel pnlBottom;
		private Panel pnlBody;
		private Button btnOk;
		private Button btnCancel;

		private ChannelTreeCombobox cbSignal;
		private qualelia.View.Utility.DynValueEditor cbValue;

		private IChannelPropertiesProvider propProvider;
		private IChannelIdParser parser;
		private IDataProvider dataProvider;

		private System.ComponentModel.IContainer components;

		private Size ButtonSize = new Size(75, 23);

		/// <summary>
		/// This flag holds off OnResize until the constructor has created every control. A resize
		/// raised while building would otherwise read labels and panels that do not exist yet.
		/// </summary>
		private bool bInitilialising = true;

		#endregion
		#region Constructor
		public SetSignalValueForm(string devicename, string buttonname, IViewHost2 host, string channelId, DynValueTextSettings dynValueTextSettings)
			{
			InitializeComponent();
			InitTop(devicename, buttonname);
			InitBottom();
			InitBody(host);

			//add controls to the form
			Controls.Add(lbTitle);
			Controls.Add(pnlBottom);
			Controls.Add(pnlBody);

			// Esc activates btnCancel, which has no Click handler of its own.
			this.CancelButton = this.btnCancel;

			//layout done, reszing events can be done
			bInitilialising = false;

			// The Size is set after the flag is cleared, so a resize here runs the first full
			// layout. LoadSettings then works on controls that are already laid out.
			this.Size = new Size(500, 350);
			// A host that is not an IViewHost3 arrives as null. LoadSettings then skips the
			// services, so signal changes will not retune the value editor.
			this.LoadSettings(host as IViewHost3, channelId, dynValueTextSettings);
			}

		private void InitTop(string devicename, string buttonname)
			{
			lbTitle = new Label() { Name = "lbTitle", AutoSize = false, Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold), Text = string.Format(Resources.ConfigureSetSignalFormHeaderFormat, devicename ?? string.Empty, buttonname ?? string.Empty), Location = new Point(margin, margin) };
			}

		private void InitBottom()
			{
			// The panel is one button row plus a margin above and below: 23 + 6 * 2 = 35.
			pnlBottom = new Panel() { Name = "pnlBottom", Height = ButtonSize.Height + margin * 2 };
			btnCancel = new Button() { Name = "btnCancel", Text = Resources.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Size = ButtonSize, TabIndex = 4 };
			btnOk = new Button() { Name = "btnOk", Text = Resources.Ok, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Size = ButtonSize, TabIndex = 3 };

			//add buttons to panel
			pnlBottom.Controls.Add(btnCancel);
			pnlBottom.Controls.Add(btnOk);

			//event handlers
			btnOk.Click += new EventHandler(btnOk_Click);
			}

		private void InitBody(IViewHost2 host)
			{
			pnlBody = new Panel() { Name = "pnlBody" };

			//alsways left aligned, in a new line, not too high
			lbSignal = new Label() { Name = "lbSignal", AutoSize = true, Text = "Signal:" };
			pnlBody.Controls.Add(lbSignal);
			lbValue = new Label() { Name = "lbValue", AutoSize = true, Text = "Value:" };
			pnlBody.Controls.Add(lbValue);
			// The width of 1 is a placeholder; OnResize sets the real width of both editors.
			cbSignal = new ChannelTreeCombobox(host) { Name = "cbSignal", Size = new Size(1, comboHeight), TabIndex = 1 };
			cbSignal.Tree.Filter = ChannelTreeFilter.VirtualStringImagXML | ChannelTreeFilter.DecDesc | ChannelTreeFilter.NoStringImgs | ChannelTreeFilter.StringSignals;
			// This adds the node that stands for "no signal", so an empty or unknown channel still
			// shows a selectable entry.
			cbSignal.AddSpecialNode(invalidId, Resources.Unassigned, Resources.erase_16);
			cbSignal.ValueChanged += new qualelia.View.Utility.CustomCombo.ValueChangedHandler(cbSignal_ValueChanged);
			cbSignal.MultiSource = true;
			pnlBody.Controls.Add(cbSignal);
			cbValue = new DynValueEditor(host, false) { Name = "cbValue", Size = new Size(1, comboHeight), TabIndex = 2 };
			pnlBody.Controls.Add(cbValue);
			}
		#endregion
		#region input and output properties
		/// <summary>
		/// Services are fetched before the combo is set, so cbSignal_ValueChanged can use them. A
		/// null or empty channelId, or one the filtered tree does not accept, falls back to
		/// invalidId. A missing value becomes a static 0.0 with empty text.
		/// </summary>
		private void LoadSettings(IViewHost3 host, string channelId, DynValueTextSettings dynValueTextSettings)
			{
			if (host != null)
				{
				propProvider = host.GetService(typeof(IChannelPropertiesProvider)) as IChannelPropertiesProvider;
				parser = host.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
				dataProvider = host.DataProvider;
				}
			if (string.IsNullOrEmpty(channelId))
				cbSignal.ChannelId = invalidId;
			else
				{
				cbSignal.ChannelId = channelId;
				if (cbSignal.IsValidTreeItem() == false)
					cbSignal.ChannelId = invalidId;
				}
			if (dynValueTextSettings != null)
				cbValue.DynamicValue = dynValueTextSettings;
			else
				cbValue.DynamicValue = new DynValueTextSettings(0.0, "");
			}

		protected override void OnResize(EventArgs e)
			{
			if (bInitilialising)
				return;
			if (lbTitle != null)
				{
				// The line count is the measured text width divided by the usable width, rounded
				// up. With a 500 px client area, the label is 488 wide and 476 usable. A 700 px
				// title gives ceil(1.47) = 2 lines, and its height is 2 line heights plus 12.
				lbTitle.Width = ClientSize.Width - margin * 2;
				//dynamically set the height
				Graphics graph = CreateGraphics();
				if (graph != null)
					{
					int lines = 0;

					// determine the number of lines of the title
					SizeF sizeF;
					sizeF = graph.MeasureString(lbTitle.Text, lbTitle.Font);
					graph.Dispose();
					lines = (int)Math.Ceiling((float)(sizeF.Width / (float)(lbTitle.Width - 2 * margin)));
					lbTitle.Height = (int)(sizeF.Height * lines + 2 * margin);
					}
				}
			if (pnlBottom != null)
				{
				pnlBottom.Width = ClientSize.Width;
				// The panel is pinned to the bottom. Cancel sits one margin from the right edge
				// and OK one margin to its left. With a 484 px client width, Cancel is at x = 403
				// and OK at x = 322.
				pnlBottom.Location = new Point(0, ClientSize.Height - pnlBottom.Height);

				//align the buttons
				btnCancel.Location = new Point(ClientSize.Width - ButtonSize.Width - margin, margin);
				btnOk.Location = new Point(btnCancel.Left - ButtonSize.Width - margin, margin);
				}
			if (pnlBody != null)
				{
				// The body fills the gap between the title and the bottom panel. Its height
				// depends on both having been placed above.
				pnlBody.Size = new Size(ClientSize.Width, pnlBottom.Top - lbTitle.Bottom);
				pnlBody.Location = new Point(0, lbTitle.Bottom);

				// The label column is the wider label plus a margin on each side. Both editors
				// start at this x and share one width.
				int labelWidth = Math.Max(lbSignal.Width, lbValue.Width) + margin * 2;

				cbSignal.Width = ClientSize.Width - labelWidth - margin;

				// Whichever of the label and the combo is shorter is centered vertically against
				// the taller one in its row.
				if (lbSignal.Height <= cbSignal.Height)
					{
					lbSignal.Location = new Point(margin, margin + (cbSignal.Height - lbSignal.Height) / 2);
					cbSignal.Location = new Point(labelWidth, margin);
					}
				else
					{
					lbSignal.Location = new Point(margin, margin);
					cbSignal.Location = new Point(labelWidth, margin + (lbSignal.Height - cbSignal.Height) / 2);
					}

				// The second row starts one margin below the combo, and its positions add another
				// margin, leaving a 12 px gap between rows.
				int secondcombotop = cbSignal.Bottom + margin;
				cbValue.Width = cbSignal.Width;

				if (lbValue.Height <= cbValue.Height)
					{
					lbValue.Location = new Point(margin, secondcombotop + margin + (cbValue.Height - lbValue.Height) / 2);
					cbValue.Location = new Point(labelWidth, secondcombotop + margin);
					}
				else
					{
					lbValue.Location = new Point(margin, secondcombotop + margin);
					cbValue.Location = new Point(labelWidth, secondcombotop + margin + (lbValue.Height - cbValue.Height) / 2);
					}

				}
			//set height of form
			int formheight = lbTitle.Height + pnlBottom.Height + margin * 11 + toolboxHeight;
			if (ClientSize.Height > formheight + margin)
				Height = formheight;
			}

		/// <summary>
		/// Nothing happens without the properties service. A text channel limits the value editor
		/// to string sources and to the channel's maximum length. Any other channel, including the
		/// unassigned one, switches the editor to numeric mode. ChannelName is only set when a
		/// parser is available.
		/// </summary>
		private void cbSignal_ValueChanged(object sender, CustomCombo.EventArgsValueChanged e)
			{
			//adjust the value editor and its tree filters to the type of the selected channel

			if (propProvider == null)
				return;
			ITextChannelInfo3 textChInfo = propProvider.GetChannel(cbSignal.ChannelId) as ITextChannelInfo3;
			if (textChInfo != null)
				{
				cbValue.Tree.Filter = ChannelTreeFilter.StringSignals | ChannelTreeFilter.StringImage;
				cbValue.TextMode = true;
				cbValue.MaxTextLength = textChInfo.MaxLength;
				}
			else
				{
				cbValue.Tree.Filter = ChannelTreeFilter.NumericSignals | ChannelTreeFilter.StringImage;
				cbValue.TextMode = false;
				}

			//set name
			if (parser != null)
				this.ChannelName = parser.GetDisplayName(cbSignal.ChannelId);
			}

		public string ChannelId
			{
			get
				{
				return cbSignal.ChannelId == invalidId ? string.Empty : cbSignal.ChannelId;
				}
			}

		public string ChannelName
			{
			get;
			private set;
			}

		public DynValueTextSettings SignalValueSettings
			{
			get
				{
				return cbValue.DynamicValue as DynValueTextSettings;
				}
			}

		/// <summary>
		/// A static value shows DefaultText when it is non-empty and otherwise DefaultValue as
		/// text: empty text with value 5 gives "5". A dynamic value is described by its source
		/// channel. The result is empty when the editor holds no DynValueTextSettings.
		/// </summary>
		public string SignalValueDescription
			{
			get
				{
				DynValueTextSettings dynValueSettings = this.SignalValueSettings;

				if (dynValueSettings != null)
					{
					if (dynValueSettings.IsStatic())
						{
						return string.IsNullOrEmpty(dynValueSettings.DefaultText) ? dynValueSettings.DefaultValue.ToString() : dynValueSettings.DefaultText;
						}
					else
						{
						return DialogData.ActionDynValueText.GetDynValueDescription(dynValueSettings.ChannelId);
						}
					}
				return string.Empty;
				}
			}

		#endregion
		#region Event handlers
		private void btnOk_Click(object sender, EventArgs e)
			{
			//just close
			this.DialogResult = DialogResult.OK;
			this.Close();
			}
		#endregion
		#region Clean up
		protected override void Dispose(bool disposing)
			{
			if (disposing && (components != null))
				{
				if (this.btnOk != null)
					{
					btnOk.Click -= this.btnOk_Click;
					btnOk.Dispose();
					}
				if (this.cbSignal != null)
					{
					this.cbSignal.ValueChanged -= this.cbSignal_ValueChanged;
					cbSignal.Dispose();
					}
				if (this.cbValue != null)
					cbValue.Dispose();
				components.Dispose();
				}
			base.Dispose(disposing);
			}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
			{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetSignalValueForm));
			this.SuspendLayout();
			// 
			// SetSignalValueForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "SetSignalValueForm";
			this.ResumeLayout(false);
			}
		#endregion
		}
	}
