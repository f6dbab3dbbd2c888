/*
 * Predicts where a satellite is, from its two-line elements, and how it looks from a ground site.
 * GetPosition turns jd into minutes since the element epoch, asks Sgp4 for the position in Earth
 * radii and stores it in km in CurPos. It then subtracts the site's position on the WGS-72
 * ellipsoid, rotated by sidereal time, and reads off RA, Dec and range. Sgp4 works through the
 * model in a fixed order: original mean motion and semi-major axis, drag and gravity coefficients,
 * secular update, the DeepSpace steps for deep orbits, long-period terms, Kepler's equation,
 * short-period terms, and finally rotation into the equatorial frame. DeepSpace and its two
 * ThirdBody objects are rebuilt on every call, so CurPos is the only state kept between calls.
 * TLEStrings.parse_elements fills tle_t in the units Sgp4 reads: angles in radians and mean motion
 * in radians a minute.
 */
using System;
using System.Globalization;
using TalviRen.Astro;

namespace TalviRen
{
    /// <summary>
    /// Satellite propagator: the SGP4 model (Spacetrack Report #3, WGS-72 constants) for
    /// near-Earth orbits, with the deep-space terms of SDP4 (lunar and solar perturbations and the
    /// 12-hour and 24-hour resonances) for orbits with IsDeep (period of 225 minutes or more).
    /// </summary>
    public class SatOrbits
    {
        /// <summary>
        /// Sgp4 works in Earth radii; this radius converts its output to km and sets the drag
        /// heights used in Sgp4.
        /// </summary>
        private const double EarthRadiusKm = 6378.135;
        private const double Xke = 0.0743669161;
        private const double Ck2 = 5.413080e-4;
        private const double Ck4 = 0.62098875e-6;
        private const double A3ovk2 = 0.253881e-5 / Ck2;
        private const double MinutesPerDay = 1440.0;
        private const double TwoPi = 2.0 * Math.PI;

        /// <summary>
        /// Geocentric position [x, y, z] in km, equator and equinox of date, from the last
        /// GetPosition.
        /// </summary>
        public double[] CurPos = new double[3];

        /// <summary>
        /// Propagates the elements to jd and gives the satellite's topocentric RA and Dec
        /// (radians, equator of date) and range (km) from the site. Returns the mean height above
        /// the Earth in km. Only option 1 (SGP4) is known.
        /// </summary>
        public double GetPosition(int option, tle_t tle, double latDegs, double lonDegs, double heightMeters, double jd, ref double raRads, ref double decRads, ref double distanceKm)
        {
            // tsince in minutes, negative before the epoch; jd = epoch + 0.5 gives 720 minutes.
            double[] pos = Sgp4(tle, (jd - tle.epoch) * MinutesPerDay);
            for (int i = 0; i < 3; i++)
            {
                // CurPos is one array, refilled on every call, so a caller holding a reference to
                // it sees each new position.
                CurPos[i] = pos[i] * EarthRadiusKm;
            }

            // Observer on the WGS-72 ellipsoid, turned by the sidereal time into the same frame.
            const double flattening = 1.0 / 298.26;
            double lat = latDegs * Math.PI / 180.0;
            // The local sidereal angle is GMST plus lonDegs, so longitudes east of Greenwich are
            // positive.
            double lst = AstroTime.Gmst(jd).Rads + lonDegs * Math.PI / 180.0;
            // These are the ellipsoid factors for the site's geodetic latitude. At latitude 0, c =
            // 1, so rxy is the equatorial radius plus the height; at the poles rxy is 0 and z uses
            // (1 − f)²·c.
            double c = 1.0 / Math.Sqrt(1.0 + flattening * (flattening - 2.0) * Math.Sin(lat) * Math.Sin(lat));
            double sq = (1.0 - flattening) * (1.0 - flattening) * c;
            double h = heightMeters / 1000.0;
            // rxy is the site's distance from the Earth's axis; multiplied by the cosine and sine
            // of the sidereal angle, it gives the site's equatorial x and y.
            double rxy = (EarthRadiusKm * c + h) * Math.Cos(lat);
            double x = CurPos[0] - rxy * Math.Cos(lst);
            double y = CurPos[1] - rxy * Math.Sin(lst);
            double z = CurPos[2] - (EarthRadiusKm * sq + h) * Math.Sin(lat);

            distanceKm = Math.Sqrt(x * x + y * y + z * z);
            // Atan2 gives −π to π; adding 2π to negative results puts RA in 0 to 2π.
            raRads = Math.Atan2(y, x);
            if (raRads < 0)
            {
                raRads += TwoPi;
            }
            decRads = Math.Asin(z / distanceKm);
            // The height comes from the mean distance worked out from the mean motion in
            // parse_elements, not from the propagated radius, so it does not change with jd.
            return tle.DistanceMeanFromEarth - EarthRadiusKm;
        }

