// Stand-in for DevExpress.XtraVerticalGrid (property grid with editor rows), DevExpress.XtraCharts (swift plot chart),
// DevExpress.XtraGauges (circular gauge), DevExpress.XtraEditors.DXErrorProvider and DevExpress.XtraPrinting of DevExpress WinForms:
// drawn simply with System.Drawing on WinForms controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ScrollVisibility { Auto, Never, Always }
}

namespace DevExpress.XtraVerticalGrid
{
    public enum PropertySort { NoSort, Alphabetical, Categorized, CategorizedAlphabetical }

    /// <summary>
    /// Editable, like RowEdit, has no effect here: values are drawn as text and can't be edited,
    /// unlike the DevExpress grid, which opens an editor in the cell.
    /// </summary>
    public class VGridOptionsBehavior { public bool Editable { get; set; } = true; public PropertySort PropertySort { get; set; } public bool ResizeRowHeaders { get; set; } = true; }
    public class VGridOptionsView { public bool ShowRootCategories { get; set; } = true; public bool ShowButtons { get; set; } = true; public bool ShowFocusedFrame { get; set; } = true; public bool ShowHorzLines { get; set; } = true; public bool ShowVertLines { get; set; } = true; }
    public class VGridOptionsSelectionAndFocus { public bool EnableAppearanceFocusedRow { get; set; } = true; }

    /// <summary>A two-column grid of the rows: caption and value of the selected object's property.</summary>
    public class PropertyGridControl : Control, ISupportInitialize
    {
        private object selectedObject;
        public PropertyGridControl() { Rows = new DevExpress.XtraVerticalGrid.Rows.VGridRows(this); SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true); }
        public event DevExpress.XtraVerticalGrid.Events.CustomDrawRowValueCellEventHandler CustomDrawRowValueCell;
        public DevExpress.XtraVerticalGrid.Rows.VGridRows Rows { get; }
        public object SelectedObject { get { return selectedObject; } set { selectedObject = value; Invalidate(); } }
        public VGridOptionsView OptionsView { get; } = new VGridOptionsView();
        public VGridOptionsBehavior OptionsBehavior { get; } = new VGridOptionsBehavior();
        public VGridOptionsSelectionAndFocus OptionsSelectionAndFocus { get; } = new VGridOptionsSelectionAndFocus();
        public int RecordWidth { get; set; } = 100;
        public int RowHeaderWidth { get; set; } = 100;
        public bool AutoGenerateRows { get; set; } = true;
        public DevExpress.XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraEditors.Repository.RepositoryItemCollection();
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public void BeginInit() { }
        public void EndInit() { Invalidate(); }
        /// <summary>
        /// Empty here, and AutoGenerateRows is only kept: rows appear only when added to Rows,
        /// whereas DevExpress builds them from the selected object's properties.
        /// </summary>
        public void RetrieveFields() { }
        public void UpdateRows() { Invalidate(); }

        private int RowHeight { get { return Font.Height + 6; } }

        /// <summary>Where the visible rows are drawn (one below the other).</summary>
        public DevExpress.XtraVerticalGrid.ViewInfo.BaseViewInfo ViewInfo
        {
            get
            {
                // Computed anew on each read. Every visible top-level row gets the same height,
                // Font.Height + 6, whatever its Height setting, and child rows are left out.
                DevExpress.XtraVerticalGrid.ViewInfo.BaseViewInfo info = new DevExpress.XtraVerticalGrid.ViewInfo.BaseViewInfo();
                int y = 0;
                foreach (DevExpress.XtraVerticalGrid.Rows.BaseRow row in Rows)
                {
                    if (!row.Visible) continue;
                    info.RowsViewInfo.Add(new DevExpress.XtraVerticalGrid.ViewInfo.BaseRowViewInfo(row, new Rectangle(0, y, Width, RowHeight)));
                    y += RowHeight;
                }
                return info;
            }
        }

        /// <summary>Widens the row headers to their longest caption.</summary>
        public void BestFit()
        {
            int width = 0;
            foreach (DevExpress.XtraVerticalGrid.Rows.BaseRow row in Rows) if (row.Visible) width = Math.Max(width, TextRenderer.MeasureText(row.Properties.Caption ?? "", Font).Width + 8);
            if (width > 0) RowHeaderWidth = width;
            Invalidate();
        }

