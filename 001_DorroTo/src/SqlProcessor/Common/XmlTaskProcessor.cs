using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using EvraFen;
using XMLGenerateLIB;
using DorroTo.RequestInfo;

namespace DorroTo.SqlProcessor.Common
{
    /// <summary>
    /// Runs a request's commands in document order, each child element of the request root one
    /// command chosen by its name: "Request" (data extraction), "Operation", or the name of an
    /// IAutomation method. The first command that fails ends the run with an error status.
    /// </summary>
    class XmlTaskProcessor
    {
        Logger log;
        private string logName = "";
        private string saveToFileName = "";
        private IAutomation automation;
        private Dictionary<string, string> outPut = new Dictionary<string, string>();
        private List<string> reportList = new List<string>();

        public XmlTaskProcessor(string _logName)
        {
            logName = _logName;
            log = new Logger(logName);
            automation = new TorvorixAutomationImpl(logName);
        }

        /// <summary>
        /// The file name that an extraction Request without its own SaveToFileName takes.
        /// </summary>
        public void SetSaveToFileName(string name)
        {
            saveToFileName = name;
        }

        public Dictionary<string, string> getOutPut()
        {
            return outPut;
        }

        public List<string> GetReportList()
        {
            return reportList;
        }

        /// <summary>
        /// Throws TerminateException after the first failing command, with SendCode "-1", its
        /// message and ErrorType "Y" in the output; when every command ran and none set
        /// SendMessage, the output gets SendCode "0" and SUCCESS.
        /// </summary>
        public void ProcessCommands(IList<XMLNode> commands)
        {
            if (commands != null)
            {
                foreach (XMLNode command in commands)
                {
                    try
                    {
                        log.Debug("ProcessCommands command=" + command.Name);
                        if (command.Name.Equals("Request", StringComparison.OrdinalIgnoreCase))
                        {
                            extractData(command);
                        }
                        else if (command.Name.Equals("Operation", StringComparison.OrdinalIgnoreCase))
                        {
                            string type = getAttribute(command, "type");
                            string args = getAttribute(command, "args");
                            IOperation operation = new OperationTypeFactory().GetOperation(type ?? "");
                            if (operation == null)
                            {
                                throw new Exception("Unknown operation type: " + type);
                            }
                            if (args != null)
                            {
                                operation.SetAruments(args);
                            }
                            setOutPut(command, invoke(operation, typeof(IOperation), getAttribute(command, "method") ?? "", command));
                        }
                        else
                        {
                            setOutPut(command, invoke(automation, typeof(IAutomation), command.Name, command));
                        }
                    }
                    catch (Exception ex)
                    {
                        Exception cause = (ex is TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
                        log.Error("Error in command " + command.Name, cause);
                        setStatus("-1", SecurityElement.Escape(cause.Message), "Y");
                        throw new TerminateException(cause);
                    }
                }
            }
            if (!outPut.ContainsKey(Constant.SEND_MESSAGE))
            {
                setStatus("0", Constant.SUCCESS, "N");
            }
        }

        /// <summary>
        /// Reads the command's child elements as a RequestInfo.Request and saves its data to a
        /// report file: streamed from a data reader when FetchLargeData is true, else formatted
        /// from a DataSet.
        /// </summary>
        private void extractData(XMLNode command)
        {
            Serialization serialization = new Serialization(typeof(Request));
            Request request = (Request)serialization.DeserializeToObject("<Request>" + command.InnerXML + "</Request>");
            if (request == null)
            {
                throw new Exception("Request command is not a valid Request.");
            }
            if (request.SaveToFileName == null || request.SaveToFileName.Trim().Length == 0)
            {
                request.SaveToFileName = saveToFileName;
            }
            string fileName;
            if (request.SQLServer != null && request.SQLServer.ToUpper().Equals("Y"))
            {
                SQLServerRequestHandler handler = new SQLServerRequestHandler(request, logName);
                fileName = request.FetchLargeData ? handler.SaveSQLDataToFile(request.SQLStatement)
                    : new DataFormatter(handler.getSQLData(request.SQLStatement), request, logName).doFormatAndSaveToFile();
            }
            else
            {
                ODBCRequestHandler handler = new ODBCRequestHandler(request, logName);
                fileName = request.FetchLargeData ? handler.SaveSQLDataToFile(request.SQLStatement)
                    : new DataFormatter(handler.getSQLData(request.SQLStatement), request, logName).doFormatAndSaveToFile();
            }
            log.Debug("Report file=" + fileName);
            reportList.Add(fileName);
            outPut["reportcompleted"] = "Y";
        }

        /// <summary>
        /// Calls the contract's method of that name (case-insensitive) whose parameters are all
        /// given as attributes of the same names, the overload with the most parameters first; a
        /// string[] parameter takes the attribute split on spaces.
        /// </summary>
        private object invoke(object target, Type contract, string methodName, XMLNode command)
        {
            List<MethodInfo> methods = new List<MethodInfo>(contract.GetMethods());
            methods.Sort(delegate(MethodInfo a, MethodInfo b) { return b.GetParameters().Length - a.GetParameters().Length; });
            foreach (MethodInfo method in methods)
            {
                if (!method.Name.Equals(methodName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                object[] values = new object[parameters.Length];
                int given = 0;
                for (; given < parameters.Length; given++)
                {
                    string text = getAttribute(command, parameters[given].Name);
                    if (text == null)
                    {
                        break;
                    }
                    values[given] = parameters[given].ParameterType == typeof(string[]) ? (object)text.Split(' ')
                        : Convert.ChangeType(text, parameters[given].ParameterType);
                }
                if (given == parameters.Length)
                {
                    return method.Invoke(target, values);
                }
            }
            throw new Exception("Unknown command or arguments: " + methodName);
        }

        private void setOutPut(XMLNode command, object result)
        {
            string key = getAttribute(command, "output");
            if (key != null)
            {
                outPut[key] = Convert.ToString(result);
            }
        }

        private void setStatus(string code, string message, string errorType)
        {
            outPut[Constant.SEND_CODE] = code;
            outPut[Constant.SEND_MESSAGE] = message;
            outPut[Constant.ERROR_TYPE] = errorType;
        }

        private static string getAttribute(XMLNode command, string name)
        {
            if (command.HasAttributes)
            {
                foreach (XMLAttribute att in command.Attributes)
                {
                    if (att.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        return att.AttValue;
                    }
                }
            }
            return null;
        }
    }
}
