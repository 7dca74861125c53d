namespace qualelia.OnvifLib.OnvifWSDL.DeviceManagement
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum AutoFocusMode
    {

        /// <remarks/>
        AUTO,

        /// <remarks/>
        MANUAL,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum BacklightCompensationMode
    {

        /// <remarks/>
        OFF,

        /// <remarks/>
        ON,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum CapabilityCategory
    {

        /// <remarks/>
        All,

        /// <remarks/>
        Analytics,

        /// <remarks/>
        Device,

        /// <remarks/>
        Events,

        /// <remarks/>
        Imaging,

        /// <remarks/>
        Media,

        /// <remarks/>
        PTZ,
    }
}
