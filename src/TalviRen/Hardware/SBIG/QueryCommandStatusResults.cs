/*
 * Holds the raw ushort status returned for a queried command.
 */
namespace TalviRen.Hardware.SBIG {
	public struct QueryCommandStatusResults {
		public ushort status;
	}
}
