namespace NumericExtensions
{
    static class DoubleExtensions
    {
        /// <summary>
        /// NaN and either infinity become 0.0; every finite value returns unchanged.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static
            double
                    ToFiniteOrZero(this double a) { if (double.IsNaN(a) || double.IsInfinity(a)) { return default(double); } return a;
        }
    }
}
