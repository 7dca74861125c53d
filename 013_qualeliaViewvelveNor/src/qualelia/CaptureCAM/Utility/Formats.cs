// Date/time display formats of the client (qualelia.CaptureCAM.Utility): the culture's general
// pattern, and with milliseconds for the player's time stamp. Written from their callers in 013
// (timeline date picker, ribbon date picker, camera tile time).
using System.Globalization;

namespace qualelia.CaptureCAM.Utility
{
    public static class Formats
    {
        public static string DateTimeFormat
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern; }
        }

        public static string DateTimeFormatPlayer
        {
            get { return DateTimeFormat.Replace("ss", "ss.fff"); }
        }
    }
}
