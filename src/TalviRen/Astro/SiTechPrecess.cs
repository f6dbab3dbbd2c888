/*
 * Precesses equatorial coordinates between two epochs with van Flandern's polynomial angles,
 * taking either Julian days or DateTime values, which are reduced to the Julian day at 0h of each
 * calendar date and handed to the Julian-day overload. A separate nutation region adjusts a
 * mutable Coordinates pair in place: Nutate and Aberrate each take the obliquity from a polynomial
 * in T, Nutate adds the nutation terms from NutationConst, and Aberrate applies annual aberration
 * using the sun's longitude and Earth's orbital eccentricity from SunLonAndEcc. Precess calls
 * neither of them.
 */
using System;
using TalviRen.Maths;

/// <summary>
/// Precession code copied from SiTech.
/// </summary>
namespace TalviRen.Astro
{
    /// <summary>
    /// Every method is static and the coefficient arrays are only read, so no state carries between
    /// calls.
    /// </summary>
    public class SiTechPrecess
    {
        /// <summary>
        /// Annual aberration constant, in radians.
        /// </summary>
        private const double AbConst = 9.936508497454117e-05;

        /// <summary>
        /// Only Year, Month and Day are read, so time of day and DateTimeKind are ignored and both
        /// epochs fall at 0h. January and February count as months 13 and 14 of the previous year,
        /// which puts any leap day at the end of the counted year.
        /// </summary>
        public static void Precess(double fromRaRads, double fromDecRads, out double toRaRads, out double toDecRads, DateTime fromTime, DateTime toTime)
        {
            /* convert to jd's */
            double y = fromTime.Year;
            double m = fromTime.Month;
            double d = fromTime.Day;
            if (m <= 2.0) {
                 y--;
                 m += 12.0;
            }
            // Gregorian correction b = 2 - a + floor(a/4), applied for every date. Example, 1 Jan
            // 2000: y = 1999, m = 13, a = 19, b = -13, c = 730134, e = 428, so -13 + 730134 + 1 +
            // 428 + 1720994.5 = 2451544.5.
            double a = Math.Floor(y/100.0);
            double b = 2.0 - a + Math.Floor(a/4.0);
            double c = Math.Floor(365.25*y);
            double e = Math.Floor(30.6001*(m+1));
            double fromJd = b + c + d + e + 1720994.50;

            // Same conversion for the target date; the two blocks must stay identical or the two
            // epochs would be counted differently.
            y = toTime.Year;
            m = toTime.Month;
            d = toTime.Day;
            if (m <= 2.0)
            {
                y--;
                m += 12.0;
            }
            a = Math.Floor(y/100.0);
            b = 2.0 - a + Math.Floor(a/4.0);
            c = Math.Floor(365.25*y);
            e = Math.Floor(30.6001*(m+1));
            double toJd = b + c + d + e + 1720994.50;

            Precess(fromRaRads, fromDecRads, out toRaRads, out toDecRads, fromJd, toJd);
        }

