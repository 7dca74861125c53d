using System;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using System.Windows.Forms;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// This class represents a clickable button for the ribbon, which supports using a 
    /// repeater when clicking this button.
    /// </summary>
    internal class DevExpressRepeatBarButtonItem : BarButtonItem
    {
        /// <summary>
        /// The 'repeater' timer, firing each 500ms while holding the mouse button.
        /// </summary>
        private Timer tmrRepeater;
        
        /// <summary>
        /// The event that gets raised when clicking on this button.
        /// </summary>
        public event EventHandler OnBarClicked;

        /// <summary>
        /// Constructs the RepeatBarButtonItem
        /// </summary>
        /// <param name="manager">The parent RibbonBarManager object.</param>
        /// <param name="caption">The caption for this button</param>
        public DevExpressRepeatBarButtonItem(RibbonBarManager manager, string caption)
            : base(manager, caption)
        {
            // The timer starts only on press, so until then Tick never raises the click event.
            tmrRepeater = new Timer();
            tmrRepeater.Interval = 500;
            tmrRepeater.Tick += tmrRepeater_Tick;
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed as well.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && tmrRepeater != null)
            {
                tmrRepeater.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is called when the mouse has pressed down on this button.
        /// (Starts repeater action.)
        /// </summary>
        /// <param name="link">The BarItemLink object.</param>
        protected override void OnPress(BarItemLink link)
        {
            // The first repeat fires one interval after the press; the immediate action comes from
            // the release in OnClick.
            tmrRepeater.Start();
            base.OnPress(link);
        }

        /// <summary>
        /// This method is called when the mouse button is released from this button.
        /// Stops the repeater. And raises the OnBarClicked event.
        /// </summary>
        /// <param name="link">The BarItemLink object.</param>
        protected override void OnClick(BarItemLink link)
        {
            // Stopping before raising means a release always gives exactly one more event, so a
            // short click yields one event and a hold yields one per interval plus one.
            tmrRepeater.Stop();
            RaiseClickEvent();

            base.OnClick(link);
        }

        /// <summary>
        /// Changes the interval of the timer.
        /// </summary>
        /// <param name="interval">The new interval.</param>
        public void ChangeInterval(int interval)
        {
            // Changing the interval while the timer runs applies from the next tick.
            if (tmrRepeater != null)
            {
                tmrRepeater.Interval = interval;
            }
        }

        /// <summary>
        /// This method raises the OnBarClicked event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">Eventargs.</param>
        private void tmrRepeater_Tick(object sender, EventArgs e)
        {
            if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.None)
            {
                tmrRepeater.Stop();
                return;
            }

            RaiseClickEvent();
        }

        /// <summary>
        /// Raises the OnBarClicked event.
        /// </summary>
        private void RaiseClickEvent()
        {
            if (OnBarClicked != null)
            {
                OnBarClicked.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
