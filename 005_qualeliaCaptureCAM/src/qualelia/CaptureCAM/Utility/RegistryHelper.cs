using System;
using Microsoft.Win32;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Settings of the installed programs read from the registry.
    /// </summary>
    static class RegistryHelper
    {
        const string EncoderKey = @"Software\qualelia\garreNix-CAM\qualeliaCapEncoder";
        const string InstallDirValue = "InstallDir";

        /// <summary>
        /// The folder the encoder program is installed in; false when it is not registered.
        /// </summary>
        public static bool GetEncoderInstallDir(ref string path)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(EncoderKey, false))
                {
                    path = key == null ? null : key.GetValue(InstallDirValue) as string;
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "RegistryHelper GetEncoderInstallDir");
                path = null;
            }
            return !string.IsNullOrEmpty(path);
        }
    }
}
