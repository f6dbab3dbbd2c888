/*
 * Temperature sensor indices 0 to 4, with Primary first and M3 last.
 */
namespace TalviRen.Hardware.Solvavo {
	public enum TempSensorId {
		Primary = 0,
		Ambient = 1,
		Secondary = 2,
		Backplate = 3,
		M3 = 4
	}
}
