/*
 * Delegate signature for handlers that take a sender and SerialPinChangedEventArgs.
 */
namespace TalviRen.Serial.Mono
{
    public delegate void SerialPinChangedEventHandler(object sender, SerialPinChangedEventArgs e);
}
