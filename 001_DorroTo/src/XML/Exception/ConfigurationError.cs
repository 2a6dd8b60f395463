/*
 * An application exception that can carry an error code and message apart from the base Message;
 * ErrorCode and ErrorMessage stay null unless a constructor taking them is used.
 */
using System;

namespace DorroTo.XML.Exception
{
	internal class ConfigurationError : System.ApplicationException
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
		
		public  ConfigurationError( System.Exception e):base(e.Message)
		{ }
		public ConfigurationError(string e):base(e)
		{ }
		public ConfigurationError( System.Exception e,string code,string message): base(e.Message)
		{
			errorCode=code;
			errorMessage=message;
		}
		/// <summary>
		/// Calls the base constructor with no message, so Message is the framework's default text.
		/// </summary>
		public ConfigurationError( string code,string message)
		{
			errorCode=code;
			errorMessage=message;
		}
	}
}
