namespace DorroTo
{
    /// <summary>
    /// Sends the keys to the window named by WINTITLE through the PUSHDATA macro.
    /// </summary>
    class SendKeyStrokeCommand : SendKeyOnActiveWindow
    {
        protected override string MacroName
        {
            get { return Constant.INDENTIFIER_SENDKEYMACRO; }
        }
    }
}
