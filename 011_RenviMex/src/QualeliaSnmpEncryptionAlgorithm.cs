/*
 * Selects SNMPv3 privacy: none, DES or AES-128, mapped in ConfigV3.
 */
namespace RenviMex
{
    public enum QualeliaSnmpEncryptionAlgorithm
    {
        None,
        Des,
        Aes128
    }
}
