/*
 * Heater states Off, On and UserOn with explicit values 0 to 2.
 */
namespace TalviRen.Hardware.DeltaT {
	public enum HeaterState {
		Off = 0,
		On  = 1,
		UserOn = 2
	}
}
