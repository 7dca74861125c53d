// Stand-in for DevExpress.XtraEditors.Repository (the settings objects of the editors, shared by grids, trees and bar items) of DevExpress WinForms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Registrator;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The settings of an editor; an editor owns one, a grid column or bar item shares one to create editors.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private int updateCount;

        public RepositoryItem() { }

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event EventHandler PropertiesChanged;
        public event ConvertEditValueEventHandler FormatEditValue;
        public event ConvertEditValueEventHandler ParseEditValue;
        public event CustomDisplayTextEventHandler CustomDisplayText;
        public event EventHandler Click;
        public event KeyEventHandler KeyDown;
        public event EventHandler Validating;

        public virtual string EditorTypeName { get { return "BaseEdit"; } }
        public string Name { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Setting this or most other auto-properties in this stub changes nothing else. Only a few
        /// setters (the lookup DataSource, the spin limits) and changes to some item and button
        /// collections call OnPropertiesChanged. In DevExpress, changing a RepositoryItem property
        /// raises PropertiesChanged and updates the editors that use the item.
        /// </summary>
        public bool ReadOnly { get; set; }
        public bool Enabled { get; set; } = true;
        public bool AutoHeight { get; set; } = true;
        public string NullText { get; set; } = "";
        public BorderStyles BorderStyle { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public object NullValuePrompt { get; set; }
        public bool AllowFocused { get; set; } = true;
        public bool ExportMode { get; set; }
        /// <summary>
        /// The setter here ignores its value and the getter always reads Default, so a
        /// RepositoryItemCheckEdit inherits a GlyphAlignment that cannot be changed; in DevExpress,
        /// RepositoryItemCheckEdit keeps the alignment that is set.
        /// </summary>
        public virtual HorzAlignment GlyphAlignment { get { return HorzAlignment.Default; } set { } }
        public BaseEdit OwnerEdit { get; internal set; }
        public bool IsLoading { get { return updateCount > 0; } }

        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { if (updateCount > 0 && --updateCount == 0) OnPropertiesChanged(); }
        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }

        protected internal virtual void OnPropertiesChanged()
        {
            if (updateCount > 0) return;
            PropertiesChanged?.Invoke(this, EventArgs.Empty);
            OwnerEdit?.OnPropertiesChangedInternal();
        }

        public virtual void Assign(RepositoryItem item)
        {
            if (item == null) return;
            BeginUpdate();
            ReadOnly = item.ReadOnly; Enabled = item.Enabled; AutoHeight = item.AutoHeight; NullText = item.NullText; BorderStyle = item.BorderStyle;
            Appearance.Assign(item.Appearance);
            DisplayFormat.FormatType = item.DisplayFormat.FormatType; DisplayFormat.FormatString = item.DisplayFormat.FormatString;
            EditFormat.FormatType = item.EditFormat.FormatType; EditFormat.FormatString = item.EditFormat.FormatString;
            EditValueChanged = item.EditValueChanged; EditValueChanging = item.EditValueChanging;
            FormatEditValue = item.FormatEditValue; ParseEditValue = item.ParseEditValue; CustomDisplayText = item.CustomDisplayText;
            EndUpdate();
        }

        /// <summary>The painter of this kind of editor: the registered one, or a plain text painter.</summary>
        public virtual BaseEditPainter CreatePainter()
        {
            EditorClassInfo info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
            return info?.Painter ?? new TextEditPainter();
        }

        public virtual DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
        {
            EditorClassInfo info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
            if (info != null && info.ViewInfoType != null) return (DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo)Activator.CreateInstance(info.ViewInfoType, this);
            return new DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo(this);
        }

        /// <summary>A new editor with a copy of these settings (used by grid, tree and bar items).</summary>
        public virtual BaseEdit CreateEditor()
        {
            EditorClassInfo info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
            BaseEdit edit = info != null ? (BaseEdit)Activator.CreateInstance(info.EditorType) : CreateDefaultEditor();
            edit.Properties.Assign(this);
            return edit;
        }

        protected virtual BaseEdit CreateDefaultEditor() { return new TextEdit(); }

        public virtual string GetDisplayText(object editValue) { return GetDisplayText(DisplayFormat, editValue); }

        public virtual string GetDisplayText(FormatInfo format, object editValue)
        {
            string text = editValue == null || editValue is DBNull ? NullText : FormatDisplayText(format, editValue);
            if (CustomDisplayText != null)
            {
                CustomDisplayTextEventArgs args = new CustomDisplayTextEventArgs(editValue, text);
                CustomDisplayText(this, args);
                text = args.DisplayText;
            }
            return text;
        }

        protected virtual string FormatDisplayText(FormatInfo format, object editValue) { return format.GetDisplayText(editValue); }

        internal void RaiseEditValueChanged(object sender) { EditValueChanged?.Invoke(sender, EventArgs.Empty); }
        internal bool RaiseEditValueChanging(object sender, ChangingEventArgs e) { EditValueChanging?.Invoke(sender, e); return !e.Cancel; }
        internal object RaiseFormatEditValue(object sender, object value)
        {
            if (FormatEditValue == null) return value;
            ConvertEditValueEventArgs args = new ConvertEditValueEventArgs(value);
            FormatEditValue(sender, args);
            return args.Value;
        }
        internal object RaiseParseEditValue(object sender, object value)
        {
            if (ParseEditValue == null) return value;
            ConvertEditValueEventArgs args = new ConvertEditValueEventArgs(value);
            ParseEditValue(sender, args);
            return args.Value;
        }
        internal void RaiseClick(object sender) { Click?.Invoke(sender, EventArgs.Empty); }
        internal void RaiseKeyDown(object sender, KeyEventArgs e) { KeyDown?.Invoke(sender, e); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public override string EditorTypeName { get { return "TextEdit"; } }
        public MaskProperties Mask { get; } = new MaskProperties();
        public char PasswordChar { get; set; }
        public bool UseSystemPasswordChar { get; set; }
        public int MaxLength { get; set; }
        public CharacterCasing CharacterCasing { get; set; }
        public bool AllowNullInput { get; set; }
        public bool HideSelection { get; set; } = true;
        public bool AutoSelectAllInEditor { get; set; }
        public bool ValidateOnEnterKey { get; set; }
        public Padding Padding { get; set; }
        protected override BaseEdit CreateDefaultEditor() { return new TextEdit(); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemTextEdit source = item as RepositoryItemTextEdit;
            if (source == null) return;
            Mask.MaskType = source.Mask.MaskType; Mask.EditMask = source.Mask.EditMask; Mask.UseMaskAsDisplayFormat = source.Mask.UseMaskAsDisplayFormat;
            PasswordChar = source.PasswordChar; UseSystemPasswordChar = source.UseSystemPasswordChar; MaxLength = source.MaxLength; CharacterCasing = source.CharacterCasing;
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public override string EditorTypeName { get { return "MemoEdit"; } }
        public bool WordWrap { get; set; } = true;
        public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
        public bool AcceptsReturn { get; set; } = true;
        public bool AcceptsTab { get; set; }
        public int LinesCount { get; set; }
        protected override BaseEdit CreateDefaultEditor() { return new MemoEdit(); }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public override string EditorTypeName { get { return "ButtonEdit"; } }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get; set; }
        public BorderStyles ButtonsStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        protected override BaseEdit CreateDefaultEditor() { return new ButtonEdit(); }
        /// <summary>
        /// This raises ButtonPressed and then ButtonClick in one call. DevExpress raises
        /// ButtonPressed when a button is pressed and ButtonClick when it is clicked, as two
        /// separate events.
        /// </summary>
        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) { ButtonPressed?.Invoke(sender, e); ButtonClick?.Invoke(sender, e); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemButtonEdit source = item as RepositoryItemButtonEdit;
            if (source == null) return;
            TextEditStyle = source.TextEditStyle;
            ButtonClick = source.ButtonClick; ButtonPressed = source.ButtonPressed;
            Buttons.Clear();
            foreach (EditorButton button in source.Buttons)
                Buttons.Add(new EditorButton(button.Kind, button.Caption, button.Width, button.Enabled, button.Visible, button.IsLeft, button.ImageLocation, button.Image) { Tag = button.Tag, ToolTip = button.ToolTip, SuperTip = button.SuperTip });
        }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public event CloseUpEventHandler CloseUp;
        public event EventHandler Popup;
        public event CancelEventHandler QueryPopUp;
        public event CancelEventHandler QueryCloseUp;
        public event EventHandler Closed;
        public bool ShowPopupShadow { get; set; }
        public bool ShowDropDown { get; set; } = true;
        public Size PopupFormSize { get; set; }
        public Size PopupFormMinSize { get; set; }
        public bool CloseOnOuterMouseClick { get; set; } = true;
        public bool ImmediatePopup { get; set; }
        internal void RaiseCloseUp(object sender, CloseUpEventArgs e) { CloseUp?.Invoke(sender, e); }
        internal void RaisePopup(object sender) { Popup?.Invoke(sender, EventArgs.Empty); }
        internal bool RaiseQueryPopUp(object sender) { CancelEventArgs e = new CancelEventArgs(); QueryPopUp?.Invoke(sender, e); return !e.Cancel; }
        internal bool RaiseQueryCloseUp(object sender) { CancelEventArgs e = new CancelEventArgs(); QueryCloseUp?.Invoke(sender, e); return !e.Cancel; }
        internal void RaiseClosed(object sender) { Closed?.Invoke(sender, EventArgs.Empty); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemPopupBase source = item as RepositoryItemPopupBase;
            if (source == null) return;
            CloseUp = source.CloseUp; Popup = source.Popup; QueryPopUp = source.QueryPopUp; QueryCloseUp = source.QueryCloseUp; Closed = source.Closed;
        }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public RepositoryItemComboBox() { Items.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public override string EditorTypeName { get { return "ComboBoxEdit"; } }
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public int DropDownRows { get; set; } = 7;
        public bool Sorted { get; set; }
        public bool CycleOnDblClick { get; set; } = true;
        public bool UseCtrlScroll { get; set; }
        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;
        internal void RaiseSelectedIndexChanged(object sender) { SelectedIndexChanged?.Invoke(sender, EventArgs.Empty); SelectedValueChanged?.Invoke(sender, EventArgs.Empty); }
        protected override BaseEdit CreateDefaultEditor() { return new ComboBoxEdit(); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemComboBox source = item as RepositoryItemComboBox;
            if (source == null) return;
            Items.Clear(); Items.AddRange(source.Items);
            SelectedIndexChanged = source.SelectedIndexChanged; SelectedValueChanged = source.SelectedValueChanged;
        }
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupBase
    {
        public override string EditorTypeName { get { return "CheckedComboBoxEdit"; } }
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public object DataSource { get; set; }
        public string DisplayMember { get; set; } = "";
        public string ValueMember { get; set; } = "";
        public char SeparatorChar { get; set; } = ',';
        public bool SelectAllItemVisible { get; set; } = true;
        protected override BaseEdit CreateDefaultEditor() { return new CheckedComboBoxEdit(); }

        /// <summary>The display texts of the rows whose values the value lists ("0, 2" shows "Camera 1, Camera 3").</summary>
        protected override string FormatDisplayText(FormatInfo format, object editValue)
        {
            IEnumerable rows = (DataSource as IListSource)?.GetList() ?? DataSource as IEnumerable;
            if (rows == null) return base.FormatDisplayText(format, editValue);
            List<string> values = new List<string>(), texts = new List<string>();
            foreach (string value in Convert.ToString(editValue).Split(SeparatorChar)) values.Add(value.Trim());
            foreach (object row in rows) if (values.Contains(Convert.ToString(RepositoryItemLookUpEditBase.GetMember(row, ValueMember)))) texts.Add(Convert.ToString(RepositoryItemLookUpEditBase.GetMember(row, DisplayMember)));
            return string.Join(SeparatorChar + " ", texts);
        }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemCheckedComboBoxEdit source = item as RepositoryItemCheckedComboBoxEdit;
            if (source == null) return;
            Items.Clear(); Items.AddRange(source.Items);
            DataSource = source.DataSource; DisplayMember = source.DisplayMember; ValueMember = source.ValueMember; SeparatorChar = source.SeparatorChar;
        }
    }

    public class RepositoryItemLookUpEditBase : RepositoryItemPopupBase
    {
        private object dataSource;
        public object DataSource { get { return dataSource; } set { dataSource = value; OnPropertiesChanged(); } }
        public string DisplayMember { get; set; } = "";
        public string ValueMember { get; set; } = "";
        public bool ShowFooter { get; set; } = true;
        public bool ShowHeader { get; set; } = true;
        public bool ShowLines { get; set; } = true;
        public int DropDownRows { get; set; } = 7;
        public int PopupWidth { get; set; }
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public event EventHandler<ProcessNewValueEventArgs> ProcessNewValue;

        /// <summary>The rows of the data source as a list.</summary>
        internal IList GetRows()
        {
            object source = dataSource;
            IListSource listSource = source as IListSource;
            if (listSource != null) source = listSource.GetList();
            IList list = source as IList;
            if (list != null) return list;
            ArrayList rows = new ArrayList();
            IEnumerable enumerable = source as IEnumerable;
            if (enumerable != null) foreach (object row in enumerable) rows.Add(row);
            return rows;
        }

        internal static object GetMember(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member)) return row;
            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(member, true);
            return property != null ? property.GetValue(row) : null;
        }

        public object GetValueByKeyValue(object keyValue) { return GetDataSourceRowByKeyValue(keyValue); }

        public object GetDataSourceRowByKeyValue(object keyValue)
        {
            // a key given as text finds the row whose value reads as that text ("True" finds true)
            foreach (object row in GetRows()) if (Equals(GetMember(row, ValueMember), keyValue) || keyValue is string && Equals(Convert.ToString(GetMember(row, ValueMember)), keyValue)) return row;
            return null;
        }

        public object GetKeyValueByDisplayText(string displayText)
        {
            foreach (object row in GetRows()) if (Equals(Convert.ToString(GetMember(row, DisplayMember)), displayText)) return GetMember(row, ValueMember);
            return null;
        }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            object row = GetDataSourceRowByKeyValue(editValue);
            return row == null ? base.GetDisplayText(format, editValue == null ? null : (object)null) : Convert.ToString(GetMember(row, DisplayMember));
        }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemLookUpEditBase source = item as RepositoryItemLookUpEditBase;
            if (source == null) return;
            DisplayMember = source.DisplayMember; ValueMember = source.ValueMember; DataSource = source.DataSource;
        }
    }

    public class ProcessNewValueEventArgs : EventArgs
    {
        public ProcessNewValueEventArgs(object displayValue) { DisplayValue = displayValue; }
        public object DisplayValue { get; set; }
        public bool Handled { get; set; }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
    {
        public override string EditorTypeName { get { return "LookUpEdit"; } }
        public DevExpress.XtraEditors.Controls.BestFitMode BestFitMode { get; set; }
        public DevExpress.XtraEditors.Controls.SearchMode SearchMode { get; set; }
        protected override BaseEdit CreateDefaultEditor() { return new LookUpEdit(); }
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        public override string EditorTypeName { get { return "DateEdit"; } }
        public DateTime MinValue { get; set; } = DateTime.MinValue;
        public DateTime MaxValue { get; set; } = DateTime.MaxValue;
        public DevExpress.Utils.DefaultBoolean ShowToday { get; set; }
        public bool ShowClear { get; set; } = true;
        public DevExpress.XtraEditors.Repository.VistaCalendarViewStyle VistaCalendarViewStyle { get; set; }
        public DevExpress.Utils.DefaultBoolean CalendarTimeEditing { get; set; }
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();
        /// <summary>The edit mask ("G": date and time, "D": date).</summary>
        public string EditMask { get { return Mask.EditMask; } set { Mask.EditMask = value; } }
        public DevExpress.XtraEditors.Controls.ICalendarCellStyleProvider CellStyleProvider { get; set; }
        public DevExpress.Utils.DefaultBoolean VistaDisplayMode { get; set; }
        public DevExpress.Utils.DefaultBoolean VistaEditTime { get; set; }
        public RepositoryItemTextEdit VistaTimeProperties { get; } = new RepositoryItemTextEdit();
        public DevExpress.XtraEditors.Repository.CalendarView CalendarView { get; set; }
        public event EventHandler<DevExpress.XtraEditors.Calendar.CustomDrawDayNumberCellEventArgs> DrawItem;
        protected override BaseEdit CreateDefaultEditor() { return new DateEdit(); }
    }

    public enum VistaCalendarViewStyle { Default, MonthView, YearView, YearsGroupView, CenturyView, All }
    public enum CalendarView { Default, Classic, Vista, TouchUI }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public override string EditorTypeName { get { return "PopupContainerEdit"; } }
        public PopupContainerControl PopupControl { get; set; }
        public bool ShowPopupCloseButton { get; set; } = true;
        public bool PopupSizeable { get; set; } = true;
        public bool CloseOnLostFocus { get; set; } = true;
        public event QueryResultValueEventHandler QueryResultValue;
        public event QueryDisplayTextEventHandler QueryDisplayText;
        internal object RaiseQueryResultValue(object sender, object value)
        {
            QueryResultValueEventArgs args = new QueryResultValueEventArgs(value);
            QueryResultValue?.Invoke(sender, args);
            return args.Value;
        }
        internal string RaiseQueryDisplayText(object sender, object value, string text)
        {
            if (QueryDisplayText == null) return text;
            QueryDisplayTextEventArgs args = new QueryDisplayTextEventArgs(value, text);
            QueryDisplayText(sender, args);
            return args.DisplayText;
        }
        protected override BaseEdit CreateDefaultEditor() { return new PopupContainerEdit(); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemPopupContainerEdit source = item as RepositoryItemPopupContainerEdit;
            if (source == null) return;
            PopupControl = source.PopupControl; QueryResultValue = source.QueryResultValue; QueryDisplayText = source.QueryDisplayText;
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public override string EditorTypeName { get { return "SpinEdit"; } }
        private decimal minValue, maxValue;
        /// <summary>The editor takes a new limit at once (as its value is set by bindings in between).</summary>
        public decimal MinValue { get { return minValue; } set { minValue = value; OnPropertiesChanged(); } }
        public decimal MaxValue { get { return maxValue; } set { maxValue = value; OnPropertiesChanged(); } }
        public decimal Increment { get; set; } = 1m;
        public bool IsFloatValue { get; set; } = true;
        public bool AllowMouseWheel { get; set; } = true;
        public SpinStyles SpinStyle { get; set; }
        protected override BaseEdit CreateDefaultEditor() { return new SpinEdit(); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemSpinEdit source = item as RepositoryItemSpinEdit;
            if (source == null) return;
            MinValue = source.MinValue; MaxValue = source.MaxValue; Increment = source.Increment; IsFloatValue = source.IsFloatValue;
        }
    }

    public enum SpinStyles { Vertical, Horizontal }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public override string EditorTypeName { get { return "CheckEdit"; } }
        public string Caption { get; set; } = "";
        public bool AllowGrayed { get; set; }
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
        public object ValueGrayed { get; set; }
        public CheckStyles CheckStyle { get; set; }
        public int RadioGroupIndex { get; set; } = -1;
        public bool FullFocusRect { get; set; }
        public bool HotTrackWhenReadOnly { get; set; } = true;
        public event EventHandler CheckedChanged;
        internal void RaiseCheckedChanged(object sender) { CheckedChanged?.Invoke(sender, EventArgs.Empty); }
        protected override BaseEdit CreateDefaultEditor() { return new CheckEdit(); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemCheckEdit source = item as RepositoryItemCheckEdit;
            if (source == null) return;
            Caption = source.Caption; ValueChecked = source.ValueChecked; ValueUnchecked = source.ValueUnchecked; CheckedChanged = source.CheckedChanged;
        }
    }

    public class RepositoryItemToggleSwitch : RepositoryItemCheckEdit
    {
        public RepositoryItemToggleSwitch() { AutoWidth = false; }
        public override string EditorTypeName { get { return "ToggleSwitch"; } }
        public string OnText { get; set; } = "On";
        public string OffText { get; set; } = "Off";
        public bool ShowText { get; set; } = true;
        public bool AutoWidth { get; set; }
        public event EventHandler Toggled;
        internal void RaiseToggled(object sender) { Toggled?.Invoke(sender, EventArgs.Empty); }
        protected override BaseEdit CreateDefaultEditor() { return new ToggleSwitch(); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemToggleSwitch source = item as RepositoryItemToggleSwitch;
            if (source == null) return;
            OnText = source.OnText; OffText = source.OffText; ShowText = source.ShowText; Toggled = source.Toggled;
        }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RepositoryItemRadioGroup() { Items.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public override string EditorTypeName { get { return "RadioGroup"; } }
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public int Columns { get; set; }
        public RadioGroupItemsLayout ItemsLayout { get; set; }
        public bool EnableFocusRect { get; set; }
        public event EventHandler SelectedIndexChanged;
        internal void RaiseSelectedIndexChanged(object sender) { SelectedIndexChanged?.Invoke(sender, EventArgs.Empty); }
        protected override BaseEdit CreateDefaultEditor() { return new RadioGroup(); }
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        public override string EditorTypeName { get { return "TrackBarControl"; } }
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 10;
        public int SmallChange { get; set; } = 1;
        public int LargeChange { get; set; } = 5;
        public int TickFrequency { get; set; } = 1;
        public TickStyle TickStyle { get; set; } = TickStyle.BottomRight;
        public Orientation Orientation { get; set; }
        public bool ShowValueToolTip { get; set; }
        public bool ShowLabels { get; set; }
        public bool HighlightSelectedRange { get; set; }
        public virtual AppearanceObject LabelAppearance { get { return labelAppearance; } }
        private readonly AppearanceObject labelAppearance = new AppearanceObject();
        public TrackBarLabelCollection Labels { get; } = new TrackBarLabelCollection();
        public DevExpress.XtraEditors.Controls.EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo() { return new DevExpress.XtraEditors.ViewInfo.TrackBarViewInfo(this); }
        public event EventHandler<TrackBarValueToolTipEventArgs> BeforeShowValueToolTip;
        internal string RaiseBeforeShowValueToolTip(object sender, int value)
        {
            if (BeforeShowValueToolTip == null) return value.ToString();
            TrackBarValueToolTipEventArgs args = new TrackBarValueToolTipEventArgs(value);
            BeforeShowValueToolTip(sender, args);
            return args.ShowArgs.ToolTip;
        }
        protected override BaseEdit CreateDefaultEditor() { return new TrackBarControl(); }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemTrackBar source = item as RepositoryItemTrackBar;
            if (source == null) return;
            Minimum = source.Minimum; Maximum = source.Maximum; SmallChange = source.SmallChange; LargeChange = source.LargeChange;
            TickFrequency = source.TickFrequency; TickStyle = source.TickStyle; ShowValueToolTip = source.ShowValueToolTip; BeforeShowValueToolTip = source.BeforeShowValueToolTip;
        }
    }

    public class TrackBarLabel
    {
        public TrackBarLabel() { }
        public TrackBarLabel(string label, int value) { Label = label; Value = value; }
        public TrackBarLabel(string label, int value, bool visible) : this(label, value) { Visible = visible; }
        public string Label { get; set; }
        public int Value { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class TrackBarLabelCollection : CollectionBase
    {
        public TrackBarLabel this[int index] { get { return (TrackBarLabel)List[index]; } }
        public int Add(TrackBarLabel label) { return List.Add(label); }
        public void AddRange(TrackBarLabel[] labels) { foreach (TrackBarLabel label in labels) List.Add(label); }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public override string EditorTypeName { get { return "ProgressBarControl"; } }
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
        public int Step { get; set; } = 10;
        public bool ShowTitle { get; set; }
        public bool PercentView { get; set; } = true;
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
        public override string EditorTypeName { get { return "MarqueeProgressBarControl"; } }
        public int MarqueeAnimationSpeed { get; set; } = 100;
        public bool ShowTitle { get; set; }
        public bool Stopped { get; set; }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public override string EditorTypeName { get { return "PictureEdit"; } }
        public PictureSizeMode SizeMode { get; set; }
        public bool ShowMenu { get; set; } = true;
    }

    public class RepositoryItemCollection : CollectionBase
    {
        public RepositoryItem this[int index] { get { return (RepositoryItem)List[index]; } }
        public int Add(RepositoryItem item) { return List.Add(item); }
        public void AddRange(RepositoryItem[] items) { foreach (RepositoryItem item in items) List.Add(item); }
        public bool Contains(RepositoryItem item) { return List.Contains(item); }
        public void Remove(RepositoryItem item) { List.Remove(item); }
    }

    public class PersistentRepository : Component
    {
        public PersistentRepository() { }
        public PersistentRepository(IContainer container) { container?.Add(this); }
        public RepositoryItemCollection Items { get; } = new RepositoryItemCollection();
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BestFitMode { None, BestFit, BestFitResizePopup }
    public enum SearchMode { OnlyInPopup, AutoComplete, AutoFilter, AutoSearch }
}

namespace DevExpress.XtraEditors.Calendar
{
    public class CustomDrawDayNumberCellEventArgs : EventArgs
    {
        public CustomDrawDayNumberCellEventArgs(Graphics graphics, Rectangle bounds, DateTime date) { Graphics = graphics; Bounds = bounds; Date = date; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public DateTime Date { get; }
        public bool Handled { get; set; }
        public bool Selected { get; set; }
        public bool Inactive { get; set; }
        public AppearanceObject Style { get; } = new AppearanceObject();
        public DevExpress.Utils.Drawing.ObjectState State { get; set; }
    }
}