        private object GetValue(DevExpress.XtraVerticalGrid.Rows.BaseRow row)
        {
            if (selectedObject == null || string.IsNullOrEmpty(row.Properties.FieldName)) return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(selectedObject).Find(row.Properties.FieldName, true);
            return property?.GetValue(selectedObject);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = 0, height = RowHeight;
            int header = Math.Min(RowHeaderWidth, Width / 2);
            // Only top-level rows are drawn, and category rows look like editor rows; DevExpress
            // draws each category as a header with its ChildRows beneath it.
            foreach (DevExpress.XtraVerticalGrid.Rows.BaseRow row in Rows)
            {
                if (!row.Visible) continue;
                Rectangle caption = new Rectangle(0, y, header, height), valueRect = new Rectangle(header, y, Width - header, height);
                e.Graphics.FillRectangle(SystemBrushes.Control, caption);
                TextRenderer.DrawText(e.Graphics, row.Properties.Caption, Font, Rectangle.Inflate(caption, -3, 0), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                object value = GetValue(row);
                string text = row.Properties.Format.GetDisplayText(value);
                AppearanceObject appearance = new AppearanceObject();
                DevExpress.XtraVerticalGrid.Events.CustomDrawRowValueCellEventArgs args = new DevExpress.XtraVerticalGrid.Events.CustomDrawRowValueCellEventArgs(new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics), valueRect, appearance, row, value, text);
                CustomDrawRowValueCell?.Invoke(this, args);
                // Only the ForeColor a handler sets on the appearance is used; its back color and
                // font, which DevExpress applies, are ignored here.
                if (!args.Handled) TextRenderer.DrawText(e.Graphics, args.CellText, Font, Rectangle.Inflate(valueRect, -3, 0), appearance.ForeColor.IsEmpty ? ForeColor : appearance.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                e.Graphics.DrawLine(SystemPens.ControlLight, 0, y + height - 1, Width, y + height - 1);
                y += height;
            }
        }
    }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    public enum FixedStyle { None, Top, Bottom }

    public class RowProperties
    {
        public string Caption { get; set; } = "";
        public string FieldName { get; set; } = "";
        public bool? ReadOnly { get; set; }
        public DevExpress.XtraEditors.Repository.RepositoryItem RowEdit { get; set; }
        public FormatInfo Format { get; } = new FormatInfo();
        public string ToolTip { get; set; }
        public Padding Padding { get; set; }
    }

    public class BaseRow : Component
    {
        public BaseRow() { ChildRows = new VGridRows(null); }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public bool Expanded { get; set; } = true;
        public int Height { get; set; } = -1;
        public FixedStyle Fixed { get; set; }
        public FixedStyle InternalFixed { get { return Fixed; } set { Fixed = value; } }
        public RowProperties Properties { get; } = new RowProperties();
        public VGridRows ChildRows { get; }
        public object Tag { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool IsChildRowsLoaded { get; set; } = true;
    }

    public class EditorRow : BaseRow { }
    public class PGridEditorRow : EditorRow { }
    public class CategoryRow : BaseRow { }

