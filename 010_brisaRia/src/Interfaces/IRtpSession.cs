/*
 * One client's session: it answers its own RTSP requests, signals stream start and timeout, and is
 * disposed to end.
 */
using System;
using brisaRia.Enums;

namespace brisaRia.Interfaces
{
    public interface IRtpSession : IDisposable
    {
        string Id { get; }
        string Username { get; }
        string CameraName { get; }
        PlaybackMode Mode { get; }
        event Action<IRtpSession> StreamStarted;
        event Action<IRtpSession> TimedOut;
        IRtspResponse HandleRequest(IRtspRequest request);
    }
}
