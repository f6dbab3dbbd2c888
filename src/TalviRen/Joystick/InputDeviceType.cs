/*
 * Three input device kinds; Keyboard is listed first and so is the default.
 */
using NLog;

namespace TalviRen.Joystick
{
    public enum InputDeviceType
    {
        Keyboard,
        Mouse,
        Hid
    }
}
