/*
 * Edits a list of scenario rules, where each rule pairs a trigger with a named layout and one
 * command (camera plus action) per layout leaf. LoadProperties fills the list box from
 * settings.Rules, and SaveProperties writes the list box order back. Selecting a rule runs
 * UpdateLayout, which either sets the layout combo, whose change event then calls UpdateCommands,
 * or calls UpdateCommands itself to fill the command grid. The second constructor builds a
 * read-only viewer with a log grid, where focusing a log row selects the rule with the matching
 * Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
	partial class ControlRules: UserControl, Utility.IViewPropertyControl
	{
		private static StringFormat Format =
			new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Near, Trimming = StringTrimming.None };

		private IViewHost3 host;
		private ScenarioSettings settings;
		private IChannelTree camChanTree;
		private IChannelIdParser idParser;
		/// <summary>
		/// Pens and brushes are created in Init and disposed in ControlRules_Disposed; Gfx is set
		/// only while pnlLayout_Paint runs.
		/// </summary>
		private LayoutPaintArgs paintArgs;
		private FormTrigger triggerForm;
		private FormAction actionForm;
		/// <summary>
		/// Raised while the popup pushes the focused row's channel into the tree, so the tree's
		/// selection event does not write that same value back.
		/// </summary>
		private bool ignoreSelectionChange;

		/// <summary>
		/// Needs host to be assigned first, because it asks host for the IChannelIdParser; both
		/// constructors set host before calling it.
		/// </summary>
		private void Init()
		{
			InitializeComponent();
			idParser = (IChannelIdParser) host.GetService(typeof (IChannelIdParser));

			paintArgs = new LayoutPaintArgs();
			paintArgs.DrawText = false;
			paintArgs.DrawNumbers = true;
			paintArgs.Font = pnlLayout.Font;
			paintArgs.ForePen = new Pen(pnlLayout.ForeColor);
			paintArgs.BackBrush = new SolidBrush(Color.WhiteSmoke);
			paintArgs.ForeBrush = new SolidBrush(pnlLayout.ForeColor);
			paintArgs.SidePen = new Pen(Color.FromArgb(75, pnlLayout.ForeColor));

			Disposed += ControlRules_Disposed;
		}

		/// <summary>
		/// Editing variant: the log stays hidden, the action column gets a button editor, and the
		/// camera column opens a popup holding a single-select, camera-only channel tree.
		/// </summary>
		public ControlRules(IViewHost3 host, ScenarioSettings settings)
		{
			this.host = host;
			this.settings = settings;
			Init();

			gridLog.Visible = false;
			splitContainer.Panel1Collapsed = true;
			
			RepositoryItemActionEdit actionEdit = new RepositoryItemActionEdit();
			colAction.ColumnEdit = actionEdit;
			actionEdit.ButtonClick += actionEdit_ButtonClick;

			camChanTree = host.CreateChannelTree();
			IChannelTree2 tree2;
			if ((tree2 = camChanTree as IChannelTree2) != null)
				tree2.Providers = DataProviderType.Cam;
			camChanTree.AllowDrag = false;
			camChanTree.MultiSelect = false;
			camChanTree.Filter = ChannelTreeFilter.Camera;
			camChanTree.AfterSelectionChanged += camChanTree_SelectionChanged;
			camChanTree.DoubleClick += camChanTree_DoubleClick;

			PopupContainerControl cont = new PopupContainerControl();
			cont.ClientSize = camChanTree.Control.Size;
			cont.Controls.Add(camChanTree.Control);

			// The popup ignores focus loss and outer clicks, so clicking inside the tree does not
			// close it.
			camPopupEdit.CloseOnLostFocus = false;
			camPopupEdit.CloseOnOuterMouseClick = false;
			camPopupEdit.PopupControl = cont;
			camChanTree.Control.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Viewer variant: the edit buttons are hidden, the commands are read-only, and rules load
		/// at once; a non-null log DataSource also makes UpdateLayout keep the layout combo
		/// disabled.
		/// </summary>
		public ControlRules(IViewHost3 host, ScenarioSettings settings, BindingList<LogEntry> logSource) {
			this.host = host;
			this.settings = settings;
			Init();

			btnAdd.Visible = btnDuplicate.Visible = btnEdit.Visible = btnDelete.Visible = false;
			lbRules.Enabled = true;
			// Stretches the list into the freed button area; for example, a list bottom of 200 and
			// a button bottom of 230 add 30 pixels.
			lbRules.Height += btnAdd.Bottom - lbRules.Bottom;

			viewCommands.OptionsBehavior.Editable = false;
			viewCommands.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			splitContainer.SplitterDistance = 200;

			LoadProperties();
			gridLog.DataSource = logSource;	
		}

		private void ControlRules_Disposed(object sender, EventArgs e)
		{
			paintArgs.ForePen.Dispose();
			paintArgs.BackBrush.Dispose();
			paintArgs.ForeBrush.Dispose();
			paintArgs.SidePen.Dispose();

			if (triggerForm != null) {
				triggerForm.Dispose();
				triggerForm = null;
			}
			if (actionForm != null) {
				actionForm.Dispose();
				actionForm = null;
			}
		}


		/// <summary>
		/// Appends without clearing, so calling it twice duplicates the entries.
		/// </summary>
		private void InternalLoad()
		{
			foreach (RuleSettings rs in settings.Rules)
				lbRules.Items.Add(rs);

			foreach (Layout l in settings.Layouts)
				comboLayout.Items.Add(l.Name);
		}

		public void LoadProperties()
		{
			InternalLoad();
			if (lbRules.Items.Count > 0)
				lbRules.SelectedIndex = 0;
		}

		/// <summary>
		/// The list box is Sorted, so settings.Rules receives the rules in display order, not in
		/// insertion order.
		/// </summary>
		public void SaveProperties()
		{
			settings.Rules.Clear();
			foreach (Object o in lbRules.Items)
				settings.Rules.Add(o as RuleSettings);
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}


		/// <summary>
		/// Each dialog is created on first use, reused for every later edit, and disposed together
		/// with the control.
		/// </summary>
		private FormTrigger TriggerForm
		{
			get {
				if (triggerForm == null)
					triggerForm = new FormTrigger(host);
				return triggerForm;
			}
		}
		
		private FormAction ActionForm
		{
			get {
				if (actionForm == null)
					actionForm = new FormAction(host);
				return actionForm;
			}
		}



		/// <summary>
		/// Selecting the new rule refreshes the layout; choosing layout 0 then stores that layout's
		/// name in the rule and creates its commands through comboLayout_SelectedIndexChanged.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			TriggerForm.Settings = new TriggerSettings();
			if (TriggerForm.ShowDialog(this) == DialogResult.OK)
			{
				RuleSettings r = new RuleSettings(TriggerForm.Settings);
				lbRules.Items.Add(r);
				lbRules.SelectedItem = r;
				if (comboLayout.Items.Count > 0)
					comboLayout.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Keeps the selection at the same position, or on the last item; for example, deleting
		/// index 4 of 5 selects Min(4, 3) = 3, and deleting the only item gives -1.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			int i = lbRules.SelectedIndex;
			if (i >= 0)
			{
				lbRules.Items.RemoveAt(i);
				lbRules.SelectedIndex = Math.Min(i, lbRules.Items.Count - 1);
			}
		}

		/// <summary>
		/// The form gets the rule's own trigger object, and the owner-drawn list is repainted
		/// afterwards so its text follows the edit.
		/// </summary>
		private void btnEdit_Click(object sender, EventArgs e)
		{
			int i = lbRules.SelectedIndex;
			if (i >= 0)
			{
				RuleSettings r = lbRules.Items[i] as RuleSettings;

				TriggerForm.Settings = r.Trigger;
				if (TriggerForm.ShowDialog(this) == DialogResult.OK)
					r.Trigger = TriggerForm.Settings;

				lbRules.Invalidate();
			}
		}

		/// <summary>
		/// Inserts a clone of the selected rule at the selected index and selects the clone.
		/// </summary>
		private void btnDuplicate_Click(object sender, EventArgs e)
		{
			int i = lbRules.SelectedIndex;
			if (i >= 0)
			{
				RuleSettings r = (lbRules.Items[i] as RuleSettings).Clone();
				lbRules.Items.Insert(i, r);
				lbRules.SelectedItem = r;
			}
		}

		/// <summary>
		/// Acts only when editing is possible and the cursor is over an item, since IndexFromPoint
		/// returns -1 over empty space; in the viewer variant the hidden button makes this a no-op.
		/// </summary>
		private void lbRules_DoubleClick(object sender, EventArgs e)
		{
			if (!btnEdit.Visible || !btnEdit.Enabled)
				return;
			if (lbRules.IndexFromPoint(lbRules.PointToClient(Cursor.Position)) == -1)
				return;
			btnEdit_Click(sender, e);
		}

		/// <summary>
		/// Each row is painted by its rule's trigger; an index of -1 has no item to draw.
		/// </summary>
		private void lbRules_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index >= 0)
			{
				e.DrawBackground();
				TriggerSettings ts = (lbRules.Items[e.Index] as RuleSettings).Trigger;
				using (SolidBrush brush = new SolidBrush(e.ForeColor))
					ts.Paint(e.Graphics, brush, e.Font, e.Bounds);
			}
		}


		private void lbRules_SelectedIndexChanged(object sender, EventArgs e)
		{
			int i = lbRules.SelectedIndex;
			btnDelete.Enabled = btnEdit.Enabled = btnDuplicate.Enabled = (i >= 0);

			UpdateLayout(i >= 0 ? lbRules.Items[i] as RuleSettings : null);
		}

		/// <summary>
		/// The rule's layout name is looked up in the combo, and a missing name gives -1. A changed
		/// index fires comboLayout_SelectedIndexChanged, which calls UpdateCommands; an unchanged
		/// index fires nothing, so UpdateCommands is called here directly.
		/// </summary>
		private void UpdateLayout(RuleSettings rs)
		{
			int iLayout = -1;
			comboLayout.Enabled = (gridLog.DataSource == null) && (rs != null);
			if (rs != null)
				iLayout = comboLayout.Items.IndexOf(rs.Layout);

			if (iLayout != comboLayout.SelectedIndex)
			{
				comboLayout.SelectedIndex = iLayout;
				// event will call update commands now
			}
			else
				UpdateCommands(rs, iLayout);
		}

		/// <summary>
		/// Writes the chosen layout name back into the selected rule before rebuilding the
		/// commands.
		/// </summary>
		private void comboLayout_SelectedIndexChanged(object sender, EventArgs e)
		{
			int iRule = lbRules.SelectedIndex;
			RuleSettings rs = iRule >= 0 ? lbRules.Items[iRule] as RuleSettings : null;
			int iLayout = comboLayout.SelectedIndex;
			if (iLayout >= 0)
				rs.Layout = comboLayout.Items[iLayout] as String;

			UpdateCommands(rs, iLayout);
		}

		/// <summary>
		/// Pads rs.Commands up to the layout's leaf count and shows only that many. For example, 4
		/// leaves and 2 commands adds 2 and shows 4, while 6 commands show the first 4 and keep the
		/// other 2 in the rule.
		/// </summary>
		private void  UpdateCommands(RuleSettings rs, int iLayout) {
			pnlLayout.Invalidate();

			List<CommandSettings> commands = new List<CommandSettings>(3);
			if (rs != null && iLayout >= 0)
			{
				int camCount = settings.Layouts[iLayout].LeafCount;
				for (int i = rs.Commands.Count; i < camCount; i++)
					rs.Commands.Add(new CommandSettings());
				for (int i = 0; i < camCount; i++)
					commands.Add(rs.Commands[i]);
			}
			gridCommands.DataSource = commands;
			gridCommands.Refresh();
		}


		/// <summary>
		/// Unbound columns: the number is the 1-based list position, and the camera is the display
		/// name of the row's ChannelId.
		/// </summary>
		private void viewCommands_CustomData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
		{
			if (e.IsGetData)
			{
				if (e.Column == colNumber)
					e.Value = e.ListSourceRowIndex + 1;
				else if (e.Column == colCamera)
					e.Value = idParser.GetDisplayName((e.Row as CommandSettings).ChannelId);
			}
		}

		/// <summary>
		/// The action cell is drawn by the ActionSettings itself, and default drawing is
		/// suppressed.
		/// </summary>
		private void viewCommands_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			if (e.Column == colAction)
			{
				(e.CellValue as ActionSettings).Paint(e.Graphics, e.Appearance.GetForeBrush(e.Cache), e.Appearance.Font, e.Bounds);
				e.Handled = true;
			}
		}

		void camPopupEdit_Popup(object sender, EventArgs e)
		{
			ignoreSelectionChange = true;
			camChanTree.SelectedChannel = (viewCommands.GetRow(viewCommands.FocusedRowHandle) as CommandSettings).ChannelId;
			ignoreSelectionChange = false;
		}

		void camChanTree_SelectionChanged(object sender, EventArgs e)
		{
			if (!ignoreSelectionChange && camChanTree.SelectedChannel != null)
			{
				(viewCommands.GetRow(viewCommands.FocusedRowHandle) as CommandSettings).ChannelId = camChanTree.SelectedChannel;
				viewCommands.RefreshRow(viewCommands.FocusedRowHandle);
			}
		}

		/// <summary>
		/// Unlike the selection handler, this skips the ignore flag and the null check.
		/// </summary>
		void camChanTree_DoubleClick(IChannelTree sender, string id)
		{
			(viewCommands.GetRow(viewCommands.FocusedRowHandle) as CommandSettings).ChannelId = camChanTree.SelectedChannel;
			viewCommands.RefreshRow(viewCommands.FocusedRowHandle);
		}

		/// <summary>
		/// The focused command's action is replaced only when the form returns OK.
		/// </summary>
		void actionEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			CommandSettings cs = viewCommands.GetRow(viewCommands.FocusedRowHandle) as CommandSettings;

			ActionForm.Settings = cs.Action;
			if (ActionForm.ShowDialog(this) == DialogResult.OK)
			{
				cs.Action = ActionForm.Settings;
				viewCommands.RefreshRow(viewCommands.FocusedRowHandle);
			}
		}


		/// <summary>
		/// A null trigger leaves the cell blank, but it is still marked handled.
		/// </summary>
		private void viewLog_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			if (e.RowHandle >= 0 && e.Column == colTrigger)
			{
				TriggerSettings ts = (viewLog.GetRow(e.RowHandle) as LogEntry).Trigger;
				if (ts != null)
					ts.Paint(e.Graphics, e.Cache.GetSolidBrush(e.Appearance.ForeColor), e.Appearance.Font, e.Bounds);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Entries with a negative IdRule are gray; the others use the entry's own color.
		/// </summary>
		private void viewLog_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
		{
			LogEntry entry = viewLog.GetRow(e.RowHandle) as LogEntry;
			if (entry != null)
			{
				if (entry.IdRule < 0)
					e.Appearance.BackColor = Color.LightGray;
				else
					e.Appearance.BackColor = entry.Color;
			}
		}

		/// <summary>
		/// GetRowHandle maps the newest list index to its row handle, so focus follows the newest
		/// entry even though the log sorts by time descending.
		/// </summary>
		void viewLog_RowCountChanged(object sender, EventArgs e)
		{
			if (checkFocus.Checked)
				viewLog.FocusedRowHandle = viewLog.GetRowHandle((viewLog.DataSource as IList<LogEntry>).Count - 1);
		}

		/// <summary>
		/// Looks up the rule by Id in settings.Rules; no entry or no match sets a null selection,
		/// which clears the list selection.
		/// </summary>
		private void viewLog_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			RuleSettings selected = null;
			LogEntry entry = viewLog.GetRow(e.FocusedRowHandle) as LogEntry;
			if (entry != null)
				selected = settings.Rules.Find(r => r.Id == entry.IdRule);
			lbRules.SelectedItem = selected;
		}

		/// <summary>
		/// Only rows get a menu, and its single item empties the bound log list.
		/// </summary>
		private void viewLog_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
		{
			if (e.HitInfo.InRow)
			{
				DevExpress.XtraGrid.Menu.GridViewMenu menu = new DevExpress.XtraGrid.Menu.GridViewMenu(viewLog) as DevExpress.XtraGrid.Menu.GridViewMenu;
				menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(Resources.Clear, (s, args) =>
					{ (gridLog.DataSource as BindingList<LogEntry>).Clear(); },
					Resources.erase_16));
				e.Menu = menu;
			}
		}

		public void SetLogSource(BindingList<LogEntry> entries)
		{
			gridLog.DataSource = entries;
		}



		/// <summary>
		/// LeafCounter restarts at 1 on each paint, so the numbers drawn on the leaves start at 1
		/// like the grid's number column.
		/// </summary>
		private void pnlLayout_Paint(object sender, PaintEventArgs e)
		{
			int iLayout = comboLayout.SelectedIndex;

			paintArgs.Gfx = e.Graphics;
			paintArgs.LeafCounter = 1;
			if (iLayout >= 0 && iLayout < settings.Layouts.Count)
				settings.Layouts[iLayout].Paint(pnlLayout.ClientRectangle, paintArgs);
			paintArgs.Gfx = null;
		}


		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
				LoadLayouts();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			LoadLayouts();
		}

		/// <summary>
		/// Runs on the UI thread. Clearing the selection first lets the combo be rebuilt, and
		/// reselecting matches the rule's layout name against the new list again.
		/// </summary>
		void LoadLayouts()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(LoadLayouts));
				return;
			}

			int index = lbRules.SelectedIndex;
			lbRules.SelectedIndex = -1;
			comboLayout.Items.Clear();
			foreach (Layout l in settings.Layouts)
				comboLayout.Items.Add(l.Name);
			lbRules.SelectedIndex = index;
		}
	}
}
