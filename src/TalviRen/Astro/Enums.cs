/*
 * Enumerations for instrument placement, mount type and solar-system bodies. Members number from
 * zero in the order they are declared.
 */
namespace TalviRen.Astro
{
    public enum InstrumentLocation
    {
        FixedOTA,
        FixedNasmyth1,
        FixedNasmyth2,
        Coude
    }

    public enum MountType
    {
        Equatorial,
        GEM,
        AltAz
    }

    public enum PlanetNames
    {
        Sun,
        Mercury,
        Venus,
        Earth,
        Mars,
        Jupiter,
        Saturn,
        Uranus,
        Neptune,
        Pluto,
        Moon,
        EarthTopo
    }
}
