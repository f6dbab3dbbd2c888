namespace TalviRen.Joystick
{
    /// <summary>
    /// One game pad listed by an IJoystickDriver.
    /// </summary>
    public class JoystickDevice : IInputDevice
    {
        public JoystickDevice(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }

        public InputDeviceType DeviceType { get { return InputDeviceType.Hid; } }
    }
}
