namespace PWI4Core.Drivers.MotionController
{
    /// <summary>
    /// Status snapshot of one motion axis, as IMotionControllerAxis.GetStatus returns it.
    /// </summary>
    public class MotionControllerAxisStatus
    {
    }
}
