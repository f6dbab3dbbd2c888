using TalviRen.Maths;

namespace TalviRen.Astro {

	/// <summary>
	/// Astronomy support
	/// </summary>
	public static class ACT {
		
		/// <summary>
		/// 3.1415 ...
		/// </summary>
		public const double pi = 3.141592653589793;

		// Trig Functions

		/// <summary>
		/// Sine
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static double Sin(double x) {
			return System.Math.Sin(x);
		}

		/// <summary>
		/// Cosine
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static double Cos(double x) {
			return System.Math.Cos(x);
		}

		/// <summary>
		/// Tangent
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static double Tan(double x) {
			return System.Math.Tan(x);
		}

		/// <summary>
		/// Four quadrant inverse tangent
		/// </summary>
		/// <param name="y"></param>
		/// <param name="x"></param>
		/// <returns></returns>
		public static double Atan2(double y, double x) {
			return System.Math.Atan2(y, x);
		}

		/// <summary>
		/// Square root
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static double Sqr(double x) {
			return (System.Math.Sqrt( x ));
		}

		/// <summary>
		/// Convert coordinates from J2000 epoch up into to a more modern epoch
		/// </summary>
		public static void FromJ2000ToJD( double ToJD, double RARadJ2000, double DecRadJ2000, out double RARadApp, out double DecRadApp ) {
			double RATemp, DecTemp;

			// The source epoch is fixed at J2000.0, which JulianDay(2000.0) turns into JD
			// 2451545.0.
			Precess( JulianDay( 2000.0 ), ToJD, RARadJ2000, DecRadJ2000, out RATemp, out DecTemp );
			// Precession runs first and then nutation and aberration for the same date; the
			// reverse path in FromJDToJ2000 undoes them in the opposite order.
			MeanToApparent( ToJD, RATemp, DecTemp, out RARadApp, out DecRadApp );
		}

		/// <summary>
		/// Convert coordinates from a modern epoch down to J2000
		/// </summary>
		public static void FromJDToJ2000( double FromJD, double RARadApp, double DecRadApp, out double RARadJ2000, out double DecRadJ2000 ) {
			double RATemp, DecTemp;

			// The apparent offsets are taken away first, at the date of the place, and only then
			// is the mean place precessed back to J2000.
			ApparentToMean( FromJD, RARadApp, DecRadApp, out RATemp, out DecTemp );
			Precess( FromJD, JulianDay( 2000.0 ), RATemp, DecTemp, out RARadJ2000, out DecRadJ2000 );
		}

		/// <summary>
		/// Convert mean to epoch-of-date
		/// </summary>
		public static void MeanToApparent( double JD, double RARadMean, double DecRadMean, out double RARadApp, out double DecRadApp ) {
			#region Compute nutation
			// Compute nutation, adapted from Stephenson's "Apparent Places of Fundamental Stars" chapter, pages 452-453
			// This uses a truncated series with coefficients from Jean Meeus. Appears accurate to a few hundredths of an arcsec.

			double T = ( JD - 2415020.0 ) / 36525.0;

			// Compute the mean longitude of the Sun, including the aberration of light
			double L = 279.6967 + 36000.7689 * T;
			L *= ( System.Math.PI / 180.0 );

			// Compute the Sun's mean anomaly
			double M = 358.47583 + ( ( 35999.04975 ) * T );
			M *= ( System.Math.PI / 180.0 );

			// Compute the correction
			double Lo = ( 1.91946 - 0.004789 * T ) * Sin( M ) + 0.0201 * Sin( 2 * M );
			Lo *= ( System.Math.PI / 180.0 );

			// The Sun's true longitude
			double @true = L + Lo;

			// Compute the longitude of the moon's ascending node
			double N = 259.1833 - 1934.142 * T;
			N *= ( System.Math.PI / 180.0 );

			// Now the nutation in longitude and obliquity
			double deltaLongArcsecs = -17.2327 * Sin( N ) - ( 1.2729 * Sin( 2.0 * L ) );
			double deltaObliqArcsecs = 9.21 * Cos( N ) + ( 0.5522 * Cos( 2.0 * L ) );

			// the mean obliquity
			double epsilon = 23.452294 - 0.0130125 * T;
			epsilon *= ( System.Math.PI / 180.0 );

			double RARad = RARadMean;
			double DecRad = DecRadMean;

			// Nutation
			double deltaRA1 = ( Cos( epsilon ) + Sin( epsilon ) * Sin( RARad ) * Tan( DecRad ) ) * ( deltaLongArcsecs ); // arcsec
			double deltaRA2 = -( Cos( RARad ) * Tan( DecRad ) * ( deltaObliqArcsecs ) );	// arcsec

			double deltaDec1 = ( Sin( epsilon ) * Cos( RARad ) * ( deltaLongArcsecs ) );	// arcsec
			double deltaDec2 = ( Sin( RARad ) * ( deltaObliqArcsecs ) );	// arcsec

			// Annual aberration
			double deltaRA3 = -20.49 * ( Cos( RARad ) * Cos( @true ) * Cos( epsilon ) + Sin( RARad ) * Sin( @true ) ) / Cos( DecRad );	// arcsec
			double deltaDec3 = -20.49 * ( Cos( @true ) * Cos( epsilon ) * ( Tan( epsilon ) * Cos( DecRad ) - Sin( RARad ) * Sin( DecRad ) ) + Cos( RARad ) * Sin( DecRad ) * Sin( @true ) );	// arcsec

			// Combine the offsets
			double deltaRA = ( deltaRA1 + deltaRA2 + deltaRA3 ) / 3600.0 * ( System.Math.PI / 180.0 );
			double deltaDec = ( deltaDec1 + deltaDec2 + deltaDec3 ) / 3600.0 * ( System.Math.PI / 180.0 );
			#endregion

			// The RA that comes out is not wrapped, so it can end up just below 0 or just above
			// 2π.
			RARadApp = RARad + deltaRA;
			DecRadApp = DecRad + deltaDec;
		}

