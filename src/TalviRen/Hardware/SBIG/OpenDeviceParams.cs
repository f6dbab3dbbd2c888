/*
 * Pairs a device type with an LPT base address and a uint IP address.
 */
namespace TalviRen.Hardware.SBIG {
	public struct OpenDeviceParams {
		public DeviceType deviceType;
		public ushort lptBaseAddress;
		public uint ipAddress;
	}
}
