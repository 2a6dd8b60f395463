/*
 * Implements IOperation for dates. Only Increment and Decrement work: each shifts a parsed date by
 * a whole number of days and formats it with the pattern set through SetAruments, while the other
 * four methods throw.
 */
using System;

namespace DorroTo
{
	/// <summary>
	/// Summary description for Operations.
	/// </summary>
	internal class DateOperation: IOperation
	{
        #region IOperation Members
        
        /// <summary>
        /// This is the output pattern only; parsing in Increment and Decrement uses DateTime.Parse
        /// with the current culture, not this pattern.
        /// </summary>
        string arguments = "dd/MM/yyyy";
        public object Add(string op1, string op2)
		{
            throw new Exception("The method or operation is not implemented.");
		}

		public object Sub(string op1, string op2)
		{
            throw new Exception("The method or operation is not implemented.");
		}

		public object Divide(string op1, string op2)
		{
            throw new Exception("The method or operation is not implemented.");
		}

		public object Multiply(string op1, string op2)
		{
            throw new Exception("The method or operation is not implemented.");
		}

		public object Increment(string op1, string op2)
		{
            DateTime dtime = DateTime.Parse(op1);
            // op2 must parse as a 16-bit integer, so anything outside -32768 to 32767 throws, and
            // a negative value moves the date backward.
            dtime = dtime.AddDays(Convert.ToInt16(op2));
            return dtime.ToString(arguments);
		}

		public object Decrement(string op1, string op2)
		{
            DateTime dtime = DateTime.Parse(op1);
			TimeSpan tspan = new TimeSpan(Convert.ToInt16(op2),0,0,0);
            dtime = dtime.Subtract(tspan);
            return dtime.ToString(arguments);
		}

		public void SetAruments(string args)
		{
            arguments = args;
		}

		#endregion
	}
}
