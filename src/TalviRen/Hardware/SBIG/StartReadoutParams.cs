/*
 * Parameters for starting a readout: the CCD, binning mode, and a top, left, height and width
 * subframe.
 */
namespace TalviRen.Hardware.SBIG {
	public struct StartReadoutParams {
		public SbigCcdRequest ccd;
		public ReadoutBinningMode readoutMode;
		public ushort top;
		public ushort left;
		public ushort height;
		public ushort width;
	}
}
