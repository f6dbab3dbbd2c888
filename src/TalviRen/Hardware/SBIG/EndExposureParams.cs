/*
 * Carries only the CCD selector for an end exposure request.
 */
namespace TalviRen.Hardware.SBIG {
	public struct EndExposureParams {
		public SbigCcdRequest ccd;
	}
}
