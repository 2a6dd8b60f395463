/*
 * Maps an operation type name to a new IOperation object: STRING, DATE, INTEGER, DECIMAL or
 * DOUBLE, matched case-sensitively with Equals, with each call returning a fresh instance.
 */
using System;

namespace DorroTo
{
    class OperationTypeFactory
    {
        public IOperation GetOperation(String OperationType)
        {
            if (OperationType.Equals("STRING"))
            {
                return new StringOperation();
            }
            else if (OperationType.Equals("DATE"))
            {
                return new DateOperation();
            }
            else if (OperationType.Equals("INTEGER"))
            {
                return new IntegerOperation();
            }
            else if (OperationType.Equals("DECIMAL"))
            {
                return new DecimalOperation();
            }
            else if (OperationType.Equals("DOUBLE"))
            {
                return new DoubleOperation();
            }
            else
            {
                // Any other name yields null rather than throwing, so callers must check the
                // result; a null OperationType throws at the first Equals call instead.
                return null;
            }
        }
    }
}
