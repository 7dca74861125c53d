/*
 * Runs the ONVIF client library against a local test camera that is started once for the whole
 * test class. The tests cover device information, authorisation faults, media profiles, encoder
 * settings, RTSP streaming, PTZ moves and presets, and autofocus. OnvifCameraFixture starts the
 * camera with a known user and password and hands out a new OnvifDevice connection on each call.
 * Every test connects, works on the device and closes it in a finally block. All tests share one
 * camera, so whatever one test changes (profiles, encoder settings, PTZ position, home, presets,
 * focus) stays on the camera for the tests that run after it.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using qualelia.OnvifLib;
using qualelia.OnvifLib.OnvifWSDL.Media;
using qualelia.OnvifLib.OnvifWSDL.PTZ;
using Xunit;

namespace qualelia.Tests
{
	/// <summary>
	/// The ONVIF camera stand-in, started once for the ONVIF tests on 127.0.0.1.
	/// </summary>
	public sealed class OnvifCameraFixture : IDisposable
	{
		public const string User = "admin";
		public const string Password = "s3cret";

		public OnvifCamera.OnvifCamera Camera { get; private set; }

		public OnvifCameraFixture()
		{
			Camera = new OnvifCamera.OnvifCamera(17180, 17181, User, Password);
			Camera.Start();
		}

		public OnvifDevice Connect(string password = Password)
		{
			// Connecting reads device information and capabilities straight away; the first test
			// asserts them right after this call. A wrong password makes this call itself throw.
			return new OnvifDevice(new Uri(Camera.DeviceXAddr), "127.0.0.1", "stand-in", User, password, false, 15000);
		}

		public void Dispose()
		{
			Camera.Dispose();
		}
	}

	/// <summary>
	/// Device, media, PTZ and imaging jobs of the ONVIF library against the camera stand-in.
	/// </summary>
	public class OnvifCameraTests : IClassFixture<OnvifCameraFixture>
	{
		private readonly OnvifCameraFixture fixture;

		public OnvifCameraTests(OnvifCameraFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void ConnectReadsDeviceInformationAndCapabilities()
		{
			OnvifDevice device = fixture.Connect();
			try
			{
				Assert.Equal("Stand-in ONVIF camera", device.Model);
				Assert.Equal("1.0", device.FirmwareVer);
				Assert.Equal("SN0001", device.SerialNumber);
				Assert.Equal("HW1", device.HardwareId);
				// The media service address must match the one the camera reports in its
				// capabilities.
				Assert.Equal(fixture.Camera.MediaXAddr, device.Capabilities.Media.XAddr);
				// The RTSP port comes from the device's network protocols, not the default 554.
				Assert.Equal(fixture.Camera.RtspPort, device.GetVideoStreamingPortNr(false, false));
				Assert.NotNull(device.Media.VideoSources);
				Assert.True(device.PTZ.Supported);
				Assert.True(device.Imaging.Supported);
			}
			finally
			{
				device.Close();
			}
		}

		[Fact]
		public void WrongPasswordIsRefusedByTheDevice()
		{
			// The refusal surfaces while connecting. The library tags the exception with an
			// ExceptionId in Data and keeps the camera's SOAP fault as the inner exception.
			Exception refused = Assert.ThrowsAny<Exception>(() => fixture.Connect("wrong"));

			// The comparison goes through Assert.True with the exception's text as the message, so
			// a failure prints the whole exception.
			Assert.True("AUTHORIZATION_ERROR" == (string)refused.Data["ExceptionId"], refused.ToString());
			FaultException fault = Assert.IsAssignableFrom<FaultException>(refused.InnerException);
			Assert.Equal("NotAuthorized", fault.Code.SubCode.Name);
		}

		[Fact]
		public void ProfileIsCreatedAndDeleted()
		{
			OnvifDevice device = fixture.Connect();
			try
			{
				OnvifMedia media = device.Media;
				// The camera starts with exactly these two profiles, in this order. The profile
				// this test creates is deleted again below.
				Assert.Equal(new[] { "Profile_1", "Profile_2" }, media.VideoProfiles.Select(p => p.token));

				// The arguments are name, token, video source and encoder, which is why the new
				// profile reports VideoEncoder_2.
				media.CreateProfile("test profile", "qualelia_user_1", media.VideoSourceConfigurations[0].token, media.VideoEncoderConfigurations[1].token);
				// The media object keeps its own list of profiles, so it reloads before the new
				// profile can be found by token.
				media.ReloadProfiles();
				Profile created = media.GetProfileByToken("qualelia_user_1");
				Assert.Equal("test profile", created.Name);
				Assert.Equal("VideoEncoder_2", created.VideoEncoderConfiguration.token);
				// The result is true even though the name passed differs, so a matching token is
				// enough.
				Assert.True(media.ProfileAlreadyExist("other", "qualelia_user_1"));

				media.DeleteProfile("qualelia_user_1");
				media.ReloadProfiles();
				Assert.Null(media.GetProfileByToken("qualelia_user_1"));

				// The device refuses to delete a fixed profile; the library reports it as its own error.
				Exception refused = Assert.ThrowsAny<Exception>(() => media.DeleteProfile("Profile_1"));
				// The refusal carries the same ExceptionId tag as a wrong password; only the
				// fault's subcode tells the two apart.
				Assert.Equal("AUTHORIZATION_ERROR", refused.Data["ExceptionId"]);
				Assert.Equal("DeletionOfFixedProfile", ((FaultException)refused.InnerException).Code.SubCode.Name);
			}
			finally
			{
				device.Close();
			}
		}

		[Fact]
		public void EncoderResolutionAndFrameRateAreChangedWithinTheOptions()
		{
			OnvifDevice device = fixture.Connect();
			try
			{
				OnvifMedia media = device.Media;
				// The options are requested by profile token, while the configuration below is
				// picked by its own token.
				VideoEncoderConfigurationOptions options = media.GetVideoEncoderConfigurationOptions("Profile_2");
				Assert.Equal(3, options.H264.ResolutionsAvailable.Length);
				Assert.Equal(16384, options.Extension.H264.BitrateRange.Max);

				VideoEncoderConfiguration config = media.VideoEncoderConfigurations.Single(c => c.token == "VideoEncoder_2");
				// Single throws unless exactly one offered resolution is 1280 pixels wide.
				config.Resolution = options.H264.ResolutionsAvailable.Single(r => r.Width == 1280);
				// The highest allowed frame rate, which the assertion below expects to be 30.
				config.RateControl.FrameRateLimit = options.H264.FrameRateRange.Max;
				media.SetVideoEncoderConfiguration(config);
				// The values are read back from the camera rather than from the local object,
				// which proves the change was stored.
				media.ReloadVideoEncoders();
				VideoEncoderConfiguration changed = media.VideoEncoderConfigurations.Single(c => c.token == "VideoEncoder_2");
				Assert.Equal("1280x720", changed.Resolution.ToString());
				Assert.Equal(30, changed.RateControl.FrameRateLimit);

				// A frame rate beyond the options is refused by the device and left unchanged.
				changed.RateControl.FrameRateLimit = options.H264.FrameRateRange.Max + 1;
				Exception refused = Assert.ThrowsAny<Exception>(() => media.SetVideoEncoderConfiguration(changed));
				Assert.Equal("ConfigModify", ((FaultException)refused.InnerException).Code.SubCode.Name);
				// Reloading after the refusal shows the camera kept 30; the local copy still holds
				// the refused value.
				media.ReloadVideoEncoders();
				Assert.Equal(30, media.VideoEncoderConfigurations.Single(c => c.token == "VideoEncoder_2").RateControl.FrameRateLimit);
			}
			finally
			{
				device.Close();
			}
		}

		[Fact]
		public void StreamUriIsFetchedAndItsRtspServerAsked()
		{
			OnvifDevice device = fixture.Connect();
			try
			{
				// Only the RTSP request reaching the camera is checked, not any video. The camera
				// records every RTSP request line it receives.
				bool started = device.Media.StartStreaming("Profile_1", new AutoResetEvent(false), new AutoResetEvent(false),
					TransportProtocol.RTSP, "video", false, true);

				Assert.True(started);
				Assert.True(SpinWait.SpinUntil(() => fixture.Camera.RtspRequests.Any(r => r.StartsWith("OPTIONS rtsp://127.0.0.1") && r.Contains("/Profile_1/media")), 5000));
			}
			finally
			{
				device.Close();
			}
		}

		/// <summary>
		/// Reads the position the camera reports for Profile_1, the profile every PTZ test here
		/// moves.
		/// </summary>
		private static PTZVector PositionOf(OnvifPTZ ptz)
		{
			return ptz.GetStatus("Profile_1").Position;
		}

		[Fact]
		public void AbsoluteRelativeAndContinuousMovesReachTheirPositions()
		{
			OnvifDevice device = fixture.Connect();
			try
			{
				OnvifPTZ ptz = device.PTZ;
				// Loads the profile's PTZ data, including the limits that the moves below are
				// clamped to and whether a home position is supported.
				ptz.ActualizeData("Profile_1");

				// Positions beyond the device's limits are clamped to them before sending.
				ptz.AbsoluteMove("Profile_1", 0.5f, 2f, 0.25f, 0, 0, 0);
				PTZVector position = PositionOf(ptz);
				Assert.Equal(0.5f, position.PanTilt.x);
				Assert.Equal(1f, position.PanTilt.y);
				Assert.Equal(0.25f, position.Zoom.x);

				// Worked example: moving from (0.5, 1, 0.25) by (-0.25, -0.5, 0.25) gives pan
				// 0.25, tilt 0.5 and zoom 0.5.
				ptz.RelativeMove("Profile_1", -0.25f, -0.5f, 0.25f, 0, 0, 0);
				position = PositionOf(ptz);
				Assert.Equal(0.25f, position.PanTilt.x);
				Assert.Equal(0.5f, position.PanTilt.y);
				Assert.Equal(0.5f, position.Zoom.x);

				ptz.ContinuousMove("Profile_1", 0.5f, 0, 0);
				// A continuous pan keeps moving until Stop, so the camera reports MOVING in
				// between.
				Assert.Equal(MoveStatus.MOVING, ptz.GetStatus("Profile_1").MoveStatus.PanTilt);
				ptz.Stop("Profile_1", true, true);
				PTZStatus stopped = ptz.GetStatus("Profile_1");
				Assert.Equal(MoveStatus.IDLE, stopped.MoveStatus.PanTilt);
				// How far pan goes past 0.25 depends on how long it moved, so only the direction
				// is asserted. Tilt was given no speed and stays at 0.5.
				Assert.True(stopped.Position.PanTilt.x > 0.25f);
				Assert.Equal(0.5f, stopped.Position.PanTilt.y);
			}
			finally
			{
				device.Close();
			}
		}

		[Fact]
		public void PresetIsSetAndGoneToAndHomeIsReturnedTo()
		{
			OnvifDevice device = fixture.Connect();
			try
			{
				OnvifPTZ ptz = device.PTZ;
				ptz.ActualizeData("Profile_1");
				Assert.True(ptz.HomeSupported);

				// Home is stored at the origin, so a return home can be told apart from the preset
				// position set next.
				ptz.AbsoluteMove("Profile_1", 0, 0, 0, 0, 0, 0);
				ptz.SetHomePosition("Profile_1");
				ptz.AbsoluteMove("Profile_1", -0.5f, 0.75f, 1f, 0, 0, 0);
				string token = null;
				// The token starts as null, and the camera's assigned token comes back through the
				// ref parameter.
				ptz.SetPreset("Profile_1", "door", ref token);
				Assert.False(string.IsNullOrEmpty(token));
				Assert.Contains(ptz.Presets, p => p.token == token && p.Name == "door");

				ptz.GotoHomePosition("Profile_1", 0, 0, 0);
				Assert.Equal(0f, PositionOf(ptz).PanTilt.x);

				ptz.GotoPreset("Profile_1", token, 0, 0, 0);
				PTZVector position = PositionOf(ptz);
				Assert.Equal(-0.5f, position.PanTilt.x);
				Assert.Equal(0.75f, position.PanTilt.y);
				Assert.Equal(1f, position.Zoom.x);

				ptz.RemovePreset("Profile_1", token);
				// With no preset left the device lists none (the client reads no elements as null).
				Assert.True(ptz.Presets == null || ptz.Presets.All(p => p.token != token));
			}
			finally
			{
				device.Close();
			}
		}

		[Fact]
		public void AutoFocusIsSwitchedOn()
		{
			OnvifDevice device = fixture.Connect();
			try
			{
				// The autofocus query uses the device's current profile token, so that token is
				// set first.
				device.ProfileToken = "Profile_1";
				bool on;
				Assert.True(device.AutoFocusSupported(out on));
				// The camera starts with autofocus off.
				Assert.False(on);

				// The imaging service is addressed by video source token, which is looked up from
				// the profile.
				device.Imaging.SetAutoFocus(true, device.Media.GetVideoSourceToken(device.ProfileToken));

				Assert.True(device.AutoFocusSupported(out on));
				Assert.True(on);
			}
			finally
			{
				device.Close();
			}
		}
	}
}