    public class VGridRows : CollectionBase, IEnumerable<BaseRow>
    {
        private readonly Control owner;
        internal VGridRows(Control owner) { this.owner = owner; }
        public BaseRow this[int index] { get { return (BaseRow)List[index]; } }
        public BaseRow this[string name] { get { foreach (BaseRow row in List) if (row.Name == name) return row; return null; } }
        public int Add(BaseRow row) { return List.Add(row); }
        public void AddRange(BaseRow[] rows) { foreach (BaseRow row in rows) List.Add(row); }
        public void Remove(BaseRow row) { List.Remove(row); }
        /// <summary>
        /// Only insertions repaint the owner. Removing a row does not, and child row collections
        /// have no owner, so their changes never repaint, unlike in DevExpress.
        /// </summary>
        protected override void OnInsertComplete(int index, object value) { owner?.Invalidate(); }
        IEnumerator<BaseRow> IEnumerable<BaseRow>.GetEnumerator() { foreach (BaseRow row in List) yield return row; }
    }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public class CustomDrawRowValueCellEventArgs : EventArgs
    {
        public CustomDrawRowValueCellEventArgs(DevExpress.Utils.Drawing.GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, DevExpress.XtraVerticalGrid.Rows.BaseRow row, object value, string text)
        { Cache = cache; Bounds = bounds; Appearance = appearance; Row = row; CellValue = value; CellText = text; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public DevExpress.XtraVerticalGrid.Rows.BaseRow Row { get; }
        public object CellValue { get; }
        public string CellText { get; set; }
        public int RecordIndex { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawRowValueCellEventHandler(object sender, CustomDrawRowValueCellEventArgs e);
}


namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2 }

    public class ErrorInfo { public string ErrorText { get; set; } public ErrorType ErrorType { get; set; } }

    public interface IDXDataErrorInfo
    {
        void GetPropertyError(string propertyName, ErrorInfo info);
        void GetError(ErrorInfo info);
    }

    /// <summary>Shows error icons beside controls (a WinForms ErrorProvider).</summary>
    public class DXErrorProvider : Component, ISupportInitialize
    {
        private readonly ErrorProvider provider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
        private readonly Dictionary<Control, string> errors = new Dictionary<Control, string>();
        public DXErrorProvider() { }
        public DXErrorProvider(IContainer container) { container?.Add(this); }
        public void BeginInit() { }
        public void EndInit() { }
        public ContainerControl ContainerControl { get { return provider.ContainerControl; } set { provider.ContainerControl = value; } }
        private object dataSource;
        /// <summary>An IDXDataErrorInfo source: its errors show beside the controls bound to it (refreshed after each change).</summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource is INotifyPropertyChanged old) old.PropertyChanged -= OnSourceChanged;
                dataSource = value;
                if (value is INotifyPropertyChanged changed) changed.PropertyChanged += OnSourceChanged;
            }
        }
        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ContainerControl != null && ContainerControl.IsHandleCreated) ContainerControl.BeginInvoke((Action)UpdateBinding);
        }
        public string DataMember { get; set; }
        public bool HasErrors { get { return errors.Values.Any(e => !string.IsNullOrEmpty(e)); } }
        public void SetError(Control control, string errorText) { SetError(control, errorText, ErrorType.Default); }
        /// <summary>
        /// errorType is ignored: every error shows the WinForms provider's one icon, where
        /// DevExpress picks an icon by type.
        /// </summary>
        public void SetError(Control control, string errorText, ErrorType errorType) { errors[control] = errorText; provider.SetError(control, errorText ?? ""); }
        public string GetError(Control control) { string text; return errors.TryGetValue(control, out text) ? text : ""; }
        public void SetIconAlignment(Control control, ErrorIconAlignment alignment) { provider.SetIconAlignment(control, alignment); }
        public void ClearErrors() { foreach (Control control in errors.Keys.ToList()) provider.SetError(control, ""); errors.Clear(); }
        /// <summary>
        /// DataMember is ignored here: only bindings to this very source object are checked, while
        /// DevExpress resolves the source through DataMember.
        /// </summary>
        public void UpdateBinding()
        {
            var source = dataSource as IDXDataErrorInfo;
            if (source == null || ContainerControl == null) return;
            var controls = new Stack<Control>(new Control[] { ContainerControl });
            while (controls.Count > 0)
            {
                Control control = controls.Pop();
                foreach (Control child in control.Controls) controls.Push(child);
                foreach (Binding binding in control.DataBindings)
                    if (binding.DataSource == dataSource && binding.DataSourceUpdateMode != DataSourceUpdateMode.Never)
                    {
                        var info = new ErrorInfo();
                        source.GetPropertyError(binding.BindingMemberInfo.BindingField, info);
                        SetError(control, info.ErrorText, info.ErrorType);
                    }
            }
        }
        protected override void Dispose(bool disposing) { if (disposing) { DataSource = null; provider.Dispose(); } base.Dispose(disposing); }
    }
}

namespace DevExpress.XtraPrinting
{
    public interface IPrintable { }
    public class PrintingSystem : Component { }
}

namespace DevExpress.Export { public enum ExportType { Default, DataAware, WYSIWYG } }
namespace DevExpress.XtraPrinting
{
    public enum TextExportMode { Value, Text }
    public class CsvExportOptionsEx
    {
        public CsvExportOptionsEx() { }
        public DevExpress.Export.ExportType ExportType { get; set; }
        public string Separator { get; set; } = ",";
        public System.Text.Encoding Encoding { get; set; } = System.Text.Encoding.UTF8;
        public bool SkipEmptyRows { get; set; } = true;
        public bool SkipEmptyColumns { get; set; } = true;
        /// <summary>Kept: cells are written as their display text.</summary>
        public TextExportMode TextExportMode { get; set; }
    }
    public class CsvExportOptions : CsvExportOptionsEx { }
}

