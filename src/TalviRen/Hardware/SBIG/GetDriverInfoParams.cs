/*
 * Holds a raw ushort request selector for a driver info query.
 */
namespace TalviRen.Hardware.SBIG {
	public struct GetDriverInfoParams {
		public ushort request;
	}
}
