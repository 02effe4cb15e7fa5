// Stand-in for ATL: CString (one 4-byte slot holding its characters, from the low heap), the few
// handle and registry types the code moves between holders, and the class-factory release at exit.
using System.Runtime.InteropServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CSimpleString { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CString { }
    internal struct CTime { public long m_time; }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CComCriticalSection { }
    internal unsafe struct CHandle { public void* m_h; }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CRegKey { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlReleaseManagedClassFactories { }
}

internal unsafe partial class Module1
{
    static char* s_emptyString;

    /// <summary>The string's characters; an empty string gives "".</summary>
    internal static char* CSimpleStringGetString(ATL.CSimpleString* str)
    {
        int chars = *(int*)str;
        if (chars != 0) return (char*)chars;
        if (s_emptyString == null) s_emptyString = (char*)@new(2);
        return s_emptyString;
    }

    /// <summary>Compares like wcscmp: negative, 0 or positive.</summary>
    internal static int CStringCompare(ATL.CString* str, char* psz)
    {
        char* s = CSimpleStringGetString((ATL.CSimpleString*)str);
        while (*s == *psz && *s != 0) { s++; psz++; }
        return *s - *psz;
    }

    /// <summary>Assigns a copy of another string's characters.</summary>
    internal static ATL.CString* CStringAssign(ATL.CString* str, ATL.CString* source) => CStringSet(str, CSimpleStringGetString((ATL.CSimpleString*)source));

    internal static int CSimpleStringGetLength(ATL.CSimpleString* str)
    {
        char* s = CSimpleStringGetString(str);
        int length = 0;
        while (s[length] != 0) length++;
        return length;
    }

    internal static char CSimpleStringGetAt(ATL.CSimpleString* str, int iChar) => CSimpleStringGetString(str)[iChar];

    /// <summary>Gives the string a copy of text, freeing what it held.</summary>
    internal static ATL.CString* CStringSet(ATL.CString* str, char* text)
    {
        int length = 0;
        while (text[length] != 0) length++;
        char* copy = (char*)@new((uint)(length + 1) * 2u);
        memmove(copy, text, (uint)length * 2u);
        delete((void*)*(int*)str);
        *(int*)str = (int)copy;
        return str;
    }

    internal static ATL.CString* CStringSet(ATL.CString* str, string text)
    {
        fixed (char* p = text) return CStringSet(str, p);
    }

    internal static string CStringText(ATL.CString* str) => new string(CSimpleStringGetString((ATL.CSimpleString*)str));

    /// <summary>The class factories the module holds until exit.</summary>
    internal static readonly System.Collections.Generic.List<System.IntPtr> s_managedClassFactories = new System.Collections.Generic.List<System.IntPtr>();

    /// <summary>Releases every class factory the module holds.</summary>
    internal static void ReleaseManagedClassFactories()
    {
        lock (s_managedClassFactories)
        {
            foreach (var factory in s_managedClassFactories) delete((void*)factory);
            s_managedClassFactories.Clear();
        }
    }
}
