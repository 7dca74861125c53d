/*
 * Callbacks an encoder uses to report to its output. Warnings, errors and loss are shared by every
 * device. Encoded frames arrive either as a direct byte pointer for local devices or as a task
 * index into mapped buffers for remote ones.
 */
using System;
using System.Runtime.InteropServices;

namespace qualelia.Capture.Encoders
{
    public interface IEncOutputDevice
    {
        void OnEncoderWarning(string message);
        void OnEncoderError(string message);
        void OnEncoderLost();
    }

    public interface ILocalEncOutputDevice : IEncOutputDevice
    {
        unsafe void OnEncodedFrame(byte* pFrameBuffer, ulong timeStamp, Int32 frameSize, [MarshalAs(UnmanagedType.U1)] bool bKeyFrame);
    }

    public interface IRemoteEncOutputDevice : IEncOutputDevice
    {
        void MapBuffer(Int32 taskIndex, Int32 nSize);
        void UnmapBuffer(Int32 taskIndex);
        void OnEncodedFrame(Int32 taskIndex, ulong timeStamp, Int32 frameSize, [MarshalAs(UnmanagedType.U1)] bool bKeyFrame);
        Int32 CommunicationID { get; }
    }
}
