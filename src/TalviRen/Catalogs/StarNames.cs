/*
 * Holds a fixed table of well-known named stars, each with J2000 right ascension and declination,
 * visual magnitude and HR number, plus a dictionary from HR number to star. Until Load runs, Stars
 * is an empty array and the dictionary is empty, so callers must call Load before any lookup. Load
 * builds the array once and then indexes every entry by its HR number. NamedStar takes its
 * coordinates in degrees but stores them in radians, so everything read back from Stars or the
 * dictionary is in radians.
 */
using System;
using System.Collections.Generic;

namespace TalviRen.Catalogs {

	/// <summary>
	/// "Famous" named stars
	/// </summary>
	public class StarNames {

		/// <summary>
		/// Fills Stars and HrDesignationToStar on the first call. Any later call sees a non-empty
		/// Stars array and returns without doing anything, so the table is built at most once while
		/// Stars keeps its contents.
		/// </summary>
		public static void Load() {
			// The Stars field starts as an empty array, not null, so the Length test is what lets
			// the first call through. The null test covers code that has set the public field to
			// null, in which case the table is rebuilt and the dictionary is filled again.
			if (Stars == null || Stars.Length == 0) {
				#region Stars
				// Each entry holds the name, RA in degrees, Dec in degrees, magnitude and HR
				// number, in that order. Entries are listed by increasing RA, but nothing here
				// relies on that order. HR numbers are not in order: Polaris (424) comes after
				// Mira (681). As an example, Vega's RA of 279.234735 degrees is stored as about
				// 4.8736 radians.
				Stars = new NamedStar[]{
				// Name - RA2000(degs) - Dec2000(degs) - Mag - HR Index
				new NamedStar("Alpheratz", 2.096916,29.090431, 2.07, 15),
				new NamedStar("Caph", 2.294522, 59.149781, 2.28, 21),
				new NamedStar("Algenib", 3.308963, 15.183594, 2.83, 39),
				new NamedStar("Ankaa", 6.570939, -42.306084, 2.4, 99),
				new NamedStar("Mirach", 17.433013,35.620557, 2.07, 337),
				new NamedStar("Titawin", 24.199342, 41.405457, 4.09, 458),
				new NamedStar("Achernar", 24.428523,-57.236753, 0.45, 472),
				new NamedStar("Sheratan", 28.660046, 20.808031, 2.64, 553),
				new NamedStar("Almach",  30.974804,42.329725, 2.1, 603),
				new NamedStar("Hamal", 31.793357,23.462418, 2.01, 617),
				new NamedStar("Mira", 34.836617,-2.97764, 6.47, 681),
				new NamedStar("Polaris", 37.954561, 89.264109, 1.97, 424),
				new NamedStar("Acamar", 44.565311, -40.304672, 2.88, 897),
				new NamedStar("Menkar", 45.569885, 4.089737, 2.54, 911),
				new NamedStar("Algol", 47.042215, 40.955648, 2.09, 936),
				new NamedStar("Mirfak", 51.080709, 49.861179, 1.79, 1017),
				new NamedStar("Ran", 53.232687, -9.458259, 3.73, 1084),
				new NamedStar("Maia", 56.456695, 24.367751, 3.87, 1149),
				new NamedStar("Merope", 56.581552, 23.948348, 4.14, 1156),
				new NamedStar("Alcyone", 56.871152, 24.105136, 2.85, 1165),
				new NamedStar("Pleione", 57.296738, 24.13671, 5.05, 1180),
				new NamedStar("Zaurak", 59.50736, -13.508516, 2.97, 1231),
				new NamedStar("Ain", 67.154163, 19.180435, 3.53, 1409),
				new NamedStar("Aldebaran", 68.980163, 16.509302, 0.87, 1457), new NamedStar("Cursa", 76.96244, -5.086446, 2.78, 1666),
				new NamedStar("Rigel", 78.634467, -8.201638, 0.18, 1713), new NamedStar("Capella", 79.172328, 45.997991, 0.08, 1708),
				new NamedStar("Bellatrix", 81.282764, 6.349703, 1.64, 1790),
				new NamedStar("Elnath", 81.572971, 28.607452, 1.65, 1791), new NamedStar("Nihal", 82.061346, -20.759441, 2.81, 1829),
				new NamedStar("Mintaka", 83.001667, -0.299095, 2.25, 1852),  new NamedStar("Arneb", 83.182567, -17.822289, 2.58, 1865),
				new NamedStar("Meissa", 83.784486, 9.934156, 3.39, 1879), new NamedStar("Alnilam", 84.053389, -1.201919, 1.69, 1903),
				new NamedStar("Phact", 84.912254, -34.07411, 2.65, 1956), new NamedStar("Alnitak", 85.189694, -1.942574, 1.74, 1948),
				new NamedStar("Saiph", 86.93912, -9.669605, 2.07, 2004), new NamedStar("Wazn", 87.739968, -35.76831, 3.12, 2040),
				new NamedStar("Betelgeuse", 88.792939, 7.407064, 0.45, 2061), new NamedStar("Menkalinan", 89.882179, 44.947433, 1.9, 2088),
				new NamedStar("Propus", 93.719405, 22.506794, 3.31, 2216), new NamedStar("Furud", 95.0783, -30.063367, 3.02, 2282),
				new NamedStar("Mirzam", 95.674939, -17.955919, 1.98, 2294), new NamedStar("Canopus", 95.987958, -52.695661, -0.62, 2326),
				new NamedStar("Alhena", 99.42796, 16.39928, 1.93, 2421), new NamedStar("Mebsuta", 100.983026, 25.131127, 3.06, 2473),
				new NamedStar("Sirius", 101.287155, -16.716116, -1.44, 2491), new NamedStar("Wezen", 107.09785, -26.3932, 1.83, 2693),
				new NamedStar("Aludra", 111.02376, -29.303106, 2.45, 2827), new NamedStar("Gomeisa", 111.787674, 8.289316, 2.89, 2845),
				new NamedStar("Castor", 113.649428, 31.888276, 1.98, 2891), new NamedStar("Procyon", 114.825493, 5.224993, 0.4, 2943),
				new NamedStar("Pollux", 116.328958, 28.026199, 1.16, 2990), new NamedStar("Avior", 125.62848, -59.509484, 1.86, 3307),
				new NamedStar("Muscida", 127.566128, 60.71817, 3.35, 3323), new NamedStar("Copernicus", 133.149212, 28.33082, 5.95, 3522),
				new NamedStar("Acubens", 134.62174, 11.857687, 4.26, 3572), new NamedStar("Talitha", 134.80189, 48.041826, 3.12, 3569),
				new NamedStar("Miaplacidus", 138.299906, -69.717208, 1.67, 3685), new NamedStar("Aspidiske", 139.272529, -59.275232, 2.21, 3699),
				new NamedStar("Alphard", 141.896847, -8.658602, 1.99, 3748), new NamedStar("Intercrus", 142.166618, 45.601482, 5.41, 3743),
				new NamedStar("Regulus", 152.092962, 11.967209, 1.36, 3982), new NamedStar("Adhafera", 154.172567, 23.417312, 3.43, 4031),
				new NamedStar("Tania Borealis", 154.274095, 42.914356, 3.45, 4033),
				new NamedStar("Algieba", 154.993144, 19.841489, 2.61, 4057), new NamedStar("Tania Australis", 155.58225, 41.499519, 3.06, 4069),
				new NamedStar("Chalawan", 164.866553, 40.430256, 5.03, 4277),
				new NamedStar("Merak", 165.460319, 56.382426, 2.34, 4295), new NamedStar("Dubhe", 165.931965, 61.751035, 1.81, 4301),
				new NamedStar("Zosma", 168.527089, 20.523718, 2.56, 4357), new NamedStar("Chertan", 168.560019, 15.429571, 3.33, 4359),
				new NamedStar("Alula Australis", 169.545423, 31.529161, 4.41, 4375), new NamedStar("Alula Borealis", 169.619737, 33.094305, 3.49, 4377), new NamedStar("Denebola", 177.26491, 14.572058, 2.14, 4534), new NamedStar("Phecda", 178.457679, 53.694758, 2.41, 4554),
				new NamedStar("Tonatiuh", 181.312995, 76.905735, 5.8, 4609), new NamedStar("Megrez", 183.856503, 57.032615, 3.32, 4660),
				new NamedStar("Acrux", 186.649563, -63.099093, 1.33, 4730), new NamedStar("Algorab", 187.466063, -16.515431, 2.94, 4757),
				new NamedStar("Gacrux", 187.791498, -57.113213, 1.59, 4763),
				new NamedStar("Chara", 188.435603, 41.357479, 4.24, 4785), new NamedStar("Porrima", 190.415181, -1.449373, 2.74, 4825),
				new NamedStar("Mimosa", 191.930263, -59.688764, 1.25, 4853), new NamedStar("Alioth", 193.50729, 55.959823, 1.76, 4905),
				new NamedStar("Cor Caroli", 194.006943, 38.318376, 2.89, 4915), new NamedStar("Vindemiatrix", 195.544157, 10.959149, 2.85, 4932),
				new NamedStar("Mizar", 200.981429, 54.925362, 2.23, 5054), new NamedStar("Spica", 201.298247, -11.161319, 0.98, 5056),
				new NamedStar("Alcor", 201.306403, 54.987954, 3.99, 5062), new NamedStar("Alkaid", 206.885157, 49.313267, 1.85, 5191),
				new NamedStar("Thuban", 211.097291, 64.375851, 3.67, 5291), new NamedStar("Arcturus", 213.9153, 19.182409, -0.05, 5340),
				new NamedStar("Kochab", 222.676357, 74.155504, 2.07, 5563), new NamedStar("Edasich", 231.232396, 58.966063, 3.29, 5744),
				new NamedStar("Alphecca", 233.67195, 26.714693, 2.22, 5793), new NamedStar("Antares", 247.351915, -26.432003, 1.06, 6134),
				new NamedStar("Atria", 252.166229, -69.027712, 1.91, 6217), new NamedStar("Rasalgethi", 258.66191, 14.390333, 3.37, 6406),
				new NamedStar("Shaula", 263.402167, -37.103824, 1.62, 6527), new NamedStar("Rasalhague", 263.733627, 12.560035, 2.08, 6556),
				new NamedStar("Cervantes", 266.036255, -51.834051, 5.15, 6585),
				new NamedStar("Kaus Media", 275.248508, -29.828104, 2.72, 6859), new NamedStar("Kaus Australis", 276.042993, -34.384616, 1.79, 6879),
				new NamedStar("Fafnir", 276.496406, 65.56348, 4.82, 6945),
				new NamedStar("Kaus Borealis", 276.992668, -25.421701, 2.82, 6913), new NamedStar("Vega", 279.234735, 38.783689, 0.03, 7001),
				new NamedStar("Rukbat", 290.97157, -40.61594, 3.96, 7348),
				new NamedStar("Albireo", 292.680351, 27.959692, 3.05, 7417), new NamedStar("Altair", 297.695827, 8.868321, 0.76, 7557),
				new NamedStar("Libertas", 298.562008, 8.461453, 4.71, 7595),
				new NamedStar("Peacock", 306.411904, -56.73509, 1.94, 7790), new NamedStar("Deneb", 310.35798, 45.280339, 1.25, 7924),
				new NamedStar("Musica", 314.608058, 10.839286, 5.48, 8030), new NamedStar("Alderamin", 319.644885, 62.585574, 2.45, 8162),
				new NamedStar("Enif", 326.046484, 9.875009, 2.38, 8308),
				new NamedStar("Alnair", 332.05827, -46.960974, 1.73, 8425),
				new NamedStar("Helvetios", 344.366583, 20.768831, 5.49, 8729),
				new NamedStar("Fomalhaut", 344.412693, -29.622237, 1.17, 8728), new NamedStar("Scheat", 345.943572, 28.082785, 2.44, 8775),
				new NamedStar("Markab", 346.190223, 15.205267, 2.49, 8781),
				new NamedStar("Veritate", 352.822556, 39.236197, 5.22, 8930),
				new NamedStar("Errai", 354.836655, 77.632313, 3.21, 8974),
				};

				#endregion Stars

				// Initialize the dictionary
				foreach (var s in Stars) {
					// The indexer assigns rather than calling Add. If two entries shared an HR
					// number, the later one would replace the earlier one instead of throwing, and
					// the Stars array would still hold both. The dictionary is never cleared, so a
					// rebuild overwrites keys that are already present.
					HrDesignationToStar[s.HrDesignation] = s;
				}
			}
		}