        /// <summary>
        /// SGP4 position in Earth radii, tsince minutes after the element epoch.
        /// </summary>
        private static double[] Sgp4(tle_t tle, double tsince)
        {
            // These are local copies; only the deep-space branch later alters xincl.
            double eo = tle.eo, xincl = tle.xincl, omegao = tle.omegao, xmo = tle.xmo, bstar = tle.bstar;

            // Recover the original mean motion and semi-major axis from the input elements.
            double a1 = Math.Pow(Xke / tle.xno, 2.0 / 3.0);
            double cosio = Math.Cos(xincl), sinio = Math.Sin(xincl);
            double theta2 = cosio * cosio;
            double x3thm1 = 3.0 * theta2 - 1.0;
            double betao2 = 1.0 - eo * eo;
            double betao = Math.Sqrt(betao2);
            double del1 = 1.5 * Ck2 * x3thm1 / (a1 * a1 * betao * betao2);
            // A first-order correction: ao comes from a1 through del1, delo is recomputed with ao,
            // and from these come the original mean motion xnodp and semi-major axis aodp that all
            // later terms use.
            double ao = a1 * (1.0 - del1 * (1.0 / 3.0 + del1 * (1.0 + 134.0 / 81.0 * del1)));
            double delo = 1.5 * Ck2 * x3thm1 / (ao * ao * betao * betao2);
            double xnodp = tle.xno / (1.0 + delo);
            double aodp = ao / (1.0 - delo);

            // Perigee below 220 km uses the simplified drag terms.
            bool isimp = tle.IsDeep || aodp * (1.0 - eo) < 220.0 / EarthRadiusKm + 1.0;

            // By default s4 sits 78 km up and qoms24 uses 120 km, both in Earth radii. A perigee
            // below 156 km moves s4 to 78 km under the perigee, but never below 20 km. For a
            // perigee of 130 km, s4Km is 52; for 90 km it is 20.
            double s4 = 1.0 + 78.0 / EarthRadiusKm;
            double qoms24 = Math.Pow((120.0 - 78.0) / EarthRadiusKm, 4);
            double perigee = (aodp * (1.0 - eo) - 1.0) * EarthRadiusKm;
            if (perigee < 156.0)
            {
                double s4Km = perigee <= 98.0 ? 20.0 : perigee - 78.0;
                qoms24 = Math.Pow((120.0 - s4Km) / EarthRadiusKm, 4);
                s4 = s4Km / EarthRadiusKm + 1.0;
            }

            double pinvsq = 1.0 / (aodp * aodp * betao2 * betao2);
            double tsi = 1.0 / (aodp - s4);
            double eta = aodp * eo * tsi;
            double etasq = eta * eta;
            double eeta = eo * eta;
            // Math.Abs keeps the base of the 3.5 power positive, since Math.Pow of a negative
            // number to that power would give NaN.
            double psisq = Math.Abs(1.0 - etasq);
            double coef = qoms24 * Math.Pow(tsi, 4);
            double coef1 = coef / Math.Pow(psisq, 3.5);
            double c2 = coef1 * xnodp * (aodp * (1.0 + 1.5 * etasq + eeta * (4.0 + etasq))
                + 0.75 * Ck2 * tsi / psisq * x3thm1 * (8.0 + 3.0 * etasq * (8.0 + etasq)));
            double c1 = bstar * c2;
            // For eccentricities of 1e-4 or less, c3 and xmcof are set to zero instead of dividing
            // by eo or eeta.
            double c3 = eo > 1.0e-4 ? coef * tsi * A3ovk2 * xnodp * sinio / eo : 0.0;
            double x1mth2 = 1.0 - theta2;
            double c4 = 2.0 * xnodp * coef1 * aodp * betao2 * (eta * (2.0 + 0.5 * etasq) + eo * (0.5 + 2.0 * etasq)
                - 2.0 * Ck2 * tsi / (aodp * psisq) * (-3.0 * x3thm1 * (1.0 - 2.0 * eeta + etasq * (1.5 - 0.5 * eeta))
                + 0.75 * x1mth2 * (2.0 * etasq - eeta * (1.0 + etasq)) * Math.Cos(2.0 * omegao)));
            double c5 = 2.0 * coef1 * aodp * betao2 * (1.0 + 2.75 * (etasq + eeta) + eeta * etasq);
            double theta4 = theta2 * theta2;
            double temp1 = 3.0 * Ck2 * pinvsq * xnodp;
            double temp2 = temp1 * Ck2 * pinvsq;
            double temp3 = 1.25 * Ck4 * pinvsq * pinvsq * xnodp;
            // Secular rates per minute of mean anomaly, perigee and node, from the Ck2 and Ck4
            // terms and the inclination.
            double xmdot = xnodp + 0.5 * temp1 * betao * x3thm1 + 0.0625 * temp2 * betao * (13.0 - 78.0 * theta2 + 137.0 * theta4);
            double x1m5th = 1.0 - 5.0 * theta2;
            double omgdot = -0.5 * temp1 * x1m5th + 0.0625 * temp2 * (7.0 - 114.0 * theta2 + 395.0 * theta4)
                + temp3 * (3.0 - 36.0 * theta2 + 49.0 * theta4);
            double xhdot1 = -temp1 * cosio;
            double xnodot = xhdot1 + (0.5 * temp2 * (4.0 - 19.0 * theta2) + 2.0 * temp3 * (3.0 - 7.0 * theta2)) * cosio;
            double omgcof = bstar * c3 * Math.Cos(omegao);
            // With bstar = 0, every drag coefficient built from c1, c3 or bstar is zero, leaving
            // gravity alone.
            double xmcof = eo > 1.0e-4 ? -2.0 / 3.0 * coef * bstar / eeta : 0.0;
            double xnodcf = 3.5 * betao2 * xhdot1 * c1;
            double t2cof = 1.5 * c1;
            double xlcof = 0.125 * A3ovk2 * sinio * (3.0 + 5.0 * cosio) / (1.0 + cosio);
            double aycof = 0.25 * A3ovk2 * sinio;
            // delmo is the value at the epoch; subtracting it below makes delm zero at t = 0.
            double delmo = Math.Pow(1.0 + eta * Math.Cos(xmo), 3);
            double sinmo = Math.Sin(xmo);
            double x7thm1 = 7.0 * theta2 - 1.0;

            // Secular gravity and atmospheric drag.
            double t = tsince;
            // Mean anomaly, perigee and node grow linearly with t; the node also gets a drag term
            // in t².
            double xmdf = xmo + xmdot * t;
            double omgadf = omegao + omgdot * t;
            double xnoddf = tle.xnodeo + xnodot * t;
            double omega = omgadf;
            double xmp = xmdf;
            double tsq = t * t;
            double xnode = xnoddf + xnodcf * tsq;
            // Drag factors for the semi-major axis, eccentricity and mean longitude. The
            // simplified model stops here with terms up to t².
            double tempa = 1.0 - c1 * t;
            double tempe = bstar * c4 * t;
            double templ = t2cof * tsq;
            // The full model adds drag terms in t³ to t⁵ and a drag shift between perigee and mean
            // anomaly.
            if (!isimp)
            {
                double c1sq = c1 * c1;
                double d2 = 4.0 * aodp * tsi * c1sq;
                double temp = d2 * tsi * c1 / 3.0;
                double d3 = (17.0 * aodp + s4) * temp;
                double d4 = 0.5 * temp * aodp * tsi * (221.0 * aodp + 31.0 * s4) * c1;
                double t3cof = d2 + 2.0 * c1sq;
                double t4cof = 0.25 * (3.0 * d3 + c1 * (12.0 * d2 + 10.0 * c1sq));
                double t5cof = 0.2 * (3.0 * d4 + 12.0 * c1 * d3 + 6.0 * d2 * d2 + 15.0 * c1sq * (2.0 * d2 + c1sq));

                double delomg = omgcof * t;
                double delm = xmcof * (Math.Pow(1.0 + eta * Math.Cos(xmdf), 3) - delmo);
                xmp = xmdf + delomg + delm;
                omega = omgadf - delomg - delm;
                double tcube = tsq * t;
                double tfour = t * tcube;
                tempa = tempa - d2 * tsq - d3 * tcube - d4 * tfour;
                tempe = tempe + bstar * c5 * (Math.Sin(xmp) - sinmo);
                templ = templ + t3cof * tcube + tfour * (t4cof + t * t5cof);
            }
            // At t = 0, tempa = 1 and tempe = 0, so a = aodp and e = eo.
            double a = aodp * tempa * tempa;
            double e = eo - tempe;
            if (tle.IsDeep)
            {
                // Deep space: lunar/solar secular terms and resonances, then their periodics; the
                // terms below that hang on the inclination take the perturbed one.
                var deep = new DeepSpace(tle, xnodp, xmdot, omgdot, xnodot);
                double xnm;
                // Secular updates e, inclination, perigee, node and mean anomaly and returns the
                // mean motion. a is rebuilt from that mean motion so that resonance changes reach
                // the orbit size.
                deep.Secular(t, ref e, ref xincl, ref omega, ref xnode, ref xmp, out xnm);
                a = Math.Pow(Xke / xnm, 2.0 / 3.0) * tempa * tempa;
                deep.Periodics(t, ref e, ref xincl, ref omega, ref xnode, ref xmp);
                // If the periodics push the inclination negative, it is made positive and the node
                // and perigee are turned by π, which describes the same orbit.
                if (xincl < 0.0)
                {
                    xincl = -xincl;
                    xnode += Math.PI;
                    omega -= Math.PI;
                }
                cosio = Math.Cos(xincl);
                sinio = Math.Sin(xincl);
                theta2 = cosio * cosio;
                x3thm1 = 3.0 * theta2 - 1.0;
                x1mth2 = 1.0 - theta2;
                x7thm1 = 7.0 * theta2 - 1.0;
                xlcof = 0.125 * A3ovk2 * sinio * (3.0 + 5.0 * cosio) / (1.0 + cosio);
                aycof = 0.25 * A3ovk2 * sinio;
            }
            // xl is the mean longitude; xnodp·templ adds the drag terms in longitude.
            double xl = xmp + omega + xnode + xnodp * templ;
            double beta = Math.Sqrt(1.0 - e * e);
            double xn = Xke / Math.Pow(a, 1.5);

            // Long-period periodics.
            double axn = e * Math.Cos(omega);
            // axn and ayn are the components of the eccentricity vector against the node. The
            // long-period terms shift the longitude by xll and add aynl to ayn.
            double tempLp = 1.0 / (a * beta * beta);
            double xll = tempLp * xlcof * axn;
            double aynl = tempLp * aycof;
            double xlt = xl + xll;
            double ayn = e * Math.Sin(omega) + aynl;

            // Kepler's equation.
            double capu = ((xlt - xnode) % TwoPi + TwoPi) % TwoPi;
            double epw = capu;
            double sinepw = 0, cosepw = 0;
            // Newton's method on the modified Kepler equation. It stops once a step is 1e-12 or
            // smaller; otherwise it stops after 10 passes with the last estimate.
            for (int i = 0; i < 10; i++)
            {
                sinepw = Math.Sin(epw);
                cosepw = Math.Cos(epw);
                double next = (capu - ayn * cosepw + axn * sinepw - epw) / (1.0 - axn * cosepw - ayn * sinepw) + epw;
                bool done = Math.Abs(next - epw) <= 1.0e-12;
                epw = next;
                if (done)
                {
                    break;
                }
            }
            // Recomputed because the loop's sine and cosine belong to the estimate before the last
            // step.
            sinepw = Math.Sin(epw);
            cosepw = Math.Cos(epw);

            // Short-period preliminary quantities.
            double ecose = axn * cosepw + ayn * sinepw;
            double esine = axn * sinepw - ayn * cosepw;
            // elsq is the squared eccentricity after the long-period terms; pl is the semi-latus
            // rectum, and r is the radius in Earth radii.
            double elsq = axn * axn + ayn * ayn;
            double pl = a * (1.0 - elsq);
            double r = a * (1.0 - ecose);
            double betal = Math.Sqrt(1.0 - elsq);
            double cosu = a / r * (cosepw - axn + ayn * esine / (1.0 + betal));
            double sinu = a / r * (sinepw - ayn - axn * esine / (1.0 + betal));
            double u = Math.Atan2(sinu, cosu);
            double sin2u = 2.0 * sinu * cosu;
            double cos2u = 2.0 * cosu * cosu - 1.0;
            double k1 = Ck2 / pl;
            double k2 = k1 / pl;

            // Short-period periodics.
            double rk = r * (1.0 - 1.5 * k2 * betal * x3thm1) + 0.5 * k1 * x1mth2 * cos2u;
            double uk = u - 0.25 * k2 * x7thm1 * sin2u;
            double xnodek = xnode + 1.5 * k2 * cosio * sin2u;
            double xinck = xincl + 1.5 * k2 * cosio * sinio * cos2u;

            // Orientation vectors.
            double sinuk = Math.Sin(uk), cosuk = Math.Cos(uk);
            double sinik = Math.Sin(xinck), cosik = Math.Cos(xinck);
            double sinnok = Math.Sin(xnodek), cosnok = Math.Cos(xnodek);
            // xmx and xmy with sin and cos of the node give the orientation vectors; the result is
            // rk times the unit vector toward the satellite, in Earth radii.
            double xmx = -sinnok * cosik;
            double xmy = cosnok * cosik;
            return new[]
            {
                rk * (xmx * sinuk + cosnok * cosuk),
                rk * (xmy * sinuk + sinnok * cosuk),
                rk * sinik * sinuk
            };
        }

