/*
 * Reads an RTP/SDP sprop-parameter-sets value, a comma-separated pair of base64 strings, and
 * decodes the first as the SPS and the second as the PPS. Parse removes emulation-prevention bytes
 * from the SPS and reads its fields in bitstream order through one BitStreamReader, so every
 * conditional read must match the field layout or all later fields shift. It then derives the
 * coded size from macroblock counts and crop offsets, and stretches one axis by the sample aspect
 * ratio to get the display size. Width and Height return that display size, and PPSBytes and
 * SPSBytes return the raw decoded bytes.
 */
using System;
using System.Collections.Generic;

namespace qualelia.OnvifLib.Rtsp
{
    internal class H264SPropParameterSet : Sdes.IMediaDescription
    {
        /// <summary>
        /// Profile identifiers compared against profile_idc in Parse; the FREXT values, together
        /// with the literals 83, 86, 118 and 128, select the branch that reads chroma format, bit
        /// depths and scaling matrices.
        /// </summary>
        private const Int32 BASELINE = 66;
        private const Int32 MAIN = 77;
        private const Int32 EXTENDED = 88;
        private const Int32 FREXT_HP = 100;
        private const Int32 FREXT_Hi10P = 110;
        private const Int32 FREXT_Hi422 = 122;
        private const Int32 FREXT_Hi444 = 244;
        private const Int32 FREXT_CAVLC444 = 44;
        /// <summary>
        /// Upper bound for chroma_format_idc. Besides rejecting bad input, it keeps the later
        /// subWidthC/subHeightC lookup inside the five-element arrays.
        /// </summary>
        private const UInt32 MAX_CHROMA_FORMAT_IDC = 3U;
        /// <summary>
        /// Upper bound for cpb_cnt_minus1, checked before the HRD arrays are allocated with
        /// cpb_cnt_minus1 + 1 entries, so each array holds at most 32 entries.
        /// </summary>
        private const UInt32 MAX_CPB_CNT_MINUS1 = 31U;


        /// <summary>
        /// The sample size is the coded size after cropping. The display size starts equal to it
        /// and differs only when a non-square SAR widens one axis.
        /// </summary>
        private Int32 sample_width;
        private Int32 sample_height;
        private Int32 display_width;
        private Int32 display_height;

        private Int32 profile_idc;
        private Int32 constraint_set0_flag;
        private Int32 constraint_set1_flag;
        private Int32 constraint_set2_flag;
        private Int32 constraint_set3_flag;
        private Int32 reserved_zero_4bits;
        private Int32 level_idc;
        private UInt32 seq_parameter_set_id;
        /// <summary>
        /// Defaults to 1 because the SPS carries this field only for the profiles listed in Parse;
        /// for other profiles the cropping math uses index 1 of subWidthC/subHeightC, which is 2
        /// and 2.
        /// </summary>
        private UInt32 chroma_format_idc = 1U;
        private Int32 separate_colour_plane_flag;
        private UInt32 bit_depth_luma_minus8;
        private UInt32 bit_depth_chroma_minus8;
        private Int32 qpprime_y_zero_transform_bypass_flag;
        private Boolean seq_scaling_matrix_present_flag;

        private UInt32 log2_max_frame_num_minus4;
        private UInt32 pic_order_cnt_type;
        private UInt32 log2_max_pic_order_cnt_lsb_minus4;

        private Int32 delta_pic_order_always_zero_flag;
        private Int32 offset_for_non_ref_pic;
        private Int32 offset_for_top_to_bottom_field;
        private UInt32 num_ref_frames_in_pic_order_cnt_cycle;

        private UInt32 num_ref_frames;
        private Int32 gaps_in_frame_num_value_allowed_flag;
        private UInt32 pic_width_in_mbs_minus1;
        private UInt32 pic_height_in_map_units_minus1;
        private Int32 frame_mbs_only_flag;
        private Int32 mb_adaptive_frame_field_flag;
        private Int32 direct_8x8_inference_flag;

        private Boolean frame_cropping_flag;
        private UInt32 frame_crop_left_offset;
        private UInt32 frame_crop_right_offset;
        private UInt32 frame_crop_top_offset;
        private UInt32 frame_crop_bottom_offset;

        private Int32 vui_parameters_present_flag;

