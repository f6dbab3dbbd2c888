/*
 * Delegate types for sky viewer mouse clicks and moves. A click reports the position in three
 * coordinate frames, along with a name and an optional magnitude.
 */
using TalviRen.Astro;

namespace TalviRen
{
    public delegate void SkyViewerMouseClickEventHandler(AltAz altAz, RaDec raDec, HaDec haDec, string name,
        bool hasMag, double mag);

    public delegate void SkyViewerMouseMoveEventHandler(AltAz altAz);
}
