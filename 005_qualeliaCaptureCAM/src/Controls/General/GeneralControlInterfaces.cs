/*
 * Contracts for general controls: checkable list items with edit permission and equality, custom
 * editors holding an int value that raise readiness and invalidate events, and wizard pages that
 * validate before advancing.
 */
using System;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.General
{
    public interface ICheckedListboxItem
    {
        bool AllowEdit { get; }
        bool IsChecked { get; set; }
        bool Equals(ICheckedListboxItem other);
        int[] GetCheckedIndices();
    }

    public interface ICustomEditor
    {
        event System.EventHandler<bool> IsReadyChanged;
        event System.EventHandler OnInvalidateRequest;

        int Value { get; set; }
        void SetPropValueInt(string propName, int value);
        bool IsReady { get; set; }
    }

    public interface IWizardValidator
    {
        bool ValidateOnNext();
    }
}