		/// <summary>
		/// Named stars with J2000 coordinates
		/// </summary>
		public static NamedStar[] Stars = new NamedStar[] { };

		/// <summary>
		/// Dictionary mapping HR designation to the named star object 
		/// </summary>
		public static Dictionary<int, NamedStar> HrDesignationToStar = new Dictionary<int, NamedStar>();
	}

	/// <summary>
	/// Star with a name.  Use Load to load the dictionary mapping HR to stars
	/// </summary>
	public class NamedStar {
		/// <summary>
		/// Display name, which may have two words such as "Kaus Media"; it is not used as a lookup
		/// key.
		/// </summary>
		public string Name;
		/// <summary>
		/// J2000 right ascension in radians. The degree inputs lie between 0 and 360, so the stored
		/// values lie between 0 and 2π.
		/// </summary>
		public double Ra2000Rads;
		/// <summary>
		/// J2000 declination in radians. The degree inputs lie between -90 and +90, so Polaris at
		/// 89.264109 degrees is stored as about 1.558 radians.
		/// </summary>
		public double Dec2000Rads;
		/// <summary>
		/// Visual magnitude as given in degrees-free form: smaller means brighter, and the
		/// brightest stars are negative, for example Sirius at -1.44 and Canopus at -0.62.
		/// </summary>
		public double Magnitude;
		/// <summary>
		/// HR number. StarNames.Load uses it as the key of HrDesignationToStar.
		/// </summary>
		public int HrDesignation;

		/// <summary>
		/// Takes coordinates in degrees and keeps only their radian forms. The magnitude and HR
		/// number are stored unchanged.
		/// </summary>
		public NamedStar(string name, double ra2000Degs, double dec2000Degs, double mag, int hrDesignation) {
			Name = name;
			// Converted once here, so the trigonometry in the astro code can use the field
			// directly without converting on each call.
			Ra2000Rads = TalviRen.Maths.MathUtil.DegsToRads(ra2000Degs);
			Dec2000Rads = TalviRen.Maths.MathUtil.DegsToRads(dec2000Degs);
			Magnitude = mag;
			HrDesignation = hrDesignation;
		}
	}
}
