/*
 * Draws a vertical color legend: a 20-pixel gradient bar built from a sorted copy of the color
 * mappings, with tick marks and labels to its right. UpdateMapping takes a new mapping only when
 * its ValidationTime differs, resets the cached tick and font state and forces a repaint. OnPaint
 * computes the ticks and label font once per mapping, places the bar between label-height margins,
 * fills it with a multi-stop gradient and thins out labels that would overlap. With no mappings, a
 * single mapping or an empty key range, it fills the area plainly and stops.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM
{
	class CColorMapLegend : Control
	{
		#region private members
		/// <summary>
		/// Alpha 0, so filling with this brush lets the background show through.
		/// </summary>
		private static SolidBrush TransparentBrush = new SolidBrush(Color.FromArgb(0));
		private static SolidBrush LabelBrush = new SolidBrush(Color.Wheat);
		private static Pen ScaleBorderPen = new System.Drawing.Pen(Color.Black, 3);
		private static Pen TicksPen = new System.Drawing.Pen(Color.Wheat, 3);
		private ColorMappings mapping = null;
		private List<ColorMap> gradients = null;
		/// <summary>
		/// UpdateMapping clears this flag and the first paint of a mapping sets it, so ticks, font
		/// and text size are computed once per mapping, not on every paint.
		/// </summary>
		private bool bGradientsInitialized = false;
		private bool bTicksCalculated = false;
		private double tickPct = 0;
		private int iStart = 0;
		/// <summary>
		/// Size of the widest tick label in the chosen font; textHeight also sets the top and
		/// bottom margins of the bar.
		/// </summary>
		private int textWidth = 0;
		private int textHeight = 0;
		private Font scalefont = null;
		private List<ScaleTick> ticks = null;
		private string uom = "°C";
		#endregion

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (scalefont != null)
					{
						scalefont.Dispose();
						scalefont = null;
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region public methods
		public CColorMapLegend()
		{
			bool objectCreated = false;
			try
			{
				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
				this.Width = 70;
				mapping = null;
				gradients = null;
				bGradientsInitialized = false;
				bTicksCalculated = false;
				textWidth = 0;
				textHeight = 0;
				scalefont = null;
				ticks = null;
				tickPct = 0;
				iStart = 0;
				uom = "°C";
				objectCreated = true;
			}
			finally
			{
				if (!objectCreated)//constructor failed, objects already allocated
					Dispose(true);
			}
		}
		public void UpdateMapping(ColorMappings colormapping)
		{
			// A mapping with the same ValidationTime as the current one is ignored, so repeated
			// calls with unchanged data cause no repaint.
			if (mapping == null || mapping.ValidationTime != colormapping.ValidationTime)
			{
				bGradientsInitialized = false;
				bTicksCalculated = false;
				this.gradients = null;
				this.ticks = null;
				mapping = colormapping;
				if(mapping.Mappings != null)
				{
					// Sorting a copy leaves the caller's Mappings order untouched; OnPaint treats
					// the first and last sorted entries as the lowest and highest key.
					List<ColorMap> m = new List<ColorMap>(mapping.Mappings);
					this.gradients = m;
					m.Sort();
				}
				Invalidate();
				// Update after Invalidate paints at once instead of waiting for the next paint
				// message.
				Update();
			}
		}
		#endregion

		#region overrides to make legend behave
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = this.ClientRectangle;
			if (gradients == null || gradients.Count == 0)
			{
				e.Graphics.FillRectangle(TransparentBrush, r);
				return;
			}
			int iCountOfMappings = gradients.Count;
			if (iCountOfMappings == 1)
			{
				using (SolidBrush b = new SolidBrush(Color.FromArgb(gradients[0].ColorCodeRgb)))
					e.Graphics.FillRectangle(b, r);
				return;
			}
			double minVal = gradients[0].Key;
			double maxVal = gradients[iCountOfMappings - 1].Key;
			if (maxVal <= minVal)
			{
				e.Graphics.FillRectangle(TransparentBrush, r);
				return;
			}

			#region draw legend scale

			// Maps a key to 0..1 along the scale: with keys 20..120, key 70 gives 70/100 - 20/100
			// = 0.5, so the fraction runs from 0 at the lowest key to 1 at the highest.
			double pixelsPerMeasureValue = 1.0 / (maxVal - minVal);
			double pixelOffset = minVal / (minVal - maxVal);

			Color[] colors = new Color[iCountOfMappings];
			float[] positions = new float[iCountOfMappings];

			#region calculate ticks
			if (!bGradientsInitialized)
			{
				// Runs on the first paint after a mapping change; the font size picked here stays
				// until the next UpdateMapping, even if the control is resized.
				bTicksCalculated = AxisCalculator.CalculateTicks(minVal, maxVal, uom, ref ticks, ref tickPct, ref iStart);
				if (bTicksCalculated)
				{
					if (scalefont != null)
					{
						scalefont.Dispose();
						scalefont = null;
					}
					float fLabelSize = 14;
					scalefont = new Font("Tahoma", 14);
					int textW = 0;
					string labelTxt = "";
					foreach (ScaleTick tick in ticks)
					{
						SizeF labelsize = e.Graphics.MeasureString(tick.LabelText, scalefont);
						int t = (int)(labelsize.Width + 0.5);
						if (t > textW)
						{
							textW = t;
							labelTxt = tick.LabelText;
						}
					}
					SizeF totalLabelSize = new SizeF();
					SizeF biggestLabelSize = e.Graphics.MeasureString(labelTxt, scalefont);
					totalLabelSize = biggestLabelSize;
					// Keeps 30 pixels for the bar and tick marks. Example: at the default width of
					// 70, a 60-pixel widest label exceeds 40, so the font drops from 14 in steps
					// of 0.5 points until the label fits or the size reaches 5.
					int iMaxWidth = r.Width - 30;
					if ((int)(totalLabelSize.Width + 0.5) > iMaxWidth)
					{
 						while (fLabelSize > 5)
						{
							fLabelSize -= 0.5f;
							scalefont.Dispose();
							scalefont = new Font("Tahoma", fLabelSize);
							biggestLabelSize = e.Graphics.MeasureString(labelTxt, scalefont);
							totalLabelSize = biggestLabelSize;
							if ((int)(totalLabelSize.Width + 0.5) <= iMaxWidth)
								break;
						}
					}
					textWidth = (int)(totalLabelSize.Width + 0.5);
					textHeight = (int)(totalLabelSize.Height + 0.5);
				}
				bGradientsInitialized = true;
			}
			#endregion

			//calculate the pure scale rectangle
			Rectangle scaleRect = new Rectangle();
			scaleRect.X = r.X;
			// Moves the bar down by one label height and shortens it by two, so labels centred on
			// the end ticks stay inside the control.
			scaleRect.Y = r.Y + textHeight;
			scaleRect.Width = 20;
			scaleRect.Height = r.Height - 2*textHeight;

			for (int i = 0; i < iCountOfMappings; i++)
			{
				Color c = Color.FromArgb(gradients[i].ColorCodeRgb);
				// Both arrays are filled in reverse because the vertical gradient runs top to
				// bottom: with keys 20, 70, 120 the positions become 0, 0.5, 1 and the top color
				// is that of key 120. ColorBlend needs positions that start at 0 and end at 1,
				// which the lowest and highest keys supply.
				colors[iCountOfMappings - 1 - i] = c;
				float p = (float)(gradients[i].Key * pixelsPerMeasureValue + pixelOffset);
				positions[iCountOfMappings - 1 - i] = 1f - p;
			}
			LinearGradientBrush b1 = new LinearGradientBrush(scaleRect, colors[iCountOfMappings - 1], colors[0], LinearGradientMode.Vertical);
			// Create a color blend.

			ColorBlend cblend = new ColorBlend();
			cblend.Colors = colors;
			cblend.Positions = positions;
			b1.InterpolationColors = cblend;
			e.Graphics.FillRectangle(b1, scaleRect);
			b1.Dispose();

			e.Graphics.DrawRectangle(ScaleBorderPen, scaleRect);
			#endregion

			#region draw ticks & labels
			if (bTicksCalculated)
			{
				int iInvMod = 0;
				int iClientHeight = scaleRect.Height - 2; // -2 ( border )
				if (ticks.Count > 1)
				{
					//calculate how many we can skip.
					int pixelTicks = (int)Math.Abs(tickPct * iClientHeight);
					const double compactRatio = 0.8; //how close 2 labels can be
					// Shows every iInvMod-th tick. Example: textHeight 20 with ticks 10 pixels
					// apart gives ceil(20 / 8) = 3, so every third label is drawn; with ticks 30
					// pixels apart it gives ceil(20 / 24) = 1, so all are drawn.
					iInvMod = (int)Math.Ceiling(this.textHeight / (pixelTicks*compactRatio));
				}
				int iTickrightX = scaleRect.X + scaleRect.Width;
				foreach (ScaleTick tick in ticks)
				{
					// The counter starts at iStart from AxisCalculator and the field is
					// decremented once per tick, so that offset decides which ticks are kept.
					tick.ShowTick = (iInvMod > 1) ? (iStart-- % iInvMod) == 0 : true;

					if (tick.ShowTick)
					{
						tick.CalculatePosition(minVal, maxVal, scaleRect.Y + scaleRect.Height, scaleRect.Y);
						// CalcLabelPos gets the tick offset measured from the bar top; its result
						// is shifted back by scaleRect.Y into client coordinates.
						int iCenterY = AxisCalculator.CalcLabelPos(tick.Position - scaleRect.Y, textHeight, r.Height, true) + scaleRect.Y;
						e.Graphics.DrawLine(TicksPen, iTickrightX, tick.Position, iTickrightX + 8, tick.Position);
						e.Graphics.DrawString(tick.LabelText, scalefont, LabelBrush, iTickrightX + 10, iCenterY);
					}
				}
			}
			#endregion
		}
		#endregion
	}
}
