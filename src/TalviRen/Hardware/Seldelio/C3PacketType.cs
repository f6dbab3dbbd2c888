/*
 * Packet type codes listed out of numeric order; Unknown is 0, which is the default value.
 */
namespace TalviRen.Hardware.Seldelio
{
    public enum C3PacketType
    {
        Unknown = 0,
        Ascii = 1,
        ReadObject = 164,
        WriteObject = 196,
        WriteIec61131Block = 212,
        ReadResponse = 5,
        PosAck = 6,
        NegAck = 7
    }
}
