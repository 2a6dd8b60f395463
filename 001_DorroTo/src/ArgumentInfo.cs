using System.Collections.Generic;

namespace DorroTo
{
    /// <summary>
    /// Named arguments of a command; the log name given here is its "LogName" value.
    /// </summary>
    class ArgumentInfo : ReturnInfo
    {
        public ArgumentInfo(string logName)
        {
            SetValue(Constant.INDENTIFIER_LOGNAME, logName);
        }

        /// <summary>
        /// Every argument by name, as the macros take them.
        /// </summary>
        public Dictionary<string, object> Arguments
        {
            get { return returnValues; }
        }
    }
}
