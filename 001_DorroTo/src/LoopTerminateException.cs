/*
 * Application exception that can carry an error code and an error message separate from the base
 * Message. The constructors taking an Exception copy only its Message, and a null argument throws.
 * The two-string constructor leaves the base Message at its default, and the constructors without
 * a code leave ErrorCode and ErrorMessage null.
 */
using System;

namespace DorroTo
{
    /// <summary>
    /// Summary description for LoopTerminateException.
    /// </summary>
    internal class LoopTerminateException : System.ApplicationException
    {
        private string errorMessage;
        private string errorCode;

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }
        public string ErrorCode
        {
            get
            {
                return errorCode;
            }
        }

        public LoopTerminateException(Exception e) : base(e.Message)
        {
        }

        public LoopTerminateException(string e) : base(e)
        {
        }

        public LoopTerminateException(Exception e, string code, string message)
            : base(e.Message)
        {
            this.errorCode = code;
            this.errorMessage = message;
        }

        public LoopTerminateException(string code, string message)
        {
            this.errorCode = code;
            this.errorMessage = message;
        }
    }
}
