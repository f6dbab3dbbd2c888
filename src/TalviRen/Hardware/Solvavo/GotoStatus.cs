/*
 * Goto progress codes 0 to 3, with Unknown as the highest value.
 */
namespace TalviRen.Hardware.Solvavo {
	public enum GotoStatus {
		GotoInProgress = 0,
		GotoFinishedOrRateInProgress = 1,
		Aborted = 2,
		Unknown = 3
	}
}
