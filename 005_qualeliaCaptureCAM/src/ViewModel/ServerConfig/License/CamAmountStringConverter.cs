/*
 * Shows integer counts as text, turning null, non-numeric and non-positive values into "0";
 * converting back from any type is switched off.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.License
{
    public class CamAmountStringConverter : TypeConverter
    {
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return 0;
		}

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string));
        }

        /// <summary>
        /// Parses the value's string form. Example: 16 gives "16", while -1, 0 or null give "0".
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            int i;
            if (value == null || !Int32.TryParse(value.ToString(),out i) || i <= 0)
            {
                return "0";
            }
            else
            {
                return i.ToString();
            }
        }
    }
}
