/*
 * Pin change values are powers of two, 8, 16, 32 and 64 and then 256, so each takes its own bit.
 */
namespace TalviRen.Serial.Mono
{
    public enum SerialPinChange
    {
        CtsChanged  = 8,
        DsrChanged  = 16,
        CDChanged   = 32,
        Break       = 64,
        Ring        = 256
    }
}
