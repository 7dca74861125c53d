/*
 * Adds auto-close to a DevExpress popup menu. Once the pointer leaves the menu, or no item is
 * highlighted, a 500 ms timer starts. On its tick the menu is hidden only if the pointer is
 * outside the popup form and still no item is highlighted. OnPopup creates the timer once and
 * rehooks the leave and highlight handlers each time the menu opens. Dispose unhooks the manager
 * handler and releases the timer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraBars;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.General
{
    public class PopupMenuEx : PopupMenu
    {
        private Timer tmrAutoClose;

        public PopupMenuEx(IContainer container) : base(container)
        {
        }

        public PopupMenuEx()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (this.Manager != null)
                this.Manager.HighlightedLinkChanged -= new HighlightedLinkChangedEventHandler(this.Manager_HighlightedLinkChanged);
            if (this.tmrAutoClose != null)
            {
                this.tmrAutoClose.Enabled = false;
                this.tmrAutoClose.Dispose();
                this.tmrAutoClose = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnPopup()
        {
            base.OnPopup();
            InitAutoCloseTimer();

            // Unhooking first stops repeated popups from attaching the same handlers more than
            // once, since removing a handler that is not attached has no effect.
            UnHookAutoCloseEvents();
            HookAutoCloseEvents();
        }

        private void InitAutoCloseTimer()
        {
            if (this.tmrAutoClose == null)
            {
                this.tmrAutoClose = new Timer();
                this.tmrAutoClose.Interval = 500;
                this.tmrAutoClose.Enabled = false;
                this.tmrAutoClose.Tick += new EventHandler(this.TmrAutoClose_Tick);
            }
        }

        private void HookAutoCloseEvents()
        {
            if (this.Manager != null)
                this.Manager.HighlightedLinkChanged += new HighlightedLinkChangedEventHandler(this.Manager_HighlightedLinkChanged);
            base.IPopup.CustomControl.MouseLeave += new EventHandler(this.PopupMenuForm_MouseLeave);
            
            // The hosting form is hooked too, so leaving either the menu control or its form
            // starts the timer.
            base.IPopup.CustomControl.FindForm().MouseLeave += new EventHandler(PopupMenuForm_MouseLeave);
        }

        private void UnHookAutoCloseEvents()
        {
            if (this.Manager != null)
                this.Manager.HighlightedLinkChanged -= new HighlightedLinkChangedEventHandler(this.Manager_HighlightedLinkChanged);
            base.IPopup.CustomControl.MouseLeave -= new EventHandler(this.PopupMenuForm_MouseLeave);
            base.IPopup.CustomControl.FindForm().MouseLeave -= new EventHandler(PopupMenuForm_MouseLeave);
        }

        private void PopupMenuForm_MouseLeave(object sender, EventArgs e)
        {
            this.tmrAutoClose.Enabled = true;
        }

        private void Manager_HighlightedLinkChanged(object sender, HighlightedLinkChangedEventArgs e)
        {
            // A null link means the pointer is no longer over any menu item.
            if (e.Link == null)
                this.tmrAutoClose.Enabled = true;
        }

        private void TmrAutoClose_Tick(object sender, EventArgs e)
        {
            // Disabled first so each leave event gives a single check rather than one every 500
            // ms.
            this.tmrAutoClose.Enabled = false;
            if (base.IPopup != null && !base.IPopup.CustomControl.FindForm().Bounds.Contains(Control.MousePosition) && (this.Manager == null || this.Manager.HighlightedLink == null))
                this.HidePopup();
        }
    }
}
