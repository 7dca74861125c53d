/*
 * Shows the wait cursor for the lifetime of a using block. The constructor saves Cursor.Current
 * and sets Cursors.WaitCursor, and Dispose restores the saved cursor.
 */
using System;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Util
{
    public class WaitCursor : IDisposable
    {
        #region Data membrers

        private Cursor savedCursor;

        #endregion

        #region Constructor

        public WaitCursor()
        {
            savedCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Cursor.Current = savedCursor;
        }

        #endregion
    }


}
