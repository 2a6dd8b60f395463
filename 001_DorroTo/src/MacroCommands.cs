/*
 * Command classes, each with a single Execute entry point. The window-closing command builds a
 * VariableUtility named by the LogName argument, loads all the arguments into it and runs the
 * CLOSEWINDOW macro. Like the process-ending command, it returns null.
 */
using DorroTo;
using log4net;

namespace DorroTo
{
    internal class EndProcessCommand:ICommand
    {
        

        public ReturnInfo Execute(ArgumentInfo argInfo)
        {
              return null;
        }
    }


    internal class CloseWindowCommand : ICommand
    {
        public ReturnInfo Execute(ArgumentInfo argInfo)
        {
            var varUtil = new VariableUtility(argInfo.GetValue("LogName").ToString());
            varUtil.SetVariable(argInfo.Arguments);
            varUtil.ExecuteMacro("CLOSEWINDOW");
            return null;
        }
    }

    internal class WaitForOpenWindowCommand : ICommand 
    {

        #region ICommand Members

        public ReturnInfo Execute(ArgumentInfo argInfo)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
