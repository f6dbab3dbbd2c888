namespace TalviRen.Astro
{
    /// <summary>
    /// Obliquity of the ecliptic.
    /// </summary>
    public static class Obliquity
    {
        /// <summary>
        /// Mean obliquity (IAU 1980 polynomial, Meeus 22.2) for the Julian date.
        /// </summary>
        public static Angle MeanObliquity(double jd)
        {
            double t = (jd - 2451545.0) / 36525.0;
            double arcsec = 84381.448 - 46.8150 * t - 0.00059 * t * t + 0.001813 * t * t * t;
            return Angle.FromDegs(arcsec / 3600.0);
        }
    }
}
