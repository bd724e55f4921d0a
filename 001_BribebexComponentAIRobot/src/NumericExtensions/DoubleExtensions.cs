/*
 * Replaces NaN and either infinity with zero, leaving every finite double unchanged.
 */
using System.Runtime.CompilerServices;

namespace NumericExtensions
{
    static class DoubleExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ToFiniteOrZero(this double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                // default(double) is 0.0.
                return default(double);
            }
            return value;
        }
    }
}
