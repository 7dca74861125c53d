/*
 * Bit flags for SNMP versions; All combines them into 7.
 */
using System;

namespace RenviMex
{
    [Flags]
    public enum QualeliaSnmpProtocolVersions
    {
        None,
        V1 = 0b00000001,
        V2c = 0b00000010,
        V3 = 0b00000100,
        All = V1 | V2c | V3,
    }
}
