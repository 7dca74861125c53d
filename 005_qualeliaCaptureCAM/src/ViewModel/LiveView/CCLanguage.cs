/*
 * Represents a selectable UI language reduced to its neutral culture code, such as "de". It stores
 * the chosen code through a Profiler under a fixed key. LoadUserLanguage reads that code at
 * startup and sets the UI culture. Apply writes the code and offers a restart through
 * Program.DoRestart.
 */
using System;
using System.Globalization;
using System.Threading;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.Properties;
using qualelia.View.Utility;

namespace qualelia.CaptureCAM.ViewModel.LiveView
{
	class CCLanguage : IComparable<CCLanguage>
	{
		private CultureInfo _culture;
		private string _language;

		private const string BaseKey = "Software\\qualelia\\garreNix-CAM\\Manager";
		private const string Entry = "language";

		public string LanguageString { get { return _language; } }
		public string Text { get; private set; }
		public bool IsSelected { get; set; }

		public bool CultureLoaded { get; private set; }

		/// <summary>
		/// "de-CH" is reduced to "de" before the culture is built. An unknown code leaves
		/// CultureLoaded false and Text null.
		/// </summary>
		public CCLanguage(string culture)
		{
			try
			{
				_language = GetLanguageStringOnly(culture);
				_culture = new CultureInfo(_language);
				Text = _culture.NativeName;
				CultureLoaded = true;
			}
			catch (Exception ex)
			{
				CultureLoaded = false;
			}
		}

		public int CompareTo(CCLanguage other)
		{
			// A null other sorts after this one; otherwise neutral codes are compared without
			// regard to case.
			if (other == null) return -1;
			return string.Compare(_language, GetLanguageStringOnly(other.LanguageString), StringComparison.OrdinalIgnoreCase);
		}

		public bool IsSameCulture(string other)
		{
			if (string.IsNullOrEmpty(_language) || string.IsNullOrEmpty(other))
				return false;

			// The full string is compared without reduction, so "de-CH" does not match "de".
			return string.Compare(_language, other, StringComparison.OrdinalIgnoreCase) == 0;
		}

		#region static

		private static CCLanguage _english = new CCLanguage("en");

		/// <summary>
		/// If the user declines the restart, the UI culture is set for the current thread and as
		/// the default for new threads.
		/// </summary>
		public void Apply()
		{
			IsSelected = true;
			WriteUserLanguage(_language);
			if (DialogForm.ShowYesNo(Program.Base, Resources.Language_RestartRequired, false) == ExtendedDialogResult.Yes)
				Program.DoRestart();
			else
			{
				Thread.CurrentThread.CurrentUICulture = _culture;
				CultureInfo.DefaultThreadCurrentUICulture = _culture;
			}
		}

		public static CCLanguage English
		{
			get { return _english; }
		}

		/// <summary>
		/// "en-US" gives "en", "en" stays "en", "-x" gives "", and null or empty is returned
		/// unchanged.
		/// </summary>
		public static string GetLanguageStringOnly(string input)
		{
			if (string.IsNullOrEmpty(input)) return input;
			int pos = input.IndexOf('-');
			if (pos < 0) return input;
			if (pos == 0) return string.Empty;
			return input.Substring(0, pos);
		}

        /// <summary>
        /// An empty entry leaves the culture as it is. An invalid name throws in CultureInfo and is
        /// logged silently.
        /// </summary>
        public static void LoadUserLanguage()
        {
            try
            {
				var prof	= new Profiler(BaseKey);
				string lang = prof.ReadProfileString(string.Empty, Entry, string.Empty);
				
				if (!string.IsNullOrEmpty(lang))
                {
					CultureInfo ci = new CultureInfo(lang);
                    Thread.CurrentThread.CurrentUICulture = ci;
                    CultureInfo.DefaultThreadCurrentUICulture = ci;
                }
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "CCLanguage LoadUserLanguage Set Language");
            }
        }
		
        /// <summary>
        /// Failures are logged silently, so Apply still goes on to the restart question.
        /// </summary>
        public static void WriteUserLanguage(string language)
        {
            try
            {
				new Profiler(BaseKey).WriteProfileString(string.Empty, Entry, language);
			}
			catch (Exception ex)
			{
				Utility.Logging.HandleSilent(ex, "CCLanguage WriteUserLanguage Set Language");
			}
		}

		#endregion
	}
}
