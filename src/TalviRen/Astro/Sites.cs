/*
 * Holds one shared site as a static LatLon built from latitude and longitude in degrees.
 */
using TalviRen.Maths;

namespace TalviRen.Astro
{
    public class Sites
    {
        public static LatLon ZenbeTro = new LatLon(Angle.FromDegs(33.87009), Angle.FromDegs(-118.24703));
    }
}
