using System;
using System.Text;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security.AccessControl;
using Microsoft.Win32;


namespace qualelia.Capture.GigE
{
    public class ClientPath
    {
        /// <summary>
        /// Cached after the first lookup; shared by all callers.
        /// </summary>
        static string rootPath = null;

        public static string GetAbsolutePath(string relPath)
        {
            // Null passes through as null, and an empty string gives the root folder itself.
            if (relPath == null) return null;
            if (relPath.Length == 0)
                return GetRootPath();

            // check if path is absolut
            if (relPath.IndexOf(':') > -1 || relPath[0] == '\\')
                return relPath;

            // The root always ends in a backslash, so relPath is appended directly.
            return GetRootPath() + relPath;
        }

        /// <summary>
        /// Gets the encoder directory below the application data folder of the user. Falls back to a fixed path if that fails.
        /// </summary>
        /// <returns></returns>
        static string GetRootPath()
        {
            if (!String.IsNullOrEmpty(rootPath))
                return rootPath;

            try
            {
                // IF OS WINDOWS VISTA OR NEWER
                if(Environment.OSVersion.Version.Major >= 6)
                {
                    rootPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
                else
                {
                    rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }

                rootPath = rootPath + "\\qualelia\\garreNix\\Encoder\\";
            }
            catch (Exception)
            {
                // "C:\Log\garreNix\Encoder\"
                rootPath = "C:\\Log\\garreNix\\Encoder\\";
            }

            return rootPath;
        }
    }
}
