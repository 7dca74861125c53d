/*
 * Checks RtspUriBuilder on a typed address and on separate parts, and on an address with no host.
 * A fake camera on a loopback TcpListener checks that qualeliaRtspClient.ChallengeLogin gets past
 * a 401 reply whose body is longer than the client's single read.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using qualelia.CaptureCAM.StreamUtilities.Rtsp;
using Xunit;

namespace qualelia.Tests
{
	public class RtspUriBuilderTests
	{
		[Fact]
		public void TypedCameraAddressAndPortGiveTheRtspUri()
		{
			// The same address comes once as typed text and once as host, port and path; the loop
			// checks that both give identical results.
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

		/// <summary>
		/// A camera that answers the first DESCRIBE with a 401 whose body is longer than one read
		/// (1500 bytes), and the DESCRIBE with the right Basic credentials with 200 OK.
		/// </summary>
		[Fact]
		public void LoginSucceedsWhenTheChallengeHasALongBody()
		{
			// Port 0 lets the system choose a free port, which is read back from LocalEndpoint and
			// put into the client's address.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			// Basic credentials are the Base64 of "user:password"; the fake camera answers 200
			// only to a request that carries exactly this header.
			string credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes("admin:pw"));
			Task camera = Task.Run(() =>
			{
				using (var client = listener.AcceptTcpClient())
				{
					var stream = client.GetStream();
					var buffer = new byte[4096];
					// Two rounds, one request and one reply each, with CSeq 1 and 2: first the 401
					// challenge, then the authenticated DESCRIBE.
					for (int cseq = 1; cseq <= 2; cseq++)
					{
						// Each request is taken from one Read, so a request split across two reads
						// would be seen as unauthenticated.
						string request = Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
						string reply = request.Contains("Authorization: Basic " + credentials)
							? "RTSP/1.0 200 OK\r\nCSeq: " + cseq + "\r\n\r\n"
							: "RTSP/1.0 401 Unauthorized\r\nCSeq: " + cseq + "\r\nWWW-Authenticate: Basic realm=\"cam\"\r\nContent-Length: 1500\r\n\r\n" + new string('x', 1500);
						var bytes = Encoding.ASCII.GetBytes(reply);
						stream.Write(bytes, 0, bytes.Length);
					}
				}
			});

			bool loginFailed;
			using (var client = new qualeliaRtspClient("127.0.0.1:" + port + "/cam1/live", "admin", "pw"))
				Assert.True(client.ChallengeLogin(out loginFailed));
			Assert.False(loginFailed);
			// Waits up to 5 s for the fake camera to finish its two rounds before the listener is
			// stopped.
			camera.Wait(5000);
			listener.Stop();
		}

		[Fact]
		public void AddressWithoutHostGivesAnInvalidBuilder()
		{
			// ":17000" has no host, so the builder is invalid: BaseUri is null and ToString gives
			// an empty string.
			var builder = new RtspUriBuilder(":17000", 0, "cam1/live");

			Assert.False(builder.IsValid);
			Assert.Null(builder.BaseUri);
			Assert.Equal(string.Empty, builder.ToString());
		}
	}
}
