namespace GalsaNia.Core.Util
{
    public static class MathUtil
    {
        /// <summary>
        /// Remainder that is never negative for a positive modulus: PositiveModulo(-3, 2) is 1.
        /// </summary>
        public static int PositiveModulo(int value, int modulus)
        {
            int result = value % modulus;
            return result < 0 ? result + modulus : result;
        }
    }
}
