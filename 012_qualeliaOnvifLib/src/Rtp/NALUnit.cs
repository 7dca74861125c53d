using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// Annex B start code written before each NAL unit when frames are rebuilt.
    /// </summary>
    internal class NALUnitHelp
    {
        public static int NalUnitDelimiterLength
        {
            get { return nalUnitDelimiterLength; }
        }
        private static int nalUnitDelimiterLength;

        // Simpler is to use 4 bytes, but 3 byte delimiter is used, too
        static byte[] NalUnitDelimiterShort = { 0x00, 0x00, 0x01 };
        static byte[] NalUnitDelimiterLong = { 0x00, 0x00, 0x00, 0x01 };
        public static byte[] NalUnitDelimiter;
        static NALUnitHelp()
        {
            // The 4-byte form is fixed at type load. Every size computation reads
            // NalUnitDelimiterLength, so sizes and writes stay consistent if this changes.
            NalUnitDelimiter = NalUnitDelimiterLong;
            nalUnitDelimiterLength = NalUnitDelimiter.Length;
        }
    }

    /// <summary>
    /// NAL Unit data representation as defined in http://tools.ietf.org/html/rfc3984
    /// </summary>
    internal class NALUnit
    {
        /// <summary>
        /// NALUnit constructor
        /// </summary>
        /// <param name="bytes">
        /// Byte array containing entire RTP packet
        /// </param>
        /// <param name="nalUnitOffset">
        /// Byte offset into bytes where NALUnit data starts
        /// </param>
        /// <param name="unitSize">
        /// If preceded by the size of NALUnit (false for Fragmentation and SingleTimeAggregationPacketA sets)
        /// this value should be set to the real NALUnit size
        /// </param>
        /// <param name="padding">
        /// padding switch as defined inRFC3984
        /// </param>
        /// <param name="bufferPool">
        /// Buffer pool which will be used to store the NALUnit data
        /// </param>
        public NALUnit(byte[] bytes, uint nalUnitOffset, int unitSize, bool padding, BufferPool bufferPool)
        {
            // Parse NAL Unit type byte
            byte type_byte = bytes[nalUnitOffset];
            // NAL header layout: F(1) NRI(2) Type(5). For example, 0x65 gives NRI 3 and type 5.
            nri = (byte)((type_byte >> 5) & 0x03);
            type = (NALUnitTypeCode)(type_byte & 0x1F);

            newType = NALUnitTypeCode.Unspecified;
            nal_category = NALUnitCategory.Reserved;

            int paddingBytesCount = 0;
            // With the RTP padding bit set, the last byte of the packet is the padding count. It
            // is excluded from the copied data.
            if (padding)
                paddingBytesCount = bytes[bytes.Length - 1];


            if (type >= NALUnitTypeCode.FragmentationUnitA)
            {
                // Types above FU-B are not handled. The unit stays Reserved with no buffer, so it
                // contributes and writes nothing.
                if (type > NALUnitTypeCode.FragmentationUnitB)
                    return;

                // FRAGMENTATION UNIT (A or B)      ------------------------------
                //  0                   1
                //  0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5
                // +-+-+-+-+-+-+-+-+
                // | FU indicator  |   one byte
                // +-+-+-+-+-+-+-+-+
                //
                // Additional fields of FUA
                // +-+-+-+-+-+-+-+-+
                // |0|1|2|3|4|5|6|7|
                // +-+-+-+-+-+-+-+-+
                // |S|E|R|  Type   |
                // +-+-+-+-+-+-+-+-+
                //
                //  FU header byte value in case of FUA (31.07.2014)
                //  S bit = 1, E bit = 0, R bit = 0 - data offset + 2 bytes
                //  S bit = 0, E bit = 0, R bit = 0 - data offset + 2 bytes // invalid value case
                //  S bit = 0, E bit = 1, R bit = 0 - data offset + 2 bytes
                //  S bit = 0, E bit = 0, R bit = 1 - data offset + 2 bytes // invalid value case
                //

                nal_category = NALUnitCategory.Fragmentation;

                if (nalUnitOffset + 1 >= bytes.Length)
                    return;

                byte fu_type = bytes[nalUnitOffset + 1];

                // Only the starting fragment gets a delimiter and a rebuilt NAL header on output.
                // Later fragments are raw continuation bytes.
                if (((fu_type >> 7) & 0x01) == 0x01)
                {
                    // FU header S field is set
                    first_unit = true;
                }
                // The real NAL type travels in the FU header. It is kept so IDR detection works
                // for fragmented slices.
                newType = (NALUnitTypeCode)(fu_type & 0x1F);

                // Skips the FU indicator and FU header. FU-B also carries a 16-bit decoding order
                // number, hence 2 more bytes.
                uint bytesOffset = nalUnitOffset + 2;
                if (type == NALUnitTypeCode.FragmentationUnitB) // Offset extension is added only in case of FUB.
                {
                    bytesOffset += 2;
                }

                int unitSize2 = (int)bytes.Length - (int)bytesOffset - paddingBytesCount;
                if (unitSize2 <= 0)
                    return;

                bufferItem = bufferPool.Allocate(unitSize2);
                Buffer.BlockCopy(bytes, (int)bytesOffset, bufferItem.Array, bufferItem.Offset, unitSize2);

            }
            else if (type >= NALUnitTypeCode.SingleTimeAggregationPacketA)
            {
                nal_category = NALUnitCategory.Aggregate;
                aggregated_units = new List<NALUnit>();
                if (type == NALUnitTypeCode.SingleTimeAggregationPacketA)
                {
                    // Single-time aggregation packet (RFC 3984 5.7.1)

                    // Parse aggregated NALUnits

                    uint readSoFar = 1; //count type_byte which was read earlier

                    // Each aggregated unit is preceded by a 16-bit big-endian size. The loop stops
                    // when fewer than 2 bytes remain before the padding.
                    while (nalUnitOffset + readSoFar + 2 <= (bytes.Length) - paddingBytesCount)
                    {
                        int ls = Utilities.ConvertBytesToUInt16(bytes, nalUnitOffset + readSoFar);
                        // A zero size can only be trailing zero bytes, so parsing stops there.
                        if (ls == 0)
                        {
                            // padding bytes - all with 0
                            break;
                        }
                        readSoFar += 2;

                        // A declared size that runs past the packet stops parsing. Units already
                        // parsed are kept.
                        if (bytes.Length < nalUnitOffset + readSoFar + ls)
                            return;  // invalid RTP packet values - some data are missing

                        // The explicit size is passed so the child copies only its own bytes
                        // rather than the rest of the packet.
                        NALUnit nal = new NALUnit(bytes, (uint)(nalUnitOffset + readSoFar), ls, false, bufferPool);
                        aggregated_units.Add(nal);
                        readSoFar += (uint)ls;
                    }
                }
                else
                {
                    System.Diagnostics.Debug.Assert(false);
                    qualelia.Logging.qualeliaLogger.DebugFormat("NAL aggregation type {0} is not supported", type);
                }
            }
            else if (type >= NALUnitTypeCode.CodedSliceNonIDR)
            {
                // Single NAL Unit Packet

                nal_category = NALUnitCategory.Single;

                // A unitSize of 0 means "to the end of the packet minus padding". Aggregated
                // children always pass their real size.
                if (unitSize == 0)
                    unitSize = (int)bytes.Length - (int)nalUnitOffset - paddingBytesCount;

                if (unitSize <= 0)
                    return;
                bufferItem = bufferPool.Allocate(unitSize);

                Buffer.BlockCopy(bytes, (int)nalUnitOffset, bufferItem.Array, bufferItem.Offset, bufferItem.Count);

            }
        }

        // Calculate how much space buffer will be needed
        public int GetSize()
        {
            int size = 0;
            if (nal_category == NALUnitCategory.Single)
            {
                size += NALUnitHelp.NalUnitDelimiterLength;
            }
            else if (nal_category == NALUnitCategory.Aggregate)
            {
                // An aggregate has no buffer of its own, so bufferItem.Count is 0 and only the
                // children's sizes count.
                foreach (NALUnit u in aggregated_units)
                {
                    size += u.GetSize();
                }
            }
            else if (nal_category == NALUnitCategory.Fragmentation && first_unit)
            {
                size += NALUnitHelp.NalUnitDelimiterLength;
                // Accounts for the NAL header byte that WriteBytes rebuilds from NRI and the FU
                // type.
                size += 1; // NAL type byte
            }
            size += bufferItem.Count;
            return size;
        }

        public void WriteBytes(byte[] outputBuffer, ref int outputBufferOffset)
        {
            if (nal_category == NALUnitCategory.Single)
            {
                Buffer.BlockCopy(NALUnitHelp.NalUnitDelimiter, 0, outputBuffer, outputBufferOffset, NALUnitHelp.NalUnitDelimiterLength);
                outputBufferOffset += NALUnitHelp.NalUnitDelimiterLength;
            }
            else if (nal_category == NALUnitCategory.Aggregate)
            {
                foreach (NALUnit u in aggregated_units)
                {
                    u.WriteBytes(outputBuffer, ref outputBufferOffset);
                }
            }
            else if (nal_category == NALUnitCategory.Fragmentation && first_unit)
            {
                Buffer.BlockCopy(NALUnitHelp.NalUnitDelimiter, 0, outputBuffer, outputBufferOffset, NALUnitHelp.NalUnitDelimiterLength);
                outputBufferOffset += NALUnitHelp.NalUnitDelimiterLength;
                // Rebuilds the original NAL header from the indicator's NRI and the FU header
                // type. The F bit is left 0.
                outputBuffer[outputBufferOffset] = (byte)((nri << 5) | (byte)newType);
                outputBufferOffset++;
            }
            // Units whose parsing stopped early have no buffer and write only their prefix, if
            // any.
            if (bufferItem.Array != null)
            {
                Buffer.BlockCopy(bufferItem.Array, bufferItem.Offset, outputBuffer, outputBufferOffset, bufferItem.Count);
                outputBufferOffset += bufferItem.Count;
            }
        }

        // Free underlying resources
        public void Clear(BufferPool pool)
        {
            // Children own their pooled buffers, so they are freed before the list is emptied.
            if (aggregated_units != null)
            {
                foreach (NALUnit u in aggregated_units)
                    u.Clear(pool);
                aggregated_units.Clear();
            }

            if (bufferItem.Array != null)
            {
                pool.Free(bufferItem);
            }
        }

        public bool HasPictureParameterSet
        {
            get
            {
                if (type == NALUnitTypeCode.PictureParameterSet)
                    return true;
                else if (aggregated_units != null)
                {
                    foreach (NALUnit u in aggregated_units)
                    {
                        if (u.HasPictureParameterSet)
                            return true;
                    }
                }
                return false;
            }
        }
        public bool HasSequenceParameterSet
        {
            get
            {
                if (type == NALUnitTypeCode.SequenceParameterSet)
                    return true;
                else if (aggregated_units != null)
                {
                    foreach (NALUnit u in aggregated_units)
                    {
                        if (u.HasSequenceParameterSet)
                            return true;
                    }
                }
                return false;
            }
        }
        public bool IDR
        {
            get
            {
                if (type == NALUnitTypeCode.CodedSliceIDR)
                {
                    return true;
                }
                else if (newType == NALUnitTypeCode.CodedSliceIDR)
                {
                    return true;
                }
                else if (aggregated_units != null)
                {
                    foreach (NALUnit u in aggregated_units)
                    {
                        if (u.IDR)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        ArraySegment<byte> bufferItem;
        byte nri;
        NALUnitTypeCode type;
        NALUnitTypeCode newType;
        NALUnitCategory nal_category;
        bool first_unit;

        List<NALUnit> aggregated_units;
    }
}
