/*
 * Groups the fan enable, shutter command and LED state into one control request.
 */
namespace TalviRen.Hardware.SBIG {
	public struct MiscellaneousControlParams {
		public ushort fanEnable;
		public SbigShutterCommand shutterCommand;
		public LedState ledState;
	}
}
