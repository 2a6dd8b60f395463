/*
 * Manages local Windows accounts through the ADSI WinNT provider bound to this machine.
 * CreateWinUser adds a user only when the name is not found, then sets the password, an optional
 * description and the account flags, and commits. After that it optionally adds the user to a
 * group and sets Terminal Services start-up values. DeleteUser removes a named account. Both
 * methods report their outcome through _ErrorMsg, which each call overwrites with the error text
 * or clears on success.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using ActiveDs;
using TSUSEREXLib;

namespace DorroTo.WinCommands
{
   internal class SysUserManager
    {

       IADsTSUserEx m_TsUser;
        /// <summary>
        /// Holds the text of the last error; each call overwrites it, and it is empty after a run
        /// with no error.
        /// </summary>
        public string _ErrorMsg = "";

        /// <summary>
        /// Creates a new OS user account
        /// </summary>
        /// <param name="username">username of new OS user</param>
        /// <param name="password">password of new OS user</param>
        /// <param name="description"></param>
        /// <param name="active"></param>
        /// <param name="cannotchangepassword"></param>
        /// <param name="passwordneverexpires"></param>
        /// <param name="defaultGroup"></param>
        /// <returns>string indicating the success or failure. 
        /// success = "created"
        /// failure = error message
        /// </returns>
        public string CreateWinUser(string username, string password,
            string description, bool active, bool cannotchangepassword,
            bool passwordneverexpires, string defaultGroup)            
        {
            string result = "created";
            try
            {
                // Binds to the local computer's account container, so accounts are created as
                // local machine users.
                string strDomain = "WinNT://" + Environment.MachineName + ",computer";
                DirectoryEntry entAD = new DirectoryEntry(strDomain);
                bool userExists = false;
                try
                {
                    // Find throws when no such child exists, so the catch below turns that into
                    // userExists being false; any other lookup error is also treated as absent.
                    if (entAD.Children.Find(username, "user") != null)
                        userExists = true;
                }
                catch { userExists = false; }

                if (!userExists)
                {
                    DirectoryEntry NewUser = entAD.Children.Add(username, "user");
                    NewUser.Invoke("SetPassword", new object[] { password });

                    // A null description throws here and reaches the outer catch, so callers pass
                    // "" to skip setting it.
                    if (description.Trim() != "")
                        NewUser.Invoke("Put", new object[] { "Description", description });

                    const int ADS_UF_PASSWD_CANT_CHANGE = 64;
                    // Worked example: when the password cannot be changed and never expires, flags
                    // are 0x10000 | 0x40 = 0x10040; an inactive account also gets 0x0002, giving
                    // 0x10042.
                    const int ADS_UF_DONT_EXPIRE_PASSWD = 0x10000;

                    int flags = 0;
                    // The comparison with false is the same as testing passwordneverexpires
                    // directly.
                    if (cannotchangepassword && passwordneverexpires != false)
                        flags = ADS_UF_DONT_EXPIRE_PASSWD | ADS_UF_PASSWD_CANT_CHANGE;
                    else if (cannotchangepassword)
                        flags = ADS_UF_PASSWD_CANT_CHANGE;
                    else if (passwordneverexpires)
                        flags = ADS_UF_DONT_EXPIRE_PASSWD;

                    if (!active)
                    {
                        const int ADS_UF_ACCOUNTDISABLE = 0x0002;
                        flags |= ADS_UF_ACCOUNTDISABLE;
                    }

                    NewUser.Invoke("Put", new object[] { "userFlags", flags });
                    // This commit creates the account; later failures in the group or Terminal
                    // Services steps do not undo it.
                    NewUser.CommitChanges();
                    result = "created";

                    // Assign default groups
                    if (defaultGroup.Trim() != "")
                    {
                        try
                        {
                            DirectoryEntry grp;
                            // A group name that is not found makes Find throw, which is handled by
                            // the catch below.
                            grp = entAD.Children.Find(defaultGroup, "group");
                            if (grp != null) { grp.Invoke("Add", new object[] { NewUser.Path.ToString() }); }
                        }
                        catch (Exception ex)
                        {
                            // A group failure replaces "created" with the exception text even
                            // though the user was committed, and the check near the end keeps
                            // _ErrorMsg set.
                            result = _ErrorMsg = ex.Message;
                        }
                    }

                    try
                    {
                        DirectoryEntry chkUser;
                        chkUser = entAD.Children.Find(username, "user");
                        IADsUser winUser = (IADsUser)chkUser.NativeObject;

                        m_TsUser = (IADsTSUserEx)winUser;
                        // Sets Notepad.exe as the Terminal Services initial program and the windir
                        // folder as the working directory; any failure in this block is ignored
                        // and leaves the result unchanged.
                        m_TsUser.TerminalServicesInitialProgram = "Notepad.exe";
                        m_TsUser.TerminalServicesWorkDirectory = Environment.GetEnvironmentVariable("windir");

                        chkUser.CommitChanges();
                    }
                    catch
                    {
                    }
                }
                else
                    result = "User already exists!";
                // _ErrorMsg is cleared unless the group step set it as the result.
                if (result != _ErrorMsg)
                    _ErrorMsg = "";
            }
            catch (Exception ex)
            {
                // Returns the message of a failure in creation or commit; if the failure comes
                // after the commit, the account may remain.
                result = _ErrorMsg = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Deletes user from Local System
        /// </summary>
        /// <param name="username">User name</param>
        /// <returns>True if successful, false if not.</returns>
        public bool DeleteUser(string username)
        {
            bool result = false;
            try
            {
                string strDomain = "WinNT://" + Environment.MachineName + ",computer";
                DirectoryEntry entAD = new DirectoryEntry(strDomain);
                DirectoryEntry userToDelete;

                // Find throws for an unknown name, so a missing user may end in the catch with the
                // COM error text and false instead of taking the null branch.
                userToDelete = entAD.Children.Find(username, "user");
                if (userToDelete == null)
                {
                    _ErrorMsg = "Such OS user not found.";
                    return false;
                }
                else
                {
                    // Removal takes effect on the WinNT container at once, with no CommitChanges
                    // call.
                    entAD.Children.Remove(userToDelete);
                    result = true;
                }

                _ErrorMsg = "";
            }
            catch (Exception ex)
            {
                _ErrorMsg = ex.Message;
            }
            return result;
        }

    }
}
