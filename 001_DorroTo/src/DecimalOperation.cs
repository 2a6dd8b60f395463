/*
 * Implements IOperation for decimal arithmetic on string operands: each method parses both
 * operands with Convert.ToDecimal and returns the result boxed as object. Increment and Decrement
 * compute the same sum and difference as Add and Sub, taking the step as the second operand.
 */
using System;

namespace DorroTo
{
	class DecimalOperation:IOperation
	{
		private String arguments = "";

		#region IOperation Members

		/// <summary>
		/// Parsing uses the current culture; a null operand becomes 0 and a non-numeric one throws
		/// FormatException, e.g. Add("2", null) returns 2m.
		/// </summary>
		public object Add(string op1, string op2)
		{
			Decimal first ;
			Decimal second ;
			
			first = Convert.ToDecimal(op1);
			second = Convert.ToDecimal(op2);

			Object result = first + second;
			return result;
		}

		public object Sub(string op1, string op2)
		{
			Decimal first ;
			Decimal second ;
			
			first = Convert.ToDecimal(op1);
			second = Convert.ToDecimal(op2);

			Object result = first - second;
			return result;
		}

		public object Divide(string op1, string op2)
		{
			Decimal first ;
			Decimal second ;
			
			first = Convert.ToDecimal(op1);
			second = Convert.ToDecimal(op2);

			// A zero divisor throws DivideByZeroException, and a quotient beyond the decimal range
			// throws OverflowException.
			Object result = first / second;
			return result;
		}

		public object Multiply(string op1, string op2)
		{
			Decimal first ;
			Decimal second ;
			
			first = Convert.ToDecimal(op1);
			second = Convert.ToDecimal(op2);

			Object result = first * second;
			return result;
		}

		public object Increment(string op1, string op2)
		{
			Decimal first ;
			Decimal second ;
			
			first = Convert.ToDecimal(op1);
			second = Convert.ToDecimal(op2);

			Object result = first + second;
			return result;
		}

		public object Decrement(string op1, string op2)
		{
			Decimal first ;
			Decimal second ;
			
			first = Convert.ToDecimal(op1);
			second = Convert.ToDecimal(op2);

			Object result = first - second;
			return result;
		}

		public void SetAruments(string args)
		{
			arguments = args;
		}

		#endregion
	}
}
