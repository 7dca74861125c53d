/*
 * Looks up user-facing strings by id in the assembly's embedded resources. It turns literal
 * backslash sequences for CRLF and tab into real control characters, and falls back to the id when
 * no string exists or the lookup throws.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Resources;
using qualelia.Logging;

namespace qualelia.CaptureCAM.Utility
{
	class Localizer
	{
		/// <summary>
		/// Built once, on first use of the class, from the resources of the assembly containing
		/// Localizer.
		/// </summary>
		private static ResourceManager resMan = CreateResourceManager();


		private static ResourceManager CreateResourceManager()
		{
			Assembly a = Assembly.GetAssembly(typeof(Localizer));
			return new ResourceManager("garreNixMIL.Resources", a);
		}

		/// <summary>
		/// A missing resource yields the id unchanged. A null id makes the lookup throw, which is
		/// logged as NULL and returns null.
		/// </summary>
		public static string GetString(string id)
		{
			string resStr = null;
			try
			{
				resStr = resMan.GetString(id);
				if (resStr != null)
					return resStr.Replace("\\r\\n", "\r\n").Replace("\\t", "\t");

				return id;

			}
			catch (Exception ex)
			{
				qualeliaLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", id == null ? "NULL" : id, ex.ToString());
				return id;
			}
		}

		/// <summary>
		/// The localized text, or the id when it is missing, serves as the format string, so its
		/// placeholders must match the arguments.
		/// </summary>
		public static string Format(string fmt, params object[] args)
		{
			return String.Format(GetString(fmt), args);
		}

		public static string Format(string fmt, object obj1, object obj2, object obj3)
		{
			return String.Format(GetString(fmt), new object[] { obj1, obj2, obj3 });
		}

		public static string Format(string fmt, object obj1, object obj2)
		{
			return String.Format(GetString(fmt), new object[] { obj1, obj2 });
		}

		public static string Format(string fmt, object obj1)
		{
			return String.Format(GetString(fmt), new object[] { obj1 });
		}

		/// <summary>
		/// extracts the string from the resources if any
		/// </summary>
		/// <param name="id">The identification to the resource to retrieve</param>
		/// <param name="resStr">The retrieved string if it was not null</param>
		/// <returns>returns whether the resource was not null and so correctly retrieved</returns>
		public static bool TryGetString(string id, ref string resStr)
		{
			string str = null;
			try
			{
				str = resMan.GetString(id);
				if (str != null)
				{
					resStr = str.Replace("\\r\\n", "\r\n").Replace("\\t", "\t");
					return true;
				}

				// On a miss, resStr is still overwritten with the id, so callers can show it even
				// when false is returned.
				resStr = id;
				return false;

			}
			catch (Exception ex)
			{
				qualeliaLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", id == null ? "NULL" : id, ex.ToString());
				resStr = id;
				return false;
			}
		}

	}
}
