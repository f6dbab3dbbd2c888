using System;
using System.Globalization;
using TalviRen.Astro;

namespace TalviRen
{
    /// <summary>
    /// Satellite propagator: the SGP4 model (Spacetrack Report #3, WGS-72 constants) for
    /// near-Earth orbits. Deep-space orbits (IsDeep, period of 225 minutes or more) run through
    /// the same equations without the lunar, solar and resonance terms, so their positions are
    /// only approximate.
    /// </summary>
    public class SatOrbits
    {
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
            double[] pos = Sgp4(tle, (jd - tle.epoch) * MinutesPerDay);
            for (int i = 0; i < 3; i++)
            {
                CurPos[i] = pos[i] * EarthRadiusKm;
            }

            // Observer on the WGS-72 ellipsoid, turned by the sidereal time into the same frame.
            const double flattening = 1.0 / 298.26;
            double lat = latDegs * Math.PI / 180.0;
            double lst = AstroTime.Gmst(jd).Rads + lonDegs * Math.PI / 180.0;
            double c = 1.0 / Math.Sqrt(1.0 + flattening * (flattening - 2.0) * Math.Sin(lat) * Math.Sin(lat));
            double sq = (1.0 - flattening) * (1.0 - flattening) * c;
            double h = heightMeters / 1000.0;
            double rxy = (EarthRadiusKm * c + h) * Math.Cos(lat);
            double x = CurPos[0] - rxy * Math.Cos(lst);
            double y = CurPos[1] - rxy * Math.Sin(lst);
            double z = CurPos[2] - (EarthRadiusKm * sq + h) * Math.Sin(lat);

            distanceKm = Math.Sqrt(x * x + y * y + z * z);
            raRads = Math.Atan2(y, x);
            if (raRads < 0)
            {
                raRads += TwoPi;
            }
            decRads = Math.Asin(z / distanceKm);
            return tle.DistanceMeanFromEarth - EarthRadiusKm;
        }

