/*
 * Callback type reporting a scanner result and how many bytes are to be discarded.
 */
namespace TalviRen.Hardware.Solvavo
{
    public delegate void DiscardedBytesEventHandler(PacketScannerResult reason, int numBytesToDiscard);
}
