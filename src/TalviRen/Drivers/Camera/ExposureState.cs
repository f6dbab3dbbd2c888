/*
 * Three camera exposure phases; Idle is listed first, so it is the default value.
 */
namespace TalviRen.Drivers.Camera
{
    public enum ExposureState
    {
        Idle,
        Exposing,
        ReadyForDownload
    }
}
