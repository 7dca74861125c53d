using System;
using qualelia.CaptureCAM.Util;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Whether the operating system is 32 or 64 bit.
    /// </summary>
    static class PlatformInfo
    {
        public static Platform Platform
        {
            get { return Environment.Is64BitOperatingSystem ? Platform.Win64 : Platform.Win32; }
        }
    }
}
