/*
 * Ushort binning modes 0 to 10; the VOFFCHIP variants of 1x1 to 3x3 take values 6 to 8.
 */
namespace TalviRen.Hardware.SBIG {
	public enum ReadoutBinningMode : ushort {
		RM_1X1			= 0,
		RM_2X2			= 1,
		RM_3X3			= 2,
		RM_NX1			= 3,
		RM_NX2			= 4,
		RM_NX3			= 5,
		RM_1X1_VOFFCHIP	= 6,
		RM_2X2_VOFFCHIP	= 7,
		RM_3X3_VOFFCHIP	= 8,
		RM_9X9			= 9,
		RM_NXN			= 10
	}
}
