/*
 * Items for protocol selection lists: NetworkProtocolWrapper pairs a NetworkProtocol with its
 * display text, and ValueMember and DisplayMember hold the property names used for list binding.
 * OnvifNetworkProtocolWrapper optionally adds an ONVIF NetworkProtocolType and compares itself
 * with protocol names, treating a wrapper without that type as UDP. AccessErrorToColor maps an
 * access message to green for the AccessOK text and to red otherwise.
 */
using System;
using qualelia.OnvifLib.OnvifWSDL.DeviceManagement;

using System.ComponentModel;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class NetworkProtocolWrapper
    {
        public const string ValueMember = "Protocol";
        public const string DisplayMember = "Description";

        public NetworkProtocol Protocol { get; set; }

        public string Description { get; set; }

        public NetworkProtocolWrapper(NetworkProtocol protocol, string description)
        {
            this.Protocol = protocol;
            this.Description = description;
        }

        public override string ToString() { return Description; }
    }

    public class OnvifNetworkProtocolWrapper : NetworkProtocolWrapper, IComparable<string>
    {
        const string UdpString = "UDP";

        public OnvifLib.OnvifWSDL.DeviceManagement.NetworkProtocolType NetworkProtocolType {get;set;}
        /// <summary>
        /// True only when the constructor that takes a NetworkProtocolType was used.
        /// </summary>
        public bool NetworkProtocolTypeIsSet { get; set; }

        public OnvifNetworkProtocolWrapper(NetworkProtocol protocol, string description, OnvifLib.OnvifWSDL.DeviceManagement.NetworkProtocolType type)
            : base(protocol, description)
        {
            NetworkProtocolType = type;
            NetworkProtocolTypeIsSet = true;
        }

        public OnvifNetworkProtocolWrapper(NetworkProtocol protocol, string description)
            : base(protocol, description)
        {
            NetworkProtocolTypeIsSet = false;
        }

        /// <summary>
        /// Returns 0 when other names this wrapper's protocol, ignoring case: "UDP" matches only a
        /// wrapper without a type, and any other name matches the type's enum name. Null or empty
        /// gives 1, and a wrapper without a type gives -1 for any name other than UDP.
        /// </summary>
        public int CompareTo(string other)
        {
            if (string.IsNullOrEmpty(other))
                return 1;
            if (string.Compare(other, UdpString, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (NetworkProtocolTypeIsSet)
                    return 1;
                else
                    return 0;
            }
            if (!NetworkProtocolTypeIsSet)
                return -1;

            return string.Compare(other, NetworkProtocolType.ToString(), StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Shows the ONVIF type name, or "UDP" when no type was given.
        /// </summary>
        public override string ToString()
        {
            if (NetworkProtocolTypeIsSet)
                return NetworkProtocolType.ToString();
            return UdpString;
        }
    }

    public class AccessErrorToColor : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        /// <summary>
        /// Returns a Color whatever the destination type. Null, or any text other than the exact
        /// AccessOK resource, gives red.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            var ret = System.Drawing.Color.Red;
            if (value != null && string.Compare(value.ToString(), Properties.Resources.AxisConfiguration_AccessOK, StringComparison.Ordinal) == 0)
                ret = System.Drawing.Color.Green;
            return ret;
        }
    }
}
