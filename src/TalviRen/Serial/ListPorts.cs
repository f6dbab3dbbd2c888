/*
 * Lists serial ports keyed by name. On Windows it uses the SetupAPI enumeration, which fills in
 * hardware details; elsewhere it uses the Mono port names and fills in only Name.
 */
using System;
using System.Collections.Generic;

namespace TalviRen.Serial
{
    public class ListPorts
    {
        public static Dictionary<string, SerialPortInfo> GetSerialPorts()
        {
            if (Platform.IsWindows)
            {
                return ListPortsWin32.GetSerialPortsWin32();
            }
            else
            {
                Dictionary<string, SerialPortInfo> result = new Dictionary<string, SerialPortInfo>();
                
                // Off Windows these are full /dev paths such as /dev/ttyUSB0, in sorted order.
                String[] names = Mono.SerialPort.GetPortNames();
                foreach (String name in names)
                {
                    var info = new SerialPortInfo();
                    info.Name = name;
                    result[name] = info;
                }

                return result;
            }
        }
    }
}
