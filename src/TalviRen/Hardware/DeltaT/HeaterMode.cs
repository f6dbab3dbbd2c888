/*
 * Four heater modes numbered 1 to 4; a zero value matches no named mode.
 */
namespace TalviRen.Hardware.DeltaT {
	public enum HeaterMode {
		Manual   = 1,
		Relative = 2,
		Absolute = 3,
		Override = 4
	}
}
