/*
 * Checks the encoders that CEncoderManager.Instance creates. A created encoder validates and
 * initializes a 64x48 NV12 config, then reports one output frame per input through its output
 * device, with key frames placed by the GOP size. The Intel encoder refuses a width of 1000, both
 * in the error string and through the validation callback. An unsupported type yields no encoder.
 * Each test that gets an encoder hands it back to DeleteEncoder in a finally block.
 */
using System;
using System.Collections.Generic;
using qualelia.Capture;
using qualelia.Capture.Encoders;
using Xunit;

namespace qualelia.Tests
{
    public class EncoderTests
    {
        /// <summary>
        /// Records each encoded frame as its size, time stamp and key flag, and records each error
        /// message. Warnings and loss are ignored. The bytes behind the pointer are never read, so
        /// only this metadata can be checked.
        /// </summary>
        class LocalDevice : ILocalEncOutputDevice
        {
            public readonly List<Tuple<int, ulong, bool>> Frames = new List<Tuple<int, ulong, bool>>();
            public readonly List<string> Errors = new List<string>();
            public void OnEncoderWarning(string message) { }
            public void OnEncoderError(string message) { Errors.Add(message); }
            public void OnEncoderLost() { }
            public unsafe void OnEncodedFrame(byte* pFrameBuffer, ulong timeStamp, int frameSize, bool bKeyFrame)
            {
                Frames.Add(Tuple.Create(frameSize, timeStamp, bKeyFrame));
            }
        }

        /// <summary>
        /// Collects each reported level and message, so a test can look for the error Validate
        /// reports.
        /// </summary>
        class Callback : IWCFValidationCallback
        {
            public readonly List<Tuple<WCFValidationMessageType, string>> Messages = new List<Tuple<WCFValidationMessageType, string>>();
            public void Report(WCFValidationMessageType level, string message) { Messages.Add(Tuple.Create(level, message)); }
            public void EnterContext(bool bShowAlways, string msg, int imageIndex) { }
            public void LeaveContext() { }
        }

        /// <summary>
        /// Builds a constant-bitrate NV12 config with GopSize 10 and shared memory off. The
        /// key-frame assertions below rely on the GOP size of 10.
        /// </summary>
        static EncoderConfig Config(EncoderType type, int width, int height)
        {
            return new EncoderConfig { EncType = type, Width = width, Height = height, InputFourCC = FourCC.NV12, BitrateControl = BitrateControlType.ConstBitrate, Bitrate = 2000, GopSize = 10, UseSharedMemory = false };
        }

        [Theory]
        [InlineData(EncoderType.Intel)]
        [InlineData(EncoderType.Nvidia)]
        public unsafe void CreatedEncoderTurnsEachFrameIntoAnOutputFrame(EncoderType type)
        {
            var device = new LocalDevice();
            string err = null;
            CEncoder enc = CEncoderManager.Instance.CreateEncoder(type, device, ref err);
            Assert.NotNull(enc);
            try
            {
                EncoderConfig cfg = Config(type, 64, 48);
                Assert.True(enc.Validate(cfg, null, ref err), err);
                Assert.True(enc.Initialize(cfg, null));
                // NV12 holds a full-size luma plane plus half as much chroma: 64*48*3/2 = 4608
                // bytes.
                byte[] frame = new byte[64 * 48 * 3 / 2];
                // The array stays pinned for the whole loop, so the same pointer is valid for all
                // 12 calls.
                fixed (byte* p = frame)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        // Changing one byte per frame makes each input differ from the one before.
                        frame[i] = (byte)i;
                        Assert.True(enc.EncodeFrame(p, (ulong)(1000 + i), null));
                    }
                }
                Assert.Equal(12, device.Frames.Count);
                Assert.True(device.Frames[0].Item3);      // first frame is a key frame
                Assert.False(device.Frames[1].Item3);
                // With GopSize 10, frames 0 and 10 each start a group, so index 10 is the first
                // frame of the second GOP.
                Assert.True(device.Frames[10].Item3);     // next GOP
                // Time stamps pass through unchanged: frame 11 was sent with 1000 + 11 = 1011.
                Assert.Equal(1011UL, device.Frames[11].Item2);
            }
            finally
            {
                CEncoderManager.Instance.DeleteEncoder(enc);
            }
        }

        [Fact]
        public void IntelEncoderRejectsAWidthThatIsNoMultipleOf16()
        {
            var device = new LocalDevice();
            var cb = new Callback();
            string err = null;
            CEncoder enc = CEncoderManager.Instance.CreateEncoder(EncoderType.Intel, device, ref err);
            try
            {
                Assert.False(enc.Validate(Config(EncoderType.Intel, 1000, 480), cb, ref err));
                Assert.Equal("Enc_Error_InvalidWidth 1000", err);   // the message carries the refused width
                // The same text must also reach the callback at Error level.
                Assert.Contains(cb.Messages, m => m.Item1 == WCFValidationMessageType.Error && m.Item2 == err);
            }
            finally
            {
                CEncoderManager.Instance.DeleteEncoder(enc);
            }
        }

        [Fact]
        public void UnknownEncoderTypeIsRefused()
        {
            string err = null;
            // The manager does not create CPU_HEVC, so it returns null and writes the reason into
            // err.
            Assert.Null(CEncoderManager.Instance.CreateEncoder(EncoderType.CPU_HEVC, new LocalDevice(), ref err));
            Assert.Equal("Enc_Error_InvalidEncType", err);
        }
    }
}
