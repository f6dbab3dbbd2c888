/*
 * Bus addresses used as SendReceiveRetry receivers. Computer is 0x20, the two sensor boards and
 * DeltaT sit at 0x30 to 0x32, and the highest address is 0xb4.
 */
namespace TalviRen.Hardware.Solvavo {
	public enum SolvavoAddress {
		CelestronHandController = 0x0d,
		PWHandControllerV2      = 0x0f,
		CelestronPrimaryAxis    = 0x10,
		CelestronSecondaryAxis  = 0x11,
		FocusAndTemp            = 0x12,
		RotatorAndFan           = 0x13,
		Computer                = 0x20,
		PrimaryAxisSensorBoard  = 0x30,
		SecondaryAxisSensorBoard= 0x31,
		DeltaT                  = 0x32,
		CelestronGps            = 0xb0,
		StarSenseCamera         = 0xb4
	}
}
