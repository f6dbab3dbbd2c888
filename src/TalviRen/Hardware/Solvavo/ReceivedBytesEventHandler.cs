/*
 * Callback type receiving a raw array of received bytes.
 */
using TalviRen;

namespace TalviRen.Hardware.Solvavo {
	public delegate void ReceivedBytesEventHandler(byte[] bytes);
}
