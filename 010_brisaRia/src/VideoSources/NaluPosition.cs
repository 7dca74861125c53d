/*
 * Holds where one NAL unit lies in a buffer: its start offset and length.
 */
namespace brisaRia.VideoSources
{
    public class NaluPosition
    {
        public int Offset;
        public int Length;

        public NaluPosition(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }
    }
}
