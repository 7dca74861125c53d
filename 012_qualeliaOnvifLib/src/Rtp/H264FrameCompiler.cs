/*
 * Rebuilds one H.264 frame from RTP payloads keyed by sequence number, so packets may arrive out
 * of order or more than once. Add parses each payload into a NALUnit, records SPS, PPS, IDR and
 * lost-packet information, and adds the unit's output size to a running total.
 * GetLostPacketsAndFrameSize reports that total, plus room for out-of-band SPS/PPS on key frames,
 * so a buffer can be sized. WriteFrame then writes the units in sequence order and frees their
 * pooled buffers. Clear frees them without writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// Class responsible for compiling H.264 frame using NAL Units split across multiple RTP packets
    /// </summary>
    internal class H264FrameCompiler : BaseFrameCompiler
    {
        /// <summary>
        /// Compiler constructor
        /// </summary>
        /// <param name="spsLen">
        /// Length of Sequence Parameter Set NAL Unit
        /// </param>
        /// <param name="ppsLen">
        /// Length of Picture Parameter Set NAL Unit
        /// </param>
        public H264FrameCompiler(short spsLen, short ppsLen)
        {
            // The delimiter is added only for a non-zero length, so an absent parameter set adds
            // no bytes. With the 4-byte delimiter from NALUnitHelp, spsLen 25 gives 29, and spsLen
            // 0 stays 0.
            dictNalUnits = new Dictionary<long, NALUnit>();
            spsLength = spsLen;
            spsWithNalUnitDelimiterLength = spsLen;
            if (spsLen != 0)
                spsWithNalUnitDelimiterLength += NALUnitHelp.NalUnitDelimiterLength;
            ppsLength = ppsLen;
            ppsWithNalUnitDelimiterLength = ppsLength;
            if(ppsLen != 0)
                ppsWithNalUnitDelimiterLength += NALUnitHelp.NalUnitDelimiterLength;

            // These flags become true only when SPS or PPS arrives in-band through Add. While they
            // are false, key frames get the out-of-band copies.
            bPPSProvided = false;
            bSPSProvided = false;
            lastUnitReceived = false;
            bKeyFrame = false;
            bFinished = false;
            frameSizeWithoutHeader = 0;
            lostPacketsSeqNrList = new List<long>();
        }

        /// <summary>
        /// A packet that carries SPS or PPS does not set lastUnitReceived, even when its marker bit
        /// is set.
        /// </summary>
        internal override void Add(long sequenceNr, byte[] bytes, uint payloadOffset, bool bPadding, bool bMarker, BufferPool bufferPool)
        {
            // Unit size 0 makes NALUnit take its length from the rest of the packet minus padding.
            NALUnit nalunit = new NALUnit(bytes, payloadOffset, 0, bPadding, bufferPool);
            bool bGetNextNalUnit = false;
            if (nalunit.HasPictureParameterSet)
            {
                bPPSProvided = true;
                bGetNextNalUnit = true;
            }
            if (nalunit.HasSequenceParameterSet)
            {
                bSPSProvided = true;
                bGetNextNalUnit = true;
            }

            // The lock guards the dictionary, the lost list and the size total against concurrent
            // WriteFrame and Clear calls.
            lock (dictNalUnits)
            {
                // Packets may arrive in unexpected order
                if (!dictNalUnits.ContainsKey(sequenceNr))
                {
                    // Sequence numbers of one frame must fit into the 16-bit RTP sequence number space
                    if (dictNalUnits.Count > 0 &&
                        (sequenceNr > dictNalUnits.Keys.Min() + ushort.MaxValue || sequenceNr < dictNalUnits.Keys.Max() - ushort.MaxValue))
                    {
                        // Example: with a smallest key of 100, sequence number 65636 exceeds 100 +
                        // 65535, so the unit's buffer is freed and nothing is stored.
                        nalunit.Clear(bufferPool);
                        return;
                    }

                    // Find lost packets and add them to list
                    if (lostPacketsSeqNrList.Contains(sequenceNr))
                    {
                        // A late packet filling a recorded gap only leaves the list; no new gap
                        // scan is done.
                        lostPacketsSeqNrList.Remove(sequenceNr);  // packet was lost
                    }
                    else
                        if (dictNalUnits.Count > 0)
                        {
                            // Gaps are recorded on both sides of the stored range. With keys
                            // 10..12, packet 15 adds 13 and 14, and packet 7 adds 8 and 9.
                            long minSeqNr = dictNalUnits.Keys.Min();
                            for (long i = sequenceNr + 1; i < minSeqNr; i++)
                            {
                                lostPacketsSeqNrList.Add(i);
                            }

                            long maxSeqNr = dictNalUnits.Keys.Max();
                            for (long i = maxSeqNr + 1; i < sequenceNr; i++)
                            {
                                lostPacketsSeqNrList.Add(i);
                            }
                        }
                    dictNalUnits.Add(sequenceNr, nalunit);
                    frameSizeWithoutHeader += nalunit.GetSize();
                }
            }
            // This check runs even for a duplicate sequence number, because it sits outside the
            // lock.
            if (nalunit.IDR)
                bKeyFrame = true;

            if (bMarker && !bGetNextNalUnit)
            {
                lastUnitReceived = true;
            }
        }

        // Convert NALUnit objects to raw byte array
        internal override void WriteFrame(byte[] buffer, int dataOffset, byte[] sps, byte[] pps, BufferPool pool)
        {
            // buffer must hold the size from GetLostPacketsAndFrameSize past dataOffset. sps and
            // pps must hold at least spsLength and ppsLength bytes.
            int writeOffset = dataOffset;
            bool bSPSPPSDataProvided = false;

            lock (dictNalUnits)
            {
                // At least one unit must be stored, because Min and Max throw on an empty key set.
                // Missing numbers inside the range are skipped.
                long maxSeqNr = dictNalUnits.Keys.Max();
                long minSeqNr = dictNalUnits.Keys.Min();

                // Need to write NALUnits in correct sequence number order
                for (long seqNr = minSeqNr; seqNr <= maxSeqNr; seqNr++)
                {
                    NALUnit unit;
                    if (dictNalUnits.TryGetValue(seqNr, out unit))
                    {
                        // Only the first stored unit decides. If it is an IDR slice and SPS or PPS
                        // did not arrive in-band, each out-of-band set is written behind its own
                        // delimiter.
                        if (!bSPSPPSDataProvided)
                        {
                            if (unit.IDR)
                            {
                                if (!bSPSProvided)
                                {
                                    if (spsLength != 0)
                                    {
                                        Buffer.BlockCopy(NALUnitHelp.NalUnitDelimiter, 0, buffer, writeOffset, NALUnitHelp.NalUnitDelimiterLength);
                                        writeOffset += NALUnitHelp.NalUnitDelimiterLength;
                                        Buffer.BlockCopy(sps, 0, buffer, writeOffset, spsLength);
                                        writeOffset += spsLength;
                                    }
                                }
                                if (!bPPSProvided)
                                {
                                    if (ppsLength != 0)
                                    {
                                        Buffer.BlockCopy(NALUnitHelp.NalUnitDelimiter, 0, buffer, writeOffset, NALUnitHelp.NalUnitDelimiterLength);
                                        writeOffset += NALUnitHelp.NalUnitDelimiterLength;
                                        Buffer.BlockCopy(pps, 0, buffer, writeOffset, ppsLength);
                                        writeOffset += ppsLength;
                                    }
                                }
                            }

                            bSPSPPSDataProvided = true;
                        }

                        unit.WriteBytes(buffer, ref writeOffset);
                        // Every buffer is freed right after copying, and the dictionary is
                        // emptied, so a later Clear has nothing to free.
                        unit.Clear(pool);
                    }
                }
                dictNalUnits.Clear();
            }
        }

        // Return frame back to pool
        internal override void Clear(BufferPool pool)
        {
            lock (dictNalUnits)
            {
                foreach (NALUnit unit in dictNalUnits.Values)
                {
                    unit.Clear(pool);
                }
                dictNalUnits.Clear();
            }
        }

        internal override uint GetLostPacketsAndFrameSize(out int framesize)
        {
            // Key frame example: 1200 bytes of units, no in-band SPS or PPS, spsLen 25 and ppsLen
            // 4 give 1200 + 29 + 8 = 1237.
            framesize = frameSizeWithoutHeader;
            if(bKeyFrame)
            {
                if(!bSPSProvided)
                {
                    framesize += spsWithNalUnitDelimiterLength;
                }

                if (!bPPSProvided)
                {
                    framesize += ppsWithNalUnitDelimiterLength;
                }
            }
            return (uint)lostPacketsSeqNrList.Count;
        }

        internal override int Width
        {
            // No dimensions are parsed for H.264, so both properties return 0.
            get { return 0; }
        }

        internal override int Height
        {
            get { return 0; }
        }

        bool bPPSProvided;
        bool bSPSProvided;

        Dictionary<long, NALUnit> dictNalUnits;

        short spsLength; // Length of SPS NAL, no NAL Unit Deliminter included
        short ppsLength; // Length of PPS NAL, no NAL Unit Deliminter included
        int spsWithNalUnitDelimiterLength; // Length of SPS NAL with NAL Unit Deliminter length added
        int ppsWithNalUnitDelimiterLength; // Length of PPS NAL with NAL Unit Deliminter length added
        /// <summary>
        /// Sum of NALUnit.GetSize over the stored units. It includes delimiters but not out-of-band
        /// SPS/PPS.
        /// </summary>
        int frameSizeWithoutHeader;

        List<long> lostPacketsSeqNrList;
    }
}
