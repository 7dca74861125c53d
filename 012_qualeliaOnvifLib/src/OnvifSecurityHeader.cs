/*
 * Builds a WS-Security UsernameToken header for ONVIF SOAP requests, carrying a password digest, a
 * random nonce and a creation time shifted onto the device's clock. The constructor stores the
 * credentials and a pair of device and system clock readings. WCF calls OnWriteHeaderContents when
 * the message is serialized, and WriteHeader produces new nonce and timestamp values on each such
 * write.
 */
using System;
using System.ServiceModel.Channels;
using System.Xml;
using System.Security.Cryptography;
using System.Globalization;
using qualelia.CaptureCAM.Utility;

namespace qualelia.OnvifLib
{
    class OnvifSecurityHeader : MessageHeader
    {
        public string SystemUser { get; set; }
        public string SystemPassword { get; set; }
        /// <summary>
        /// Holds the device and system clock readings whose difference shifts each Created time
        /// onto the device's clock.
        /// </summary>
        private DeviceDateTimeUtility devDateTimeUtility;

        /// <summary>
        /// The class for onvif soap header creation
        /// </summary>
        /// <param name="systemUser">The user name</param>
        /// <param name="systemPassword">The user password</param>
        /// <param name="deviceDateTime">The device's date time</param>
        /// <param name="systemDateTime">The system's date time</param>
        public OnvifSecurityHeader(string systemUser, string systemPassword, DateTime deviceDateTime, DateTime systemDateTime)
        {
            SystemUser = systemUser;
            SystemPassword = systemPassword;
            devDateTimeUtility = new DeviceDateTimeUtility();
            devDateTimeUtility.DeviceDateTime = deviceDateTime;
            devDateTimeUtility.SystemDatetIme = systemDateTime;
        }

        /// <summary>
        /// Get the name of the tag
        /// </summary>
        public override string Name
        {
            get { return "Security"; }
        }
        /// <summary>
        /// Get the namespace of the tag
        /// </summary>
        public override string Namespace
        {
            get { return "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"; }
        }

        /// <summary>
        /// Called by WCF whenever the header is written, so each serialization gets its own nonce
        /// and timestamp.
        /// </summary>
        protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
        {
            WriteHeader(writer);
        }

        /// <summary>
        /// Write the header of the message for export
        /// </summary>
        /// <param name="writer">The message to be written</param>
        private void WriteHeader(XmlDictionaryWriter writer)
        {
            // 32 random bytes from the cryptographic generator form the nonce; the same bytes feed
            // the digest and are sent in base64 so the device can recompute it.
            byte[] nonceBytes = new byte[32];
            RandomNumberGenerator.Create().GetBytes(nonceBytes);
            // Created is now plus the device-minus-system offset: if the device read 10:00:30
            // while the system read 10:00:00, a header written at 11:00:00 carries 11:00:30. The
            // same string feeds the digest and the Created element.
            string createdTime = devDateTimeUtility.CreatedDateTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

            writer.WriteStartElement("", "UsernameToken", null);
            writer.WriteStartElement("", "Username", null);
            writer.WriteString(SystemUser);
            writer.WriteEndElement();
            writer.WriteStartElement("", "Password", null);
            writer.WriteAttributeString("Type", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest");
            writer.WriteString(HTTPAuthorization.ComputePasswordDigest(SystemPassword, nonceBytes, createdTime));
            writer.WriteEndElement();
            writer.WriteStartElement("", "Nonce", null);
            writer.WriteAttributeString("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
            writer.WriteBase64(nonceBytes, 0, nonceBytes.Length);
            writer.WriteEndElement();
            // Created is the only element here written with an explicit namespace, the WS-Security
            // utility one.
            writer.WriteStartElement("", "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
            writer.WriteString(createdTime);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
        }        
    }
}
