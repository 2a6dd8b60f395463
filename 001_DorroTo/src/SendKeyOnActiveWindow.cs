using System;
using System.Windows.Forms;

namespace DorroTo
{
    class SendKeyOnActiveWindow:ICommand
    {
        Logger log;

        protected virtual string MacroName
        {
            get { return Constant.INDENTIFIER_SENDKEYACTIVEWINDOWMACRO; }
        }

        #region ICommand Members

        public ReturnInfo Execute(ArgumentInfo argInfo)
        {
            try
            {
                // The logger is created inside the try. If reading "LogName" throws, log is still
                // null when the catch block runs, which then logs nothing.
                log = new Logger(argInfo.GetValue("LogName").ToString());
                VariableUtility variableUtility = new VariableUtility(argInfo.GetValue("LogName").ToString());
                variableUtility.SetVariable(argInfo.Arguments);
                // Any failure is logged and swallowed. The caller always gets null, whether the
                // macro succeeded or not.
                variableUtility.ExecuteMacro(MacroName);
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Error("Exception In SendKeyOnActiveWindow Execute", ex);
            }
            return null;
        }

        #endregion
    }
    
}
