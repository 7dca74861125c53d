using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Util
{
    /// <summary>
    /// Base of the binders that let a ribbon element (not a Control) take part in WinForms data
    /// binding: bindings added to DataBindings are pushed into the binder's properties.
    /// </summary>
    internal abstract class BaseBinder : IBindableComponent, INotifyPropertyChanged
    {
        ControlBindingsCollection dataBindings;
        BindingContext bindingContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler Disposed;

        public ControlBindingsCollection DataBindings
        {
            get
            {
                if (dataBindings == null)
                    dataBindings = new ControlBindingsCollection(this);
                return dataBindings;
            }
        }

        public BindingContext BindingContext
        {
            get
            {
                if (bindingContext == null)
                    bindingContext = new BindingContext();
                return bindingContext;
            }
            set { bindingContext = value; }
        }

        public ISite Site { get; set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            if (dataBindings != null)
                dataBindings.Clear();
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
