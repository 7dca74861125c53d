/*
 * Live shows the camera as it records; Replay plays back recordings.
 */
namespace brisaRia.Enums
{
    public enum PlaybackMode
    {
        Live,
        Replay
    }
}
