using System;

namespace TalviRen.Astro {
	/// <summary>
	/// An object's position in topocentric altitude/azimuth coordinates
	/// </summary>
	public class AltAz {

		public AltAz() : this( Angle.FromRads( 0.0 ), Angle.FromRads( 0.0 ) ) { }

		public AltAz( Angle alt, Angle az ) {
			Alt = alt;
			Az = az;
		}

		public static AltAz FromDegs( double altDegs, double azDegs ) {
			return new AltAz( Angle.FromDegs( altDegs ), Angle.FromDegs( azDegs ) );
		}

		/// <summary>
		/// Altitude above the (local, visual) horizon
		/// </summary>
		public Angle Alt { get; set; }

		/// <summary>
		/// Azimuth
		/// </summary>
		public Angle Az { get; set; }

		/// <summary>
		/// True when the object is not visually detectable via topocentric geometry
		/// </summary>
		public bool IsBelowHorizon {
			get {
				return Alt < Angle.FromRads( 0.0 );
			}
		}

		/// <summary>
		/// Converts alt-az to HA/dec
		/// </summary>
		/// <param name="latitude"></param>
		public HaDec ToHaDec( Angle latitude ) {

			// South azimuth
			Angle SAzimuth = Az + Angle.FromDegs( 180 );

			// Normalize to from 0 to 360 degrees
			Angle Az_norm= SAzimuth.RerangeDegs( 0, 360 );

			var ret = new HaDec();

			// Compute the hour angle
			ret.Ha = Angle.Atan2( Angle.Sin( Az_norm ), Angle.Cos( Az_norm ) * Angle.Sin( latitude ) + ( Angle.Tan( Alt ) * Angle.Cos( latitude ) ) );

			// Compute the declination
			ret.Dec = Angle.Asin( Angle.Sin( latitude ) * Angle.Sin( Alt ) - Angle.Cos( latitude ) * Angle.Cos( Alt ) * Angle.Cos( Az_norm ) );

			return ret;
		}

		/// <summary>
		/// Converts alt-az to HA/dec
		/// </summary>
		/// <param name="site"></param>
		public HaDec ToHaDec( LatLon site ) {
			return ToHaDec( site.Latitude );
		}

		/// <summary>
		/// Converts alt-az to Ra/Dec sys
		/// </summary>
		/// <returns></returns>
		public RaDec ToRaDec( LatLon site, double jd ) {
			var haDec = ToHaDec( site.Latitude );
			return haDec.ToRaDec( site, jd );
		}

		/// <summary>
		/// Angle between two alt/azimuths
		/// </summary>
		/// <param name="other">the object to measure distance to</param>
		/// <returns>The angle between two points on the sky</returns>
		public Angle DistanceTo( AltAz other ) {
			/*
			Based on TPoint's formulation (http://www.tpointsw.demon.co.uk/distang.htm):
				sin^2(C/2) = sin^2((altb - alta)/2) + (cos(alta) * cos(altb) * sin^2((azb - aza)/2))

			Where C is the subtended angle, "a" represents each point, and azimuth and alt are the two values

			We can solve this for C
			 */

			Angle altDiff = (other.Alt - Alt);
			Angle azDiff = (other.Az - Az);

			// The square root argument can go just above 1 through rounding for nearly opposite
			// points, so it is clamped at 1 to keep Asin from returning NaN.
			return 2.0 * Angle.Asin(Math.Min(1.0, Math.Sqrt(Math.Pow(Angle.Sin(altDiff / 2.0), 2.0) + Angle.Cos(Alt) * Angle.Cos(other.Alt) * Math.Pow(Angle.Sin(azDiff / 2.0), 2.0))));
		}
	}
}
