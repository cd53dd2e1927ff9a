using System;

namespace Util
{
    /// <summary>
    /// Three-dimensional gradient (Perlin) noise. The same point always gives the same value, and
    /// nearby points give nearby values, which is what the camera shakes read along a line.
    /// </summary>
    public static class Noise
    {
        /// <summary>
        /// The lattice's permutation of 0..255, written twice so corner hashes can index past 255
        /// without wrapping. Built once from a fixed seed, so the noise is the same on every run.
        /// </summary>
        static readonly int[] perm = BuildPermutation(1103);

        static int[] BuildPermutation(int seed)
        {
            int[] p = new int[256];
            for (int i = 0; i < 256; i++)
            {
                p[i] = i;
            }
            System.Random random = new System.Random(seed);
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                int temp = p[i];
                p[i] = p[j];
                p[j] = temp;
            }
            int[] doubled = new int[512];
            for (int i = 0; i < 512; i++)
            {
                doubled[i] = p[i & 255];
            }
            return doubled;
        }

        /// <summary>
        /// Noise at (x, y, z) as a float from 0 to 1. Whole-number points sit at 0.5 and the values
        /// swing smoothly either side of it in between.
        /// </summary>
        public static float GetNoise(double x, double y, double z)
        {
            double fx = Math.Floor(x);
            double fy = Math.Floor(y);
            double fz = Math.Floor(z);

            // The unit cube that holds the point, wrapped onto the 256-wide lattice. Floor first,
            // so negative coordinates land in the right cube.
            int X = (int)((long)fx & 255);
            int Y = (int)((long)fy & 255);
            int Z = (int)((long)fz & 255);

            // The point's place inside its cube, each from 0 to 1.
            x -= fx;
            y -= fy;
            z -= fz;

            double u = Fade(x);
            double v = Fade(y);
            double w = Fade(z);

            // Hashes of the cube's eight corners.
            int A = perm[X] + Y;
            int AA = perm[A] + Z;
            int AB = perm[A + 1] + Z;
            int B = perm[X + 1] + Y;
            int BA = perm[B] + Z;
            int BB = perm[B + 1] + Z;

            // Each corner's gradient dotted with the offset to the point, blended along x, then y,
            // then z.
            double result = Lerp(w,
                Lerp(v,
                    Lerp(u, Grad(perm[AA], x, y, z), Grad(perm[BA], x - 1, y, z)),
                    Lerp(u, Grad(perm[AB], x, y - 1, z), Grad(perm[BB], x - 1, y - 1, z))),
                Lerp(v,
                    Lerp(u, Grad(perm[AA + 1], x, y, z - 1), Grad(perm[BA + 1], x - 1, y, z - 1)),
                    Lerp(u, Grad(perm[AB + 1], x, y - 1, z - 1), Grad(perm[BB + 1], x - 1, y - 1, z - 1))));

            // The blend lies within -1..1; move it to 0..1.
            double mapped = (result + 1.0) * 0.5;
            if (mapped < 0.0)
            {
                mapped = 0.0;
            }
            else if (mapped > 1.0)
            {
                mapped = 1.0;
            }
            return (float)mapped;
        }

        /// <summary>
        /// 6t^5 - 15t^4 + 10t^3: flat at both ends, so the noise has no creases at cube faces.
        /// </summary>
        static double Fade(double t)
        {
            return t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
        }

        static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        /// <summary>
        /// The low four bits of the hash pick one of twelve edge directions of a cube (four are
        /// repeated), and the result is that direction dotted with (x, y, z).
        /// </summary>
        static double Grad(int hash, double x, double y, double z)
        {
            int h = hash & 15;
            double a = h < 8 ? x : y;
            double b = h < 4 ? y : (h == 12 || h == 14 ? x : z);
            return ((h & 1) == 0 ? a : -a) + ((h & 2) == 0 ? b : -b);
        }
    }
}
