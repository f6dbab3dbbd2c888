/*
 * Callback type receiving one string of communication log text.
 */
namespace TalviRen.Hardware.Solvavo {
	public delegate void SolvavoCommLogEventHandler(string logText);
}
