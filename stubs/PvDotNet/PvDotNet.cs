// Stand-in for the eBUS SDK's managed wrapper (PvDotNet) and one GigE Vision camera on it.
// Only the members the grabbers call. The camera (TestCamera) is found on one interface, takes
// its settings through its GenICam parameters (Width, Height, PixelFormat, AcquisitionFrameRate,
// ...), and while its stream is enabled and acquisition started it fills the queued buffers with
// a moving test pattern at the frame rate.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace PvDotNet
{
    public static class PvVersion
    {
        public static readonly int MAJOR = 6, MINOR = 2, SUB = 0, BUILD = 0;
    }

    public enum PvResultCode
    {
        OK = 0, NOT_INITIALIZED = 0x0605, NOT_FOUND = 0x0019, CANNOT_OPEN_FILE = 0x0006, NOT_CONNECTED = 0x0004,
        STATE_ERROR = 0x000C, TIMEOUT = 0x001E, ABORTED = 0x001F, INVALID_PARAMETER = 0x0008, GENERIC_ERROR = 0x0001,
        BUFFER_TOO_SMALL = 0x0013, NOT_SUPPORTED = 0x0016,
    }

    public class PvResult
    {
        public PvResult() : this(PvResultCode.OK) { }
        public PvResult(PvResultCode code) : this(code, string.Empty) { }
        public PvResult(PvResultCode code, string description) { Code = code; Description = description; }
        public PvResultCode Code { get; private set; }
        public bool IsOK { get { return Code == PvResultCode.OK; } }
        public string CodeString { get { return Code.ToString(); } }
        public string Description { get; private set; }
    }

    public class PvException : Exception
    {
        public PvException(PvResult result) : base(result.CodeString + " " + result.Description) { Result = result; }
        public PvException(PvResultCode code, string description) : this(new PvResult(code, description)) { }
        public PvResult Result { get; private set; }
    }

    public enum PvDeviceInfoType { GEV = 0, U3V = 1, PleoraProtocol = 2 }

    public class PvDeviceInfo
    {
        public PvDeviceInfoType Type { get; internal set; }
        public string ModelName { get; internal set; }
        public string VendorName { get; internal set; }
        public string UserDefinedName { get; internal set; }
    }

    public class PvDeviceInfoGEV : PvDeviceInfo
    {
        public string MACAddress { get; internal set; }
        public string IPAddress { get; internal set; }
    }

    public class PvInterface
    {
        readonly List<PvDeviceInfo> devices;
        internal PvInterface(string id, List<PvDeviceInfo> devices) { UniqueID = id; this.devices = devices; }
        public string UniqueID { get; private set; }
        public uint DeviceCount { get { return (uint)devices.Count; } }
        public PvDeviceInfo GetDeviceInfo(uint index) { return devices[(int)index]; }
    }

    public class PvSystem : IDisposable
    {
        readonly List<PvInterface> interfaces = new List<PvInterface>();

        /// <summary>
        /// In this stub, Find does no network search: it gives one fixed loopback interface that
        /// lists every TestCamera. The eBUS SDK discovers devices on each of the host's network
        /// interfaces.
        /// </summary>
        public PvResult Find()
        {
            interfaces.Clear();
            var infos = new List<PvDeviceInfo>();
            foreach (TestCamera cam in TestCamera.All)
                infos.Add(cam.Info);
            interfaces.Add(new PvInterface("lo 127.0.0.1", infos));
            return new PvResult();
        }

        public uint InterfaceCount { get { return (uint)interfaces.Count; } }
        public PvInterface GetInterface(uint index) { return interfaces[(int)index]; }
        public void Dispose() { }
    }

    public enum PvPixelType
    {
        Unknown = 0,
        Mono8 = 0x01080001,
        Mono10 = 0x01100003,
        Mono12 = 0x01100005,
        Mono16 = 0x01100007,
        BayerGR8 = 0x01080008,
        BayerRG8 = 0x01080009,
        BayerGB8 = 0x0108000A,
        BayerBG8 = 0x0108000B,
        RGB8 = 0x02180014,
        BGR8 = 0x02180015,
        RGBa8 = 0x02200016,
        BGRa8 = 0x02200017,
    }

    public enum PvPayloadType { Undefined = 0, Image = 1 }

    public class PvGenCommand
    {
        readonly Action action;
        internal PvGenCommand(Action action) { this.action = action; }
        public PvResult Execute() { action(); return new PvResult(); }
    }

    public class PvGenBoolean
    {
        readonly PvGenParameterArray owner; readonly string name;
        internal PvGenBoolean(PvGenParameterArray owner, string name) { this.owner = owner; this.name = name; }
        public PvResult TryGetValue(ref bool value) { value = owner.GetIntegerValue(name) != 0; return new PvResult(); }
        public bool Value { get { return owner.GetIntegerValue(name) != 0; } set { owner.SetValue(name, value ? 1 : 0); } }
    }

    /// <summary>GenICam parameters of a device or stream, by name.</summary>
    public class PvGenParameterArray
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, Action> commands = new Dictionary<string, Action>();

        internal void SetValue(string name, object value) { lock (values) values[name] = value; }
        internal void SetCommand(string name, Action action) { commands[name] = action; }

        object Get(string name)
        {
            lock (values)
            {
                object o;
                if (!values.TryGetValue(name, out o))
                    throw new PvException(PvResultCode.NOT_FOUND, "Parameter " + name + " not found");
                return o;
            }
        }

        public long GetIntegerValue(string name) { return Convert.ToInt64(Get(name), CultureInfo.InvariantCulture); }
        public double GetFloatValue(string name) { return Convert.ToDouble(Get(name), CultureInfo.InvariantCulture); }
        public long GetEnumValueAsInt(string name) { object o = Get(name); return o is PvPixelType ? (long)(PvPixelType)o : Convert.ToInt64(o); }
        public string GetEnumValueAsString(string name) { return Get(name).ToString(); }
        public PvGenBoolean GetBoolean(string name) { lock (values) return values.ContainsKey(name) ? new PvGenBoolean(this, name) : null; }

        public PvGenCommand GetCommand(string name)
        {
            Action a;
            if (!commands.TryGetValue(name, out a))
                throw new PvException(PvResultCode.NOT_FOUND, "Command " + name + " not found");
            return new PvGenCommand(a);
        }

        /// <summary>Sets a parameter from its text (as a configuration file holds it).</summary>
        internal void SetFromString(string name, string text)
        {
            object current;
            lock (values)
            {
                if (!values.TryGetValue(name, out current))
                    throw new PvException(PvResultCode.NOT_FOUND, "Parameter " + name + " not found");
            }
            if (current is PvPixelType)
                SetValue(name, (PvPixelType)Enum.Parse(typeof(PvPixelType), text));
            else if (current is double)
                SetValue(name, double.Parse(text, CultureInfo.InvariantCulture));
            else
                SetValue(name, long.Parse(text, CultureInfo.InvariantCulture));
        }
    }

    public delegate void OnLinkDisconnectedHandler(PvDevice aDevice);

    public class PvDevice : IDisposable
    {
        internal TestCamera camera;
        public PvGenParameterArray Parameters { get { return camera != null ? camera.Parameters : null; } }
        public bool IsConnected { get { return camera != null; } }
        public uint PayloadSize { get { return camera.PayloadSize; } }
        public event OnLinkDisconnectedHandler OnLinkDisconnected;

        public PvResult Disconnect()
        {
            if (camera == null)
                return new PvResult(PvResultCode.NOT_CONNECTED);
            camera.StreamEnabled = false;
            camera.Detach(this);
            camera = null;
            return new PvResult();
        }

        internal void RaiseLinkDisconnected()
        {
            var h = OnLinkDisconnected;
            if (h != null) h(this);
        }

        public PvResult StreamEnable() { if (camera == null) return new PvResult(PvResultCode.NOT_CONNECTED); camera.StreamEnabled = true; return new PvResult(); }
        public PvResult StreamDisable() { if (camera == null) return new PvResult(PvResultCode.NOT_CONNECTED); camera.StreamEnabled = false; return new PvResult(); }
        public void Dispose() { if (camera != null) Disconnect(); }
    }

    public class PvDeviceGEV : PvDevice
    {
        /// <summary>Connects to the camera with this IP or MAC address.</summary>
        public PvResult Connect(string address)
        {
            TestCamera cam = TestCamera.All.FirstOrDefault(c => c.Info.IPAddress == address || string.Equals(c.Info.MACAddress, address, StringComparison.OrdinalIgnoreCase));
            if (cam == null)
                throw new PvException(PvResultCode.NOT_FOUND, "No device at " + address);
            camera = cam;
            cam.Attach(this);
            return new PvResult();
        }
    }

    public class PvImage
    {
        IntPtr data;
        public uint Width { get; private set; }
        public uint Height { get; private set; }
        public PvPixelType PixelType { get; private set; }
        public IntPtr DataPointer { get { return data; } }
        public uint ImageSize { get { return Width * Height * (uint)PvImageFormat.BytesPerPixel(PixelType); } }

        public PvResult Alloc(uint width, uint height, PvPixelType pixelType)
        {
            Free();
            Width = width; Height = height; PixelType = pixelType;
            data = Marshal.AllocHGlobal((int)Math.Max(1, ImageSize));
            return new PvResult();
        }

        public void Free()
        {
            if (data != IntPtr.Zero) { Marshal.FreeHGlobal(data); data = IntPtr.Zero; }
        }
    }

    static class PvImageFormat
    {
        public static int BytesPerPixel(PvPixelType t) { return (((int)t >> 16) & 0xFF) / 8; }
    }

    public class PvBuffer
    {
        public PvBuffer() { Image = new PvImage(); }
        public PvImage Image { get; private set; }
        public PvPayloadType PayloadType { get; private set; }
        public ulong BlockID { get; internal set; }
        internal PvResultCode OperationResult;
        public PvResult Reset(PvPayloadType payloadType) { PayloadType = payloadType; return new PvResult(); }
        public void Free() { Image.Free(); }
    }

    public class PvStream : IDisposable
    {
        internal TestCamera camera;
        internal readonly List<PvBuffer> queued = new List<PvBuffer>();
        internal readonly Queue<PvBuffer> done = new Queue<PvBuffer>();
        internal readonly object sync = new object();
        readonly PvGenParameterArray parameters = new PvGenParameterArray();
        readonly System.Diagnostics.Stopwatch rateWatch = System.Diagnostics.Stopwatch.StartNew();
        long blocks;

        protected PvStream()
        {
            parameters.SetValue("AcquisitionRateAverage", 0.0);
            parameters.SetValue("SamplingTime", 1000L);
            parameters.SetValue("RequestMissingPackets", 1L);
            parameters.SetCommand("Reset", () => { lock (sync) { blocks = 0; rateWatch.Restart(); } parameters.SetValue("AcquisitionRateAverage", 0.0); });
        }

        public static PvStream CreateAndOpen(string address)
        {
            // This stub always builds a PvStreamGEV and finds the camera by IP address. The eBUS
            // SDK chooses the stream class (GigE Vision or USB3 Vision) from the device the
            // address names.
            var s = new PvStreamGEV();
            s.Open(address);
            return s;
        }

        public PvGenParameterArray Parameters { get { return parameters; } }
        public bool IsOpen { get { return camera != null; } }
        public uint QueuedBufferMaximum { get { return 16; } }
        public uint QueuedBufferCount { get { lock (sync) return (uint)(queued.Count + done.Count); } }

        public PvResult QueueBuffer(PvBuffer buffer)
        {
            if (buffer == null) return new PvResult(PvResultCode.INVALID_PARAMETER);
            lock (sync) { queued.Add(buffer); Monitor.PulseAll(sync); }
            return new PvResult();
        }

        public PvResult AbortQueuedBuffers()
        {
            lock (sync)
            {
                foreach (PvBuffer b in queued) { b.OperationResult = PvResultCode.ABORTED; done.Enqueue(b); }
                queued.Clear();
                Monitor.PulseAll(sync);
            }
            return new PvResult();
        }

        /// <summary>Called by the camera: the next queued buffer, filled by fill, becomes retrievable.</summary>
        internal bool Deliver(Action<PvBuffer> fill)
        {
            PvBuffer b;
            lock (sync)
            {
                if (queued.Count == 0) return false;
                b = queued[0];
                queued.RemoveAt(0);
            }
            fill(b);
            lock (sync)
            {
                b.BlockID = (ulong)(++blocks);
                b.OperationResult = PvResultCode.OK;
                done.Enqueue(b);
                double secs = rateWatch.Elapsed.TotalSeconds;
                if (secs > 0) parameters.SetValue("AcquisitionRateAverage", blocks / secs);
                Monitor.PulseAll(sync);
            }
            return true;
        }

        internal PvBuffer Take(uint timeoutMs, out PvResultCode opResult)
        {
            opResult = PvResultCode.OK;
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (sync)
            {
                while (done.Count == 0)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(sync, left)) { if (done.Count == 0) return null; }
                }
                PvBuffer b = done.Dequeue();
                opResult = b.OperationResult;
                return b;
            }
        }

        public PvResult Close()
        {
            if (camera != null) { camera.RemoveStream(this); camera = null; }
            return new PvResult();
        }

        public void Dispose() { Close(); }
    }

    public class PvStreamGEV : PvStream
    {
        public PvStreamGEV() { }

        public PvResult Open(string address)
        {
            TestCamera cam = TestCamera.All.FirstOrDefault(c => c.Info.IPAddress == address);
            if (cam == null) throw new PvException(PvResultCode.NOT_FOUND, "No device at " + address);
            camera = cam;
            cam.AddStream(this);
            return new PvResult();
        }

        /// <summary>Receive-only (multicast slave): joins the group the camera streams to.</summary>
        public PvResult Open(string address, string multicastAddress, ushort port)
        {
            // This stub ignores the multicast address and port and opens the stream as an ordinary
            // one to the camera's IP. The eBUS SDK instead joins the given multicast group on that
            // port.
            return Open(address);
        }
    }

    public delegate void OnBufferTooSmall(PvPipeline aPipeline, ref bool aReallocAll, ref bool aResetStats);

    public class PvPipeline : IDisposable
    {
        readonly PvStream stream;
        public PvPipeline(PvStream stream) { this.stream = stream; }
        public uint BufferCount { get; set; }
        public uint BufferSize { get; set; }
        public bool IsStarted { get; private set; }
        /// <summary>
        /// This stub never raises OnBufferTooSmall, because the camera reallocates each buffer's
        /// image to the size of the frame it delivers. The eBUS pipeline raises it when its buffers
        /// are smaller than the payload.
        /// </summary>
        public event OnBufferTooSmall OnBufferTooSmall;
        /// <summary>
        /// In this stub, Start and Stop only set IsStarted. BufferCount and BufferSize are ignored,
        /// and no buffers are allocated or queued, so frames arrive only for buffers passed to
        /// QueueBuffer or ReleaseBuffer. The eBUS pipeline allocates its own buffers and queues
        /// them to the stream.
        /// </summary>
        public PvResult Start() { IsStarted = true; return new PvResult(); }
        public PvResult Stop() { IsStarted = false; return new PvResult(); }

        public PvResult RetrieveNextBuffer(ref PvBuffer buffer, uint timeout, ref PvResult operationalResult)
        {
            PvResultCode op;
            buffer = stream.Take(timeout, out op);
            if (buffer == null)
                return new PvResult(PvResultCode.TIMEOUT);
            operationalResult = new PvResult(op);
            return new PvResult();
        }

        public PvResult RetrieveNextBuffer(ref PvBuffer buffer)
        {
            PvResult op = new PvResult();
            return RetrieveNextBuffer(ref buffer, 0xFFFFFFFF, ref op);
        }

        public PvResult ReleaseBuffer(PvBuffer buffer) { return stream.QueueBuffer(buffer); }
        public void Dispose() { IsStarted = false; }
    }

    public class PvBufferConverter : IDisposable
    {
        static readonly PvPixelType[] sources = { PvPixelType.Mono8, PvPixelType.Mono16, PvPixelType.BayerRG8, PvPixelType.BayerGR8, PvPixelType.BayerGB8, PvPixelType.BayerBG8, PvPixelType.RGB8, PvPixelType.BGR8, PvPixelType.RGBa8, PvPixelType.BGRa8 };

        public static bool IsConversionSupported(PvPixelType source, PvPixelType destination)
        {
            // This stub converts only the sources listed above, and only to Mono8 or BGRa8. The
            // eBUS converter supports many more pixel type pairs.
            return sources.Contains(source) && (destination == PvPixelType.Mono8 || destination == PvPixelType.BGRa8);
        }

        /// <summary>Converts the image of source into destination's pixel type (same size).</summary>
        public unsafe PvResult Convert(PvBuffer source, PvBuffer destination, bool reallocIfNeeded)
        {
            // This stub ignores reallocIfNeeded: the destination is never reallocated, and only as
            // many pixels as both images hold are written. The eBUS converter reallocates the
            // destination when the flag is true.
            PvImage s = source.Image, d = destination.Image;
            if (!IsConversionSupported(s.PixelType, d.PixelType))
                return new PvResult(PvResultCode.NOT_SUPPORTED);
            byte* sp = (byte*)s.DataPointer, dp = (byte*)d.DataPointer;
            int n = (int)Math.Min(s.Width * s.Height, d.Width * d.Height);
            int sbpp = PvImageFormat.BytesPerPixel(s.PixelType);
            for (int i = 0; i < n; i++)
            {
                byte r, g, b;
                byte* p = sp + i * sbpp;
                switch (s.PixelType)
                {
                    case PvPixelType.Mono16: r = g = b = p[1]; break;
                    case PvPixelType.RGB8: case PvPixelType.RGBa8: r = p[0]; g = p[1]; b = p[2]; break;
                    case PvPixelType.BGR8: case PvPixelType.BGRa8: b = p[0]; g = p[1]; r = p[2]; break;
                    default: r = g = b = p[0]; break;   // Mono8 and the Bayer mosaics (read as gray)
                }
                if (d.PixelType == PvPixelType.Mono8)
                    dp[i] = (byte)((77 * r + 150 * g + 29 * b) >> 8);
                else
                {
                    dp[i * 4] = b; dp[i * 4 + 1] = g; dp[i * 4 + 2] = r; dp[i * 4 + 3] = 255;
                }
            }
            return new PvResult();
        }

        public void Dispose() { }
    }

    /// <summary>
    /// Reads a device configuration file (XML, elements &lt;parameter name="Width"&gt;1000&lt;/parameter&gt;)
    /// and writes its parameters to a device.
    /// </summary>
    public class PvConfigurationReader : IDisposable
    {
        readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
        List<string> errorList;
        string errorPrefix;

        public PvResult Load(string path)
        {
            var doc = new XmlDocument();
            try { doc.Load(path); }
            catch (Exception e) { throw new PvException(PvResultCode.CANNOT_OPEN_FILE, e.Message); }
            parameters.Clear();
            foreach (XmlElement el in doc.GetElementsByTagName("parameter"))
                parameters.Add(new KeyValuePair<string, string>(el.GetAttribute("name"), el.InnerText.Trim()));
            return new PvResult();
        }

        public void SetErrorList(List<string> list, string prefix) { errorList = list; errorPrefix = prefix; }

        public PvResult Restore(string name, PvDevice device)
        {
            // This stub ignores the name and applies every parameter element of the loaded file.
            // The eBUS reader restores the device configuration stored under that name.
            if (device == null || !device.IsConnected)
                throw new PvException(PvResultCode.NOT_CONNECTED, "Device not connected");
            foreach (var kv in parameters)
            {
                try { device.Parameters.SetFromString(kv.Key, kv.Value); }
                catch (Exception e)
                {
                    if (errorList != null) errorList.Add(errorPrefix + kv.Key + ": " + e.Message);
                    else throw;
                }
            }
            return new PvResult();
        }

        public void Dispose() { }
    }

    /// <summary>
    /// The GigE camera of this stand-in (one, on 127.0.0.1). It streams a moving diagonal
    /// pattern to its streams' queued buffers while its stream is enabled and acquiring.
    /// </summary>
    public sealed class TestCamera
    {
        public static readonly List<TestCamera> All = new List<TestCamera> { new TestCamera("00:11:1C:F0:00:01", "127.0.0.1") };

        public readonly PvDeviceInfoGEV Info;
        public readonly PvGenParameterArray Parameters = new PvGenParameterArray();
        readonly List<PvStream> streams = new List<PvStream>();
        readonly List<PvDevice> devices = new List<PvDevice>();
        volatile bool acquiring;
        internal volatile bool StreamEnabled;
        Thread thread;
        int frame;

        TestCamera(string mac, string ip)
        {
            Info = new PvDeviceInfoGEV { Type = PvDeviceInfoType.GEV, MACAddress = mac, IPAddress = ip, ModelName = "GEV Test Pattern", VendorName = "Stand-in", UserDefinedName = "TestCam1" };
            Parameters.SetValue("Width", 640L);
            Parameters.SetValue("Height", 480L);
            Parameters.SetValue("PixelFormat", PvPixelType.Mono8);
            Parameters.SetValue("AcquisitionFrameRate", 25.0);
            byte[] ipBytes = System.Net.IPAddress.Parse(ip).GetAddressBytes();
            Parameters.SetValue("GevCurrentIPAddress", ((long)ipBytes[0] << 24) | ((long)ipBytes[1] << 16) | ((long)ipBytes[2] << 8) | ipBytes[3]);
            Parameters.SetValue("GevSCDA", 0L);
            Parameters.SetValue("GevSCPHostPort", 0L);
            Parameters.SetCommand("AcquisitionStart", () => Start());
            Parameters.SetCommand("AcquisitionStop", () => { acquiring = false; });
        }

        internal uint PayloadSize
        {
            get { return (uint)(Parameters.GetIntegerValue("Width") * Parameters.GetIntegerValue("Height") * PvImageFormat.BytesPerPixel((PvPixelType)Parameters.GetEnumValueAsInt("PixelFormat"))); }
        }

        internal void Attach(PvDevice d) { lock (devices) devices.Add(d); }
        internal void Detach(PvDevice d) { lock (devices) devices.Remove(d); }
        internal void AddStream(PvStream s) { lock (streams) streams.Add(s); }
        internal void RemoveStream(PvStream s) { lock (streams) streams.Remove(s); }

        /// <summary>Drops the link: every connected device is told and disconnected.</summary>
        public void Unplug()
        {
            PvDevice[] ds;
            lock (devices) ds = devices.ToArray();
            foreach (var d in ds) { d.RaiseLinkDisconnected(); }
        }

        void Start()
        {
            if (acquiring) return;
            acquiring = true;
            thread = new Thread(Run) { IsBackground = true, Name = "TestCamera " + Info.MACAddress };
            thread.Start();
        }

        unsafe void Run()
        {
            while (acquiring)
            {
                double fps = Math.Max(1, Parameters.GetFloatValue("AcquisitionFrameRate"));
                if (StreamEnabled)
                {
                    int width = (int)Parameters.GetIntegerValue("Width"), height = (int)Parameters.GetIntegerValue("Height");
                    PvPixelType type = (PvPixelType)Parameters.GetEnumValueAsInt("PixelFormat");
                    int bpp = PvImageFormat.BytesPerPixel(type);
                    int f = frame++;
                    PvStream[] ss;
                    lock (streams) ss = streams.ToArray();
                    foreach (PvStream s in ss)
                    {
                        s.Deliver(b =>
                        {
                            if (b.Image.Width != width || b.Image.Height != height || b.Image.PixelType != type)
                                b.Image.Alloc((uint)width, (uint)height, type);
                            byte* p = (byte*)b.Image.DataPointer;
                            for (int y = 0; y < height; y++)
                                for (int x = 0; x < width; x++)
                                {
                                    byte v = (byte)((x + y + 4 * f) & 0xFF);
                                    for (int c = 0; c < bpp; c++)
                                        p[(y * width + x) * bpp + c] = (byte)(v + 85 * c);
                                }
                        });
                    }
                }
                Thread.Sleep((int)(1000 / fps));
            }
        }
    }
}
