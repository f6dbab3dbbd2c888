namespace TalviRen.Serial.Mono
{
    /// <summary>
    /// Represents the method that will handle the serial ErrorReceived events
    /// </summary>
    /// <param name="sender">The <seealso cref="SerialPort"/> object that fired the event</param>
    /// <param name="e">Event data that was fired with the event</param>
    public delegate void SerialErrorReceivedEventHandler(object sender, SerialErrorReceivedEventArgs e);
}
