/*
 * Hosts an invisible window whose procedure turns posted messages into calls on the
 * StatusViewModel. A status-update message becomes OnStatusUpdate, an exit message ends the
 * application thread, and a show message opens the status form. While the handle exists, the
 * window also watches a registry key under LocalMachine. When a value there reports that uninstall
 * is busy, it looks up its own window by caption and posts itself the exit message. CreateHandle
 * starts the watcher and DestroyHandle stops it, so the watcher is tied to the handle's lifetime.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.CaptureCAM;

namespace qualelia.Capture.Encoders
{
    internal class StatusMessageWindow : NativeWindow
    {
        /// <summary>
        /// The number is obtained at runtime from the string, so the sender in SendUpdateMgrStatus
        /// and this window agree on it without a hardcoded constant.
        /// </summary>
        public static readonly int WM_UPDATE_ENC_STATUS = Messager.RegisterWindowMessage("WM_UPDATE_ENC_STATUS");
        public const int WM_EXIT        = 0x80c0;
        public const int WM_SHOW        = 0x80c1;

        public const int WM_DISPLAYCHANGE = 0x007E;


        /// <summary>
        /// Set as the caption in CreateHandle and searched for with FindWindow in
        /// regMon_RegChanged; changing one side alone means the uninstall exit is never posted.
        /// </summary>
        public const string WindowName = "qualeliaCapEncoderMsgWnd";

        /// <summary>
        /// The same path is used for watching in InitializeRegMon and for reading the busy flag in
        /// regMon_RegChanged.
        /// </summary>
        private const string UninstallKeyPath = @"SOFTWARE\qualelia\garreNix-CAM";


        /// <summary>
        /// Target of every message handled in WndProc; set once by the constructor.
        /// </summary>
        private StatusViewModel vm;

        public StatusMessageWindow(StatusViewModel vm)
        {
            this.vm = vm;
        }

        /// <summary>
        /// The watcher is started before the handle exists. A change seen that early makes
        /// FindWindow return zero, so no exit is posted.
        /// </summary>
        public override void CreateHandle(CreateParams cp)
        {
            cp.Caption = WindowName;
            cp.Style = 0; // no topmost or visible window, just a message window
            InitializeRegMon();

            base.CreateHandle(cp);
        }

        /// <summary>
        /// The watcher is shut down first, so a registry change during teardown no longer searches
        /// for and posts to this window.
        /// </summary>
        public override void DestroyHandle()
        {
            CloseRegMon();
            try
            {
                base.DestroyHandle();
            }
            catch (InvalidCastException)
            {
                // Mono's X11 driver takes every window it destroys for a control's window; for
                // this plain message window it throws, and only the handle is let go.
                ReleaseHandle();
            }
        }

        /// <summary>
        /// A status update returns without calling base.WndProc, while exit and show still go on to
        /// the default procedure. LParam holds the status as an int; for example,
        /// SendUpdateMgrStatus(GlobalStatus.Ready) posts (int)Ready, which is cast back here.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Custom message handling
            if (m.Msg == WM_UPDATE_ENC_STATUS)
            {
                vm.OnStatusUpdate((GlobalStatus)(int)m.LParam);
                return;
            }
            else if (m.Msg == WM_EXIT)
            {
                vm.ExitThread();
            }
            else if (m.Msg == WM_SHOW)
            {
                vm.ShowForm();
            }

            // The actual forward to the default window procedure
            base.WndProc(ref m);
        }
        #region Mutex/Register changed Monitor

        /// <summary>
        /// Null whenever no watcher is running; CloseRegMon always resets it in its finally block.
        /// </summary>
        private RegistryMonitor regMon;

        /// <summary>
        /// With the filter set to Value, the watcher reacts to value changes under the key. Any
        /// failure is logged and the half-built watcher is torn down, so the window is still
        /// created, just without uninstall watching.
        /// </summary>
        private void InitializeRegMon()
        {
            try
            {
                regMon = new RegistryMonitor(RegistryHive.LocalMachine, UninstallKeyPath);
                regMon.Error += regMon_Error;
                regMon.RegChanged += regMon_RegChanged;
                regMon.RegChangeNotifyFilter = RegChangeNotifyFilter.Value;

                regMon.Start();
            }
            catch (Exception ex)
            {
                qualeliaLogger.LogFormat(Level.Exception, Properties.Resources.ErrorUninstallMonitor, ex);
                CloseRegMon();
            }
        }

        /// <summary>
        /// Can be called more than once: a null watcher returns at once, and the finally block
        /// nulls it after use. Errors while stopping or disposing are swallowed, so DestroyHandle
        /// always reaches base.DestroyHandle.
        /// </summary>
        private void CloseRegMon()
        {
            try
            {
                if (regMon == null)
                    return;

                if (regMon.IsMonitoring)
                    regMon.Stop();

                regMon.Error -= regMon_Error;
                regMon.RegChanged -= regMon_RegChanged;
                regMon.Dispose();
            }
            catch (Exception)
            {
                //ignore
            }
            finally
            {
                regMon = null;
            }
        }

        /// <summary>
        /// Reads the 32-bit registry view explicitly. GetValue defaults to 0, so a missing value
        /// counts as not busy. A value that is not an int makes the cast throw, and the catch only
        /// logs it. The exit goes through PostMessage, so ExitThread runs from this window's
        /// WndProc. Both keys are closed after the try block on both the success and the error
        /// path.
        /// </summary>
        private void regMon_RegChanged(object sender, EventArgs e)
        {
            RegistryKey rkBase = null;
            RegistryKey rkUnInstall = null;
            try
            {
                rkBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                if (rkBase != null)
                {
                    rkUnInstall = rkBase.OpenSubKey(UninstallKeyPath);
                    if (rkUnInstall != null && ((int) rkUnInstall.GetValue("uninstallBusy", 0)) == 1)
                    {
                        qualeliaLogger.Log(Level.Debug, "Uninstall isBusy is set to 1 -> closing garreNix-CAM encoder");
                        IntPtr hwnd = User32.FindWindow(null, StatusMessageWindow.WindowName);
                        if (hwnd.ToInt32() != 0)
                        {
                            User32.PostMessage(hwnd, StatusMessageWindow.WM_EXIT, 0, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                qualeliaLogger.LogFormat(Level.Exception, Properties.Resources.ErrorClosingCapEncoder, ex.Message);
            }
            if (rkUnInstall != null)
                rkUnInstall.Close();
            if (rkBase != null)
                rkBase.Close();
        }

        /// <summary>
        /// Only logs the watcher's error; monitoring is not restarted here.
        /// </summary>
        private void regMon_Error(object sender, ErrorEventArgs e)
        {
            qualeliaLogger.LogFormat(Level.Exception, Properties.Resources.ErrorUninstallMonitor, e.GetException().Message);
        }

        #endregion
    }
}
