namespace brisaRia.Interfaces
{
    public interface IRtspResponse
    {
        /// <summary>Status line and headers, ending with the empty line.</summary>
        string GetMessage();
        /// <summary>The body; empty when there is none.</summary>
        char[] GetDataChars();
    }
}