		/// <summary>
		/// Convert apparent place at specified JD into mean
		/// </summary>
		public static void ApparentToMean( double JD, double RARadApp, double DecRadApp, out double RARadMean, out double DecRadMean ) {
			#region Compute nutation
			// Compute nutation, adapted from Stephenson's "Apparent Places of Fundamental Stars" chapter, pages 452-453
			// This uses a truncated series with coefficients from Jean Meeus. Appears accurate to a few hundredths of an arcsec.

			double T = ( JD - 2415020.0 ) / 36525.0;

			// Compute the mean longitude of the Sun, including the aberration of light
			double L = 279.6967 + 36000.7689 * T;
			L *= ( System.Math.PI / 180.0 );

			// Compute the Sun's mean anomaly
			double M = 358.47583 + ( ( 35999.04975 ) * T );
			M *= ( System.Math.PI / 180.0 );

			// Compute the correction
			double Lo = ( 1.91946 - 0.004789 * T ) * Sin( M ) + 0.0201 * Sin( 2 * M );
			Lo *= ( System.Math.PI / 180.0 );

			// The Sun's true longitude
			double @true = L + Lo;

			// Compute the longitude of the moon's ascending node
			double N = 259.1833 - 1934.142 * T;
			N *= ( System.Math.PI / 180.0 );

			// Now compute the nutation in longitude and obliquity
			double deltaLongArcsecs = -17.2327 * Sin( N ) - ( 1.2729 * Sin( 2.0 * L ) );
			double deltaObliqArcsecs = 9.21 * Cos( N ) + ( 0.5522 * Cos( 2.0 * L ) );

			// the mean obliquity
			double epsilon = 23.452294 - 0.0130125 * T;
			epsilon *= ( System.Math.PI / 180.0 );

			// these are our coordinates
			double RARad = RARadApp;
			double DecRad = DecRadApp;

			// Nutation
			double deltaRA1 = ( Cos( epsilon ) + Sin( epsilon ) * Sin( RARad ) * Tan( DecRad ) ) * ( deltaLongArcsecs ); // arcsec
			double deltaRA2 = -( Cos( RARad ) * Tan( DecRad ) * ( deltaObliqArcsecs ) );	// arcsec

			double deltaDec1 = ( Sin( epsilon ) * Cos( RARad ) * ( deltaLongArcsecs ) );	// arcsec
			double deltaDec2 = ( Sin( RARad ) * ( deltaObliqArcsecs ) );	// arcsec

			// Annual aberration
			double deltaRA3 = -20.49 * ( Cos( RARad ) * Cos( @true ) * Cos( epsilon ) + Sin( RARad ) * Sin( @true ) ) / Cos( DecRad );	// arcsec
			double deltaDec3 = -20.49 * ( Cos( @true ) * Cos( epsilon ) * ( Tan( epsilon ) * Cos( DecRad ) - Sin( RARad ) * Sin( DecRad ) ) + Cos( RARad ) * Sin( DecRad ) * Sin( @true ) );	// arcsec

			// Add up terms
			double deltaRA = ( deltaRA1 + deltaRA2 + deltaRA3 ) / 3600.0 * ( System.Math.PI / 180.0 );
			double deltaDec = ( deltaDec1 + deltaDec2 + deltaDec3 ) / 3600.0 * ( System.Math.PI / 180.0 );
			#endregion

			// The offsets are subtracted here where MeanToApparent adds them.
			RARadMean = RARadApp - deltaRA;
			DecRadMean = DecRadApp - deltaDec;
		}

