using System;
using System.Globalization;
using System.Threading;
using qualelia.CaptureCAM.Util;
using qualelia.Logging;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// The command line switches of the Manager: "/lang:&lt;culture&gt;" starts in that language,
    /// "/LoadManagerLayoutFile:&lt;file&gt;" and "/LoadCamViewLayoutFile:&lt;file&gt;" load those layouts
    /// instead of the saved ones.
    /// </summary>
    static class SwitchBoard
    {
        static readonly string[] switches = { "/lang:", "/LoadManagerLayoutFile:", "/LoadCamViewLayoutFile:" };
        /// <summary>
        /// Indexed like switches. The order of switches must match SwitchBoardType up to EndOfEnum,
        /// or values land under the wrong type.
        /// </summary>
        static readonly string[] values = new string[(int)SwitchBoardType.EndOfEnum];

        public static void Load(string[] args)
        {
            if (args == null)
                return;

            foreach (string arg in args)
            {
                for (int i = 0; i < switches.Length; i++)
                {
                    // The prefix match ignores case, and a switch with nothing after the colon is
                    // ignored. A later repeat replaces an earlier value. Surrounding quotes are
                    // stripped, e.g. /lang:"de-DE" gives de-DE.
                    if (arg.StartsWith(switches[i], StringComparison.OrdinalIgnoreCase) && arg.Length > switches[i].Length)
                        values[i] = arg.Substring(switches[i].Length).Trim('"');
                }
            }

            // Sets the UI culture of this thread and the default for threads created later.
            if (LanguageSetBySwitchBoard)
            {
                try
                {
                    CultureInfo ci = new CultureInfo(GetArgumentValue(SwitchBoardType.Language));
                    Thread.CurrentThread.CurrentUICulture = ci;
                    CultureInfo.DefaultThreadCurrentUICulture = ci;
                }
                catch (Exception ex)
                {
                    // An unknown culture clears the value, so LanguageSetBySwitchBoard reads false
                    // afterwards.
                    values[(int)SwitchBoardType.Language] = null;
                    Logging.HandleSilent(ex, "SwitchBoard Load Language");
                }
            }
        }

        public static string GetArgumentValue(SwitchBoardType type)
        {
            // An out-of-range type gives null rather than throwing.
            if (type < 0 || type >= SwitchBoardType.EndOfEnum)
                return null;
            return values[(int)type];
        }

        public static bool LanguageSetBySwitchBoard
        {
            get { return !string.IsNullOrEmpty(GetArgumentValue(SwitchBoardType.Language)); }
        }

        public static bool ManagerLayoutFileSetBySwitchBoard
        {
            get { return !string.IsNullOrEmpty(GetArgumentValue(SwitchBoardType.LoadManagerLayoutFile)); }
        }

        public static bool CamViewLayoutFileSetBySwitchBoard
        {
            get { return !string.IsNullOrEmpty(GetArgumentValue(SwitchBoardType.LoadCamViewLayoutFile)); }
        }
    }
}
