/*
 * A codec parameter set written out as Base64 text; ISPS extends it.
 */
namespace brisaRia.Interfaces
{
    public interface IParameterSet
    {
        string ToBase64EncodedString();
    }
}
