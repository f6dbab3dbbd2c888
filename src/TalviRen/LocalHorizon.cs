/*
 * Stores a horizon profile as 360 altitude samples, one per whole degree of azimuth, each held
 * between 0 and 90 degrees. Reads and writes by azimuth go through AzimuthToIndex, which wraps and
 * rounds the angle to a sample index. Every change raises HorizonUpdated, or, while
 * UseHorizonUpdatedEvent is false, marks an update as queued that is fired on the next assignment
 * to that property. A second array holds a snapshot, which Open uses to roll back a failed load
 * and which callers can use to undo edits. Files are plain text with one "azimuth,altitude" line
 * per sample.
 */
using System;
using System.Globalization;
using System.Linq;
using System.IO;

using TalviRen.Maths;

namespace TalviRen
{
    public class LocalHorizon
    {
        public event Action HorizonUpdated;


        /// <summary>
        /// Index and whole degree are the same number, which AzimuthToIndex and the range check in
        /// Open both depend on.
        /// </summary>
        private const int NUM_HORIZON_SAMPLES = 360;


        #region Members

        private double[] _localHorizon;
        /// <summary>
        /// Snapshot written only by CopyToBackup and read only by CopyFromBackup; neither copy
        /// raises HorizonUpdated.
        /// </summary>
        private double[] _localHorizonBackup;

        private bool _useHorizonUpdatedEvent;
        /// <summary>
        /// Set only when a change happens while events are off and a listener is attached, so with
        /// no listener nothing is ever queued.
        /// </summary>
        private bool _horizonUpdateQueued = false;

        #endregion // Members

        #region Lifecycle

        public LocalHorizon()
        {
            this._localHorizon = new double[NUM_HORIZON_SAMPLES];
            this._localHorizonBackup = new double[NUM_HORIZON_SAMPLES];

            this.UseHorizonUpdatedEvent = true;
        }

        #endregion // Lifecycle


        #region Methods

        /// <summary>
        /// The setter flushes any queued notification on every assignment, even an assignment of
        /// false, and then clears the queue.
        /// </summary>
        public bool UseHorizonUpdatedEvent
        {
            get
            {
                return this._useHorizonUpdatedEvent;
            }
            set
            {
                this._useHorizonUpdatedEvent = value;

                if (this._horizonUpdateQueued)
                {
                    if (HorizonUpdated != null)
                    {
                        HorizonUpdated();
                    }
                }

                this._horizonUpdateQueued = false;
            }
        }

        /// <summary>
        /// Out-of-range altitudes are clamped, not rejected: 95 is stored as 90 and -3 as 0, while
        /// an azimuth of 359.6 lands in sample 0.
        /// </summary>
        public void SetAltitudeDegs(double azimuthDegs, double altitudeDegs)
        {
            altitudeDegs = altitudeDegs.Clamp(0, 90);

            var index = this.AzimuthToIndex(azimuthDegs);

            this._localHorizon[index] = altitudeDegs;

            this.OnHorizonUpdated();
        }

        public double GetAltitudeDegs(double azimuthDegs)
        {
            var index = this.AzimuthToIndex(azimuthDegs);

            return this._localHorizon[index];
        }

        public void Clear()
        {
            for (int i = 0; i < this._localHorizon.Length; i++)
            {
                this._localHorizon[i] = 0;
            }

            this.OnHorizonUpdated();
        }

        public void CopyToBackup()
        {
            Array.Copy(this._localHorizon, this._localHorizonBackup, this._localHorizon.Length);
        }

        public void CopyFromBackup()
        {
            Array.Copy(this._localHorizonBackup, this._localHorizon, this._localHorizon.Length);
        }

        /// <summary>
        /// The current profile is snapshotted and then cleared, which notifies listeners. Any
        /// failure, such as an unreadable file, a bad number, a wrong field count or an
        /// out-of-range value, restores the snapshot and rethrows. Azimuths missing from the file
        /// stay at 0, and a repeated azimuth keeps its last value.
        /// </summary>
        public void Open(string filePath)
        {
            this.CopyToBackup();

            this.Clear();

            try
            {
                var lines = File.ReadAllLines(filePath);

                foreach (var line in lines)
                {
                    var parts = line.Split(',');

                    // Exactly one comma per line is accepted, so a blank line or "10,5,2" fails
                    // the whole load.
                    if (parts.Length != 2)
                    {
                        throw new FormatException("Wrong number of fields in line: " + line);
                    }

                    // The azimuth is parsed as an integer, so "12.5,30" throws instead of being
                    // rounded.
                    var azimuthDegs = int.Parse(parts[0], CultureInfo.InvariantCulture);
                    var altitudeDegs = double.Parse(parts[1], CultureInfo.InvariantCulture);

                    if (azimuthDegs < 0 || azimuthDegs >= NUM_HORIZON_SAMPLES)
                    {
                        throw new FormatException("Azimuth out of range: " + azimuthDegs);
                    }

                    if (altitudeDegs < 0 || altitudeDegs > 90)
                    {
                        throw new FormatException("Altitude out of range: " + altitudeDegs);
                    }

                    this._localHorizon[(int)azimuthDegs] = altitudeDegs;
                }
            }
            catch
            {
                this.CopyFromBackup();

                // Listeners saw the cleared horizon, so they are told of the restored one.
                this.OnHorizonUpdated();

                throw;
            }

            this.OnHorizonUpdated();
        }

        /// <summary>
        /// Writes all 360 samples in index order, for example "0,12.5", matching the two-field
        /// layout Open expects.
        /// </summary>
        public void Save(string filePath)
        {
            using (var sw = new StreamWriter(filePath))
            {
                for (int i = 0; i < this._localHorizon.Length; i++)
                {
                    sw.WriteLine("{0},{1}".FormatInvariant(i, this._localHorizon[i]));
                }
            }
        }

        #endregion // Methods

        #region Private Methods

        /// <summary>
        /// Maps any azimuth to the nearest whole-degree sample.
        /// </summary>
        private int AzimuthToIndex(double azimuthDegs)
        {
            // correct for our artificial wrapping
            azimuthDegs = azimuthDegs.Rerange(0, 360);

            var index = azimuthDegs.RoundInt();

            // Rounding can reach 360 after the range correction; that is the same direction as 0,
            // so it reuses sample 0.
            if (index == NUM_HORIZON_SAMPLES)   // eg wrapped from 359.7 to 360
            {
                index = 0;
            }

            return index;
        }

        /// <summary>
        /// Notifies only when a listener exists; with events disabled it only records that a
        /// notification is owed.
        /// </summary>
        private void OnHorizonUpdated()
        {
            if (HorizonUpdated != null)
            {
                if (this.UseHorizonUpdatedEvent)
                {
                    HorizonUpdated();

                    this._horizonUpdateQueued = false;
                }
                else
                {
                    this._horizonUpdateQueued = true;
                }
            }
        }

        #endregion // Private Methods
    }
}
