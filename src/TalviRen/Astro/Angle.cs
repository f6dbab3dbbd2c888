using System;

namespace TalviRen.Astro {
	/// <summary>
	/// Angle that internally stores values in radians 
	/// </summary>
	public struct Angle {
		/// <summary>
		/// The value is always stored in radians; degrees and hours are converted on every read and
		/// write.
		/// </summary>
		private double _radians;

		/// <summary>
		/// This is a mutable static field, so code that writes to it changes Zero for every caller.
		/// </summary>
		public static Angle Zero = new Angle(0.0);

		private Angle(double radians) {
			_radians = radians;
		}

		/// <summary>
		/// Creates an angle from a value in radians
		/// </summary>
		/// <param name="radians"></param>
		/// <returns></returns>
		public static Angle FromRads(double radians) {
			return new Angle(radians);
		}

		public static Angle FromDegs(double degrees) {
			return new Angle(degrees * Math.PI / 180.0);
		}

		public static Angle FromHours(double hours) {
			return Angle.FromDegs(hours * 15.0);
		}

		public static Angle FromDms(int sign, double degs, double mins, double secs) {
			double a = degs + mins / 60.0 + secs / 3600.0;
			if (sign < 0) {
				a = -a;
			}

			return FromDegs(a);
		}

		/// <summary>
		/// Parses the specified string, which can consist of between one and three groups of numbers delimited by colons or spaces,
		/// and has an optional negative sign in front.  Therefore these forms are OK
		/// 11:12:13
		/// -11:12
		/// -12 13
		/// -12
		/// </summary>
		/// <param name="dms"></param>
		/// <returns></returns>
		public static Angle FromDms(string dms) {
			int sign;
			double degs;
			double mins;
			double secs;

			Angle.SplitSexagesimalString(dms, out sign, out degs, out mins, out secs);

			return Angle.FromDms(sign, degs, mins, secs);
		}

		/// <summary>
		/// Creates an angle from sign, hours, minutes and seconds
		/// </summary>
		/// <returns></returns>
		public static Angle FromHms(int sign, double hours, double mins, double secs) {
			double a = hours + mins / 60.0 + secs / 3600.0;
			if (sign < 0) {
				a = -a;
			}

			return FromHours(a);
		}

		/// <summary>
		/// Parses the specified string, which can consist of between one and three groups of numbers delimited by colons or spaces,
		/// and has an optional negative sign in front.  Therefore these forms are OK
		/// 11:12:13
		/// -11:12
		/// -12 13
		/// -12
		/// </summary>
		/// <param name="hms"></param>
		/// <returns></returns>
		public static Angle FromHms(string hms) {
			int sign;
			double hours;
			double mins;
			double secs;

			Angle.SplitSexagesimalString(hms, out sign, out hours, out mins, out secs);

			return Angle.FromHms(sign, hours, mins, secs);
		}

		public double Rads {
			get {
				return this._radians;
			}
			set {
				this._radians = value;
			}
		}

		public double Degs {
			get {
				return this._radians * 180.0 / Math.PI;
			}
			set {
				this._radians = value * Math.PI / 180.0;
			}
		}

		public double Hours {
			get {
				return this.Degs / 15.0;
			}
			set {
				this.Degs = value * 15.0;
			}
		}

		public double TotalArcsec {
			get {
				return this.Degs * 3600.0;
			}
		}

		public override string ToString() {
			return String.Format("{0} degs", Degs);
		}

		/// <summary>
		/// Reranges this angle into the range specified by min/max and returns the result.
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public Angle Rerange( Angle min, Angle max ) {
			double rng = max._radians - min._radians;
			// % in C# keeps the sign of the left operand, so adding rng and taking % again puts
			// negative inputs into [min, max); for example -30 degrees ranged to 0–360 gives 330.
			this._radians = ( rng + ( this._radians - min._radians ) % rng ) % rng + min._radians;
			// Because the struct is changed in place, calling this on a copy leaves the original
			// untouched; only the returned value is certain.
			return this;
		}

