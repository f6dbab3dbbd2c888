/*
 * Builds a synthetic sky of six stars at fixed arcsecond offsets around a known centre. The stars
 * are written both as a text catalogue and as a 16-bit FITS image whose pixels come from a
 * gnomonic projection of the same places. Each test then runs BackgroundPlateSolver and checks
 * whether it recovers the centre, scale and rotation. Solve attaches to the solver's log and
 * finish events before starting it, then blocks until the finish event fires. xUnit makes a new
 * instance per test, so the constructor and Dispose bracket every test, and each test begins with
 * the catalogue folder absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace TalviRen.Tests
{
    /// <summary>
    /// The solver looks for its catalogue in Documents/Kepler; these tests put the stand-in's
    /// stars.txt there and restore whatever was there before.
    /// </summary>
    public class PlateSolverTests : IDisposable
    {
        /// <summary>
        /// Image width and height in pixels; the solved plate is expected to report 200 pixels
        /// across.
        /// </summary>
        private const int Size = 200;
        private const double CentreRa = 150.0, CentreDec = 20.0, ArcsecPerPixel = 2.0, RotationDegs = 30.0;
        /// <summary>
        /// Rows are (east, north) offsets in arcseconds. The farthest star, (120, -100), is about
        /// 156 arcsec or 78 pixels from the centre at zero-based pixel 99.5, so all six stay inside
        /// the 200-pixel frame at any rotation.
        /// </summary>
        private static readonly double[,] StarOffsetsArcsec = { { 40, 30 }, { -90, 60 }, { 120, -100 }, { -60, -140 }, { 10, 150 }, { -150, -20 } };

        private readonly string _catalogDir = PathUtil.CombinePaths(Paths.MyDocs, "Kepler");
        /// <summary>
        /// Null when no catalogue folder existed before the test; Dispose restores a folder only
        /// when this is set.
        /// </summary>
        private readonly string _backupDir;
        /// <summary>
        /// A fresh GUID-named folder per instance holds the generated FITS files, so no test reuses
        /// another's image.
        /// </summary>
        private readonly string _workDir = Path.Combine(Path.GetTempPath(), "talviren-solve-" + Guid.NewGuid().ToString("N"));

        public PlateSolverTests()
        {
            Directory.CreateDirectory(_workDir);
            if (Directory.Exists(_catalogDir))
            {
                // Moving the folder aside, rather than copying it, leaves _catalogDir missing,
                // which the no-catalogue test depends on.
                _backupDir = _catalogDir + ".test-backup-" + Guid.NewGuid().ToString("N");
                Directory.Move(_catalogDir, _backupDir);
            }
        }

        public void Dispose()
        {
            // The test catalogue has to go first because Directory.Move throws if the destination
            // already exists.
            if (Directory.Exists(_catalogDir))
            {
                Directory.Delete(_catalogDir, true);
            }
            if (_backupDir != null)
            {
                Directory.Move(_backupDir, _catalogDir);
            }
            Directory.Delete(_workDir, true);
        }

        /// <summary>
        /// An east offset is divided by cos(dec) to become a change in RA: at dec 20° cos is
        /// 0.9397, so star 0's 40 arcsec becomes 42.57 arcsec of RA, about 150.011824°.
        /// </summary>
        private static double StarRa(int i) { return CentreRa + StarOffsetsArcsec[i, 0] / 3600.0 / Math.Cos(CentreDec * Math.PI / 180); }
        /// <summary>
        /// North offsets map straight onto declination: star 0's 30 arcsec gives 20.008333°.
        /// </summary>
        private static double StarDec(int i) { return CentreDec + StarOffsetsArcsec[i, 1] / 3600.0; }

        private void WriteCatalog()
        {
            Directory.CreateDirectory(_catalogDir);
            var lines = new List<string>();
            for (int i = 0; i < StarOffsetsArcsec.GetLength(0); i++)
            {
                // Each line is 'ra dec mag' in degrees, formatted with the invariant culture so
                // the decimal separator is a point in any locale.
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} 9.0", StarRa(i), StarDec(i)));
            }
            File.WriteAllLines(Path.Combine(_catalogDir, "stars.txt"), lines);
        }

        /// <summary>
        /// A 16-bit FITS image of Gaussian stars at the catalogue places, with CDELT/CROTA2
        /// world coordinates when withWcs is set.
        /// </summary>
        private string WriteFits(bool withStars, bool withWcs)
        {
            double cdelt = ArcsecPerPixel / 3600.0, rot = RotationDegs * Math.PI / 180;
            // CD matrix in the order CD1_1, CD1_2, CD2_1, CD2_2. It is built from CDELT1 = -cdelt,
            // CDELT2 = cdelt and CROTA2 the way FITS relates them, so the pixels agree with the
            // header cards written when withWcs is set.
            double[] cd = { -cdelt * Math.Cos(rot), -cdelt * Math.Sin(rot), -cdelt * Math.Sin(rot), cdelt * Math.Cos(rot) };
            // Always -cdelt² whatever the rotation, never zero, so the inversion below is defined.
            double det = cd[0] * cd[3] - cd[1] * cd[2];
            // The one-based FITS reference pixel 100.5 is the exact centre of a 200-pixel axis; in
            // zero-based loop indices that is 99.5.
            double crpix = (Size + 1) / 2.0;
            var pixels = new double[Size * Size];
            for (int k = 0; k < pixels.Length; k++)
            {
                // A background of 1000 plus a repeatable 0 to 12 ripple from k * 7919 % 13, so the
                // frame is not perfectly flat.
                pixels[k] = 1000 + (k * 7919 % 13);
            }
            // withStars sits in the loop condition, so false skips every star and leaves
            // background only.
            for (int i = 0; withStars && i < StarOffsetsArcsec.GetLength(0); i++)
            {
                double ra = StarRa(i) * Math.PI / 180, dec = StarDec(i) * Math.PI / 180;
                double ra0 = CentreRa * Math.PI / 180, dec0 = CentreDec * Math.PI / 180;
                double cosC = Math.Sin(dec) * Math.Sin(dec0) + Math.Cos(dec) * Math.Cos(dec0) * Math.Cos(ra - ra0);
                double xi = Math.Cos(dec) * Math.Sin(ra - ra0) / cosC * 180 / Math.PI;
                double eta = (Math.Sin(dec) * Math.Cos(dec0) - Math.Cos(dec) * Math.Sin(dec0) * Math.Cos(ra - ra0)) / cosC * 180 / Math.PI;
                // Inverts the CD matrix to go from (xi, eta) to pixels, then subtracts 1 to turn
                // one-based FITS pixels into loop indices. Star 0 at (40, 30) arcsec lands near x
                // 74.7, y 102.5: -(0.866·40 + 0.5·30)/2 = -24.8 and -(0.5·40 - 0.866·30)/2 = +3.0
                // pixels from 99.5.
                double px = (cd[3] * xi - cd[1] * eta) / det + crpix - 1;
                double py = (-cd[2] * xi + cd[0] * eta) / det + crpix - 1;
                for (int y = 0; y < Size; y++)
                {
                    for (int x = 0; x < Size; x++)
                    {
                        // Each star is added over the whole frame as a Gaussian with sigma 1.5
                        // pixels and a peak of 8000 counts, so overlapping tails sum.
                        double r2 = (x - px) * (x - px) + (y - py) * (y - py);
                        pixels[y * Size + x] += 8000 * Math.Exp(-r2 / (2 * 1.5 * 1.5));
                    }
                }
            }

            // BZERO 32768 lets signed 16-bit data carry values 0 to 65535. XBINNING 2 is the same
            // factor that appears in the expected Plate.XSize of the successful solve.
            var cards = new List<string> { "SIMPLE  =                    T", "BITPIX  =                   16", "NAXIS   =                    2",
                "NAXIS1  =                  " + Size, "NAXIS2  =                  " + Size, "BZERO   =                32768", "XBINNING=                    2" };
            // Without these cards the image has no world coordinates; the no-solution test expects
            // stars to be extracted but no match.
            if (withWcs)
            {
                cards.Add("CTYPE1  = 'RA---TAN'");
                cards.Add("CTYPE2  = 'DEC--TAN'");
                cards.Add(Card("CRVAL1", CentreRa));
                cards.Add(Card("CRVAL2", CentreDec));
                cards.Add(Card("CRPIX1", crpix));
                cards.Add(Card("CRPIX2", crpix));
                cards.Add(Card("CDELT1", -cdelt));
                cards.Add(Card("CDELT2", cdelt));
                cards.Add(Card("CROTA2", RotationDegs));
            }
            cards.Add("END");
            var header = new StringBuilder();
            foreach (var card in cards)
            {
                // FITS header cards are fixed 80-character records, and the header is stored in
                // 2880-byte blocks of 36 cards.
                header.Append(card.PadRight(80));
            }
            while (header.Length % 2880 != 0)
            {
                header.Append(' ');
            }
            var path = Path.Combine(_workDir, Guid.NewGuid().ToString("N") + ".fits");
            using (var stream = File.Create(path))
            {
                var bytes = Encoding.ASCII.GetBytes(header.ToString());
                stream.Write(bytes, 0, bytes.Length);
                foreach (var value in pixels)
                {
                    // Clamps to 65535 and subtracts BZERO; the cast truncates toward zero, so a
                    // pixel of 1005.6 is stored as -31762.
                    short stored = (short)(Math.Min(65535, value) - 32768);
                    // FITS data are big-endian: high byte first.
                    stream.WriteByte((byte)(stored >> 8));
                    stream.WriteByte((byte)stored);
                }
                // 200 × 200 × 2 bytes of data after the 2880-byte header make 82880 bytes, so 640
                // zero bytes bring the file to 83520, a multiple of 2880.
                for (long n = stream.Length; n % 2880 != 0; n++)
                {
                    stream.WriteByte(0);
                }
            }
            return path;
        }

        private static string Card(string key, double value)
        {
            // Key padded to 8 columns, then '= ' and the value right-aligned in 20 columns. The
            // round-trip 'R' format keeps every digit of values such as -cdelt.
            return key.PadRight(8) + "= " + value.ToString("R", CultureInfo.InvariantCulture).PadLeft(20);
        }

        /// <summary>
        /// Handlers are attached before BeginSolve so no event is missed. Log lines go into the
        /// caller's list under a lock because the events may arrive on another thread than the
        /// test's.
        /// </summary>
        private static BackgroundPlateSolver Solve(string path, List<string> log)
        {
            var solver = new BackgroundPlateSolver(path, ArcsecPerPixel);
            var done = new ManualResetEvent(false);
            solver.OnLogEvent += text => { lock (log) { log.Add(text); } };
            solver.OnSolveFinished += s => done.Set();
            solver.BeginSolve();
            // Waits at most 30 seconds; a solve that never finishes fails the assertion instead of
            // hanging the run.
            Assert.True(done.WaitOne(30000));
            return solver;
        }

        [Fact]
        public void SolvesAGeneratedImage()
        {
            WriteCatalog();
            var log = new List<string>();
            var solver = Solve(WriteFits(true, true), log);
            Assert.Null(solver.Error);
            Assert.True(solver.FoundMatch);
            Assert.True(solver.IsFinished);
            Assert.Equal(6, solver.NumExtractedStars);
            Assert.Equal(6, solver.NumMatchedStars);
            // Six decimal places of a degree is agreement to about 0.0036 arcsec.
            Assert.Equal(CentreRa, solver.CenterRaRad2000 * 180 / Math.PI, 6);
            Assert.Equal(CentreDec, solver.CenterDecRad2000 * 180 / Math.PI, 6);
            Assert.Equal(ArcsecPerPixel, solver.MatchedArcsecPerPixel, 3);
            Assert.Equal(RotationDegs, solver.RotationAngleDegs, 6);
            Assert.True(solver.Plate.IsMatched);
            Assert.Equal(200, solver.Plate.Px);
            // 200 pixels × 2 arcsec × 2 is 800 arcsec; dividing by 206265 arcsec per radian gives
            // about 0.003879.
            Assert.Equal(200 * ArcsecPerPixel * 2 / 206265.0, solver.Plate.XSize, 12);
            Assert.Contains("Matching with 6 stars", log);
            Assert.Contains("Finished searching", log);
        }

        [Fact]
        public void WithoutACatalogTheSolveFailsWithAnError()
        {
            // No WriteCatalog here, so the catalogue folder does not exist.
            var log = new List<string>();
            var solver = Solve(WriteFits(true, true), log);
            Assert.False(solver.FoundMatch);
            Assert.NotNull(solver.Error);
            Assert.Contains("Unable to find PlateSolve catalog at " + _catalogDir, log);
        }

        [Fact]
        public void ImagesWithoutStarsOrWithoutASolutionFindNoMatch()
        {
            WriteCatalog();
            var emptyLog = new List<string>();
            var empty = Solve(WriteFits(false, true), emptyLog);
            Assert.Null(empty.Error);
            Assert.Equal(0, empty.NumExtractedStars);
            Assert.False(empty.FoundMatch);

            var noWcs = Solve(WriteFits(true, false), new List<string>());
            Assert.Null(noWcs.Error);
            Assert.Equal(6, noWcs.NumExtractedStars);
            Assert.False(noWcs.FoundMatch);
            // The finished solver hears nothing of the later solve.
            Assert.DoesNotContain("Extracted 6 stars", emptyLog);

            // A path that was never written: the failure is reported through Error as exactly
            // FileNotFoundException, and Solve still returns after the finish event.
            var missing = Solve(Path.Combine(_workDir, "missing.fits"), new List<string>());
            Assert.IsType<FileNotFoundException>(missing.Error);
            Assert.False(missing.FoundMatch);
        }
    }
}
