using System;
using TalviRen.Astro;

namespace TalviRen.Catalogs {
	/// <summary>
	/// One catalog star: J2000 position, magnitude and proper motion.
	/// </summary>
	public class CatalogStar {
		private Angle _ra2000Catalog;
		private Angle _dec2000Catalog;
		private Angle _ra2000;
		private Angle _dec2000;

		/// <summary>
		/// Setting the position also makes it the catalog position that proper motion starts from.
		/// </summary>
		public Angle Ra2000 {
			get { return _ra2000; }
			set { _ra2000 = _ra2000Catalog = value; }
		}

		public Angle Dec2000 {
			get { return _dec2000; }
			set { _dec2000 = _dec2000Catalog = value; }
		}

		public float Mag { get; set; }

		public bool HasProperMotion { get; set; }

		/// <summary>
		/// Proper motion in RA times cos(Dec), milliarcseconds per year.
		/// </summary>
		public double PmRaMasPerYear { get; set; }

		public double PmDecMasPerYear { get; set; }

		/// <summary>
		/// Moves Ra2000/Dec2000 to where proper motion carries the catalog position by the epoch
		/// year; calling it again starts from the catalog position, not from the last result.
		/// </summary>
		public void ApplyProperMotion(float epoch) {
			if (!HasProperMotion) {
				return;
			}
			double years = epoch - 2000.0;
			double decRads = _dec2000Catalog.Rads + TalviRen.Maths.MathUtil.ArcsecToRads(PmDecMasPerYear / 1000.0 * years);
			double raRads = _ra2000Catalog.Rads + TalviRen.Maths.MathUtil.ArcsecToRads(PmRaMasPerYear / 1000.0 * years) / Math.Cos(_dec2000Catalog.Rads);
			_ra2000 = Angle.FromRads(raRads).RerangeDegs(0, 360);
			_dec2000 = Angle.FromRads(decRads);
		}
	}
}
