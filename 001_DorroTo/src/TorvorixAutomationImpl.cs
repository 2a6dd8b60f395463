/*
 * Exposes desktop automation actions through IAutomation. Most methods build a fresh ArgumentInfo
 * and run a matching command object. Each command call adds LogFilePath, and results come back
 * through the ReturnInfo keys BOOL_VAL or CAPTUREDATA. The argsInfo, cmd and retInfo fields are
 * overwritten on every such call, so concurrent calls on one instance would overwrite each other's
 * arguments and results. KillProcess and ExecuteByWcf end or restart processes directly, without
 * commands.
 */
using System;
using System.Windows.Forms;
using DorroTo.dwwmonitorref;

namespace DorroTo
{
    class TorvorixAutomationImpl : IAutomation
    {
        Logger log;
        private ICommand cmd;
        private ReturnInfo retInfo;
        private ArgumentInfo argsInfo;
        string logname;
        /// <summary>
        /// Full path of the log file given to commands as LogFilePath; for example, logname "agent"
        /// gives StartupPath\Log\agent.log.
        /// </summary>
        string macrolognamewithpath;

        public TorvorixAutomationImpl(string _logname)
        {
            logname = _logname;
            macrolognamewithpath = Application.StartupPath + "\\Log\\" + logname + ".log";
            log = new Logger(logname);
        }

        /// <summary>
        /// Sends the window title and key but no MACRO_NAME; exceptions are logged and swallowed,
        /// so the caller gets no sign of failure.
        /// </summary>
        public void SendKeyStroke(string winTitle, string key, string macroname)
        {
            try
            {
                argsInfo = new ArgumentInfo(logname);
                argsInfo.SetValue("WINTITLE", winTitle);
                argsInfo.SetValue("SENDKEY", key);
                argsInfo.SetValue("LogFilePath", macrolognamewithpath);
                cmd = new SendKeyStrokeCommand();
                cmd.Execute(argsInfo);
            }
            catch (Exception x)
            {
                log.Error("Erro In SendKeyStroke", x);
            }

        }


        /// <summary>
        /// Unlike the overload above, this sends MACRO_NAME and no WINTITLE, and it likewise logs
        /// and swallows failures.
        /// </summary>
        public void SendKeyStroke(string key, string macroname)
        {
            try
            {
                argsInfo = new ArgumentInfo(logname);
                argsInfo.SetValue("SENDKEY", key);
                argsInfo.SetValue("MACRO_NAME", macroname);
                argsInfo.SetValue("LogFilePath", macrolognamewithpath);
                cmd = new SendKeyStrokeCommand();
                cmd.Execute(argsInfo);
            }
            catch (Exception x)
            {
                log.Error("Erro In SendKeyStroke2", x);
            }
        }

        public void SendKeyOnActiveWindow(string key, string macroname)
        {
            try
            {
                argsInfo = new ArgumentInfo(logname);
                argsInfo.SetValue("SENDKEY", key);
                argsInfo.SetValue("MACRO_NAME", macroname);
                argsInfo.SetValue("LogFilePath", macrolognamewithpath);
                cmd = new SendKeyOnActiveWindow();
                cmd.Execute(argsInfo);
            }
            catch (Exception x)
            {
                log.Error("Erro In SendKeyOnActiveWindow", x);
            }
        }

