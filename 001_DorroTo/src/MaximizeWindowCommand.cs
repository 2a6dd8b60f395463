namespace DorroTo
{
    class MaximizeWindowCommand : ICommand
    {

        #region ICommand Members

        /// <summary>
        /// This Method is called to Maximize Window Using VariableUtility class
        /// Method executes MAXIMIZEWINDOW Macro
        /// </summary>
        /// <param name="argInfo"></param>
        /// <returns></returns>
        public ReturnInfo Execute(ArgumentInfo argInfo)
        {
            // "LogName" must be present in argInfo, otherwise this throws before the macro runs.
            // There is no catch here, so exceptions reach the caller.
            VariableUtility variableUtility = new VariableUtility(argInfo.GetValue("LogName").ToString());
            variableUtility.SetVariable(argInfo.Arguments);
            variableUtility.ExecuteMacro("MAXIMIZEWINDOW");
            return null;
        }

        #endregion
    }
}
