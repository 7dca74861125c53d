namespace brisaRia.Interfaces
{
    public interface IRtpTransportSpecParser
    {
        /// <summary>Reads the value of a Transport header (RFC 2326 section 12.39).</summary>
        IRtpTransportSpecification ParseV1(string transportHeaderValue);
    }
}
