/*
 * List box with a ReadOnly switch. While it is set, the mouse, key and selection-changed overrides
 * return without calling the base, so the base input and selection handling is skipped.
 */
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DevExpress.Utils;

namespace qualelia.CaptureCAM.Controls.General
{
    public class ListBoxControlEx : ListBoxControl
    {
        private bool _readOnly = false;
        [Bindable(true, BindingDirection.OneWay)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                // Nothing is refreshed or deselected here; the flag only affects later events.
                _readOnly = value;
            }
        }

        
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!_readOnly)
                base.OnMouseUp(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!_readOnly)
                base.OnMouseDown(e);
        }

        protected override void OnSelectionChanged()
        {
            if (!_readOnly)
                base.OnSelectionChanged();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!_readOnly)
               base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (!_readOnly)
               base.OnKeyUp(e);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
