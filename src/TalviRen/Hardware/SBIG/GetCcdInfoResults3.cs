/*
 * Two ushort fields, adSize and filterType, from one CCD info result.
 */
namespace TalviRen.Hardware.SBIG {
	public struct GetCCDInfoResults3 {
		public ushort  adSize;
		public ushort  filterType;
	}
}