        /// <summary>
        /// The deep-space part of the model (SDP4), set up from the elements at the epoch: the
        /// secular and periodic effects of the Moon and Sun, and the Earth's resonance with
        /// 24-hour orbits and with eccentric 12-hour orbits, integrated from the epoch in
        /// 720-minute steps.
        /// </summary>
        private sealed class DeepSpace
        {
            private const double Zns = 1.19459e-5;
            private const double Zes = 0.01675;
            private const double Znl = 1.5835218e-4;
            private const double Zel = 0.05490;
            private const double Rptim = 4.37526908801129966e-3;
            private const double Step = 720.0;
            private const double G22 = 5.7686396, G32 = 0.95240898, G44 = 1.8014998, G52 = 1.0508330, G54 = 4.4108898;

            /// <summary>
            /// Built once in the constructor from the epoch elements and only read afterwards.
            /// </summary>
            private readonly ThirdBody sun, moon;
            private readonly double dedt, didt, domdt, dnodt, dmdt;
            /// <summary>
            /// 0 means no resonance (the field's default), 1 a 24-hour orbit, 2 a 12-hour orbit.
            /// </summary>
            private readonly int irez;
            private readonly double d2201, d2211, d3210, d3222, d4410, d4422, d5220, d5232, d5421, d5433;
            /// <summary>
            /// The resonance fields are set only in their own branch and stay zero otherwise.
            /// </summary>
            private readonly double del1, del2, del3, xfact, xlamo, gsto, xnodp, omegao, omgdot;

