/*
 * Holds the event arguments for camera state changes and a zoom description that converts its
 * centre between pixel coordinates and a scale of 0 to 10000. MakeRelative and MakeAbsolute are
 * inverses. Each scales both axes, mirrors x on a flip, and for a rotated image turns the point
 * about the midpoint 5000.
 */
namespace qualelia.View.velveNor
{
    using System;
    using System.Drawing;

    internal class CamStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Camera state passed to StatusChanged listeners.
        /// </summary>
        public CamState State;

        public CamStateChangedEventArgs(CamState state)
        {
            this.State = state;
        }

    }
    internal class ZoomData
    {
        /// <summary>
        /// Zoom factor; the default constructor sets 1.
        /// </summary>
        public double Factor;
        /// <summary>
        /// Zoom centre, in pixels when IsRelative is false and in 0 to 10000 units when it is true.
        /// </summary>
        public Point Center;
        public bool IsRelative;
        /// <summary>
        /// Both axes map onto 0 to this value, whatever the image size.
        /// </summary>
        private const double relativeSize = 10000;

        public ZoomData()
        {
            this.Factor = 1;
            this.IsRelative = false;
        }

        public ZoomData(double factor, Point center, bool bIsRelative = false)
        {
            this.Factor = factor;
            this.Center = center;
            this.IsRelative = bIsRelative;
        }

        public ZoomData MakeRelative(int imageWidth, int imageHeight, bool flipped, int rotation)
        {
            //make from absolute image coordinates to [0,10000] coordinates
            if (this.IsRelative || imageWidth == 0 || imageHeight == 0)
            {
                // Returns the same instance, not a copy. Zero sizes skip the conversion, so the
                // result stays absolute.
                return this;
            }
            
            // Example for a 1920x1080 image: centre (480, 270) becomes (2500, 2500).
            int x = (int)Math.Round(this.Center.X * (relativeSize/imageWidth));
            int y = (int)Math.Round(this.Center.Y * (relativeSize/imageHeight));

            // Any non-zero rotation other than 90 or 270 is handled as 180. The point is shifted
            // so the midpoint is the origin, turned, and shifted back. For 90, (2500, 2500)
            // becomes (-2500, -2500), then (2500, -2500), then (7500, 2500).
            if (rotation != 0)
            {
                const int offset = 5000;
                x -= offset;
                y -= offset;
                if (90 == rotation)
                {
                    int temp = x;
                    x = -y;
                    y = temp;
                }
                else if (270 == rotation)
                {
                    int temp = x;
                    x = y;
                    y = -temp;
                    
                }
                else
                {
                    //rotated 180
                    x *= -1;
                    y *= -1;
                }
                if (flipped)
                {
                    if (rotation == 0 || rotation == 180)
                        x *=-1 ;
                    else 
                        y *=-1 ;
                }
                x += offset;
                y += offset;
            }
            else
            {
                if (flipped)
                    x = (int)relativeSize - x;                
            }
            return new ZoomData(this.Factor, new Point(x, y), true);
        }


        public ZoomData MakeAbsolute(int imageWidth, int imageHeight, bool flipped, int rotation)
        {
            //make from [0,10000] coordinates to absolute image coordinates
            if (!this.IsRelative)
            {
                // Returns the same instance when the centre is already in pixels.
                return this;
            }
            int x = this.Center.X;
            int y = this.Center.Y;
            if (rotation != 0)
            {
                const int offset = 5000;
                x -= offset;
                y -= offset;
                // The steps run in reverse order to MakeRelative, flip before the inverse
                // rotation, so a round trip gives the starting point back up to rounding.
                if (flipped)
                {
                    if (rotation == 0 || rotation == 180)
                        x *= -1;
                    else
                        y *= -1;
                }
                if (90 == rotation)
                {
                    int temp = x;
                    x = y;
                    y = -temp;
                }
                else if (rotation == 270)
                {
                    int temp = x;
                    x = -y;
                    y = temp;
                    
                }
                else
                {
                    //rotate 180
                    x *= -1;
                    y *= -1;
                }
                x += offset;
                y += offset;
            }
            else
            {
                if (flipped)
                    x = (int)relativeSize - x;
            }
            // Scales back by size/10000: with a 1920-pixel width, 2500 becomes 480.
            x = (int)Math.Round(x * (imageWidth / relativeSize));
            y = (int)Math.Round(y * (imageHeight / relativeSize));

            return new ZoomData(this.Factor, new Point(x, y), false);
        }
    }
}
