/*
 * Four named configurations, numbered 0 to 3, pairing SwitchX or SwitchD with mode off or on.
 */
namespace TalviRen.Hardware.Joystick {
    public enum LogitechF710Configuration {
        SwitchX_ModeOff = 0,
        SwitchX_ModeOn = 1,
        SwitchD_ModeOff = 2,
        SwitchD_ModeOn = 3
    }
}
