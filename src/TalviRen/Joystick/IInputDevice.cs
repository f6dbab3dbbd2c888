/*
 * Input device contract exposing a description and an InputDeviceType.
 */
namespace TalviRen.Joystick
{
    public interface IInputDevice
    {
        string Description { get; }
        InputDeviceType DeviceType { get; }
    }
}
