// Stand-in for the CVB SDK's image acquisition (Cvb): loading a GigE Vision device as an image
// (by its access token), the grab interface (IGrab2), the image rectangle (IImageRect), the
// notifier (INotify), linear access to the image memory and the error codes. The device is one
// camera on 127.0.0.1 that delivers a moving test pattern (Mono8 or RGB8) at 25 frames a second.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace Cvb
{
    public static class Error
    {
        public const int CVC_E_ERROR = 1, CVC_E_PARAMETER = 2, CVC_E_INVALIDPOINTER = 4, CVC_E_NOTSUPPORTED = 10,
            CVC_E_FILEIO = 13, CVC_E_TIMEOUT = 14, CVC_E_NOTREADY = 21, CVC_E_ACCESS = 45;

        /// <summary>The failure result (negative) of an error code.</summary>
        public static int CVC_ERROR(int code) { return unchecked((int)0x80000000) | code; }

        /// <summary>The error code of a failure result.</summary>
        public static int CVC_ERROR_FROM_HRES(int hres) { return hres & 0xFFFF; }
    }

    /// <summary>
    /// The GigE Vision camera of this stand-in: its node map (Width, Height, PixelFormat,
    /// GevCurrentIPAddress) and its access token.
    /// </summary>
    public sealed class TestCamera
    {
        public static readonly List<TestCamera> All = new List<TestCamera> { new TestCamera("00:01:0D:C0:00:03", "127.0.0.1") };

        public const double FrameRate = 25;
        public readonly string MAC, IP;
        /// <summary>Name of the network interface the camera answers on.</summary>
        public readonly string Interface = "lo";
        public readonly SharedNodeMap NodeMap = new SharedNodeMap();

        TestCamera(string mac, string ip)
        {
            MAC = mac;
            IP = ip;
            byte[] ipBytes = System.Net.IPAddress.Parse(ip).GetAddressBytes();
            Add(SharedNode.Integer("Width", GenApi.TNodeAccessMode.NAM_RW, 640, 16, 1920));
            Add(SharedNode.Integer("Height", GenApi.TNodeAccessMode.NAM_RW, 480, 16, 1080));
            Add(SharedNode.Enumeration("PixelFormat", GenApi.TNodeAccessMode.NAM_RW, "Mono8", "Mono8", "RGB8"));
            Add(SharedNode.Integer("GevCurrentIPAddress", GenApi.TNodeAccessMode.NAM_RO,
                ((long)ipBytes[0] << 24) | ((long)ipBytes[1] << 16) | ((long)ipBytes[2] << 8) | ipBytes[3], 0, uint.MaxValue));
        }

        void Add(SharedNode node) { NodeMap.Nodes.Add(node.Name, node); }

        public string AccessToken { get { return "{\"mac\":\"" + MAC + "\",\"ip\":\"" + IP + "\"}"; } }
    }

    /// <summary>
    /// A loaded device: the image the camera's frames go to (one buffer; planes interleaved), the
    /// grab state and counters and the registered notifications.
    /// </summary>
    public class SharedImg : IDisposable
    {
        internal readonly TestCamera Camera;
        internal SharedNodeMap NodeMap;
        internal readonly object Sync = new object();
        internal IntPtr Buffer;
        internal int Width, Height, Planes;
        internal bool Active;
        internal long Acquired;
        internal DateTime GrabStart;
        internal readonly Dictionary<IntPtr, Tuple<Driver.INotify.CVNotifyEventID, Driver.INotify.NONOTIFYCALLBACK>> Notifications =
            new Dictionary<IntPtr, Tuple<Driver.INotify.CVNotifyEventID, Driver.INotify.NONOTIFYCALLBACK>>();
        internal bool Disposed;

        internal SharedImg(TestCamera camera)
        {
            Camera = camera;
            NodeMap = camera.NodeMap;
            Reset();
        }

        /// <summary>Takes the geometry the camera's features give; the buffer follows it.</summary>
        internal void Reset()
        {
            int width = (int)NodeMap.Nodes["Width"].IntValue, height = (int)NodeMap.Nodes["Height"].IntValue;
            int planes = NodeMap.Nodes["PixelFormat"].StringValue == "RGB8" ? 3 : 1;
            if (Buffer != IntPtr.Zero && width == Width && height == Height && planes == Planes)
                return;
            if (Buffer != IntPtr.Zero)
                Marshal.FreeHGlobal(Buffer);
            Width = width;
            Height = height;
            Planes = planes;
            Buffer = Marshal.AllocHGlobal(width * height * planes);
        }

        /// <summary>Frame n of the pattern: a diagonal ramp moving 4 pixels a frame.</summary>
        internal unsafe void Render(long n)
        {
            byte* p = (byte*)Buffer;
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    byte v = (byte)((x + y + 4 * n) & 0xFF);
                    for (int c = 0; c < Planes; c++)
                        p[(y * Width + x) * Planes + c] = (byte)(v + 85 * c);
                }
        }

        public void Dispose()
        {
            lock (Sync)
            {
                if (Disposed)
                    return;
                Disposed = true;
                Active = false;
                Notifications.Clear();
                if (Buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(Buffer);
                Buffer = IntPtr.Zero;
            }
        }
    }

    public static class Image
    {
        /// <summary>Loads the device the access token names (by its MAC address).</summary>
        public static bool LoadImageFile(string fileName, out SharedImg img)
        {
            img = null;
            Match m = Regex.Match(fileName ?? string.Empty, "\"mac\"\\s*:\\s*\"([^\"]+)\"");
            if (!m.Success)
                return false;
            TestCamera camera = TestCamera.All.Find(c => string.Equals(c.MAC, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
            if (camera == null)
                return false;
            img = new SharedImg(camera);
            return true;
        }

        public static bool IsImage(SharedImg img) { return img != null && !img.Disposed; }
        public static long ImageWidth(SharedImg img) { return IsImage(img) ? img.Width : 0; }
        public static long ImageHeight(SharedImg img) { return IsImage(img) ? img.Height : 0; }
        public static long ImageDimension(SharedImg img) { return IsImage(img) ? img.Planes : 0; }
        /// <summary>Every format of the camera has 8 bits a plane.</summary>
        public static bool IsAll8Bit(SharedImg img) { return IsImage(img); }
    }

    public static partial class Utilities
    {
        /// <summary>Address of a plane's first pixel and the byte steps to the next pixel and line.</summary>
        public static bool GetLinearAccess(SharedImg img, int plane, ref IntPtr baseAddress, ref long xInc, ref long yInc)
        {
            if (!Image.IsImage(img) || plane < 0 || plane >= img.Planes)
                return false;
            baseAddress = img.Buffer + plane;
            xInc = img.Planes;
            yInc = (long)img.Planes * img.Width;
            return true;
        }
    }

    public static partial class Driver
    {
        public static class IGrab2
        {
            public enum TGrabInfoCMD { CIC_ACTIVE, CIC_ACQUIRED, CIC_MISSED, CIC_BAD, CIC_DEVICE }

            public static bool CanGrab2(SharedImg img) { return Image.IsImage(img); }

            /// <summary>Starts the acquisition (the image takes the current geometry first).</summary>
            public static int G2Grab(SharedImg img)
            {
                if (!Image.IsImage(img))
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                lock (img.Sync)
                {
                    if (img.Active)
                        return 0;
                    img.Reset();
                    img.Acquired = 0;
                    img.GrabStart = DateTime.UtcNow;
                    img.Active = true;
                }
                return 0;
            }

            /// <summary>Waits for the next frame (at the camera's rate) and puts it into the image.</summary>
            public static int G2Wait(SharedImg img)
            {
                if (!Image.IsImage(img))
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                long n;
                DateTime due;
                lock (img.Sync)
                {
                    if (!img.Active)
                        return Error.CVC_ERROR(Error.CVC_E_NOTREADY);
                    n = img.Acquired;
                    due = img.GrabStart.AddSeconds((n + 1) / TestCamera.FrameRate);
                }
                TimeSpan wait = due - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
                lock (img.Sync)
                {
                    if (!img.Active || img.Disposed)
                        return Error.CVC_ERROR(Error.CVC_E_NOTREADY);
                    img.Render(n);
                    img.Acquired = n + 1;
                }
                return 0;
            }

            public static int G2Freeze(SharedImg img, bool bWait)
            {
                if (!Image.IsImage(img))
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                lock (img.Sync)
                    img.Active = false;
                return 0;
            }

            public static int G2GetGrabStatus(SharedImg img, TGrabInfoCMD cmd, out double value)
            {
                value = 0;
                if (!Image.IsImage(img))
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                lock (img.Sync)
                {
                    switch (cmd)
                    {
                        case TGrabInfoCMD.CIC_ACTIVE: value = img.Active ? 1 : 0; break;
                        case TGrabInfoCMD.CIC_ACQUIRED: value = img.Acquired; break;
                        default: value = 0; break;    // the camera loses no frames
                    }
                }
                return 0;
            }
        }

        public static class IImageRect
        {
            public enum TImageRectCMD { IR_RESET }

            public static bool CanImageRect(SharedImg img) { return Image.IsImage(img); }

            /// <summary>
            /// IR_RESET: the image takes the full area the camera's features give (offsets 0; not
            /// while grabbing) and is handed back as the image to use.
            /// </summary>
            public static int IRImageSize(SharedImg img, TImageRectCMD cmd, ref int offsetX, ref int offsetY, ref SharedImg imgOut)
            {
                if (!Image.IsImage(img))
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                lock (img.Sync)
                {
                    if (!img.Active)    // while grabbing the geometry stays as it is
                        img.Reset();
                }
                offsetX = 0;
                offsetY = 0;
                imgOut = img;
                return 0;
            }
        }

        public static class INotify
        {
            public enum CVNotifyEventID { CVN_EVT_DISCONNECTED, CVN_EVT_RECONNECTED }
            public enum CVNotifyInfoCmd { CVN_INFO_IS_AVAILABLE, CVN_INFO_INTERNAL }
            public enum CVNotifyDataType { CVNO_DATA_VOID }

            public delegate void NONOTIFYCALLBACK(CVNotifyEventID eventID, IntPtr pBuffer, int bufferSize, CVNotifyDataType bufferType, IntPtr pPrivate);

            static long nextCookie = 1;

            public static bool CanNotify(SharedImg img) { return Image.IsImage(img); }

            /// <summary>Both events are supported (value 1).</summary>
            public static int NOGetStatus(SharedImg img, CVNotifyEventID eventID, CVNotifyInfoCmd cmd, ref long value)
            {
                if (!Image.IsImage(img))
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                value = 1;
                return 0;
            }

            public static int NORegister(SharedImg img, CVNotifyEventID eventID, NONOTIFYCALLBACK callback, IntPtr pPrivate, ref IntPtr cookie)
            {
                if (!Image.IsImage(img) || callback == null)
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                lock (img.Sync)
                {
                    cookie = new IntPtr(Interlocked.Increment(ref nextCookie));
                    img.Notifications.Add(cookie, Tuple.Create(eventID, callback));
                }
                return 0;
            }

            public static int NOUnregister(SharedImg img, IntPtr cookie)
            {
                if (!Image.IsImage(img))
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                lock (img.Sync)
                    return img.Notifications.Remove(cookie) ? 0 : Error.CVC_ERROR(Error.CVC_E_PARAMETER);
            }
        }
    }
}