        private Int32 aspect_ratio_info_present_flag;
        private Int32 aspect_ratio_idc;
        private Int32 sar_width;
        private Int32 sar_height;
        private Int32 overscan_info_present;
        private Int32 overscan_appropriate_flag;

        private Int32 video_signal_type_present_flag;
        private Int32 video_format;
        private Int32 video_full_range_flag;
        private Int32 color_description_present_flag;
        private Int32 color_primaries;
        private Int32 transfer_characteristics;
        private Int32 matrix_coefficients;
        private Int32 chroma_loc_info_present_flag;
        private UInt32 chroma_sample_loc_type_top_field;
        private UInt32 chroma_sample_loc_type_bottom_field;

        /// <summary>
        /// Crop offsets are multiplied by the entry at index chroma_format_idc. For example, with
        /// chroma_format_idc 1 a left offset of 4 removes 4 * 2 = 8 pixels.
        /// </summary>
        private int[] subWidthC = new int[] { 1, 2, 2, 2, 1 };
        private int[] subHeightC = new int[] { 1, 2, 1, 1, 1 };

        private Int32 timing_info_present_flag;
        private UInt32 num_units_in_tick;
        private UInt32 time_scale;
        private Int32 fixed_frame_rate_flag;
        private Int32 nal_hrd_parameters_present_flag;

        /// <summary>
        /// Set only when the matching present flag is 1; otherwise it stays a default struct whose
        /// arrays are null.
        /// </summary>
        private HRD_Parameters nal_hrd_parameters;

        private Int32 vcl_hrd_parameters_present_flag;
        private HRD_Parameters vcl_hrd_parameters;
        private Int32 low_delay_hrd_flag;
        private Int32 pic_struct_present_flag;
        private Int32 bitstream_restriction_flag;
        private Int32 motion_vectors_over__pic_boundaries_flag;
        private UInt32 max_bytes_per_pic_denom;
        private UInt32 max_bits_per_mb_denom;
        private UInt32 log2_max_mv_length_horizontal;
        private UInt32 log2_max_mv_length_vertical;
        private UInt32 num_reorder_frames;
        private UInt32 max_dec_frame_buffering;

        /// <summary>
        /// Decoded bytes kept as received, still containing any emulation-prevention bytes; only
        /// the SPS copy passed to the reader has them removed.
        /// </summary>
        private Byte[] PPSbytes;
        private Byte[] SPSbytes;


        /// <summary>
        /// Parsing happens here, so any exception from Parse reaches the caller: FormatException
        /// from bad base64 or an out-of-range field, or an index error when fewer than two
        /// comma-separated entries are present.
        /// </summary>
        public H264SPropParameterSet(String value)
        {
            this.Parse(value);
        }

        /// <summary>
        /// Copies the array but drops each 0x03 that follows two consecutive 0x00 bytes. The zero
        /// count restarts after a drop, so 00 00 03 00 00 03 01 becomes 00 00 00 00 01.
        /// </summary>
        public static Byte[] RemoveEmulationPrevention(Byte[] sourceArray)
        {
            Int32 zeroCount = 0;
            Int32 length = sourceArray.Length;
            List<Byte> returnArray = new List<Byte>(length);
            for (Int32 i = 0; i < length; i++)
            {
                // On a 0x03 after two zeros, the index moves past it so the following byte is the
                // one appended, and counting starts over from that byte.
                if ((zeroCount == 2) && (sourceArray[i] == 0x03))
                {
                    i++;
                    zeroCount = 0;
                }
                returnArray.Add(sourceArray[i]);

                if (sourceArray[i] == 0x00)
                    zeroCount++;
                else
                    zeroCount = 0;
            }
            return returnArray.ToArray();
        }

