/*
 * Maps any non-finite double to 0 so later arithmetic or display never sees NaN or infinity;
 * finite values, negative ones included, pass through unchanged.
 */
namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 浮点数扩展方法
    /// </summary>
    internal static class DoubleExtensions
    {
        /// <summary>
        /// 非数字或无穷大时返回0，否则返回原值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double ToValidValue(this double value)
        {
            // IsInfinity catches both positive and negative infinity.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0d;
            }
            return value;
        }
    }
}
