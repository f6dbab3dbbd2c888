// Stand-in for SRSLib's UCAC4 catalogue reader (SRSLib is an outside plate-solving library that
// no package registry serves). It reads the plain text star list stars.txt in UCAC4Dir instead
// of the UCAC4 zone files.
using System;

namespace SRSLib
{
    public class UCAC4
    {
        /// <summary>
        /// One catalogue record; RA and Dec in milliarcseconds, magnitude in millimagnitudes and
        /// proper motion in 0.1 mas/yr, as UCAC4 keeps them.
        /// </summary>
        public struct UC4Type
        {
            public int RaMas;
            public int DecMas;
            public int Mag;
            public int PmRa;
            public int PmDec;
        }

        public static string UCAC4Dir;

        private const double MasToRads = Math.PI / (180.0 * 3600000.0);

        /// <summary>
        /// Fills buffer with the stars within radiusRads of (ra, dec) that are brighter than
        /// magLimitMilli, up to max of them; n is set to the count, 0 when the folder holds no
        /// star list.
        /// </summary>
        public static void MakeUC4Catalog(double ra, double dec, double radiusRads, int magLimitMilli, UC4Type[] buffer, ref int n, int max)
        {
            n = 0;
            if (!System.IO.File.Exists(StarList.PathIn(UCAC4Dir)))
            {
                // No catalogue in the folder: no stars.
                return;
            }
            foreach (var star in StarList.Read(UCAC4Dir))
            {
                if (n >= max || n >= buffer.Length)
                {
                    break;
                }
                double starRa = star.RaDegs * Math.PI / 180.0;
                double starDec = star.DecDegs * Math.PI / 180.0;
                int mag = (int)Math.Round(star.Mag * 1000);
                if (mag < magLimitMilli && StarList.Separation(ra, dec, starRa, starDec) <= radiusRads)
                {
                    buffer[n++] = new UC4Type
                    {
                        RaMas = (int)Math.Round(star.RaDegs * 3600000.0),
                        DecMas = (int)Math.Round(star.DecDegs * 3600000.0),
                        Mag = mag,
                        PmRa = (int)Math.Round(star.PmRaMasPerYear * 10),
                        PmDec = (int)Math.Round(star.PmDecMasPerYear * 10)
                    };
                }
            }
        }

        /// <summary>
        /// The record's place at the epoch year, with its proper motion applied, in radians.
        /// </summary>
        public static void UC4ToRad(UC4Type star, double epoch, ref double ra, ref double dec)
        {
            double years = epoch - 2000.0;
            double dec2000 = star.DecMas * MasToRads;
            dec = dec2000 + star.PmDec / 10.0 * years * MasToRads;
            ra = star.RaMas * MasToRads + star.PmRa / 10.0 * years * MasToRads / Math.Cos(dec2000);
        }
    }
}
