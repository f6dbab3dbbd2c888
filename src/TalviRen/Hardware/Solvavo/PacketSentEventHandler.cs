/*
 * Callback type taking the SolvavoPacket that was sent.
 */
using TalviRen;

namespace TalviRen.Hardware.Solvavo {
	public delegate void PacketSentEventHandler(SolvavoPacket packet);
}
