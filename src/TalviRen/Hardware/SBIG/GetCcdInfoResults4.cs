/*
 * Two ushort fields from one CCD info result: the capability bits and dumpExtra.
 */
namespace TalviRen.Hardware.SBIG {
	public struct GetCCDInfoResults4 {
		public ushort capabilitiesBits;
		public ushort dumpExtra;
	}
}
