namespace DorroTo
{
	/// <summary>
	/// Summary description for ICommand.
	/// </summary>
	internal interface ICommand
	{
		/// <summary>
		/// Runs one command with its arguments and reports the outcome through ReturnInfo.
		/// </summary>
		ReturnInfo Execute(ArgumentInfo argInfo);
	}
}
