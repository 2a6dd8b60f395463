/*
 * Collects the shared string keys, folder names, numeric request codes and window-show codes that
 * the program compares against, plus four static timestamp strings. Logger builds its path from
 * LOG_FOLDER. OutPutXmlWriter reads SEND_CODE, SEND_MESSAGE and ERROR_TYPE as keys of its data
 * dictionary, and it tests request types with literals equal to REQUEST_MODIFY_APPT and
 * REQUEST_CANCEL_APPT. Most members are const, so their values are compiled into every caller. The
 * timestamps are mutable statics shared by the whole process.
 */
using System;

namespace DorroTo
{
	/// <summary>
	/// Summary description for Constant.
	/// </summary>
	public class Constant
	{
		/// <summary>
		/// Identifier keys are matched as exact strings, so two constants with the same value
		/// cannot be told apart: INDENTIFIER_CAPTUREDATA equals INDENTIFIER_CAPTURETEXTMACRO, and
		/// INDENTIFIER_TIMEOUT equals TIMEOUT.
		/// </summary>
		public const string INDENTIFIER_LOGNAME = "LogName";
		public const string INDENTIFIER_SAVETOFILENAME = "SaveToFileName";
		public const string INDENTIFIER_CAPTUREDATA = "CAPTUREDATA";
		public const string INDENTIFIER_COMMANDLINE = "COMMANDLINE";
		public const string INDENTIFIER_TIMEOUT = "TIMEOUT";
		public const string INDENTIFIER_PROCESS = "PROCESS";
		public const string INDENTIFIER_APPPATH = "APP_PATH";
		public const string INDENTIFIER_WINTITLE = "WINTITLE";
		public const string INDENTIFIER_SENDKEY = "SENDKEY";

		public const string INDENTIFIER_STRING_VAL = "STRING_VAL";
		public const string INDENTIFIER_BOOL_VAL = "BOOL_VAL";

		public const string INDENTIFIER_MACRONAME = "MACRO_NAME";

		public const string UPLOAD_FOLDER = "Upload";
		public const string AUTOMATION_FOLDER = @"C:\Program Files\IxveLia\SXMServiceLink\Automation";

        /// <summary>
        /// These four are static fields, not constants. Each is set once, at type initialization,
        /// to the current local time as year-month-day hour:minute:second.millisecond. Any code may
        /// overwrite them later, and the new value is seen everywhere in the process.
        /// </summary>
        public static string START_DOWNLOAD_TIME = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        public static string END_DOWNLOAD_TIME = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

        public static string START_DART_EMULATION_TIME = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        public static string END_DART_EMULATION_TIME = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

        
		//Macro identifier
		public const string INDENTIFIER_SENDKEYMACRO="PUSHDATA";
		public const string INDENTIFIER_SENDKEYACTIVEWINDOWMACRO="PUSHDATAONACTIVE";
		public const string INDENTIFIER_CAPTURETEXTMACRO="CAPTUREDATA";
		public const string INDENTIFIER_CLOSEWINDOWMACRO="CLOSEWINDOW";
		public const string INDENTIFIER_MINIMIZEWINDOWMACRO="MINIMIZEWINDOW";
		public const string INDENTIFIER_MAXIMIZEWINDOWMACRO="MAXIMIZEWINDOW";
		public const string INDENTIFIER_MACROLOGNAME="LogFilePath";

		public const string TEMP_FOLDER="TempLocation";
		public const string NEWPASSWORD="Error in Generating in password";
		public const string PROCESSPASSWORD="Error in Process Password Tag";

        /// <summary>
        /// These are keys of the dictionary passed to OutPutXmlWriter. When SendMessage holds text,
        /// SendCode and ErrorType must also be present, and an ErrorType of Y or y turns the reply
        /// into an error element.
        /// </summary>
        public const string SEND_CODE = "SendCode";
        public const string SEND_MESSAGE = "SendMessage";
        public const string ERROR_TYPE = "ErrorType";


		public const string ID="id";
		public const string HISTORY="history";
		public const string IS_DEFAULT="default";
		public const string QUESTION="question";
		public const string NORMAL="normal";

		/// <summary>
		/// NOTIFYQUESTION has the same value as QUESTION.
		/// </summary>
		public const string NOTIFYPASSWORD="password";
		public const string NOTIFYQUESTION="question";


		public const string REQUEST_FOLDER="Request";
		public const string SERIALKEY_FOLDER="Serial";
		public const string RESPONSE_FOLDER="Response";
		public const string SCRIPT_FOLDER="Script";
        public const string SCRIPTRESULT_FOLDER = "ScriptResult";
		public const string LOG_FOLDER="Log";
		public const string DWWMONITOR_FOLDER="SXM4.0";
		public const string ACTIVATION_FOLDER="Activation";

		public const string TRACE_DATA="TraceData";
		public const string History_Folder="JobHistory";
        public const string DEFAULT_FILE_PATH = "DafultFilePath";

		public const string QUESTION_FOLDER="Question";
		public const string DATABASE_FOLDER="Database";
		public const string ANSWER_FOLDER="Answer";
        public const string TIMER__REQUEST_FOLDER = "TimerRequest";
        public const string TIMER__RESPONSE_FOLDER = "TimerResponse";

        //data extraction
        //new constant added to distinguish if the process is extraction i.e. data only needs to be retrieved
        public const int REQUEST_DATA_EXTRACTION = 1;
        /// <summary>
        /// These are request-type codes; the values 3 and 4 are the ones OutPutXmlWriter checks
        /// before adding an appointmentnum element.
        /// </summary>
        public const int REQUEST_DEFAULT = 2;

        public const int REQUEST_MODIFY_APPT = 3;
        public const int REQUEST_CANCEL_APPT = 4;


        public const string TIMEOUT = "TIMEOUT";
        public const string BLOCKED = "BLOCKED";
        public const string ERROR = "ERROR";
        public const string SUCCESS = "SUCCESS";

        //ShowWindow flags
        #region Constants

        public const int SW_HIDE = 0;
        /// <summary>
        /// The values follow the Win32 ShowWindow command codes, so several names share a number,
        /// such as SW_NORMAL and SW_SHOWNORMAL at 1.
        /// </summary>
        public const int SW_SHOWNORMAL = 1;
        public const int SW_NORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_MAXIMIZE = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_SHOW = 5;
        public const int SW_MINIMIZE = 6;
        public const int SW_SHOWMINNOACTIVE = 7;
        public const int SW_SHOWNA = 8;
        public const int SW_RESTORE = 9;
        public const int SW_SHOWDEFAULT = 10;
        public const int SW_FORCEMINIMIZE = 11;
        /// <summary>
        /// SW_MAX marks the highest code in this set and equals SW_FORCEMINIMIZE.
        /// </summary>
        public const int SW_MAX = 11;

        #endregion
	}
}
