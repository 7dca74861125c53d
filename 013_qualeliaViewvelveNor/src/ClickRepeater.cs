using DevExpress.XtraEditors.Controls;
using System;
using System.Windows.Forms;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Helper class to repeat button clicks on mouse pressed
    /// </summary>
    public class ClickRepeater
    {
        /// <summary>
        /// Windows Forms timer, so ticks run on the UI thread that owns the buttons and RaiseClick
        /// happens there.
        /// </summary>
        private Timer tmrRepeater;
        private EditorButton button = null;
        private object btnLock;
        
        #region Singleton pattern

        private static ClickRepeater repeater;

        /// <summary>
        /// accessor for ClickRepeater instance implementing singleton pattern
        /// </summary>
        public static ClickRepeater Instance
        {
            get
            {
                // Lazily created. Dispose clears this field, so the next access builds a fresh
                // instance with a new timer.
                if (repeater == null)
                {
                    repeater = new ClickRepeater();
                }
                return repeater;
            }
        }

        /// <summary>
        /// creates instance of click repeater
        /// </summary>
        private ClickRepeater()
        {
            btnLock = new object();
            tmrRepeater = new Timer();
            // Default delay of 500 ms between repeated clicks until SetInterval changes it.
            tmrRepeater.Interval = 500;
            tmrRepeater.Tick += new EventHandler(tmrRepeater_Elapsed);
        }

        #endregion

        /// <summary>
        /// releases used resources
        /// </summary>
        public void Dispose()
        {
            if (tmrRepeater != null)
            {
                tmrRepeater.Dispose();
            }
            repeater = null;
        }

        /// <summary>
        /// repeats the click
        /// </summary>
        /// <param name="btn"></param>
        public void Repeat(EditorButton btn)
        {
            lock (btnLock)
            {
                // A later call replaces the target button without restarting the timer, so only
                // the most recent button is repeated.
                button = btn;
                if (!tmrRepeater.Enabled)
                {
                    tmrRepeater.Start();
                }
            }
        }

        /// <summary>
        /// stops the repeation
        /// </summary>
        public void Stop()
        {
            lock (btnLock)
            {
                button = null;
                if (tmrRepeater.Enabled)
                {
                    tmrRepeater.Stop();
                }
            }
        }

        /// <summary>
        /// handles the timer tick event to generate a new click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrRepeater_Elapsed(Object sender, EventArgs e)
        {
            lock (btnLock)
            {
                // Clicks repeat only while the left button alone is held. Releasing it, or adding
                // another button, stops the repetition at the next tick.
                if (button != null && Control.MouseButtons == MouseButtons.Left)
                {
                    button.RaiseClick();
                }
                else
                {
                    //mouse is released or something other then left button is pressed, stop timer
                    Stop();
                }
            }
        }

        /// <summary>
        /// sets the repeatation interval
        /// </summary>
        /// <param name="interval"></param>
        public void SetInterval(int interval)
        {
            if (tmrRepeater.Interval != interval)
            {
                tmrRepeater.Interval = interval;
            }
        }
    }
}
