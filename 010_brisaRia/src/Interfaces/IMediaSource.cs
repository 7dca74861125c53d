/*
 * A streamable source; SSRC is written in hex into SETUP replies.
 */
namespace brisaRia.Interfaces
{
    public interface IMediaSource
    {
        uint SSRC { get; }
        string Uri { get; }
        string Name { get; }
        string ID { get; }
    }
}