        /// <summary>
        /// T is Julian centuries from J2000.0 to the starting epoch and t is centuries from start
        /// to target, so the three angles below scale with t and vanish when fromJd equals toJd.
        /// </summary>
        public static void Precess(double fromRaRads, double fromDecRads, out double toRaRads, out double toDecRads, double fromJd, double toJd)
        {
             /* TrueEqu.cpp - converts a past equinox pos. to a future one */
                /* Peter Duffett-Smith, Practical Astronomy With Your Calculator,
                   Second Ed, Cambridge University Press, 1981, ISBN 0 521 24650 5 */
                /* ra and dec both in radians */
                /* in: fromJd, toJd as dynamical Julian days */
                /* calculates precession using van Flandern,  Astron. J. 97, p1174 , 1989 */

            double T = (fromJd-2451545.0)/36525.0;
            double Tsquared = T*T;
            double t = (toJd-fromJd)/36525.0;
            double tsquared = t*t;
            double tcubed = tsquared*t;
            /* van Flandern, 1989 */
            double z = (2306.2181 + 1.39656*T - 0.000139*Tsquared)*t + (0.30188 - 0.000034*T)*tsquared + 0.017988*tcubed;
            double zeta = (2306.2181 + 1.39656*T - 0.000138*Tsquared)*t + (1.09468 + 0.000066*T)*tsquared + 0.018203*tcubed;
            double teta = (2004.3109 - 0.8533*T - 0.000217*Tsquared)*t - (0.42665 + 0.000217*T)*tsquared - 0.041833*tcubed;

            // The polynomials give arcseconds and the trig below needs radians. Example, one
            // century forward from J2000 (T = 0, t = 1): z ≈ 2306.2181 + 0.30188 + 0.017988 ≈
            // 2306.54″ and teta ≈ 2004.3109 - 0.42665 - 0.041833 ≈ 2003.84″.
            z = MathUtil.ArcsecToRads(z);
            zeta = MathUtil.ArcsecToRads(zeta);
            teta = MathUtil.ArcsecToRads(teta);

            // The starting RA is shifted by z and the point is tilted through teta; A, B, C are
            // the components of the rotated unit vector, C being the sine of the new Dec. With all
            // three angles zero, atan2(A, B) returns the input RA and asin(C) the input Dec.
            double A = Math.Cos(fromDecRads)*Math.Sin(fromRaRads+z);
            double B = Math.Cos(teta)*Math.Cos(fromDecRads)*Math.Cos(fromRaRads+z) - Math.Sin(teta)*Math.Sin(fromDecRads);
            double C = Math.Sin(teta)*Math.Cos(fromDecRads)*Math.Cos(fromRaRads+z) + Math.Cos(teta)*Math.Sin(fromDecRads);

            toRaRads = Math.Atan2(A, B) + zeta;
            // Atan2 gives -π..π and zeta is added to it; a single step of 2π either way brings the
            // RA back into 0..2π.
            if (toRaRads < 0) toRaRads += (Math.PI*2.0);
            if (toRaRads > (Math.PI*2.0)) toRaRads -= (Math.PI*2.0);
            toDecRads = Math.Asin(C);
        }


        #region nutation

        /// <summary>
        /// Obliquity of the ecliptic, in radians.
        /// </summary>
        private static double Obliquity(double T)
        {
            // T is divided by 100, so if T counts Julian centuries the polynomial runs in units of
            // 10,000 years; at T = 0 it gives 84381.448″, about 23.4393°. Degree 10 uses all 11
            // coefficients of OblPoly.
            double t = T/100.0;
            return MathUtil.ArcsecToRads(EvalPoly(OblPoly, 10, t));
        }

        /// <summary>
        /// Evaluates a polynomial P of degree n at x. The
        /// coefficients are in P[k], where P[0] is the
        /// constant term.
        /// </summary>
        private static double EvalPoly(double[] P, int n, double x)
        {
            // Horner's rule from the highest coefficient down; n must be at most P.Length - 1.
            // Example P = {1, 2, 3}, n = 2, x = 10: 3, then 3·10 + 2 = 32, then 32·10 + 1 = 321.
            double y = P[n];
            while (n-- > 0) y = y * x + P[n];
            return y;
        }

        /// <summary>
        /// Polynomial coefficients for obliquity of ecliptic, in arcseconds.
        /// </summary>
        private static double[] OblPoly = new double[] {
           84381.448,  -4680.93, -1.55,  1999.25,  -51.38,  -249.67,
            -39.05,      7.12,   27.87,    5.79,    2.45
        };

        /// <summary>
        /// Polynomial coefficients for periodic terms in the
        /// nutation: The longitude of the ascending node of the
        /// mean lunar orbit on the ecliptic, measured from the
        /// mean equinox of the date.
        /// </summary>
        private static double[] POm = new double[] { 125.0445222, -1934.1362608,  0.00207833,  0.000002220000000 };

        /// <summary>
        /// Mean anomaly of the sun, from TTop reference
        /// 1996 Almanac, p. B18; the series below calls it Ms.
        /// </summary>
        private static double[] PMSun = new double[] { 357.5277233,  35999.05034,   -0.0001603,  -0.00000333 };

        /// <summary>
        /// Mean anomaly of the moon; the series below calls it Mm.
        /// </summary>
        private static double[] PMMoon = new double[] { 134.9629814,  477198.8673981, 0.0086972,  0.0000177778 };

        /// <summary>
        /// F = L - Omega; L = mean longitude of the moon
        /// </summary>
        private static double[] PF = new double[] { 93.2719103,  483202.0175381,  -0.0036825,  0.0000030556 };

