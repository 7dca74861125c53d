/*
 * Reports the version and folder of the assembly that holds AppInfo, returning an empty string
 * instead of throwing when either lookup fails.
 */
using System;
using System.IO;
using System.Reflection;

namespace qualelia.Capture.Encoders
{
    class AppInfo
    {
        public static string GetVersion()
        {
            try
            {
                return Assembly.GetAssembly(typeof(AppInfo)).GetName().Version.ToString(3);
            }
            catch (Exception)
            {
                // eat it
            }
            return string.Empty;
        }

        public static string CurrentPath()
        {
            try
            {
                return Path.GetDirectoryName(Assembly.GetAssembly(typeof(AppInfo)).Location);
            }
            catch (Exception)
            {
                // eat it
            }
            return string.Empty;
        }
    }
}
