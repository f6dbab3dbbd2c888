/*
 * Declares the contract for a motion controller that exposes an array of axes. Each axis can be
 * enabled or disabled, have its encoder positions set, be driven along a path, at a velocity or to
 * a position, and be stopped. Each axis also reports status and its sensor and encoder
 * capabilities. Positions are given in ticks and rates in ticks per second.
 */
namespace PWI4Core.Drivers.MotionController
{
    public interface IMotionController
    {
        IMotionControllerAxis[] Axis { get; }
        double NumAxes { get; }
    }

    public interface IMotionControllerAxis
    {
        void EnableMotor();
        void DisableMotor();

        void SetMotorEncoderPosition(double positionTicks);
        void SetAxisEncoderPosition(double positionTicks);

        /// <summary>
        /// Each call supplies a servo-clock time together with the position and rate the axis
        /// should have at that time.
        /// </summary>
        void FollowPath(double servoClockSeconds, double positionTicks, double rateTicksPerSecond);
        void MoveMotorAtVelocity(double rateTicksPerSecond);
        void GotoMotorPosition(double positionTicks);

        void Stop();

        MotionControllerAxisStatus GetStatus();

        double MotorTicksPerRev { get; }
        double AxisEncoderTicksPerRev { get; }
        bool HasAxisEncoder { get; }
        bool HasPositiveLimitSensor { get; }
        bool HasNegativeLimitSensor { get; set; }
        bool HasHomeSensor { get; }
        bool HasMotorCurrent { get; }
    }
}
