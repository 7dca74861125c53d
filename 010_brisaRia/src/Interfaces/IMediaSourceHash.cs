/*
 * Computes an unsigned 32-bit value from a given media source.
 */
namespace brisaRia.Interfaces
{
    public interface IMediaSourceHash
    {
        uint GetHash(IMediaSource src);
    }
}
