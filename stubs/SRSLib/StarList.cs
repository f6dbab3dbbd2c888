// Stand-in for the catalogue files of SRSLib, an outside plate-solving library that no package
// registry serves. The stand-in's catalogue is one plain text file, stars.txt, in the catalogue
// folder: one star a line, J2000 RA and Dec in degrees, magnitude, and optionally the proper
// motion in RA*cos(Dec) and in Dec (mas/yr); text after '#' is a comment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SRSLib
{
    internal class StarListEntry
    {
        public double RaDegs;
        public double DecDegs;
        public double Mag;
        public double PmRaMasPerYear;
        public double PmDecMasPerYear;
    }

    internal static class StarList
    {
        public const string FileName = "stars.txt";

        public static string PathIn(string dir)
        {
            return Path.Combine(dir ?? "", FileName);
        }

        public static List<StarListEntry> Read(string dir)
        {
            var stars = new List<StarListEntry>();
            foreach (var line in File.ReadAllLines(PathIn(dir)))
            {
                var parts = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3)
                {
                    continue;
                }
                var star = new StarListEntry
                {
                    RaDegs = Parse(parts[0]),
                    DecDegs = Parse(parts[1]),
                    Mag = Parse(parts[2])
                };
                if (parts.Length >= 5)
                {
                    star.PmRaMasPerYear = Parse(parts[3]);
                    star.PmDecMasPerYear = Parse(parts[4]);
                }
                stars.Add(star);
            }
            return stars;
        }

        private static double Parse(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Angular distance between two points, radians.
        /// </summary>
        public static double Separation(double ra1, double dec1, double ra2, double dec2)
        {
            double c = Math.Sin(dec1) * Math.Sin(dec2) + Math.Cos(dec1) * Math.Cos(dec2) * Math.Cos(ra1 - ra2);
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, c)));
        }
    }
}
