/*
 * Computes the sun's position from a low-precision series in Julian centuries since J2000:
 * GetLonEpsilon gives the true longitude and the obliquity for the date, and GetRaDec and GetRect
 * turn these into equatorial angles or a vector, taking the ecliptic latitude as zero.
 */
using System;
using TalviRen.Maths;

namespace TalviRen.Astro
{
    public class Sun
    {
        public const double AstronomicalUnitKm = 1.49597871e8;

        public RaDec GetRaDec(double jd)
        {
            double lonRad, epsilonRad;
            GetLonEpsilon(jd, out lonRad, out epsilonRad);

            double ra = Math.Atan2(Math.Cos(epsilonRad)*Math.Sin(lonRad), Math.Cos(lonRad));
            double dec = Math.Asin(Math.Sin(epsilonRad)*Math.Sin(lonRad));

            Angle raAngle = Angle.FromRads(ra);
            raAngle.RerangeDegs(0, 360);
            Angle decAngle = Angle.FromRads(dec);
            return new RaDec(raAngle, decAngle);
        }

        /// <summary>
        /// Always places the sun at exactly one astronomical unit, in km, so only its direction
        /// follows jd.
        /// </summary>
        public Vector3 GetRect(double jd)
        {
            double lonRad, epsilonRad;
            GetLonEpsilon(jd, out lonRad, out epsilonRad);

            // Calculate rectangular coordinates.
            double x = Math.Cos(lonRad)*AstronomicalUnitKm;
            double y = Math.Cos(epsilonRad) * Math.Sin(lonRad) * AstronomicalUnitKm;
            double z = Math.Sin(epsilonRad)*Math.Sin(lonRad)*AstronomicalUnitKm;

            return new Vector3(x, y, z);
        }

        private void GetLonEpsilon(double jd, out double lonRad, out double epsilonRad)
        {
            // Julian centuries since JD 2451545.0; there t = 0 and the mean longitude is
            // 280.46646°.
            double t = (jd - 2451545.0)/36525.0;
            double tSquared = t * t;
            double l0 = 280.46646 + 36000.76983 * t + 0.0003032 * tSquared;
            double m = 357.52911 + 35999.05029 * t - 0.0001537 * tSquared;
            // Eccentricity of Earth.
            double e = 0.016708634 - 0.000042037*t - 0.0000001267*tSquared;

            double mRad = m*System.Math.PI/180.0;
            // Equation of centre in degrees, added to the mean longitude to give the true
            // longitude; the result is not wrapped, and only its sine and cosine are used.
            double c = (1.914602 - 0.004817*t - 0.000014*tSquared)*System.Math.Sin(mRad) + (0.019993 - 0.000101*t)*System.Math.Sin(2*mRad) + 0.000289*System.Math.Sin(3*mRad);

            lonRad = (l0 + c)*System.Math.PI/180.0;

            epsilonRad = Obliquity.MeanObliquity(jd).Rads;
        }
    }
}
