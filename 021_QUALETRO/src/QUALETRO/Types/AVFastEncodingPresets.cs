/*
 * Named encoding presets; each name packs resolution, profile (Main or High), I-frame interval and
 * bitrate, and Manual (zero) means no preset is applied.
 */
namespace QUALETRO.Types
{
	public enum AVFastEncodingPresets
	{
		Manual = 0,
		/// <summary>
		/// How to read a name: VGA_640_480_Main_IFrame_2s_2Mbs is 640x480, Main profile, an I-frame
		/// every 2 s and 2 Mb/s.
		/// </summary>
		VGA_640_480_Main_IFrame_2s_2Mbs = 1,
		VGA_640_480_High_IFrame_2s_2Mbs = 2,
		SD_720_480P_High_IFrame_2s_2Mbs = 3,
		SD_720_480P_Main_IFrame_2s_2Mbs = 4,
		HD_1280_720P_High_IFrame_2s_4Mbs = 5,
		HD_1280_720P_Main_IFrame_2s_4Mbs = 6,
		FHD_1920_1080P_High_IFrame_2s_4Mbs = 7,
		FHD_1920_1080P_Main_IFrame_2s_4Mbs = 8,
		FHD_1920_1080P_High_IFrame_2s_9Mbs = 9,
		FHD_1920_1080P_High_IFrame_2s_6Mbs = 10,
		FHD_1920_1080P_Main_IFrame_2s_6Mbs = 11,
		UHD_3840_2160_High_IFrame_2s_15Mbs = 12,
		UHD_3840_2160_High_IFrame_2s_50Mbs = 13,
		UHD_3840_2160_High_IFrame_2s_34Mbs = 14,
		UHD_3840_2160_High_IFrame_1s_8Mbs = 15,
		UHD_3840_2160_High_IFrame_2s_12Mbs = 16,
        /// <summary>
        /// From 17 on, entries are appended out of resolution order, so the number carries no
        /// ranking by size or bitrate.
        /// </summary>
        UHD_3840_2160_High_IFrame_1s_14Mbs = 17,
        FHD_1920_1080P_High_IFrame_1s_4Mbs = 18,
        FHD_1920_1080P_High_IFrame_1s_6Mbs = 19,
        FHD_1920_1080P_High_IFrame_1s_8Mbs = 20,
        HD_1280_720P_Main_IFrame_1s_2Mbs  = 21,
        HD_1280_720P_Main_IFrame_1s_3Mbs  = 22,
        HD_1280_720P_Main_IFrame_1s_4Mbs  = 23
    }
}