		/// <summary>
		/// Reranges this angle using bounds given in degrees
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public Angle RerangeDegs( double min, double max ) {
			return Rerange( Angle.FromDegs( min ), Angle.FromDegs( max ) );
		}

		/// <summary>
		/// Reranges this angle using bounds given in hours
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public Angle RerangeHours( double min, double max ) {
			return Rerange( Angle.FromHours( min ), Angle.FromHours( max ) );
		}

		/// <summary>
		/// Splits this angle into components.  Note that the absolute value of the angle is used, so the
		/// sign output parameter gives you the sign.
		/// </summary>
		/// <param name="sign"></param>
		/// <param name="degs"></param>
		/// <param name="mins"></param>
		/// <param name="secs"></param>
		public void ToDms( out int sign, out int degs, out int mins, out double secs ) {
			SplitSexagesimal( this.Degs, out sign, out degs, out mins, out secs );
		}

		/// <summary>
		/// Convenient wrapper around ToDms(sign,...) that applies the -
		/// and concatenates the components
		/// </summary>
		/// <returns></returns>
		public string ToDms() {
			int sign, degs, mins;
			double secs;

			ToDms( out sign, out degs, out mins, out secs );

			return FormatSexagesimalString( sign, degs, mins, secs );
		}

		/// <summary>
		/// Splits this angle into sexagesimal format.  Note that the absolute value of the angle is used, so the
		/// sign output parameter gives you the sign.
		/// </summary>
		/// <param name="sign"></param>
		/// <param name="hours"></param>
		/// <param name="mins"></param>
		/// <param name="secs"></param>
		public void ToHms( out int sign, out int hours, out int mins, out double secs ) {
			SplitSexagesimal( this.Hours, out sign, out hours, out mins, out secs );
		}

		/// <summary>
		/// Convenient wrapper around ToHms(sign,...) that applies the -
		/// and concatenates the components
		/// </summary>
		/// <returns></returns>
		public string ToHms() {
			int sign, degs, mins;
			double secs;

			ToHms( out sign, out degs, out mins, out secs );

			return FormatSexagesimalString( sign, degs, mins, secs );
		}

		public override int GetHashCode() {
			int hash = 0;
			// Multiplying by a large odd constant spreads the hash, and it lets int overflow wrap
			// because the code is unchecked by default.
			hash += 1000000007 * _radians.GetHashCode();

			return hash;
		}

		public override bool Equals(object obj) {
			return obj is Angle && Equals((Angle)obj);
		}

		public bool Equals(Angle other) {
			return _radians.Equals(other._radians);
		}

		/// <summary>
		/// Tests whether this angle is within the specified around-circle range
		/// </summary>
		public bool IsInCircularRange( Angle startAngle, Angle endAngle ) {

			// Get the angle of us relative to our start angle
			Angle adjustedAngle = this - startAngle;
			// adjustedAngle is a local copy, so Rerange changing it in place is enough here and
			// the return value can be ignored.
			adjustedAngle.RerangeDegs( 0, 360 );

			Angle adjustedEndAngle = endAngle - startAngle;
			adjustedEndAngle.RerangeDegs( 0, 360 );

			// If start and end are the same angle, only that exact angle is in range; a range that
			// wraps past 360 degrees is handled by the relative shift above.
			return adjustedAngle <= adjustedEndAngle;
		}

		#region Operators
		public static Angle operator +( Angle a, Angle b ) {
			return Angle.FromRads( a._radians + b._radians );
		}

		public static Angle operator -( Angle a, Angle b ) {
			return Angle.FromRads( a._radians - b._radians );
		}

		public static Angle operator -( Angle a ) {
			return Angle.FromRads( -a._radians );
		}

		public static Angle operator *( Angle left, double right ) {
			return Angle.FromRads( left._radians * right );
		}

		public static Angle operator *( double left, Angle right ) {
			return Angle.FromRads( left * right._radians );
		}

		public static Angle operator /( Angle left, double right ) {
			return Angle.FromRads( left._radians / right );
		}

