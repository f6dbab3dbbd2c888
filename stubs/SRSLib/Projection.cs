// Stand-in for SRSLib's sky projection (SRSLib is an outside plate-solving library that no
// package registry serves): a gnomonic (tangent-plane) projection.
using System;

namespace SRSLib
{
    public class Projection
    {
        public struct ScreenPoint
        {
            public double X;
            public double Y;
        }

        private readonly bool _mirror;
        private double _screenX;
        private double _screenY;
        private double _scale = 1.0;
        private double _ra0;
        private double _dec0;
        private double _rotation;

        /// <summary>
        /// With mirror false, north is up (-Y) and east is left (-X) before rotation; true puts
        /// east to the right.
        /// </summary>
        public Projection(bool mirror)
        {
            _mirror = mirror;
        }

        public void SetScreen(double x, double y, double scale)
        {
            _screenX = x;
            _screenY = y;
            _scale = scale;
        }

        /// <summary>
        /// Tangent point, and the rotation that turns north clockwise on the screen.
        /// </summary>
        public void SetProjectionJ2000(double ra, double dec, double rotationRads)
        {
            _ra0 = ra;
            _dec0 = dec;
            _rotation = rotationRads;
        }

        /// <summary>
        /// Screen position of a J2000 place; valid is false on the far hemisphere.
        /// </summary>
        public ScreenPoint J2000ToScreen(double ra, double dec, ref bool valid)
        {
            double dRa = ra - _ra0;
            double cosC = Math.Sin(dec) * Math.Sin(_dec0) + Math.Cos(dec) * Math.Cos(_dec0) * Math.Cos(dRa);
            valid = cosC > 0;
            if (!valid)
            {
                return new ScreenPoint();
            }
            double xi = Math.Cos(dec) * Math.Sin(dRa) / cosC;
            double eta = (Math.Sin(dec) * Math.Cos(_dec0) - Math.Cos(dec) * Math.Sin(_dec0) * Math.Cos(dRa)) / cosC;

            double x0 = _mirror ? xi : -xi;
            double y0 = -eta;
            double cos = Math.Cos(_rotation), sin = Math.Sin(_rotation);
            return new ScreenPoint
            {
                X = _screenX + _scale * (x0 * cos - y0 * sin),
                Y = _screenY + _scale * (x0 * sin + y0 * cos)
            };
        }
    }
}
