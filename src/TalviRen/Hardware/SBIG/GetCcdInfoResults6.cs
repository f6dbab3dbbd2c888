/*
 * Three 32-bit bit-field words holding camera, CCD and extra flags.
 */
namespace TalviRen.Hardware.SBIG {
	public struct GetCCDInfoResults6 {
		public uint cameraBits;
        public uint ccdBits;
        public uint extraBits;
	}
}
