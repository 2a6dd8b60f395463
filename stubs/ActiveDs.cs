// Stand-in for the ActiveDs and TSUSEREXLib COM interop assemblies (Windows ADSI and Terminal
// Services user extension), which no registry serves: only what SysUserManager uses.
namespace ActiveDs
{
    public interface IADsUser
    {
    }
}

namespace TSUSEREXLib
{
    public interface IADsTSUserEx
    {
        string TerminalServicesInitialProgram { get; set; }
        string TerminalServicesWorkDirectory { get; set; }
    }
}
