/*
 * Logs on the given account, duplicates its token and starts impersonating with the copy. It
 * returns the impersonation context, or null when the token cannot be duplicated. Progress and
 * error text build up in sResult. Both token handles are closed in finally once the identity has
 * been created, and the caller must undo the returned context.
 */
using System.Runtime.InteropServices;
using System.Security.Principal;
using System;

namespace DorroTo
{
    public class Impersonate
    {

        //	APIs Declaration
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string pszUsername, string pszDomain,
            string pszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DuplicateToken(IntPtr ExistingTokenHandle,
            int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);

        /// <summary>
        /// Calls on one instance keep appending to sResult, except that a failed logon replaces it
        /// with the new error message.
        /// </summary>
        public string sResult = "";

        public WindowsImpersonationContext ImpersonateUser(string sUsername, string sDomain, string sPassword)
        {
            IntPtr tokenHandle = new IntPtr(0);
            IntPtr dupeTokenHandle = new IntPtr(0);

            tokenHandle = IntPtr.Zero;
            dupeTokenHandle = IntPtr.Zero;
            // Only an empty string is replaced with the machine name; a null domain is passed
            // through as is.
            if (sDomain == "")
            {
                sDomain = System.Environment.MachineName;
            }
            try
            {
                bool returnValue = LogonUser(sUsername, sDomain, sPassword,
                    2, 0, ref tokenHandle);
                // A failed logon is only recorded here. The zero token then makes DuplicateToken
                // fail, so the method returns null.
                if (false == returnValue)
                {
                    int ret = Marshal.GetLastWin32Error();
                    sResult = "LogonUser() failed with error code: " + ret + "\r\n";
                }
                sResult += "Before impersonation: "
                   + WindowsIdentity.GetCurrent().Name + "\r\n";
                // Call DuplicateToken. 
                if (DuplicateToken(tokenHandle, 2, ref dupeTokenHandle) == false)
                {
                    int ret = Marshal.GetLastWin32Error();
                    // tokenHandle is cleared once closed, so the finally block does not close it
                    // again.
                    CloseHandle(tokenHandle);
                    tokenHandle = IntPtr.Zero;
                    sResult += "DuplicateToken() failed with error code: " + ret + "\r\n";
                    // A null result means no impersonation took place; the reason is in sResult.
                    return null;
                }

                WindowsIdentity newId = new WindowsIdentity(dupeTokenHandle);
                WindowsImpersonationContext impersonatedUser = newId.Impersonate();
                sResult += "After impersonation: "
                    + WindowsIdentity.GetCurrent().Name + "\r\n";
                // Impersonation stays in effect until the caller undoes this context.
                return impersonatedUser;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (tokenHandle != IntPtr.Zero)
                {
                    CloseHandle(tokenHandle);
                }
                if (dupeTokenHandle != IntPtr.Zero)
                {
                    CloseHandle(dupeTokenHandle);
                }
            }
        }

    }
}
