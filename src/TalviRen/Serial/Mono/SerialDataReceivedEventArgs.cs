using System;

namespace TalviRen.Serial.Mono
{
    /// <summary>
    /// Event data for DataReceived.
    /// </summary>
    public class SerialDataReceivedEventArgs : EventArgs
    {
    }
}
