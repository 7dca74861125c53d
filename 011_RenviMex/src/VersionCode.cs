/*
 * Protocol version codes numbered 0, 1 and 3; no member has value 2.
 */
namespace RenviMex
{
    public enum VersionCode
    {
        V1 = 0,
        V2 = 1,
        V3 = 3
    }
}
