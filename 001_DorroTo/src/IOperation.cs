/*
 * Declares operations on two string operands that return object, plus SetAruments, which
 * DateOperation uses to replace its output date pattern.
 */
namespace DorroTo
{
	/// <summary>
	/// Summary description for IOperations.
	/// </summary>
	internal interface IOperation
	{
		void SetAruments(string  args);
		object Add(string op1,string op2);
		object Sub(string op1,string op2);
		object Divide(string op1,string op2);
		object Multiply(string op1,string op2);
		object Increment(string op1,string op2);
		object Decrement(string op1,string op2);
	}
}
