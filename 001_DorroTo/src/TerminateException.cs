/*
 * Application exception that holds its own ErrorCode and ErrorMessage alongside the base Message,
 * built like LoopTerminateException. The Exception-based constructors reuse only the inner Message
 * and do not attach the exception as InnerException. The code-and-message constructor leaves the
 * base Message at its default.
 */
using System;

namespace DorroTo
{
    /// <summary>
    /// Summary description for TerminateException.
    /// </summary>
    internal class TerminateException : System.ApplicationException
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

        public TerminateException(Exception e) : base(e.Message)
        {
        }

        public TerminateException(string e) : base(e)
        {
        }

        public TerminateException(Exception e, string code, string message)
            : base(e.Message)
        {
            this.errorCode = code;
            this.errorMessage = message;
        }

        public TerminateException(string code, string message)
        {
            this.errorCode = code;
            this.errorMessage = message;
        }
    }
}
