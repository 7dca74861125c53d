namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
	/// <summary>
	/// Major server version a camera type needs (the major argument of CamConfigType); the values are
	/// the server version this client speaks (4.0).
	/// </summary>
	public enum ServerCapability
	{
		VirtualCamera = 4,
		GigECamera = 4,
	}

	/// <summary>Minor server version a GenICam camera type needs (the minor argument of CamConfigType).</summary>
	public enum GenICamCameraSupport
	{
		GenICam = 0,
		GenICamSlave = 0,
	}
}
