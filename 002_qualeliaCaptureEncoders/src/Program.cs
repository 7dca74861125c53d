/*
 * Entry point that runs in one of two roles chosen by the command line. With an /ID: argument the
 * process becomes a grabber that opens one device through the eBUS or CVB context named by /SDK:.
 * Otherwise it becomes the single main instance showing the StatusViewModel, guarded by a named
 * mutex. /LANG: sets the culture for either role through SelectedLanguage, which Main fills before
 * either runner reads it.
 */
using qualelia.CaptureCAM.Utility;
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Principal;
using Microsoft.Win32;
using System.Threading;

namespace qualelia.Capture.Encoders
{
    static class Program
    {
        private static bool m_IsAdmin = false;

        /// <summary>
        /// Gets if the program is running as admin
        /// </summary>
        public static bool IsAdmin => m_IsAdmin;
        /// <summary>
        /// Culture name from /LANG:; empty keeps the system culture.
        /// </summary>
        public static string SelectedLanguage = "";

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// Startet den Server + alle Verwaltung.
        /// Startet den Grabber mit /id als Argument.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            ulong id = 0;
            bool grabberProc = false;
            qualelia.Capture.GigE.GigESDK sdk = qualelia.Capture.GigE.GigESDK.eBUS;

            // check if we are running as admin
            m_IsAdmin = CheckIfRunAsAdmin();

            for (int i = 0; i < args.Length; ++i)
            {
                // Prefixes are matched on the upper-cased copy, so /id: and /ID: both work, while
                // values are cut from the original argument to keep their case. A later argument
                // of the same kind overwrites an earlier one.
                var argUpper = args[i].ToUpper();
                if (argUpper.StartsWith("/ID:"))
                {
                    // Grabber mode is chosen even if the number fails to parse; id then stays 0
                    // and RunGrabberProc returns at once. Example: "/id:42" yields id 42.
                    UInt64.TryParse(args[i].Substring(4, argUpper.Length - 4), out id);
                    grabberProc = true;
                }
                else if (argUpper.StartsWith("/LANG:"))
                {
                    SelectedLanguage = args[i].Substring(6, argUpper.Length - 6); // length of "/LANG:"
                }
                else if (argUpper.StartsWith("/SDK:"))
                {
                    int intValue = 0;
                    if (int.TryParse(args[i].Substring(5, argUpper.Length - 5), out intValue)) // length of "/SDK:"
                    {
                        // The number is cast directly to GigESDK; RunGrabberProc treats every
                        // value other than eBUS as CVB.
                        sdk = (qualelia.Capture.GigE.GigESDK)intValue;
                    }
                }
            }
            if (grabberProc)
            {
                RunGrabberProc(id, SelectedLanguage, sdk);
            }
            else
            {
                RunMainProc(args);
            }
        }

        /// <summary>
        /// Runs a process that loads a device via the selected GigE SDK.
        /// </summary>
        static void RunGrabberProc(ulong id, string language, qualelia.Capture.GigE.GigESDK sdk)
        {
            if (id == 0)
                return;

            if (!string.IsNullOrWhiteSpace(language))
            {
                try
                {
                    // An unknown culture name throws and is ignored, leaving the default culture
                    // in place.
                    var cultureInfo = new CultureInfo(language);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                    System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                }
                catch
                {
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);


            try
            {
                System.Threading.Thread.CurrentThread.Name = "Main";
                // Application.Run blocks until the context ends its message loop; an exception
                // from it is caught here and the process then returns from Main.
                if (sdk == qualelia.Capture.GigE.GigESDK.eBUS)
                    Application.Run(new qualelia.Capture.GigE.eBUSContext(id));
                else
                    Application.Run(new qualelia.Capture.GigE.CVBContext(id));
            }
            catch (Exception ex)
            {
                var msg = ex.Message; // for debugging
            }

        }
        
        /// <summary>
        /// Run the main proc. i.e. the status view model of the encoders.
        /// Only one instance can run, so we use a mutex.
        /// </summary>
        static void RunMainProc(string[] args)
        {
            using (var mutex = new Mutex(false, "qualeliaCapEncoderMutex"))
            {
                // check if there is a close flag
                bool bForce = false;
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i].ToUpper() == StatusViewModel.ArgumentForce)
                        bForce = true;
                }
                // With the force argument this instance waits up to 30 seconds for a running
                // instance to release the mutex; without it the check returns at once.
                TimeSpan waittime = bForce ? TimeSpan.FromSeconds(30) : TimeSpan.Zero;
                if (mutex.WaitOne(waittime, false))
                {
                    // apply selected user language
                    if (SelectedLanguage != "")
                    {
                        try
                        {
                            var cultureInfo = new CultureInfo(SelectedLanguage);
                            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                        }
                        catch
                        {
                        }
                    }

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    try
                    {
                        FormSkinManager.ApplyDefaultLookAndFeel(FormSkinManager.Skins.qualeliaFlatWhite);
                        FormSkinManager.ApplyRibbonLookAndFeel();

                        var model = new StatusViewModel();
                        // The model may already be in its exited state after construction, in
                        // which case no message loop is started.
                        if (!model.Exited)
                            Application.Run(model);
                    }
                    catch
                    {
                        // do nothing
                    }
                    finally
                    {
                        // Released in finally so a later instance, such as one started with the
                        // force argument, can take the mutex even when startup threw.
                        mutex.ReleaseMutex();
                    }
                }
                else
                {
                    // Another instance holds the mutex, so its message window is found by title
                    // and sent WM_SHOW; nothing is sent if no such window exists.
                    IntPtr hWnd = User32.FindWindow(null, "qualeliaCapEncoderMsgWnd");
                    if (hWnd.ToInt32() != 0)
                        User32.SendMessage(hWnd, (uint)StatusMessageWindow.WM_SHOW, 0, 0);
                }
            }
        }

         public static bool HasUAC()
        {
            // Windows major version 6 or higher is treated as having UAC.
            return Environment.OSVersion.Version.Major >= 6;
        }

        private static bool CheckIfRunAsAdmin()
        {
            // With UAC, the current Windows identity is checked for the built-in Administrators
            // role.
            if (HasUAC())
            {
                var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }

            try
            {
                // Without UAC, opening this HKLM key for writing serves as the admin test: success
                // returns true, a missing key or any exception returns false.
                var rk = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Services", true);
                if (rk == null)
                    return false;
                rk.Close();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
