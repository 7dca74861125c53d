/*
 * Contracts between a host that swaps its main body control and the controls it shows. The
 * container replaces the body by type, instance or group id. A watcher is told when its control is
 * hidden or shown, and the last two interfaces expose read-only state and a validation check.
 */
using System;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Controls
{
    public interface IBodyControlContainer : IFormInvoker
    {
        void UpdateBodyControl<T>() where T : Control;
        void UpdateBodyControl(Control bodyControl);
        void UpdateBodyControl(Control bodyControl, Guid groupId);

        bool ChangeControl<T>() where T : UserControl;
        bool ChangeControl<T>(Guid groupId) where T : UserControl;
        bool ControlIsOfType<T>() where T : UserControl;
    }

    public interface IBodyControlWatcher
    {
        void HideControl(Control newControl);
        void ShowControl(Control oldControl);
        void ReloadOwn();
    }

    public interface IEditable
    {
        bool ReadOnly { get; }
    }

    public interface IValidateable
    {
        bool Validate();
    }
}
