namespace qualelia.OnvifLib.OnvifWSDL.Imaging
{
    // Data types of the imaging service (timg: and tt: schema types) with the members that the ONVIF code reads
    // and writes; elements of a device's reply that a type does not declare are skipped by the XmlSerializer.

    /// <summary>The schema type timg:Capabilities (named apart from the device service's tt:Capabilities).</summary>
    [System.Xml.Serialization.XmlTypeAttribute("Capabilities", Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    public class ImagingServiceCapabilities
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ImageStabilization;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class ImagingSettings20
    {
        public FocusConfiguration20 Focus;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class FocusConfiguration20
    {
        public AutoFocusMode AutoFocusMode;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum AutoFocusMode
    {
        AUTO,
        MANUAL,
    }
}
