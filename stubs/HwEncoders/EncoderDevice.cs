// Stand-in for the hardware encoders the encoder classes drive through their native halves:
// the Intel Quick Sync media pipeline and the NVIDIA NVENC session on a GPU. One device session
// takes raw frames (NV12, YUY2, RGBA or I444) and turns each into one output frame: an Annex-B
// unit (start code, key/non-key NAL header, 64-bit timestamp, one luma average per 16x16 block),
// a key frame every GOP frames and on request.
using System;

namespace HwEncoders
{
    public enum DeviceStatus
    {
        Ok = 0,
        NotInitialized = 1,
        InvalidParam = 2,
        Unsupported = 3,
        NullPointer = 4,
    }

    public sealed class EncoderDevice
    {
        /// <summary>Media SDK version of the pipeline stand-in (major in bits 16-23, minor in 0-7).</summary>
        public const int IntelApiVersion = (1 << 16) | 35;
        /// <summary>NVENC API version of the GPU stand-in (major above bit 4, minor in bits 0-3).</summary>
        public const int NvApiVersion = (12 << 4) | 1;

        const int NV12 = 0x3231564E, YUY2 = 0x32595559, RGBA = 0x41424752, I444 = 0x34343449;

        int width, height, fourCC, gop;
        long frameCount;
        bool open, forceKey;
        Action<byte[], ulong, bool> sink;

        public bool IsOpen { get { return open; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }

        /// <summary>Opens a session; frames go to sink as (bitstream, timestamp, key frame).</summary>
        public DeviceStatus Open(int width, int height, int fourCC, int gop, Action<byte[], ulong, bool> sink)
        {
            if (width <= 0 || height <= 0 || sink == null)
                return DeviceStatus.InvalidParam;
            if (fourCC != NV12 && fourCC != YUY2 && fourCC != RGBA && fourCC != I444)
                return DeviceStatus.Unsupported;
            this.width = width;
            this.height = height;
            this.fourCC = fourCC;
            this.gop = gop > 0 ? gop : 30;
            this.sink = sink;
            frameCount = 0;
            forceKey = true;
            open = true;
            return DeviceStatus.Ok;
        }

        public void ForceKeyFrame() { forceKey = true; }

        public DeviceStatus Flush()
        {
            return open ? DeviceStatus.Ok : DeviceStatus.NotInitialized;
        }

        public DeviceStatus Close()
        {
            if (!open)
                return DeviceStatus.NotInitialized;
            open = false;
            sink = null;
            return DeviceStatus.Ok;
        }

        /// <summary>
        /// Encodes one frame. For NV12 the chroma plane may be given apart (uv); without it only
        /// the luma plane is read.
        /// </summary>
        public unsafe DeviceStatus Encode(byte* frame, ulong timeStamp, byte* uv)
        {
            if (!open)
                return DeviceStatus.NotInitialized;
            if (frame == null)
                return DeviceStatus.NullPointer;

            int bw = (width + 15) / 16, bh = (height + 15) / 16;
            byte[] output = new byte[5 + 8 + bw * bh];
            bool key = forceKey || (frameCount % gop) == 0;
            forceKey = false;
            output[3] = 1;
            output[4] = (byte)(key ? 0x65 : 0x41);
            for (int i = 0; i < 8; i++)
                output[5 + i] = (byte)(timeStamp >> (8 * i));

            for (int by = 0; by < bh; by++)
            {
                for (int bx = 0; bx < bw; bx++)
                {
                    long sum = 0; int n = 0;
                    for (int y = by * 16; y < Math.Min(height, by * 16 + 16); y++)
                    {
                        for (int x = bx * 16; x < Math.Min(width, bx * 16 + 16); x++)
                        {
                            sum += Luma(frame, x, y);
                            n++;
                        }
                    }
                    output[13 + by * bw + bx] = (byte)(n > 0 ? sum / n : 0);
                }
            }
            frameCount++;
            sink(output, timeStamp, key);
            return DeviceStatus.Ok;
        }

        unsafe int Luma(byte* frame, int x, int y)
        {
            switch (fourCC)
            {
                case YUY2: return frame[(y * width + x) * 2];
                case RGBA:
                    {
                        byte* p = frame + (y * width + x) * 4;
                        return (77 * p[0] + 150 * p[1] + 29 * p[2]) >> 8;
                    }
                default: return frame[y * width + x];   // NV12, I444: the Y plane comes first
            }
        }
    }
}
