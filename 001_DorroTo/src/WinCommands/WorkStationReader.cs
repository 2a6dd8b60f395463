/*
 * Tells whether the workstation is locked by opening the "Default" desktop with switch access and
 * trying to switch to it. The result is an object[3] whose first slot holds a message and whose
 * second holds a bool, true only for "Locked". The same array goes to subscribers of locked after
 * an open failure, a locked result or an unlocked result, but not after a SwitchDesktop error or
 * an exception. The p_ fields carry the desktop handle, return code and error code between the
 * steps of one call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DorroTo.WinCommands
{
    public class WorkStationReader
    {
        private const int DESKTOP_CREATEMENU = 4;
        private const int DESKTOP_CREATEWINDOW = 2;
        private const int DESKTOP_ENUMERATE = 64;
        private const int DESKTOP_HOOKCONTROL = 8;
        private const int DESKTOP_READOBJECTS = 1;
        private const int DESKTOP_SWITCHDESKTOP = 256;
        private const int DESKTOP_WRITEOBJECTS = 128;
        private const int GENERIC_WRITE = 1073741824;

        private const int HWND_BROADCAST = 0xffff;
        private const int WM_HOTKEY = 0x312;
        private const int MOD_ALT = 0x1;
        private const int MOD_CONTROL = 0x2;
        private const int VK_DELETE = 0x2E;

        private const int UOI_NAME = (2);   /* name of object */
        Logger log;
        /// <summary>
        /// These are instance fields, so each call overwrites the values left by the previous one.
        /// </summary>
        int p_lngHwnd;
        int p_lngRtn;
        int p_lngErr;
        int l_lkwkst;

        #region Methods

        [DllImport("user32", EntryPoint = "OpenDesktopA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        private static extern int OpenDesktop(string lpszDesktop, int dwFlags, bool fInherit, int dwDesiredAccess);

        [DllImport("user32", EntryPoint = "CloseDesktop", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        private static extern int CloseDesktop(int hDesktop);

        [DllImport("user32", EntryPoint = "SwitchDesktop", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        private static extern int SwitchDesktop(int hDesktop);

        #endregion Methods

        #region Public Properties

        /// <summary>
        /// Subscribers receive the same array that the method returns.
        /// </summary>
        public delegate void lockedEventHandler(object ivarreturn);
        public event lockedEventHandler locked;

        public WorkStationReader(string logName)
        {
            log = new Logger(logName);
        }

        // the function that Manages the workstation
        public object WorkStationISLocked()
		{
            log.Debug("In WorkStationISLocked");
            object function_return_value = null;
            object[] OUTVarReturn=new object[3];
            try
            {
                // Asks only for DESKTOP_SWITCHDESKTOP access (256), the one right that
                // SwitchDesktop needs.
                p_lngHwnd = OpenDesktop("Default", 0, false, DESKTOP_SWITCHDESKTOP);
                if (p_lngHwnd == 0)
                {
                    OUTVarReturn[0] = "Error with OpenDesktop: " + Marshal.GetLastWin32Error();
                    OUTVarReturn[1] = false;
                    function_return_value = OUTVarReturn;
                    if (locked != null)
                        locked(OUTVarReturn);
                    return function_return_value;
                }
                else
                {
                    p_lngRtn = SwitchDesktop(p_lngHwnd);
                    // The error code is read at once, before any other native call can replace it.
                    p_lngErr = Marshal.GetLastWin32Error();
                    if (p_lngRtn == 0)
                    {
                        // A zero return with no error code is treated as locked. A zero return
                        // with an error code is reported as an error, and no event is raised.
                        if (p_lngErr == 0)
                        {
                            OUTVarReturn[0] = "Locked     : ";
                            OUTVarReturn[1] = true;
                            function_return_value = OUTVarReturn;
                            if (locked != null)
                                locked(OUTVarReturn);
                        }
                        else
                        {
                            // This reads the same code stored in p_lngErr, because no native call
                            // happens in between.
                            OUTVarReturn[0] = "Error with  SwitchDesktop: " + Marshal.GetLastWin32Error();
                            OUTVarReturn[1] = false;
                            function_return_value = OUTVarReturn;
                        }
                    }
                    else
                    {
                        // A nonzero return means the switch succeeded, which the code reports as
                        // unlocked, with false.
                        OUTVarReturn[0] = "Unlocked  : ";
                        OUTVarReturn[1] = false;
                        function_return_value = OUTVarReturn;
                        if( locked != null)
                            locked(OUTVarReturn);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Error in WorkStationISLocked", e);
                // The message and the last native error code are joined with no separator.
                OUTVarReturn[0] = e.Message + Marshal.GetLastWin32Error();
                OUTVarReturn[1] = false;
                function_return_value = OUTVarReturn;
                // A desktop opened before the failure, say in a locked event subscriber, is closed.
                if (p_lngHwnd != 0)
                    p_lngHwnd = CloseDesktop(p_lngHwnd);
                return function_return_value;
            }
            // The desktop handle is closed here or in the catch. The early return after a failed
            // OpenDesktop has no handle to close.
            p_lngHwnd = CloseDesktop(p_lngHwnd);
            return function_return_value;
		}

        #endregion Public Properties
    }
}