namespace DevExpress.XtraCharts
{
    public enum ScaleType { Auto, Qualitative, Numerical, DateTime }
    public enum LegendDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }
    public enum LegendAlignmentHorizontal { Left, LeftOutside, Center, Right, RightOutside }
    public enum LegendAlignmentVertical { Top, TopOutside, Center, Bottom, BottomOutside }

    public class SeriesPoint
    {
        public SeriesPoint() { }
        public SeriesPoint(object argument, params double[] values) { Argument = argument; Values = values; }
        public object Argument { get; set; }
        public double[] Values { get; set; }
        public DateTime DateTimeArgument { get { return Argument is DateTime ? (DateTime)Argument : DateTime.MinValue; } }
        public double NumericalArgument { get { try { return Argument is DateTime ? ((DateTime)Argument).ToOADate() : Convert.ToDouble(Argument); } catch (InvalidCastException) { return 0; } } }
    }

    public class SeriesPointCollection : List<SeriesPoint>
    {
        /// <summary>
        /// BeginUpdate does nothing, so each Add or Clear repaints at once. Chart is set only
        /// through ChartControl.SeriesSerializable, so points of a series added with Series.Add
        /// repaint nothing until the chart is drawn again, unlike DevExpress, which tracks every
        /// series of the chart.
        /// </summary>
        internal ChartControl Chart;
        public new void Add(SeriesPoint point) { base.Add(point); Chart?.Invalidate(); }
        public new void AddRange(IEnumerable<SeriesPoint> points) { base.AddRange(points); Chart?.Invalidate(); }
        public new void Clear() { base.Clear(); Chart?.Invalidate(); }
        public new void RemoveAt(int index) { base.RemoveAt(index); Chart?.Invalidate(); }
        public new void RemoveRange(int index, int count) { base.RemoveRange(index, count); Chart?.Invalidate(); }
        public void BeginUpdate() { }
        public void EndUpdate() { Chart?.Invalidate(); }
    }


    public class LineStyle { public int Thickness { get; set; } = 1; }

    public abstract class SeriesViewBase : ISupportInitialize { public Color Color { get; set; } = Color.Empty; public void BeginInit() { } public void EndInit() { } }
    public class SwiftPlotSeriesView : SeriesViewBase { public LineStyle LineStyle { get; } = new LineStyle(); public bool Antialiasing { get; set; } }
    public class LineSeriesView : SwiftPlotSeriesView { }

    public class Series : ISupportInitialize
    {
        public Series() { Points = new SeriesPointCollection(); }
        /// <summary>
        /// viewType is ignored: every series is drawn as a line through its points, whatever view
        /// is asked for, unlike in DevExpress.
        /// </summary>
        public Series(string name, ViewType viewType) : this() { Name = name; }
        public string Name { get; set; }
        public SeriesPointCollection Points { get; }
        public SeriesViewBase View { get; set; } = new SwiftPlotSeriesView();
        public ScaleType ArgumentScaleType { get; set; }
        public ScaleType ValueScaleType { get; set; }
        public bool Visible { get; set; } = true;
        public DefaultBoolean ShowInLegend { get; set; }
        public string LegendText { get; set; }
        public string LegendName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
        public DefaultBoolean LabelsVisibility { get; set; }
        public DefaultBoolean CrosshairEnabled { get; set; }
        public DefaultBoolean ToolTipEnabled { get; set; }
        public object Tag { get; set; }
    }

    public enum ViewType { Line, SwiftPlot, Bar, Point }

    public class SeriesCollection : List<Series> { }

    public class WholeRange
    {
        public object MinValue { get; private set; }
        public object MaxValue { get; private set; }
        public bool Auto { get; set; } = true;
        public bool AlwaysShowZeroLevel { get; set; } = true;
        public void SetMinMaxValues(object min, object max) { MinValue = min; MaxValue = max; Auto = false; }
    }

    public class AxisTitle { public string Text { get; set; } public DefaultBoolean Visibility { get; set; } public Font Font { get; set; } }
    public class GridLines { public bool Visible { get; set; } public bool MinorVisible { get; set; } public Color Color { get; set; } }

    public class AxisBase
    {
        public WholeRange WholeRange { get; } = new WholeRange();
        public WholeRange VisualRange { get; } = new WholeRange();
        public AxisTitle Title { get; } = new AxisTitle();
        public GridLines GridLines { get; } = new GridLines();
        public bool Interlaced { get; set; }
        public string VisibleInPanesSerializable { get; set; }
        public DateTimeScaleOptions DateTimeScaleOptions { get; } = new DateTimeScaleOptions();
        public AxisLabel Label { get; } = new AxisLabel();
    }

    public class DateTimeScaleOptions { public DateTimeMeasureUnit MeasureUnit { get; set; } }
    public enum DateTimeMeasureUnit { Millisecond, Second, Minute, Hour, Day }
    public class AxisLabel { public string TextPattern { get; set; } }
    public class SwiftPlotDiagramAxisX : AxisBase { }
    public class SwiftPlotDiagramAxisY : AxisBase { }

    public abstract class Diagram : ISupportInitialize { public void BeginInit() { } public void EndInit() { } }
    public class SwiftPlotDiagram : Diagram
    {
        public SwiftPlotDiagramAxisX AxisX { get; } = new SwiftPlotDiagramAxisX();
        public SwiftPlotDiagramAxisY AxisY { get; } = new SwiftPlotDiagramAxisY();
    }
    public class XYDiagram : SwiftPlotDiagram { }

    public class Legend
    {
        public string Name { get; set; }
        public LegendDirection Direction { get; set; }
        public LegendAlignmentHorizontal AlignmentHorizontal { get; set; }
        public LegendAlignmentVertical AlignmentVertical { get; set; }
        public DefaultBoolean Visibility { get; set; }
    }

    /// <summary>A line chart of its series over the diagram's axes.</summary>
    public class ChartControl : Control, ISupportInitialize
    {
        private Diagram diagram = new SwiftPlotDiagram();
        public ChartControl() { SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true); BackColor = SystemColors.Window; }
        public SeriesCollection Series { get; } = new SeriesCollection();
        public Series[] SeriesSerializable { get { return Series.ToArray(); } set { Series.Clear(); foreach (Series s in value) { s.Points.Chart = this; Series.Add(s); } Invalidate(); } }
        public Diagram Diagram { get { return diagram; } set { diagram = value; Invalidate(); } }
        public Legend Legend { get; } = new Legend();
        public DefaultBoolean CrosshairEnabled { get; set; }
        public bool RuntimeHitTesting { get; set; }
        public string PaletteName { get; set; }
        public DevExpress.XtraCharts.ChartTitleCollection Titles { get; } = new ChartTitleCollection();
        public void BeginInit() { }
        public void EndInit() { Invalidate(); }
        public void RefreshData() { Invalidate(); }

        private static double ToNumber(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToOADate();
            try { return Convert.ToDouble(value); } catch (InvalidCastException) { return 0; } catch (FormatException) { return 0; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle plot = new Rectangle(40, 8, Math.Max(1, Width - 48), Math.Max(1, Height - 28));
            e.Graphics.DrawRectangle(SystemPens.ControlDark, plot);
            List<SeriesPoint> all = Series.Where(s => s.Visible).SelectMany(s => s.Points).Where(p => p.Values != null && p.Values.Length > 0).ToList();
            if (all.Count == 0) return;
            SwiftPlotDiagram xy = diagram as SwiftPlotDiagram;
            double minX = xy != null && !xy.AxisX.WholeRange.Auto ? ToNumber(xy.AxisX.WholeRange.MinValue) : all.Min(p => p.NumericalArgument);
            double maxX = xy != null && !xy.AxisX.WholeRange.Auto ? ToNumber(xy.AxisX.WholeRange.MaxValue) : all.Max(p => p.NumericalArgument);
            // Only the first value of each point is plotted. The Y range comes from the data,
            // widened to zero when AlwaysShowZeroLevel is set, even if AxisY.WholeRange was set;
            // DevExpress honors the Y whole range and VisualRange on both axes.
            double minY = all.Min(p => p.Values[0]), maxY = all.Max(p => p.Values[0]);
            if (xy == null || xy.AxisY.WholeRange.AlwaysShowZeroLevel) minY = Math.Min(0, minY);
            if (maxX <= minX) maxX = minX + 1;
            if (maxY <= minY) maxY = minY + 1;
            // Only the Y bounds are labeled. The legend, titles, axis titles, grid lines and
            // argument labels, all drawn by DevExpress, are not drawn here.
            TextRenderer.DrawText(e.Graphics, maxY.ToString("0.##"), Font, new Point(0, plot.Top), ForeColor);
            TextRenderer.DrawText(e.Graphics, minY.ToString("0.##"), Font, new Point(0, plot.Bottom - Font.Height), ForeColor);
            foreach (Series series in Series.Where(s => s.Visible))
            {
                SwiftPlotSeriesView view = series.View as SwiftPlotSeriesView;
                using (Pen pen = new Pen(view == null || view.Color.IsEmpty ? Color.SteelBlue : view.Color, view?.LineStyle.Thickness ?? 1))
                {
                    PointF[] points = series.Points.Where(p => p.Values != null && p.Values.Length > 0)
                        .Select(p => new PointF(plot.Left + (float)((p.NumericalArgument - minX) / (maxX - minX) * plot.Width), plot.Bottom - (float)((p.Values[0] - minY) / (maxY - minY) * plot.Height))).ToArray();
                    if (points.Length > 1) e.Graphics.DrawLines(pen, points);
                }
            }
        }
    }

    public class ChartTitle { public string Text { get; set; } }
    public class ChartTitleCollection : List<ChartTitle> { }
}

