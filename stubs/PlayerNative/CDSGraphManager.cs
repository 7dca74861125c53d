// Stand-in for the native DirectShow graph manager and video renderer of the player (C++ classes the
// player holds as CDSGraphManager*). Not the product's code: a plain managed host that lets the
// player run. It takes frames from a stream sink, decodes them as images (other data gives a grey
// picture), paces them by their time codes and the replay speed, and paints the picture into the
// player's render target.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Streaming;

namespace qualelia.CaptureCAM
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CDSGraphManager
    {
        private int hostId;

        internal CDSGraphHost Host
        {
            get { return CDSGraphHost.Get(hostId); }
        }

        public CDSGraphManager* SetPlayer(CCPlayer player)
        {
            hostId = CDSGraphHost.Create(player);
            fixed (CDSGraphManager* self = &this)
                return self;
        }

        public long GetTimeStamp() { return Host.TimeStamp; }
        public long GetSeekTimeStamp() { return 0; }
        public bool CanSeek() { return Host.IsReplay; }
        public bool IsImageAdjustmentSupported() { return false; }
        public void ShowVideo(bool bShow, bool bRepaint) { Host.ShowVideo(bShow, bRepaint); }
        public void GetCurrentImage(ref Bitmap image) { image = Host.GetCurrentImage(); }
        public void DetachFromMaster() { Host.Master = null; }
        public void AttachSlave(CDSGraphManager* slave) { slave->Host.Master = Host; }
        public void Destroy() { Host.Stop(); }
        public void Cleanup() { Host.Cleanup(); }
        public void Release() { CDSGraphHost.Remove(hostId); }

        internal void Render(INetworkSink sink, VideoFormat format, bool bReplay, double speed) { Host.Render(sink, format, bReplay, speed); }
        internal void Flush() { Host.Flush(); }
        internal void SetRate(double speed) { Host.Speed = speed; }
        internal void Pause(bool bPause) { Host.Paused = bPause; }
        internal void SetSourceRectangle(Rectangle source) { Host.SourceRectangle = source; }
        internal void SetOrientation(int rotation, bool flip) { Host.SetOrientation(rotation, flip); }
        internal void SetOverlay(Bitmap overlay, Color keyColor, float alpha) { Host.SetOverlay(overlay, keyColor, alpha); }
        internal void Paint(Graphics g, Rectangle target) { Host.Paint(g, target); }
        internal void GetStatistics(out int framesShown, out int framesDropped) { Host.GetStatistics(out framesShown, out framesDropped); }
        internal void ResetStatistics() { Host.ResetStatistics(); }
    }

    internal class CDSGraphHost
    {
        static readonly Dictionary<int, CDSGraphHost> hosts = new Dictionary<int, CDSGraphHost>();
        static int nextId;

        readonly CCPlayer player;
        readonly object lockObj = new object();
        INetworkSink sink;
        Thread thread;
        volatile bool bRunning;
        volatile int generation;
        readonly AutoResetEvent wake = new AutoResetEvent(false);
        Bitmap current;
        Bitmap overlay;
        Color overlayKey = Color.Black;
        float overlayAlpha = 1f;
        bool bShowVideo = true;
        int rotation;
        bool bFlip;
        int framesShown;
        int framesDropped;

        internal static int Create(CCPlayer player)
        {
            lock (hosts)
            {
                int id = ++nextId;
                hosts[id] = new CDSGraphHost(player);
                return id;
            }
        }

        internal static CDSGraphHost Get(int id)
        {
            lock (hosts)
            {
                CDSGraphHost h;
                if (!hosts.TryGetValue(id, out h))
                    throw new ObjectDisposedException("CDSGraphManager");
                return h;
            }
        }

        internal static void Remove(int id)
        {
            CDSGraphHost h;
            lock (hosts)
            {
                if (!hosts.TryGetValue(id, out h))
                    return;
                hosts.Remove(id);
            }
            h.Stop();
            h.Cleanup();
        }

        CDSGraphHost(CCPlayer player)
        {
            this.player = player;
        }

        internal long TimeStamp { get; private set; }
        internal bool IsReplay { get; private set; }
        internal volatile bool Paused;
        internal double Speed { get; set; }
        internal CDSGraphHost Master { get; set; }
        internal Rectangle SourceRectangle { get; set; }

        internal void Render(INetworkSink sink, VideoFormat format, bool bReplay, double speed)
        {
            Stop();
            this.sink = sink;
            IsReplay = bReplay;
            Speed = speed;
            Paused = false;
            bRunning = true;
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "graph " + player.SourceName;
            thread.Start();
        }

        internal void Flush()
        {
            Interlocked.Increment(ref generation);
            wake.Set();
        }

        internal void Stop()
        {
            bRunning = false;
            wake.Set();
            INetworkSink s = sink;
            Thread t = thread;
            if (t != null && t != Thread.CurrentThread)
            {
                if (!t.Join(200) && s != null)
                {
                    s.UnBlock();
                    t.Join(2000);
                }
            }
            thread = null;
            sink = null;
        }

        internal void Cleanup()
        {
            lock (lockObj)
            {
                if (current != null)
                    current.Dispose();
                current = null;
                TimeStamp = 0;
                Master = null;
            }
        }

        internal void ShowVideo(bool bShow, bool bRepaint)
        {
            bShowVideo = bShow;
            if (bRepaint)
                Invalidate();
        }

        internal Bitmap GetCurrentImage()
        {
            lock (lockObj)
                return current != null ? new Bitmap(current) : null;
        }

        internal void SetOrientation(int rotation, bool flip)
        {
            this.rotation = rotation;
            bFlip = flip;
            Invalidate();
        }

        internal void SetOverlay(Bitmap overlay, Color keyColor, float alpha)
        {
            lock (lockObj)
            {
                this.overlay = overlay;
                overlayKey = keyColor;
                overlayAlpha = alpha;
            }
            Invalidate();
        }

        internal void GetStatistics(out int shown, out int dropped)
        {
            shown = framesShown;
            dropped = framesDropped;
        }

        internal void ResetStatistics()
        {
            framesShown = 0;
            framesDropped = 0;
        }

        /// <summary>Draws the source rectangle of the picture, turned and flipped, into target.</summary>
        internal void Paint(Graphics g, Rectangle target)
        {
            lock (lockObj)
            {
                if (current == null || !bShowVideo)
                {
                    g.FillRectangle(Brushes.Black, target);
                    return;
                }
                using (Bitmap turned = new Bitmap(current))
                {
                    turned.RotateFlip(GetRotateFlip());
                    Rectangle src = SourceRectangle;
                    if (src.Width <= 0 || src.Height <= 0)
                        src = new Rectangle(0, 0, turned.Width, turned.Height);
                    g.DrawImage(turned, target, src, GraphicsUnit.Pixel);
                }
                if (overlay != null)
                {
                    using (Bitmap o = new Bitmap(overlay))
                    {
                        o.MakeTransparent(overlayKey);
                        g.DrawImage(o, target);
                    }
                }
            }
        }

        RotateFlipType GetRotateFlip()
        {
            switch (rotation)
            {
                case 90: return bFlip ? RotateFlipType.Rotate90FlipX : RotateFlipType.Rotate90FlipNone;
                case 180: return bFlip ? RotateFlipType.Rotate180FlipX : RotateFlipType.Rotate180FlipNone;
                case 270: return bFlip ? RotateFlipType.Rotate270FlipX : RotateFlipType.Rotate270FlipNone;
                default: return bFlip ? RotateFlipType.RotateNoneFlipX : RotateFlipType.RotateNoneFlipNone;
            }
        }

        void Invalidate()
        {
            try
            {
                Control target = player.RenderTarget;
                if (target != null && target.IsHandleCreated)
                    target.BeginInvoke(new MethodInvoker(target.Invalidate));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Takes the frames of the sink in order; a replay frame waits until its time has come at
        /// the current speed (or, for a slave, until its master has reached it).
        /// </summary>
        void Run()
        {
            long lastStamp = 0;
            DateTime lastShown = DateTime.MinValue;
            int gen = generation;
            bool bPlaying = false;
            while (bRunning)
            {
                INetworkSink s = sink;
                if (s == null)
                    break;
                CVideoFrame frame = s.GetNextFrame();
                if (frame == null)
                    break;
                try
                {
                    if (gen != generation)
                    {
                        gen = generation;
                        lastShown = DateTime.MinValue;
                    }
                    if (IsReplay && !WaitForFrameTime(frame, ref lastStamp, ref lastShown, gen))
                    {
                        if (gen != generation)
                            framesDropped++;
                        continue;
                    }
                    Show(frame);
                    lastStamp = frame.Begin;
                    lastShown = DateTime.UtcNow;
                    if (!bPlaying)
                    {
                        bPlaying = true;
                        player.OnVideoPlaying();
                    }
                }
                finally
                {
                    frame.Release();
                }
            }
        }

        bool WaitForFrameTime(CVideoFrame frame, ref long lastStamp, ref DateTime lastShown, int gen)
        {
            while (bRunning && gen == generation)
            {
                CDSGraphHost master = Master;
                if (master != null)
                {
                    long masterStamp = master.TimeStamp;
                    // a paused reverse replay has the rate -0.0: its sign gives the direction
                    bool bReverse = BitConverter.DoubleToInt64Bits(Speed) < 0;
                    if (masterStamp == 0 || (bReverse ? frame.Begin >= masterStamp : frame.Begin <= masterStamp))
                        return true;
                    wake.WaitOne(10);
                    continue;
                }
                double speed = Math.Abs(Speed);
                if (lastShown == DateTime.MinValue)
                    return true;
                if (Paused || speed < 1e-6)
                {
                    wake.WaitOne(50);
                    continue;
                }
                double waitMs = Math.Abs(frame.Begin - lastStamp) / 10000.0 / speed;
                double elapsed = (DateTime.UtcNow - lastShown).TotalMilliseconds;
                if (elapsed >= waitMs)
                    return true;
                wake.WaitOne((int)Math.Min(50, Math.Max(1, waitMs - elapsed)));
            }
            return false;
        }

        void Show(CVideoFrame frame)
        {
            Bitmap picture = Decode(frame);
            if (picture == null)
                return;
            Size oldSize;
            lock (lockObj)
            {
                oldSize = current != null ? current.Size : Size.Empty;
                if (current != null)
                    current.Dispose();
                current = picture;
                TimeStamp = frame.Begin;
            }
            framesShown++;
            if (oldSize != picture.Size)
                player.OnImageSizeChanged(picture.Width, picture.Height);
            Invalidate();
        }

        Bitmap Decode(CVideoFrame frame)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(frame.Data, frame.DataOffset, frame.DataSize, false))
                using (Image img = Image.FromStream(ms))
                    return new Bitmap(img);
            }
            catch (Exception)
            {
                Size size;
                lock (lockObj)
                    size = current != null ? current.Size : new Size(320, 240);
                Bitmap b = new Bitmap(size.Width, size.Height);
                int grey = frame.DataSize > 0 ? frame.Data[frame.DataOffset] : 0;
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(Color.FromArgb(grey, grey, grey));
                return b;
            }
        }
    }
}
