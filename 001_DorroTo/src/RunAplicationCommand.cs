using System;
using System.Diagnostics;

namespace DorroTo
{
    /// <summary>
    /// Starts APP_PATH with the COMMANDLINE arguments; BOOL_VAL tells whether the process started.
    /// </summary>
    class RunAplicationCommand : ICommand
    {
        public ReturnInfo Execute(ArgumentInfo argInfo)
        {
            // If LogName is missing and GetValue gives null, ToString throws here, before the try,
            // so the caller gets the exception.
            Logger log = new Logger(argInfo.GetValue("LogName").ToString());
            ReturnInfo retInfo = new ReturnInfo();
            string[] args = argInfo.GetValue(Constant.INDENTIFIER_COMMANDLINE) as string[];
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(argInfo.GetStringValue(Constant.INDENTIFIER_APPPATH),
                    args == null ? "" : String.Join(" ", args));
                startInfo.UseShellExecute = false;
                log.Debug("RunAplicationCommand " + startInfo.FileName + " " + startInfo.Arguments);
                // Process.Start may return null when it started no new process; that counts as
                // false.
                retInfo.SetValue(Constant.INDENTIFIER_BOOL_VAL, Process.Start(startInfo) != null);
            }
            catch (Exception ex)
            {
                log.Error("Error In RunAplicationCommand Execute", ex);
                retInfo.SetValue(Constant.INDENTIFIER_BOOL_VAL, false);
            }
            return retInfo;
        }
    }
}
