/*
 * Ushort shutter commands 0 to 5; the default 0 leaves the shutter as it is.
 */
namespace TalviRen.Hardware.SBIG {
	public enum SbigShutterCommand : ushort {
		SC_LEAVE_SHUTTER		= 0,
		SC_OPEN_SHUTTER			= 1,
		SC_CLOSE_SHUTTER		= 2,
		SC_INITIALIZE_SHUTTER	= 3,
		SC_OPEN_EXT_SHUTTER     = 4,
		SC_CLOSE_EXT_SHUTTER	= 5
	}
}
