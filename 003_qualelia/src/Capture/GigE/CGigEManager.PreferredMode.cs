using System;
using qualelia.Logging;

namespace qualelia.Capture.GigE
{
    public partial class CGigEManager
    {
        /// <summary>
        /// The GigE SDK to run with: the first whose runtime is installed, in the order eBUS, CVB,
        /// MIL; SDK_UNKNOWN when there is none.
        /// </summary>
        public static GigESDK PreferredMode()
        {
            if (IsInstalled(() => PvDotNet.PvVersion.MAJOR > 0))
                return GigESDK.eBUS;
            if (IsInstalled(() => CCVBManager.GetCVBVersion() != null))
                return GigESDK.CVB;
            if (IsInstalled(() => MIL.MilRuntime.IsInstalled))
                return GigESDK.MIL;
            return GigESDK.SDK_UNKNOWN;
        }

        static bool IsInstalled(Func<bool> probe)
        {
            try
            {
                return probe();
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("GigE SDK probe failed: {0}", e.Message);
                return false;
            }
        }
    }
}
