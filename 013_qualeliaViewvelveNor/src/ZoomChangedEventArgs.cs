/*
 * Carries the center point and factor of a zoom change to event handlers; both are set once by the
 * constructor.
 */
using System;
using System.Drawing;

namespace qualelia.View.velveNor
{
    public class ZoomChangedEventArgs : EventArgs
    {
        public Point ZoomCenter { get; private set; }
        public double ZoomFactor { get; private set; }

        public ZoomChangedEventArgs(Point zoomCenter, double zoomFactor)
        {
            ZoomCenter = zoomCenter;
            ZoomFactor = zoomFactor;
        }
    }
}
