/*
 * Captures text by running a macro and reading back the file it writes. Execute deletes any old
 * file at SaveToFileName and loads all arguments into a VariableUtility. It then runs the macro
 * named by MACRO_NAME and reads the captured text from that same path. The text is returned under
 * the CAPTUREDATA key, and if any step throws, the error is logged and null is returned.
 */
using System;
using System.IO;

namespace DorroTo
{
     class CaptureTextCommand : ICommand
    {
        Logger log;
        public ReturnInfo Execute(ArgumentInfo argInfo)
        {
            ReturnInfo retInfo = new ReturnInfo();
            string MACRO_NAME = "";
            try
            {
                // The logger comes from the LogName argument; if that is missing, log is still
                // null when the catch runs, which then logs nothing.
                log = new Logger(argInfo.GetValue("LogName").ToString());
                log.Debug("In CaptureTextCommand Execute");
                // Removing an earlier file at the save path before the macro runs means the file
                // read afterwards was not left by an earlier call.
                FileInfo fl = new FileInfo(argInfo.GetValue("SaveToFileName").ToString());
                if (fl.Exists)
                {
                    fl.Delete();
                }

                VariableUtility vu = new VariableUtility(argInfo.GetValue("LogName").ToString());
                vu.SetVariable(argInfo.Arguments);
                // A null or empty MACRO_NAME falls back to CAPTUREDATA, which is also the key
                // under which the captured text is returned.
                if(argInfo.GetValue("MACRO_NAME") == null || argInfo.GetValue("MACRO_NAME").ToString() == "")
                {
                    MACRO_NAME = "CAPTUREDATA";
                }
                else {
                    MACRO_NAME = (string)argInfo.GetValue("MACRO_NAME");
                }
                vu.ExecuteMacro(MACRO_NAME);
                string capturedData=vu.getCapturedData(argInfo.GetValue("SaveToFileName").ToString());
                retInfo.SetValue("CAPTUREDATA", capturedData);
            }
            catch (Exception x)
            {
                if (log != null)
                    log.Error("Error In CaptureTextCommand Execute", x);
                return null;
            }

            return retInfo;

        }
    }
}