            public DeepSpace(tle_t tle, double xnodp, double xmdot, double omgdot, double xnodot)
            {
                this.xnodp = xnodp;
                this.omgdot = omgdot;
                omegao = tle.omegao;
                double eo = tle.eo, eosq = eo * eo;
                double sinim = Math.Sin(tle.xincl), cosim = Math.Cos(tle.xincl);
                double sinomm = Math.Sin(tle.omegao), cosomm = Math.Cos(tle.omegao);
                double snodm = Math.Sin(tle.xnodeo), cnodm = Math.Cos(tle.xnodeo);

                // Days from 1900 January 0.5, and the Moon's node, inclination and perigee then.
                double day = tle.epoch - 2415020.0;
                // The C# % keeps the sign of the left side, so this angle may be negative; it is
                // only used through sines, cosines and differences, so that does no harm.
                double xnodce = (4.5236020 - 9.2422029e-4 * day) % TwoPi;
                double stem = Math.Sin(xnodce), ctem = Math.Cos(xnodce);
                double zcosil = 0.91375164 - 0.03568096 * ctem;
                double zsinil = Math.Sqrt(1.0 - zcosil * zcosil);
                double zsinhl = 0.089683511 * stem / zsinil;
                double zcoshl = Math.Sqrt(1.0 - zsinhl * zsinhl);
                double gam = 5.8351514 + 0.0019443680 * day;
                double zx = Math.Atan2(0.39785416 * stem / zsinil, zcoshl * ctem + 0.91744867 * zsinhl * stem);
                zx = gam + zx - xnodce;

                // The Sun's orientation is fixed, with the satellite's own node sine and cosine.
                sun = new ThirdBody(0.1945905, -0.98088458, 0.91744867, 0.39785416, cnodm, snodm,
                    2.9864797e-6, Zns, Zes, 6.2565837 + 0.017201977 * day, xnodp, eo, cosim, sinim, cosomm, sinomm);
                // The Moon gets its perigee zx, and the cosine and sine of the difference between
                // the satellite's node and its own, formed by the angle-difference rules.
                moon = new ThirdBody(Math.Cos(zx), Math.Sin(zx), zcosil, zsinil,
                    zcoshl * cnodm + zsinhl * snodm, snodm * zcoshl - cnodm * zsinhl,
                    4.7968065e-7, Znl, Zel, 4.7199672 + 0.22997150 * day - gam, xnodp, eo, cosim, sinim, cosomm, sinomm);

                // Secular rates; the node terms are dropped within 3 degrees of the equator.
                bool equatorial = tle.xincl < 5.2359877e-2 || tle.xincl > Math.PI - 5.2359877e-2;
                // Near the equator both node rates are zero. The Sun's is divided by sin i here,
                // the Moon's in the branch below.
                double shs = equatorial ? 0.0 : -Zns * sun.S2 * (sun.Z21 + sun.Z23);
                double shll = equatorial ? 0.0 : -Znl * moon.S2 * (moon.Z21 + moon.Z23);
                if (sinim != 0.0)
                {
                    shs /= sinim;
                }
                // Rates per minute, each summing the Sun's and the Moon's part.
                dedt = sun.S1 * Zns * sun.S5 + moon.S1 * Znl * moon.S5;
                didt = sun.S2 * Zns * (sun.Z11 + sun.Z13) + moon.S2 * Znl * (moon.Z11 + moon.Z13);
                dmdt = -Zns * sun.S3 * (sun.Z1 + sun.Z3 - 14.0 - 6.0 * eosq) - Znl * moon.S3 * (moon.Z1 + moon.Z3 - 14.0 - 6.0 * eosq);
                domdt = sun.S4 * Zns * (sun.Z31 + sun.Z33 - 6.0) - cosim * shs + moon.S4 * Znl * (moon.Z31 + moon.Z33 - 6.0);
                dnodt = shs;
                // Skipped when sin i is exactly zero, which avoids division by zero.
                if (sinim != 0.0)
                {
                    domdt -= cosim / sinim * shll;
                    dnodt += shll / sinim;
                }

                // Resonance: 24-hour orbits, and 12-hour orbits of eccentricity 0.5 or more.
                if (0.0034906585 < xnodp && xnodp < 0.0052359877)
                {
                    // Reached when xnodp is between 0.0034906585 and 0.0052359877 rad/min;
                    // ×1440/2π that is 0.8 to 1.2 revolutions a day.
                    irez = 1;
                }
                else if (8.26e-3 <= xnodp && xnodp <= 9.24e-3 && eo >= 0.5)
                {
                    // 8.26e-3 to 9.24e-3 rad/min is about 1.89 to 2.12 revolutions a day.
                    irez = 2;
                }
                // The sidereal angle at the epoch; both resonance angles are measured from it.
                gsto = AstroTime.Gmst(tle.epoch).Rads;
                // Since a = (Xke/n)^(2/3), aonv is the inverse of the semi-major axis in Earth
                // radii.
                double aonv = Math.Pow(xnodp / Xke, 2.0 / 3.0);
                if (irez == 2)
                {
                    double cosisq = cosim * cosim, eoc = eo * eosq;
                    // Eccentricity functions, each a cubic in eo fitted over two ranges.
                    Func<double, double, double, double, double> cubic = (c0, c1, c2, c3) => c0 + c1 * eo + c2 * eosq + c3 * eoc;
                    // Each g function switches its cubic at eo = 0.65; g520 switches again at
                    // 0.715, and the last three switch at 0.7. g201 is linear.
                    bool low = eo <= 0.65;
                    double g201 = -0.306 - (eo - 0.64) * 0.440;
                    double g211 = low ? cubic(3.616, -13.2470, 16.2900, 0.0) : cubic(-72.099, 331.819, -508.738, 266.724);
                    double g310 = low ? cubic(-19.302, 117.3900, -228.4190, 156.5910) : cubic(-346.844, 1582.851, -2415.925, 1246.113);
                    double g322 = low ? cubic(-18.9068, 109.7927, -214.6334, 146.5816) : cubic(-342.585, 1554.908, -2366.899, 1215.972);
                    double g410 = low ? cubic(-41.122, 242.6940, -471.0940, 313.9530) : cubic(-1052.797, 4758.686, -7193.992, 3651.957);
                    double g422 = low ? cubic(-146.407, 841.8800, -1629.014, 1083.4350) : cubic(-3581.690, 16178.110, -24462.770, 12422.520);
                    double g520 = low ? cubic(-532.114, 3017.977, -5740.032, 3708.2760)
                        : eo > 0.715 ? cubic(-5149.66, 29936.92, -54087.36, 31324.56) : cubic(1464.74, -4664.75, 3763.64, 0.0);
                    low = eo < 0.7;
                    double g533 = low ? cubic(-919.22770, 4988.6100, -9064.7700, 5542.21) : cubic(-37995.780, 161616.52, -229838.20, 109377.94);
                    double g521 = low ? cubic(-822.71072, 4568.6173, -8491.4146, 5337.524) : cubic(-51752.104, 218913.95, -309468.16, 146349.42);
                    double g532 = low ? cubic(-853.66600, 4690.2500, -8624.7700, 5341.4) : cubic(-40023.880, 170470.89, -242699.48, 115605.82);
                    double sini2 = sinim * sinim;
                    double f220 = 0.75 * (1.0 + 2.0 * cosim + cosisq);
                    double f221 = 1.5 * sini2;
                    double f321 = 1.875 * sinim * (1.0 - 2.0 * cosim - 3.0 * cosisq);
                    double f322 = -1.875 * sinim * (1.0 + 2.0 * cosim - 3.0 * cosisq);
                    double f441 = 35.0 * sini2 * f220;
                    double f442 = 39.3750 * sini2 * sini2;
                    double f522 = 9.84375 * sinim * (sini2 * (1.0 - 2.0 * cosim - 5.0 * cosisq)
                        + 0.33333333 * (-2.0 + 4.0 * cosim + 6.0 * cosisq));
                    double f523 = sinim * (4.92187512 * sini2 * (-2.0 - 4.0 * cosim + 10.0 * cosisq)
                        + 6.56250012 * (1.0 + 2.0 * cosim - 3.0 * cosisq));
                    double f542 = 29.53125 * sinim * (2.0 - 8.0 * cosim + cosisq * (-12.0 + 8.0 * cosim + 10.0 * cosisq));
                    double f543 = 29.53125 * sinim * (-2.0 - 8.0 * cosim + cosisq * (12.0 + 8.0 * cosim - 10.0 * cosisq));
                    // Resonance strengths of degree 2 to 5.
                    double n2 = 3.0 * xnodp * xnodp * aonv * aonv, n3 = n2 * aonv, n4 = n3 * aonv, n5 = n4 * aonv;
                    // Strengths scale with n² times powers of aonv (n2 to n5), times an
                    // inclination factor f and an eccentricity factor g.
                    d2201 = n2 * 1.7891679e-6 * f220 * g201;
                    d2211 = n2 * 1.7891679e-6 * f221 * g211;
                    d3210 = n3 * 3.7393792e-7 * f321 * g310;
                    d3222 = n3 * 3.7393792e-7 * f322 * g322;
                    d4410 = 2.0 * n4 * 7.3636953e-9 * f441 * g410;
                    d4422 = 2.0 * n4 * 7.3636953e-9 * f442 * g422;
                    d5220 = n5 * 1.1428639e-7 * f522 * g520;
                    d5232 = n5 * 1.1428639e-7 * f523 * g532;
                    d5421 = 2.0 * n5 * 2.1765803e-9 * f542 * g521;
                    d5433 = 2.0 * n5 * 2.1765803e-9 * f543 * g533;
                    // The resonance angle at the epoch is M + 2Ω − 2θ for the 12-hour case; % may
                    // leave it negative.
                    xlamo = (tle.xmo + 2.0 * tle.xnodeo - 2.0 * gsto) % TwoPi;
                    // xfact is the angle's drift rate beyond the mean motion, built from the
                    // secular rates and Rptim.
                    xfact = xmdot + dmdt + 2.0 * (xnodot + dnodt - Rptim) - xnodp;
                }
                else if (irez == 1)
                {
                    // The 24-hour case uses three terms, with closed-form g and f factors.
                    double g200 = 1.0 + eosq * (-2.5 + 0.8125 * eosq);
                    double g310 = 1.0 + 2.0 * eosq;
                    double g300 = 1.0 + eosq * (-6.0 + 6.60937 * eosq);
                    double f220 = 0.75 * (1.0 + cosim) * (1.0 + cosim);
                    double f311 = 0.9375 * sinim * sinim * (1.0 + 3.0 * cosim) - 0.75 * (1.0 + cosim);
                    double f330 = 1.875 * Math.Pow(1.0 + cosim, 3);
                    double d = 3.0 * xnodp * xnodp * aonv * aonv;
                    del2 = 2.0 * d * f220 * g200 * 1.7891679e-6;
                    del3 = 3.0 * d * f330 * g300 * 2.2123015e-7 * aonv;
                    del1 = d * f311 * g310 * 2.1460748e-6 * aonv;
                    // The 24-hour resonance angle at the epoch is M + Ω + ω − θ.
                    xlamo = (tle.xmo + tle.xnodeo + tle.omegao - gsto) % TwoPi;
                    xfact = xmdot + omgdot + xnodot - Rptim + dmdt + domdt + dnodt - xnodp;
                }
            }