namespace DevExpress.XtraGauges.Base
{
    public interface IGauge { string Name { get; } }
}

namespace DevExpress.XtraGauges.Core.Base
{
    public struct PointF2D
    {
        public PointF2D(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public struct FactorF2D
    {
        public FactorF2D(float x, float y) { XFactor = x; YFactor = y; }
        public float XFactor { get; set; }
        public float YFactor { get; set; }
    }
}

namespace DevExpress.XtraGauges.Core.Drawing
{
    public abstract class BrushObject { }
    public class SolidBrushObject : BrushObject
    {
        public SolidBrushObject() { }
        public SolidBrushObject(Color color) { Color = color; }
        public SolidBrushObject(string colorText) { Color = ColorTranslator.FromHtml(colorText.StartsWith("Color:") ? colorText.Substring(6) : colorText); }
        public Color Color { get; set; }
    }
    /// <summary>
    /// The four spacing values are discarded here; DevExpress keeps them as Left, Top, Right and
    /// Bottom.
    /// </summary>
    public class TextSpacing { public TextSpacing(int l, int t, int r, int b) { } }
    public class BaseTextAppearance { public BrushObject TextBrush { get; set; } public Font Font { get; set; } public TextSpacing Spacing { get; set; } }
    public class BaseShapeAppearance { public BrushObject ContentBrush { get; set; } public BrushObject BorderBrush { get; set; } public float BorderWidth { get; set; } }
}

namespace DevExpress.XtraGauges.Core.Model
{
    using DevExpress.XtraGauges.Core.Drawing;
    public enum NeedleShapeType { CircularFull_Style1, CircularFull_Style2, CircularFull_Style3, CircularFull_Style4, CircularFull_Style5, CircularFull_Style6, CircularFull_Style7, CircularFull_Style8, CircularFull_Style9, CircularFull_Style10, CircularFull_Style11, CircularFull_Style12, CircularFull_Style13, CircularFull_Style14, CircularFull_Style15, CircularFull_Style16 }
    public enum LabelOrientation { Default, LeftToRight, BottomToTop, TopToBottom, Tangent, Radial }
    public enum BackgroundLayerShapeType { CircularFull_Style1, CircularFull_Style2, CircularFull_Style3, CircularFull_Style4, CircularFull_Style5, CircularFull_Style6, CircularFull_Style7, CircularFull_Style8, CircularFull_Style9, CircularFull_Style10, CircularHalf_Style1, CircularHalf_Style2 }
    public enum TickmarkShapeType { Circular_Style1_1, Circular_Style1_2, Circular_Style1_3, Circular_Style1_4, Circular_Style2_1, Circular_Style2_2, Circular_Style3_1, Circular_Style3_2, Circular_Style4_1, Circular_Style4_2, Circular_Style16_1, Circular_Style16_2, Circular_Style16_3, Circular_Style16_4 }

