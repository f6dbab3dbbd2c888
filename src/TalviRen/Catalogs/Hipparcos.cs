using System.Collections.Generic;

namespace TalviRen.Catalogs {
	/// <summary>
	/// Reader/parser for the Hipparcos catalog
	/// </summary>
	public class Hipparcos {

		/// <summary>
		/// Stars in the catalog
		/// </summary>
		public List<CatalogStar> Stars { get; private set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public Hipparcos() {
			// The list starts empty; nothing in this class fills it, so callers see zero stars
			// until something adds them.
			this.Stars = new List<CatalogStar>();
		}

		/// <summary>
		/// Default file path to the catalog itself
		/// </summary>
		public string DefaultFilePath {
			get {
				return PathUtil.CombinePaths(Paths.ZenbeTroHomeDir, "Catalogs", "hipparcos");
			}
		}
	}
}