        private void Parse(String value)
        {
            // Empty entries are removed, so a leading or doubled comma does not shift the
            // positions; only the first two entries are used.
            String[] values = value.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            SPSbytes = Convert.FromBase64String(values[0]);
            PPSbytes = Convert.FromBase64String(values[1]);

            // Only the SPS is parsed; the PPS is kept solely as raw bytes.
            BitStreamReader SPSbsr = new BitStreamReader(RemoveEmulationPrevention(SPSbytes));

            // The first byte is the NAL unit header, which carries no SPS fields.
            SPSbsr.SkipBits(8);
            this.profile_idc = SPSbsr.GetBits(8);
            this.constraint_set0_flag = SPSbsr.GetBits(1);
            this.constraint_set1_flag = SPSbsr.GetBits(1);
            this.constraint_set2_flag = SPSbsr.GetBits(1);
            this.constraint_set3_flag = SPSbsr.GetBits(1);
            this.reserved_zero_4bits = SPSbsr.GetBits(4);
            this.level_idc = SPSbsr.GetBits(8);
            this.seq_parameter_set_id = SPSbsr.Uev();//seq_parameter_set_id
            UInt32 i;
            // Only these profiles carry chroma_format_idc, bit depths and scaling matrices; for
            // all others these reads are skipped entirely.
            if (((profile_idc == FREXT_HP) || (profile_idc == FREXT_Hi10P) || (profile_idc == FREXT_Hi422)
                || (profile_idc == FREXT_Hi444) || (profile_idc == FREXT_CAVLC444) || (profile_idc == 83)
                || (profile_idc == 86) || (profile_idc == 118)) || (profile_idc == 128))
            {
                this.chroma_format_idc = SPSbsr.Uev();
                // Thrown before chroma_format_idc is used as an array index in the cropping
                // calculation.
                if (chroma_format_idc > MAX_CHROMA_FORMAT_IDC)
                {
                    throw new FormatException("SPS chroma_format_idc out of range: " + chroma_format_idc);
                }
                if (chroma_format_idc == 3U)
                {
                    this.separate_colour_plane_flag = SPSbsr.GetBits(1);
                }
                this.bit_depth_luma_minus8 = SPSbsr.Uev();
                this.bit_depth_chroma_minus8 = SPSbsr.Uev();
                this.qpprime_y_zero_transform_bypass_flag = SPSbsr.GetBits(1);
                this.seq_scaling_matrix_present_flag = SPSbsr.GetBits(1) == 1;
                if (seq_scaling_matrix_present_flag)
                {
                    // There are 8 scaling-list flags, or 12 when chroma_format_idc is 3. The first
                    // six lists have 16 entries and the rest 64. Each list is read only to move
                    // the reader past it.
                    for (i = 0; i < ((chroma_format_idc != 3U) ? 8 : 12); i++)
                    {
                        if (SPSbsr.GetBits(1) == 1)
                            this.ScalingList(i, (UInt32)((i < 6) ? 16 : 64), SPSbsr);
                    }
                }
            }
            this.log2_max_frame_num_minus4 = SPSbsr.Uev();//log2_max_frame_num_minus4;
            this.pic_order_cnt_type = SPSbsr.Uev();

            // Type 0 adds one field and type 1 adds a cycle of offsets; any other type, such as 2,
            // adds nothing here.
            if (pic_order_cnt_type == 0)
            {
                this.log2_max_pic_order_cnt_lsb_minus4 = SPSbsr.Uev();
            }
            else if (pic_order_cnt_type == 1)
            {
                this.delta_pic_order_always_zero_flag = SPSbsr.GetBits(1);
                this.offset_for_non_ref_pic = SPSbsr.Sev();
                this.offset_for_top_to_bottom_field = SPSbsr.Sev();
                this.num_ref_frames_in_pic_order_cnt_cycle = SPSbsr.Uev();
                // Each per-frame offset is read and discarded only to keep the reader aligned with
                // the following fields.
                for (i = 0; i < num_ref_frames_in_pic_order_cnt_cycle; i++)
                {
                    SPSbsr.Sev();//offset_for_ref_frame[i]
                }
            }
            this.num_ref_frames = SPSbsr.Uev();//max_num_ref_frames;
            this.gaps_in_frame_num_value_allowed_flag = SPSbsr.GetBits(1);
            this.pic_width_in_mbs_minus1 = SPSbsr.Uev();
            this.pic_height_in_map_units_minus1 = SPSbsr.Uev();
            this.frame_mbs_only_flag = SPSbsr.GetBits(1);
            // Only streams that may contain field pictures carry this flag.
            if (frame_mbs_only_flag == 0)
            {
                this.mb_adaptive_frame_field_flag = SPSbsr.GetBits(1);
            }
            this.direct_8x8_inference_flag = SPSbsr.GetBits(1);
            this.frame_cropping_flag = SPSbsr.GetBits(1) == 1;

            if (frame_cropping_flag)
            {
                this.frame_crop_left_offset = SPSbsr.Uev();
                this.frame_crop_right_offset = SPSbsr.Uev();
                this.frame_crop_top_offset = SPSbsr.Uev();
                this.frame_crop_bottom_offset = SPSbsr.Uev();
                qualelia.Logging.qualeliaLogger.DebugFormat("SPS> Frame cropping: {0},{1};{2},{3}", frame_crop_left_offset, frame_crop_top_offset, frame_crop_right_offset, frame_crop_bottom_offset);
            }

            this.vui_parameters_present_flag = SPSbsr.GetBits(1);

            // The whole VUI block is optional. When it is absent all VUI fields stay 0, which also
            // means no SAR correction is applied later.
            if (vui_parameters_present_flag == 1)
            {
                this.aspect_ratio_info_present_flag = SPSbsr.GetBits(1);
                if (aspect_ratio_info_present_flag == 1)
                {
                    this.aspect_ratio_idc = SPSbsr.GetBits(8);
                    // Only 255 carries an explicit SAR. Other aspect_ratio_idc values are not
                    // mapped to a ratio here, so sar_width and sar_height stay 0 and the display
                    // size is left unchanged.
                    if (aspect_ratio_idc == 255)
                    {
                        this.sar_width = SPSbsr.GetBits(16);
                        this.sar_height = SPSbsr.GetBits(16);
                        qualelia.Logging.qualeliaLogger.DebugFormat("SPS> SAR: {0}x{1}", sar_width, sar_height);
                    }
                }

                this.overscan_info_present = SPSbsr.GetBits(1);
                if (overscan_info_present == 1)
                {
                    this.overscan_appropriate_flag = SPSbsr.GetBits(1);
                }

                this.video_signal_type_present_flag = SPSbsr.GetBits(1);
                if (video_signal_type_present_flag == 1)
                {
                    this.video_format = SPSbsr.GetBits(3);
                    this.video_full_range_flag = SPSbsr.GetBits(1);
                    this.color_description_present_flag = SPSbsr.GetBits(1);
                    if (color_description_present_flag == 1)
                    {
                        this.color_primaries = SPSbsr.GetBits(8);
                        this.transfer_characteristics = SPSbsr.GetBits(8);
                        this.matrix_coefficients = SPSbsr.GetBits(8);
                    }
                }

                this.chroma_loc_info_present_flag = SPSbsr.GetBits(1);
                if (chroma_loc_info_present_flag == 1)
                {
                    this.chroma_sample_loc_type_top_field = SPSbsr.Uev();
                    this.chroma_sample_loc_type_bottom_field = SPSbsr.Uev();
                }

                this.timing_info_present_flag = SPSbsr.GetBits(1);
                if (timing_info_present_flag == 1)
                {
                    // The 32-bit values come back from GetBits as Int32 and are cast so that
                    // values with the top bit set keep their bit pattern.
                    num_units_in_tick = (UInt32)SPSbsr.GetBits(32);
                    time_scale = (UInt32)SPSbsr.GetBits(32);
                    fixed_frame_rate_flag = SPSbsr.GetBits(1);
                    qualelia.Logging.qualeliaLogger.DebugFormat("SPS> num_units_in_tick={0}, time_scale={1}, fixed_frame_rate_flag={2}", num_units_in_tick, time_scale, fixed_frame_rate_flag);
                }

                this.nal_hrd_parameters_present_flag = SPSbsr.GetBits(1);
                if (nal_hrd_parameters_present_flag == 1)
                {
                    nal_hrd_parameters = new HRD_Parameters();

                    nal_hrd_parameters.cpb_cnt_minus1 = SPSbsr.Uev();
                    // Validated before the three arrays below are sized from it.
                    if (nal_hrd_parameters.cpb_cnt_minus1 > MAX_CPB_CNT_MINUS1)
                    {
                        throw new FormatException("SPS cpb_cnt_minus1 out of range: " + nal_hrd_parameters.cpb_cnt_minus1);
                    }
                    nal_hrd_parameters.bit_rate_scale = SPSbsr.GetBits(4);
                    nal_hrd_parameters.cpb_size_scale = SPSbsr.GetBits(4);

                    nal_hrd_parameters.bit_rate_value_minus1 = new UInt32[nal_hrd_parameters.cpb_cnt_minus1 + 1];
                    nal_hrd_parameters.cpb_size_value_minus1 = new UInt32[nal_hrd_parameters.cpb_cnt_minus1 + 1];
                    nal_hrd_parameters.cbr_flag = new int[nal_hrd_parameters.cpb_cnt_minus1 + 1];

                    for (i = 0; i <= nal_hrd_parameters.cpb_cnt_minus1; i++)
                    {
                        nal_hrd_parameters.bit_rate_value_minus1[i] = SPSbsr.Uev();
                        nal_hrd_parameters.cpb_size_value_minus1[i] = SPSbsr.Uev();
                        nal_hrd_parameters.cbr_flag[i] = SPSbsr.GetBits(1);
                    }
                    nal_hrd_parameters.initial_cpb_removal_delay_length_minus1 = SPSbsr.GetBits(5);
                    nal_hrd_parameters.cpb_removal_delay_length_minus1 = SPSbsr.GetBits(5);
                    nal_hrd_parameters.dpb_output_delay_length__minus1 = SPSbsr.GetBits(5);
                    nal_hrd_parameters.time_offset_length = SPSbsr.GetBits(5);
                }

                // Same layout as the NAL HRD block above, read into a separate struct.
                this.vcl_hrd_parameters_present_flag = SPSbsr.GetBits(1);
                if (vcl_hrd_parameters_present_flag == 1)
                {
                    vcl_hrd_parameters = new HRD_Parameters();

                    vcl_hrd_parameters.cpb_cnt_minus1 = SPSbsr.Uev();
                    if (vcl_hrd_parameters.cpb_cnt_minus1 > MAX_CPB_CNT_MINUS1)
                    {
                        throw new FormatException("SPS cpb_cnt_minus1 out of range: " + vcl_hrd_parameters.cpb_cnt_minus1);
                    }
                    vcl_hrd_parameters.bit_rate_scale = SPSbsr.GetBits(4);
                    vcl_hrd_parameters.cpb_size_scale = SPSbsr.GetBits(4);

                    vcl_hrd_parameters.bit_rate_value_minus1 = new UInt32[vcl_hrd_parameters.cpb_cnt_minus1 + 1];
                    vcl_hrd_parameters.cpb_size_value_minus1 = new UInt32[vcl_hrd_parameters.cpb_cnt_minus1 + 1];
                    vcl_hrd_parameters.cbr_flag = new int[vcl_hrd_parameters.cpb_cnt_minus1 + 1];

                    for (i = 0; i <= vcl_hrd_parameters.cpb_cnt_minus1; i++)
                    {
                        vcl_hrd_parameters.bit_rate_value_minus1[i] = SPSbsr.Uev();
                        vcl_hrd_parameters.cpb_size_value_minus1[i] = SPSbsr.Uev();
                        vcl_hrd_parameters.cbr_flag[i] = SPSbsr.GetBits(1);
                    }
                    vcl_hrd_parameters.initial_cpb_removal_delay_length_minus1 = SPSbsr.GetBits(5);
                    vcl_hrd_parameters.cpb_removal_delay_length_minus1 = SPSbsr.GetBits(5);
                    vcl_hrd_parameters.dpb_output_delay_length__minus1 = SPSbsr.GetBits(5);
                    vcl_hrd_parameters.time_offset_length = SPSbsr.GetBits(5);
                }

                // low_delay_hrd_flag exists in the stream only when at least one HRD block was
                // present.
                if ((nal_hrd_parameters_present_flag == 1) || (vcl_hrd_parameters_present_flag == 1))
                {
                    this.low_delay_hrd_flag = SPSbsr.GetBits(1);
                }

                this.pic_struct_present_flag = SPSbsr.GetBits(1);
                this.bitstream_restriction_flag = SPSbsr.GetBits(1);
                if (bitstream_restriction_flag == 1)
                {
                    this.motion_vectors_over__pic_boundaries_flag = SPSbsr.GetBits(1);
                    this.max_bytes_per_pic_denom = SPSbsr.Uev();
                    this.max_bits_per_mb_denom = SPSbsr.Uev();
                    this.log2_max_mv_length_horizontal = SPSbsr.Uev();
                    this.log2_max_mv_length_vertical = SPSbsr.Uev();
                    this.num_reorder_frames = SPSbsr.Uev();
                    this.max_dec_frame_buffering = SPSbsr.Uev();
                }
            }
            // Width is macroblock columns times 16. Height is map units times 16, doubled when
            // frame_mbs_only_flag is 0. For example, 119 and 67 with frame_mbs_only_flag 1 give
            // 120 * 16 = 1920 by 68 * 16 = 1088.
            this.display_width = this.sample_width = (Int32)((pic_width_in_mbs_minus1 + 1) * 16);
            this.display_height = this.sample_height = (2 - frame_mbs_only_flag) * ((Int32)pic_height_in_map_units_minus1 + 1) * 16;

            qualelia.Logging.qualeliaLogger.DebugFormat("SPS> Sample size: {0}x{1}", sample_width, sample_height);
            if (frame_cropping_flag)
            {
                // Cropping overwrites both the sample and the display size. For example, with
                // chroma_format_idc 1, frame_mbs_only_flag 1 and a bottom offset of 4, the height
                // becomes 1088 - 4 * 2 * 1 = 1080.
                this.display_width = this.sample_width = sample_width - (Int32)(this.frame_crop_left_offset * subWidthC[chroma_format_idc] + this.frame_crop_right_offset * subWidthC[chroma_format_idc]);
                this.display_height = this.sample_height = sample_height - (Int32)((this.frame_crop_top_offset * subHeightC[chroma_format_idc] + this.frame_crop_bottom_offset * subHeightC[chroma_format_idc]) * (2 - frame_mbs_only_flag));
                qualelia.Logging.qualeliaLogger.DebugFormat("SPS> Sample size after cropping: {0}x{1}", sample_width, sample_height);
            }
            // Runs only for a known, non-square SAR, and widens whichever axis has the larger SAR
            // term, using integer math that multiplies first. For example, 1440x1080 with SAR 4:3
            // gives a display width of 1440 * 4 / 3 = 1920.
            if (sar_height != 0 && sar_width != 0 && sar_height != sar_width)
            {
                if (sar_height > sar_width)
                {
                    display_height = sample_height * sar_height / sar_width;
                }
                else
                {
                    display_width = sample_width * sar_width / sar_height;
                }

            }
            qualelia.Logging.qualeliaLogger.DebugFormat("SPS> Display size: {0}x{1}", display_width, display_height);
        }

