/*
 * Assembles one MPEG-4 Visual frame by copying each RTP payload unchanged into a pooled buffer
 * keyed by sequence number. Add also flags a key frame when a payload starts with the visual
 * object sequence start code. From the first payload that begins with a start-code prefix, it
 * builds an MP4Config that supplies Width and Height. GetLostPacketsAndFrameSize reports the
 * payload byte total and the count of unfilled gaps. WriteFrame concatenates the payloads in
 * sequence order and frees them; Clear frees them unwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// Class responsible for compiling MPEG-4 frame using access units split across multiple RTP packets
    /// </summary>
    internal class Mpeg4FrameCompiler : BaseFrameCompiler
    {
        /// <summary>
        /// Compiler constructor
        /// </summary>
        /// <param name="withLogging">
        /// Enables extended logging
        /// </param>
        public Mpeg4FrameCompiler(bool withLogging)
        {
            // Stored segments come from the pool and stay owned here until WriteFrame or Clear
            // frees them.
            dictAccessUnits = new Dictionary<long, ArraySegment<byte>>();
            lastUnitReceived = false;
            bKeyFrame = false;
            bFinished = false;
            frameSizeAllAccessUnits = 0;
            lostPacketsSeqNrList = new List<long>();
            extendedLogging = withLogging;
        }

        internal override void Add(long sequenceNr, byte[] bytes, uint payloadOffset, bool bPadding, bool bMarker, BufferPool bufferPool)
        {
            // Check if VOP (Video Object Plane) and if it is keyframe

            if (payloadOffset + 4 <= bytes.Length && bytes[payloadOffset] == 0 && bytes[payloadOffset + 1] == 0 && bytes[payloadOffset + 2] == 0x01)
            {
                // Only the visual object sequence start code marks a key frame; other start codes
                // after the prefix do not.
                if (bytes[payloadOffset + 3] == (int)VisualBitStreamStartCode.visual_object_sequence_start_code)
                {
                    bKeyFrame = true;
                }

                // The configuration is parsed once, from the first payload with a start-code
                // prefix of any kind, and is kept afterwards.
                if (mp4cfg == null)
                {
                    mp4cfg = new Rtsp.MP4Config(bytes, (int)payloadOffset);
                }
            }

            // Maintain a list of missing packets
            int payloadSize = bytes.Length - (int)payloadOffset;
            if (payloadSize <= 0)
                return;

            // The copy happens before the duplicate and range checks, so a rejected packet's
            // segment is freed again under the lock. An empty payload returns earlier and is not
            // tracked for gaps.
            ArraySegment<byte> bsSegmentItem = bufferPool.Allocate(payloadSize);
            Buffer.BlockCopy(bytes, (int)payloadOffset, bsSegmentItem.Array, bsSegmentItem.Offset, bsSegmentItem.Count);

            lock (dictAccessUnits)
            {
                // Duplicate packet
                if (dictAccessUnits.ContainsKey(sequenceNr))
                {
                    bufferPool.Free(bsSegmentItem);
                    return;
                }

                // Sequence numbers of one frame must fit into the 16-bit RTP sequence number space
                if (dictAccessUnits.Count > 0 &&
                    (sequenceNr > dictAccessUnits.Keys.Min() + ushort.MaxValue || sequenceNr < dictAccessUnits.Keys.Max() - ushort.MaxValue))
                {
                    // Example: with keys 65600..65610, sequence number 60 is below 65610 - 65535 =
                    // 75, so it is dropped.
                    bufferPool.Free(bsSegmentItem);
                    return;
                }

                // Find lost packets and add them to list
                if (lostPacketsSeqNrList.Contains(sequenceNr))
                {
                    // A late packet filling a recorded gap only leaves the list; the gap scan is
                    // skipped.
                    lostPacketsSeqNrList.Remove(sequenceNr);  // packet was lost
                }
                else if (dictAccessUnits.Count > 0)
                {
                    // Example: with keys 20 and 21, packet 25 records 22, 23 and 24 as lost. If
                    // packet 18 arrived instead, it would record 19.
                    long minSeqNr = dictAccessUnits.Keys.Min();
                    for (long i = sequenceNr + 1; i < minSeqNr; i++)
                        lostPacketsSeqNrList.Add(i);

                    long maxSeqNr = dictAccessUnits.Keys.Max();
                    for (long i = maxSeqNr + 1; i < sequenceNr; i++)
                        lostPacketsSeqNrList.Add(i);
                }
                dictAccessUnits.Add(sequenceNr, bsSegmentItem);
                // No delimiter bytes are added, so this total equals what WriteFrame copies.
                frameSizeAllAccessUnits += payloadSize;
            }
        }

        // Convert access units to raw byte array
        internal override void WriteFrame(byte[] buffer, int dataOffset, byte[] sps, byte[] pps, BufferPool pool)
        {
            // sps and pps are not used here. At least one segment must be stored, because Min and
            // Max throw on an empty key set.
            int iOffset = dataOffset;

            lock (dictAccessUnits)
            {
                long minSeqNr = dictAccessUnits.Keys.Min();
                long maxSeqNr = dictAccessUnits.Keys.Max();

                // Need to write accessunits in correct sequence number order
                for (long seqNr = minSeqNr; seqNr <= maxSeqNr; seqNr++)
                {
                    ArraySegment<byte> segment;
                    // A missing number is skipped, so its bytes are simply absent from the output.
                    if (dictAccessUnits.TryGetValue(seqNr, out segment))
                    {
                        Buffer.BlockCopy(segment.Array, segment.Offset, buffer, iOffset, segment.Count);
                        iOffset += segment.Count;
                        pool.Free(segment);
                    }
                }
                dictAccessUnits.Clear();
            }
        }

        // Return frame back to pool
        internal override void Clear(BufferPool pool)
        {
            lock (dictAccessUnits)
            {
                // The lost list, the byte total and mp4cfg are kept.
                if (dictAccessUnits.Count > 0)
                {
                    foreach (ArraySegment<byte> segment in dictAccessUnits.Values)
                    {
                        pool.Free(segment);
                    }
                }
                dictAccessUnits.Clear();
            }
        }

        internal override uint GetLostPacketsAndFrameSize(out int framesize)
        {
            framesize = frameSizeAllAccessUnits;
            return (uint)lostPacketsSeqNrList.Count;
        }

        internal override int Width
        {
            get 
            {
                // The value is 0 until a payload starting with a start-code prefix has been seen.
                if (mp4cfg != null)
                    return mp4cfg.Width;
                return 0;
            }
        }

        internal override int Height
        {
            get 
            {
                if (mp4cfg != null)
                    return mp4cfg.Height;
                return 0;
            }
        }

        bool extendedLogging;
        Dictionary<long, ArraySegment<byte>> dictAccessUnits;
        qualelia.OnvifLib.Rtsp.MP4Config mp4cfg;

        int frameSizeAllAccessUnits;

        List<long> lostPacketsSeqNrList;

        /// <summary>
        /// These are values of the byte that follows 00 00 01. Paired members mark the first and
        /// last value of a range. Only visual_object_sequence_start_code is read here.
        /// </summary>
        enum VisualBitStreamStartCode : int
        {
            video_object_start_code00 = 0x00,   // 00 through 1F
            video_object_start_code1F = 0x1F,   // <-
            video_object_layer_start_code20 = 0x20,   // 20 through 2F
            video_object_layer_start_code2F = 0x2F,   // <-
            reserved30 = 0x30,   // 30 and 31
            reservedAF = 0xAF,   // <-
            visual_object_sequence_start_code = 0xB0,
            visual_object_sequence_end_code = 0xB1,
            user_data_start_code = 0xB2,
            group_of_vop_start_code = 0xB3,
            video_session_error_code = 0xB4,
            visual_object_start_code = 0xB5,
            vop_start_code = 0xB6,
            reservedB7 = 0xB7,  // B7 and B8
            reservedB9 = 0xB9,  // <-
            fba_object_start_code = 0xBA,
            fba_object_plane_start_code = 0xBB,
            mesh_object_start_code = 0xBC,
            mesh_object_plane_start_code = 0xBD,
            still_texture_object_start_code = 0xBE,
            texture_spatial_layer_start_code = 0xBF,
            texture_snr_layer_start_code = 0xC0,
            texture_tile_start_code = 0xC1,
            texture_shape_layer_start_code = 0xC2,
            stuffing_start_code = 0xC3,
            reservedC4 = 0xC4,  // C4 and C5
            reservedC5 = 0xC5,  // <-
            systemStartCodeC6 = 0xC6,  // C6 through FF
            systemStartCodeFF = 0xFF,   // <-
        };
    }
}
