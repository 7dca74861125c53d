/*
 * Returns the assembly version as three parts (major.minor.build) and the folder of the executing
 * assembly, giving an empty string instead of throwing when either lookup fails.
 */
using System;
using System.Reflection;
using System.IO;

namespace qualelia.Capture.GigE
{

	class AppInfo
	{
		public static string GetVersion()
		{
			try
			{
				return Assembly.GetAssembly(typeof(AppInfo)).GetName().Version.ToString(3);
			}
			catch (System.Exception)
			{

			}
			return String.Empty;
		}
        public static string GetCurrentPath()
        {
            try
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            catch (System.Exception)
            {
            }
            return String.Empty;
        }
    }
}
