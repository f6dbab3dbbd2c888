using TalviRen.Maths;

namespace TalviRen.Astro
{
    // http://en.wikisource.org/wiki/Page:The_Astronomical_Almanac_for_the_year_2010.djvu/426
    // http://en.wikisource.org/wiki/Page:The_Astronomical_Almanac_for_the_year_2010.djvu/427

    public class Refraction
    {
        /// <summary>
        /// Refraction correction when converting refraction perfect celestial coordinates
        /// to observed coordinates, using P = 1010 mbar and T = 10°C in the formula from 
        /// Bennett.
        /// </summary>
        public static double RefractDeltaAlt(double altitudeDegs, double pressureMbar, double tempC)
        {
            // Bennett's cotangent form, giving arcminutes; the 7.31/(alt + 4.4) term keeps it
            // finite near the horizon but it diverges at alt = -4.4.
            double r = 1.0/System.Math.Tan(MathUtil.DegsToRads(altitudeDegs + 7.31/(altitudeDegs + 4.4)));
            // Small correction that uses r in arcminutes.
            r = r - 0.06*System.Math.Sin(MathUtil.DegsToRads(14.7*r + 13.0));
            // Scales from the reference 1010 mbar and 10 C (283 K); at 1010 mbar and 10 C the
            // factor is exactly 1.
            r *= (pressureMbar/1010.0)*(283.0/(273.0 + tempC));
            // Converts arcminutes to degrees, the unit the caller adds to altitude.
            r /= 60.0;
            return r;
        }
    }
}
