/*
 * Outcomes of scanning bytes for a packet: one good-checksum result and six failure reasons.
 */
namespace TalviRen.Hardware.Solvavo {
	public enum PacketScannerResult {
		PacketWithGoodChecksum,
		PacketWithBadChecksum,
		SomNotFound,
		NotEnoughBytes,
		TooLong,
		InvalidLength,
		SawNextSom
	}
}
