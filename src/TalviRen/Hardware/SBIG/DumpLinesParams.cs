/*
 * Groups the CCD, binning mode and line length for one dump lines request.
 */
namespace TalviRen.Hardware.SBIG {
	public struct DumpLinesParams {
		public SbigCcdRequest ccd;
		public ReadoutBinningMode readoutMode;
		public ushort lineLength;
	}
}
