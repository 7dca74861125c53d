/*
 * Looks up strings and images in one resource set of this assembly, and also defines CLock, a
 * disposable wrapper around Monitor. A missing string comes back as its id, so callers always get
 * text, and a lookup error is logged through CCLogger and handled the same way. CLock records
 * whether it holds the lock, so Unlock, Dispose and repeated Lock calls enter or exit the monitor
 * at most once per hold.
 */
using System;
using System.Text;
using System.Reflection;

namespace qualelia.CaptureCAM.Utility
{
	/// <summary>
	/// Localize texts.
	/// </summary>
    class Localizer
    {
        #region Resource Manager
        /// <summary>
        /// Built once when the type is first used, for the "ralnoRel.Resources" base name in the
        /// assembly that holds Localizer.
        /// </summary>
        private static System.Resources.ResourceManager resMan = CreateResourceManager();
        #endregion

        #region Public methods
        /// <summary>
        /// Get a localized string.
		/// </summary>
		/// <param name="id">ID of string in resources file</param>
		/// <returns>The localized string</returns>
		public static string GetString(string id)
        {
            string retval = null;
            try
            {
				retval = resMan.GetString(id);
				if (retval != null)
				{
					// Turns the literal two-character sequences backslash-r-backslash-n and
					// backslash-t stored in the text into a real line break and a tab.
					string s = retval.Replace("\\r\\n", "\r\n");
					return s.Replace("\\t", "\t");
				}
				// A missing resource returns the id itself, so the caller cannot tell it from a
				// found string; TryGetString reports the difference.
				return id;
            }
            catch (Exception exc)
            {
                string sId = id == null? "NULL" : id;
                CCLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", sId, exc.ToString());
                return id;
            }
        }

        /// <summary>
        /// Format text with localized string.
        /// </summary>
        /// <param name="fmt">ID of string in resources file</param>
        /// <param name="args">Arguments to format</param>
        /// <returns>The value of the string with format parameters replaced with the args</returns>
        public static string Format(string fmt, params object[] args)
        {
            // When fmt is not a resource id, the id itself is used as the format string.
            return String.Format(GetString(fmt), args);
        }
		#region convenience Format methods
		//convenience methods
		public static string Format(string fmt, object obj1, object obj2, object obj3)
		{
			string sFmt = GetString(fmt);
			return String.Format(sFmt, obj1, obj2, obj3);
		}
		public static string Format(string fmt, object obj1, object obj2)
		{
			string sFmt = GetString(fmt);
			return String.Format(sFmt, obj1, obj2);
		}
		public static string Format(string fmt, object obj1)
		{
			string sFmt = GetString(fmt);
			return String.Format(sFmt, obj1);
		}
		#endregion


		/// <summary>
		/// Get a localized string.
		/// </summary>
		/// <param name="id">ID of string in resources file</param>
		/// <returns>True if the string was found in the resources</returns>
		public static bool TryGetString(string id, ref string resStr)
		{
			string retval = null;
			try
			{
				retval = resMan.GetString(id);
				if (retval != null)
				{
					string s = retval.Replace("\\r\\n", "\r\n");
					resStr = s.Replace("\\t", "\t");
					return true;
				}
				resStr = id;
				return false;
			}
			catch (Exception exc)
			{
				string sId = id == null ? "NULL" : id;
				CCLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", sId, exc.ToString());
				resStr = id;
				return false;
			}
		}

        public static System.Drawing.Image GetImage(string id)
        {
            // Returns null when the object is missing or is not an Image.
            object obj = resMan.GetObject(id);
            return obj as System.Drawing.Image;
        }
        #endregion

        #region Private Methods

        private static System.Resources.ResourceManager CreateResourceManager()
        {
            Assembly a = Assembly.GetAssembly(typeof(Localizer));
            return new System.Resources.ResourceManager("ralnoRel.Resources", a);
        }
        #endregion
    }
	public class CLock : IDisposable
	{
		private object o;
		private bool bLocked;
		/// <summary>
		/// With bLock false the object is only remembered; Lock or TryLock can take the lock later.
		/// </summary>
		public CLock(object obj, bool bLock)
		{
			o = obj;
			if (bLock)
			{
				System.Threading.Monitor.Enter(obj);
				bLocked = true;
			}
			else
			{
				bLocked = false;
			}
		}
		public CLock(object obj)
		{
			o = obj;
			System.Threading.Monitor.Enter(obj);
			bLocked = true;
		}
		#region IDisposable Members

		private void ReleaseUnmanagedResources()
		{
			if (bLocked)
			{
				System.Threading.Monitor.Exit(o);
				bLocked = false;
			}
		}
		public void Unlock()
		{
			if (bLocked)
			{
				System.Threading.Monitor.Exit(o);
				bLocked = false;
			}
		}
		public void Lock()
		{
			if (!bLocked)
			{
				System.Threading.Monitor.Enter(o);
				bLocked = true;
			}
		}
		/// <summary>
		/// Returns true at once if this instance already holds the lock; otherwise it tries to take
		/// it without waiting.
		/// </summary>
		public bool TryLock()
		{
			if (bLocked)
				return true;
			if (System.Threading.Monitor.TryEnter(o))
				bLocked = true;
			return bLocked;
		}
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseUnmanagedResources();
			}
		}
		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
