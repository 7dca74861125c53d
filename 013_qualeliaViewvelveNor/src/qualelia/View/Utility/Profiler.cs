// The user's settings under a registry key of the current user (qualelia.View.Utility): one
// sub key per section ("" is the key itself), one value per entry.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Path relative to HKEY_CURRENT_USER; each section is a sub key beneath it and each entry a
    /// value inside that key.
    /// </summary>
    public class Profiler
    {
        private readonly string baseKey;

        public Profiler(string baseKey)
        {
            this.baseKey = baseKey;
        }

        private string KeyName(string section)
        {
            // A null or empty section is the base key itself; otherwise base key "A\\B" with
            // section "Grid" gives "A\\B\\Grid".
            return string.IsNullOrEmpty(section) ? baseKey : baseKey + "\\" + section;
        }

        private object Read(string section, string entry)
        {
            try
            {
                // OpenSubKey opens read-only and gives null for a missing key. A missing key, a
                // missing value and any exception all come back as null, which each Read* method
                // turns into its default.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName(section)))
                    return key == null ? null : key.GetValue(entry);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Write(string section, string entry, object value, RegistryValueKind kind)
        {
            // CreateSubKey opens the key or creates it with any missing parents. Failures are not
            // caught here, unlike Read, so they reach the caller.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName(section)))
                key.SetValue(entry, value, kind);
        }

        public string ReadProfileString(string section, string entry, string defaultValue)
        {
            object value = Read(section, entry);
            // Any stored kind becomes text through ToString, so a DWORD 5 reads as "5".
            return value == null ? defaultValue : value.ToString();
        }

        public void WriteProfileString(string section, string entry, string value)
        {
            // A null value is stored as an empty string, so reading it back gives "" rather than
            // the default.
            Write(section, entry, value ?? string.Empty, RegistryValueKind.String);
        }

        public int ReadProfileInt(string section, string entry, int defaultValue)
        {
            object value = Read(section, entry);
            // A DWORD comes back as a boxed int. A string such as "42" is parsed invariant, and
            // anything else, such as "abc", gives the default.
            if (value is int)
                return (int)value;
            int result;
            return value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public void WriteProfileInt(string section, string entry, int value)
        {
            Write(section, entry, value, RegistryValueKind.DWord);
        }

        public bool ReadProfileBool(string section, string entry, bool defaultValue)
        {
            // The default goes in as 1 or 0, and any non-zero number reads as true, so a stored 2
            // is true.
            return ReadProfileInt(section, entry, defaultValue ? 1 : 0) != 0;
        }

        public void WriteProfileBool(string section, string entry, bool value)
        {
            WriteProfileInt(section, entry, value ? 1 : 0);
        }

        public double ReadProfileDouble(string section, string entry, double defaultValue)
        {
            double result;
            string value = ReadProfileString(section, entry, null);
            // Doubles are kept as strings and parsed invariant, so "1.5" reads the same under any
            // culture.
            return value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public void WriteProfileDouble(string section, string entry, double value)
        {
            WriteProfileString(section, entry, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public Color ReadProfileColor(string section, string entry, Color defaultValue)
        {
            object value = Read(section, entry);
            // Only a DWORD counts, so a colour stored as a string gives the default. ToArgb puts
            // alpha in the top byte, so opaque white is stored as -1.
            return value is int ? Color.FromArgb((int)value) : defaultValue;
        }

        public void WriteProfileColor(string section, string entry, Color value)
        {
            WriteProfileInt(section, entry, value.ToArgb());
        }

        public Font ReadProfileFont(string section, string entry, Font defaultValue)
        {
            string value = ReadProfileString(section, entry, null);
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            try
            {
                // Text the converter can't read makes it throw, which gives the default, as an
                // empty value does.
                return (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public void WriteProfileFont(string section, string entry, Font value)
        {
            WriteProfileString(section, entry, TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(value));
        }

        /// <summary>
        /// A binary value of the base key.
        /// </summary>
        public object ReadProfileObject(string entry, object defaultValue)
        {
            // Reads only the base key and returns whatever kind is stored (a binary value as
            // byte[]), leaving the cast to the caller.
            return Read(string.Empty, entry) ?? defaultValue;
        }

        public void WriteProfileObject(string entry, byte[] value)
        {
            Write(string.Empty, entry, value, RegistryValueKind.Binary);
        }
    }
}
