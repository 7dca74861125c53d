/*
 * Single-bit flags that combine with bitwise OR, so Key | Value gives 5.
 */
using System;

namespace qualelia.Capture.Encoders
{
    [Flags]
    public enum RegChangeNotifyFilter
    {
        Key = 1,
        Attribute = 2,
        Value = 4,
        Security = 8
    }
}
