/*
 * Wraps the CcdInfoRequest selector that picks which CCD info is asked for.
 */
namespace TalviRen.Hardware.SBIG {
	public struct GetCCDInfoParams {
		public CcdInfoRequest request;
	}
}
