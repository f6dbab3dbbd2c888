// Stand-in for SRSLib's plate matcher (SRSLib is an outside plate-solving library that no
// package registry serves). ExtractStars finds stars as local peaks well above the background.
// PlateMatch does not search the sky: it takes the image's own world-coordinate keywords
// (CRVAL1/2, CRPIX1/2, and the CD matrix or CDELT1/2 with CROTA2) as the solution and checks it
// against the catalogue stars (stars.txt) in that field.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SRSLib
{
    /// <summary>
    /// ExtractStars must run before PlateMatch, because it stores the image header on the plate,
    /// and PlateMatch takes its solution from that header. PlateMatch also uses Px and Py as the
    /// image size, and ExtractStars does not set them, so the caller must. SetCatalogLocation gives
    /// the folder that PlateMatch reads the catalogue stars from. EnableAllSkyMatch,
    /// EnableLocalOrcaMatch and EnableTriangleMatch are never read here, so they change nothing.
    /// Progress text reaches MatchInProgress through Report. PlateMatch fills in the centre, scale
    /// and rotation whenever the header has world coordinates, even if fewer than three catalogue
    /// stars match.
    /// </summary>
    public class MatchLib
    {
        public struct XformType
        {
            /// <summary>
            /// Plate pixels per radian.
            /// </summary>
            public double Scale;

            /// <summary>
            /// Field rotation, degrees.
            /// </summary>
            public double Rotation;
        }

        public struct PlateListType
        {
            public int Px;
            public int Py;
            public double XSize;
            public double YSize;
            public int NumPlate;
            public bool IsMatched;
            public int NumMatched;
            public double RARadCen;
            public double DecRadCen;
            public XformType Xform;

            /// <summary>
            /// Extracted star centroids, 0-based pixels.
            /// </summary>
            public double[] StarX;
            public double[] StarY;

            /// <summary>
            /// The image's header, kept by ExtractStars for PlateMatch.
            /// </summary>
            public Dictionary<string, string> Header;
        }

        public static bool EnableAllSkyMatch;
        public static bool EnableLocalOrcaMatch;
        public static bool EnableTriangleMatch;

        public static event Action<string> MatchInProgress;

        private static string _catalogDir;

        /// <summary>
        /// Most pixels a catalogue star may lie from an extracted star and still match.
        /// </summary>
        private const double MatchTolerancePixels = 2.0;

        private const int MinimumMatches = 3;

        public static void SetCatalogLocation(string dir)
        {
            _catalogDir = dir;
        }

        public static bool VerifyCatalog()
        {
            return _catalogDir != null && File.Exists(StarList.PathIn(_catalogDir));
        }

        public static void ExtractStars(ref ImageLib.ImageType image, ref PlateListType plate)
        {
            int width = image.N1, height = image.N2;
            var pixels = image.Pixels;
            var sorted = pixels.OrderBy(p => p).ToArray();
            double background = sorted[sorted.Length / 2];
            var deviations = pixels.Select(p => Math.Abs(p - background)).OrderBy(d => d).ToArray();
            double sigma = Math.Max(1.4826 * deviations[deviations.Length / 2], 1e-6);
            double threshold = background + 5 * sigma;

            var xs = new List<double>();
            var ys = new List<double>();
            for (int y = 2; y < height - 2; y++)
            {
                for (int x = 2; x < width - 2; x++)
                {
                    double value = pixels[y * width + x];
                    if (value <= threshold || !IsPeak(pixels, width, x, y))
                    {
                        continue;
                    }
                    double sum = 0, sumX = 0, sumY = 0;
                    for (int dy = -2; dy <= 2; dy++)
                    {
                        for (int dx = -2; dx <= 2; dx++)
                        {
                            double w = Math.Max(0, pixels[(y + dy) * width + x + dx] - background);
                            sum += w;
                            sumX += w * (x + dx);
                            sumY += w * (y + dy);
                        }
                    }
                    xs.Add(sumX / sum);
                    ys.Add(sumY / sum);
                }
            }
            plate.StarX = xs.ToArray();
            plate.StarY = ys.ToArray();
            plate.NumPlate = xs.Count;
            plate.Header = image.Header;
            Report("Extracted " + plate.NumPlate + " stars");
        }

        /// <summary>
        /// True when no neighbour is brighter, and no earlier neighbour is as bright, so a flat
        /// top counts once.
        /// </summary>
        private static bool IsPeak(double[] pixels, int width, int x, int y)
        {
            double value = pixels[y * width + x];
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if (dx == 0 && dy == 0)
                    {
                        continue;
                    }
                    double other = pixels[(y + dy) * width + x + dx];
                    bool earlier = dy < 0 || (dy == 0 && dx < 0);
                    if (other > value || (earlier && other == value))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static void PlateMatch(ref PlateListType plate)
        {
            plate.IsMatched = false;
            plate.NumMatched = 0;
            double[] cd;
            double crval1, crval2, crpix1, crpix2;
            if (plate.Header == null || !TryGetWcs(plate.Header, out crval1, out crval2, out crpix1, out crpix2, out cd))
            {
                Report("No world coordinates in the image; no match");
                return;
            }
            double ra0 = crval1 * Math.PI / 180.0, dec0 = crval2 * Math.PI / 180.0;
            double det = cd[0] * cd[3] - cd[1] * cd[2];

            // Sky position of the image centre (FITS pixels are 1-based).
            double cx = (plate.Px + 1) / 2.0 - crpix1, cy = (plate.Py + 1) / 2.0 - crpix2;
            double xi = (cd[0] * cx + cd[1] * cy) * Math.PI / 180.0;
            double eta = (cd[2] * cx + cd[3] * cy) * Math.PI / 180.0;
            double rho = Math.Sqrt(xi * xi + eta * eta);
            double c = Math.Atan(rho);
            double centreDec = rho == 0 ? dec0 : Math.Asin(Math.Cos(c) * Math.Sin(dec0) + eta * Math.Sin(c) * Math.Cos(dec0) / rho);
            double centreRa = ra0 + Math.Atan2(xi * Math.Sin(c), rho * Math.Cos(dec0) * Math.Cos(c) - eta * Math.Sin(dec0) * Math.Sin(c));

            Report("Checking the image's world coordinates against the catalogue");
            int matched = 0;
            foreach (var star in StarList.Read(_catalogDir))
            {
                double ra = star.RaDegs * Math.PI / 180.0, dec = star.DecDegs * Math.PI / 180.0;
                double cosC = Math.Sin(dec) * Math.Sin(dec0) + Math.Cos(dec) * Math.Cos(dec0) * Math.Cos(ra - ra0);
                if (cosC <= 0)
                {
                    continue;
                }
                double sXi = Math.Cos(dec) * Math.Sin(ra - ra0) / cosC * 180.0 / Math.PI;
                double sEta = (Math.Sin(dec) * Math.Cos(dec0) - Math.Cos(dec) * Math.Sin(dec0) * Math.Cos(ra - ra0)) / cosC * 180.0 / Math.PI;
                // Inverse CD matrix gives the 0-based pixel.
                double px = (cd[3] * sXi - cd[1] * sEta) / det + crpix1 - 1;
                double py = (-cd[2] * sXi + cd[0] * sEta) / det + crpix2 - 1;
                if (px < 0 || py < 0 || px > plate.Px - 1 || py > plate.Py - 1)
                {
                    continue;
                }
                for (int i = 0; i < plate.NumPlate; i++)
                {
                    if (Math.Abs(plate.StarX[i] - px) <= MatchTolerancePixels && Math.Abs(plate.StarY[i] - py) <= MatchTolerancePixels)
                    {
                        matched++;
                        break;
                    }
                }
            }

            plate.NumMatched = matched;
            plate.IsMatched = matched >= MinimumMatches;
            plate.RARadCen = (centreRa + 2 * Math.PI) % (2 * Math.PI);
            plate.DecRadCen = centreDec;
            plate.Xform.Scale = 1.0 / (Math.Sqrt(Math.Abs(det)) * Math.PI / 180.0);
            plate.Xform.Rotation = Math.Atan2(-cd[1], cd[3]) * 180.0 / Math.PI;
            Report(plate.IsMatched ? "Matched " + matched + " stars" : "No match: " + matched + " stars matched");
        }

        /// <summary>
        /// The CD matrix as [CD1_1, CD1_2, CD2_1, CD2_2] in degrees per pixel, from CDi_j or from
        /// CDELT1/2 and CROTA2.
        /// </summary>
        private static bool TryGetWcs(Dictionary<string, string> header, out double crval1, out double crval2, out double crpix1, out double crpix2, out double[] cd)
        {
            crval1 = crval2 = crpix1 = crpix2 = 0;
            cd = null;
            if (!TryGet(header, "CRVAL1", out crval1) || !TryGet(header, "CRVAL2", out crval2)
                || !TryGet(header, "CRPIX1", out crpix1) || !TryGet(header, "CRPIX2", out crpix2))
            {
                return false;
            }
            double cd11, cd12, cd21, cd22, cdelt1, cdelt2, crota2;
            if (TryGet(header, "CD1_1", out cd11) && TryGet(header, "CD1_2", out cd12)
                && TryGet(header, "CD2_1", out cd21) && TryGet(header, "CD2_2", out cd22))
            {
                cd = new[] { cd11, cd12, cd21, cd22 };
                return true;
            }
            if (TryGet(header, "CDELT1", out cdelt1) && TryGet(header, "CDELT2", out cdelt2))
            {
                if (!TryGet(header, "CROTA2", out crota2))
                {
                    crota2 = 0;
                }
                double r = crota2 * Math.PI / 180.0;
                cd = new[] { cdelt1 * Math.Cos(r), -cdelt2 * Math.Sin(r), cdelt1 * Math.Sin(r), cdelt2 * Math.Cos(r) };
                return true;
            }
            return false;
        }

        private static bool TryGet(Dictionary<string, string> header, string key, out double value)
        {
            string text;
            value = 0;
            return header.TryGetValue(key, out text)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static void Report(string text)
        {
            var handler = MatchInProgress;
            if (handler != null)
            {
                handler(text);
            }
        }
    }
}
