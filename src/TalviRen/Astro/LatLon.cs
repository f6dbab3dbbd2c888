namespace TalviRen.Astro
{
    /// <summary>
    /// Observer site: geodetic latitude, and longitude positive east (negative west).
    /// </summary>
    public class LatLon
    {
        public LatLon(Angle latitude, Angle longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public Angle Latitude { get; private set; }

        public Angle Longitude { get; private set; }

        /// <summary>
        /// Local mean sidereal time at this longitude.
        /// </summary>
        public Angle Lmst(double jd)
        {
            return AstroTime.Lmst(jd, Longitude);
        }
    }
}
