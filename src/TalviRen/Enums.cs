/*
 * Shared enumerations for data types, angle units, notification levels and horizon drawing modes.
 */
namespace TalviRen
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a named data type.
    /// </summary>
    public enum SdoDataType
    {
        Bool = 1,
        S8 = 2,
        S16 = 3,
        S32 = 4,
        U8 = 5,
        U16 = 6,
        U32 = 7,
        Float = 8,
        String = 9
    }

    public enum AngleUnit
    {
        Ticks,
        Radians,
        Degrees,
        Arcminutes,
        Arcseconds
    }

    public enum NotificationLevel
    {
        Warning,
        Error
    }

    public enum HorizonDrawMode
    {
        None,
        FlatLine,
        Freehand,
        Lines
    }
}
