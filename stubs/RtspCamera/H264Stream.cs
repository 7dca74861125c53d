// Stand-in for a camera's encoder (with RtspCamera.cs): reads an H.264 Annex B elementary stream
// and cuts it into frames, each from its first NAL unit up to and including its slice.
using System;
using System.Collections.Generic;
using System.IO;

namespace RtspCamera
{
    public class H264Frame
    {
        public byte[] Data;
        public bool IsKeyFrame;
    }

    public class H264Stream
    {
        public H264Stream(string fileName) : this(File.ReadAllBytes(fileName))
        {
        }

        public H264Stream(byte[] annexB)
        {
            var frames = new List<H264Frame>();
            int frameStart = -1;
            bool key = false;
            byte[] sps = null;
            foreach (var nal in SplitNalUnits(annexB))
            {
                if (frameStart < 0)
                    frameStart = nal.Item1;
                int type = annexB[nal.Item2] & 0x1F;
                if (type == 7 && sps == null)
                {
                    sps = new byte[nal.Item3 - nal.Item2];
                    Array.Copy(annexB, nal.Item2, sps, 0, sps.Length);
                }
                if (type == 5)
                    key = true;
                if (type == 1 || type == 5)
                {
                    // one slice per frame: the slice ends the frame
                    var data = new byte[nal.Item3 - frameStart];
                    Array.Copy(annexB, frameStart, data, 0, data.Length);
                    frames.Add(new H264Frame { Data = data, IsKeyFrame = key });
                    frameStart = -1;
                    key = false;
                }
            }
            if (frames.Count == 0 || !frames[0].IsKeyFrame || sps == null)
                throw new InvalidDataException("The stream does not start with a key frame and its SPS");

            Frames = frames;
            int nextKey = frames.FindIndex(1, f => f.IsKeyFrame);
            GopSize = nextKey > 0 ? nextKey : frames.Count;
            ReadSize(sps, out int width, out int height);
            Width = width;
            Height = height;
        }

        public IList<H264Frame> Frames { get; }
        public int GopSize { get; }
        public int Width { get; }
        public int Height { get; }

        /// <summary>(start code offset, NAL offset, NAL end) of each NAL unit.</summary>
        static IEnumerable<Tuple<int, int, int>> SplitNalUnits(byte[] d)
        {
            int start = -1, nal = -1;
            for (int i = 0; i + 2 < d.Length; i++)
            {
                if (d[i] == 0 && d[i + 1] == 0 && d[i + 2] == 1)
                {
                    int codeStart = (i > 0 && d[i - 1] == 0) ? i - 1 : i;
                    if (nal >= 0)
                        yield return Tuple.Create(start, nal, codeStart);
                    start = codeStart;
                    nal = i + 3;
                    i += 2;
                }
            }
            if (nal >= 0)
                yield return Tuple.Create(start, nal, d.Length);
        }

        /// <summary>Picture size from a sequence parameter set (ISO/IEC 14496-10, 7.3.2.1.1).</summary>
        static void ReadSize(byte[] sps, out int width, out int height)
        {
            var r = new BitReader(sps, 1);
            int profile = r.Bits(8);
            r.Bits(16);     // constraint flags, level_idc
            r.Ue();         // seq_parameter_set_id
            int chromaFormat = 1;
            if (profile == 100 || profile == 110 || profile == 122 || profile == 244 || profile == 44 ||
                profile == 83 || profile == 86 || profile == 118 || profile == 128)
            {
                chromaFormat = r.Ue();
                if (chromaFormat == 3)
                    r.Bits(1);
                r.Ue(); r.Ue(); r.Bits(1);
                if (r.Bits(1) == 1)
                    for (int i = 0; i < (chromaFormat != 3 ? 8 : 12); i++)
                        if (r.Bits(1) == 1)
                            SkipScalingList(r, i < 6 ? 16 : 64);
            }
            r.Ue();         // log2_max_frame_num_minus4
            int pocType = r.Ue();
            if (pocType == 0)
                r.Ue();
            else if (pocType == 1)
            {
                r.Bits(1); r.Se(); r.Se();
                int n = r.Ue();
                for (int i = 0; i < n; i++)
                    r.Se();
            }
            r.Ue();         // max_num_ref_frames
            r.Bits(1);      // gaps_in_frame_num_value_allowed_flag
            int widthMbs = r.Ue() + 1;
            int heightMapUnits = r.Ue() + 1;
            int frameMbsOnly = r.Bits(1);
            if (frameMbsOnly == 0)
                r.Bits(1);
            r.Bits(1);      // direct_8x8_inference_flag
            int cropLeft = 0, cropRight = 0, cropTop = 0, cropBottom = 0;
            if (r.Bits(1) == 1)
            {
                cropLeft = r.Ue(); cropRight = r.Ue(); cropTop = r.Ue(); cropBottom = r.Ue();
            }
            int cropUnitX = chromaFormat == 0 || chromaFormat == 3 ? 1 : 2;
            int cropUnitY = (chromaFormat == 1 ? 2 : 1) * (2 - frameMbsOnly);
            width = widthMbs * 16 - cropUnitX * (cropLeft + cropRight);
            height = (2 - frameMbsOnly) * heightMapUnits * 16 - cropUnitY * (cropTop + cropBottom);
        }

        static void SkipScalingList(BitReader r, int size)
        {
            int last = 8, next = 8;
            for (int j = 0; j < size; j++)
            {
                if (next != 0)
                    next = (last + r.Se() + 256) % 256;
                last = next == 0 ? last : next;
            }
        }

        class BitReader
        {
            readonly byte[] data;
            int bit;

            public BitReader(byte[] data, int offset)
            {
                this.data = data;
                bit = offset * 8;
            }

            public int Bits(int n)
            {
                int v = 0;
                for (int i = 0; i < n; i++, bit++)
                {
                    // skip emulation prevention bytes (00 00 03)
                    if (bit % 8 == 0 && bit / 8 >= 2 && data[bit / 8] == 3 && data[bit / 8 - 1] == 0 && data[bit / 8 - 2] == 0)
                        bit += 8;
                    v = (v << 1) | ((data[bit / 8] >> (7 - bit % 8)) & 1);
                }
                return v;
            }

            public int Ue()
            {
                int zeros = 0;
                while (Bits(1) == 0)
                    zeros++;
                return (1 << zeros) - 1 + Bits(zeros);
            }

            public int Se()
            {
                int k = Ue();
                return (k & 1) == 1 ? (k + 1) / 2 : -(k / 2);
            }
        }
    }
}
