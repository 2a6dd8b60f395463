using System;

namespace DorroTo
{
    class DoubleOperation : IOperation
    {
        string arguments = "";
        public object Add(string op1, string op2)
        {
            double retVal = Convert.ToDouble(op1) + Convert.ToDouble(op2);
            return retVal;
        }

        public object Sub(string op1, string op2)
        {
            double retVal = Convert.ToDouble(op1) - Convert.ToDouble(op2);
            return retVal;
        }

        public object Divide(string op1, string op2)
        {
            // Double division follows IEEE rules instead of throwing, so "1" and "0" give positive
            // infinity, and "0" and "0" give NaN.
            double retVal = Convert.ToDouble(op1) / Convert.ToDouble(op2);
            return retVal;
        }

        public object Multiply(string op1, string op2)
        {
            double retVal = Convert.ToDouble(op1) * Convert.ToDouble(op2);
            return retVal;
        }

        public object Increment(string op1, string op2)
        {
            // Computes the same sum as Add, so "5" and "1" give 6; Decrement likewise matches Sub.
            double retVal = Convert.ToDouble(op1) + Convert.ToDouble(op2);
            return retVal;
        }

        public object Decrement(string op1, string op2)
        {
            double retVal = Convert.ToDouble(op1) - Convert.ToDouble(op2);
            return retVal;
        }
        #region IOperation Members

        public void SetAruments(string args)
        {
            arguments = args;
        }

        #endregion
    }


}
