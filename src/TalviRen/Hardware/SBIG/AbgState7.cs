/*
 * Ushort values 0 to 3, used as the abgState field of StartExposureParams2.
 */
namespace TalviRen.Hardware.SBIG {
	public enum AbgState7 : ushort {
		ABG_LOW7 = 0,
		ABG_CLK_LOW7 = 1,
		ABG_CLK_MED7 = 2,
		ABG_CLK_HI7 = 3
	}
}
