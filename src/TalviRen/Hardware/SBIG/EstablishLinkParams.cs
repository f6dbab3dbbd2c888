/*
 * Holds a single ushort field for the establish link request.
 */
namespace TalviRen.Hardware.SBIG {
	public struct EstablishLinkParams {
		public ushort sbigUseOnly;
	}
}
