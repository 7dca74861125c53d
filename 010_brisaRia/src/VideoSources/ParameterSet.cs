/*
 * Holds a codec parameter set as the Base64 text of the given bytes, which is encoded once in the
 * constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using brisaRia.Interfaces;

namespace brisaRia.VideoSources
{
    [ExcludeFromCodeCoverage]
    public class ParameterSet : IParameterSet
    {
        private string base64EncodedString;
        public ParameterSet(byte[] bytes)
        {
            base64EncodedString = Convert.ToBase64String(bytes);
        }
        public string ToBase64EncodedString()
        {
            return base64EncodedString;
        }
    }
}
