/*
 * Draws one horizontal bar split into coloured segments, one per CBar, each as wide as its share
 * of the total value, with labels inside or below the bar, optional annotation lines and hover
 * tooltips. Every CBar property change reaches OnBarPropertyChanged, which recalculates the total
 * and repaints. OnPaint writes each segment's on-screen rectangle back into BarArea and
 * TooltipRegions, and mouse hit-testing uses those rectangles. BarResizer objects sit on the edge
 * between two neighbouring bars: mouse move finds an edge under the pointer, mouse down starts a
 * drag, further moves turn the pointer X into new values for the two bars, and mouse up raises
 * OnBarResized. When Sum is positive it fixes the total, and the unused part becomes the retaining
 * value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using qualelia.Logging;
using System.Linq;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using System.Reflection;

namespace qualelia.CaptureCAM.Controls.General
{
	/// <summary>
	/// Control which shows data in a bar in a stacked nature
	/// </summary>
	[Obfuscation]
	public class StackedBarsControl : Control, IFormInvoker
	{
		/// <summary>
		/// Data of the bars
		/// </summary>
		private IList<CBar> bars;
		/// <summary>
		/// While true, OnPaint draws nothing; it is set only for the duration of the MoveEdge call
		/// in OnMouseMove.
		/// </summary>
		private bool bSuppressInvalidation;
		/// <summary>
		/// Denominator for every segment width and percentage: the sum of all bar values, or Sum
		/// when Sum is positive. It is recomputed by CalcTotalValue on Value changes and at the
		/// start of each paint.
		/// </summary>
		private double totalValue;
		/// <summary>
		/// extra value which is used to retain the sum size of all bars in case Sum is specified
		/// </summary>
		private double retainingValue;
		/// <summary>
		/// Cached height of a sample label in the current font; zero means not yet measured, and
		/// OnFontChanged resets it so the next paint measures again.
		/// </summary>
		private int fontHeight;
        private ToolTip tooltip;
		/// <summary>
		/// list keeping track of the edges between the bars
		/// </summary>
		private List<BarResizer> resizers;
        /// <summary>
        /// Resizer whose edge is under the pointer, chosen in OnMouseMove only when not ReadOnly;
        /// the drag acts on it and mouse up clears it.
        /// </summary>
        private BarResizer currentResizer;
        /// <summary>
        /// Resizing lasts from a left press on a grabbed edge until the left button is released.
        /// </summary>
        private MouseMode mouseMode = MouseMode.None;

		/// <summary>
		/// Should the bar colors be shown or the text color for the labels
		/// </summary>
        private bool _useBarColorForLabel = false;
        /// <summary>
        /// Raised from OnMouseUp once per completed drag, not on each move.
        /// </summary>
        public event BarResizedHandler OnBarResized;

        private object invokeLock = new object();
        /// <summary>
        /// Last tooltip text shown and the point where it was shown. A tooltip is shown again only
        /// when the text or the pointer position differs, and an empty text means HideTooltip has
        /// nothing to hide.
        /// </summary>
        private string currToolTipText = "";
        private Point ptPrevTooltip = Point.Empty;

		/// <summary>
		/// Replacing the list moves the PropertyChanged subscriptions from the old bars to the new
		/// ones, then recomputes the total and repaints. Assigning the same list instance does
		/// nothing, and only bars present at assignment time are subscribed.
		/// </summary>
		public IList<CBar> DataSource
		{
			get { return bars; }
			set
			{
				if (!ReferenceEquals(this.bars, value))
				{
					// Unhooking first stops the old bars from repainting this control after they
					// are replaced.
					UnhookBarCollectionChanged();
					this.bars = value;
					HookBarCollectionChanged();

					CalcTotalValue();
					// Null sender and args fall through to a plain Invalidate in
					// OnBarPropertyChanged.
					OnBarPropertyChanged(null, null);
				}
			}
		}

		private void HookBarCollectionChanged()
		{
			if (bars == null)
				return;
			foreach (CBar bar in bars)
			{
				if (bar != null)
					bar.PropertyChanged += OnBarPropertyChanged;
			}
		}

		private void UnhookBarCollectionChanged()
		{
			if (bars == null)
				return;
			foreach (CBar bar in bars)
			{
				if (bar != null)
					bar.PropertyChanged -= OnBarPropertyChanged;				
			}
		}

		/// <summary>
		/// Central change handler, called by bars and, with nulls, by the display property setters.
		/// When SafeInvoke reports through result that it handled the call, this call returns at
		/// once; otherwise the work runs here.
		/// </summary>
		private void OnBarPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			bool result = false;
			this.SafeInvoke(new Action<object, PropertyChangedEventArgs>(OnBarPropertyChanged), out result, sender, e);

			if (result)
				return;

			try
			{
				CBar bar = null;

				// A BarArea change is produced while painting, so it only refreshes the edge and
				// right-most positions of resizers whose right bar is this one, and returns
				// without invalidating.
				if (e != null && e.PropertyName == "BarArea")
				{
					if (resizers != null)
					{
						bar = sender as CBar;
						if (bar != null)
						{
							resizers
								.Where(r => r.RightHandBar == bar)
								.ToList().ForEach(r => r.InitBar(bar));
						}
					}
					return;
				}

				// Only Value affects the total; colour and text changes just repaint.
				if (e != null && e.PropertyName == "Value")
					CalcTotalValue();

				Invalidate();
			}
			catch (Exception ex)
			{
				qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "StackedBarsControl SafeInvalidate");
			}
		}

		/// <summary>
		/// Add a resizer, which makes it possible to resize with a mouse the bars
		/// </summary>
		/// <param name="barToResize">The bar which must be resized</param>
		/// <param name="bAffectRightBar">True if resizing affects the right bar, false if it affects the left bar (if present of course)</param>
		public void AddResizer(CBar barToResize, bool bAffectRightBar)
		{
			// bAffectRightBar pairs the bar with its right neighbour, otherwise with its left one.
			// The call is ignored when that neighbour does not exist, such as index 0 with false
			// or the last bar with true.
			if (barToResize == null || bars == null)
				return;
			int case_index = bars.IndexOf(barToResize);
			if (case_index < 0 || !bAffectRightBar && case_index == 0 || bAffectRightBar && case_index == bars.Count - 1)
				return;
			int affected_by_case_index = bAffectRightBar ? case_index + 1 : case_index - 1;

			CBar affectedByBar = bars[affected_by_case_index];
			if (affectedByBar == null)
				return;

			if (resizers == null)
				resizers = new List<BarResizer>();

			// The resizer always gets the pair in left-to-right order, whichever bar was passed:
			// with bars A, B, C, both AddResizer(B, false) and AddResizer(A, true) give left A and
			// right B. Adding the same pair twice creates two resizers.
			BarResizer resizer = new BarResizer(bAffectRightBar ? barToResize : affectedByBar,
				bAffectRightBar ? affectedByBar : barToResize);
			resizers.Add(resizer);

			// The unaffected value is computed now from the current values; CalcTotalValue keeps
			// it current afterwards.
			UpdateUnaffectedValue(resizer);
		}

		/// <summary>
		/// Sums all values. With Sum positive, the total becomes Sum and the gap is kept as
		/// retainingValue, floored at zero. Example: values 30 and 50 with Sum 100 give
		/// retainingValue 20 and totalValue 100. With Sum 60 they give retainingValue 0 and
		/// totalValue 60, so the segments need more than the bar width and OnPaint cuts the last
		/// one.
		/// </summary>
		private void CalcTotalValue()
		{
			totalValue = 0;
			if (bars != null)
			{
				foreach (CBar bar in bars)
				{
					totalValue += bar.Value;
				}
			}

			if (Sum > 0)
			{
				retainingValue = Sum - totalValue;
				if (retainingValue < 0) retainingValue = 0;
				totalValue = Sum;
			}

			// Unaffected values depend on current bar values, so every resizer is refreshed after
			// the total.
			if (resizers != null)
			{
				foreach (BarResizer resizer in resizers)
				{
					UpdateUnaffectedValue(resizer);
				}
			}
		}

		/// <summary>
		/// Sums every bar other than the resizer's pair, compared by reference; MoveEdge subtracts
		/// this from the total to get what the two bars may share. Example: values 10, 20, 30, 40
		/// with a resizer on 20|30 give 50.
		/// </summary>
		private void UpdateUnaffectedValue(BarResizer resizer)
		{
			if (resizer == null || bars == null)
				return;
			resizer.UnaffectedValue = 0;
			foreach (var bar in bars)
			{
				if (!ReferenceEquals(resizer.LeftHandBar, bar) && !ReferenceEquals(resizer.RightHandBar, bar))
					resizer.UnaffectedValue += bar.Value;
			}
		}

		/// <summary>
		/// Should the bar colors be shown or the text color for the labels
		/// </summary>
		public bool UseBarColorForLabel
		{
			get { return _useBarColorForLabel; }
			set
			{
				if (_useBarColorForLabel != value)
				{
					_useBarColorForLabel = value;
					OnBarPropertyChanged(null, null);
				}
			}
		}

		private AnnotationToLabelKind _annotationLabelKind;

		[Description("annotations are thin lines that indicate to which rectangle a certain value belongs")]
		public AnnotationToLabelKind AnnotationLabelKind
		{
			get
			{
				return _annotationLabelKind;
			}
			set
			{
				if (_annotationLabelKind != value)
				{
					_annotationLabelKind = value;
					OnBarPropertyChanged(null, null);
				}
			}
		}

        private bool _showPercentages = true;

		[DefaultValue(true)]
		[Description("Value indicating if percentages should be shown of the bars, otherwise their value is shown")]
		public bool ShowPercentages
		{
            get { return _showPercentages; }
            set
            {
                if (_showPercentages != value)
                {
                    _showPercentages = value;
                    OnBarPropertyChanged(null, null);
                }
            }
		}

        private string _valueFormat = "";

        [Description("Format which is applied on the float value of the bars in order to show them. This is ignored when ShowPercentages is true.")]
        public string ValueFormat
        {
            get { return _valueFormat; }
            set
            {
                // The format is test-applied to a zero before it is accepted. One that throws,
                // such as an unmatched brace or an index above zero, is logged and replaced by
                // empty, which makes OnPaint fall back to one-decimal formatting.
                string newVal = (value ?? String.Empty).Trim();
                if (!String.IsNullOrEmpty(newVal))
                {
                    //validate
                    try
                    {
                        float test = 0;
                        String.Format(newVal, test);
                    }
                    catch (Exception)
                    {
                        qualelia.Logging.qualeliaLogger.DebugFormat("StackedBarsControl ValueFormat invalid format <<{0}>> passed", newVal);
                        newVal = string.Empty;
                    }
                }

                if (_valueFormat != newVal)
                {
                    _valueFormat = newVal;
                    OnBarPropertyChanged(null, null);
                }

            }
        } 

        /// <summary>
        /// A percentage of the total value, not of the pixel width; MoveEdge applies it to the left
        /// bar of the pair only.
        /// </summary>
        private double _minValuePct;
        [Description("Applied when resizing bars: bars cannot decrease below this percentage")]
			
		public double MinValuePct
		{
            get { return _minValuePct; }
            set { _minValuePct = value; }
        }

        /// <summary>
        /// This setter, like those of LabelPosition, ShowRetainingValue and ReadOnly below, does
        /// not repaint; the value takes effect at the next paint or mouse action.
        /// </summary>
        private double _sum;
        [Description("If specified (> 0) this value is used to calculate the Minimum value when resizing bars, else the sum of all bars values is calculated")]
		public double Sum
		{
			get { return _sum; }
			set { _sum = value; }
		}

        private LabelPosition _labelPosition;
        [Description("The position of the label")]
        public LabelPosition LabelPosition
        {
            get { return _labelPosition; }
            set { _labelPosition = value; }
        }

        private bool _showRetainingValue;

        [Description("Indicates if the value of the retaining amount is shown, if Sum is not specified, this property is ignored")]
        public bool ShowRetainingValue
        {
            get { return _showRetainingValue; }
            set { _showRetainingValue = value; }
        }

        private string _retainingValueFormat = "";

        [Description("Format which is applied on the float value of the retaining bar in order to show them. This is ignored when ShowPercentages is true or ShowRetainingValue is false.")]
        public string RetainingValueFormat
        {
            get { return _retainingValueFormat; }
            set
            {
                string newVal = (value ?? String.Empty).Trim();
                if (!String.IsNullOrEmpty(newVal))
                {
                    //validate
                    try
                    {
                        float test = 0;
                        String.Format(newVal, test);
                    }
                    catch (Exception)
                    {
                        qualelia.Logging.qualeliaLogger.DebugFormat("StackedBarsControl RetainingValueFormat invalid format <<{0}>> passed", newVal);
                        newVal = string.Empty;
                    }
                }

                if (_retainingValueFormat != newVal)
                {
                    _retainingValueFormat = newVal;
                    OnBarPropertyChanged(null, null);
                }

            }
        } 
		
        /// <summary>
        /// Only blocks starting a drag: a hovered edge still hides the tooltip, but the cursor and
        /// currentResizer are not set.
        /// </summary>
        private bool _readonly;
        public bool ReadOnly
		{
			get { return _readonly; }
			set { _readonly = value; }
		}
        		
		public StackedBarsControl()
		{
			// Opaque and AllPaintingInWmPaint skip the background erase, which is why OnPaint
			// clears with BackColor first; ResizeRedraw repaints on every resize.
			SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            tooltip = new ToolTip();
            tooltip.ShowAlways = true;
		}			

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unhooking must precede Clear, because the bars cannot be reached once the list
				// is emptied. Clear empties the caller's list object itself, not just this
				// control's reference.
				UnhookBarCollectionChanged();

				if (bars != null)
					bars.Clear();
				this.HideTooltip();
                tooltip.Dispose();

				if (resizers != null)
				{
					foreach (var res in resizers)
					{
						res.Dispose();
					}
					resizers.Clear();
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			fontHeight = 0;
			base.OnFontChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (bSuppressInvalidation)
			{
				return;
			}
			try
			{
				e.Graphics.Clear(BackColor);

				if (bars == null)
					return;
				if (fontHeight == 0)
				{
					// Measures a sample percentage label to get the line height reserved for
					// labels below the bar.
					SizeF size = e.Graphics.MeasureString(1.5.ToString() + "%", Font);
					fontHeight = (int)Math.Ceiling(size.Height);
				}
				// The total is recomputed on each paint, so a changed Sum is picked up even though
				// its setter does not repaint.
				CalcTotalValue();

				if (totalValue == 0)    // nothing to draw
					return;

				// Height left for the bar after the label line (BelowBar only) and 7 pixels for
				// frame and gaps. Example: Height 40, fontHeight 13, BelowBar gives 20.
				int barHeight = Height - (LabelPosition == LabelPosition.BelowBar ? fontHeight : 0) - 7;
				if (barHeight <= 0)
					return;

				const int barMargin = 2;
				int barStartX = 2;
				int barStartY = barMargin;
				int lastLabelX = barMargin;
				// The bar spans x 2 to Width - 2; labels below start 3 pixels under its bottom
				// edge.
				int barWidth = Width - barMargin * 2;
				float topLabelY = (barHeight > 0) ? barMargin + barHeight + 3 : 2;
				e.Graphics.DrawRectangle(Pens.Black, 1, 1, (Width - 2), barHeight + 2);

				var labels = new List<LabelData>(bars.Count);

				for (int i = 0; i < bars.Count; i++)
				{
					CBar bar = bars[i];
					if (bar.Value == 0)
						continue;
					Brush fillBrush = new SolidBrush(bar.Color);
					Pen framePen = new Pen(bar.Color, 1);
					// Segment widths are rounded up, so they can add up past the bar; a segment
					// that would overrun is cut to end exactly at barWidth + barMargin. Example:
					// Width 104 gives barWidth 100, and three equal bars get 34, 34, then 32.
					double pctVal = 100 * bar.Value / totalValue;
					int coloredBarWidth = (int)Math.Ceiling((pctVal * barWidth / 100));
					if (barStartX + coloredBarWidth > barWidth + barMargin)    // last bar
					{
						coloredBarWidth = barWidth + barMargin - barStartX;
					}

					System.Drawing.Rectangle barAreaRect = Rectangle.Empty;
					// Reached when the cut above leaves no room or a value is negative. The
					// segment is then a one-pixel line and still advances barStartX by 1.
					if (coloredBarWidth < 1)    // too narrow, draw a line
					{
						e.Graphics.DrawLine(framePen, barStartX, barStartY, barStartX, barStartY + barHeight);
						barAreaRect = new Rectangle(barStartX, barStartY, 1, barHeight);
						coloredBarWidth = 1;
						// Setting BarArea raises PropertyChanged, which repositions the resizers
						// whose right bar is this one, and it is the rectangle mouse hit-testing
						// uses.
						bar.BarArea = barAreaRect;
					}
					else
					{
						barAreaRect = new Rectangle(barStartX, barStartY, coloredBarWidth, barHeight);
						e.Graphics.DrawRectangle(framePen, barAreaRect);
						e.Graphics.FillRectangle(fillBrush, barAreaRect);
						bar.BarArea = barAreaRect;
					}
					string barTxt;
					if (ShowPercentages)
					{
                        barTxt = (pctVal).ToString("f1") + "%";
					}
					else
					{
                        string format = this.ValueFormat;
                        if (String.IsNullOrEmpty(format))
                        {
                            barTxt = (bar.Value).ToString("f1");
                        }
                        else
                        {
                            barTxt = String.Format(format, bar.Value);
                        }

					}
					SizeF txtSize = e.Graphics.MeasureString(barTxt, Font);

					// An explicit TextColor always wins; otherwise the label takes the bar colour
					// or black depending on UseBarColorForLabel.
					Color txtColor = UseBarColorForLabel == true ? (bar.TextColor != Color.Empty ? bar.TextColor : bar.Color)
						: (bar.TextColor != Color.Empty ? bar.TextColor : Color.Black);

					LabelData data = new LabelData(barTxt, txtSize, txtColor, bar);

					int centeredX = 0;

					// Keeps labels from overlapping. When the previous label reached past this
					// segment's left edge, the label is centred in the free part of the segment
					// and placed at least one pixel after lastLabelX. Example: segment at 50 with
					// width 40, lastLabelX 60 and text width 10 give (40 - 10) / 2 - 5 = 10, so x
					// is 70.
					if (lastLabelX > barStartX)
					{
						centeredX = (int)((coloredBarWidth - (lastLabelX - barStartX)) / 2 - txtSize.Width / 2);
						if (centeredX < 0) centeredX = 1;
						centeredX += lastLabelX;
					}
					else
					{
						// Otherwise the label is centred on the segment, or starts at its left
						// edge when the text is wider than the segment.
						centeredX = (int)(coloredBarWidth / 2 - txtSize.Width / 2);
						if (centeredX < 0) centeredX = barStartX;
						else centeredX += barStartX;
					}

					float posY = 0;
					if (this.LabelPosition == LabelPosition.BelowBar)
					{
						posY = topLabelY;
					}
					else
					{
						posY = barStartY + ((barHeight - txtSize.Height) / 2);
					}

					data.Location = new PointF(centeredX, posY);
					// lastLabelX tracks whichever reaches further right, this label or this
					// segment.
					lastLabelX = Math.Max(centeredX + (int)Math.Ceiling(txtSize.Width), barStartX + coloredBarWidth);
					// For BelowBar a second slot is left for the label rectangle, filled in the
					// drawing loop below; for other positions TooltipRegions is left unchanged.
					if (this.LabelPosition == LabelPosition.InsideBar)
						bar.TooltipRegions = new Rectangle[]{barAreaRect};
					else if (this.LabelPosition == LabelPosition.BelowBar)
					{
						bar.TooltipRegions = new Rectangle[2];
						bar.TooltipRegions[0] = barAreaRect;
					}
					fillBrush.Dispose();
					framePen.Dispose();
					barStartX += coloredBarWidth;
					labels.Add(data);
				}

                // The retaining label has no bar, so it gets no tooltip or annotation line. It is
                // added only when its width fits between lastLabelX and barWidth, and its left
                // edge is the middle of that free space.
                if (this.ShowRetainingValue)
                {
                    string barTxt;
                    if (ShowPercentages)
                    {
                        barTxt = (100 * retainingValue / totalValue).ToString("f1") + "%";
                    }
                    else
                    {
                        string format = this.RetainingValueFormat;
                        if (String.IsNullOrEmpty(format))
                        {
                            barTxt = (retainingValue).ToString("f1");
                        }
                        else
                        {
                            barTxt = String.Format(format, retainingValue);
                        }
                    }
                    SizeF txtSize = e.Graphics.MeasureString(barTxt, Font);

                    LabelData data = new LabelData(barTxt, txtSize, Color.Black, null);
                    int timeLeft = barWidth - lastLabelX;

                    if (timeLeft >= txtSize.Width)
                    {
                        int centeredX = lastLabelX + timeLeft/2;
                        float posY = 0;
                        if (this.LabelPosition == LabelPosition.BelowBar)
                        {
                            posY = topLabelY;
                        }
                        else
                        {
                            posY = barStartY + ((barHeight - txtSize.Height) / 2);
                        }
                        data.Location = new PointF(centeredX, posY);
                        labels.Add(data);
                    }


                }
				const float rightSpace = barMargin;
				float rightSpaceX = Width - rightSpace;

				// Labels are drawn right to left. Each is shifted left when it overruns the space
				// remaining on its right, and rightSpaceX then moves to its left edge minus a
				// 2-pixel gap. A label that would have to start before x 0 is dropped. Example:
				// Width 200 and a label at 190 of width 20 give diff 14, so it is drawn at 176 and
				// the next label must end by 174.
				for (int i = labels.Count - 1; i >= 0; --i)
				{
					var label = labels[i];
					// A label placed at exactly (0, 0) counts as empty and is skipped.
					if (label.Location.IsEmpty)
						continue;
					float labelRight = label.Location.X + label.TextSize.Width;

					float labelLeft = label.Location.X;

					if (labelRight > rightSpaceX)
					{
						float diff = labelRight - rightSpaceX + rightSpace;

						labelLeft -= diff;
						if (labelLeft < 0)
							continue;
					}

					rightSpaceX = labelLeft - rightSpace;

					using (Brush textBrush = new SolidBrush(label.TextColor))
					{
						e.Graphics.DrawString(label.LabelText, this.Font, textBrush, labelLeft, label.Location.Y);
					}

					CBar bar = label.Bar;
					// Stores where the label was actually drawn, so hovering the label also shows
					// this bar's tooltip.
					if (bar != null && LabelPosition == LabelPosition.BelowBar
                        && bar.TooltipRegions != null && bar.TooltipRegions.Length == 2)
					{
						bar.TooltipRegions[1] =
							new Rectangle((int)labelLeft, (int)Math.Ceiling(topLabelY), (int)Math.Ceiling(label.TextSize.Width), (int)Math.Ceiling(label.TextSize.Height));
					}

					// Connectors exist only for bar labels below the bar. Always draws one for
					// each label; BestFit draws one only when the drawn label sticks out past
					// either side of its segment. The line runs from the segment centre to just
					// above the label's centre.
					if (bar != null && LabelPosition == LabelPosition.BelowBar && _annotationLabelKind != AnnotationToLabelKind.Never)
					{
						bool bDraw = false;
						if (_annotationLabelKind == AnnotationToLabelKind.Always)
							bDraw = true;

						else if (_annotationLabelKind == AnnotationToLabelKind.BestFit)
						{
							// bar box is smaller than the label
							bDraw = labelLeft < bar.BarArea.X || labelLeft > (bar.BarArea.X + bar.BarArea.Width) 
								|| (labelLeft + label.TextSize.Width) > (bar.BarArea.X + bar.BarArea.Width);
						}

						if (bDraw)
						{
							var pt1 = new Point(bar.BarArea.X + bar.BarArea.Width/2, bar.BarArea.Y + bar.BarArea.Height/2);

							var pt2 = new Point((int)(labelLeft + label.TextSize.Width/2), (int)label.Location.Y - 1);
							e.Graphics.DrawLine(Pens.Black, pt1, pt2);
						}
					}

				}
			}
			catch (Exception eee)
			{
				qualelia.CaptureCAM.Utility.Logging.HandleSilent(eee, "StackedBarsControl OnPaint");
			}
		}

		public object InvokeLock
		{
			get { return invokeLock; }
		}

		public Control FormObject
		{
			get { return this; }
		}

		public string FormName
		{
			// A new Guid is formatted in on every read, so each read returns a different name.
			get { return String.Format("StackedBarsControl_{0}", Guid.NewGuid()); }
		}

		/// <summary>
		/// With no button pressed, resizer edges are tested first and then bar tooltip regions; an
		/// edge wins and hides the tooltip. The first bar in list order that matches decides the
		/// tooltip, and showing one takes focus so OnLostFocus can hide it later.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left)
			{
				if (mouseMode == MouseMode.Resizing)
				{
					if (currentResizer == null)
						return;
					// Uses the same total as painting when Sum is set; Width - 4 equals barWidth
					// in OnPaint, so pixels convert to values at the painted scale.
					double total = Sum > 0 ? Sum : totalValue;
					bSuppressInvalidation = true;
					currentResizer.MoveEdge(e.Location, total, Width - 4, MinValuePct);
					bSuppressInvalidation = false;
					Invalidate();
				}
			}
			else if (e.Button == MouseButtons.None && bars != null)
			{
				currentResizer = null;
				Cursor = Cursors.Default;
				if (resizers != null)
				{
					foreach (BarResizer resizer in resizers)
					{
						if (resizer != null && resizer.ChallengeResize(e.Location))
						{
							if (!ReadOnly)
							{
								Cursor = Cursors.SizeWE;
								currentResizer = resizer;
							}
							HideTooltip();
							return;
						}
					}
				}

				foreach (CBar bar in bars)
				{
					if (bar != null && bar.ChallengeTooltip(e.Location))
					{
						string text = bar.ToolTipText;
						if (!String.IsNullOrEmpty(text) && (text != currToolTipText || ptPrevTooltip != e.Location))
						{
							try
							{
								currToolTipText = text;
								ptPrevTooltip = e.Location;
								if (!Focused)
									Focus();
								// Shown 15 pixels above the pointer.
								tooltip.Show(text, this, new Point(e.Location.X, e.Location.Y - 15));
							}
							catch (Exception ex)
							{
								qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "StackedbarsControl OnMouseMove showing tooltip");
							}
						}
						return;
					}
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A drag starts only if mouse move already picked an edge, which ReadOnly prevents.
			if (e.Button == MouseButtons.Left && currentResizer != null)
				mouseMode = MouseMode.Resizing;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left && mouseMode == MouseMode.Resizing)
			{
				mouseMode = MouseMode.None;
				// Reports the final pair and total once; the values were already applied to the
				// bars during the moves.
				BarResizedHandler handler = OnBarResized;
				if (handler != null && currentResizer != null)
				{
					handler(this, new BarResizedEventArgs(currentResizer.LeftHandBar, currentResizer.RightHandBar, Sum > 0 ? Sum : totalValue));
				}
			}
			currentResizer = null;
			Cursor = Cursors.Default;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			try
			{
				// The pointer position is checked again, and the tooltip is hidden only when the
				// pointer is outside the client area.
				Point pt = PointToClient(Cursor.Position);
				if (!ClientRectangle.Contains(pt))
					HideTooltip();
			}
			catch (Exception ex)
			{
				qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "StackedBarsControl OnMouseLeave");
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			try
			{
				HideTooltip();
			}
			catch (Exception ex)
			{
				qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "StackedBarsControl OnLostFocus");
			}
		}

		/// <summary>
		/// Does nothing when no text is recorded. Resetting the text and point lets the same
		/// tooltip be shown again later.
		/// </summary>
		private void HideTooltip()
		{
			if (!String.IsNullOrEmpty(currToolTipText))
			{
				currToolTipText = String.Empty;
				ptPrevTooltip = Point.Empty;
				tooltip.Hide(this);
			}
		}

		/// <summary>
		/// A label laid out in the first pass of OnPaint and drawn in the second; Bar is null for
		/// the retaining label.
		/// </summary>
		private class LabelData
		{
            public PointF Location { get; set; }
			public string LabelText { get; private set; }
			public SizeF TextSize { get; private set; }
			public Color TextColor { get; private set; }
			public CBar Bar { get; private set; }
			public LabelData(string text, SizeF size, Color textColor, CBar bar)
			{
				LabelText = text;
				TextSize = size;
				TextColor = textColor;
				Bar = bar;
			}
		}

		/// <summary>
		/// An abstraction for a single bar of the stacked bar control
		/// </summary>
		[Obfuscation]
		public class CBar : BaseBindingObject 
		{
			public const string ColorPropName = "Color";
			public const string ValuePropName = "Value";
			public const string TextColorPropName = "TextColor";
			public const string ToolTipTextPropName = "ToolTipText";
			public const string ResizeBarPropName = "ResizeBar";
			public const string BarAreaPropName = "BarArea";

			private Color _color;
			private Color _textColor;
			private double _value;
			private string _toolTipText;
			private Rectangle _barArea;

			public CBar(Color color) : this(color, Color.Empty, string.Empty) { }
			public CBar(Color color, Color textColor) : this(color, textColor, string.Empty) { }
			public CBar(Color color, Color textColor, string toolTipText) : this(color, textColor, toolTipText, null) { }
			/// <summary>
			/// Without a value the bar starts at 0.0, which OnPaint skips when drawing.
			/// </summary>
			public CBar(Color color, Color textColor, string toolTipText, params object[] toolTipTextArgs) : this(0.0, color, textColor, toolTipText, toolTipTextArgs) { }
			public CBar(double value, Color color) : this(value, color, Color.Empty) { }
			public CBar(double value, Color color, Color textColor) : this(value, color, textColor, string.Empty) { }
			public CBar(double value, Color color, Color textColor, string toolTipText) : this(value, color, textColor, toolTipText, null) { }
			public CBar(double value, Color color, Color textColor, string toolTipText, params object[] toolTipTextArgs)
			{
				Value = value;
				Color = color;
				TextColor = textColor;
				ToolTipText = toolTipText;
				TooltipTextArgs = toolTipTextArgs;
			}
			public Color Color
			{
				get { return _color; }
				set
				{
					if (_color != value)
					{
						_color = value;
						RaisePropertyChanged(ColorPropName);
					}
				}
			}
			public Color TextColor
			{
				get { return _textColor; }
				set
				{
					if (_textColor != value)
					{
						_textColor = value;
						RaisePropertyChanged(TextColorPropName);
					}
				}
			}
			public double Value
			{
				get
				{ return _value; }
				set
				{
					if (_value != value)
					{
						_value = value;
						RaisePropertyChanged(ValuePropName);
					}
				}
			}
			/// <summary>
			/// the tool tip of the bar
			/// </summary>
			public string ToolTipText
			{
				get { return GetTooltip(); }
				set
				{
					if (_toolTipText != value)
					{
						_toolTipText = value;
						RaisePropertyChanged(ToolTipTextPropName);
					}
				}
			}

			/// <summary>
			/// params passed to String.Format when _toolTipText is returned from property ToolTipText
			/// </summary>
			public object[] TooltipTextArgs { get; set; }

			/// <summary>
			/// the rectangle representing the bar
			/// </summary>
			public Rectangle BarArea
			{
				get { return _barArea; }
				set
				{
					if (_barArea != value)
					{
						_barArea = value;
						RaisePropertyChanged(BarAreaPropName);
					}
				}
			}

			/// <summary>
			/// bounding rectangles for which the tool tip is shown (used for overlapping rectangles)
			/// </summary>
			public Rectangle[] TooltipRegions { get; set; }

			/// <summary>
			/// Empty rectangles, such as an unfilled second BelowBar slot, contain no point and
			/// never match.
			/// </summary>
			public bool ChallengeTooltip(Point p)
			{
				if (TooltipRegions == null)
					return false;

				for (int i = 0; i < TooltipRegions.Length; ++i)
					if (TooltipRegions[i].Contains(p))
						return true;

				return false;
			}

			/// <summary>
			/// With no arguments the raw text is returned, so braces in it are not interpreted.
			/// With arguments it is formatted, and a format failure is logged and falls back to the
			/// raw text.
			/// </summary>
			private string GetTooltip()
			{
				if (TooltipTextArgs == null || TooltipTextArgs.Length == 0)
					return _toolTipText;

				try
				{
					return String.Format(_toolTipText, TooltipTextArgs);
				}
				catch (Exception ex)
				{
					qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "StackedBarsControl.Bar GetTooltip");
					return _toolTipText;
				}
			}
		}	//end of CBar

		private enum MouseMode
		{
			None,
			Resizing
		}

		/// <summary>
		/// Handles repositioning an edge between two bars in the control
		/// </summary>
		public class BarResizer : IDisposable
		{
			/// <summary>
			/// The pointer X must be within 1 pixel of the edge (distance below 2) to grab it.
			/// </summary>
			private const int RightEdgeResizeMargin = 2;

			public CBar LeftHandBar { get; private set; }
			public CBar RightHandBar { get; private set; }
			public Point EdgePosition { get; private set; }
			public Point MostRightPosition { get; private set; }
			/// <summary>
			/// Value of bars not linked with this resizer
			/// </summary>
			public double UnaffectedValue { get; set; }

			public BarResizer(CBar left, CBar right)
			{
				LeftHandBar = left;
				RightHandBar = right;
				InitBar(right);
			}

			/// <summary>
			/// Acts only on the right-hand bar. EdgePosition becomes its left edge and
			/// MostRightPosition its right edge, both taken from the last painted BarArea.
			/// </summary>
			public void InitBar(CBar bar)
			{
				if (bar == null)
					return;

				if (bar == RightHandBar)
				{
					MostRightPosition = new Point(bar.BarArea.X + bar.BarArea.Width, bar.BarArea.Y);
					EdgePosition = new Point(bar.BarArea.X, bar.BarArea.Y);
				}
			}

			/// <summary>
			/// The edge is the right bar's left X; the point must also lie within that bar's
			/// vertical span, bounds inclusive.
			/// </summary>
			public bool ChallengeResize(Point p)
			{
				if (LeftHandBar == null || RightHandBar == null)
					return false;

				if (Math.Abs(p.X - RightHandBar.BarArea.X) < RightEdgeResizeMargin)
				{
					return p.Y >= RightHandBar.BarArea.Y && p.Y <= (RightHandBar.BarArea.Y + RightHandBar.BarArea.Height);
				}
				return false;
			}

			/// <summary>
			/// Converts the pointer's distance from the left bar's start into a value at totalValue
			/// / width per pixel. It clamps that between minPct of the total and what the pair may
			/// share, and gives the rest to the right bar. Example: total 100, width 200, left bar
			/// at x 2, pointer at 82, UnaffectedValue 40, minPct 5 give left 40 and right 20. The
			/// right bar has no minimum and can reach 0.
			/// </summary>
			public void MoveEdge(Point p, double totalValue, float width, double minPct)
			{
				double leftValue = (p.X - LeftHandBar.BarArea.X) * (totalValue / width);
				double minValue = minPct * totalValue / 100.0;

				double totalRemaining = totalValue - UnaffectedValue;
				// restrict
				if (leftValue < minValue)
					leftValue = minValue;
				else if (leftValue > totalRemaining)
					leftValue = totalRemaining;

				double rightValue = totalValue - UnaffectedValue - leftValue;
				if (rightValue < 0)
					rightValue = 0;
				EdgePosition = p;
				LeftHandBar.Value = leftValue;
				RightHandBar.Value = rightValue;
			}

			/// <summary>
			/// Drops the bar references, after which ChallengeResize returns false.
			/// </summary>
			public void Dispose()
			{
				LeftHandBar = null;
				RightHandBar = null;
			}
		}
	}

	[Obfuscation]
	public delegate void BarResizedHandler(object sender, BarResizedEventArgs e);

	/// <summary>
	/// Event arguments supplied when a bar has been resized
	/// </summary>
	public class BarResizedEventArgs : EventArgs
	{
        public StackedBarsControl.CBar Left { get; private set; }
        public StackedBarsControl.CBar Right { get; private set; }
		/// <summary>
		/// Value of the total bar
		/// </summary>
		public double TotalValue { get; private set; }
        /// <summary>
        /// TotalValue is Sum when positive, otherwise the total of all bar values when the drag
        /// ends.
        /// </summary>
        public BarResizedEventArgs(StackedBarsControl.CBar left, StackedBarsControl.CBar right, double totalValue)
		{
			Left = left;
			Right = right;
			TotalValue = totalValue;
		}
	}
}
