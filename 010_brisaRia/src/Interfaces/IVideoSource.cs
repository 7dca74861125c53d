/*
 * A video source: frame size, rate, GOP length, clock in kHz, coding and the SPS, PPS and VPS
 * parameter sets.
 */
using brisaRia.Enums;

namespace brisaRia.Interfaces
{
    public interface IVideoSource : IMediaSource
    {
        int Width { get; }
        int Height { get; }
        uint Fps { get; }
        uint Gop { get; }
        uint FrequencyKHz { get; }
        VideoType MediaType { get; }
        ISPS SPS { get; }
        IParameterSet PPS { get; }
        IParameterSet VPS { get; }
    }
}