		public static bool operator < ( Angle left, Angle right ) {
			return left._radians < right._radians;
		}

		public static bool operator > ( Angle left, Angle right ) {
			return left._radians > right._radians;
		}

		public static bool operator <= ( Angle left, Angle right ) {
			return left._radians <= right._radians;
		}

		public static bool operator >= ( Angle left, Angle right ) {
			return left._radians >= right._radians;
		}

		public static bool operator == ( Angle left, Angle right ) {
			// Exact floating-point equality, so angles that differ only by rounding or by a full
			// turn count as different.
			return left._radians == right._radians;
		}

		public static bool operator != ( Angle left, Angle right ) {
			return !(left._radians == right._radians);
		}
		#endregion Operators

		#region Compatability wrappers for existing code - these all assume they input the result in radians

		public static double Sin(Angle arg) {
			return Math.Sin(arg._radians);
		}

		public static double Cos(Angle arg) {
			return Math.Cos(arg._radians);
		}

		public static double Tan(Angle arg) {
			return Math.Tan(arg._radians);
		}

		public static Angle Asin(double arg) {
			return FromRads(Math.Asin(arg));
		}

		public static Angle Acos(double arg) {
			return FromRads(Math.Acos(arg));
		}

		public static Angle Atan2(double y, double x) {
			return FromRads(Math.Atan2(y, x));
		}
		#endregion

		public static void SplitSexagesimal( double input, out int sign, out int degs, out int mins, out double secs ) {
			if ( input < 0.0 ) {
				sign = -1;
				input = -input;
			} else {
				sign = 1;
			}

			// Casting to int cuts off the fraction, which is floor here because input is no longer
			// negative.
			degs = (int)input;
			input = 60.0 * ( input - degs );
			mins = (int)input;
			// Seconds can round up to 60.0 when formatted; FormatSexagesimalString deals with that
			// case.
			secs = 60.0 * ( input - mins );
		}

		/// <summary>
		/// Splits a sexagesimal string into its component pieces. 
		/// Format can be of these forms:
		/// 11:12:13
		/// -11:12
		/// -12 13
		/// -12
		/// </summary>
		public static void SplitSexagesimalString( string dms, out int sign, out double degs, out double mins, out double secs ) {
			sign = 1;
			dms = dms.Trim();
			// Only a leading minus sets the sign; a minus later in the string is passed to
			// double.Parse.
			if ( ( dms.Length > 0 ) && ( dms[ 0 ] == '-' ) ) {
				sign = -1;
				dms = dms.Substring( 1 );
			}

			// Empty parts are dropped, so a double space or the trailing "m" of "12d30m" is fine.
			string[] parts = dms.Split(new[] { ':', ' ', '_', 'd', 'm', 'h' }, StringSplitOptions.RemoveEmptyEntries);
			if ( parts.Length < 1 || parts.Length > 3 ) {
				throw new FormatException( "Sexagesimal number must have 1, 2, or 3 components" );
			}

			// double.Parse follows the current culture, so a decimal comma can be needed on some
			// systems.
			degs = double.Parse( parts[ 0 ] );
			mins = 0.0;
			secs = 0.0;
			if ( parts.Length > 1 ) {
				mins = double.Parse( parts[ 1 ] );
			}
			if ( parts.Length > 2 ) {
				secs = double.Parse( parts[ 2 ] );
			}
		}

		public static string FormatSexagesimalString( int sign, int hours, int mins, double secs ) {
			string signString = "";
			if ( sign < 0 ) {
				signString = "-";
			}

			string secsString = String.Format( "{0:00.0}", secs );
			// Rounding to one decimal can print 60.0; that carries into the minutes and hours.
			if ( secsString.StartsWith( "60" ) ) {
				secsString = String.Format( "{0:00.0}", 0.0 );
				mins++;
				if ( mins == 60 ) {
					mins = 0;
					hours++;
				}
			}

			return String.Format( "{0}{1:00}:{2:00}:{3}", signString, hours, mins, secsString );
		}
	}
}
