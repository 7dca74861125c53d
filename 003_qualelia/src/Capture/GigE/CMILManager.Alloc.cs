/*
 * Builds the MIL chain in order: application, then a system on it, then its digitizers through
 * AllocDigitizers. If the system can't be allocated, the application is freed again and the handle
 * zeroed. FreeMILApplicationAndSystem undoes this in reverse order, digitizers first, and zeroes
 * each handle.
 */
using System;
using qualelia.Logging;
using MIL;

namespace qualelia.Capture.GigE
{
    public partial class CMILManager
    {
        /// <summary>
        /// Allocates the MIL application, the GigE system and its digitizers (one grabber slot each).
        /// </summary>
        private bool AllocMILApplicationAndSystem(ref string errorMsg)
        {
            milApplication = MilRuntime.MappAlloc();
            if (milApplication == 0)
            {
                errorMsg = "MIL application allocation failed";
                return false;
            }
            // The version is only read here to log it once the system exists.
            milVersion = (int)MilRuntime.MappInquire(milApplication, MilRuntime.M_VERSION);
            milSystem = MilRuntime.MsysAlloc(milApplication);
            if (milSystem == 0)
            {
                errorMsg = "MIL system allocation failed";
                MilRuntime.MappFree(milApplication);
                milApplication = 0;
                return false;
            }
            qualeliaLogger.LogFormat(Level.Info, "Loaded MIL v{0}", milVersion);
            return AllocDigitizers(ref errorMsg);
        }

        private void FreeMILApplicationAndSystem()
        {
            FreeDigitizers();
            if (milSystem != 0)
            {
                MilRuntime.MsysFree(milSystem);
                milSystem = 0;
            }
            if (milApplication != 0)
            {
                MilRuntime.MappFree(milApplication);
                milApplication = 0;
            }
        }
    }
}
