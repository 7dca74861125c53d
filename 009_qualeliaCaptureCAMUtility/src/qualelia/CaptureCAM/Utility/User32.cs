using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// The user32 window functions the programs call: finding a window by its caption and sending
    /// or posting it a message. On Windows they are user32's; elsewhere (Mono's Windows Forms, which
    /// has no user32) they reach the windows of this process through Windows Forms' own message
    /// queue, so a window is found and receives its messages in the same process only.
    /// </summary>
    public static class User32
    {
        public static readonly IntPtr HWND_BROADCAST = (IntPtr)0xffff;

        static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Unicode)]
        static extern IntPtr FindWindowNative(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern IntPtr SendMessageNative(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern bool PostMessageNative(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Unicode)]
        static extern uint RegisterWindowMessageNative(string lpString);

        /// <summary>The window with this caption (the class name is not compared off Windows), or zero.</summary>
        public static IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            if (IsWindows)
                return FindWindowNative(lpClassName, lpWindowName);

            foreach (IntPtr handle in WindowHandles())
            {
                object[] args = new object[] { handle, null };
                if ((bool)Platform("GetText", typeof(IntPtr), typeof(string).MakeByRefType()).Invoke(null, args) && (string)args[1] == lpWindowName)
                    return handle;
            }
            return IntPtr.Zero;
        }

        public static IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam)
        {
            if (IsWindows)
                return SendMessageNative(hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam);
            return (IntPtr)Platform("SendMessage", typeof(IntPtr), MsgType, typeof(IntPtr), typeof(IntPtr))
                .Invoke(null, new object[] { hWnd, Enum.ToObject(MsgType, (int)Msg), (IntPtr)wParam, (IntPtr)lParam });
        }

        public static bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            return PostMessage(hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam);
        }

        /// <summary>
        /// Posts the message to the window's queue; HWND_BROADCAST posts it to every window (off
        /// Windows: every window of this process).
        /// </summary>
        internal static bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam)
        {
            if (IsWindows)
                return PostMessageNative(hWnd, (uint)Msg, wParam, lParam);

            MethodInfo post = Platform("PostMessage", typeof(IntPtr), MsgType, typeof(IntPtr), typeof(IntPtr));
            object msg = Enum.ToObject(MsgType, Msg);
            if (hWnd != HWND_BROADCAST)
                return (bool)post.Invoke(null, new object[] { hWnd, msg, wParam, lParam });

            bool posted = false;
            foreach (IntPtr handle in WindowHandles())
                posted |= (bool)post.Invoke(null, new object[] { handle, msg, wParam, lParam });
            return posted;
        }

        static readonly Dictionary<string, int> registeredMessages = new Dictionary<string, int>();

        /// <summary>
        /// The message number of this name, the same for every caller (off Windows: in this
        /// process), from 0xC000 on.
        /// </summary>
        internal static int RegisterWindowMessage(string lpString)
        {
            if (IsWindows)
                return (int)RegisterWindowMessageNative(lpString);

            lock (registeredMessages)
            {
                int id;
                if (!registeredMessages.TryGetValue(lpString, out id))
                {
                    id = 0xC000 + registeredMessages.Count;
                    registeredMessages.Add(lpString, id);
                }
                return id;
            }
        }

        #region Windows Forms' own window table and message queue (off Windows)

        static readonly Type MsgType = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");

        static MethodInfo Platform(string name, params Type[] parameters)
        {
            return typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, parameters, null);
        }

        /// <summary>The handles of this process's windows (NativeWindow's table of windows).</summary>
        static List<IntPtr> WindowHandles()
        {
            var table = (Hashtable)typeof(NativeWindow).GetField("window_collection", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            lock (table.SyncRoot)
            {
                var handles = new List<IntPtr>();
                foreach (object key in table.Keys)
                    handles.Add((IntPtr)key);
                return handles;
            }
        }

        #endregion
    }
}
