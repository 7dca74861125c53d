/*
 * Selects the SNMPv3 authentication hash ConfigV3 turns into a provider.
 */
namespace RenviMex
{
    public enum QualeliaSnmpAuthenticationAlgorithm
    {
        Md5,
        Sha
    }
}
