/*
 * Reports how many whole seconds have passed since the last user input by subtracting the tick
 * stored at that input from the current system tick count, both read through Windows API calls.
 */
using System;
using System.Runtime.InteropServices;

namespace qualelia.View.velveNor
{
    class IdleTimer
    {
        struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public Int32 cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTime;

            public static readonly Int32 SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(out LASTINPUTINFO plii);

        [DllImport("kernel32.dll")]
        static extern UInt32 GetTickCount();

        public static int GetIdleSeconds()
        {
            // Off Windows (Mono) neither user32 nor kernel32 is there: as when the call fails, idle time stays 0.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return 0;
            UInt32 ticks = 0;
            LASTINPUTINFO li = new LASTINPUTINFO();
            li.cbSize = LASTINPUTINFO.SizeOf;
            li.dwTime = 0;
            UInt32 ticks_now = GetTickCount();

            if (GetLastInputInfo(out li))
            {
                // Any last-input tick not behind the current tick yields 0 rather than an unsigned
                // wrap to a huge value.
                if (ticks_now > li.dwTime)
                    ticks = ticks_now - li.dwTime;
                else
                    ticks = 0;
            }

            // Integer division truncates, so 65000 minus 5000 gives 60000 ms and 60 seconds, while
            // 1999 ms gives 1.
            return (int)(ticks / 1000);
        }
    }
}