            /// <summary>
            /// Adds the lunar/solar secular rates to the mean elements, tsince minutes after the
            /// epoch, and for a resonant orbit integrates the mean motion and the mean anomaly.
            /// </summary>
            public void Secular(double t, ref double e, ref double xinc, ref double omega, ref double xnode, ref double xm, out double xn)
            {
                // Linear in t; with no resonance this is all that is done.
                e += dedt * t;
                xinc += didt * t;
                omega += domdt * t;
                xnode += dnodt * t;
                xm += dmdt * t;
                // Without resonance the mean motion stays xnodp.
                xn = xnodp;
                if (irez == 0)
                {
                    return;
                }

                // The integration restarts from the epoch on every call, so work grows with |t|:
                // ten days (14400 minutes) takes about 20 steps.
                double xli = xlamo, xni = xnodp, atime = 0.0;
                // The step sign follows t, so propagation before the epoch integrates backward.
                double delt = t > 0.0 ? Step : -Step;
                double xndt, xldot, xnddt;
                while (true)
                {
                    if (irez == 1)
                    {
                        xndt = del1 * Math.Sin(xli - 0.13130908) + del2 * Math.Sin(2.0 * (xli - 2.8843198))
                            + del3 * Math.Sin(3.0 * (xli - 0.37448087));
                        xnddt = del1 * Math.Cos(xli - 0.13130908) + 2.0 * del2 * Math.Cos(2.0 * (xli - 2.8843198))
                            + 3.0 * del3 * Math.Cos(3.0 * (xli - 0.37448087));
                    }
                    else
                    {
                        double xomi = omegao + omgdot * atime;
                        double x2omi = xomi + xomi, x2li = xli + xli;
                        xndt = d2201 * Math.Sin(x2omi + xli - G22) + d2211 * Math.Sin(xli - G22)
                            + d3210 * Math.Sin(xomi + xli - G32) + d3222 * Math.Sin(-xomi + xli - G32)
                            + d4410 * Math.Sin(x2omi + x2li - G44) + d4422 * Math.Sin(x2li - G44)
                            + d5220 * Math.Sin(xomi + xli - G52) + d5232 * Math.Sin(-xomi + xli - G52)
                            + d5421 * Math.Sin(xomi + x2li - G54) + d5433 * Math.Sin(-xomi + x2li - G54);
                        xnddt = d2201 * Math.Cos(x2omi + xli - G22) + d2211 * Math.Cos(xli - G22)
                            + d3210 * Math.Cos(xomi + xli - G32) + d3222 * Math.Cos(-xomi + xli - G32)
                            + d5220 * Math.Cos(xomi + xli - G52) + d5232 * Math.Cos(-xomi + xli - G52)
                            + 2.0 * (d4410 * Math.Cos(x2omi + x2li - G44) + d4422 * Math.Cos(x2li - G44)
                            + d5421 * Math.Cos(xomi + x2li - G54) + d5433 * Math.Cos(-xomi + x2li - G54));
                    }
                    // xldot is the rate of the resonance angle; xnddt becomes the second
                    // derivative of the mean motion.
                    xldot = xni + xfact;
                    xnddt *= xldot;
                    // Stops once t is within one step; the remainder is covered by the expansion
                    // below. For t = 1000, one step brings atime to 720, and the loop stops with
                    // 280 minutes left.
                    if (Math.Abs(t - atime) < Step)
                    {
                        break;
                    }
                    // A second-order Taylor step. Step² serves both directions, because squaring
                    // removes the sign.
                    xli += xldot * delt + xndt * Step * Step / 2.0;
                    xni += xndt * delt + xnddt * Step * Step / 2.0;
                    atime += delt;
                }
                // ft is less than one step and has the same sign as t.
                double ft = t - atime;
                xn = xni + xndt * ft + xnddt * ft * ft * 0.5;
                double xl = xli + xldot * ft + xndt * ft * ft * 0.5;
                // The Greenwich angle at t turns the resonance angle back into a mean anomaly.
                double theta = (gsto + t * Rptim) % TwoPi;
                xm = irez == 1 ? xl - xnode - omega + theta : xl - 2.0 * xnode + 2.0 * theta;
            }

