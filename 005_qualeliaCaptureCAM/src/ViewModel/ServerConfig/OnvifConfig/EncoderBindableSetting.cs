/*
 * Abstract base for one editable encoder setting that is bound to a UI control. It holds a current
 * value that raises a property-change notification, composes help text from a fixed part plus a
 * suffix supplied by the subclass, and gives each instance a new Guid. Subclasses receive their
 * control through the write-only View property and drop it in Dispose.
 */
using qualelia.CaptureCAM.Utility;
using qualelia.OnvifLib.OnvifWSDL.Media;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig
{
    [System.Reflection.Obfuscation]
    public abstract class EncoderBindableSetting<T> : BaseBindingObject, IDisposable, IEncoderSettingBinding
    {
        private T _currValue;
        public const string CurrValuePropName = "CurrValue";

        public Guid Id { get; private set; }
        /// <summary>
        /// With the parameterless constructor the fixed part stays empty, so HelpText is just the
        /// subclass suffix.
        /// </summary>
        public string HelpText { get { return string.Format("{0}{1}", _helpText, HelpTextExtra); } }
        protected abstract string HelpTextExtra
        {
            get;
        }
        /// <summary>
        /// The default equality comparer means assigning an equal value, including null over null,
        /// raises no notification.
        /// </summary>
        public T CurrValue { get { return _currValue; } set { if (!EqualityComparer<T>.Default.Equals(value, _currValue)) { _currValue = value; RaisePropertyChanged(CurrValuePropName); } } }
        public abstract Control View { set; }

        private string _helpText = string.Empty;
        public EncoderBindableSetting()
        {
            Id = Guid.NewGuid();
        }

        public EncoderBindableSetting(string helpText)
            : this()
        {
            _helpText = helpText;
        }

        public abstract void Dispose();
    }
}
