/*
 * Handshake modes 0 to 3; value 3 combines RequestToSend (2) and XOnXOff (1).
 */
namespace TalviRen.Serial.Mono
{
    public enum Handshake
    {
        None = 0,
        XOnXOff = 1,
        RequestToSend = 2,
        RequestToSendXOnXOff = 3
    }
}
