using System;
using System.Runtime.InteropServices;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// Messages a grabber writes into the shared memory block of its capture consumer.
    /// </summary>
    public enum MessageId
    {
        NONE = 0,
        MAP_BUFFER = 1,
        UNMAP_BUFFER = 2,
        ENCODED_FRAME = 3,
    }

    /// <summary>
    /// State of a grabber's shared memory link.
    /// </summary>
    public enum CommStates
    {
        Undefined = 0,
        Initializing = 1,
        Running = 2,
        Busy = 3,
        Deinitializing = 4,
    }

    /// <summary>
    /// Header of the shared memory block: the message id, then (from offset 8) its payload.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ENC_SHARED_MEMORY
    {
        public int messageId;
        public int reserved;
    }

    /// <summary>Payload of MAP_BUFFER / UNMAP_BUFFER.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BufferInfo
    {
        public int bufferIndex;
        public int bufferSize;
    }

    /// <summary>Payload of ENCODED_FRAME.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct EncodedFrameInfo
    {
        public int bufferIndex;
        public int frameSize;
        public long timeStamp;
        [MarshalAs(UnmanagedType.I1)]
        public bool bKeyFrame;
    }

    /// <summary>
    /// Names of the shared memory block and of the request/reply events a grabber and its
    /// consumer share, by communication id (the encoded data itself goes through the encoder's
    /// task buffers, EncSharedBuffers).
    /// </summary>
    public static class EncSharedMemoryNames
    {
        public const int Size = 4096;

        public static string Memory(int commId) { return string.Format("qualeliaEncSharedMem_{0}", commId); }
        public static string RequestEvent(int commId) { return string.Format("qualeliaEncRequest_{0}", commId); }
        public static string ReplyEvent(int commId) { return string.Format("qualeliaEncReply_{0}", commId); }
    }
}
