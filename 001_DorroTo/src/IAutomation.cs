/*
 * Declares window and process automation operations: sending keystrokes, reading window text by
 * title alone or with row and column arguments, and launching, waiting on, closing, activating and
 * resizing windows. It also covers ending processes. The keystroke and text calls carry a
 * macroname argument.
 */
namespace DorroTo
{
	/// <summary>
	/// Summary description for IAutomation.
	/// </summary>
	public interface IAutomation
	{
		void SendKeyStroke(string winTitle,string key,string macroname);
		void SendKeyStroke(string key,string macroname);
		void SendKeyOnActiveWindow(string Key,string macroname);
		string GetWindowText(string winTitle,string macroname);
		string GetWindowText(string winTitle,int rowX,int colX,int rowY,int colY,string macroname);
		string GetWindowText(string winTitle,int rowX,int colX,int size,string macroname);
		bool RunApplication(string path,string[] args);
		string IsWindowExist(string winTitle,string macroname);
		bool WaitForOpenWindow(string winTitle, int timeout);
		bool CloseWindow(string winTitle);
		bool EndProcess(string processName);
		bool ActivateWindow(string winTitle);
		bool MaximizeWindow(string winTitle);
		bool MinimizeWindow(string winTitle); 
        //  for killing the hook script
        bool KillProcess(string name);
        bool ExecuteByWcf(string ProcessName);
	}
}
