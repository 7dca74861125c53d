using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Base of the Manager's pages and controls: other threads reach its UI thread through
    /// SafeInvoke (IFormInvoker), and it tells bindings about its own property changes.
    /// Disposing takes the invoke lock, so no call is marshalled to a control being disposed.
    /// </summary>
    [TypeDescriptionProvider(typeof(PropertyChangedEventsProvider))]
    public class BaseQualeliaDxControl : XtraUserControl, IFormInvoker, INotifyPropertyChanged
    {
        readonly object invokeLock = new object();

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseQualeliaDxControl()
        {
        }

        public BaseQualeliaDxControl(string name)
        {
            Name = name;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public object InvokeLock { get { return invokeLock; } }

        public Control FormObject { get { return this; } }

        public string FormName { get { return Name; } }

        protected override void Dispose(bool disposing)
        {
            lock (invokeLock)
                base.Dispose(disposing);
        }
    }
}
