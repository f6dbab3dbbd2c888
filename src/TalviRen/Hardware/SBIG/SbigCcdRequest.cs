/*
 * Selects the imaging, tracking or external tracking CCD as ushort 0 to 2.
 */
namespace TalviRen.Hardware.SBIG {
	public enum SbigCcdRequest : ushort {
		CCD_IMAGING			= 0,
		CCD_TRACKING		= 1,
		CCD_EXT_TRACKING	= 2
	}
}
