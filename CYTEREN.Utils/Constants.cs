namespace CYTEREN.Utils;

public static class Constants
{
    /// <summary>
    /// The client app below the Program Files folder (the installer's InstallDir
    /// %ProgramFiles64Folder%\CYTEREN\WinApp): the program the updater opens, and the assembly whose
    /// version counts as the installed one.
    /// </summary>
    public const string APP_RELATIVE_EXE_PATH = @"CYTEREN\WinApp\CYTEREN App.exe";
    public const string APP_RELATIVE_DLL_PATH = @"CYTEREN\WinApp\CYTEREN App.dll";
}
