/*
 * Heater error codes numbered up from 0x80, with None at 0x80, so zero matches no member.
 */
namespace TalviRen.Hardware.DeltaT {
	public enum HeaterError {
		None            = 0x80,
		UserModeActive  = 0x81,
		InvalidHeater   = 0x82,
		SetPointRange   = 0x83,
		PwmPeriod       = 0x84,
		PwmDutyCycle    = 0x85
	}
}
