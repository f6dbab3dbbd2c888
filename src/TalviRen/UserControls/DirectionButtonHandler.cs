/*
 * Delegate signature that passes a sender and a DirectionButton value, which may combine several
 * flags.
 */
using TalviRen.UserControls;

namespace TalviRen.UserControls
{
    public delegate void DirectionButtonHandler(object sender, DirectionButton direction);
}
