using System;

namespace TalviRen.Astro {
	public class AstroTime {
		/// <summary>
		/// Computes Julian Day for the specified parts of UTC time
		/// </summary>
		/// <param name="day">a decimal value representing day, hour, and other time</param>
		public static double JulianDay( double year, double month, double day ) {
			// http://aa.usno.navy.mil/faq/docs/JD_Formula.php
			// Formula is supposed to be good between Mar 1, 1900 and Feb 28, 2100

			if ( month == 1.0 || month == 2.0 ) {
				// January and February are counted as months 13 and 14 of the year before, so the
				// leap day falls at the end of the year.
				year--;
				month += 12.0;
			}

			int A = (int)( year / 100.0 );
			// B is the Gregorian correction; for 2000, A is 20 and B is -13.
			int B = 2 - A + ( A / 4 );
			// For 1 January 2000 at 12:00 UT (day 1.5) this gives 2451545.0.
			double JD = ( int )( 365.25 * ( year + 4716 ) ) + ( int )( 30.6001 * ( month + 1.0 ) ) + day + B - 1524.5;
			
			return JD;
		}

		/// <summary>
		/// Computes the Julian Day for a provided UTC time
		/// </summary>
		public static double JulianDay( double year, double month, double day, double hour, double minute, double second ) {
			double totalDay = day + hour / 24.0 + minute / 1440.0 + second / 86400.0;
			return JulianDay( year, month, totalDay );
		}

		public static double JulianDay( System.DateTime utcTime ) {
			return JulianDay(
				utcTime.Year,
				utcTime.Month,
				utcTime.Day,
				utcTime.Hour,
				utcTime.Minute,
				utcTime.Second + utcTime.Millisecond / 1000.0
			);
		}

		/// <summary>
		/// Calculates the JD for right now
		/// </summary>
		public static double JulianDay() {
			return JulianDay( System.DateTime.UtcNow );
		}

		/// <summary>
		/// Returns the Greenwich Mean Sidereal Time (in radians)
		/// for the Julian date, 0 radians being equivalent to 24 hours
		/// </summary>
		/// <param name="jd"></param>
		/// <returns></returns>
		public static Angle Gmst( double jd ) {
			// T is Julian centuries since J2000.0, and it is used only for the small quadratic and
			// cubic terms.
			double T = ( jd - 2451545.0 ) / 36525.0;
			double T2 = T * T;
			double T3 = T2 * T;

			// The linear term is in degrees per day, so the total grows into the millions of
			// degrees and must be reduced to a range afterwards.
			double gmst = 280.46061837 + 360.98564736629 * ( jd - 2451545.0 ) + 0.000387933 * T2 -
				T3 / 38710000.0;

			return Angle.FromDegs( gmst ).RerangeDegs( 0, 360 );
		}

		/// <summary>
		/// Returns the local sidereal time at the specified longitude,
		/// in radians.
		/// </summary>
		/// <param name="jd"></param>
		/// <param name="longitude"></param>
		/// <returns></returns>
		public static Angle Lmst( double jd, Angle longitude ) {

			// get Greenwich sidereal time, make sure it's from 0 to 360 degs
			Angle gmst = Gmst( jd );

			// Then add the local longitude at the observer's coordinates
			Angle lmst = gmst + longitude;

			// Put into the range (0,24) hours
			return lmst.RerangeHours( 0, 24 );
		}
	}
}
