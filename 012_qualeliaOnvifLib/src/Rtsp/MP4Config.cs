/*
 * Extracts the picture width and height from an MPEG-4 Visual configuration, given either as a hex
 * string or as a byte array with a header offset. MP4Ctor scans the stream in 24-bit steps for the
 * value 1 and dispatches on the 8-bit code that follows. The Read* helpers consume the fields of
 * each header and advance a shared bitsRead counter by ref, which MP4Ctor uses for byte alignment
 * and to know when the stated length is used up. Only ReadVideoObjectLayer stores anything: the
 * width and height of a rectangular layer, exposed through Width and Height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace qualelia.OnvifLib.Rtsp
{
    internal class MP4Config : Sdes.IMediaDescription
    {
        /// <summary>
        /// These stay 0 unless a rectangular video object layer header is reached before parsing
        /// stops.
        /// </summary>
        private Int32 video_object_layer_width = 0;
        private Int32 video_object_layer_height = 0;

        /// <summary>
        /// The length given to MP4Ctor is the number of bytes actually decoded from the hex string,
        /// which excludes any pair that failed to parse.
        /// </summary>
        public MP4Config(String value)
        {
            Byte[] bytes = this.ConvertStringToByteArray(value);
            BitStreamReader bsr = new BitStreamReader(bytes);
            this.MP4Ctor(bsr, bytes.Length);
        }

        public MP4Config(Byte[] bytes, int offset)
        {
            BitStreamReader bsr = new BitStreamReader(bytes);
            bsr.SkipBits(8 * offset); // skip RFC 3016 header
            
            // Counts only the bytes after the skipped header. For example, a 100-byte array with
            // offset 4 gives 96, which the cap below lowers to 80.
            Int32 length = bytes.Length - offset;

            // Real length is up to the 80 bytes, and the rest is composed by 0
            if (length > 80)
                length = 80;


            this.MP4Ctor(bsr, length);
        }

        /// <summary>
        /// bitsRead is kept alongside the reader rather than read from it, so every helper must add
        /// exactly the bits it consumes; otherwise the padding and the loop end both drift. The
        /// do-while reads at least one 24-bit word even when length is 0.
        /// </summary>
        private void MP4Ctor(BitStreamReader bsr, Int32 length)
        {
            // Any exception raised while reading is logged and not rethrown, so construction still
            // succeeds and Width and Height keep whatever was read before the failure.
            try
            {
                // The length is in bytes, while the number of bits read is in bits
                Int32 bitLength = length * 8;
                Int32 bitsRead = 0;
                do
                {
                    // A 24-bit word other than 1 is consumed whole, and scanning continues from
                    // the next aligned position.
                    Int32 val = bsr.GetBits(24);//Least significant bits are returned
                    bitsRead += 24;
                    if (val == 1)
                    {
                        Int32 vos = bsr.GetBits(8);
                        bitsRead += 8;

                        // Code ranges checked in order: 0x00–0x1F need no reading, 0x20–0x2F start
                        // a video object layer, and 0x30–0x3F are skipped.
                        if (vos >= 0 && vos <= 0x1F)
                        {
                            // Visual Object Sequence Start (the length should be 8 bytes long)
                        }
                        else if (vos >= 0x20 && vos <= 0x2F)
                        {
                            // Video Object Layer Start
                            this.ReadVideoObjectLayer(bsr, ref bitsRead);
                        }
                        else if (vos >= 0x30 && vos <= 0x3F)
                        {
                            // Reserved
                        }
                        else
                        {
                            // Codes 0xB6–0xC5, and any code not listed, consume nothing beyond the
                            // code byte.
                            switch (vos)
                            {
                                case 0xB6:
                                case 0xB7:
                                case 0xB8:
                                case 0xB9:
                                case 0xBA:
                                case 0xBB:
                                case 0xBC:
                                case 0xBD:
                                case 0xBE:
                                case 0xBF:
                                case 0xC0:
                                case 0xC1:
                                case 0xC2:
                                case 0xC3:
                                case 0xC4:
                                case 0xC5:
                                    break;

                                case 0xB2: // user data
                                    this.ReadUserData(bsr, ref bitsRead);
                                    break;

                                case 0xB5: // Visual Object Header
                                    this.ReadVisualObject(bsr, ref bitsRead);
                                    break;

                                case 0xB0: // Group of Video Object Planes Start (the length should be 8 bytes long)
                                    bsr.GetBits(8);
                                    bitsRead += 8;
                                    break;

                            // End of the video object sequence
                                case 0xB1:
                                    // Forces the loop to end. Because bitLength is a multiple of
                                    // 8, the padding step that follows reads nothing.
                                    bitsRead = bitLength;
                                    break;
                            }
                        }
                    }
              

                    // Aligns to the next byte boundary. For example, bitsRead 45 gives pad 3 and
                    // ends at 48. When already aligned, pad is 8 and nothing is read.
                    Int32 pad = 8 - (bitsRead % 8);
                    if (pad < 8)
                    {
                        bsr.GetBits(pad);
                        bitsRead += pad;
                    }

                } while (bitsRead < bitLength);
            }
            catch (Exception ex)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("Exception during parsing bitstream config for mp4: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Skips one byte at a time until NextBits(24) reports 1, leaving that prefix for the main
        /// loop's GetBits(24).
        /// </summary>
        private void ReadUserData(BitStreamReader bsr, ref Int32 bitsRead)
        {
            while ((bsr.NextBits(24) != 1))
            {
                bsr.GetBits(8);
                bitsRead += 8;
            }
        }

        /// <summary>
        /// Reads the optional 4-bit and 3-bit identifier fields, then a 4-bit type. Only types 1
        /// and 2 are followed by the video signal type fields.
        /// </summary>
        private void ReadVisualObject(BitStreamReader bsr, ref Int32 bitsRead)
        {
            Int32 is_visual_object_identifier = bsr.GetBits(1);
            bitsRead += 1;
            if (is_visual_object_identifier == 1)
            {
                bsr.GetBits(4);
                bsr.GetBits(3);
                bitsRead += 7;
            }
            Int32 visual_object_type = bsr.GetBits(4);
            bitsRead += 4;
            if (visual_object_type == 1 || visual_object_type == 2)
            {
                this.ReadVideoSignalType(bsr, ref bitsRead);
            }
        }

        /// <summary>
        /// Consumes 1 flag bit and, when it is set, 3 + 1 + 1 more bits, plus 24 bits when the
        /// colour description flag is set. Everything read is discarded.
        /// </summary>
        private void ReadVideoSignalType(BitStreamReader bsr, ref Int32 bitsRead)
        {
            Int32 video_signal_type = bsr.GetBits(1);
            bitsRead += 1;
            if (video_signal_type == 1)
            {
                bsr.GetBits(3);
                bsr.GetBits(1);
                Int32 colour_description = bsr.GetBits(1);
                bitsRead += 5;
                if (colour_description == 1)
                {
                    bsr.GetBits(8);
                    bsr.GetBits(8);
                    bsr.GetBits(8);
                    bitsRead += 24;
                }
            }
        }

        #region IMediaDescription Members

        public Int32 Width
        {
            get { return this.video_object_layer_width; }
        }

        public Int32 Height
        {
            get { return this.video_object_layer_height; }
        }

        #endregion

        /// <summary>
        /// Walks the video object layer header field by field, discarding almost everything, to
        /// reach the 13-bit width and height of a rectangular layer. The reads after the size keep
        /// the reader and bitsRead consistent for the main loop. Field presence depends on
        /// video_object_layer_verid and on the shape value read below.
        /// </summary>
        private void ReadVideoObjectLayer(BitStreamReader bsr, ref Int32 bitsRead)
        {
            Int32 random_accessible_vol = bsr.GetBits(1);
            Int32 video_object_type_indication = bsr.GetBits(8);

            Int32 is_object_layer_identifier = bsr.GetBits(1);//Read & zero few bits
            // Counts the three fields just read: 1 + 8 + 1 = 10 bits.
            bitsRead += 10;

            Int32 video_object_layer_verid = 0;
            if (is_object_layer_identifier == 1)
            {
                video_object_layer_verid = bsr.GetBits(4);
                bsr.GetBits(3);
                bitsRead += 7;
            }


            Int32 aspect_ratio_info = bsr.GetBits(4);
            bitsRead += 4;
            // Value 0x0F is followed by two 8-bit ratio values.
            if (aspect_ratio_info == 0x0F)//EXTENDED_PAR)
            {
                bsr.GetBits(8);
                bsr.GetBits(8);
                bitsRead += 16;
            }

            Int32 vol_control_parameters = bsr.GetBits(1);
            bitsRead += 1;

            if (vol_control_parameters == 1)
            {
                bsr.GetBits(2); // chroma format
                bsr.GetBits(1); // low_delay
                Int32 vbv_parameters = bsr.GetBits(1); // vbv_parameters
                bitsRead += 4;

                if (vbv_parameters == 1)
                {
                    bsr.GetBits(15);//Unknown
                    bsr.SkipBits(1);
                    bsr.GetBits(15);
                    bsr.SkipBits(1);
                    bsr.GetBits(15);
                    bsr.SkipBits(1);
                    bsr.GetBits(3);
                    bsr.GetBits(11);
                    bsr.SkipBits(1);
                    bsr.GetBits(15);
                    bsr.SkipBits(1);
                    // Counts the reads above: 15+1+15+1+15+1+3+11+1+15+1 = 79 bits.
                    bitsRead += 79;
                }
            }

            Int32 video_object_layer_shape = bsr.GetBits(2);
            bitsRead += 2;

            // Shape 2 adds 4 bits here only when video_object_layer_verid is not 1.
            if ((video_object_layer_shape == 0x02) && (video_object_layer_verid != 1))
            {
                bsr.GetBits(4);
                bitsRead += 4;
            }
            bsr.SkipBits(1);

            Int32 vop_time_increment_resolution = bsr.GetBits(16);

            bsr.SkipBits(1);

            Int32 fixed_vop_rate = bsr.GetBits(1);
            // Counts the marker, the 16-bit resolution, the second marker and the fixed-rate flag:
            // 1 + 16 + 1 + 1 = 19.
            bitsRead += 19;

            if (fixed_vop_rate == 1)
            {
                // Finds the smallest n of at least 1 with 2^n not below the resolution. For
                // example, 30000 gives 15 because 2^14 = 16384 is too small and 2^15 = 32768 is
                // enough; a resolution of 1 or 0 gives 1.
                Int32 increment_bits = 1;
                while ((1 << increment_bits) < vop_time_increment_resolution)
                    increment_bits++;
                bsr.GetBits(increment_bits); // fixed_vop_time_increment
                bitsRead += increment_bits;
            }

            if (video_object_layer_shape != 0x02)//BINARY_ONLY
            {
                if (video_object_layer_shape == 0x00)//RECTANGULAR
                {
                    // Width and height are each 13 bits and are framed by three marker bits,
                    // giving 1 + 13 + 1 + 13 + 1 = 29.
                    bsr.SkipBits(1);
                    this.video_object_layer_width = bsr.GetBits(13);
                    bsr.SkipBits(1);
                    this.video_object_layer_height = bsr.GetBits(13);
                    bsr.SkipBits(1);
                    bitsRead += 29;
                }

                bsr.GetBits(1); // interlaced
                bsr.GetBits(1); // obmc_disable
                bitsRead += 2;

                // sprite_enable is 1 bit wide when video_object_layer_verid is 1 and 2 bits
                // otherwise.
                Int32 bitLength = (video_object_layer_verid == 1) ? 1 : 2;

                Int32 sprite_enable = bsr.GetBits(bitLength);
                bitsRead += bitLength;

                // Value 1 reads four 13-bit values, each followed by a marker bit (56 bits),
                // before the 9 common bits. Value 2 reads only the common 9 bits.
                if (sprite_enable == 0x01 || sprite_enable == 0x02)//SPRITE_STATIC
                {
                    if (sprite_enable != 0x02)//SPRITE_GMC // no_of_sprite_warping_points
                    {
                        bsr.GetBits(13);
                        bsr.SkipBits(1);
                        bsr.GetBits(13);
                        bsr.SkipBits(1);
                        bsr.GetBits(13);
                        bsr.SkipBits(1);
                        bsr.GetBits(13);
                        bsr.SkipBits(1);
                        bitsRead += 56;
                    }
                    bsr.GetBits(6); //sprite_brightness_change;
                    bsr.GetBits(2);
                    bsr.GetBits(1);
                    bitsRead += 9;
                    if (sprite_enable != 0x02)//SPRITE_GMC //low_latency_sprite_enable
                    {
                        bsr.GetBits(1);
                        bitsRead += 1;
                    }
                }

                // This 1-bit field is present only for a non-rectangular shape with
                // video_object_layer_verid other than 1.
                if (video_object_layer_verid != 1 && video_object_layer_shape != 0x00)//video_object_layer_verid & !RECTANGULAR
                {
                    bsr.GetBits(1);//sadct_disable;
                    bitsRead += 1;
                }

                // When set, two 4-bit fields follow.
                Int32 not_8_bit = bsr.GetBits(1);
                bitsRead += 1;
                if (not_8_bit == 1)
                {
                    bsr.GetBits(4);
                    bsr.GetBits(4);
                    bitsRead += 8;
                }
                // Shape 3 adds three 1-bit fields.
                if (video_object_layer_shape == 0x03)
                {
                    bsr.GetBits(1);
                    bsr.GetBits(1);
                    bsr.GetBits(1);
                    bitsRead += 3;
                }
                Int32 quant_precision = bsr.GetBits(1);
                bitsRead += 1;
                if (quant_precision == 1)
                {
                    Int32 load_intra_quant_mat = bsr.GetBits(1);
                    bitsRead += 1;
                    Int32 load_nonintra_quant_mat = bsr.GetBits(1);
                    bitsRead += 1;
                }
                if (video_object_layer_verid != 1)
                {
                    bsr.GetBits(1); //quarter_sample
                    bitsRead += 1;

                }
                Int32 complexity_estimation_disable = bsr.GetBits(1);
                bitsRead += 1;
                Int32 resync_marker_disable = bsr.GetBits(1);
                Int32 data_partitioned = bsr.GetBits(1);
                bitsRead += 2;
                if (data_partitioned == 1)
                {
                    bsr.GetBits(1); //reversible_vlc
                    bitsRead += 1;
                }

                if (video_object_layer_verid != 1)
                {
                    Int32 newpred_enable = bsr.GetBits(1);
                    bitsRead += 1;
                    if (newpred_enable == 1)
                    {
                        Int32 requested_upstream_message_type = bsr.GetBits(2);
                        Int32 newpred_segment_type = bsr.GetBits(1);
                        bitsRead += 3;
                    }
                    Int32 reduced_resolution_vop_enable = bsr.GetBits(1); //reduced_resolution_vop_enable
                    bitsRead += 1;
                }

                Int32 scalability = bsr.GetBits(1); //scalability
                bitsRead += 1;
                if (scalability == 1)
                {
                    Int32 hierarchy_type = bsr.GetBits(1);
                    Int32 ref_layer_id = bsr.GetBits(4);//ref_layer_id
                    Int32 ref_layer_sampling_direc = bsr.GetBits(1); //ref_layer_sampling_direc
                    Int32 hor_sampling_factor_n = bsr.GetBits(5); //hor_sampling_factor_n
                    Int32 hor_sampling_factor_m = bsr.GetBits(5); //hor_sampling_factor_m
                    Int32 vert_sampling_factor_n = bsr.GetBits(5); //vert_sampling_factor_n
                    Int32 vert_sampling_factor_m = bsr.GetBits(5); //vert_sampling_factor_m
                    Int32 enhancement_type = bsr.GetBits(1); //enhancement_type
                    bitsRead += 27;

                    // For shape 1 with hierarchy_type 0, 22 more bits are read and the method
                    // returns early.
                    if ((video_object_layer_shape == 0x01) && (hierarchy_type == 0))
                    {
                        bsr.GetBits(1);
                        bsr.GetBits(1);
                        bsr.GetBits(5);
                        bsr.GetBits(5);
                        bsr.GetBits(5);
                        bsr.GetBits(5);
                        bitsRead += 22;
                        return;
                    }
                }
            }
            else
            { // video_object_layer_shape == BINARY_ONLY
                // Shape 2 (binary only) follows a shorter layout: an optional scalability block,
                // then one final bit.
                if (video_object_layer_verid != 1)//video_object_layer_verid
                {
                    Int32 scalability = bsr.GetBits(1);
                    bitsRead += 1;
                    if (scalability == 1)
                    {
                        bsr.GetBits(4); //ref_layer_id
                        bsr.GetBits(5); //hor_sampling_factor_n
                        bsr.GetBits(5); //hor_sampling_factor_m
                        bsr.GetBits(5); //vert_sampling_factor_n
                        bsr.GetBits(5); //vert_sampling_factor_m
                        bitsRead += 24;
                    }
                }
                bsr.GetBits(1); //resync_marker_disable
                bitsRead += 1;
            }
        }

        /// <summary>
        /// Decodes two characters at a time as a hex byte; a pair that fails to parse is skipped
        /// rather than rejected. For example, "0A1B" gives {0x0A, 0x1B} and "0AZZ" gives {0x0A}.
        /// </summary>
        private Byte[] ConvertStringToByteArray(String value)
        {
            List<Byte> l = new List<byte>();
            Byte b;
            for (Int32 i = 0; i < value.Length; i += 2)
            {
                if (Byte.TryParse(value.Substring(i, 2), NumberStyles.HexNumber, null, out b))
                    l.Add(b);
            }
            return l.ToArray<Byte>();
        }
    }
}
