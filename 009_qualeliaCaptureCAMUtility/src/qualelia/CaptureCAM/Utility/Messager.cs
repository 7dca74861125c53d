using System;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Window messages between the parts of a program: registered message numbers and posted
    /// messages (see User32 for how they travel off Windows).
    /// </summary>
    public static class Messager
    {
        public static int RegisterWindowMessage(string lpString)
        {
            return User32.RegisterWindowMessage(lpString);
        }

        public static bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam)
        {
            return User32.PostMessage(hWnd, Msg, wParam, lParam);
        }
    }
}
