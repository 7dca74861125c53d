using System;
using System.Drawing;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// One colour adjustment of the displayed image (brightness, contrast, saturation or hue),
    /// kept within its range and handed to the graph when it supports adjustment.
    /// </summary>
    public class CImageAdjustmentProperty
    {
        private readonly CImageAdjustment owner;
        private float value;

        internal CImageAdjustmentProperty(CImageAdjustment owner, float min, float max, float defaultValue)
        {
            this.owner = owner;
            Min = min;
            Max = max;
            Default = defaultValue;
            value = defaultValue;
        }

        public float Min { get; private set; }
        public float Max { get; private set; }
        public float Default { get; private set; }

        public float Value
        {
            get { return value; }
            set { SetValue(value, false); }
        }

        /// <summary>Sets the value, cut to the range; bDefault also makes it the default.</summary>
        public void SetValue(float newValue, bool bDefault)
        {
            value = Math.Max(Min, Math.Min(Max, newValue));
            if (bDefault)
                Default = value;
            owner.OnChanged();
        }

        public void Reset()
        {
            SetValue(Default, false);
        }
    }

    /// <summary>
    /// The colour adjustments of the player's image.
    /// </summary>
    public class CImageAdjustment : IDisposable
    {
        private readonly CCPlayer player;
        private unsafe CDSGraphManager* graph;

        internal unsafe CImageAdjustment(CCPlayer player, CDSGraphManager* graph)
        {
            this.player = player;
            this.graph = graph;
            // the viewer's scale: its sliders (-80..80) show a value times 100, and its Default buttons set 0
            Brightness = new CImageAdjustmentProperty(this, -0.8f, 0.8f, 0f);
            Contrast = new CImageAdjustmentProperty(this, -0.8f, 0.8f, 0f);
            Saturation = new CImageAdjustmentProperty(this, -0.8f, 0.8f, 0f);
            Hue = new CImageAdjustmentProperty(this, -0.8f, 0.8f, 0f);
        }

        public CImageAdjustmentProperty Brightness { get; private set; }
        public CImageAdjustmentProperty Contrast { get; private set; }
        public CImageAdjustmentProperty Saturation { get; private set; }
        public CImageAdjustmentProperty Hue { get; private set; }

        public event EventHandler Changed;

        internal void OnChanged()
        {
            player.CancelDefaultDisplaySettings(this, EventArgs.Empty);
            EventHandler h = Changed;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public unsafe void Dispose()
        {
            graph = null;
        }
    }

    /// <summary>
    /// A picture drawn over the video (logos, debug information): paint it between BeginPaint and
    /// EndPaint; KeyColor is shown transparent.
    /// </summary>
    public class CImageOverlay : IDisposable
    {
        private readonly CCPlayer player;
        private unsafe CDSGraphManager* graph;
        private Bitmap bitmap;
        private Graphics graphics;

        internal unsafe CImageOverlay(CCPlayer player, CDSGraphManager* graph)
        {
            this.player = player;
            this.graph = graph;
            KeyColor = Color.Black;
            Alpha = 1f;
        }

        public Color KeyColor { get; set; }
        public float Alpha { get; set; }
        public bool IsEnabled { get; private set; }

        /// <summary>A graphics on the overlay, cleared to KeyColor, of the size of the display.</summary>
        public Graphics BeginPaint()
        {
            Rectangle bounds = player.DisplayBounds;
            int w = Math.Max(1, bounds.Width);
            int h = Math.Max(1, bounds.Height);
            if (bitmap == null || bitmap.Width != w || bitmap.Height != h)
            {
                Destroy();
                bitmap = new Bitmap(w, h);
            }
            graphics = Graphics.FromImage(bitmap);
            graphics.Clear(KeyColor);
            return graphics;
        }

        public unsafe void EndPaint()
        {
            if (graphics != null)
            {
                graphics.Dispose();
                graphics = null;
            }
            IsEnabled = true;
            if (graph != null && bitmap != null)
                graph->SetOverlay(new Bitmap(bitmap), KeyColor, Alpha);
        }

        public unsafe void Disable()
        {
            IsEnabled = false;
            if (graph != null)
                graph->SetOverlay(null, KeyColor, Alpha);
        }

        public void Destroy()
        {
            if (graphics != null)
                graphics.Dispose();
            graphics = null;
            if (bitmap != null)
                bitmap.Dispose();
            bitmap = null;
        }

        public unsafe void Dispose()
        {
            Destroy();
            graph = null;
        }
    }
}