            /// <summary>
            /// Adds the lunar/solar periodic terms, tsince minutes after the epoch. Below 0.2 rad
            /// of inclination the node and perigee terms are applied through the equinoctial form
            /// (Lyddane), which stays finite near the equator.
            /// </summary>
            public void Periodics(double t, ref double e, ref double xinc, ref double omega, ref double xnode, ref double xm)
            {
                // The Sun's and Moon's terms are summed into shared totals before being applied.
                double pe = 0.0, pinc = 0.0, pl = 0.0, pgh = 0.0, ph = 0.0;
                sun.AddPeriodics(t, ref pe, ref pinc, ref pl, ref pgh, ref ph);
                moon.AddPeriodics(t, ref pe, ref pinc, ref pl, ref pgh, ref ph);

                xinc += pinc;
                e += pe;
                double sinip = Math.Sin(xinc), cosip = Math.Cos(xinc);
                // 0.2 rad is about 11.5°. Above that, the node term is divided by sin i directly.
                if (xinc >= 0.2)
                {
                    ph /= sinip;
                    omega += pgh - cosip * ph;
                    xnode += ph;
                    xm += pl;
                }
                else
                {
                    // Near the equator the node and perigee are rebuilt from the components of sin
                    // i·(sin Ω, cos Ω) and from the total longitude, so nothing is divided by sin
                    // i.
                    double sinop = Math.Sin(xnode), cosop = Math.Cos(xnode);
                    double alfdp = sinip * sinop + ph * cosop + pinc * cosip * sinop;
                    double betdp = sinip * cosop - ph * sinop + pinc * cosip * cosop;
                    // xnoh keeps the old node, used to put the new one on the same turn.
                    double xnoh = xnode % TwoPi;
                    double xls = xm + omega + pl + pgh + (cosip - pinc * sinip) * xnoh;
                    xnode = Math.Atan2(alfdp, betdp);
                    // Atan2 returns −π to π. A full turn is added or removed when that lands more
                    // than π away from the old node, so the node does not jump by 2π.
                    if (Math.Abs(xnoh - xnode) > Math.PI)
                    {
                        xnode += xnode < xnoh ? TwoPi : -TwoPi;
                    }
                    xm += pl;
                    // The perigee is what remains of the total longitude after the mean anomaly
                    // and the node.
                    omega = xls - xm - cosip * xnode;
                }
            }
        }

