/*
 * SBIG camera model codes as ushort values from 0x4 through 0x16, held in EstablishLinkResults,
 * GetCCDInfoResults0 and QueryUsbInfo.
 */
namespace TalviRen.Hardware.SBIG {
	public enum CameraType : ushort {
		ST7_CAMERA		= 0x4,
		ST8_CAMERA		= 0x5,
		ST5C_CAMERA		= 0x6,
		TCE_CONTROLLER	= 0x7,
		ST237_CAMERA	= 0x8,
		STK_CAMERA		= 0x9,
		ST9_CAMERA		= 0xa,
		STV_CAMERA		= 0xb,
		ST10_CAMERA		= 0xc,
		ST1K_CAMERA		= 0xd,
		ST2K_CAMERA		= 0xe,
		STL_CAMERA		= 0xf,
		ST402_CAMERA	= 0x10,
		STX_CAMERA		= 0x11,
		ST4K_CAMERA		= 0x12,
		STT_CAMERA		= 0x13,
		STI_CAMERA		= 0x14,
		STF_CAMERA      = 0x15,
		NEXT_CAMERA     = 0x16,
		/// <summary>
		/// 0xFFFF is the largest ushort and sits well apart from the model codes.
		/// </summary>
		NO_CAMERA		= 0xFFFF
	}
}
