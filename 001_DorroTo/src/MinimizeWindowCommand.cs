namespace DorroTo
{
    /// <summary>
    /// Minimises through the MINIMIZEWINDOW macro and always returns null, so callers get no status
    /// back.
    /// </summary>
    class MinimizeWindowCommand : ICommand
    {
        /// <summary>
        /// Method Calls the Method which Minimizes the Window
        /// </summary>
        /// <param name="argInfo">Input Parameters</param>
        /// <returns>ReturnInfo</returns>
        public ReturnInfo Execute(ArgumentInfo argInfo)
        {
            // Throws if the LogName argument is missing and GetValue returns null.
            string strLogName = argInfo.GetValue("LogName").ToString();           
             VariableUtility varUtil = new VariableUtility(strLogName); 
            varUtil.SetVariable(argInfo.Arguments);
            object retVal = varUtil.ExecuteMacro("MINIMIZEWINDOW");
            return null;
        }
    }
}
