/*
 * Exception that keeps an optional code and a text in its own ErrorCode and ErrorMessage
 * properties; the base Message is filled only by the constructors that take another exception,
 * which copy that exception's Message.
 */
namespace IxveliaMaximHttpController
{
	using System;

	/// <summary>
	/// Raised when a file to be returned exceeds the allowed size.
	/// </summary>
	public class FileSizeException:System.ApplicationException
	{
		private string errorMessage;
		private string errorCode;

		public string ErrorMessage
		{
			get 
			{
				return this.errorMessage;
			}
		}		

		public string ErrorCode
		{
			get 
			{
				return this.errorCode;
			}
		}
		
		public FileSizeException(Exception e):base(e.Message)
		{}

		/// <summary>
		/// Message stays the base default here, so readers must use ErrorMessage.
		/// </summary>
		public FileSizeException(string message)
		{
			this.errorMessage=message;
		}

		public FileSizeException(System.Exception e,string code,string message):base(e.Message)
		{
			this.errorCode=code;
			this.errorMessage=message;
		}

		public FileSizeException(string code,string message)
		{
			this.errorCode=code;
			this.errorMessage=message;
		}
	}
}
