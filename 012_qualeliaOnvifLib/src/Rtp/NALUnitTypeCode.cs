namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// NAL unit type (the low 5 bits of the NAL header) as defined in http://tools.ietf.org/html/rfc3984 section 5.2.
    /// </summary>
    internal enum NALUnitTypeCode
    {
        Unspecified = 0,
        CodedSliceNonIDR = 1,
        CodedSliceIDR = 5,
        SequenceParameterSet = 7,
        PictureParameterSet = 8,
        SingleTimeAggregationPacketA = 24,
        FragmentationUnitA = 28,
        FragmentationUnitB = 29,
    }

    /// <summary>
    /// Packet kind of a NAL unit in an RTP payload: single NAL unit, aggregation or fragmentation packet.
    /// </summary>
    internal enum NALUnitCategory
    {
        Reserved,
        Single,
        Aggregate,
        Fragmentation,
    }
}
