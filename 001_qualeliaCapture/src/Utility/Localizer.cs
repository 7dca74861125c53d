using System;
using System.Linq;
using System.Text;
using System.Security.Permissions;
using System.Reflection;
using System.Resources;
using qualelia.Logging;

namespace qualelia.Capture.Utility
{
    /// <summary>
    /// Looks up localized strings. Every failure falls back to returning the id itself, so callers
    /// always get a non-null text when the id is non-null.
    /// </summary>
    class Localizer
    {
        static ResourceManager resMan;

        /// <summary>
        /// The resource manager is created once per process, before the first lookup.
        /// </summary>
        static Localizer()
        {
            resMan = CreateResourceManager();
        }

        /// <summary>
        /// Gets a string from the Localizer resource file with the specified id. This method also
        /// replaces the "\\r\\n" sequence in the string with "\r\n" and "\\t" with "\t"
        /// If something goes wrong, the method returns the id string.
        /// </summary>
        /// <param name="id">The string id of the string to retrieve.</param>
        public static string GetString(string id)
        {
            string rawResult = null;
            string initialRes = null;
            Exception die = null;
            try
            {
                // A null result means the id is not in the resources. This is not an exception, so
                // it takes the else branch and returns the id.
                rawResult = resMan.GetString(id);
                if (rawResult != null)
                {
                    // Resource texts store line breaks and tabs as escaped sequences. Here they
                    // are turned into real characters, so "a\\r\\nb" becomes "a" and "b" on two
                    // lines.
                    initialRes = rawResult.Replace("\\r\\n", "\r\n");
                    return initialRes.Replace("\\t", "\t");
                }
                else
                {
                    return id;
                }
            }
            catch (Exception ex)
            {
                die = ex;
                // The id may be null; "NULL" keeps the debug log line readable.
                string idstr = id == null ? "NULL" : id;
                qualeliaLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", idstr, die.ToString());
                return id;
            }
        }
        /// <summary>
        /// Returns a string formatted using String.Format.
        /// </summary>
        /// <param name="fmt">The id of the format string in the resource.</param>
        /// <param name="args">The arguments for String.Format.</param>
        public static string Format(string fmt, params object[] args)
        {
            // If the id is missing, the id itself is used as the format string, so a missing
            // resource still produces text as long as the id holds no braces.
            return String.Format(GetString(fmt), args);
        }
        
        /// <summary>
        /// Returns a string formatted using String.Format.
        /// </summary>
        /// <param name="fmt">The id of the format string in the resource.</param>
        public static string Format(string fmt, object obj1, object obj2, object obj3)
        {
            return String.Format(GetString(fmt), obj1, obj2, obj3);
        }
        /// <summary>
        /// Returns a string formatted using String.Format.
        /// </summary>
        /// <param name="fmt">The id of the format string in the resource.</param>
        public static string Format(string fmt, object obj1, object obj2)
        {
            return String.Format(GetString(fmt), obj1, obj2);
        }
        /// <summary>
        /// Returns a string formatted using String.Format.
        /// </summary>
        /// <param name="fmt">The id of the format string in the resource.</param>
        public static string Format(string fmt, object obj1)
        {
            return String.Format(GetString(fmt), obj1);
        }

        /// <summary>
        /// Gets a string from the Localizer resource file with the specified id. If something
        /// goes wrong, this method returns false and stores the id in resStr.
        /// </summary>
        /// <param name="id">The id of the string to retrieve</param>
        /// <param name="resStr">The retrieved string</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool TryGetString(string id, ref string resStr)
        {
            string rawResult = null;
            string initialRes = null;
            Exception die = null;
            try
            {
                // Same lookup and unescaping as GetString. The bool result tells the caller
                // whether the text came from resources or is the id fallback.
                rawResult = resMan.GetString(id);
                if (rawResult != null)
                {
                    initialRes = rawResult.Replace("\\r\\n", "\r\n");
                    resStr = initialRes.Replace("\\t", "\t");
                    return true;
                }
                else
                {
                    resStr = id;
                    return false;
                }
            }
            catch (Exception ex)
            {
                die = ex;
                string idstr = id == null ? "NULL" : id;
                qualeliaLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", idstr, die.ToString());
                resStr = id;
                return false;
            }
        }

        private static ResourceManager CreateResourceManager()
        {
            Assembly bla = System.Reflection.Assembly.GetAssembly(typeof(Localizer));
            // The base name must match the embedded resource name in this assembly. Otherwise
            // every lookup fails and returns its id.
            return new ResourceManager("qualeliaCapEncoder.Resources", bla);
        }
    }
}
