namespace qualelia.CaptureCAM.Data
{
	/// <summary>Coding type of a compressed video frame.</summary>
	public enum FrameType
	{
		/// <summary>Intra-coded (key) frame: decodable on its own.</summary>
		I = 0,
		/// <summary>Predicted frame: needs the frames before it.</summary>
		P = 1,
		/// <summary>Bi-directionally predicted frame.</summary>
		B = 2,
		/// <summary>The name the player uses for an I frame.</summary>
		KeyFrame = I
	}
}
