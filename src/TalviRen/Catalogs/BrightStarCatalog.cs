using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TalviRen.Astro;

namespace TalviRen.Catalogs {
	/// <summary>
	/// Reader for the bright star catalog, a text file of one star a line: J2000 RA and Dec in
	/// degrees, V magnitude, and where known the proper motion in RA*cos(Dec) and Dec (mas/yr).
	/// Text after '#' is a comment.
	/// </summary>
	public class BrightStarCatalog {

		/// <summary>
		/// Stars in the catalog
		/// </summary>
		public List<CatalogStar> Stars { get; private set; }

		public BrightStarCatalog() {
			this.Stars = new List<CatalogStar>();
		}

		/// <summary>
		/// The catalog ships beside the TalviRen assembly (where it was loaded from, even when the
		/// runtime runs a shadow copy).
		/// </summary>
		public string DefaultFilePath {
			get {
				var dir = Path.GetDirectoryName(new System.Uri(typeof(BrightStarCatalog).Assembly.CodeBase).LocalPath);
				return PathUtil.CombinePaths(dir, "Catalogs", "brightstars.txt");
			}
		}

		public void Load(string filePath) {
			Stars.Clear();
			foreach (var line in File.ReadAllLines(filePath)) {
				var text = line.Split('#')[0];
				var parts = text.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length < 3) {
					continue;
				}
				var star = new CatalogStar();
				star.Ra2000 = Angle.FromDegs(double.Parse(parts[0], CultureInfo.InvariantCulture));
				star.Dec2000 = Angle.FromDegs(double.Parse(parts[1], CultureInfo.InvariantCulture));
				star.Mag = float.Parse(parts[2], CultureInfo.InvariantCulture);
				if (parts.Length >= 5) {
					star.HasProperMotion = true;
					star.PmRaMasPerYear = double.Parse(parts[3], CultureInfo.InvariantCulture);
					star.PmDecMasPerYear = double.Parse(parts[4], CultureInfo.InvariantCulture);
				}
				Stars.Add(star);
			}
		}
	}
}
