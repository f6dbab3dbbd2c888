/*
 * Stores a temperature as Celsius only, with Fahrenheit computed on each read; instances come from
 * the two factory methods, and the arithmetic and comparison operators all work on the Celsius
 * value. The default struct value is 0 °C.
 */
namespace TalviRen.Astro
{
    public struct Temperature
    {
        /// <summary>
        /// The chained this() zeroes the struct before the field is assigned.
        /// </summary>
        private Temperature(double celsius)
            : this()
        {
            _celsius = celsius;
        }

        public static Temperature FromCelsius(double celsius)
        {
            return new Temperature(celsius);
        }

        public static Temperature FromFahrenheit(double fahrenheit)
        {
            return new Temperature(FahrenheitToCelsius(fahrenheit));
        }

        private double _celsius;

        public double Celsius
        {
            get { return _celsius; }
            private set
            {
                _celsius = value; 
            }
        }

        public double Fahrenheit
        {
            get { return CelsiusToFahrenheit(Celsius); }
        }

        public override bool Equals(object obj)
        {
            return obj is Temperature && Equals((Temperature) obj);
        }

        public bool Equals(Temperature other)
        {
            // The static object.Equals boxes both doubles and uses Double.Equals, under which NaN
            // equals NaN, whereas == uses double ==, under which NaN never equals NaN.
            return Equals(_celsius, other._celsius);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 0;
                // Scaled inside unchecked so any int overflow wraps instead of throwing.
                hashCode += 1000000007*_celsius.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Adds Celsius values directly: 10 °C + 5 °C gives 15 °C, which reads as 59 °F.
        /// </summary>
        public static Temperature operator +(Temperature left, Temperature right)
        {
            return new Temperature(left.Celsius + right.Celsius);
        }

        public static Temperature operator -(Temperature left, Temperature right)
        {
            return new Temperature(left.Celsius - right.Celsius);
        }

        public static bool operator <(Temperature left, Temperature right)
        {
            return left.Celsius < right.Celsius;
        }

        public static bool operator >(Temperature left, Temperature right)
        {
            return left.Celsius > right.Celsius;
        }

        public static bool operator ==(Temperature left, Temperature right)
        {
            return left.Celsius == right.Celsius;
        }

        public static bool operator !=(Temperature left, Temperature right)
        {
            return left.Celsius != right.Celsius;
        }

        public static double FahrenheitToCelsius(double fahrenheit)
        {
            // Example: 212 °F gives (180 × 5) / 9 = 100 °C; the reverse below turns 37 °C into
            // 66.6 + 32 = 98.6 °F.
            return ((fahrenheit - 32)*5.0)/9.0;
        }

        public static double CelsiusToFahrenheit(double celsius)
        {
            return celsius*9.0/5.0 + 32;
        }
    }
}