        /// <summary>
        /// Mean elongation of the moon.
        /// </summary>
        private static double[] PD = new double[] { 297.8503631,  445267.1114800,  -0.0019142,  0.0000052778 };

        // coordinate pair
        internal class Coordinates
        {
            /// <summary>
            /// A longitude-like angle in radians; depending on the method it carries RA, ecliptic
            /// longitude, the sun's longitude or the nutation in longitude.
            /// </summary>
            internal double HrAz;
            /// <summary>
            /// The paired value: Dec or ecliptic latitude in radians, but Earth's orbital
            /// eccentricity after SunLonAndEcc and the nutation in obliquity after NutationConst.
            /// </summary>
            internal double DecAlt;
        };

        /// <summary>
        /// Longitude of the sun (HrAz, radians) and eccentricity of the Earth's orbit (DecAlt).
        /// </summary>
        private static void SunLonAndEcc(double T, Coordinates c)
        {
            // Mean longitude L and mean anomaly M are polynomials in T in degrees, converted to
            // radians.
            double L = MathUtil.DegsToRads(280.46646 + T*(36000.76983 + T*0.0003032));
            double M = MathUtil.DegsToRads(357.5291 + T*(35999.05028 - T*0.0001561));
            c.DecAlt = 0.016708617 - T*(4.204e-05 + T*1.236e-07);
            double e2 = c.DecAlt*c.DecAlt;
            // Equation of centre as a series in e: (2e - e³/4) sin M + (5/4) e² sin 2M + (13/12)
            // e³ sin 3M. With e ≈ 0.0167 the leading coefficient is about 0.0334 rad, about
            // 1.915°.
            double C = c.DecAlt*(2.0 - 0.25*e2)*Math.Sin(M) + 1.25*e2*Math.Sin(2*M) + 1.0833333333*c.DecAlt*e2*Math.Sin(3*M);
            c.HrAz = L + C;
        }

        /// <summary>
        /// Correct for annual aberration in true apparent place.
        /// </summary>
        internal static void Aberrate(Coordinates c, double T)
        {
            // The obliquity of ecliptic.
            double Obl = Obliquity(T);

            // c is read as RA and Dec in radians; every sine and cosine of the incoming values is
            // taken before either coordinate changes, so the Dec correction below still uses the
            // original RA.
            double CosObl = Math.Cos(Obl),
                   SinObl = Math.Sin(Obl);

            double CosDa = Math.Cos(c.HrAz),
                   SinDa = Math.Sin(c.HrAz);

            double CosDe = Math.Cos(c.DecAlt),
                   SinDe = Math.Sin(c.DecAlt);


            // The longitude and eccentricity of sun.
            Coordinates sun = new Coordinates();
            // sun.HrAz receives the sun's longitude and sun.DecAlt the eccentricity, not a
            // latitude.
            SunLonAndEcc(T, sun);
            double CosDl = Math.Cos(sun.HrAz),
                   SinDl = Math.Sin(sun.HrAz);

            // modify with Bessel-Newcomb E-term.
            double p = MathUtil.DegsToRads(102.93735 + T*(1.71954 + T*0.00046));
            // The E-term subtracts e·(cos p, sin p), with p the angle computed just above, from
            // the sun's direction.
            CosDl -= sun.DecAlt*Math.Cos(p);
            SinDl -= sun.DecAlt*Math.Sin(p);

            // AbConst is about 20.50″ (9.9365e-5 rad × 206264.8). The RA shift is divided by cos
            // Dec, so it grows without bound toward the poles.
            c.HrAz -= AbConst*(CosDa*CosDl*CosObl+SinDa*SinDl)/CosDe;
            double LonE = CosDl*(SinObl*CosDe-SinDa*SinDe*CosObl)+CosDa*SinDe*SinDl;
            c.DecAlt -= AbConst*LonE;
        }

