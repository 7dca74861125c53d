using System;
using System.Drawing;
using System.Runtime.InteropServices.ComTypes;
using qualelia.CaptureCAM.Data;

namespace qualelia.CaptureCAM
{
    namespace PlayerComponents
    {
        /// <summary>
        /// Implements DisplayHandler, which 'control' the display capabilities. It handles:
        /// 1) Video zooming and panning
        /// 2) Image adjustments
        /// 3) Video orientation (flipping and rotating)
        /// 4) Overlays
        /// </summary>
        public class DisplayHandler : IDisposable
        {
            /// <summary>
            /// When true, the picture is letterboxed to the video's aspect ratio by
            /// MaintainAspectRatio; when false, it fills the given rectangle.
            /// </summary>
            private bool bKeepAR;
            /// <summary>
            /// Stored in relative units from 0 to relativeSize (10000) on each axis, not in pixels,
            /// after rotation and flip are applied. For example, pixel (320,240) in a 640x480 image
            /// is stored as (5000,5000).
            /// </summary>
            private Point zoomCenter;
            /// <summary>
            /// A value of zero or less means "not zoomed"; a factor of 1 is stored as -1, so
            /// ZoomFactor still reports 1.
            /// </summary>
            private double zoomFactor;
            private readonly double relativeSize = 10000.0;
            private CImageAdjustment imageAdj;
            private CImageOverlay imageOverlay;
            private bool bFlip;
            private int iRotation;

            private unsafe CCPlayer parent;
            private unsafe CDSGraphManager* graph;

            public unsafe DisplayHandler(CCPlayer player, CDSGraphManager* graph)
            {
                if (player == null)
                    throw new Exception("Unreferenced CCPlayer passed in DisplayHandler ctor");

                parent = player;
                this.graph = graph;
                bKeepAR = true;
                // Starts un-zoomed (see zoomFactor); ZoomFactor will report 1.
                zoomFactor = -1.0;
                zoomCenter = Point.Empty;
                imageAdj = new CImageAdjustment(player, graph);
                imageOverlay = new CImageOverlay(parent, graph);
                iRotation = 0;
                bFlip = false;
            }

            #region Overrides