        /// <summary>
        /// The Sun's or the Moon's coefficients for one orbit, from the body's orbit orientation
        /// (the cosines and sines of its perigee, inclination and node, relative to the
        /// satellite's node for the Moon), its strength cc, its mean motion zn (radians a minute),
        /// eccentricity ze and mean anomaly zm0 at the epoch.
        /// </summary>
        private sealed class ThirdBody
        {
            public readonly double S1, S2, S3, S4, S5, S6, S7;
            public readonly double Z1, Z2, Z3, Z11, Z12, Z13, Z21, Z22, Z23, Z31, Z32, Z33;
            private readonly double zn, ze, zm0;
            private readonly double e2, e3, i2, i3, l2, l3, l4, gh2, gh3, gh4, h2, h3;

            public ThirdBody(double zcosg, double zsing, double zcosi, double zsini, double zcosh, double zsinh,
                double cc, double zn, double ze, double zm0, double xnodp, double em, double cosim, double sinim, double cosomm, double sinomm)
            {
                this.zn = zn;
                this.ze = ze;
                // The % keeps the start anomaly under one turn, though it may be negative.
                this.zm0 = zm0 % TwoPi;
                double emsq = em * em, betasq = 1.0 - emsq, rtemsq = Math.Sqrt(betasq);
                // a1 to a10 combine the body's orientation with the satellite's inclination; x1 to
                // x8 then add the satellite's perigee.
                double a1 = zcosg * zcosh + zsing * zcosi * zsinh;
                double a3 = -zsing * zcosh + zcosg * zcosi * zsinh;
                double a7 = -zcosg * zsinh + zsing * zcosi * zcosh;
                double a8 = zsing * zsini;
                double a9 = zsing * zsinh + zcosg * zcosi * zcosh;
                double a10 = zcosg * zsini;
                double a2 = cosim * a7 + sinim * a8;
                double a4 = cosim * a9 + sinim * a10;
                double a5 = -sinim * a7 + cosim * a8;
                double a6 = -sinim * a9 + cosim * a10;
                double x1 = a1 * cosomm + a2 * sinomm;
                double x2 = a3 * cosomm + a4 * sinomm;
                double x3 = -a1 * sinomm + a2 * cosomm;
                double x4 = -a3 * sinomm + a4 * cosomm;
                double x5 = a5 * sinomm;
                double x6 = a6 * sinomm;
                double x7 = a5 * cosomm;
                double x8 = a6 * cosomm;
                Z31 = 12.0 * x1 * x1 - 3.0 * x3 * x3;
                Z32 = 24.0 * x1 * x2 - 6.0 * x3 * x4;
                Z33 = 12.0 * x2 * x2 - 3.0 * x4 * x4;
                Z1 = 2.0 * (3.0 * (a1 * a1 + a2 * a2) + Z31 * emsq) + betasq * Z31;
                Z2 = 2.0 * (6.0 * (a1 * a3 + a2 * a4) + Z32 * emsq) + betasq * Z32;
                Z3 = 2.0 * (3.0 * (a3 * a3 + a4 * a4) + Z33 * emsq) + betasq * Z33;
                Z11 = -6.0 * a1 * a5 + emsq * (-24.0 * x1 * x7 - 6.0 * x3 * x5);
                Z12 = -6.0 * (a1 * a6 + a3 * a5) + emsq * (-24.0 * (x2 * x7 + x1 * x8) - 6.0 * (x3 * x6 + x4 * x5));
                Z13 = -6.0 * a3 * a6 + emsq * (-24.0 * x2 * x8 - 6.0 * x4 * x6);
                Z21 = 6.0 * a2 * a5 + emsq * (24.0 * x1 * x5 - 6.0 * x3 * x7);
                Z22 = 6.0 * (a4 * a5 + a2 * a6) + emsq * (24.0 * (x2 * x5 + x1 * x6) - 6.0 * (x4 * x7 + x3 * x8));
                Z23 = 6.0 * a4 * a6 + emsq * (24.0 * x2 * x6 - 6.0 * x4 * x8);
                // Strengths scale with cc over the satellite's mean motion. S2 divides by √(1 −
                // e²), so e must stay below 1.
                S3 = cc / xnodp;
                S2 = -0.5 * S3 / rtemsq;
                S4 = S3 * rtemsq;
                S1 = -15.0 * em * S4;
                S5 = x1 * x3 + x2 * x4;
                S6 = x2 * x3 + x1 * x4;
                S7 = x2 * x4 - x1 * x3;

                // The series coefficients are fixed here, so AddPeriodics only evaluates f2, f3
                // and sin zf.
                e2 = 2.0 * S1 * S6;
                e3 = 2.0 * S1 * S7;
                i2 = 2.0 * S2 * Z12;
                i3 = 2.0 * S2 * (Z13 - Z11);
                l2 = -2.0 * S3 * Z2;
                l3 = -2.0 * S3 * (Z3 - Z1);
                l4 = -2.0 * S3 * (-21.0 - 9.0 * emsq) * ze;
                gh2 = 2.0 * S4 * Z32;
                gh3 = 2.0 * S4 * (Z33 - Z31);
                gh4 = -18.0 * S4 * ze;
                h2 = -2.0 * S2 * Z22;
                h3 = -2.0 * S2 * (Z23 - Z21);
            }

            /// <summary>
            /// Adds this body's periodic terms in eccentricity, inclination, mean longitude,
            /// perigee and node, tsince minutes after the epoch.
            /// </summary>
            public void AddPeriodics(double t, ref double pe, ref double pinc, ref double pl, ref double pgh, ref double ph)
            {
                // Mean anomaly at t, and the true anomaly to first order, M + 2e·sin M.
                double zm = zm0 + zn * t;
                double zf = zm + 2.0 * ze * Math.Sin(zm);
                double sinzf = Math.Sin(zf);
                // At zf = 0, f2 = −0.25 and f3 = 0.
                double f2 = 0.5 * sinzf * sinzf - 0.25;
                double f3 = -0.5 * sinzf * Math.Cos(zf);
                pe += e2 * f2 + e3 * f3;
                pinc += i2 * f2 + i3 * f3;
                pl += l2 * f2 + l3 * f3 + l4 * sinzf;
                pgh += gh2 * f2 + gh3 * f3 + gh4 * sinzf;
                ph += h2 * f2 + h3 * f3;
            }
        }

