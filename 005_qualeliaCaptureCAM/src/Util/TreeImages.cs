/*
 * Loads a single image strip resource into a shared 16×16, 32-bit ImageList when the type is first
 * used. Images are looked up by the position given by a TreeImageIndex value. GetIcon turns an
 * image into an Icon on its first request and caches it per index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Util
{
    public static class TreeImages
    {
        static TreeImages()
        {
            _list = new ImageList();
            _list.ImageSize = new Size(16, 16);
            _list.ColorDepth = ColorDepth.Depth32Bit;
            // AddStrip splits the strip into 16-pixel-wide images, so an index is the image's
            // position in the strip.
            _list.Images.AddStrip(Properties.Resources.tree);
        }

        static ImageList _list;

        public static ImageList ImageList
        {
            get { return _list; }
        }


        public static Image GetImage(TreeImageIndex imageIndex)
        {
            int index = (int)imageIndex;
            // An index past the end of the list gives null instead of throwing.
            if (_list == null || _list.Images.Count <= index)
                return null;
            return _list.Images[index];
        }

        /// <summary>
        /// Created on the first successful GetIcon call; each index keeps the icon from its first
        /// request.
        /// </summary>
        static Dictionary<TreeImageIndex, Icon> _icons;
        public static Icon GetIcon(TreeImageIndex imageIndex)
        {
            var image = GetImage(imageIndex) as Bitmap;
            try
            {
                // A missing image is reported through the catch below: it is logged without a
                // dialog and null is returned.
                if (image == null)
                    throw new Exception("Image not found");

                Icon icon = null;
                if (_icons != null)
                {
                    if (_icons.TryGetValue(imageIndex, out icon))
                        return icon;
                }
                else
                {
                    _icons = new Dictionary<TreeImageIndex, Icon>();                
                }
                // Wraps the icon handle created from the bitmap; the cached Icon is returned for
                // every later request of the same index.
                icon = Icon.FromHandle(image.GetHicon());
                _icons.Add(imageIndex, icon);

                return icon;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "TreeImages GetIcon for image {0}", imageIndex);
                return null;
            }


        }

    }
}
