/*
 * Relative double comparisons scaled by the larger operand; the default 0.00025 equals 250 parts
 * per million.
 */
using System;

namespace QUALETRO.Types.Decoder.Extensions
{
    public static class DoubleExtensions
    {
        public static bool PpmCompare(this double left, double right, double tolerance = 0.00025)
        {
            return Math.Abs(left - right) / Math.Max(left, right) < tolerance;
        }

        public static bool PpmLessThanCompare(this double left, double right, double tolerance = 0.00025)
        {
            return (left - right) / Math.Max(left, right) < tolerance;
        }
        
    }
}
