using System;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM
{
	/// <summary>One client connection of a server (a viewer or an RTSP session), as the server reports it.</summary>
	[DataContract]
	public class ClientConnectionInfo
	{
		/// <summary>Address and port of the client.</summary>
		[DataMember]
		public string Address { get; set; }

		[DataMember]
		public string ClientName { get; set; }

		[DataMember]
		public string Username { get; set; }

		[DataMember]
		public int LivePriority { get; set; }

		/// <summary>Kind of connection, e.g. "LIVE RTSP" or "REPLAY RTSP".</summary>
		[DataMember]
		public string Type { get; set; }

		[DataMember]
		public DateTime StartTime { get; set; }

		/// <summary>Bits per second sent to the client.</summary>
		[DataMember]
		public float Bps { get; set; }

		/// <summary>Id of the camera or source streamed.</summary>
		[DataMember]
		public string Source { get; set; }
	}
}
