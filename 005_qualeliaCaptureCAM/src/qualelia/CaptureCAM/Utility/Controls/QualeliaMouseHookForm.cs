/*
 * Lets a derived form follow the mouse across the whole application. Hook installs a message
 * filter on this thread's message loop. The filter turns client and non-client mouse moves and
 * left button releases into virtual calls with the cursor's screen position.
 * StartMoveChromelessWindow records the cursor's offset from the form's corner. Each move then
 * keeps that offset, and the next release ends the move and calls OnFormMoved.
 */
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Utility.Controls
{
    /// <summary>
    /// A form told about every mouse move and left button release in the application (screen
    /// coordinates) while hooked, through an application message filter. A window without a frame
    /// is moved with the mouse from StartMoveChromelessWindow until the button is released.
    /// </summary>
    public class QualeliaMouseHookForm : Form
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_NCMOUSEMOVE = 0x00A0;
        private const int WM_NCLBUTTONUP = 0x00A2;

        private MouseFilter filter;
        private bool bMoving;
        private Point moveOffset;

        /// <summary>
        /// bHooked is kept by the caller; when it is already true, no second filter is added.
        /// </summary>
        protected void Hook(ref bool bHooked)
        {
            if (bHooked)
                return;
            filter = new MouseFilter(this);
            Application.AddMessageFilter(filter);
            bHooked = true;
        }

        /// <summary>
        /// bUnhooked reports whether a filter was actually removed.
        /// </summary>
        protected void Unhook(out bool bUnhooked)
        {
            bUnhooked = filter != null;
            if (filter != null)
            {
                Application.RemoveMessageFilter(filter);
                filter = null;
            }
        }

        protected void StartMoveChromelessWindow()
        {
            Point mouse = Control.MousePosition;
            // E.g. cursor (500,300) and form (420,280) give offset (80,20); a later move to
            // (600,350) places the form at (520,330).
            moveOffset = new Point(mouse.X - Location.X, mouse.Y - Location.Y);
            bMoving = true;
        }

        protected virtual void OnMouseMoveRegistered(Point location)
        {
            if (bMoving)
                Location = new Point(location.X - moveOffset.X, location.Y - moveOffset.Y);
        }

        protected virtual void OnMouseLeftButtonUpRegistered(Point location)
        {
            if (bMoving)
            {
                bMoving = false;
                OnFormMoved();
            }
        }

        protected virtual void OnFormMoved()
        {
        }

        private class MouseFilter : IMessageFilter
        {
            private readonly QualeliaMouseHookForm form;

            public MouseFilter(QualeliaMouseHookForm form)
            {
                this.form = form;
            }

            public bool PreFilterMessage(ref Message m)
            {
                // Uses Control.MousePosition instead of lParam, whose coordinates differ between
                // client and non-client messages, so every position is in screen coordinates.
                if (m.Msg == WM_MOUSEMOVE || m.Msg == WM_NCMOUSEMOVE)
                    form.OnMouseMoveRegistered(Control.MousePosition);
                else if (m.Msg == WM_LBUTTONUP || m.Msg == WM_NCLBUTTONUP)
                    form.OnMouseLeftButtonUpRegistered(Control.MousePosition);
                // Returning false lets each message reach its window, so the filter only observes.
                return false;
            }
        }
    }
}