    public interface ILabel { string Name { get; } string Text { get; set; } }

    public class ScaleLabel : ILabel
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string FormatString { get; set; }
        public DevExpress.XtraGauges.Core.Base.PointF2D Position { get; set; }
        public System.Drawing.SizeF Size { get; set; }
        public BaseTextAppearance AppearanceText { get; } = new BaseTextAppearance();
        public float ZOrder { get; set; }
        public bool AllowHTMLString { get; set; }
    }
}

namespace DevExpress.XtraGauges.Win
{
    using DevExpress.XtraGauges.Base;

    public class GaugeCollection : List<IGauge> { }

    /// <summary>Hosts its gauges and draws them.</summary>
    public class GaugeControl : Control, ISupportInitialize
    {
        public GaugeControl() { SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true); }
        public GaugeCollection Gauges { get; } = new GaugeCollection();
        public bool AutoLayout { get; set; } = true;
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        /// <summary>
        /// Links only circular gauges to this control. A scale reaches the control through its
        /// gauge, so Value and MaxValue changes repaint only after both this and the gauge's
        /// EndInit (or a first paint) have run, where DevExpress repaints at once.
        /// </summary>
        public void EndInit() { foreach (IGauge gauge in Gauges) { DevExpress.XtraGauges.Win.Gauges.Circular.CircularGauge circular = gauge as DevExpress.XtraGauges.Win.Gauges.Circular.CircularGauge; if (circular != null) circular.Owner = this; } Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Only CircularGauge instances are drawn; any other gauge type in Gauges shows
            // nothing, unlike in DevExpress.
            foreach (IGauge gauge in Gauges) (gauge as DevExpress.XtraGauges.Win.Gauges.Circular.CircularGauge)?.Paint(e.Graphics, ClientRectangle);
        }
    }
}

