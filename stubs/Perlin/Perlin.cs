// Stand-in for the Perlin noise helper (Perlin.SimplexNoise) a block uses to give each block its own tilt:
// 2D simplex noise, scaled to 0..1 as its caller takes it (Mathf.Lerp(-MaxAngle, MaxAngle, noise)).
using System;

public static class Perlin
{
    public static class SimplexNoise
    {
        static readonly float F2 = 0.5f * ((float)Math.Sqrt(3.0) - 1f);
        static readonly float G2 = (3f - (float)Math.Sqrt(3.0)) / 6f;
        static readonly int[] s_grad = { 1, 1, -1, 1, 1, -1, -1, -1, 1, 0, -1, 0, 0, 1, 0, -1 };
        static readonly int[] s_perm = MakePermutation();

        static int[] MakePermutation()
        {
            int[] p = new int[256];
            for (int i = 0; i < 256; ++i) p[i] = i;
            Random random = new Random(1);
            for (int i = 255; i > 0; --i) { int j = random.Next(i + 1); int t = p[i]; p[i] = p[j]; p[j] = t; }
            int[] perm = new int[512];
            for (int i = 0; i < 512; ++i) perm[i] = p[i & 255];
            return perm;
        }

        static float Corner(int _hash, float _x, float _y)
        {
            float t = 0.5f - _x * _x - _y * _y;
            if (t < 0f) return 0f;
            int g = (_hash & 7) * 2;
            t *= t;
            return t * t * (s_grad[g] * _x + s_grad[g + 1] * _y);
        }

        // Noise at (x, y), in 0..1.
        public static float Generate(float _x, float _y)
        {
            float s = (_x + _y) * F2;
            int i = (int)Math.Floor(_x + s), j = (int)Math.Floor(_y + s);
            float t = (i + j) * G2;
            float x0 = _x - (i - t), y0 = _y - (j - t);
            int i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;
            float x1 = x0 - i1 + G2, y1 = y0 - j1 + G2;
            float x2 = x0 - 1f + 2f * G2, y2 = y0 - 1f + 2f * G2;
            int ii = i & 255, jj = j & 255;
            float n = Corner(s_perm[ii + s_perm[jj]], x0, y0)
                + Corner(s_perm[ii + i1 + s_perm[jj + j1]], x1, y1)
                + Corner(s_perm[ii + 1 + s_perm[jj + 1]], x2, y2);
            return Math.Max(0f, Math.Min(1f, 0.5f + 35f * n));
        }
    }
}