        /// <summary>
        /// adjust for nutation in true apparent position.
        /// </summary>
        internal static void Nutate(Coordinates c, double T)
        {
            // nut.HrAz and nut.DecAlt come back as the nutation in longitude and in obliquity, in
            // radians.
            double Obl = Obliquity(T);
            Coordinates nut = new Coordinates();
            NutationConst(T, nut);
            double CosObl = Math.Cos(Obl);
            double SinObl = Math.Sin(Obl);

            double Da = Math.Cos(c.HrAz);
            double Dl = Math.Sin(c.HrAz);
            // 1.54 rad is about 88.2°. Below it the first-order RA and Dec shifts are used; they
            // contain tan Dec, which grows without bound toward the poles, so past it the point is
            // rotated to ecliptic coordinates and back instead.
            if (Math.Abs(c.DecAlt) < 1.54)  // less than about 88 degrees
            {
                c.HrAz += (CosObl + SinObl*Dl*Math.Tan(c.DecAlt)) * nut.HrAz;
                // Both RA steps use the Dec from before the update, and the Dec update uses Da and
                // Dl from the original RA; moving the Dec update above them would change the
                // result.
                c.HrAz -= (Da*Math.Tan(c.DecAlt)) * nut.DecAlt;
                c.DecAlt += (SinObl*Da * nut.HrAz + Dl*nut.DecAlt);
            }
            else
            {
                // close to poles
                EclToEqu(c.HrAz, c.DecAlt, -Obl, c);
                // The first call, with -Obl, left ecliptic longitude and latitude in c; this call
                // reads them as arguments before EclToEqu overwrites c, adds the nutation in
                // longitude, and returns to equatorial with the obliquity raised by the nutation
                // in obliquity.
                EclToEqu(c.HrAz+nut.HrAz, c.DecAlt, Obl+nut.DecAlt, c);
            }
        }

        /// <summary>
        /// equatorial to ecliptic or reverse
        /// </summary>
        private static void EclToEqu(double l, double b, double Obl, Coordinates c)
        {
            // Rotates about the x axis by Obl: a positive Obl takes ecliptic to equatorial, a
            // negative one the reverse. l and b go into trig locals before c is written, so c's
            // own fields may be passed in.
            double SinObl = Math.Sin(Obl);
            double CosObl = Math.Cos(Obl);

            double Sl = Math.Sin(l);
            double Cl = Math.Cos(l);

            double Sb = Math.Sin(b);
            double Cb = Math.Cos(b);

            c.HrAz = Math.Atan2(Cb*Sl*CosObl-Sb*SinObl, Cb*Cl);
            if (c.HrAz < 0) c.HrAz += 2*Math.PI;

            c.DecAlt = Math.Asin(Sb*CosObl+Cb*SinObl*Sl);
        }

        private static double Mod2Pi(double x)
        {
            // Uses Floor, so negative inputs wrap upward too: x = -1 gives -1 - (-1)·2π ≈ 5.283.
            return (x - Math.Floor(x/(2*Math.PI))*Math.PI*2);
        }

