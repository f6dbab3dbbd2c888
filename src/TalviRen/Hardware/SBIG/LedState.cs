/*
 * Ushort LED states 0 to 3: off, on, and two blink settings.
 */
namespace TalviRen.Hardware.SBIG {
	public enum LedState : ushort {
		LED_OFF			= 0,
		LED_ON			= 1,
		LED_BLINK_LOW	= 2,
		LED_BLINK_HIGH	= 3
	}
}
