/*
 * What a session plays: live or replay, optional start and end, speed.
 */
using System;
using brisaRia.Enums;

namespace brisaRia.Interfaces
{
    public interface IPlaybackParams
    {
        DateTime? BeginTime { get; }
        DateTime? EndTime { get; }
        double Speed { get; }
        PlaybackMode Mode { get; }
    }
}
