/*
 * Each signal has a distinct power-of-two value, so values can be combined bitwise.
 */
namespace TalviRen.Serial.Mono
{
    internal enum SerialSignal
    {
        None = 0,
        Cd = 1,
        Cts = 2,
        Dsr = 4,
        Dtr = 8,
        Rts = 16
    }
}
