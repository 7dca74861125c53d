/*
 * Reads a request URI into playback parameters, then the source they select.
 */
using System;

namespace brisaRia.Interfaces
{
    public interface IVideoSourceUriParser
    {
        IMediaSource CreateMediaSourceFor(Uri requestedUri, IPlaybackParams playbackParams);
        IPlaybackParams TryExtractPlaybackParams(Uri requestedUri);
    }
}
