/*
 * Pad interaction states: None, hovering over or pressing a direction, or hovering over or
 * dragging the rotation handle.
 */
namespace TalviRen.UserControls
{
    internal enum DirectionPadState
    {
        None,
        HoveringOverDirection,
        DirectionPressed,
        HoveringOverRotationHandle,
        DraggingRotationHandle
    }
}
