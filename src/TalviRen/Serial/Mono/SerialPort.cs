using System;
using System.IO.Ports;

#if NET_2_0
#endif
using System.Runtime.Remoting.Lifetime;
using Microsoft.Win32.SafeHandles;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace TalviRen.Serial.Mono
{
    public class SerialErrorReceivedEventArgs : EventArgs
    {
        private SerialError eventType;

        internal SerialErrorReceivedEventArgs(SerialError eventType)
        {
            this.eventType = eventType;
        }

        public SerialError EventType
        {
            get { return eventType; }
        }
    }

    public class SerialPinChangedEventArgs : EventArgs
    {
        private SerialPinChange eventType;

        internal SerialPinChangedEventArgs(SerialPinChange eventType)
        {
            this.eventType = eventType;
        }

        public SerialPinChange EventType
        {
            get { return eventType; }
        }
    }
}
