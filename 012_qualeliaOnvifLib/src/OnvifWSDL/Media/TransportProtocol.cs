namespace qualelia.OnvifLib.OnvifWSDL.Media
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum TransportProtocol
    {

        /// <remarks/>
        UDP,

        /// <remarks/>
        TCP,

        /// <remarks/>
        RTSP,

        /// <remarks/>
        HTTP,
    }
}
