/*
 * Button that keeps raising OnRepeating while a mouse button is held. Pressing starts a WinForms
 * timer, each tick fires the event, and releasing stops it. The first event comes one interval
 * after the press: 100 ms unless ChangeInterval sets another value in milliseconds.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.ComponentModel.Design;
using DevExpress.Utils;

namespace qualelia.CaptureCAM.Controls.General
{
    public class DxRepeatButton : SimpleButton
    {
        private System.Windows.Forms.Timer tmrRepeater;

        [System.ComponentModel.Browsable(true)]
        public event EventHandler OnRepeating;

        public DxRepeatButton()
        {
            tmrRepeater = new System.Windows.Forms.Timer();
            tmrRepeater.Interval = 100;
            tmrRepeater.Tick += new EventHandler(tmrRepeater_Tick);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (tmrRepeater != null)
                {
                    tmrRepeater.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        public void ChangeInterval(int interval)
        {
            if (tmrRepeater != null) tmrRepeater.Interval = interval;
        }

        #region privates
        private void tmrRepeater_Tick(Object sender, EventArgs e)
        {
            RaiseClickEvent();
        }

        private void RaiseClickEvent()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var event_local = OnRepeating;
            if (event_local != null)
                event_local(this, EventArgs.Empty);
        }
        #endregion

        #region overrides
        /// <summary>
        /// Any mouse button starts repetition, and only OnMouseUp stops it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            tmrRepeater.Start();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            tmrRepeater.Stop();
            base.OnMouseUp(e);
        }
        #endregion
    }
}
