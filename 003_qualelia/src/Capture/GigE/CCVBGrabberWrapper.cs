/*
 * Wraps one CVB-driven GigE camera on top of CGrabberWrapper. It keeps the camera's access token
 * and filter-driver flag, and drives validation through a WCF control channel to a grabber
 * process. Validate holds commLock and tries the existing channel first. When the token's
 * TurboDrive fragment disagrees with the configuration, it rewrites the token and closes the
 * channel, so a fresh process is set up with the new token. initializeAndValidate sends the camera
 * details before validateRequest asks for validation and reports the returned messages.
 */
using System;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.Runtime.ExceptionServices;
using qualelia.Logging;
using qualelia.CaptureCAM.Utility;
using qualelia.Capture;
namespace qualelia.Capture.GigE {
	// ReSharper disable once InconsistentNaming
	public class CCVBGrabberWrapper : CGrabberWrapper {
		/// <summary>
		/// If reading device.AccessToken throws, for example because device is null, success stays
		/// false and the finally block disposes the base part already constructed.
		/// </summary>
		public CCVBGrabberWrapper(GigEStats device, int deviceNumber, bool bFilterDriver)
			: base(GigESDK.CVB,device,deviceNumber) {
			bool success = false;
			try {
				this.bFilterDriver = bFilterDriver;

				accessToken = device.AccessToken;
				success = true;
			}
			finally
			{
				if(!success)
					base.Dispose(true);
			}
		}
		/// <summary>
		/// JSON fragment spliced into or removed from the access token to switch TurboDrive;
		/// Validate detects the current setting by a plain substring search for it.
		/// </summary>
		public const string strUseTurboDrive = ",\"params\":[{\"name\":\"UseTurboDrive\",\"value\":\"1\"}]"; 
		string accessToken;
		bool bFilterDriver;
		#region Dispose Pattern
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		#endregion

		public bool IsFilterDriver {
			get { return bFilterDriver; }
		}

		public string AccessToken {
			get { return accessToken; }
		}

		public override GrabberValidationResult Validate(CaptureCAM.CGigECamSourceConfig camConfig, int commId, IWCFValidationCallback cb, Job mainJob) {
			using (var lck = new CLock(commLock)) {
				bValid = false;
				this.commId = commId;
				bool bChannelOpen = OpenControlWcfChannel(0);

				// The token is rebuilt only when its TurboDrive state disagrees with the config;
				// when it already matches, an open channel is reused as is.
				if (accessToken.Contains(strUseTurboDrive) != camConfig.UseTurboDrive) {
					if (bChannelOpen)
						Close(true);
					// The fragment goes before the token's last seven characters, so a
					// 50-character token gets it at index 43; removal strips every occurrence.
					if (camConfig.UseTurboDrive)
						accessToken = accessToken.Substring(0, accessToken.Length - 7) + strUseTurboDrive + accessToken.Substring(accessToken.Length - 7);
					else
						accessToken = accessToken.Replace(strUseTurboDrive, "");
				}
				else if (bChannelOpen) {
					// A channel whose wrapper reports an error is re-initialized before validating
					// rather than validated directly.
					if (!HasError)
						return validateRequest(camConfig, commId, cb);
					else
						return initializeAndValidate(camConfig, commId, cb);
				}

				// Reached after a token rewrite or when no channel could be opened; both the
				// process setup and a second channel attempt must succeed before initialization.
				if (SetupProcess(mainJob)) {
					bChannelOpen = OpenControlWcfChannel(20);
					if (!bChannelOpen) {
						CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("ErrorProcessComm"), GetTypeString(), camMACStr), cb);
						return new GrabberValidationResult();
					}
					return initializeAndValidate(camConfig, commId, cb);
				}
				else {
					string mac = camMACStr;
					CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("ErrorProcessSetup"), GetTypeString(), mac), cb);
					return new GrabberValidationResult();
				}
			}
		}

		public override GigEStats GetGigEStats() {
			using (var lck = new CLock(commLock)) {
				GigEStats retval = base.GetGigEStats();
				retval.AccessToken = accessToken;
				return retval;
			}
		}
		/// <summary>
		/// A failed Initialize is logged as a communication error, but validation is still
		/// attempted afterwards.
		/// </summary>
		private GrabberValidationResult initializeAndValidate(CaptureCAM.CGigECamSourceConfig camConfig, int commId, IWCFValidationCallback cb) {
			try {
				GigEStats device = new GigEStats();
				device.AccessToken = accessToken;
				device.CaptureCamName = captureCamName;
				device.CameraModel = camModel;
				device.CameraVendor = camVendor;
				device.NetworkAdapter = NICName;
				device.IPAddress = camIPStr;
				device.MACAddress = camMACStr;
				grabberC2PControlService.Initialize(device);
			}
			catch (Exception) {
				string mac = camMACStr;
				CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("ErrorProcessComm"), GetTypeString(), mac), cb);
			}
			return validateRequest(camConfig, commId, cb);
		}
		private GrabberValidationResult validateRequest(CaptureCAM.CGigECamSourceConfig camConfig, int commId, IWCFValidationCallback cb) {
			try {
				GrabberValidationResult retval = grabberC2PControlService.Validate(camConfig, commId);
				if (retval != null && retval.Messages != null) {
					foreach (var obj in retval.Messages)
						CGigEManager.ReportSafe(cb, obj.Item1, obj.Item2);
				}
				// bValid is set only for a non-null, successful result. A null result from the
				// service is returned unchanged with bValid left false, and a successful one
				// clears the manager's validation attempt count.
				byte valid = (byte)(retval != null && retval.Success ? 1 : 0);
				bValid = valid != 0 ? true: false;
				if (valid != 0)
					CGigEManager.ResetValidationAttempts();
				return retval;
			}
			catch (Exception) {
				string mac = camMACStr;
				CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("ErrorProcessComm"), GetTypeString(), mac), cb);
				return new GrabberValidationResult();
			}
		}
	}
}