            protected virtual unsafe void Dispose(bool bDisposing)
            {
                if (bDisposing)
                {
                    //dispose managed resources
                    if (imageOverlay != null)
                    {
                        // Destroy runs before Dispose and the field is nulled so overlay teardown
                        // happens only once.
                        imageOverlay.Destroy();
                        (imageOverlay as IDisposable)?.Dispose();
                        imageOverlay = null;
                    }
                    
                    imageAdj?.Dispose();

                    // Only the references are cleared; the graph is not freed here. Members that
                    // use parent throw after disposal.
                    graph = null;
                    parent = null;
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion

            #region Properties

            public bool KeepAspectRatio
            {
                get { return bKeepAR; }
                set
                {
                    // Only a real change triggers a size update on the player.
                    if (bKeepAR == value) return;
                    bKeepAR = value;
                    parent.UpdateSize();
                }
            }

            /// <summary>
            /// The display rectangle. This is the actual rectangle in the control used to display video.
            /// </summary>
            public Rectangle DisplayRectangle
            {
                get { return CalculateDisplayRectangle(); }
            }

            /// <summary>
            /// The zoom rectangle. This is the rectangle (in the physical video space) that is displayed. 
            /// </summary>
            public Rectangle ZoomRectangle
            {
                get { return CalculateZoomRectangle(); }
            }

            /// <summary>		
            /// The absolute point in the video image that the display is centered at.
            /// </summary>
            public Point ZoomCenter
            {
                get
                {
                    int x = zoomCenter.X;
                    int y = zoomCenter.Y;
                    // When not zoomed, the stored value is returned as is, with no conversion to
                    // pixels.
                    if (zoomFactor <= 0) return zoomCenter; // so zoomCenter is used for NoZoom case
                    int nImageWidth = parent.ImageWidth;
                    int nImageHeight = parent.ImageHeight;

                    // This is the inverse of the transform in SetZoom, applied in reverse order:
                    // flip first, then rotation about the centre (half = 5000). It turns the
                    // stored value back into unrotated image coordinates.
                    switch (iRotation)
                    {
                        default: // ° rotations
                            int half = (int)relativeSize / 2;
                            x -= half;
                            y -= half;

                            if (bFlip)
                            {
                                // At 180 degrees the flip mirrors x; at 90 and 270 it mirrors y,
                                // because the axes are swapped.
                                if (iRotation == 180) x = -x;
                                else y = -y;
                            }

                            if (iRotation == 90)
                            {
                                int tmp = x;
                                x = y;
                                y = -tmp;
                            }
                            else if (iRotation == 270)
                            {
                                int tmp = x;
                                x = -y;
                                y = tmp;
                            }
                            else
                            {
                                x = -x;
                                y = -y;
                            }

                            x += half;
                            y += half;

                            break;
                        case 0: //normal case
                            // With no rotation, a flip only mirrors x about the full width. For
                            // example, 3000 becomes 7000.
                            if (bFlip) x = (int)(relativeSize - x);

                            break;
                    }

                    double dRelativeSize = relativeSize;
                    // Converts relative units to pixels. For example, 2500 of 10000 on a 640-wide
                    // image gives 160.
                    Point zoomCenterAbsolute = new Point((int)(x / dRelativeSize * nImageWidth), (int)(y / dRelativeSize * nImageHeight));

                    return zoomCenterAbsolute;
                }
            }

            /// <summary>
            /// The value of the zoom factor. 
            /// </summary>
            public double ZoomFactor
            {
                get { return Math.Abs(zoomFactor); }
            }

            /// <summary>
            /// Set the display zoom factor and center, the center is defined in absolute coordinate in the physical video space.
            /// </summary>
            public void SetZoom(Point zoomCenter, double zoomFactor)
            {
                // A factor of exactly 1 is treated as "no zoom" and stored as -1.
                this.zoomFactor = zoomFactor == 1 ? -1.0 : zoomFactor;
                var imageWidth = parent.ImageWidth;
                var imageHeight = parent.ImageHeight;
                double factorX = (double)zoomCenter.X / imageWidth;
                int x = (int)(relativeSize * factorX);
                double factorY = (double)zoomCenter.Y / imageHeight;
                int y = (int)(relativeSize * factorY);

                if (this.zoomFactor > 0 && parent.Format != null)
                {
                    double relativeSizeD = relativeSize;
                    // This is half the visible window in relative units. The centre is clamped so
                    // the window stays inside the image. For example, at zoom 4 half is 1250, so x
                    // is kept between 1250 and 8750.
                    int half = (int)(relativeSizeD / zoomFactor * 0.500);
                    x = x - half >= 0 ? x : half;
                    if ((half + x) > relativeSizeD) x = (int)(relativeSizeD - half);
                    y = y - half >= 0 ? y : half;
                    if ((half + y) > relativeSizeD) y = (int)(relativeSizeD - half);

                    // The rotation and flip are applied here, after clamping, so the stored centre
                    // is in displayed orientation. The -5000/+5000 offsets rotate about the centre
                    // of the 10000 range. The ZoomCenter getter undoes this in reverse order.
                    switch (iRotation)
                    {
                        default: // ° rotations
                            x += -5000;
                            y += -5000;

                            if (iRotation == 90)
                            {
                                int tmp = x;
                                x = -y;
                                y = tmp;
                            }
                            else if (iRotation == 270)
                            {
                                int tmp = x;
                                x = y;
                                y = -tmp;
                            }
                            else
                            {
                                x = -x;
                                y = -y;
                            }

                            if (bFlip)
                            {
                                if (iRotation == 180) x = -x;
                                else y = -y;
                            }

                            x += 5000;
                            y += 5000;

                            break;
                        case 0: //normal case
                            if (bFlip) x = (int)(relativeSize - x); //end normal case

                            break;
                    }
                }

                this.zoomCenter.X = x;
                this.zoomCenter.Y = y;

                // update display position 
                CalculateDisplayRectangle();
                parent.UpdateGraphWindowPosition();
            }

            /// <summary>
            /// The image adjustment filters. It contains properties used for adjusting the color of the image. 
            /// </summary>
            public CImageAdjustment ImageAdjustment
            {
                get { return imageAdj; }
            }

            /// <summary>
            /// Indicate if image adjustment is supported by the current display mode. They are supported only for PLANAR (YUV) output modes.
            /// </summary>
            public unsafe bool IsImageAdjustmentSupported => GlobalFunctions.cds_is_image_adjustment(graph);

            /// <summary>
            /// The video rotation. The rotation angle can be:  0 (no rotation), 90, 180 or 270 degree. 
            /// </summary>
            public unsafe int Rotation
            {
                get { return iRotation; }
                set
                {
                    // The value is not range-checked. It is pushed to the graph together with the
                    // current flip, and only once a graph exists.
                    iRotation = value;
                    if (graph != null)
                        GlobalFunctions.cds_set_orientation(graph, value, bFlip);
                }
            }


            /// <summary>
            /// Flip the video image. Based on the specified rotation, the video image can be flipped vertically or horizontally using this property. 
            /// </summary>
            public unsafe bool Flip
            {
                get { return bFlip; }
                set
                {
                    bFlip = value;
                    if (graph != null)
                        GlobalFunctions.cds_set_orientation(graph, iRotation, value);
                }
            }

            /// <summary>
            /// The image overlay. This can be used to manage (add or remove) bitmap overlays on the video display (mainly used for manufacturer logo overlays).
            /// </summary>
            public CImageOverlay ImageOverlay
            {
                get { return imageOverlay; }
            }

            #endregion

            #region Properties (internal)

            /// <summary>
            /// Indicate if video displayed is zoomed in. 
            /// </summary>
            internal bool IsZoomed => zoomFactor > 0;

            #endregion

            #region Methods

            /// <summary>
            /// Fits a rectangle of the video's aspect ratio inside srcRect and centres it.
            /// Dimensions are swapped for 90 and 270 degrees. For example, an 800x600 area with
            /// 1920x1080 video gives 800x450 at y offset 75. With a null format, srcRect is
            /// returned unchanged.
            /// </summary>
            internal Rectangle MaintainAspectRatio(Rectangle srcRect, VideoFormat format)
            {
                Rectangle rect = srcRect;

                if (format != null)
                {
                    int w = format.Width;
                    int h = format.Height;

                    int rotation = iRotation;
                    if (rotation == 90 || rotation == 270)
                    {
                        int tmp = w;
                        w = h;
                        h = tmp;
                    }

                    // The axis with the smaller scale limits the size; the other axis is padded
                    // equally on both sides.
                    if (((double)srcRect.Width / w) <= ((double)srcRect.Height / h))
                    {
                        rect.Size = new Size(srcRect.Width, (int)(srcRect.Width * ((double)h / w)));
                        int y = (srcRect.Height - rect.Height) / 2;
                        rect.Location = new Point(srcRect.X, srcRect.Y + y);
                    }
                    else
                    {
                        rect.Size = new Size((int)(srcRect.Height * ((double)w / h)), srcRect.Height);
                        int x = (srcRect.Width - rect.Width) / 2;
                        rect.Location = new Point(srcRect.X + x, srcRect.Y);
                    }
                }

                return rect;
            }

            /// <summary>
            /// Set the relative display zoom factor and center.
            /// </summary>
            internal void SetRelativeZoom(Point zoomCenter, double zoomFactor)
            {
                // we need to update window position even if setting is same so zooming is done correctly when video is flipped/rotated
                this.zoomFactor = zoomFactor == 1 ? -1.0 : zoomFactor;
                // Taken as already in relative units (0 to 10000), with no clamping or rotation,
                // unlike SetZoom.
                this.zoomCenter = zoomCenter;

                // update display position 
                CalculateDisplayRectangle();
                parent.UpdateGraphWindowPosition(); 
            }

            #endregion

            #region Calculation (private)

            /// <summary>
            /// Calculate the display rectangle based on current zoom settings.
            /// </summary>
            /// <returns> The video image rectangle. Set as the control's client rectangle. </returns>
            private Rectangle CalculateDisplayRectangle()
            {
                int nImageWidth = parent.ImageWidth;
                int nImageHeight = parent.ImageHeight;

                // When not zoomed, the whole image is shown.
                if (zoomFactor <= 0)
                {
                    return new Rectangle(0, 0, nImageWidth, nImageHeight);
                }

                double relativeSizeD = relativeSize;
                // This is the visible span in relative units. For example, zoom 2 gives 5000, so
                // half is 2500.
                int zoomedSize = (int)(relativeSizeD / zoomFactor);
                int half = zoomedSize / 2;

                int x = zoomCenter.X;
                int y = zoomCenter.Y;

                x -= half;
                // Clamping at the low edge also writes back to zoomCenter, so this getter can
                // change state.
                if (x < 0)
                {
                    x = 0;
                    zoomCenter.X = half;
                }

                y -= half;
                if (y < 0)
                {
                    y = 0;
                    zoomCenter.Y = half;
                }

                double amount = zoomedSize / relativeSizeD;
                // For example, at zoom 2 with centre 5000 on a 640x480 image, the result is
                // (160,120,320,240).
                return new Rectangle((int)(x / relativeSizeD * nImageWidth), (int)(y / relativeSizeD * nImageHeight), (int)(nImageWidth * amount), (int)(nImageHeight * amount));
            }

            /// <summary>
            /// Calculate the display zoom window size and location based on current zoom settings.
            /// </summary>
            /// <returns> The absolute coordinates of the portion of the video image to be displayed. </returns>
            private Rectangle CalculateZoomRectangle()
            {
                int nImageWidth = parent.ImageWidth;
                int nImageHeight = parent.ImageHeight;

                if (zoomFactor <= 0)
                {
                    return new Rectangle(0, 0, nImageWidth, nImageHeight);
                }

                // Uses the pixel-space centre from ZoomCenter, so the result is in unrotated image
                // coordinates.
                Point point = ZoomCenter;
                int x = point.X;
                int y = point.Y;
                double zoom = zoomFactor;
                // For example, a 640-wide image at zoom 2 gives a 320-wide window.
                int w = (int)(nImageWidth / zoom);
                int h = (int)(nImageHeight / zoom);
                x -= w / 2;
                x = x >= 0 ? x : 0;
                y -= h / 2;
                y = y >= 0 ? y : 0;
                return new Rectangle(x, y, w, h);
            }

            #endregion
        }
    }
}
