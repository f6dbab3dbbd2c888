using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using SRSLib;

namespace TalviRen
{
    /// <summary>
    /// Given a filename, performs plate solving on a background thread.
    /// Fires OnSolveFinished when finished.
    /// Call BeginSolve to start the background plate solve.
    /// </summary>
    public class BackgroundPlateSolver
    {
        /// <summary>
        /// Worker thread for one solve; BeginSolve replaces it if called again.
        /// </summary>
        private Thread _solveThread;

        #region Public Fields


        /// <summary>
        /// Both events are raised on the solve thread, so UI handlers must marshal back themselves.
        /// </summary>
        public event Action<string> OnLogEvent;
        public event Action<BackgroundPlateSolver> OnSolveFinished;

        public string Filename { get; private set; }
        public double UnbinnedArcsecPerPixelGuess { get; private set; }

        /// <summary>
        /// These state flags are written by the solve thread and read from others without locking.
        /// </summary>
        public bool IsLoading { get; private set; }
        public bool IsLoaded { get; private set; }

        public bool IsExtracting { get; private set; }
        public bool IsExtracted { get; private set; }
        public int NumExtractedStars { get; private set; }

        public bool IsMatching { get; private set; }

        public bool FoundMatch { get; private set; }
        public bool IsFinished { get; private set; }

        public int NumMatchedStars { get; private set; }
        public double CenterRaRad2000 { get; private set; }
        public double CenterDecRad2000 { get; private set; }
        public double MatchedArcsecPerPixel { get; private set; }
        public double RotationAngleDegs { get; private set; }

        public MatchLib.PlateListType Plate { get; private set; }

        public Exception Error { get; private set; }

        #endregion

        // filename: the FITS path
        // unbinnedArcsecPerPixelGuess: "unbinned" or "effective" pixel scale passed to PlateSolve.  If your
        //   image is highly binned, this is the scale before you actually resampled the data (i.e. what the camera 
        //   officially advertises). 
        public BackgroundPlateSolver(string filename, double unbinnedArcsecPerPixel)
        {
            Filename = filename;
            UnbinnedArcsecPerPixelGuess = unbinnedArcsecPerPixel;

            // Turn on basically all methods.  They'll run sequentially until one succeeds.
            // Matching will only start once one of these succeeds.
            MatchLib.EnableAllSkyMatch = true;
            // MatchLib settings are static, so they apply to every solver instance in the process.
            MatchLib.EnableLocalOrcaMatch = true;
            MatchLib.EnableTriangleMatch = true;


            // The library's event is static; DoSolve unsubscribes when the solve ends, so the
            // library does not hold this solver or pass it the log of later solves.
            MatchLib.MatchInProgress += Log;
        }

        public void BeginSolve()
        {
            _solveThread = new Thread(DoSolve);
            // Fixes the culture on the solve thread so number parsing and formatting in the
            // libraries do not follow the user's locale.
            _solveThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            _solveThread.Start();
        }

        public void Abort()
        {
            // Any live solve thread is aborted, also one blocked in I/O, a wait or a sleep.
            if (_solveThread != null && _solveThread.IsAlive)
            {
                Log("Aborting match");
                _solveThread.Abort();
            }
        }

        private void DoSolve()
        {
            try
            {
                var image = new ImageLib.ImageType();
                PictureBox pictureBox = null;

                var catalogDir = PathUtil.CombinePaths(Paths.MyDocs, "Kepler");
                MatchLib.SetCatalogLocation(catalogDir);

                if (!MatchLib.VerifyCatalog())
                {
                    Log("Unable to find PlateSolve catalog at " + catalogDir);
                    throw new Exception("Unable to find PlateSolve catalog at " + catalogDir);
                }

                // Load image
                Log("Loading image");
                IsLoading = true;
                ImageLib.ReadFITS(Filename, ref image, ref pictureBox, true);
                IsLoaded = true;
                IsLoading = false;

                // Set up plate
                var plate = new MatchLib.PlateListType();
                plate.Px = image.N1;
                plate.Py = image.N2;

                // Plate solve uses the combination of pixel size and pixel count to solve, however, it thinks of the
                // plate size as a square with the same size as the image (that is, it only knows about pixel counts, not
                // about the pixel size, which can be non square).
                //
                // Therefore we just use a square plate whose size in arcsec is determined by our pixel size and the
                // number of pixels in the image in the x direction.


                // PlateSolve scales the plate size based on binning.  The plate size is NOT based on the physical pixel size of the camera.
                // E.g. if we tell PlateSolve that the pixel size is 4.68, and the image is 1024x1024 pixels,
                // you will get the same answer whether the image is 1024x1024 pixels unbinned, or 512x512 pixels natively binned 2x2
                // (the latter case is equivalent to a pixel size of 2x4.68).
                // Therefore, it is very important to pass PlateSolve an equivalent unbinned pixel size in arcsec.  Otherwise
                // the plate size will be wrongly scaled by the amount of your binning.
                // 
                plate.XSize = (image.N1 * UnbinnedArcsecPerPixelGuess * image.XBinning) / 206265.0;
                // 206265 is arcseconds per radian, so a 1024-pixel image at 1 arcsec/pixel and
                // binning 1 gives a size of about 0.004965 radians.
                plate.YSize = (image.N2 * UnbinnedArcsecPerPixelGuess * image.YBinning) / 206265.0;


                // Extract stars
                Log("Extracting");
                IsExtracting = true;
                MatchLib.ExtractStars(ref image, ref plate);
                NumExtractedStars = plate.NumPlate;
                IsExtracted = true;
                IsExtracting = false;

                // Match
                Log("Matching with " + plate.NumPlate + " stars");
                IsMatching = true;
                // On failure IsMatched is false and the remaining values hold whatever the library
                // left in the plate.
                MatchLib.PlateMatch(ref plate);
                Plate = plate;
                FoundMatch = plate.IsMatched;
                NumMatchedStars = plate.NumMatched;
                CenterRaRad2000 = plate.RARadCen;
                CenterDecRad2000 = plate.DecRadCen;


                // Xform.Scale means the ratio of screen_units/catalog_unit.  Use of "screen" is confusing
                // in this context.  Think of it as plate_pixels/catalog_unit - i.e. the scale of image in the
                // given coordinates (plate coordinates) / the scale of the catalog (radians).
                //
                // Thus, Xform.Scale is the inverse of what we want.  Convert to arcsec/plate_pixel:
                // arcsec/plate_pixel = 206264.806 arcsec/catalog_unit / (plate_pixels/catalog_units)
                MatchedArcsecPerPixel = 206264.806 / plate.Xform.Scale;


                // Rotation is passed through as reported by the transform.
                RotationAngleDegs = plate.Xform.Rotation;

                // An exception leaves IsMatching or the other in-progress flags set; check
                // IsFinished and Error instead.
                IsMatching = false;

            }
            catch (Exception ex)
            {
                Log("Error: " + ex.Message);
                FoundMatch = false;
                Error = ex;
            }
            finally
            {
                // Runs on success, error and abort alike, so OnSolveFinished is always raised once
                // per solve.
                IsFinished = true;
                MatchLib.MatchInProgress -= Log;
                Log("Finished searching");
                if (OnSolveFinished != null)
                    OnSolveFinished(this);
            }
        }

        private void Log(string text)
        {
            if (OnLogEvent == null)
                return;

            OnLogEvent(text);
        }

    }

}
