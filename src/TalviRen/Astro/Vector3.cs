/*
 * A mutable three-component double vector: the instance Add, Subtract, Scale and Normalize change
 * the vector they are called on, while the static Add, Subtract and Scale copy their first
 * argument and leave the inputs unchanged. Being a class, an assigned Vector3 is shared, so a
 * caller that must keep an input intact uses the static forms or the copy constructor.
 */
using System;

namespace TalviRen.Astro
{
    public class Vector3
    {
        public Vector3()
        {
            X = 0;
            Y = 0;
            Z = 0;
        }

        public Vector3(Vector3 other)
        {
            X = other.X;
            Y = other.Y;
            Z = other.Z;
        }

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Vector3 Add(Vector3 v1, Vector3 v2)
        {
            Vector3 sum = new Vector3(v1);
            sum.Add(v2);
            return sum;
        }

        public static Vector3 Subtract(Vector3 v1, Vector3 v2)
        {
            Vector3 diff = new Vector3(v1);
            diff.Subtract(v2);
            return diff;
        }

        public static Vector3 Scale(Vector3 v1, double scale)
        {
            Vector3 prod = new Vector3(v1);
            prod.Scale(scale);
            return prod;
        }

        public void Add(Vector3 v2)
        {
            X += v2.X;
            Y += v2.Y;
            Z += v2.Z;
        }

        public void Subtract(Vector3 v2)
        {
            X -= v2.X;
            Y -= v2.Y;
            Z -= v2.Z;
        }

        public void Scale(double scale)
        {
            X *= scale;
            Y *= scale;
            Z *= scale;
        }

        public double DotProduct(Vector3 v2)
        {
            return X*v2.X + Y*v2.Y + Z*v2.Z;
        }

        /// <summary>
        /// a refers to this, but the result goes into a new vector, so neither operand changes; the
        /// formula is the right-handed a × b.
        /// </summary>
        public Vector3 CrossProduct(Vector3 other)
        {
            Vector3 a = this;
            Vector3 b = other;

            Vector3 c = new Vector3();
            c.X = a.Y*b.Z - a.Z*b.Y;
            c.Y = a.Z*b.X - a.X*b.Z;
            c.Z = a.X*b.Y - a.Y*b.X;

            return c;
        }

        /// <summary>
        /// Returns i - 2(i·n̂)n̂ using a normalized copy of normal, so the normal need not be unit
        /// length and stays unchanged. Example: i = (1, -1, 0), normal = (0, 2, 0): n̂ = (0, 1, 0),
        /// i·n̂ = -1, result (1, 1, 0).
        /// </summary>
        public Vector3 Reflect(Vector3 normal)
        {
            Vector3 i = new Vector3(this);
            Vector3 n = new Vector3(normal);
            n.Normalize();
            Vector3 scaleN = Scale(n, 2 * i.DotProduct(n));
            i.Subtract(scaleN);
            return i;
        }

        /// <summary>
        /// Scales in place and returns this; for a zero vector the factor 1/0 is infinity, so its
        /// components become NaN.
        /// </summary>
        public Vector3 Normalize()
        {
            Scale(1.0 / Length);
            return this;
        }

        public double Length
        {
            get { return Math.Sqrt(LengthSquared); }
        }

        public double LengthSquared
        {
            get { return X*X + Y*Y + Z*Z; }
        }

        public override string ToString()
        {
            return String.Format("<{0}, {1}, {2}>", X, Y, Z);
        }
    }
}
