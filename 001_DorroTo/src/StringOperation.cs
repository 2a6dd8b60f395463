/*
 * Implements IOperation for strings. Add concatenates, and Sub removes every occurrence of the
 * second operand from the first. Divide, Multiply, Increment and Decrement throw.
 */
using System;

namespace DorroTo
{
    class StringOperation :IOperation
    {
        String arguments ="";

        public object Add(string op1, string op2)
        {
            return (op1 + op2);
        }

        public object Sub(string op1, string op2)
        {
            // Example: Sub("a-b-c", "-") returns "abc"; an empty op2 makes String.Replace throw
            // ArgumentException.
            return op1.Replace(op2, "");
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
            throw new Exception("The method or operation is not implemented.");
        }

        public object Decrement(string op1, string op2)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void SetAruments(string args)
        {
            arguments = args;
        }
    }
}
