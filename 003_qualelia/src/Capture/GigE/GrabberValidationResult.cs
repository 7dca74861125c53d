/*
 * Collects the outcome of checking a camera configuration in a shape the data contract serializer
 * can carry: a success flag, the configuration that was checked, and every message reported
 * through the validation callback, in report order. The caller fills in Success and Config after
 * passing the object to the grabber as its callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using qualelia.CaptureCAM;

namespace qualelia.Capture.GigE
{
	[DataContract]
	public class GrabberValidationResult : IWCFValidationCallback
	{
		private List<Tuple<WCFValidationMessageType, string>> m_messages;
		private bool m_success;
		private CGigECamSourceConfig m_config;
		[DataMember]
		public List<Tuple<WCFValidationMessageType, string>> Messages { get { return m_messages; } set { m_messages = value; } }
		[DataMember]
		public bool Success { get { return m_success; } set { m_success = value; } }
		[DataMember]
		public CGigECamSourceConfig Config { get { return m_config; } set { m_config = value; } }
        public GrabberValidationResult()
        {
            m_success = false;
            m_messages = new List<Tuple<WCFValidationMessageType, string>>();
            m_config = null;
        }

        /// <summary>
        /// Each report is appended as it arrives, with no filtering by level and no removal of
        /// duplicates.
        /// </summary>
        virtual public void Report(WCFValidationMessageType level, string message)
        {
            m_messages.Add(Tuple.Create(level, message));
        }

        /// <summary>
        /// Context entry and exit are ignored, so the messages stay a flat list with no nesting.
        /// </summary>
        virtual public void EnterContext(bool bShowAlways, string msg, int imageIndex)
        {
        }

        virtual public void LeaveContext()
        {
        }
    }

}
