/*
 * Ushort flag that is 0 when ABG is not present and 1 when it is present.
 */
namespace TalviRen.Hardware.SBIG {
	public enum ImagingAbg : ushort {
		ABG_NOT_PRESENT = 0,
		ABG_PRESENT     = 1
	}
}
