using System;
using System.IO;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Paths of the Manager's own files (configuration, layouts, logs) below the user's application
    /// data folder.
    /// </summary>
    public class ClientPath
    {
        /// <summary>
        /// Cached after the first lookup; shared by all callers.
        /// </summary>
        static string rootPath = null;

        public static string GetAbsolutePath(string relPath)
        {
            return GetAbsolutePath(relPath, GetRootPath());
        }

        /// <summary>
        /// Files of version 3.7.0 and earlier were kept beside the program.
        /// </summary>
        public static string GetOldAbsolutePath(string relPath)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            if (!root.EndsWith("\\") && !root.EndsWith("/"))
                root += "\\";
            return GetAbsolutePath(relPath, root);
        }

        static string GetAbsolutePath(string relPath, string root)
        {
            // Null passes through as null, and an empty string gives the root folder itself.
            if (relPath == null) return null;
            if (relPath.Length == 0)
                return root;

            // check if path is absolut
            if (relPath.IndexOf(':') > -1 || relPath[0] == '\\' || relPath[0] == '/')
                return relPath;

            // The root always ends in a backslash, so relPath is appended directly.
            return root + relPath;
        }

        /// <summary>
        /// Gets the Manager directory below the application data folder of the user (created when
        /// missing). Falls back to a fixed path if that fails.
        /// </summary>
        static string GetRootPath()
        {
            if (!String.IsNullOrEmpty(rootPath))
                return rootPath;

            try
            {
                rootPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                    + "\\qualelia\\garreNix\\Manager\\";
                Directory.CreateDirectory(rootPath);
            }
            catch (Exception)
            {
                rootPath = "C:\\Log\\garreNix\\Manager\\";
            }

            return rootPath;
        }
    }

    public static class PathExtensions
    {
        /// <summary>
        /// A path relative to the program's folder, e.g. "..\\support.htm".
        /// </summary>
        public static string GetAbsolutePath(this string relPath)
        {
            if (string.IsNullOrEmpty(relPath))
                return relPath;
            return Path.GetFullPath(CPath.GetAbsolutePath(relPath));
        }
    }
}
