using System.Collections.Generic;
using qualelia.View.Utility;

namespace qualelia.CaptureCAM.Utility.Forms
{
    /// <summary>
    /// A message the user can silence with "do not show anymore" (DialogForm.ShowException); the
    /// choice is kept in the registry under the message's key.
    /// </summary>
    public class PersistedMessage
    {
        private const string Section = "PersistedMessages";
        private readonly Profiler profiler;

        public string Key { get; private set; }

        internal PersistedMessage(Profiler profiler, string key)
        {
            this.profiler = profiler;
            Key = key;
        }

        public bool IsSuppressed
        {
            get { return profiler.ReadProfileBool(Section, Key, false); }
        }

        public void Suppress()
        {
            profiler.WriteProfileBool(Section, Key, true);
        }
    }

    public static class PersistedMessageFactory
    {
        /// <summary>Registry key (under HKEY_CURRENT_USER) of the program's settings.</summary>
        public static string BaseKey = "Software\\qualelia\\garreNix-CAM\\Manager";

        private static readonly Dictionary<string, PersistedMessage> messages = new Dictionary<string, PersistedMessage>();

        public static PersistedMessage GetMessage(string key)
        {
            lock (messages)
            {
                PersistedMessage message;
                if (!messages.TryGetValue(key, out message))
                    messages[key] = message = new PersistedMessage(new Profiler(BaseKey), key);
                return message;
            }
        }
    }
}
