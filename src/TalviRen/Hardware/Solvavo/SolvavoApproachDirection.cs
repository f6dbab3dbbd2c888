/*
 * Approach direction flag where Positive is 0 and Negative is 1.
 */
namespace TalviRen.Hardware.Solvavo {
	public enum SolvavoApproachDirection {
		Positive = 0,
		Negative = 1
	}
}
