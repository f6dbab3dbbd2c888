/*
 * Carries only the CCD selector for an end readout request.
 */
namespace TalviRen.Hardware.SBIG {
	public struct EndReadoutParams {
		public SbigCcdRequest ccd;
	}
}
