/*
 * Callback type receiving the raw bytes that are about to be sent.
 */
using TalviRen;

namespace TalviRen.Hardware.Solvavo {
	public delegate void SendingBytesEventHandler(byte[] bytes);
}
