/*
 * Parses an H.264 sequence parameter set from a byte array into public fields, then derives the
 * picture Width and Height from them. Read wraps the bytes in a BitStreamReader at bit 0 and
 * SkipHeader discards four leading bytes. ReadSps then reads the NAL header byte and the SPS
 * fields in bitstream order, calling ReadScalingList for each scaling list that is present. Fields
 * are read one after another, so skipping or adding one conditional read shifts every field read
 * after it.
 */
using System.IO;
using Localization;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    /// <summary>
    /// Each instance is filled by a single Read call. Any field that is absent from the stream for
    /// the given profile or flags keeps its default of 0.
    /// </summary>
    public class H264SpsHelper
    {
        public int seq_parameter_set_id;   // Ue
        public int profile_idc;            // U(8)
        public int level_idc;              // U(8)
        public int constraint_set0_flag;   // U(1)
        public int constraint_set1_flag;   // U(1)
        public int constraint_set2_flag;   // U(1)
        public int constraint_set3_flag;   // U(1)
        public int constraint_set4_flag;   // U(1)
        public int constraint_set5_flag;   // U(1)
        public int reserved_zero_2bits;    // U(2)

        public int chroma_format_idc;      // Ue
        public int bit_depth_luma_minus8;  // Ue
        public int bit_depth_chroma_minus8; // Ue

        public int residual_colour_transform_flag; // U(1)
        public int seq_scaling_matrix_present_flag; // U(1)
        /// <summary>
        /// The eight entries follow the loop in ReadSps: indexes 0 to 5 select ScalingList4x4 and
        /// indexes 6 and 7 select ScalingList8x8.
        /// </summary>
        public int[] seq_scaling_list_present_flag = new int[8];       // U(1)
        public int qpprime_y_zero_transform_bypass_flag; // U(1)

        public int log2_max_frame_num_minus4; // Ue

        public int pic_order_cnt_type; // Ue
        public int log2_max_pic_order_cnt_lsb_minus4; // Ue

        public int delta_pic_order_always_zero_flag; // U(1)
        public int offset_for_non_ref_pic;         // Se
        public int offset_for_top_to_bottom_field; // Se
        public int num_ref_frames_in_pic_order_cnt_cycle; // Ue
        /// <summary>
        /// Fixed at 256 entries; ReadSps rejects a larger num_ref_frames_in_pic_order_cnt_cycle
        /// before it fills this array.
        /// </summary>
        public int[] offset_for_ref_frame = new int[256];  // Se

        public int num_ref_frames;         // Ue
        public int gaps_in_frame_num_value_allowed_flag; // U(1)
        public int pic_width_in_mbs_minus1;  // Ue
        //pic_width_in_mbs_minus1 + 1 尺寸
        public int Width;
        public int pic_height_in_map_units_minus1; // Ue

        //pic_height_in_map_units_minus1 +1尺寸
        public int Height;
        public int frame_mbs_only_flag;    // U(1)
        //如果等于0，表示编码序列里的图像帧场编码模式有帧场自适应的，也有可能是帧的，具体模式需要在图像头里查明
        //如果设置为1，图像编码模式统一为全帧，这样也许会降低码率，但会对运动帧的清晰度有影响编码方式是逐行（宏块编码）
        public int mb_adaptive_frame_field_flag; // U(1)

        public int direct_8x8_inference_flag; // U(1)
        public int frame_cropping_flag;    // U(1)
        public int frame_crop_left_offset; // Ue
        public int frame_crop_right_offset; // Ue
        public int frame_crop_top_offset;  // Ue
        public int frame_crop_bottom_offset; // Ue
        public int vui_parameters_present_flag; // U(1)
        /// <summary>
        /// The inner arrays stay null unless the matching seq_scaling_list_present_flag is set;
        /// ReadSps then allocates 16 entries for a 4x4 list or 64 for an 8x8 list.
        /// </summary>
        public int[][] ScalingList4x4 = new int[6][];  // Se (loop) 
        public int[] UseDefaultScalingMatrix4x4Flag = new int[6];  //  U(1) (loop)
        public int[][] ScalingList8x8 = new int[2][];  // Se (loop)
        public int[] UseDefaultScalingMatrix8x8Flag = new int[2];  // U(1) (loop)
        /// <summary>
        /// Count is the full array length, so the reader can consume the whole buffer. The bytes
        /// must start with four bytes that come before the NAL header byte.
        /// </summary>
        public static H264SpsHelper Read(byte[] bytes)
        {
            /*
            67 // 0110 0111 forbidden_zero_bit / nal_ref_idc / nal_unit_type
            4D // 0100 1101 profile_idc
            00 // 0000 0000 constraints flags
            29 // 0010 1000 level_idc
            E3 // 1110 0010 seq_parameter_set_id / log2_max_frame_num_minus4 / pic_order_cnt_type
            0F // log2_max_pic_order_cnt_lsb_minus4 / num_ref_frames / gaps
            01 // 0000 0001 pic_width_in_mbs_minus1
            16 // 0001 0110 pic_height_in_map_units_minus1 / frame_mbs_only_flag / mb_adapt... / direct_8x...
            80 // 1000 0000 frame_cropping_flag / vui_parameters_present_flag 
             */
            BitStreamReader bsBitStreamReader = new BitStreamReader(new DefaultBitReaderStrategy()) { Bytes = bytes, BitPosition = 0, Count = bytes.Length };
            H264SpsHelper result = new H264SpsHelper();

            // SkipHeader must run first so that ReadSps starts on the NAL header byte; without it
            // every field would be read from the wrong bit position.
            SkipHeader(bsBitStreamReader);
            ReadSps(result, bsBitStreamReader);

            return result;
        }

        private static void SkipHeader(BitStreamReader bs)
        {
            // Exactly four bytes are discarded, whatever their values.
            bs.ReadU8();
            bs.ReadU8();
            bs.ReadU8();
            bs.ReadU8();
        }

        private static void ReadSps(H264SpsHelper spsHelper, BitStreamReader bs)
        {
            // The NAL header is read and thrown away and nal_unit_type is not checked, so the
            // caller has to pass an SPS NAL unit.
            bs.ReadU1();        // forbidden_zero_bit (sps)
            bs.ReadUn(2);     // nal_ref_idc
            bs.ReadUn(5);     // nal_unit_type

            spsHelper.profile_idc = bs.ReadU8();            // profile_idc
            spsHelper.constraint_set0_flag = bs.ReadU1();   // constraint_set0_flag
            spsHelper.constraint_set1_flag = bs.ReadU1();   // constraint_set1_flag
            spsHelper.constraint_set2_flag = bs.ReadU1();   // constraint_set2_flag
            spsHelper.constraint_set3_flag = bs.ReadU1();   // constraint_set3_flag
            spsHelper.constraint_set4_flag = bs.ReadU1();   // constraint_set4_flag
            spsHelper.constraint_set5_flag = bs.ReadU1();   // constraint_set5_flag
            bs.ReadUn(2);                                 // reserved_zero_2bits
            spsHelper.level_idc = bs.ReadU8();              // level_idc
            spsHelper.seq_parameter_set_id = bs.ReadUe();   // seq_parameter_set_id

            // Only these profile values carry the chroma format, bit depth and scaling-matrix
            // fields in this parser. For any other profile those fields stay 0 and parsing goes
            // straight to log2_max_frame_num_minus4.
            if (spsHelper.profile_idc == 100
                || spsHelper.profile_idc == 110
                || spsHelper.profile_idc == 122
                || spsHelper.profile_idc == 144)
            {
                spsHelper.chroma_format_idc = bs.ReadUe();
                // residual_colour_transform_flag is present only when chroma_format_idc is 3.
                if (spsHelper.chroma_format_idc == 3)
                {
                    spsHelper.residual_colour_transform_flag = bs.ReadU1();
                }
                spsHelper.bit_depth_luma_minus8 = bs.ReadUe();
                spsHelper.bit_depth_chroma_minus8 = bs.ReadUe();

                spsHelper.qpprime_y_zero_transform_bypass_flag = bs.ReadU1();
                spsHelper.seq_scaling_matrix_present_flag = bs.ReadU1();
                if (spsHelper.seq_scaling_matrix_present_flag > 0)
                {
                    // Lists 0 to 5 are 4x4 and lists 6 and 7 are 8x8. For example, i = 7 fills
                    // ScalingList8x8[1] with 64 entries.
                    for (int i = 0; i < 8; i++)
                    {
                        spsHelper.seq_scaling_list_present_flag[i] = bs.ReadU1();
                        if (spsHelper.seq_scaling_list_present_flag[i] > 0)
                        {
                            if (i < 6)
                            {
                                spsHelper.ScalingList4x4[i] = new int[16];
                                ReadScalingList(
                                    bs
                                    , spsHelper.ScalingList4x4[i]
                                    , 16
                                    , ref spsHelper.UseDefaultScalingMatrix4x4Flag[i]);
                            }
                            else
                            {
                                spsHelper.ScalingList8x8[i - 6] = new int[64];
                                ReadScalingList(
                                    bs
                                    , spsHelper.ScalingList8x8[i - 6]
                                    , 64
                                    , ref spsHelper.UseDefaultScalingMatrix8x8Flag[i - 6]);
                            }
                        }
                    }
                }
            }

            spsHelper.log2_max_frame_num_minus4 = bs.ReadUe();
            spsHelper.pic_order_cnt_type = bs.ReadUe();
            // Type 0 reads one extra field and type 1 reads the offset block. Any other value,
            // such as 2, reads nothing extra here.
            if (spsHelper.pic_order_cnt_type == 0)
            {
                spsHelper.log2_max_pic_order_cnt_lsb_minus4 = bs.ReadUe();
            }
            else if (spsHelper.pic_order_cnt_type == 1)
            {
                spsHelper.delta_pic_order_always_zero_flag = bs.ReadU1();
                spsHelper.offset_for_non_ref_pic = bs.ReadSe();
                spsHelper.offset_for_top_to_bottom_field = bs.ReadSe();
                spsHelper.num_ref_frames_in_pic_order_cnt_cycle = bs.ReadUe();
                // Guards the loop below: a count above 256 would index past offset_for_ref_frame,
                // so parsing stops with InvalidDataException instead.
                if (spsHelper.num_ref_frames_in_pic_order_cnt_cycle < 0
                    || spsHelper.num_ref_frames_in_pic_order_cnt_cycle > spsHelper.offset_for_ref_frame.Length)
                {
                    throw new InvalidDataException("num_ref_frames_in_pic_order_cnt_cycle is out of range");
                }
                for (int i = 0; i < spsHelper.num_ref_frames_in_pic_order_cnt_cycle; i++)
                {
                    spsHelper.offset_for_ref_frame[i] = bs.ReadSe();
                }
            }
            spsHelper.num_ref_frames = bs.ReadUe();
            spsHelper.gaps_in_frame_num_value_allowed_flag = bs.ReadU1();
            spsHelper.pic_width_in_mbs_minus1 = bs.ReadUe();
            spsHelper.pic_height_in_map_units_minus1 = bs.ReadUe();
            spsHelper.frame_mbs_only_flag = bs.ReadU1();
            // mb_adaptive_frame_field_flag is read only when frame_mbs_only_flag is 0; otherwise
            // it stays 0.
            if (spsHelper.frame_mbs_only_flag == 0)
            {
                /*
                如果等于0，表示编码序列里的图像帧场编码模式有帧场自适应的，也有可能是帧的，具体模式需要在图像头里查明
                如果设置为1，图像编码模式统一为全帧，这样也许会降低码率，但会对运动帧的清晰度有影响编码方式是逐行（宏块编码）
                */
                spsHelper.mb_adaptive_frame_field_flag = bs.ReadU1();
            }
            spsHelper.direct_8x8_inference_flag = bs.ReadU1();
            spsHelper.frame_cropping_flag = bs.ReadU1();
            // When the flag is 0 the crop offsets stay 0 and Width is the plain macroblock width.
            // For example, pic_width_in_mbs_minus1 = 119 gives (119 + 1) * 16 = 1920.
            if (spsHelper.frame_cropping_flag > 0)
            {
                spsHelper.frame_crop_left_offset = bs.ReadUe();
                spsHelper.frame_crop_right_offset = bs.ReadUe();
                spsHelper.frame_crop_top_offset = bs.ReadUe();
                spsHelper.frame_crop_bottom_offset = bs.ReadUe();
            }

            //帧的宽高(相对于宏块)
            spsHelper.Width = (spsHelper.pic_width_in_mbs_minus1 + 1) * 16 - spsHelper.frame_crop_left_offset * 2 - spsHelper.frame_crop_right_offset * 2;
            // With frame_mbs_only_flag 0 a map unit is a field pair, so the height doubles: 1080p
            // typically has 68 map units in frame mode, 68 * 16 = 1088, and a bottom crop of 4
            // gives 1088 - 8 = 1080. Crop offsets are multiplied by 2 on both axes for 4:2:0 chroma,
            // and vertical ones by a further (2 - frame_mbs_only_flag) for field coding.
            spsHelper.Height = (2 - spsHelper.frame_mbs_only_flag) * (spsHelper.pic_height_in_map_units_minus1 + 1) * 16 - (spsHelper.frame_crop_top_offset * 2 + spsHelper.frame_crop_bottom_offset * 2) * (2 - spsHelper.frame_mbs_only_flag);
        }

        /// <summary>
        /// Decodes a delta-coded scaling list. Each se(v) delta is added to the previous value
        /// modulo 256. Once nextScale reaches 0, no more deltas are read and each remaining entry
        /// repeats the last value. The ref flag ends as 1 only when the very first delta gives 0.
        /// </summary>
        private static void ReadScalingList(BitStreamReader bs, int[] scalingList, int sizeOfScalingList, ref int useDefaultScalingMatrixFlag)
        {
            // Both start at 8, which acts as the predictor for the first delta.
            int lastScale = 8;
            int nextScale = 8;
            for (int j = 0; j < sizeOfScalingList; j++)
            {
                // 取得此value之前，先判断该value是默认值还是自定义值
                if (nextScale != 0)
                {
                    int deltaScale = bs.ReadSe();                       // se(v)
                    // Adding 256 keeps the sum non-negative before %. For example, lastScale 8 and
                    // delta -10 give (8 - 10 + 256) % 256 = 254.
                    nextScale = (lastScale + deltaScale + 256) % 256;
                    // Example: j = 0 with delta -8 gives nextScale 0, so the flag becomes 1. Every
                    // entry is then 8 and no further bits are read.
                    useDefaultScalingMatrixFlag = (j == 0 && nextScale == 0) ? 1 : 0;
                }
                scalingList[j] = (nextScale == 0) ? lastScale : nextScale;
                lastScale = scalingList[j];
            }
        }
    }
}
