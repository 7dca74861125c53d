/*
 * Unicast or multicast delivery; SETUP replies here always state unicast.
 */
namespace brisaRia.Enums
{
    public enum RtpTransmissionType
    {
        Unicast,
        Multicast
    }
}
