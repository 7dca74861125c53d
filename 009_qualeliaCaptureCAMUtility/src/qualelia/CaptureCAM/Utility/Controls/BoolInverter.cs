using System;
using System.ComponentModel;
using System.Globalization;

namespace qualelia.CaptureCAM.Utility.Controls
{
    /// <summary>
    /// Binding converter of a bool property: the control shows the inverse (e.g. Enabled while a
    /// load flag is false), and a value coming back from the control is inverted again.
    /// </summary>
    public class BoolInverter : BooleanConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(bool) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(bool) && value is bool)
                return !(bool)value;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(bool) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is bool)
                return !(bool)value;
            return base.ConvertFrom(context, culture, value);
        }
    }
}
