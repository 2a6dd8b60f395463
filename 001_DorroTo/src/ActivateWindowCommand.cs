/*
 * Implements the ICommand interface, whose single Execute member takes an ArgumentInfo and gives
 * back a ReturnInfo.
 */
using System;

namespace DorroTo
{
	class ActivateWindowCommand:ICommand
	{
		
		#region ICommand Members

		/// <summary>
		/// Executes the Command
		/// </summary>
		public ReturnInfo Execute(ArgumentInfo argInfo)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion
	}
}
