// Stand-in for the COM type library "Windows Script Host Object Model" (IWshRuntimeLibrary),
// which StartupShortcutManager reaches through COM (WScript.Shell). Only the members it calls are
// declared; the object exists only on Windows, elsewhere creating it fails and no shortcut is made.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport, Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
    }
}
