/*
 * Parameters for starting an exposure: the CCD, time, ABG state, shutter, binning mode and the
 * top, left, height and width of the subframe.
 */
namespace TalviRen.Hardware.SBIG {
	public struct StartExposureParams2 {
		public SbigCcdRequest ccd;
		/// <summary>
		/// For example, 2.5 seconds is stored as 250.
		/// </summary>
		public uint exposureTime;	//1/100ths of a second
		public AbgState7 abgState;
		public SbigShutterCommand openShutter;
		public ReadoutBinningMode readoutMode;
		public ushort top;
		public ushort left;
		public ushort height;
		public ushort width;
	}
}
