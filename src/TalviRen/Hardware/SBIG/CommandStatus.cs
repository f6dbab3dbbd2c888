/*
 * Ushort command status values 0 to 3, running from idle through integration complete.
 */
namespace TalviRen.Hardware.SBIG {
	public enum CommandStatus : ushort {
		CS_IDLE							= 0,
		CS_IN_PROGRESS					= 1,
		CS_INTEGRATING					= 2,
		CS_INTEGRATION_COMPLETE			= 3
	}
}