        /// <summary>
        /// calculate the nutation constants
        /// Peter Duffett-Smith - Astronomy With Your Calculator, 2nd Ed., pp. 28+
        /// </summary>
        private static void NutationConst(double T, Coordinates c)
        {
            // Each fundamental argument is a cubic in T in degrees (Om falls by about 1934.1° per
            // unit of T), converted to radians and wrapped into 0..2π.
            double t = EvalPoly(POm, 3, T);
            t = MathUtil.DegsToRads(t);
            double Om = Mod2Pi(t);
            t = EvalPoly(PMSun, 3, T);
            t = MathUtil.DegsToRads(t);
            double Ms = Mod2Pi(t);
            t = EvalPoly(PMMoon, 3, T);
            t = MathUtil.DegsToRads(t);
            double Mm = Mod2Pi(t);
            t = EvalPoly(PF, 3, T);
            t = MathUtil.DegsToRads(t);
            double F = Mod2Pi(t);
            t = EvalPoly(PD, 3, T);
            t = MathUtil.DegsToRads(t);
            double D = Mod2Pi(t);

            // Nutation in longitude as a sum of periodic terms with coefficients in arcseconds,
            // some with a linear T part. At T = 0, Om ≈ 125.04°, so the leading term alone gives
            // -17.1996 × sin 125.04° ≈ -14.08″.
            c.HrAz =  (-0.01742*T - 17.1996)*Math.Sin(Om)
                      + (-1.3187 - 0.00016*T)*   Math.Sin(2*F  - 2*D     + 2*Om)
                      + (-0.2274 - 0.00002*T)*   Math.Sin(2*F            + 2*Om)
                      + (+0.2062 + 0.00002*T)*   Math.Sin(               + 2*Om)
                      + (+0.1426 - 0.00034*T)*   Math.Sin(Ms)
                      + (+0.0712 + 0.00001*T)*   Math.Sin(Mm)
                      + (-0.0517 + 0.00012*T)*   Math.Sin(Ms     + 2*F  - 2*D     + 2*Om)
                      + (-0.0386 - 0.00004*T)*   Math.Sin(2*F            + Om)
                      - 0.0301*   Math.Sin(Mm     + 2*F            + 2*Om)
                      + (+0.0217 - 0.00005*T)*   Math.Sin(-Ms    + 2*F  - 2*D     + 2*Om)
                      - 0.0158*   Math.Sin(Mm            - 2*D)
                      + (+0.0129 + 0.00001*T)*   Math.Sin(2*F  - 2*D     + Om)
                      +0.0123*   Math.Sin(-Mm    + 2*F            + 2*Om)
                      +0.0063*   Math.Sin(2*D)
                      + (+0.0063 + 0.00001*T)*   Math.Sin(Mm           + Om)
                      -0.0059*   Math.Sin(-Mm    + 2*F    + 2*D     + 2*Om)
                      + (-0.0058 - 0.00001*T)*   Math.Sin(-Mm          + Om)
                      -0.0051*   Math.Sin(Mm     + 2*F            + Om)
                      +0.0048*   Math.Sin(2*Mm   - 2*D)
                      +0.0046*   Math.Sin(-2*Mm  + 2*F            + Om)
                      -0.0038*   Math.Sin(2*F    + 2*D     + 2*Om)
                      -0.0031*   Math.Sin(2*Mm   + 2*F            + 2*Om)
                      +0.0029*   Math.Sin(2*Mm)
                      +0.0029*   Math.Sin(Mm     + 2*F    - 2*D     + 2*Om)
                      +0.0026*   Math.Sin(2*F)
                      -0.0022*   Math.Sin(2*F    - 2*D)
                      +0.0021*   Math.Sin(-Mm    + 2*F            + Om)
                      + (+0.0017 - 0.00001*T)*   Math.Sin(2*Ms)
                      +0.0016*   Math.Sin(-Mm    + 2*D    + Om)
                      + (-0.0016 + 0.00001*T)*   Math.Sin(2*Ms   + 2*F  - 2*D     + 2*Om)
                      -0.0015*   Math.Sin(Ms     + Om)
                      -0.0013*   Math.Sin(Mm     - 2*D    + Om)
                      -0.0012*   Math.Sin(-Ms    + Om)
                      +0.0011*   Math.Sin(2*Mm   - 2*F)
                      -0.0010*   Math.Sin(-Mm    + 2*F    + 2*D     + Om)
                      -0.0008*   Math.Sin(Mm     + 2*F    + 2*D     + 2*Om)
                      +0.0007*   Math.Sin(Ms     + 2*F            + 2*Om)
                      -0.0007*   Math.Sin(Mm     + Ms     - 2*D)
                      -0.0007*   Math.Sin(-Ms    + 2*F            + 2*Om)
                      -0.0007*   Math.Sin(2*F    + 2*D            + Om)
                      +0.0006*   Math.Sin(Mm     + 2*D)
                      +0.0006*   Math.Sin(2*Mm   + 2*F    - 2*D     + 2*Om)
                      +0.0006*   Math.Sin(Mm     + 2*F    - 2*D     + Om)
                      -0.0006*   Math.Sin(-2*Mm  + 2*D    + Om)
                      -0.0006*   Math.Sin(2*D    + Om)
                      +0.0005*   Math.Sin(Mm     - Ms)
                      -0.0005*   Math.Sin(-Ms    + 2*F    - 2*D     + Om)
                      -0.0005*   Math.Sin(-2*D   + Om)
                      -0.0005*   Math.Sin(2*Mm   + 2*F    + Om)
                      -0.0003*   Math.Sin(-2*Mm  + 2*F    + 2*Om)
                      +0.0004*   Math.Sin(2*Mm   - 2*D    + Om)
                      +0.0004*   Math.Sin(Ms     + 2*F    - 2*D     + Om)
                      -0.0003*   Math.Sin(Mm     - Ms     + 2*F     + 2*Om)
                      -0.0003*   Math.Sin(-Mm    - Ms     + 2*F     + 2*D     + 2*Om)
                      -0.0003*   Math.Sin(3*Mm   + 2*F    + 2*Om)
                      -0.0003*   Math.Sin(-Ms    + 2*F    + 2*D     + 2*Om)
                      -0.0003*   Math.Sin(Mm     - Ms     - D)
                      -0.0004*   Math.Sin(Mm     - D)
                      -0.0004*   Math.Sin(Ms     - 2*D)
                      +0.0004*   Math.Sin(Mm     - 2*F)
                      -0.0004*   Math.Sin(D)
                      -0.0003*   Math.Sin(Mm     + Ms)
                      +0.0003*   Math.Sin(Mm     + 2*F);

            // Nutation in obliquity in arcseconds; at T = 0 the leading term gives 9.2025 × cos
            // 125.04° ≈ -5.28″.
            c.DecAlt =  (+0.00089*T + 9.2025)*    Math.Cos(Om)
                        + (+0.5736 - 0.00031*T)*    Math.Cos(2*F   - 2*D    + 2*Om)
                        + (+0.0977 - 0.00005*T)*    Math.Cos(2*F           + 2*Om)
                        + (-0.0895 + 0.00005*T)*    Math.Cos(              + 2*Om)
                        + (+0.0054 - 0.00001*T)*    Math.Cos(Ms)
                        -0.0007*    Math.Cos(Mm)
                        + (+0.0224 - 0.00006*T)*    Math.Cos(Ms    + 2*F   - 2*D    + 2*Om)
                        +0.0200*    Math.Cos(2*F           + Om)
                        + (+0.0129 - 0.00001*T)*    Math.Cos(Mm    + 2*F           + 2*Om)
                        + (-0.0095 + 0.00003*T)*    Math.Cos(-Ms   + 2*F   - 2*D    + 2*Om)
                        -0.0070*    Math.Cos(2*F   - 2*D    + Om)
                        -0.0053*    Math.Cos(-Mm   + 2*F           + 2*Om)
                        -0.0033*    Math.Cos(Mm            + Om)
                        +0.0026*    Math.Cos(-Mm   + 2*F   + 2*D    + 2*Om)
                        +0.0032*    Math.Cos(-Mm           + Om)
                        +0.0027*    Math.Cos(Mm    + 2*F           + Om)
                        -0.0024*    Math.Cos(-2*Mm + 2*F           + Om)
                        +0.0016*    Math.Cos(2*F   + 2*D    + 2*Om)
                        +0.0013*    Math.Cos(2*Mm  + 2*F           + 2*Om)
                        -0.0012*    Math.Cos(Mm    + 2*F   - 2*D    + 2*Om)
                        -0.0010*    Math.Cos(-Mm   + 2*F   + Om)
                        -0.0008*    Math.Cos(-Mm   + 2*D   + Om)
                        +0.0007*    Math.Cos(2*Ms  + 2*F   - 2*D    + 2*Om)
                        +0.0009*    Math.Cos(Ms            + Om)
                        +0.0007*    Math.Cos(Mm    - 2*D   + Om)
                        +0.0006*    Math.Cos(-Ms           + Om)
                        +0.0005*    Math.Cos(-Mm   + 2*F   + 2*D    + Om)
                        +0.0003*    Math.Cos(Mm    + 2*F   + 2*D    + 2*Om)
                        -0.0003*    Math.Cos(Ms    + 2*F           + 2*Om)
                        +0.0003*    Math.Cos(-Ms   + 2*F           + 2*Om)
                        +0.0003*    Math.Cos(2*F   + 2*D    + Om)
                        -0.0003*    Math.Cos(2*Mm  + 2*F   - 2*D    + 2*Om)
                        -0.0003*    Math.Cos(Mm    + 2*F   - 2*D    + Om)
                        +0.0003*    Math.Cos(-2*Mm + 2*D   + Om)
                        +0.0003*    Math.Cos(2*D   + Om)
                        +0.0003*    Math.Cos(-Ms   + 2*F   - 2*D   + Om)
                        +0.0003*    Math.Cos(-2*D  + Om)
                        +0.0003*    Math.Cos(2*Mm  + 2*F   + Om);

            // convert to radian equivalents of seconds/arc
            c.HrAz = MathUtil.ArcsecToRads(c.HrAz);
            // Both results leave in radians, the unit Nutate adds to RA, Dec and obliquity.
            c.DecAlt = MathUtil.ArcsecToRads(c.DecAlt);
        }

        #endregion nutation
    }
}