        #region IMediaDescription Members

        /// <summary>
        /// Returns the display width, which includes the SAR stretch, not the coded width.
        /// </summary>
        public int Width
        {
            get { return this.display_width; }
        }

        public int Height
        {
            get { return this.display_height; }
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that writes to it changes what this object
        /// later returns.
        /// </summary>
        public Byte[] PPSBytes
        {
            get { return this.PPSbytes; }
        }

        public Byte[] SPSBytes
        {
            get { return this.SPSbytes; }
        }

        #endregion

        /// <summary>
        /// Moves the reader past one scaling list without storing it. Each entry is a delta read
        /// with Sev, and the running value wraps into 0..255. For example, last 8 with delta -10
        /// gives (8 - 10 + 256) % 256 = 254. Once a delta makes next 0, no further deltas are read
        /// for the remaining entries.
        /// </summary>
        private void ScalingList(UInt32 i, UInt32 sizeOfScalingList, BitStreamReader bsr)
        {
            UInt32 next = 8, last = 8;
            for (UInt32 j = 0; j < sizeOfScalingList; j++)
            {
                if (next != 0)
                {
                    next = (UInt32)(last + bsr.Sev() + 256) % 256;
                    last = next;
                }
            }
        }

        /// <summary>
        /// One HRD parameter block; the three arrays each hold cpb_cnt_minus1 + 1 entries, filled
        /// in stream order.
        /// </summary>
        private struct HRD_Parameters
        {
            public UInt32 cpb_cnt_minus1;
            public Int32 bit_rate_scale;
            public Int32 cpb_size_scale;
            public UInt32[] bit_rate_value_minus1;
            public UInt32[] cpb_size_value_minus1;
            public Int32[] cbr_flag;
            public Int32 initial_cpb_removal_delay_length_minus1;
            public Int32 cpb_removal_delay_length_minus1;
            public Int32 dpb_output_delay_length__minus1;
            public Int32 time_offset_length;
        }
    }
}
