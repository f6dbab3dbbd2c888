/*
 * Ushort device selectors: parallel ports use 1 to 3, while USB and Ethernet use 0x7F00 upward.
 */
namespace TalviRen.Hardware.SBIG {
	public enum DeviceType : ushort {
		DEV_NONE		= 0,
		DEV_LPT1		= 1,
		DEV_LPT2		= 2,
		DEV_LPT3		= 3,
		DEV_USB			= 0x7F00,
		DEV_ETH			= 0x7F01,
		DEV_USB1		= 0x7F02,
		DEV_USB2		= 0x7F03,
		DEV_USB3		= 0x7F04,
		DEV_USB4		= 0x7F05
	}
}
