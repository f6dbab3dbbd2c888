namespace TalviRen.Astro {
	public class AstroUtil {

		/// <summary>
		/// Computes the hour angle at which the object of the specified dec. is at the specified altitude.  
		/// 
		/// This computation can fail for objects that never reach that specific alt/dec, for which
		/// we return -1 hour or 13 hours
		/// </summary>
		/// <param name="alt"></param>
		/// <param name="dec"></param>
		/// <returns></returns>
		public static Angle AltDecToHa( Angle alt, Angle dec, Angle latitude ) {
			// Dividing by Cos(latitude) or Cos(dec) fails at a pole, where the result becomes
			// infinite or NaN.
			double cosHa = ( Angle.Sin( alt ) - Angle.Sin( latitude ) * Angle.Sin( dec ) ) / ( Angle.Cos( latitude ) * Angle.Cos( dec ) );

			// Defend against numerical jitter - acos fails if we pass e.g. 1.003
			if ( cosHa >= 1.0 ) return Angle.FromHours( -1.0 );
			if ( cosHa <= -1.0 ) return Angle.FromHours( 13.0 );

			return Angle.Acos( cosHa );
		}
	}
}
