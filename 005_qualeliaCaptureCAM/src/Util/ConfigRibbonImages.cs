using System.Drawing;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Util
{
    /// <summary>
    /// The configuration ribbon's small images (configribbon_small strip), by ConfigRibbonImageIndex.
    /// </summary>
    public static class ConfigRibbonImages
    {
        static ImageList _small;

        static ConfigRibbonImages()
        {
            _small = new ImageList();
            _small.ImageSize = new Size(16, 16);
            _small.ColorDepth = ColorDepth.Depth32Bit;
            _small.Images.AddStrip(Properties.Resources.configribbon_small);
        }

        /// <summary>
        /// Returns null when the index is outside the strip.
        /// </summary>
        public static Image GetSmallImage(ConfigRibbonImageIndex imageIndex)
        {
            int index = (int)imageIndex;
            if (_small.Images.Count <= index)
                return null;
            return _small.Images[index];
        }
    }
}
