/*
 * Ushort selectors 0 to 6, passed in GetCCDInfoParams to choose which CCD info is requested.
 */
namespace TalviRen.Hardware.SBIG {
	public enum CcdInfoRequest : ushort {
		CCD_INFO_IMAGING			= 0,
		CCD_INFO_TRACKING			= 1,
		CCD_INFO_EXTENDED			= 2,
		CCD_INFO_EXTENDED_5C		= 3,
		CCD_INFO_EXTENDED2_IMAGING	= 4,
		CCD_INFO_EXTENDED2_TRACKING	= 5,
		CCD_INFO_EXTENDED3			= 6
	}
}
