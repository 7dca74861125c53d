/*
 * Parameter set that also carries a profile-level id string, which the caller computes from the
 * SPS bytes.
 */
using System.Diagnostics.CodeAnalysis;
using brisaRia.Interfaces;

namespace brisaRia.VideoSources
{
    [ExcludeFromCodeCoverage]
    public class SeqParameterSet : ParameterSet, ISPS
    {
        public SeqParameterSet(byte[] bytes, string profileLevelId) : base(bytes)
        {
            this.ProfileLevelId = profileLevelId;
        }
        public string ProfileLevelId { get; private set; }
    }
}
