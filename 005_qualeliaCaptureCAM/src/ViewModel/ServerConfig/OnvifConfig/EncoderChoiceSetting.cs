/*
 * Lets a setting be chosen from a list of items. InitSettings stores the list and the value, and
 * View stores the lookup control. Both then call SetDataSource, so the list reaches the control
 * whichever of the two calls comes first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig
{
    public class EncoderChoiceSetting<T> : EncoderBindableSetting<T>
    {
        private List<T> _items;

        private LookUpEditEx _cbControl;

        /// <summary>
        /// A control of any other type becomes null, so nothing is bound.
        /// </summary>
        public override Control View { set { _cbControl = value as LookUpEditEx; SetDataSource(); } }
        private void SetDataSource()
        {
            if (_cbControl != null)
            {
                // CurrValue is saved before rebinding and assigned again afterwards. If it changed
                // in between, this assignment restores it and raises a change notification.
                T currValue = CurrValue;
                _cbControl.SetDataSource(_items);
                CurrValue = currValue;
            }
        }

        protected override string HelpTextExtra
        {
            get { return String.Empty ;}
        }

        public EncoderChoiceSetting(string helpText) : base(helpText)
        {

        }

        public EncoderChoiceSetting()
        {

        }

        public void InitSettings(List<T> items, T currValue)
        {
            _items = items;
            CurrValue = currValue;
            SetDataSource();
        }

        public override void Dispose()
        {
            _cbControl = null;
        }
    }
}
