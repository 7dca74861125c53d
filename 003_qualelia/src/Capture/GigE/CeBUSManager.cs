/*
 * Supplies the eBUS version to the shared grabber-manager base, caching the four PvVersion
 * constants as an int array and formatting them as a dotted string for logging.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.ExceptionServices;

using PvDotNet;
using qualelia.Utility;
using qualelia.Logging;
using System.Runtime.CompilerServices;
using qualelia.CaptureCAM.Utility;

namespace qualelia.Capture.GigE
{
	/// <summary>
	/// Manager object to interact with GigE cameras supported by the eBUS runtime.
	/// </summary>
	public partial class CeBUSManager : CGrabberManager {
		/// <summary>
		/// Runs once, before the first instance is built or a static member is used, registering
		/// PvDotNet with GACResolver under version 0.0.
		/// </summary>
		static CeBUSManager() {
			GACResolver.AddLoader(new Dictionary<string, Version>() { { "PvDotNet", new Version(0, 0) }});
		}

		static int[] eBUSVersion = null;
		static int[] GetEBUSVersion() {
			if (eBUSVersion != null)
				return eBUSVersion;
			eBUSVersion = new int[] { (int)PvVersion.MAJOR, (int)PvVersion.MINOR, (int)PvVersion.SUB, (int)PvVersion.BUILD };
			return eBUSVersion;
		}

		public CeBUSManager()
			: base(GigESDK.eBUS) {
		}

		#region Dispose Pattern
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}
		#endregion

		public override int[] GigESDKVersion { get { return GetEBUSVersion(); } }
		protected override string VersionString {
			get {
				int[] version = GetEBUSVersion();
				if(version != null &&version.Length >=4)
					return string.Format("{0}.{1}.{2}.{3}", version[0], version[1], version[2], version[3]);
				return string.Empty;
			}
		}
	} // end class
} // end namespace
