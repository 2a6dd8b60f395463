/*
 * Adds an optional error code and message to the base Exception message; XMLLoader raises code "1"
 * for empty input and code "2" for malformed XML.
 */
using System;

namespace XMLGenerateLIB
{
    public class XMLException : Exception
    {
        private String errorMessage;
        private String errorCode;

        public String ErrorMessage
        {
            get { return errorMessage; }
        }

        public String ErrorCode
        {
            get { return errorCode; }
        }

        /// <summary>
        /// ErrorCode and ErrorMessage stay null, and only the wrapped exception's message is kept,
        /// not the exception object.
        /// </summary>
        public XMLException(Exception e)
            : base(e.Message)
        {
        }

        public XMLException(String e)
            : base(e)
        {
        }

        public XMLException(Exception e, String code, String message)
            : base(e.Message)
        {
            this.errorCode = code;
            this.errorMessage = message;
        }

        /// <summary>
        /// Here ErrorMessage and the base Message hold the same text.
        /// </summary>
        public XMLException(String code, String message)
            : base(message)
        {
            this.errorCode = code;
            this.errorMessage = message;
        }
    }

}
