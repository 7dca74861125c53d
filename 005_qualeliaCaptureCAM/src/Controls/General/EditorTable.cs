using System;
using System.Collections;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace qualelia.CaptureCAM.Controls.General
{
    /// <summary>
    /// The layout of the plain settings pages and dialogs: one row per setting, a caption on the
    /// left and an editor bound to a property of the view model on the right.
    /// </summary>
    public class EditorTable : TableLayoutPanel
    {
        public EditorTable()
        {
            ColumnCount = 2;
            ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Dock = DockStyle.Fill;
            AutoScroll = true;
            // An empty last row takes the height the rows leave.
            RowCount = 1;
            RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        }

        /// <summary>
        /// Checks the editors' bindings once the table is created: a page holding a grid gets its own binding
        /// context as it is created, and then Mono doesn't check the bindings of the editors added before.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            OnBindingContextChanged(EventArgs.Empty);
        }

        public T AddRow<T>(string caption, T control) where T : Control
        {
            int row = RowCount++ - 1;
            RowStyles.Insert(row, new RowStyle(SizeType.AutoSize));
            if (caption != null)
                Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            control.Dock = DockStyle.Fill;
            Controls.Add(control, caption != null ? 1 : 0, row);
            if (caption == null)
                SetColumnSpan(control, 2);
            return control;
        }

        public TextEdit AddText(string caption, object source, string property)
        {
            TextEdit edit = AddRow(caption, new TextEdit());
            edit.DataBindings.Add("EditValue", source, property, true, DataSourceUpdateMode.OnPropertyChanged);
            return edit;
        }

        public TextEdit AddPassword(string caption, object source, string property)
        {
            TextEdit edit = AddText(caption, source, property);
            edit.Properties.PasswordChar = '*';
            return edit;
        }

        public SpinEdit AddSpin(string caption, object source, string property, decimal min, decimal max)
        {
            SpinEdit edit = AddRow(caption, new SpinEdit());
            edit.Properties.MinValue = min;
            edit.Properties.MaxValue = max;
            edit.DataBindings.Add("Value", source, property, true, DataSourceUpdateMode.OnPropertyChanged);
            return edit;
        }

        public CheckEdit AddCheck(string caption, object source, string property)
        {
            CheckEdit edit = AddRow(caption, new CheckEdit());
            edit.DataBindings.Add("Checked", source, property, true, DataSourceUpdateMode.OnPropertyChanged);
            return edit;
        }

        public ComboBoxEdit AddChoice(string caption, object source, string property, IEnumerable items)
        {
            ComboBoxEdit edit = AddRow(caption, new ComboBoxEdit());
            edit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            if (items != null)
                foreach (object item in items)
                    edit.Properties.Items.Add(item);
            edit.DataBindings.Add("EditValue", source, property, true, DataSourceUpdateMode.OnPropertyChanged);
            return edit;
        }

        /// <summary>A value that is only shown.</summary>
        public LabelControl AddInfo(string caption, object source, string property)
        {
            LabelControl label = AddRow(caption, new LabelControl());
            label.Dock = DockStyle.None; // sized to its text
            label.Anchor = AnchorStyles.Left;
            label.DataBindings.Add("Text", source, property, true, DataSourceUpdateMode.Never);
            return label;
        }

        public DataGridView AddGrid(string caption, object dataSource)
        {
            DataGridView grid = AddRow(caption, new DataGridView { AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, Height = 200, AllowUserToAddRows = false, AllowUserToDeleteRows = false });
            grid.DataSource = dataSource;
            return grid;
        }

        public SimpleButton AddButton(string caption, EventHandler click)
        {
            SimpleButton button = AddRow(null, new SimpleButton { Text = caption, AutoSize = true });
            button.Dock = DockStyle.None;
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Adds the OK and Cancel buttons of a dialog; OK closes it only when accept (if given)
        /// returns true.
        /// </summary>
        public void AddDialogButtons(Form form, Func<bool> accept)
        {
            FlowLayoutPanel buttons = AddRow(null, new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true });
            SimpleButton btnCancel = new SimpleButton { Text = Properties.Resources.DialogForm_Cancel_Default, DialogResult = DialogResult.Cancel, AutoSize = true };
            SimpleButton btnOk = new SimpleButton { Text = Properties.Resources.DialogForm_OK_Default, AutoSize = true };
            btnOk.Click += (s, e) =>
            {
                if (accept == null || accept())
                {
                    form.DialogResult = DialogResult.OK;
                    form.Close();
                }
            };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOk);
            form.AcceptButton = btnOk;
            form.CancelButton = btnCancel;
        }

        /// <summary>Binds ReadOnly of every editor in the table to the given property.</summary>
        public void BindReadOnly(object source, string property)
        {
            foreach (Control control in Controls)
            {
                BaseEdit edit = control as BaseEdit;
                if (edit != null)
                    edit.DataBindings.Add("ReadOnly", source, property, false, DataSourceUpdateMode.Never);
            }
        }
    }
}
