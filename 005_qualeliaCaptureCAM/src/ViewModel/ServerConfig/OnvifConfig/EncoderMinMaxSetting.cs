/*
 * Integer setting limited to a range. InitSettings copies the range bounds, clamps the given value
 * into them and applies them to a spin editor if one is attached. Assigning View later applies the
 * same bounds. When the minimum equals the maximum, the editor becomes read-only.
 */
using System;
using System.Windows.Forms;
using qualelia.OnvifLib.OnvifWSDL.Media;
using DevExpress.XtraEditors;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig
{
    public class EncoderMinMaxSetting : EncoderBindableSetting<Int32>
    {
        private SpinEdit _spinEdit;
        /// <summary>
        /// Both bounds are 0 until InitSettings runs. Assigning View before that sets the limits to
        /// 0..0 and makes the editor read-only.
        /// </summary>
        public Int32 MinValue { get; private set; }
        public Int32 MaxValue { get; private set; }

        public override Control View { set { _spinEdit = value as SpinEdit; SetLimits(); } }
        private void SetLimits()
        {
            if (_spinEdit != null)
            {
                _spinEdit.Properties.MinValue = MinValue;
                _spinEdit.Properties.MaxValue = MaxValue;
                // With only one allowed value, editing is disabled. Otherwise read-only is
                // cleared, because an earlier range may have set it.
                if (MinValue == MaxValue)
                {
                    _spinEdit.Properties.ReadOnly = true;
                }
                else
                {
                    if (_spinEdit.Properties.ReadOnly)
                    {
                        _spinEdit.Properties.ReadOnly = false;
                    }
                }
            }
        }

        protected override string HelpTextExtra
        {
            // Adds a new line with the bounds filled into a resource format string.
            get { return Environment.NewLine + String.Format(Properties.Resources.OnvifConfiguration_EncoderHelp_MinMaxString, MinValue, MaxValue); }
        }

        public EncoderMinMaxSetting(string helpText) : base(helpText)
        {
        }

        public void InitSettings(IntRange range, Int32 value)
        {
            // A null range leaves the bounds, the value and the editor unchanged.
            if (range != null)
            {
                MinValue = range.Min;
                MaxValue = range.Max;
                // Clamps the value into the range. For a range of 1..30, 50 becomes 30, -2 becomes
                // 1 and 12 stays 12.
                CurrValue = value < range.Min ? range.Min : value > range.Max ? range.Max : value;
                SetLimits();
            }
        }

        public override void Dispose()
        {
            _spinEdit = null;
        }
    }
}
