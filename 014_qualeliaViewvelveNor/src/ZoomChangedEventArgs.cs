/*
 * Carries the center point and factor of a zoom change to event handlers as values fixed by the
 * constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    public class ZoomChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The setters are private, so one handler cannot alter the values that other subscribers
        /// see.
        /// </summary>
        public Point ZoomCenter { get; private set; }
        public double ZoomFactor { get; private set; }

        public ZoomChangedEventArgs(Point zoomCenter, double zoomFactor)
        {
            ZoomCenter = zoomCenter;
            ZoomFactor = zoomFactor;
        }
    }
}
