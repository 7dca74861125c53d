/*
 * Playback request read from a URL: optional begin and end times, a speed and a mode. Defaults are
 * speed 1.0 and live mode.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using brisaRia.Enums;
using brisaRia.Interfaces;

namespace brisaRia.VideoSources
{
	[ExcludeFromCodeCoverage]
	public class PlaybackParams : IPlaybackParams
    {
        public DateTime? BeginTime { get; set; }

        public DateTime? EndTime { get; set; }

        public double Speed { get; set; }

        public PlaybackMode Mode { get; set; }

        public PlaybackParams()
        {
            Speed = 1.0;
            Mode = PlaybackMode.Live;
        }
    }
}
