using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Base of objects that views and services bind to: raises PropertyChanged by name.
    /// </summary>
    [TypeDescriptionProvider(typeof(PropertyChangedEventsProvider))]
    public abstract class BaseBindingObject : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names of properties whose change is no configuration change (null: none).
        /// </summary>
        public virtual List<string> PropertyNamesToDiscard
        {
            get { return null; }
        }

        /// <summary>
        /// True while property changes are not to be handled as configuration changes.
        /// </summary>
        public virtual bool SuppressPropertyChangedHandling
        {
            get { return false; }
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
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
