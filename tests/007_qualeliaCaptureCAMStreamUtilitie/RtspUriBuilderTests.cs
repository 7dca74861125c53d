using qualelia.CaptureCAM.StreamUtilities.Rtsp;
using Xunit;

namespace qualelia.Tests
{
	public class RtspUriBuilderTests
	{
		[Fact]
		public void TypedCameraAddressAndPortGiveTheRtspUri()
		{
			var typed = new RtspUriBuilder("127.0.0.1:17000/cam1/live");
			var fromParts = new RtspUriBuilder("127.0.0.1", 17000, "cam1/live");

			foreach (var builder in new[] { typed, fromParts })
			{
				Assert.True(builder.IsValid);
				Assert.Equal("rtsp://127.0.0.1:17000/cam1/live", builder.BaseUri.AbsoluteUri);
				Assert.Equal("127.0.0.1", builder.Host);
				Assert.Equal(17000, builder.PortNr);
				Assert.True(builder.UsePortNr);
				Assert.Equal("/cam1/live", builder.QueryPath);
				// The DESCRIBE request line uses this form; the TCP connection uses PortNr.
				Assert.Equal("rtsp://127.0.0.1/cam1/live", builder.DnsSafeUri);
			}
		}

		[Fact]
		public void AddressWithoutHostGivesAnInvalidBuilder()
		{
			var builder = new RtspUriBuilder(":17000", 0, "cam1/live");

			Assert.False(builder.IsValid);
			Assert.Null(builder.BaseUri);
			Assert.Equal(string.Empty, builder.ToString());
		}
	}
}
