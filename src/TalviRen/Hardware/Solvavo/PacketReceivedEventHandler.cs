/*
 * Callback type taking one received SolvavoPacket.
 */
using TalviRen;

namespace TalviRen.Hardware.Solvavo {
	public delegate void PacketReceivedEventHandler(SolvavoPacket packet);
}
