using System.Windows.Forms;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// A window whose UI thread other threads call through SafeInvoke: the control to invoke on, the
    /// lock held while it is checked and invoked, and its name for the log.
    /// </summary>
    public interface IFormInvoker
    {
        object InvokeLock { get; }
        Control FormObject { get; }
        string FormName { get; }
    }
}
