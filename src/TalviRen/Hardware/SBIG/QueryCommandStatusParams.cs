/*
 * Names the SbigCommand whose status is being queried.
 */
namespace TalviRen.Hardware.SBIG {
	public struct QueryCommandStatusParams {
		public SbigCommand command;
	}
}
