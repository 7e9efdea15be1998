/*
 * Exponents for converting colors between sRGB and linear, using 2.2.
 */
using UnityEngine;

namespace mset
{
    public class Gamma
    {
        public static float toLinear = 2.2f;
        public static float toSRGB = 1 / 2.2f;
    }
}
