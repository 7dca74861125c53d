using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Helper-Klasse für den Zugriff auf die Registry, um darin bspw. Parameter zu speichern.
    /// </summary>
    public static class RegistryHelper
    {
        // constant names
        private static string AutoRunPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// Value name under the machine-wide Run key. Its presence alone means autostart is on.
        /// </summary>
        private static string AutoRunValue = "qualeliaCapEncoder";

        // constant names
        private static string AppPath = @"Software\qualelia\garreNix-CAM\qualeliaCapEncoder";

        /// <summary>
        /// Liest den verwendeten Netzwerkport aus der Registry aus.
        /// </summary>
        /// <returns>Nummer fürt den verwendeten Port.</returns>
        public static int GetPortNr()
        {
            // SetPortNr stores an int, which the registry keeps as a DWORD and returns unboxed as
            // int. When the key or value is absent, 9868 is used.
            object value = GetRegValue(AppPath, "PortNr");
            if (value != null)
                return (int)value;
            else
                return 9868;            
        }

        /// <summary>
        /// Liefert ob der Encoder Server im Autostart laufen soll.
        /// </summary>
        /// <returns>Auto Start wurde ausgewählt.</returns>
        public static bool GetAutoStart()
        {
            // Autostart is read from the local machine hive, while the port lives under the
            // current user. A missing key or a read error yields false.
            bool result = false;
            RegistryKey reg = null;
            try
            {
                reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AutoRunPath, false);
                if(reg == null)
                    return result;

                // Only the value's existence is checked, not which path it holds.
                result = reg.GetValue(AutoRunValue) != null;
            }
            catch (Exception)
            {
                // do nothing
            }
            if (reg != null)
                reg.Close();
            return result;
        }

        /// <summary>
        /// Gibt einen Wert aus der Registry zurück.
        /// </summary>
        /// <param name="path">Der Pfad des Schlüssels.</param>
        /// <param name="name">Der Name des zugehörigen Wertes.</param>
        /// <returns>Wenn erfolgreich, ein Object welches den Wert enthält. Sonst<c>null</c>.</returns>
        public static object GetRegValue(string path, string name)
        {
            // Reads from the current user hive only. Returns null when the key or value is missing
            // or access fails.
            object obj = null;
            RegistryKey reg = null;
            try
            {

                reg = Registry.CurrentUser.OpenSubKey(path, false);
                if (reg == null)
                    return obj;
                obj = reg.GetValue(name);
            }
            catch (Exception)
            {
                // do nothing
            }
            if (reg != null)
                reg.Close();
            return obj;
        }

        /// <summary>
        /// Setzt einen neuen Netzwerkport für die qualelia-Dienste.
        /// </summary>
        /// <param name="portNr">Der neue Port.</param>
        public static void SetPortNr(int portNr)
        {
            SetRegValue(AppPath, "PortNr", portNr);
        }

        /// <summary>
        /// Speichert, ob der Encoder beim Windows-Start gestartet wird.
        /// </summary>
        /// <param name="bAutoStart">Auto Start auswählen oder abwählen.</param>
        /// <returns>Registry-Eintrag konnte angelegt werden.</returns>
        public static bool SetAutoStart(bool bAutoStart)
        {
            RegistryKey reg = null;
            try
            {
                // Opening the machine Run key for writing needs admin rights; when it fails, false
                // is returned.
                reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AutoRunPath, true);
                if (reg == null)
                    return false;

                if (bAutoStart)
                {
                    // Stores this executable's path with no arguments, so autostart launches the
                    // main status process.
                    reg.SetValue(AutoRunValue, Application.ExecutablePath);
                }
                else
                {
                    // Passing false makes a missing value not an error, so switching autostart off
                    // twice still returns true.
                    reg.DeleteValue(AutoRunValue, false);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reg != null)
                    reg.Close();
            }
        }

        /// <summary>
        /// Setzt einen Wert in der Registry.
        /// </summary>
        /// <param name="path">Pfad des zu erzeugenden Schlüssels.</param>
        /// <param name="name">Name des zugehörigen Wertes.</param>
        /// <param name="value">Der zu setzende Wert.</param>
        public static void SetRegValue(string path, string name, object value)
        {
            RegistryKey reg = null;
            try
            {
                // CreateSubKey opens the key or creates the whole path. Errors are swallowed, so a
                // failed write leaves no trace.
                reg = Registry.CurrentUser.CreateSubKey(path);
                if (reg == null)
                    return;
                reg.SetValue(name, value);
            }
            catch (Exception)
            {
                // do nothing
            }
            if (reg != null)
                reg.Close();
        }
    }
}
