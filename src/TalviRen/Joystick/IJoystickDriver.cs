/*
 * Driver contract exposing its list of JoystickDevice instances.
 */
using System.Collections.Generic;
using NLog;

namespace TalviRen.Joystick
{
    public interface IJoystickDriver
    {
        IList<JoystickDevice> Joysticks { get; }
    }  
}
