/*
 * Received data kinds: Chars is 1 and Eof is 2, so zero is unnamed.
 */
namespace TalviRen.Serial.Mono
{
    public enum SerialData
    {
        Chars = 1,
        Eof = 2
    }
}
