/*
 * Resolves a Windows known-folder GUID to its path string through the shell's
 * SHGetKnownFolderPath. getKnownFolder passes the GUID and flags, copies the returned
 * wide-character buffer into a managed string, then releases the buffer with the COM task
 * allocator.
 */
using System;
using System.Runtime.InteropServices;

public static class KnownFolderUtility
{
	/// <summary>
	/// Each value is a single bit, so values combine with bitwise OR and are passed to the shell as
	/// one uint.
	/// </summary>
	[Flags]
    public enum KnownFolderFlag : uint
    {
    	None		   	 = 0x00000000, /* default */
        CREATE		     = 0x00008000,
        DONT_VERFIY  = 0x00004000,
        DONT_UNEXPAND	 = 0x00002000,
        NO_ALIAS		= 0x00001000,
        INIT		         = 0x00000800,
        DEFAULT_PATH		= 0x00000400,
        NOT_PARENT_RELATIVE    = 0x00000200,
        SIMPLE_IDLIST  = 0x00000100,
        ALIAS_ONLY		=	0x80000000,
    }
	//  REFKNOWNFOLDERID
    // c.f: https://msdn.microsoft.com/en-us/library/windows/desktop/bb762188(v=vs.85).aspx
    [DllImport("shell32.dll")]
    static extern int SHGetKnownFolderPath(
        [MarshalAs(UnmanagedType.LPStruct)] 
        Guid rfid,                      
        uint dwFlags,                     
        IntPtr hToken,                      
        out IntPtr pszPath                  
        );

    public static readonly Guid SavedGamesGuid = new Guid("4C5C32FF-BB9D-43b0-B5B4-2D72E54EAAA4");
    
    
    public static string getKnownFolder(Guid _folderGuid, KnownFolderFlag _flags = KnownFolderFlag.None)
    {
        IntPtr psztPath;

        SHGetKnownFolderPath(_folderGuid,(uint)_flags,IntPtr.Zero,out psztPath);
        string str = Marshal.PtrToStringUni(psztPath);
        // The buffer is freed only after PtrToStringUni has copied its text into the managed
        // string.
        Marshal.FreeCoTaskMem(psztPath);
        
        return str;
    }
}
