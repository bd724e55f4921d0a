/*
 * Replaces NaN or infinite doubles with zero and passes finite values through unchanged.
 */
namespace Bribebex.Component.AIRobot
{
    internal static class NumberExtension
    {
        /// <summary>
        /// 实数
        /// <remarks>非非实数</remarks>
        /// </summary>
        public static double ToReal(this double val)
        {
            // Both NaN and either infinity, such as the result of 1.0/0.0, return 0.
            if (double.IsNaN(val)||double.IsInfinity(val))
            {
                return 0;
            }

            return val;
        }
    }
}
