using System;

namespace DorroTo
{
    /// <summary>
    /// Whole-number operations; Divide truncates and throws on a zero divisor.
    /// </summary>
    class IntegerOperation : IOperation
    {
        string arguments = "";

        /// <summary>
        /// Convert.ToInt32 throws FormatException on non-numeric text and gives 0 for null; an
        /// out-of-range sum wraps unless the build is checked.
        /// </summary>
        public object Add(string op1, string op2) { return Convert.ToInt32(op1) + Convert.ToInt32(op2); }

        public object Sub(string op1, string op2) { return Convert.ToInt32(op1) - Convert.ToInt32(op2); }

        /// <summary>
        /// Truncates toward zero, e.g. "7" and "2" give 3.
        /// </summary>
        public object Divide(string op1, string op2) { return Convert.ToInt32(op1) / Convert.ToInt32(op2); }

        public object Multiply(string op1, string op2) { return Convert.ToInt32(op1) * Convert.ToInt32(op2); }

        /// <summary>
        /// The step is op2, not a fixed 1.
        /// </summary>
        public object Increment(string op1, string op2) { return Add(op1, op2); }

        public object Decrement(string op1, string op2) { return Sub(op1, op2); }

        public void SetAruments(string args)
        {
            arguments = args;
        }
    }
}
