/*
 * Each direction is a separate bit under Flags, so combinations are valid, for example Up|Left is
 * 5.
 */
namespace TalviRen.UserControls
{
    [System.Flags]
    public enum DirectionButton
    {
        None = 0,
        Up = 1,
        Down = 2,
        Left = 4,
        Right = 8,
        Stop = 16
    }
}
