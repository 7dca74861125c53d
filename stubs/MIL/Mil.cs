// Stand-in for the Matrox Imaging Library (MIL) runtime the MIL grabbers call: an application, a
// GigE system with one digitizer (a GigE camera), and grabs of its frames (a moving test pattern,
// 8-bit gray) into host buffers. Only the calls the grabber manager makes.
using System;
using System.Threading;

namespace MIL
{
    public static class MilRuntime
    {
        public const long M_DIGITIZER_NUM = 2004L;
        public const long M_SIZE_X = 1536L;
        public const long M_SIZE_Y = 1537L;
        public const long M_GC_MAC_ADDRESS = 0x1B2L;
        public const long M_VERSION = 3L;

        static int nextId = 100;
        static int application, system;

        /// <summary>True: the runtime of this stand-in is always there.</summary>
        public static bool IsInstalled { get { return true; } }

        public static int MappAlloc() { return application = Interlocked.Increment(ref nextId); }
        public static void MappFree(int app) { if (app == application) application = 0; }
        public static long MappInquire(int app, long what) { return what == M_VERSION ? 1030 : 0; }
        public static int MsysAlloc(int app) { return app == application && app != 0 ? (system = Interlocked.Increment(ref nextId)) : 0; }
        public static void MsysFree(int sys) { if (sys == system) system = 0; }

        public static long MsysInquire(int sys, long what)
        {
            if (sys == 0 || sys != system) return 0;
            return what == M_DIGITIZER_NUM ? 1 : 0;
        }

        public static int MdigAlloc(int sys, int index) { return sys == system && sys != 0 && index == 0 ? Interlocked.Increment(ref nextId) : 0; }
        public static void MdigFree(int dig) { }

        public static long MdigInquire(int dig, long what)
        {
            if (dig == 0) return 0;
            switch (what)
            {
                case M_SIZE_X: return 640;
                case M_SIZE_Y: return 480;
                case M_GC_MAC_ADDRESS: return 0x00401CF00002L;
            }
            return 0;
        }

        /// <summary>Grabs the next frame (blocking for the frame time, 25 fps) into buffer.</summary>
        public static unsafe bool MdigGrab(int dig, byte* buffer, int width, int height, ref int frame)
        {
            if (dig == 0 || buffer == null) return false;
            Thread.Sleep(40);
            int f = frame++;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    buffer[y * width + x] = (byte)((x - y + 3 * f) & 0xFF);
            return true;
        }
    }
}
