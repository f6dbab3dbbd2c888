/*
 * Holds nine two-letter terms plus site latitude and longitude in radians, pressure in millibars
 * and wavelength in nanometres as settable properties; GetTarget and GetPixelLocation take no
 * arguments and return nothing.
 */
namespace TalviRen.Astro
{
    public class ScopeTransformer
    {
        public double IA { get; set; }

        public double IB { get; set; }

        public double VD { get; set; }

        public double CA { get; set; }

        public double NP { get; set; }

        public double AW { get; set; }

        public double AN { get; set; }

        public double GA { get; set; }

        public double GB { get; set; }

        public double LatitudeRads { get; set; }

        public double LongitudeRads { get; set; }

        public double PressureMbar { get; set; }

        public double WavelengthNm { get; set; }

        public void GetTarget()
        {
        }

        public void GetPixelLocation()
        {
            
        }
    }
}
