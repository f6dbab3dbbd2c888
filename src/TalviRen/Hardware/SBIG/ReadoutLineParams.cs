/*
 * Specifies the CCD, the binning mode, and the pixel start and length of one line read.
 */
namespace TalviRen.Hardware.SBIG {
	public struct ReadoutLineParams {
		public SbigCcdRequest ccd;
		public ReadoutBinningMode readoutMode;
		public ushort pixelStart;
		public ushort pixelLength;
	}
}