        /// <summary>
        /// Two-line element text parser.
        /// </summary>
        public static class TLEStrings
        {
            /// <summary>
            /// Fills tle from the two element lines. Returns 0 when good, 1, 2 or 3 when the first,
            /// the second or both lines fail their modulo-10 checksum, and -1 when the text cannot
            /// be parsed.
            /// </summary>
            public static int parse_elements(string line1, string line2, ref tle_t tle)
            {
                // Null becomes empty text and then fails the length test. Trailing CR and LF are
                // stripped, so lines with either line ending pass.
                line1 = (line1 ?? "").TrimEnd('\r', '\n');
                line2 = (line2 ?? "").TrimEnd('\r', '\n');
                // The lines need 69 characters each, because the checksum digit sits in the last
                // of them.
                if (line1.Length < 69 || line2.Length < 69 || line1[0] != '1' || line2[0] != '2')
                {
                    return -1;
                }
                try
                {
                    var result = new tle_t();
                    // A two-digit year below 57 has 2000 added; any other has 1900 added.
                    int year = int.Parse(line1.Substring(18, 2), CultureInfo.InvariantCulture);
                    year += year < 57 ? 2000 : 1900;
                    // The day of the year, with its fraction, is passed as the day of month 1.
                    result.epoch = AstroTime.JulianDay(year, 1, Field(line1, 20, 12));
                    const double revPerDay = TwoPi / MinutesPerDay;
                    // The mean-motion derivatives are turned from revolutions per day into radians
                    // per minute² and per minute³.
                    result.xndt2o = Field(line1, 33, 10) * revPerDay / MinutesPerDay;
                    result.xndd6o = Exponent(line1.Substring(44, 8)) * revPerDay / (MinutesPerDay * MinutesPerDay);
                    result.bstar = Exponent(line1.Substring(53, 8));
                    result.norad_number = int.Parse(line1.Substring(2, 5), CultureInfo.InvariantCulture);
                    result.classification = line1[7];
                    result.intl_desig = line1.Substring(9, 8).Trim();
                    result.ephemeris_type = line1[62];
                    result.bulletin_number = int.Parse(line1.Substring(64, 4), CultureInfo.InvariantCulture);

                    const double degToRad = Math.PI / 180.0;
                    result.xincl = Field(line2, 8, 8) * degToRad;
                    result.xnodeo = Field(line2, 17, 8) * degToRad;
                    // The eccentricity has an assumed leading decimal point: "0012345" gives
                    // 0.0012345.
                    result.eo = double.Parse("0." + line2.Substring(26, 7).Trim(), CultureInfo.InvariantCulture);
                    result.omegao = Field(line2, 34, 8) * degToRad;
                    result.xmo = Field(line2, 43, 8) * degToRad;
                    double meanMotion = Field(line2, 52, 11);
                    // Revolutions a day times 2π/1440 gives radians a minute; 15.5 becomes
                    // 0.067631.
                    result.xno = meanMotion * revPerDay;
                    result.revolution_number = int.Parse(line2.Substring(63, 5), CultureInfo.InvariantCulture);

                    // 15.5 revolutions a day gives 0.0645 days, or 92.9 minutes. IsDeep starts at
                    // 225 minutes, that is at 6.4 revolutions a day or fewer.
                    result.DaysPerRev = 1.0 / meanMotion;
                    const double mu = 398600.8;
                    double radPerSec = result.xno / 60.0;
                    // Kepler's third law with n in rad/s gives the semi-major axis in km. For 15.5
                    // revolutions a day: n = 0.0011272, (398600.8 / n²)^(1/3) ≈ 6795 km, about 417
                    // km above the radius.
                    result.DistanceMeanFromEarth = Math.Pow(mu / (radPerSec * radPerSec), 1.0 / 3.0);
                    result.IsDeep = result.DaysPerRev * MinutesPerDay >= 225.0;

                    int err = (Checksum(line1) ? 0 : 1) + (Checksum(line2) ? 0 : 2);
                    // tle is assigned only after every field has parsed, so on −1 the caller's
                    // value is left untouched.
                    tle = result;
                    return err;
                }
                catch (FormatException)
                {
                    // Only FormatException becomes −1; other exceptions pass to the caller.
                    return -1;
                }
            }

            private static double Field(string line, int start, int length)
            {
                // NumberStyles.Float accepts surrounding spaces, a sign, a decimal point and an
                // exponent.
                return double.Parse(line.Substring(start, length).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Reads the assumed-decimal form " 12345-3", meaning 0.12345e-3.
            /// </summary>
            private static double Exponent(string field)
            {
                field = field.Trim();
                // A blank field reads as 0.
                if (field.Length == 0)
                {
                    return 0.0;
                }
                // The last '+' or '-' starts the exponent; at index 0 it is the mantissa's own
                // sign, so the field has no exponent and is rejected. "-11606-4" gives mantissa
                // "-11606", sign "-", and −0.11606 × 10⁻⁴.
                int expStart = field.LastIndexOfAny(new[] { '-', '+' });
                if (expStart <= 0)
                {
                    throw new FormatException("Bad exponent field: " + field);
                }
                string mantissa = field.Substring(0, expStart);
                string sign = "";
                if (mantissa.StartsWith("-") || mantissa.StartsWith("+"))
                {
                    sign = mantissa.Substring(0, 1);
                    mantissa = mantissa.Substring(1);
                }
                double value = double.Parse(sign + "0." + mantissa, CultureInfo.InvariantCulture);
                return value * Math.Pow(10, int.Parse(field.Substring(expStart), CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Digits add their value and '-' adds 1, over the first 68 characters; the total
            /// modulo 10 must equal the digit in the 69th. A sum of 213 needs '3' there. A
            /// non-digit there never matches.
            /// </summary>
            private static bool Checksum(string line)
            {
                int sum = 0;
                for (int i = 0; i < 68; i++)
                {
                    if (char.IsDigit(line[i]))
                    {
                        sum += line[i] - '0';
                    }
                    else if (line[i] == '-')
                    {
                        sum += 1;
                    }
                }
                return sum % 10 == line[68] - '0';
            }
        }
    }
}
