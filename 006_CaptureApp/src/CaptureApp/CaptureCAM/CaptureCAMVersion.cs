/*
 * Reports the assembly version, both as a cached "Major.Minor.Build" string for display and as a
 * packed 32-bit number.
 */
using System;

namespace qualelia.CaptureCAM
{
    class CaptureCAMVersion
    {
        private static string cachedPlayerVersion = null;
        public static string GetPlayerVersion()
        {
            string sRetVal = null;
            // A failure is cached as "?", so the lookup is tried only once.
            if (cachedPlayerVersion == null)
            {
                try
                {
                    Version ver = typeof(CaptureCAMVersion).Assembly.GetName().Version;
                    sRetVal = ver.ToString(3);
                    cachedPlayerVersion = sRetVal;
                }
                catch (Exception)
                {
                    cachedPlayerVersion = "?";
                }
            }
            return cachedPlayerVersion;
        }
        public static uint GetPlayerVersionNumber()
        {
            Version ver = typeof(CaptureCAMVersion).Assembly.GetName().Version;
            int iMinor = ver.Minor & 0xFF;
            int iVersion = ((ver.Major << 8 | iMinor) << 8);
            int iBuild = ver.Build & 0xFF;
            // Packs Major, Minor and Build into bytes from the top down and leaves the low byte
            // zero: 2.5.17 gives 0x02051100.
            return (uint)(((iVersion | iBuild) << 8));
        }
    }
}