		/// <summary>
		/// Julian epoch counts years of 365.25 days from J2000.0, which is JD 2451545.0; for
		/// example JD 2451910.25 gives 2001.0.
		/// </summary>
		public static double JulianEpoch( double JD ) {
			return 2000.0 + ( JD - 2451545.0 ) / 365.25;
		}

		public static double JulianDay( double JulianEpoch ) {
			return ( JulianEpoch - 2000.0 ) * 365.25 + 2451545.0;
		}

		/// <summary>
		/// Precess arbitrary coordinates from one epoch to another
		/// </summary>
		public static void Precess( 
			double JD0, // epoch of origin
			double JD1, // epoch of destination
			double RARad0, double DecRad0, 
			out double RARad1, 
			out double DecRad1 ) {
	
			double T0 = JulianEpoch( JD0 );	// convert JD's to Julian epoch
			double T1 = JulianEpoch( JD1 );


			// Compute the standard stuff used by Meeus
			double T = ( T0 - 2000.0 ) / 100.0;
			// T is the origin epoch and t the span, both in Julian centuries, which the angle
			// polynomials below expect.
			double t = ( T1 - T0 ) / 100.0;
			double zetaA = 2306.2181 + 1.39656 * T - .000139 * T * T;
			double thetaA = 2004.3109 - .85330 * T - .000217 * T * T;

			// Precession angles in arcseconds
			double zeta = zetaA * t + ( .30188 - .000345 * T ) * t * t;
			double z = zetaA * t + ( 1.09468 + .000066 * T ) * t * t;
			double theta = thetaA * t + ( -.42665 - .000217 * T ) * t * t;

			// Convert all angles to radians
			double arcsecs_to_rads = 4.848136811095360E-06;
			zeta *= arcsecs_to_rads;
			z *= arcsecs_to_rads;
			theta *= arcsecs_to_rads;

			// Compute the rotation matrix
			double dCos1 = System.Math.Cos(zeta);
			double dSin1 = System.Math.Sin(zeta);
			double dCos2 = System.Math.Cos(z);
			double dSin2 = System.Math.Sin(z);
			double dCos3 = System.Math.Cos(theta);
			double dSin3 = System.Math.Sin(theta);

			// Rotation matrix elements
			double dR11A = dCos1 * dCos3 * dCos2 - dSin1 * dSin2;
			double dR12A = -dSin1 * dCos3 * dCos2 - dCos1 * dSin2;
			double dR13A = -dSin3 * dCos2;
			double dR21A = dCos1 * dCos3 * dSin2 + dSin1 * dCos2;
			double dR22A = -dSin1 * dCos3 * dSin2 + dCos1 * dCos2;
			double dR23A = -dSin3 * dSin2;
			double dR31A = dCos1 * dSin3;
			double dR32A = -dSin1 * dSin3;
			double dR33A = dCos3;

			// Precession is done by rotating a unit vector, which avoids the singularities of
			// working on the angles directly.
			double dX = System.Math.Cos( RARad0 ) * System.Math.Cos( DecRad0 );
			double dY = System.Math.Sin( RARad0 ) * System.Math.Cos( DecRad0 );
			double dZ = System.Math.Sin( DecRad0 );

			// Perform the precession
			double dX1 = dR11A * dX + dR12A * dY + dR13A * dZ;
			double dY1 = dR21A * dX + dR22A * dY + dR23A * dZ;
			double dZ1 = dR31A * dX + dR32A * dY + dR33A * dZ;

			// Convert coordinates back to RA/Dec
			double dR = System.Math.Sqrt( dX1 * dX1 + dY1 * dY1 );
			// Atan2 with the non-negative horizontal length keeps Dec within ±π/2.
			DecRad1 = System.Math.Atan2( dZ1, dR );
			RARad1 = System.Math.Atan2( dY1, dX1 );
			// Atan2 gives results in (-π, π], so RA is moved into [0, 2π).
			if ( RARad1 < 0 ) RARad1 += 2 * ACT.pi;
			if ( RARad1 >= 2 * ACT.pi ) RARad1 -= 2 * ACT.pi;
		}
	}
}
