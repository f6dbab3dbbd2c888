/*
 * Builds a synthetic star list for a camera frame by gathering the bright star catalog, optional
 * UCAC4 stars near the field and solar system bodies, projecting each onto a plane around the
 * field center, and keeping those inside the frame as pixel positions with magnitudes. Frame size
 * comes from the pixel counts and pixel scale, and the projection from the center and rotation
 * properties, so these must be set before Create. Magnitudes are kept in thousandths throughout,
 * and the bright star catalog is loaded and rescaled once per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalviRen.Maths;
using TalviRen.Astro;
using TalviRen.Catalogs;
using SRSLib;

namespace TalviRen
{
    /// <summary>
    /// Generates a list of stars based on a field and set of camera/pixel parameters.
    /// </summary>
    public class FakeStarField
    {
        public string CatalogDir { get; set; }
        public int XPixels { get; set; }
        public int YPixels { get; set; }
        public double ArcsecPerPixel { get; set; }
        /// <summary>
        /// 1024 pixels at 1 arcsec per pixel gives about 17.07 arcmin.
        /// </summary>
        public double FovXArcmin { get { return XPixels * ArcsecPerPixel / 60.0; } }
        public double FovYArcmin { get { return YPixels * ArcsecPerPixel / 60.0; } }
        public double RotationDegs { get; set; }
        public int MagnitudeLimit { get; set; }

        public double CenterRaRadsJ2000 { get; set; }
        public double CenterDecRadsJ2000 { get; set; }
        public double Epoch { get; set; }

        private BrightStarCatalog _bsc = null; // lazy load only if needed

        public FakeStarField()
        {
            CatalogDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Kepler");
            XPixels = 1024;
            YPixels = 1024;
            ArcsecPerPixel = 1;
            RotationDegs = 0;
            MagnitudeLimit = 20;
            // Fractional year, e.g. day 183 gives the year plus 0.5; it is used for UCAC4
            // conversion and proper motion.
            Epoch = DateTime.UtcNow.Year + DateTime.UtcNow.DayOfYear / 366.0;
        }

        public List<FakeStar> Create(bool useUcac4)
        {
            // The UCAC4 directory is static, so it is set on every call to pick up changes to
            // CatalogDir.
            UCAC4.UCAC4Dir = CatalogDir;

            // Pixels per radian, e.g. 1 arcsec/pixel gives about 206265.
            var pixelsPerRad = 1.0 / MathUtil.ArcsecToRads(ArcsecPerPixel);

            var fakeStars = new List<FakeStar>();
            var projection = new Projection(false);
            // A screen scale of 1 around origin 0,0 makes J2000ToScreen return radians from the
            // field center, which the bounds check and pixel conversion below rely on.
            projection.SetScreen(0, 0, 1.0);
            projection.SetProjectionJ2000(CenterRaRadsJ2000, CenterDecRadsJ2000, MathUtil.DegsToRads(RotationDegs));

            var plateXRads = MathUtil.ArcminToRads(FovXArcmin);
            var plateYRads = MathUtil.ArcminToRads(FovYArcmin);

            // We want to include the whole image
            var plateRadiusArcRad = Math.Sqrt(plateXRads * plateXRads + plateYRads * plateYRads) / 2;

            // pre-multiply the magnitudes by 1000 for consistency with UCAC
            if (_bsc == null)
            {
                // The null check keeps the rescale from running on later Create calls, which would
                // multiply the cached magnitudes by another 1000.
                _bsc = new BrightStarCatalog();
                _bsc.Load(_bsc.DefaultFilePath);
                foreach (var cs in _bsc.Stars)
                {
                    cs.Mag *= 1000;
                }
            }

            // A copy, so the UCAC4 and planet entries added below do not pile up in the cached
            // catalog across calls.
            var stars = new List<CatalogStar>(_bsc.Stars);

            // Get Ucac4 stars
            var ucac4stars = new UCAC4.UC4Type[10000];
            // Fixed 10000-entry buffer; the library reports how many entries it filled through
            // numStars, with the buffer length passed as the limit.
            var numStars = 0;

            if (useUcac4)
            {
                // The magnitude limit is scaled by 1000 to match thousandths. When useUcac4 is
                // false numStars stays 0 and the loop below is skipped.
                UCAC4.MakeUC4Catalog(CenterRaRadsJ2000, CenterDecRadsJ2000, plateRadiusArcRad, MagnitudeLimit * 1000, ucac4stars, ref numStars, ucac4stars.Length);
            }

            // Convert to add to list of catalog stars
            for (var i = 0; i < numStars; i++)
            {
                var ucac4Star = ucac4stars[i];
                double ucac4StarRaRads = 0, ucac4StarDecRads = 0;
                UCAC4.UC4ToRad(ucac4Star, Epoch, ref ucac4StarRaRads, ref ucac4StarDecRads);
                var catalogStar = new CatalogStar();
                catalogStar.Ra2000 = Angle.FromRads(ucac4StarRaRads);
                catalogStar.Dec2000 = Angle.FromRads(ucac4StarDecRads);
                catalogStar.Mag = ucac4Star.Mag;
                catalogStar.HasProperMotion = false;
                stars.Add(catalogStar);
            }

            // Add solar system objects, brighter for a larger apparent diameter
            var planetParams = new Planets(MathUtil.DegsToRads(30.0), MathUtil.DegsToRads(-110.0), 0, "EMBEDDED_RESOURCE");
            planetParams.CalculateAllPositions(AstroTime.JulianDay());
            PlanetNames[] allPlanets = { PlanetNames.Mercury, PlanetNames.Venus, PlanetNames.Mars, PlanetNames.Jupiter, PlanetNames.Saturn, PlanetNames.Uranus, PlanetNames.Neptune, PlanetNames.Pluto, PlanetNames.Moon, PlanetNames.Sun };
            foreach (var thisPlanet in allPlanets)
            {
                var planetData = planetParams.All.Get(thisPlanet);
                var planetStar = new CatalogStar();
                planetStar.Ra2000 = Angle.FromRads(planetData.RA);
                planetStar.Dec2000 = Angle.FromRads(planetData.Dec);
                // Apparent diameter in arcsec: physical diameter over distance in kilometres,
                // times arcsec per radian, with Distance taken in AU.
                var planetArcsecs = 206265*(Planets.DiameterKm[thisPlanet])/(planetData.Distance*Conversion.KilometersPerAU);
                // A base of -10000 minus the diameter puts every body brighter than catalog stars;
                // a body spanning 1800 arcsec gets -11800.
                planetStar.Mag = -10000F - (float)planetArcsecs; // planets are very bright, with brighter for closer objects
                stars.Add(planetStar);
            }

            foreach (var star in stars)
            {
                var valid = false;
                // Proper motion is computed from each star's catalog position, so running Create
                // again gives the same place.
                star.ApplyProperMotion((float)Epoch);
                var screen = projection.J2000ToScreen(star.Ra2000.Rads, star.Dec2000.Rads, ref valid);
                // Points the projection cannot map are dropped.
                if (!valid)
                    continue;

                var screenX = screen.X;
                var screenY = screen.Y;

                // In radians from field center
                if (screenX < -plateXRads / 2 || screenX > plateXRads / 2
                    || screenY < -plateYRads / 2 || screenY > plateYRads / 2)
                    continue;

                var fakeStar = new FakeStar();

                // Convert from radians relative to the field center to pixel coordinates
                fakeStar.X = (screenX * pixelsPerRad) + (XPixels / 2);
                fakeStar.Y = (screenY * pixelsPerRad) + (YPixels / 2);
                fakeStar.Mag = star.Mag;
                fakeStars.Add(fakeStar);
            }
            return fakeStars;
        }
    }

    /// <summary>
    /// A star position in pixels from the frame corner, with magnitude in thousandths, as produced
    /// by Create.
    /// </summary>
    public class FakeStar
    {
        public double X;
        public double Y;
        public double Mag;
    }
}
