namespace TalviRen.Astro
{
    /// <summary>
    /// Hour angle and declination of an object for a site.
    /// </summary>
    public class HaDec
    {
        public HaDec()
            : this(Angle.FromRads(0), Angle.FromRads(0))
        {
        }

        public HaDec(Angle ha, Angle dec)
        {
            Ha = ha;
            Dec = dec;
        }

        public Angle Ha { get; set; }

        public Angle Dec { get; set; }

        /// <summary>
        /// RA is the site's LMST less the hour angle, wrapped into 0 to 24 hours.
        /// </summary>
        public RaDec ToRaDec(LatLon site, double jd)
        {
            Angle ra = site.Lmst(jd) - Ha;
            return new RaDec(ra.RerangeHours(0.0, 24.0), Dec);
        }

        /// <summary>
        /// Topocentric altitude and azimuth (from north through east), the inverse of
        /// AltAz.ToHaDec.
        /// </summary>
        public AltAz ToAltAz(LatLon site)
        {
            Angle lat = site.Latitude;
            Angle alt = Angle.Asin(Angle.Sin(lat) * Angle.Sin(Dec) + Angle.Cos(lat) * Angle.Cos(Dec) * Angle.Cos(Ha));
            // Azimuth from the south, as AltAz.ToHaDec measures it, then turned to the north.
            Angle southAz = Angle.Atan2(Angle.Sin(Ha), Angle.Cos(Ha) * Angle.Sin(lat) - Angle.Tan(Dec) * Angle.Cos(lat));
            Angle az = southAz + Angle.FromDegs(180);
            return new AltAz(alt, az.RerangeDegs(0, 360));
        }
    }
}
