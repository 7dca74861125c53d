using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Saves and restores a window's position, size and state: as a string ("x;y;width;height;state"),
    /// or in the user registry under Software\qualelia\garreNix-CAM\&lt;name&gt;. An instance records
    /// where a window was moved to, so that another window can take that place.
    /// </summary>
    public class FormStateSerializer
    {
        const string BaseKey = "Software\\qualelia\\garreNix-CAM\\";
        const string ValueName = "WindowState";

        Point location;
        Size clientSize;
        bool moved;

        public void RegisterMove(Point location, Size clientSize)
        {
            this.location = location;
            this.clientSize = clientSize;
            moved = true;
        }

        /// <summary>
        /// Moves the window to where the persister's window was last moved; nothing happens when it
        /// was never moved.
        /// </summary>
        public static void UpdateWindowLocation(IntPtr handle, FormStateSerializer persister)
        {
            Form form = Control.FromHandle(handle) as Form;
            if (form == null || persister == null || !persister.moved)
                return;
            if (form.WindowState == FormWindowState.Normal)
                form.Location = persister.location;
        }

        public static string SaveSettingsToString(IntPtr handle)
        {
            Form form = Control.FromHandle(handle) as Form;
            if (form == null)
                return string.Empty;
            Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3};{4}",
                bounds.X, bounds.Y, bounds.Width, bounds.Height, form.WindowState);
        }

        /// <summary>
        /// An empty or unreadable string leaves the form as it is.
        /// </summary>
        public static void LoadSettingsFromString(Form form, string settings)
        {
            LoadSettingsFromString(form, settings, true);
        }

        public static void SaveSettings(Form form, string name)
        {
            if (form == null || string.IsNullOrEmpty(name))
                return;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseKey + name))
                key.SetValue(ValueName, SaveSettingsToString(form.Handle));
        }

        /// <summary>
        /// With checkScreenBounds a saved place that lies on no screen is not taken.
        /// </summary>
        public static void LoadSettings(Form form, string name, bool checkScreenBounds)
        {
            if (form == null || string.IsNullOrEmpty(name))
                return;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BaseKey + name, false))
            {
                if (key != null)
                    LoadSettingsFromString(form, key.GetValue(ValueName) as string, checkScreenBounds);
            }
        }

        static void LoadSettingsFromString(Form form, string settings, bool checkScreenBounds)
        {
            if (form == null || string.IsNullOrEmpty(settings))
                return;
            string[] parts = settings.Split(';');
            int x, y, w, h;
            FormWindowState state;
            if (parts.Length < 5
                || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x)
                || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y)
                || !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out w)
                || !int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out h)
                || !Enum.TryParse(parts[4], out state))
                return;

            Rectangle bounds = new Rectangle(x, y, w, h);
            if (checkScreenBounds && !Array.Exists(Screen.AllScreens, s => s.WorkingArea.IntersectsWith(bounds)))
                return;

            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = bounds;
            // a minimized window comes back as a normal one
            form.WindowState = state == FormWindowState.Minimized ? FormWindowState.Normal : state;
        }
    }
}
