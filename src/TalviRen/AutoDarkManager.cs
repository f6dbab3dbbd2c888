using System;
using System.IO;

namespace TalviRen
{
    /// <summary>
    /// Manages automatic dark images and their lifetimes.
    /// You can add a dark with RecordDark, and get the filename of a compatible dark with GetDarkFilePathIfExists.
    /// Automatically deletes all dark files when this object is deleted.
    /// </summary>
    public class AutoDarkManager
    {
        /// <summary>
        /// Only the most recent dark is remembered; recording another replaces it.
        /// </summary>
        private AutoDarkParams _lastAutoDark;
        private string _darkFilenameTag;

        /// <summary>
        /// The max difference in temperature allowed when trying to reuse an existing auto-dark image.
        /// By default this is 2 degrees C.
        /// </summary>
        public double MaxTempDifferenceC { get; set; }

        /// <summary>
        /// Constructs a new instance of the AutoDarkManager class.
        /// </summary>
        /// <param name="filenameTag">This is just an arbitrary string that's used to generate the filenames.</param>
        public AutoDarkManager(string filenameTag)
        {
            _darkFilenameTag = filenameTag;
            // Default tolerance of 2 C, so a dark at -10.0 C matches a light between -12.0 and
            // -8.0 C.
            MaxTempDifferenceC = 2;
        }

        /// <summary>
        /// Darks live in the user's temp folder under a name built from the tag and every
        /// compatibility parameter.
        /// </summary>
        public string GetDarkFilePath(AutoDarkParams imageParams)
        {
            return System.IO.Path.Combine(Path.GetTempPath(), imageParams.GetFilename(_darkFilenameTag));
        }

        /// <summary>
        /// Returns the path of a previously recorded dark file if one exists that's acceptable for the given params, otherwise returns null.
        /// </summary>
        public string GetDarkFilePathIfExists(AutoDarkParams imageParams)
        {
            // The remembered dark must also still exist on disk; a deleted file gives null even
            // when the params match.
            if(_lastAutoDark != null && _lastAutoDark.IsCompatibleWith(imageParams, MaxTempDifferenceC))
            {
                var path = GetDarkFilePath(_lastAutoDark);
                if (File.Exists(path))
                    return path;
            }

            return null;
        }
        /// <summary>
        /// Record a dark given the parameters of an existing dark image file.
        /// NOTE: this does not actually save the file - it's expected that the caller will handle saving the file.  
        /// </summary>
        public void RecordDark(AutoDarkParams imageParams)
        {
            _lastAutoDark = imageParams;
        }
        /// <summary>
        /// Clears all memory of recorded darks and deletes the dark files.
        /// </summary>
        public void ClearAutoDarks()
        {
            _lastAutoDark = null;
            DeleteDarkFiles();
        }
        /// <summary>
        /// Deletes all of the dark files, but leave the memory about their being darks.
        /// If you want to also clear the memory of previously recorded darks, use ClearAutoDarks.
        /// </summary>
        public void DeleteDarkFiles()
        {
            try
            {
                // Deletes every file with this tag, not just the last recorded one, so darks left
                // by earlier runs with the same tag are removed too.
                var filenameWildcard = AutoDarkParams.GetFilenameWildcard(_darkFilenameTag);
                var d = new DirectoryInfo(Path.GetTempPath());
                foreach (var f in d.GetFiles(filenameWildcard))
                {
                    f.Delete();
                }
            }
            catch { }
        }

        /// <summary>
        /// Finalizer cleanup runs on the GC thread at an unpredictable time; call ClearAutoDarks or
        /// DeleteDarkFiles for deterministic removal.
        /// </summary>
        ~AutoDarkManager()
        {
            try
            {
                DeleteDarkFiles();
            }
            catch { }
        }
    }

    /// <summary>
    /// Parameters describing an automatic dark image that you've taken.  These parameters let you figure out whether the
    /// image can be used for a light image that will be taken in the future.
    /// Use RecordDark(ImageParams) method of AutoDarkManager to record an image you've taken, and GetDarkFilePathIfExists(ImageParams)
    /// to see if there's a dark that's acceptable to use for a later image.
    /// </summary>
    public class AutoDarkParams
    {
        /// <summary>
        /// All of these must match exactly for reuse, except temperature, which only needs to be
        /// within the tolerance.
        /// </summary>
        public double ExpLengthSeconds = 0;
        public int StartX = 0;
        public int StartY = 0;
        public int Width = 0;
        public int Height = 0;
        public int Binning = 1;

        public double TemperatureC = 0;

        /// <summary>
        /// Determines whether a given image's parameters are compatible with a dark having the given parameters.
        /// </summary>
        public bool IsCompatibleWith(AutoDarkParams otherImage, double maxTemperatureDifference)
        {
            // Exposure length is compared with exact floating-point equality, so 1.0 and 1.0000001
            // seconds are not compatible.
            return this.ExpLengthSeconds == otherImage.ExpLengthSeconds
                && this.Binning == otherImage.Binning
                && this.StartX == otherImage.StartX
                && this.StartY == otherImage.StartY
                && this.Width == otherImage.Width
                && this.Height == otherImage.Height
                && Math.Abs(this.TemperatureC - otherImage.TemperatureC) <= maxTemperatureDifference;
        }
        
        #region Filename

        /// <summary>
        /// Exposure and temperature are rounded in the name (0.000 s, 0.0 C), e.g. tag "cam", 2 s,
        /// -10 C, bin 1, ROI 0,0,1024x1024 gives
        /// AutoDark_cam_2.000s_-10.0C_1b_0x_0y_1024w_1024h.fits.
        /// </summary>
        public string GetFilename(string filenameTag)
        {
            // Note that this uniquely defines the whole ROI.
            // Need to be careful not to save more than 1 file matching this pattern.
            return String.Format("AutoDark_{0}_{1:0.000}s_{2:0.0}C_{3}b_{4}x_{5}y_{6}w_{7}h.fits",
                filenameTag, ExpLengthSeconds, TemperatureC, Binning, StartX, StartY, Width, Height);
        }

        /// <summary>
        /// Must stay in step with the GetFilename prefix or DeleteDarkFiles will miss files.
        /// </summary>
        public static string GetFilenameWildcard(string filenameTag)
        {
            return String.Format("AutoDark_{0}_*.fits", filenameTag);
        }

        #endregion

    }
}
