using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace DorroTo
{
    /// <summary>
    /// Runs the screen-automation macros. A macro is the program &lt;MACRO_NAME&gt;.exe in the
    /// Automation folder; the variables set here reach it as environment variables of the same
    /// names.
    /// </summary>
    class VariableUtility
    {
        Logger log;
        private Dictionary<string, object> variables = new Dictionary<string, object>();

        public VariableUtility(string logName)
        {
            log = new Logger(logName);
        }

        /// <summary>
        /// Keeps the command's arguments (WINTITLE, SENDKEY, SaveToFileName, LogFilePath, ...) as
        /// the macro's variables; a name set again takes the new value.
        /// </summary>
        public void SetVariable(Dictionary<string, object> arguments)
        {
            foreach (KeyValuePair<string, object> argument in arguments)
            {
                variables[argument.Key] = argument.Value;
            }
        }

        /// <summary>
        /// Runs the macro, waits for it to end and returns its exit code; a missing macro throws.
        /// </summary>
        public object ExecuteMacro(string macroName)
        {
            string macroPath = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\IxveLia\\SelroVex\\Automation\\" + macroName + ".exe")
                .Replace('\\', Path.DirectorySeparatorChar);
            log.Debug("ExecuteMacro " + macroPath);
            ProcessStartInfo startInfo = new ProcessStartInfo(macroPath);
            startInfo.UseShellExecute = false;
            foreach (KeyValuePair<string, object> variable in variables)
            {
                startInfo.EnvironmentVariables[variable.Key] = Convert.ToString(variable.Value);
            }
            using (Process macro = Process.Start(startInfo))
            {
                macro.WaitForExit();
                log.Debug("Macro " + macroName + " ended with " + macro.ExitCode);
                return macro.ExitCode;
            }
        }

        /// <summary>
        /// The text the capture macro wrote to fileName, or "" when it wrote none.
        /// </summary>
        public string getCapturedData(string fileName)
        {
            if (File.Exists(fileName))
            {
                return File.ReadAllText(fileName);
            }
            return "";
        }
    }
}
