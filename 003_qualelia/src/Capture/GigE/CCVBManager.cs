/*
 * Reports the installed CVB runtime version to the shared grabber-manager base, parsing the dotted
 * version string into a cached int array, and reads per-device info from a CVB discovery list.
 */
using System;
using System.Resources;
using System.Runtime.ExceptionServices;
using Cvb;
using static Cvb.Driver;
using qualelia.Utility;
using qualelia.Logging;
using System.Runtime.CompilerServices;
using qualelia.CaptureCAM.Utility;

namespace qualelia.Capture.GigE
{
	/// <summary>
	/// Manager object to interact with GigE cameras supported by the CVB runtime.
	/// </summary>
    public partial class CCVBManager : CGrabberManager {
		public static int[] GetCVBVersion() {
			if (cvbVersion != null)
				return cvbVersion;
			string cvbVersionString = string.Empty;
			// Each dot-separated part becomes one element, so "13.04.005" yields {13, 4, 5}, and a
			// part that fails to parse stays 0. If the runtime call fails, null is returned and
			// nothing is cached, so the next call asks again.
			if (Cvb.Utilities.GetCVBVersion(out cvbVersionString, MaxPathLength)) {
				string[] parts = cvbVersionString.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
				cvbVersion = new int[parts.Length];
				for (int i = 0; i < parts.Length; ++i)
					int.TryParse(parts[i], out cvbVersion[i]);
				
			}
			return cvbVersion;
		}
		public CCVBManager()
			: base(GigESDK.CVB) {
		}
		#region Dispose Pattern
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}
		#endregion

		public override int[] GigESDKVersion { get { return GetCVBVersion(); } }
		/// <summary>
		/// Unlike GigESDKVersion, this queries the runtime on every read rather than using the
		/// cached array.
		/// </summary>
		protected override string VersionString {
			get {
				string sCVBVersion = string.Empty;
				Cvb.Utilities.GetCVBVersion(out sCVBVersion, MaxPathLength);
				return sCVBVersion;
			}
		}

		string RetrieveInfo(ATLIST discoverList, int index, DeviceDiscovery.InfoCommand cmd) {
			string strInfo = string.Empty;
			// A negative status from the discovery call maps to an empty string.
			if (DeviceDiscovery.GetATEntryInfo(discoverList, index, cmd, ref strInfo) < 0)
				return string.Empty;
			return strInfo;
		}

		static int[] cvbVersion = null;
		const int MaxPathLength = 260;
	} // end class
} // end namespace
