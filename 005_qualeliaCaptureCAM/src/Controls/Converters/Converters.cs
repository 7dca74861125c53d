using System;
using System.ComponentModel;
using System.Globalization;
using DevExpress.XtraLayout.Utils;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Controls.Converters
{
    /// <summary>
    /// Base of the converters that the view models name on their properties: a binding with
    /// formatting on turns the property's value into the bound control property's type.
    /// </summary>
    public abstract class OneWayConverter<TTarget> : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(TTarget) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(TTarget))
                return Convert(value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        protected abstract TTarget Convert(object value);
    }

    /// <summary>True shows the layout item, false hides it.</summary>
    public class LayoutControlItemVisibilityConverter : OneWayConverter<LayoutVisibility>
    {
        protected override LayoutVisibility Convert(object value)
        {
            return value is bool && (bool)value ? LayoutVisibility.Always : LayoutVisibility.Never;
        }
    }

    public class BoolToLayoutControlItemVisibilityConverter : LayoutControlItemVisibilityConverter
    {
    }

    /// <summary>An empty text hides the layout item.</summary>
    public class EmptyStringToLayoutControlItemVisibilityConverter : OneWayConverter<LayoutVisibility>
    {
        protected override LayoutVisibility Convert(object value)
        {
            return string.IsNullOrEmpty(value as string) ? LayoutVisibility.Never : LayoutVisibility.Always;
        }
    }

    /// <summary>No CVB version (none installed) hides the layout item.</summary>
    public class CVBVersionToLayoutControlItemVisibilityConverter : OneWayConverter<LayoutVisibility>
    {
        protected override LayoutVisibility Convert(object value)
        {
            int[] version = value as int[];
            return version == null || version.Length == 0 ? LayoutVisibility.Never : LayoutVisibility.Always;
        }
    }

    /// <summary>The storage location applies only to a camera that records.</summary>
    public class RecordingModeToEnableCheckConverter : OneWayConverter<bool>
    {
        protected override bool Convert(object value)
        {
            return value is CameraRecordingMode && (CameraRecordingMode)value == CameraRecordingMode.Always;
        }
    }

    /// <summary>A camera without PTZ gets the "not supported" feedback.</summary>
    public class PTZEnabledToFeedbackConverter : OneWayConverter<string>
    {
        protected override string Convert(object value)
        {
            return value is bool && (bool)value ? string.Empty : Properties.Resources.PTZConfig_NotSupported;
        }
    }

    /// <summary>The number of live streams, as the tick count of the streams scale.</summary>
    public class LiveStreamMinorTickCountConverter : OneWayConverter<int>
    {
        protected override int Convert(object value)
        {
            return value is int ? (int)value : 0;
        }
    }

    /// <summary>The quality of an HMI picture as text.</summary>
    public class HMIQualityTextConverter : OneWayConverter<string>
    {
        protected override string Convert(object value)
        {
            return System.Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>A licence value as text; -1 (no licence) shows ErrorText.</summary>
    public class EupConverter : OneWayConverter<string>
    {
        public static string ErrorText { get; set; }

        protected override string Convert(object value)
        {
            if (value is int && (int)value == -1)
                return ErrorText;
            return System.Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>A text usable as a file or folder name: the characters a name may not hold are left out.</summary>
    public class ValidFileNameConverter : OneWayConverter<string>
    {
        protected override string Convert(object value)
        {
            return CPath.RemoveInvalidFilenameChars(value as string ?? string.Empty);
        }
    }

    /// <summary>
    /// A MAC address between its text (six hexadecimal pairs split by '-' or ':') and its number.
    /// </summary>
    public class MacAddressConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            string digits = text.Replace("-", string.Empty).Replace(":", string.Empty).Trim();
            return ulong.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ulong)
            {
                ulong mac = (ulong)value;
                string[] parts = new string[6];
                for (int i = 0; i < 6; i++)
                    parts[i] = ((mac >> (8 * (5 - i))) & 0xFF).ToString("X2", CultureInfo.InvariantCulture);
                return string.Join("-", parts);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>A PTZ position (pan, tilt or zoom) as a float, from and to text.</summary>
    public class PTZConverter : SingleConverter
    {
    }

    /// <summary>An analog compression mode as its caption (CompressionModeCaption_ resources).</summary>
    public class CompressionModeToCaptionConverter : OneWayConverter<string>
    {
        protected override string Convert(object value)
        {
            if (value == null)
                return string.Empty;
            return Properties.Resources.ResourceManager.GetString("CompressionModeCaption_" + value, Properties.Resources.Culture) ?? value.ToString();
        }
    }

    /// <summary>The selected preset, passed to and from the preset list as it is.</summary>
    public class PTZSelectedPresetConverter : TypeConverter
    {
    }

    /// <summary>The selected stream of a camera as text.</summary>
    public class SelectedStreamConverter : OneWayConverter<string>
    {
        protected override string Convert(object value)
        {
            return System.Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>The selected ONVIF encoding, passed on as it is.</summary>
    public class OnvifEncoderVisibleConverter : TypeConverter
    {
    }

    /// <summary>An error feedback shows in red, other feedback in the normal text colour.</summary>
    public class ColorConverter : OneWayConverter<System.Drawing.Color>
    {
        protected override System.Drawing.Color Convert(object value)
        {
            return value is bool && (bool)value ? FormSkinManager.QualeliaColors.Red : FormSkinManager.DefaultColors.ForeGroundDark;
        }
    }

    /// <summary>A running capture service shows green, any other state red.</summary>
    public class ServerStatusConverter : OneWayConverter<System.Drawing.Color>
    {
        public static readonly System.Drawing.Color ServiceRunningBackground = FormSkinManager.QualeliaColors.Green;
        public static readonly System.Drawing.Color ServiceStoppedBackground = FormSkinManager.QualeliaColors.Red;

        protected override System.Drawing.Color Convert(object value)
        {
            return value is CCServiceStatus && (CCServiceStatus)value == CCServiceStatus.Running ? ServiceRunningBackground : ServiceStoppedBackground;
        }
    }
}