namespace DevExpress.XtraGauges.Win.Gauges.Circular
{
    using DevExpress.XtraGauges.Core.Drawing;
    using DevExpress.XtraGauges.Core.Model;

    public class ArcScaleBackgroundLayerComponent : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public ArcScaleComponent ArcScale { get; set; }
        public BackgroundLayerShapeType ShapeType { get; set; }
        public DevExpress.XtraGauges.Core.Base.PointF2D ScaleCenterPos { get; set; }
        public SizeF Size { get; set; }
        public int ZOrder { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ArcScaleNeedleComponent : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public ArcScaleComponent ArcScale { get; set; }
        public NeedleShapeType ShapeType { get; set; }
        public float StartOffset { get; set; }
        public float EndOffset { get; set; }
        public int ZOrder { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A scale from MinValue to MaxValue over an arc; Value moves the needle.</summary>
    public class ArcScaleComponent : Component, ISupportInitialize, IBindableComponent
    {
        private float value;
        private float maxValue = 100;
        private ControlBindingsCollection dataBindings;
        private BindingContext bindingContext;
        public string Name { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get { return maxValue; } set { maxValue = value; Gauge?.Owner?.Invalidate(); } }
        public ControlBindingsCollection DataBindings { get { return dataBindings ?? (dataBindings = new ControlBindingsCollection(this)); } }
        public BindingContext BindingContext { get { return bindingContext ?? Gauge?.Owner?.BindingContext ?? (bindingContext = new BindingContext()); } set { bindingContext = value; } }
        event EventHandler IComponent.Disposed { add { Disposed += value; } remove { Disposed -= value; } }
        public float Value { get { return value; } set { this.value = value; Gauge?.Owner?.Invalidate(); } }
        public float StartAngle { get; set; } = -240;
        public float EndAngle { get; set; } = 60;
        public float RadiusX { get; set; } = 100;
        public float RadiusY { get; set; } = 100;
        public DevExpress.XtraGauges.Core.Base.PointF2D Center { get; set; }
        public int MajorTickCount { get; set; } = 11;
        public int MinorTickCount { get; set; } = 4;
        public MajorTickmark MajorTickmark { get; } = new MajorTickmark();
        public MinorTickmark MinorTickmark { get; } = new MinorTickmark();
        public BaseTextAppearance AppearanceTickmarkText { get; } = new BaseTextAppearance();
        public BaseShapeAppearance AppearanceMajorTickmark { get; } = new BaseShapeAppearance();
        public BaseShapeAppearance AppearanceMinorTickmark { get; } = new BaseShapeAppearance();
        public List<ILabel> Labels { get; } = new List<ILabel>();
        public int ZOrder { get; set; }
        internal CircularGauge Gauge { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class MajorTickmark { public TickmarkShapeType ShapeType { get; set; } public float ShapeOffset { get; set; } public DevExpress.XtraGauges.Core.Base.FactorF2D ShapeScale { get; set; } public float TextOffset { get; set; } public LabelOrientation TextOrientation { get; set; } public string FormatString { get; set; } }
    public class MinorTickmark { public TickmarkShapeType ShapeType { get; set; } public float ShapeOffset { get; set; } public DevExpress.XtraGauges.Core.Base.FactorF2D ShapeScale { get; set; } public bool ShowTick { get; set; } = true; }

    public class ComponentList<T> : List<T> { }

    /// <summary>A round gauge: its scales drawn as arcs with needles.</summary>
    public class CircularGauge : Component, DevExpress.XtraGauges.Base.IGauge, ISupportInitialize
    {
        public string Name { get; set; }
        public Rectangle Bounds { get; set; }
        public ComponentList<ArcScaleBackgroundLayerComponent> BackgroundLayers { get; } = new ComponentList<ArcScaleBackgroundLayerComponent>();
        public ComponentList<ArcScaleNeedleComponent> Needles { get; } = new ComponentList<ArcScaleNeedleComponent>();
        public ComponentList<ArcScaleComponent> Scales { get; } = new ComponentList<ArcScaleComponent>();
        public ComponentList<ILabel> Labels { get; } = new ComponentList<ILabel>();
        internal DevExpress.XtraGauges.Win.GaugeControl Owner { get; set; }
        public void BeginInit() { }
        public void EndInit() { foreach (ArcScaleComponent scale in Scales) scale.Gauge = this; }

        internal void Paint(Graphics graphics, Rectangle area)
        {
            Rectangle bounds = Bounds.Width > 0 ? Bounds : area;
            int size = Math.Max(10, Math.Min(bounds.Width, bounds.Height) - 8);
            Rectangle circle = new Rectangle(bounds.X + (bounds.Width - size) / 2, bounds.Y + (bounds.Height - size) / 2, size, size);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Each scale is drawn as a plain arc with a straight needle. BackgroundLayers, Needles
            // with their shapes and offsets, tickmarks and tick labels are not drawn, as they
            // would be in DevExpress.
            foreach (ArcScaleComponent scale in Scales)
            {
                scale.Gauge = this;
                float sweep = scale.EndAngle - scale.StartAngle;
                using (Pen arc = new Pen(SystemColors.ControlDark, 4)) graphics.DrawArc(arc, circle, scale.StartAngle, sweep);
                float range = scale.MaxValue - scale.MinValue;
                float ratio = range == 0 ? 0 : Math.Max(0, Math.Min(1, (scale.Value - scale.MinValue) / range));
                double angle = (scale.StartAngle + sweep * ratio) * Math.PI / 180;
                PointF center = new PointF(circle.X + circle.Width / 2f, circle.Y + circle.Height / 2f);
                using (Pen needle = new Pen(Color.OrangeRed, 3)) graphics.DrawLine(needle, center, new PointF(center.X + (float)Math.Cos(angle) * size * 0.42f, center.Y + (float)Math.Sin(angle) * size * 0.42f));
                TextRenderer.DrawText(graphics, scale.Value.ToString("0"), Control.DefaultFont, new Rectangle(circle.X, (int)center.Y + size / 6, circle.Width, 20), SystemColors.ControlText, TextFormatFlags.HorizontalCenter);
            }
            // Every non-empty ScaleLabel of the gauge is drawn at the same spot under the center,
            // ignoring its Position, Size and appearance; a scale's own Labels are not drawn.
            foreach (ILabel label in Labels)
            {
                ScaleLabel scaleLabel = label as ScaleLabel;
                if (scaleLabel != null && !string.IsNullOrEmpty(scaleLabel.Text))
                    TextRenderer.DrawText(graphics, scaleLabel.Text, Control.DefaultFont, new Rectangle(circle.X, circle.Bottom - size / 4, circle.Width, 20), SystemColors.ControlText, TextFormatFlags.HorizontalCenter);
            }
        }
    }
}

// Namespaces the callers import without naming a type of them.
namespace DevExpress.Data.Access { internal static class NamespaceMarker { } }
namespace DevExpress.Data.Filtering.Helpers { internal static class NamespaceMarker { } }
namespace DevExpress.Data.Mask { internal static class NamespaceMarker { } }
namespace DevExpress.XtraLayout.Customization { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.Popup { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Registrator { internal static class NamespaceMarker { } }
namespace DevExpress.XtraTreeList.StyleFormatConditions { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Ribbon.ViewInfo { internal static class NamespaceMarker { } }
namespace DevExpress.XtraVerticalGrid.ViewInfo
{
    public class BaseViewInfo { public List<BaseRowViewInfo> RowsViewInfo { get; } = new List<BaseRowViewInfo>(); }
    public class BaseRowViewInfo
    {
        internal BaseRowViewInfo(DevExpress.XtraVerticalGrid.Rows.BaseRow row, Rectangle rowRect) { Row = row; RowRect = rowRect; }
        public DevExpress.XtraVerticalGrid.Rows.BaseRow Row { get; }
        public Rectangle RowRect { get; }
    }
}
namespace DevExpress.Printing.Core.Native { internal static class NamespaceMarker { } }
