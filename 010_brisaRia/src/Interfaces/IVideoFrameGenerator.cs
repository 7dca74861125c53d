using System;

namespace brisaRia.Interfaces
{
    /// <summary>Produces the frames of one session, live or replay, as events.</summary>
    public interface IVideoFrameGenerator : IDisposable
    {
        bool IsRunning { get; }
        event EventHandler<GeneratedFrameEventArgs> OnFrameGenerated;
        event EventHandler OnEOS;
        void Start(IPlaybackParams playbackParams);
        void Stop();
    }
}