        /// <summary>
        /// Captures text through CaptureTextCommand, using a fixed capture file under the Program
        /// Files folder. It returns the CAPTUREDATA value, or null when the command throws or
        /// returns null.
        /// </summary>
        public string GetWindowText(string winTitle, string macroname)
        {
            try
            {
                argsInfo = new ArgumentInfo(logname);
                argsInfo.SetValue("WINTITLE", winTitle);
                argsInfo.SetValue("MACRO_NAME", macroname);
                argsInfo.SetValue("SaveToFileName", Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\IxveLia\\TALSAVEXServiceLink\\Automation\\CaptureLog.txt");
                argsInfo.SetValue("LogFilePath", macrolognamewithpath);
                cmd = new CaptureTextCommand();
                retInfo = cmd.Execute(argsInfo);
            }
            catch (Exception x)
            {
                log.Error("Erro In GetWindowText", x);
                return null;
            }

            // CaptureTextCommand logs its own errors and returns null, so this null check, not the
            // catch, is the usual failure path.
            if (retInfo == null)
                return null;
            return retInfo.GetStringValue("CAPTUREDATA");
        }

        public string GetWindowText(string winTitle, int rowX, int colX, int rowY, int colY, string macroname)
        {
            try
            {
                argsInfo = new ArgumentInfo(logname);
                argsInfo.SetValue("WINTITLE", winTitle);
                argsInfo.SetValue("MACRO_NAME", macroname);
                argsInfo.SetValue("SaveToFileName", Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\IxveLia\\TALSAVEXServiceLink\\Automation\\CaptureLog.txt");
                argsInfo.SetValue("LogFilePath", macrolognamewithpath);
                cmd = new CaptureTextCommand();
                retInfo = cmd.Execute(argsInfo);
            }
            catch (Exception x)
            {
                log.Error("Erro In GetWindowText1", x);
                return null;
            }

            if (retInfo == null)
                return null;
            return retInfo.GetStringValue("CAPTUREDATA");
        }

        public string GetWindowText(string winTitle, int rowX, int colX, int size, string macroname)
        {
            try
            {
                argsInfo = new ArgumentInfo(logname);
                argsInfo.SetValue("WINTITLE", winTitle);
                argsInfo.SetValue("MACRO_NAME", macroname);
                argsInfo.SetValue("SaveToFileName", Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\IxveLia\\TALSAVEXServiceLink\\Automation\\CaptureLog.txt");
                argsInfo.SetValue("LogFilePath", macrolognamewithpath);
                cmd = new CaptureTextCommand();
                retInfo = cmd.Execute(argsInfo);
            }
            catch (Exception x)
            {
                log.Error("Erro In GetWindowText2", x);
                return null;
            }

            if (retInfo == null)
                return null;
            return retInfo.GetStringValue("CAPTUREDATA");
        }

        /// <summary>
        /// Returns the BOOL_VAL result; false if the command threw.
        /// </summary>
        public bool RunApplication(string path, string[] args1)
        {
            log.Debug("In RunApplication");
            try
            {
                argsInfo = new ArgumentInfo(logname);
                argsInfo.SetValue("APP_PATH", path);
                // COMMANDLINE carries the whole string array as a single value.
                argsInfo.SetValue("COMMANDLINE", args1);
                argsInfo.SetValue("LogFilePath", macrolognamewithpath);

                cmd = new RunAplicationCommand();
                retInfo = cmd.Execute(argsInfo);
            }
            catch (Exception x)
            {
                log.Error("Error In RunApplication", x);
                return false;
            }

            // A result without a BOOL_VAL key reads as false.
            return retInfo.GetBoolValue("BOOL_VAL");
        }


        /// <summary>
        /// Reuses CaptureTextCommand, so the window's existence is reported as the captured text
        /// string rather than as a bool, and null means the capture failed.
        /// </summary>
        public string IsWindowExist(string winTitle, string macroname)
        {
            log.Debug("In IsWindowExist");
            try
            {
                argsInfo = new ArgumentInfo(logname);
                argsInfo.SetValue("WINTITLE", winTitle);
                argsInfo.SetValue("MACRO_NAME", macroname);
                argsInfo.SetValue("LogFilePath", macrolognamewithpath);
                argsInfo.SetValue("SaveToFileName", Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\IxveLia\\TALSAVEXServiceLink\\Automation\\CaptureLog.txt");
                cmd = new CaptureTextCommand();
                retInfo = cmd.Execute(argsInfo);
               
            }
            catch (Exception x)
            {
                log.Error("Error In IsWindowExist", x);
                return null;
            }

            if (retInfo == null)
                return null;
            return retInfo.GetStringValue("CAPTUREDATA");
        }
        

        /// <summary>
        /// This method has no try/catch, so exceptions from the command reach the caller, unlike
        /// the key-sending and capture methods above.
        /// </summary>
        public bool WaitForOpenWindow(string winTitle, int timeout)
        {
            argsInfo = new ArgumentInfo(logname);
            argsInfo.SetValue("WINTITLE", winTitle);
            argsInfo.SetValue("TIMEOUT", timeout);
            argsInfo.SetValue("LogFilePath", macrolognamewithpath);
            cmd = new WaitForOpenWindowCommand();
            retInfo = cmd.Execute(argsInfo);
            return retInfo.GetBoolValue("BOOL_VAL");
        }

        public bool CloseWindow(string winTitle)
        {
            argsInfo = new ArgumentInfo(logname);
            argsInfo.SetValue("WINTITLE", winTitle);
            argsInfo.SetValue("LogFilePath", macrolognamewithpath);
            cmd = new CloseWindowCommand();
            retInfo = cmd.Execute(argsInfo);
            // A null result from the command counts as false here.
            return retInfo != null && retInfo.GetBoolValue("BOOL_VAL");
        }

        public bool EndProcess(string processName)
        {
            argsInfo = new ArgumentInfo(logname);
            argsInfo.SetValue("PROCESS", processName);
            argsInfo.SetValue("LogFilePath", macrolognamewithpath);
            cmd = new EndProcessCommand();
            retInfo = cmd.Execute(argsInfo);
            return retInfo != null && retInfo.GetBoolValue("BOOL_VAL");
        }

        public bool ActivateWindow(string winTitle)
        {
            argsInfo = new ArgumentInfo(logname);
            argsInfo.SetValue("WINTITLE", winTitle);
            argsInfo.SetValue("LogFilePath", macrolognamewithpath);
            cmd = new ActivateWindowCommand();
            retInfo = cmd.Execute(argsInfo);
            return retInfo.GetBoolValue("BOOL_VAL");
        }

        public bool MaximizeWindow(string winTitle)
        {
            argsInfo = new ArgumentInfo(logname);
            argsInfo.SetValue("WINTITLE", winTitle);
            argsInfo.SetValue("LogFilePath", macrolognamewithpath);
            cmd = new MaximizeWindowCommand();
            retInfo = cmd.Execute(argsInfo);
            return retInfo != null && retInfo.GetBoolValue("BOOL_VAL");
        }

        public bool MinimizeWindow(string winTitle)
        {
            argsInfo = new ArgumentInfo(logname);
            argsInfo.SetValue("WINTITLE", winTitle);
            argsInfo.SetValue("LogFilePath", macrolognamewithpath);
            cmd = new MinimizeWindowCommand();
            retInfo = cmd.Execute(argsInfo);
            return retInfo != null && retInfo.GetBoolValue("BOOL_VAL");
        }

        

        /// <summary>
        /// Kills only the first running process whose name starts with the given text; for example,
        /// "note" would match notepad. It returns true once one is killed, and false when none
        /// matches or an error occurs.
        /// </summary>
        public bool KillProcess(string name)
        {
            bool b = false;
            try
            {

                System.Diagnostics.Process[] processAllProcesses = System.Diagnostics.Process.GetProcesses();

                foreach (System.Diagnostics.Process processIndividual in processAllProcesses)
                {
                    // StartsWith is a case-sensitive, culture-sensitive prefix test, and
                    // ProcessName carries no file extension.
                    if (processIndividual.ProcessName.StartsWith(name))
                    {
                        log.Debug("In KillProcessByName Process Found About To Kill");
                        processIndividual.Kill();
                        return true;
                    }
                }
            }
            catch (Exception x)
            {
                log.Error("Error In KillProcess", x);
                return b;
            }

            return b;
        }

        /// <summary>
        /// Asks the WCF service to restart the named process and returns its answer. On failure the
        /// client is aborted instead of closed, because Close on a faulted channel can itself
        /// throw. The result already received, or false, is returned.
        /// </summary>
        public bool ExecuteByWcf(string Processname)
        {
            bool b = false;
            TORVORIXAutomationServiceClient obj = null;

            try
            {
                obj=new TORVORIXAutomationServiceClient();
                b=obj.ExecuteRestartProcess(Processname);
                obj.Close();
            }
            catch (Exception x)
            {
                log.Error("Error In ExecuteByWcf",x);
                if (obj != null)
                    obj.Abort();
                return b;
            }
            return b;
        }
    }
}
