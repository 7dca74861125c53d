namespace RenviMex
{
    /// <summary>
    /// Implicit values run from 0 to 11 (DateStr). Oid is fixed at 20 and EnumRegionBegin at 1000.
    /// </summary>
    public enum QualeliaSnmpValueType
    {
        Unknown,
        Bool,
        Int32,
        Uint32,
        // ReSharper disable once InconsistentNaming
        FloatTc,
        FloatStr,
        // ReSharper disable once InconsistentNaming
        DoubleTc,
        DoubleStr,
        String,
        DateTimeTc,
        DateTimeStr,
        DateStr,
        Oid = 20,

        EnumRegionBegin = 1000
    }
}
