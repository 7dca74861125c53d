using System.Runtime.Serialization;

namespace qualelia.CaptureCAM.Data
{
	/// <summary>Format of a compressed video stream.</summary>
	[DataContract]
	public class VideoFormat
	{
		[DataMember]
		public int Width { get; set; }

		[DataMember]
		public int Height { get; set; }

		/// <summary>Duration of one frame in 100 ns units (400000 is 25 fps).</summary>
		[DataMember]
		public long FrameDuration { get; set; }

		/// <summary>Frames from one key frame to the next.</summary>
		[DataMember]
		public int GopSize { get; set; }

		/// <summary>FOURCC of the coding, e.g. 'H264' (875967048) or 'HEVC' (1129727304).</summary>
		[DataMember]
		public uint ColorFormat { get; set; }
	}
}
