using System;
using System.ComponentModel;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Base of objects that views and services bind to: raises PropertyChanged by name.
    /// </summary>
    public abstract class BaseBindingObject : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
        }
    }
}
