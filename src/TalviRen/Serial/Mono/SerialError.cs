/*
 * Serial error values are powers of two, 1 through 8 and then 256, so they can be combined as
 * bits.
 */
namespace TalviRen.Serial.Mono
{
    public enum SerialError
    {
        RXOver  =1,
        Overrun =2,
        RXParity=4,
        Frame   =8,
        TXFull  =256
    }
}