        /// <summary>
        /// SGP4 position in Earth radii, tsince minutes after the element epoch.
        /// </summary>
        private static double[] Sgp4(tle_t tle, double tsince)
        {
            double eo = tle.eo, xincl = tle.xincl, omegao = tle.omegao, xmo = tle.xmo, bstar = tle.bstar;

            // Recover the original mean motion and semi-major axis from the input elements.
            double a1 = Math.Pow(Xke / tle.xno, 2.0 / 3.0);
            double cosio = Math.Cos(xincl), sinio = Math.Sin(xincl);
            double theta2 = cosio * cosio;
            double x3thm1 = 3.0 * theta2 - 1.0;
            double betao2 = 1.0 - eo * eo;
            double betao = Math.Sqrt(betao2);
            double del1 = 1.5 * Ck2 * x3thm1 / (a1 * a1 * betao * betao2);
            double ao = a1 * (1.0 - del1 * (1.0 / 3.0 + del1 * (1.0 + 134.0 / 81.0 * del1)));
            double delo = 1.5 * Ck2 * x3thm1 / (ao * ao * betao * betao2);
            double xnodp = tle.xno / (1.0 + delo);
            double aodp = ao / (1.0 - delo);

            // Perigee below 220 km uses the simplified drag terms.
            bool isimp = aodp * (1.0 - eo) < 220.0 / EarthRadiusKm + 1.0;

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
            double psisq = Math.Abs(1.0 - etasq);
            double coef = qoms24 * Math.Pow(tsi, 4);
            double coef1 = coef / Math.Pow(psisq, 3.5);
            double c2 = coef1 * xnodp * (aodp * (1.0 + 1.5 * etasq + eeta * (4.0 + etasq))
                + 0.75 * Ck2 * tsi / psisq * x3thm1 * (8.0 + 3.0 * etasq * (8.0 + etasq)));
            double c1 = bstar * c2;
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
            double xmdot = xnodp + 0.5 * temp1 * betao * x3thm1 + 0.0625 * temp2 * betao * (13.0 - 78.0 * theta2 + 137.0 * theta4);
            double x1m5th = 1.0 - 5.0 * theta2;
            double omgdot = -0.5 * temp1 * x1m5th + 0.0625 * temp2 * (7.0 - 114.0 * theta2 + 395.0 * theta4)
                + temp3 * (3.0 - 36.0 * theta2 + 49.0 * theta4);
            double xhdot1 = -temp1 * cosio;
            double xnodot = xhdot1 + (0.5 * temp2 * (4.0 - 19.0 * theta2) + 2.0 * temp3 * (3.0 - 7.0 * theta2)) * cosio;
            double omgcof = bstar * c3 * Math.Cos(omegao);
            double xmcof = eo > 1.0e-4 ? -2.0 / 3.0 * coef * bstar / eeta : 0.0;
            double xnodcf = 3.5 * betao2 * xhdot1 * c1;
            double t2cof = 1.5 * c1;
            double xlcof = 0.125 * A3ovk2 * sinio * (3.0 + 5.0 * cosio) / (1.0 + cosio);
            double aycof = 0.25 * A3ovk2 * sinio;
            double delmo = Math.Pow(1.0 + eta * Math.Cos(xmo), 3);
            double sinmo = Math.Sin(xmo);
            double x7thm1 = 7.0 * theta2 - 1.0;

            // Secular gravity and atmospheric drag.
            double t = tsince;
            double xmdf = xmo + xmdot * t;
            double omgadf = omegao + omgdot * t;
            double xnoddf = tle.xnodeo + xnodot * t;
            double omega = omgadf;
            double xmp = xmdf;
            double tsq = t * t;
            double xnode = xnoddf + xnodcf * tsq;
            double tempa = 1.0 - c1 * t;
            double tempe = bstar * c4 * t;
            double templ = t2cof * tsq;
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
            double a = aodp * tempa * tempa;
            double e = eo - tempe;
            double xl = xmp + omega + xnode + xnodp * templ;
            double beta = Math.Sqrt(1.0 - e * e);
            double xn = Xke / Math.Pow(a, 1.5);

            // Long-period periodics.
            double axn = e * Math.Cos(omega);
            double tempLp = 1.0 / (a * beta * beta);
            double xll = tempLp * xlcof * axn;
            double aynl = tempLp * aycof;
            double xlt = xl + xll;
            double ayn = e * Math.Sin(omega) + aynl;

            // Kepler's equation.
            double capu = ((xlt - xnode) % TwoPi + TwoPi) % TwoPi;
            double epw = capu;
            double sinepw = 0, cosepw = 0;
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
            sinepw = Math.Sin(epw);
            cosepw = Math.Cos(epw);

            // Short-period preliminary quantities.
            double ecose = axn * cosepw + ayn * sinepw;
            double esine = axn * sinepw - ayn * cosepw;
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
                line1 = (line1 ?? "").TrimEnd('\r', '\n');
                line2 = (line2 ?? "").TrimEnd('\r', '\n');
                if (line1.Length < 69 || line2.Length < 69 || line1[0] != '1' || line2[0] != '2')
                {
                    return -1;
                }
                try
                {
                    var result = new tle_t();
                    int year = int.Parse(line1.Substring(18, 2), CultureInfo.InvariantCulture);
                    year += year < 57 ? 2000 : 1900;
                    result.epoch = AstroTime.JulianDay(year, 1, Field(line1, 20, 12));
                    const double revPerDay = TwoPi / MinutesPerDay;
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
                    result.eo = double.Parse("0." + line2.Substring(26, 7).Trim(), CultureInfo.InvariantCulture);
                    result.omegao = Field(line2, 34, 8) * degToRad;
                    result.xmo = Field(line2, 43, 8) * degToRad;
                    double meanMotion = Field(line2, 52, 11);
                    result.xno = meanMotion * revPerDay;
                    result.revolution_number = int.Parse(line2.Substring(63, 5), CultureInfo.InvariantCulture);

                    result.DaysPerRev = 1.0 / meanMotion;
                    const double mu = 398600.8;
                    double radPerSec = result.xno / 60.0;
                    result.DistanceMeanFromEarth = Math.Pow(mu / (radPerSec * radPerSec), 1.0 / 3.0);
                    result.IsDeep = result.DaysPerRev * MinutesPerDay >= 225.0;

                    int err = (Checksum(line1) ? 0 : 1) + (Checksum(line2) ? 0 : 2);
                    tle = result;
                    return err;
                }
                catch (FormatException)
                {
                    return -1;
                }
            }

            private static double Field(string line, int start, int length)
            {
                return double.Parse(line.Substring(start, length).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Reads the assumed-decimal form " 12345-3", meaning 0.12345e-3.
            /// </summary>
            private static double Exponent(string field)
            {
                field = field.Trim();
                if (field.Length == 0)
                {
                    return 0.0;
                }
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
