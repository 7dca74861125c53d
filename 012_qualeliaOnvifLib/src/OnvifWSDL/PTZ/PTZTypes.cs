namespace qualelia.OnvifLib.OnvifWSDL.PTZ
{
    // Data types of the PTZ service (tt: schema types) with the members that the ONVIF code reads and writes;
    // elements of a device's reply that a type does not declare are skipped by the XmlSerializer.

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZNode
    {
        /// <summary>
        /// Fields without attributes map to tt elements of the same name and are written in
        /// declaration order.
        /// </summary>
        public string Name;

        /// <summary>
        /// A reply without HomeSupported leaves this false.
        /// </summary>
        public bool HomeSupported;

        /// <summary>
        /// token is an XML attribute of the element, not a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZConfiguration
    {
        public string Name;

        public int UseCount;

        public string NodeToken;

        /// <summary>
        /// Durations stay raw xs:duration text such as "PT10S" and are not parsed into a TimeSpan.
        /// </summary>
        public string DefaultPTZTimeout;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZConfigurationOptions
    {
        public PTZSpaces Spaces;

        public DurationRange PTZTimeout;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZSpaces
    {
        /// <summary>
        /// Each space a device lists is a separate sibling element. Two
        /// AbsolutePanTiltPositionSpace elements give an array of length 2.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("AbsolutePanTiltPositionSpace")]
        public Space2DDescription[] AbsolutePanTiltPositionSpace;

        [System.Xml.Serialization.XmlElementAttribute("AbsoluteZoomPositionSpace")]
        public Space1DDescription[] AbsoluteZoomPositionSpace;

        [System.Xml.Serialization.XmlElementAttribute("RelativePanTiltTranslationSpace")]
        public Space2DDescription[] RelativePanTiltTranslationSpace;

        [System.Xml.Serialization.XmlElementAttribute("RelativeZoomTranslationSpace")]
        public Space1DDescription[] RelativeZoomTranslationSpace;

        [System.Xml.Serialization.XmlElementAttribute("ContinuousPanTiltVelocitySpace")]
        public Space2DDescription[] ContinuousPanTiltVelocitySpace;

        [System.Xml.Serialization.XmlElementAttribute("ContinuousZoomVelocitySpace")]
        public Space1DDescription[] ContinuousZoomVelocitySpace;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Space2DDescription
    {
        public string URI;

        public FloatRange XRange;

        public FloatRange YRange;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Space1DDescription
    {
        public string URI;

        public FloatRange XRange;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class FloatRange
    {
        public float Min;

        public float Max;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class DurationRange
    {
        public string Min;

        public string Max;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZVector
    {
        /// <summary>
        /// Keep PanTilt before Zoom: the serializer writes them in this order, and that is the
        /// order of the schema sequence a device expects.
        /// </summary>
        public Vector2D PanTilt;

        public Vector1D Zoom;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZSpeed
    {
        /// <summary>
        /// A null PanTilt or Zoom is left out of the request, so only the axes that are set are
        /// sent.
        /// </summary>
        public Vector2D PanTilt;

        public Vector1D Zoom;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Vector2D
    {
        /// <summary>
        /// x and y are value types and are always written. An unset axis goes out as x="0", not as
        /// a missing attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float x;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float y;

        /// <summary>
        /// A null space leaves the attribute out.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string space;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Vector1D
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float x;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string space;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZPreset
    {
        public string Name;

        public PTZVector PTZPosition;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZStatus
    {
        public PTZVector Position;

        public PTZMoveStatus MoveStatus;

        /// <summary>
        /// A reply without UtcTime leaves DateTime.MinValue.
        /// </summary>
        public System.DateTime UtcTime;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZMoveStatus
    {
        public MoveStatus PanTilt;

        public MoveStatus Zoom;
    }

    /// <summary>
    /// Member names must match the wire text exactly. A value outside IDLE, MOVING and UNKNOWN
    /// makes deserialization of the whole reply throw.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum MoveStatus
    {
        IDLE,
        MOVING,
        UNKNOWN,
    }
}
