// Stand-in for Windows itself (user32, gdi32 and kernel32), which this machine does not have: windows,
// menus, GDI objects and icons are small-int handles with the little state that the messages sent
// to them set and read back; posted messages wait in one queue. Files, folders and INI settings are
// real, on this file system. A missing bitmap or icon is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

/// <summary>
/// Gives the program's Win32 calls a working in-memory double. Windows live in a table keyed by
/// handle, and DefWindowProcW carries the combined behaviour of several common controls. Menus and
/// GDI objects sit in tables of their own, and the Host functions let tests make windows, read
/// their state and print the screen.
/// </summary>
internal struct HWND__ { } internal struct HDC__ { } internal struct HICON__ { } internal struct HINSTANCE__ { }
internal struct HBRUSH__ { } internal struct HKEY__ { } internal struct __POSITION { }
internal struct tagPOINT { public int x, y; }
internal struct tagRECT { public int left, top, right, bottom; }
internal struct tagMSG { public int hwnd; public uint message, wParam; public int lParam, time; public tagPOINT pt; }
internal struct tagNMHDR { public int hwndFrom, idFrom, code; }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct tagDRAWITEMSTRUCT { }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct tagCREATESTRUCTW { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct tagMINMAXINFO { }
internal struct tagSCROLLINFO { public uint cbSize, fMask; public int nMin, nMax; public uint nPage; public int nPos, nTrackPos; }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct _SECURITY_ATTRIBUTES { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }

/// <summary>One window's state, as the messages sent to it set and read it.</summary>
internal sealed class HostWindow
{
    public int Handle, Id, Parent, Style, ExStyle, Object, Selection = -1, Position, RangeMin, RangeMax = 100, TicFrequency, Check, Focus, Repaints, SystemMenu, ScrollArrows;
    public bool Enabled = true, Visible, TipActive = true, Ended;
    public int Result;
    public string Text = "";
    public int[] Icons = new int[2];
    public tagSCROLLINFO Scroll;
    public readonly List<string> Items = new List<string>();
    public readonly List<int> ItemData = new List<int>(), ItemStates = new List<int>();
    public readonly List<uint> Tools = new List<uint>();
    /// <summary>The window procedure of an object with a message map; null for a plain control.</summary>
    public Func<uint, uint, long, long> Procedure;
}

internal unsafe partial class Module1
{
    static readonly object s_windowLock = new object();
    static readonly Dictionary<int, HostWindow> s_windows = new Dictionary<int, HostWindow>();
    static readonly Dictionary<int, List<(uint flags, uint id, string text)>> s_menus = new Dictionary<int, List<(uint, uint, string)>>();
    static readonly Dictionary<int, (int kind, int width, int height, uint color)> s_gdiObjects = new Dictionary<int, (int, int, int, uint)>();
    static readonly Queue<tagMSG> s_postedMessages = new Queue<tagMSG>();
    static int s_nextHandle = 0x100, s_capture, s_active;
    const int GdiBitmap = 1, GdiBrush = 2, GdiStock = 3, GdiIcon = 4;
    const int PlaceholderSize = 32;

    static int NewHandle() => Interlocked.Increment(ref s_nextHandle);

    internal static HostWindow HostFind(int hWnd)
    {
        lock (s_windowLock) return s_windows.TryGetValue(hWnd, out var w) ? w : null;
    }

    /// <summary>Makes a window: a child of parent with a control ID, or a top-level window.</summary>
    internal static HostWindow HostCreateWindow(int parent, int id, int style)
    {
        var w = new HostWindow { Handle = NewHandle(), Parent = parent, Id = id, Style = style, Visible = (style & 0x10000000) != 0 };
        lock (s_windowLock) s_windows[w.Handle] = w;
        return w;
    }

    internal static IEnumerable<HostWindow> HostChildren(int parent)
    {
        lock (s_windowLock) return s_windows.Values.Where(w => w.Parent == parent).OrderBy(w => w.Handle).ToList();
    }

    internal static void HostDestroyWindow(int hWnd)
    {
        foreach (var child in HostChildren(hWnd)) HostDestroyWindow(child.Handle);
        lock (s_windowLock) s_windows.Remove(hWnd);
        if (s_capture == hWnd) s_capture = 0;
        if (s_active == hWnd) s_active = 0;
    }

    internal static int SendMessageW(int hWnd, uint msg, uint wParam, int lParam) => (int)HostSend(hWnd, msg, wParam, lParam);
    internal static int SendMessageW(int hWnd, uint msg, uint wParam, char* lParam) => (int)HostSend(hWnd, msg, wParam, (long)lParam);
    internal static int SendMessageW(int hWnd, uint msg, uint wParam, void* lParam) => (int)HostSend(hWnd, msg, wParam, (long)lParam);

    /// <summary>Delivers a message: through the window's own procedure where it has one, else to its state.</summary>
    internal static long HostSend(int hWnd, uint msg, uint wParam, long lParam)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        return w.Procedure != null ? w.Procedure(msg, wParam, lParam) : DefWindowProcW(hWnd, msg, wParam, lParam);
    }

    /// <summary>Sends a control's notification to its parent, as WM_NOTIFY.</summary>
    static void HostNotify(HostWindow w, int code)
    {
        var header = new tagNMHDR { hwndFrom = w.Handle, idFrom = w.Id, code = code };
        HostSend(w.Parent, WM_NOTIFY, (uint)w.Id, (long)&header);
    }

    static string HostString(long text) => text == 0 ? "" : new string((char*)text);

    static int HostCopyString(string text, char* buffer, int size)
    {
        if (buffer == null || size <= 0) return text.Length;
        int n = Math.Min(text.Length, size - 1);
        for (int i = 0; i < n; i++) buffer[i] = text[i];
        buffer[n] = '\0';
        return n;
    }

    /// <summary>The default handling: what each message sets in, or reads from, the window's state.</summary>
    internal static long DefWindowProcW(int hWnd, uint msg, uint wParam, long lParam)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        int item = (int)wParam;
        int* record = (int*)lParam;
        lock (w)
        {
            bool validItem = item >= 0 && item < w.Items.Count;
            switch (msg)
            {
                case 0x000C: w.Text = HostString(lParam); return 1;                                  // WM_SETTEXT
                case 0x000D: return HostCopyString(w.Text, (char*)lParam, item);                     // WM_GETTEXT
                case 0x000E: return w.Text.Length;                                                   // WM_GETTEXTLENGTH
                case 0x007F: return w.Icons[wParam & 1];                                             // WM_GETICON
                case 0x0080: { int old = w.Icons[wParam & 1]; w.Icons[wParam & 1] = (int)lParam; return old; } // WM_SETICON
                case 0x00F0: return w.Check;                                                         // BM_GETCHECK
                case 0x00F1: w.Check = item; return 0;                                               // BM_SETCHECK
                case 0x0143: w.Items.Add(HostString(lParam)); w.ItemData.Add(0); w.ItemStates.Add(0); return w.Items.Count - 1; // CB_ADDSTRING
                case 0x0144:                                                                         // CB_DELETESTRING
                    if (!validItem) return -1;
                    w.Items.RemoveAt(item); w.ItemData.RemoveAt(item); w.ItemStates.RemoveAt(item);
                    if (w.Selection >= w.Items.Count) w.Selection = -1;
                    return w.Items.Count;
                case 0x0146: case 0x1004: case 0x1304: return w.Items.Count;                         // CB_GETCOUNT, LVM_GETITEMCOUNT, TCM_GETITEMCOUNT
                case 0x0147: case 0x130B: return w.Selection;                                        // CB_GETCURSEL, TCM_GETCURSEL
                case 0x0148: return validItem ? HostCopyString(w.Items[item], (char*)lParam, int.MaxValue) : -1; // CB_GETLBTEXT
                case 0x014B: w.Items.Clear(); w.ItemData.Clear(); w.ItemStates.Clear(); w.Selection = -1; return 0; // CB_RESETCONTENT
                case 0x014E: case 0x130C:                                                            // CB_SETCURSEL, TCM_SETCURSEL
                    { int old = w.Selection; w.Selection = validItem ? item : -1; return msg == 0x130C ? old : w.Selection; }
                case 0x0150: return validItem ? w.ItemData[item] : -1;                               // CB_GETITEMDATA
                case 0x0151: if (!validItem) return -1; w.ItemData[item] = (int)lParam; return 0;    // CB_SETITEMDATA
                case 0x0400: return w.Position;                                                      // TBM_GETPOS
                case 0x0401: w.TipActive = wParam != 0; return 0;                                    // TTM_ACTIVATE
                case 0x0405: w.Position = Math.Max(w.RangeMin, Math.Min(w.RangeMax, (int)lParam)); return 0; // TBM_SETPOS
                case 0x0406: w.RangeMin = (short)lParam; w.RangeMax = (short)(lParam >> 16); return 0; // TBM_SETRANGE
                case 0x0414: w.TicFrequency = item; return 0;                                        // TBM_SETTICFREQ
                case 0x0432: w.Tools.Add((uint)record[3]); return 1;                                 // TTM_ADDTOOLW: uId at 12
                case 0x046F: w.RangeMin = item; w.RangeMax = (int)lParam; return 0;                  // UDM_SETRANGE32
                case 0x1008: return DefWindowProcW(hWnd, 0x0144, wParam, lParam) >= 0 ? 1 : 0;      // LVM_DELETEITEM
                case 0x1009: goto case 0x014B;                                                       // LVM_DELETEALLITEMS
                case 0x100C:                                                                         // LVM_GETNEXTITEM
                    for (int i = item + 1; i < w.Items.Count; i++)
                        if ((lParam & 0xFFFF) == 0 || (w.ItemStates[i] & (int)lParam) != 0) return i;
                    return -1;
                case 0x102B:                                                                         // LVM_SETITEMSTATE: state at 12, mask at 16
                    for (int i = 0; i < w.Items.Count; i++)
                        if (item == -1 || i == item) w.ItemStates[i] = (w.ItemStates[i] & ~record[4]) | (record[3] & record[4]);
                    return validItem || item == -1 ? 1 : 0;
                case 0x102C: return validItem ? w.ItemStates[item] & (int)lParam : 0;                // LVM_GETITEMSTATE
                case 0x104D:                                                                         // LVM_INSERTITEMW: iItem at 4, pszText at 20
                    {
                        int at = Math.Max(0, Math.Min(record[1], w.Items.Count));
                        w.Items.Insert(at, HostString(record[5])); w.ItemData.Insert(at, 0); w.ItemStates.Insert(at, 0);
                        return at;
                    }
                case 0x1073: return validItem ? HostCopyString(w.Items[item], (char*)record[5], record[6]) : 0; // LVM_GETITEMTEXTW
                case 0x132F: return w.Focus;                                                         // TCM_GETCURFOCUS
                case 0x1330:                                                                         // TCM_SETCURFOCUS: selects the tab and tells the parent
                    if (!validItem) return 0;
                    w.Focus = item;
                    if (w.Selection == item) return 0;
                    w.Selection = item;
                    break;
                case 0x133E:                                                                         // TCM_INSERTITEMW: pszText at 12
                    {
                        int at = Math.Max(0, Math.Min(item, w.Items.Count));
                        w.Items.Insert(at, HostString(record[3])); w.ItemData.Insert(at, record[6]); w.ItemStates.Insert(at, 0);
                        if (w.Selection < 0) w.Selection = 0;
                        else if (at <= w.Selection) w.Selection++;
                        return at;
                    }
                default: return 0;
            }
        }
        HostNotify(w, -551);                                                                         // TCN_SELCHANGE
        return 0;
    }

    /// <summary>
    /// A zero or unknown hWnd fails here. Windows instead posts a zero hWnd to the calling thread's
    /// queue, and it keeps one queue per thread rather than one shared queue.
    /// </summary>
    internal static int PostMessageW(int hWnd, uint msg, uint wParam, int lParam)
    {
        if (HostFind(hWnd) == null) return 0;
        lock (s_postedMessages)
        {
            s_postedMessages.Enqueue(new tagMSG { hwnd = hWnd, message = msg, wParam = wParam, lParam = lParam });
            Monitor.PulseAll(s_postedMessages);
        }
        return 1;
    }

    /// <summary>Takes the next posted message; waits while more can still arrive (moreCanArrive says so).</summary>
    internal static bool HostGetMessage(out tagMSG message, Func<bool> moreCanArrive)
    {
        lock (s_postedMessages)
        {
            while (s_postedMessages.Count == 0)
            {
                if (!moreCanArrive()) { message = default; return false; }
                Monitor.Wait(s_postedMessages, 50);
            }
            message = s_postedMessages.Dequeue();
            return true;
        }
    }

    internal static void HostWakeMessageLoop()
    {
        lock (s_postedMessages) Monitor.PulseAll(s_postedMessages);
    }

    /// <summary>
    /// Only counts a repaint. A zero hWnd fails here, unlike Windows, which then invalidates every
    /// window.
    /// </summary>
    internal static int InvalidateRect(int hWnd, void* lpRect, int bErase)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        Interlocked.Increment(ref w.Repaints);
        return 1;
    }

    internal static int GetWindowLongW(int hWnd, int nIndex)
    {
        var w = HostFind(hWnd);
        return w == null ? 0 : nIndex == -16 ? w.Style : nIndex == -20 ? w.ExStyle : nIndex == -12 ? w.Id : 0;
    }

    internal static int SetWindowLongW(int hWnd, int nIndex, int dwNewLong)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        int old = GetWindowLongW(hWnd, nIndex);
        if (nIndex == -16) { w.Style = dwNewLong; w.Visible = (dwNewLong & 0x10000000) != 0; }
        else if (nIndex == -20) w.ExStyle = dwNewLong;
        else if (nIndex == -12) w.Id = dwNewLong;
        return old;
    }

    internal static int SetCapture(int hWnd) { int old = s_capture; s_capture = hWnd; return old; }
    internal static int GetCapture() => s_capture;
    internal static int ReleaseCapture() { s_capture = 0; return 1; }
    internal static int SetActiveWindow(int hWnd) { int old = s_active; if (HostFind(hWnd) != null) s_active = hWnd; return old; }
    internal static int GetActiveWindow() => s_active;
    internal static int IsIconic(int hWnd) => (GetWindowLongW(hWnd, -16) & 0x20000000) != 0 ? 1 : 0;

    /// <summary>
    /// wSBflags is ignored because each window keeps one scroll state, where Windows keeps separate
    /// horizontal, vertical and control scroll bars. The same holds for nBar in the scroll
    /// functions below.
    /// </summary>
    internal static int EnableScrollBar(int hWnd, uint wSBflags, uint wArrows)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        w.ScrollArrows = (int)wArrows;
        return 1;
    }

    internal static int SetScrollPos(int hWnd, int nBar, int nPos, int bRedraw)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        int old = w.Scroll.nPos;
        w.Scroll.nPos = Math.Max(w.Scroll.nMin, Math.Min(w.Scroll.nMax, nPos));
        if (bRedraw != 0) w.Repaints++;
        return old;
    }

    /// <summary>Copies the parts of the scroll state that fMask names (range 1, page 2, position 4).</summary>
    internal static int GetScrollInfo(int hWnd, int nBar, tagSCROLLINFO* info)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        if ((info->fMask & 1) != 0) { info->nMin = w.Scroll.nMin; info->nMax = w.Scroll.nMax; }
        if ((info->fMask & 2) != 0) info->nPage = w.Scroll.nPage;
        if ((info->fMask & 4) != 0) info->nPos = w.Scroll.nPos;
        return 1;
    }

    /// <summary>
    /// The position is clamped to nMax here, whereas Windows clamps it to nMax minus the page size
    /// plus one when a page is set.
    /// </summary>
    internal static int SetScrollInfo(int hWnd, int nBar, tagSCROLLINFO* info, int bRedraw)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        if ((info->fMask & 1) != 0) { w.Scroll.nMin = info->nMin; w.Scroll.nMax = info->nMax; }
        if ((info->fMask & 2) != 0) w.Scroll.nPage = info->nPage;
        if ((info->fMask & 4) != 0) w.Scroll.nPos = info->nPos;
        w.Scroll.nPos = Math.Max(w.Scroll.nMin, Math.Min(w.Scroll.nMax, w.Scroll.nPos));
        if (bRedraw != 0) w.Repaints++;
        return w.Scroll.nPos;
    }

    /// <summary>
    /// Draws nothing: it only reports whether hIcon names an icon object.
    /// </summary>
    internal static int DrawIcon(int hDC, int x, int y, HICON__* hIcon)
    {
        lock (s_gdiObjects) return s_gdiObjects.TryGetValue((int)hIcon, out var o) && o.kind == GdiIcon ? 1 : 0;
    }

    // Menus: each a list of items (flags, ID or submenu, text).
    const uint MF_BYPOSITION = 0x400, MF_POPUP = 0x10, MF_CHECKED = 8;

    static List<(uint flags, uint id, string text)> MenuItems(int hMenu)
    {
        lock (s_menus) return s_menus.TryGetValue(hMenu, out var items) ? items : null;
    }

    /// <summary>
    /// By command ID this searches only the menu's own items and skips popups, unlike Windows,
    /// which also looks inside submenus.
    /// </summary>
    static int MenuFind(List<(uint flags, uint id, string text)> items, uint item, uint flags)
    {
        if (items == null) return -1;
        if ((flags & MF_BYPOSITION) != 0) return item < items.Count ? (int)item : -1;
        return items.FindIndex(i => (i.flags & MF_POPUP) == 0 && i.id == item);
    }

    internal static int CreateMenu()
    {
        int h = NewHandle();
        lock (s_menus) s_menus[h] = new List<(uint, uint, string)>();
        return h;
    }

    /// <summary>This program's menu resources are not here, so a loaded menu starts empty.</summary>
    internal static int LoadMenuW(HINSTANCE__* hInstance, ushort id) => CreateMenu();

    internal static int GetSubMenu(int hMenu, int nPos)
    {
        var items = MenuItems(hMenu);
        return items != null && nPos >= 0 && nPos < items.Count && (items[nPos].flags & MF_POPUP) != 0 ? (int)items[nPos].id : 0;
    }

    internal static uint CheckMenuItem(int hMenu, uint uIDCheckItem, uint uCheck)
    {
        var items = MenuItems(hMenu);
        int at = MenuFind(items, uIDCheckItem, uCheck);
        if (at < 0) return 0xFFFFFFFF;
        var i = items[at];
        items[at] = ((i.flags & ~MF_CHECKED) | (uCheck & MF_CHECKED), i.id, i.text);
        return i.flags & MF_CHECKED;
    }

    internal static int ModifyMenuW(int hMnu, uint uPosition, uint uFlags, uint uIDNewItem, char* lpNewItem)
    {
        var items = MenuItems(hMnu);
        int at = MenuFind(items, uPosition, uFlags);
        if (at < 0) return 0;
        items[at] = (uFlags & ~MF_BYPOSITION, uIDNewItem, HostString((long)lpNewItem));
        return 1;
    }

    internal static uint GetMenuItemID(int hMenu, int nPos)
    {
        var items = MenuItems(hMenu);
        return items == null || nPos < 0 || nPos >= items.Count || (items[nPos].flags & MF_POPUP) != 0 ? 0xFFFFFFFF : items[nPos].id;
    }

    internal static int GetMenuItemCount(int hMenu) => MenuItems(hMenu)?.Count ?? -1;

    internal static int GetMenuStringW(int hMenu, uint uIDItem, char* lpString, int cchMax, uint flags)
    {
        var items = MenuItems(hMenu);
        int at = MenuFind(items, uIDItem, flags);
        return at < 0 ? 0 : HostCopyString(items[at].text, lpString, cchMax);
    }

    internal static int RemoveMenu(int hMenu, uint uPosition, uint uFlags)
    {
        var items = MenuItems(hMenu);
        int at = MenuFind(items, uPosition, uFlags);
        if (at < 0) return 0;
        items.RemoveAt(at);
        return 1;
    }

    internal static int AppendMenuW(int hMenu, uint uFlags, uint uIDNewItem, char* lpNewItem)
    {
        var items = MenuItems(hMenu);
        if (items == null) return 0;
        items.Add((uFlags, uIDNewItem, HostString((long)lpNewItem)));
        return 1;
    }

    /// <summary>The window's system menu, made with its Close entry on first use; bRevert makes it anew.</summary>
    internal static int GetSystemMenu(int hWnd, int bRevert)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        if (w.SystemMenu == 0 || bRevert != 0)
        {
            w.SystemMenu = CreateMenu();
            // Windows' default system menu also holds items such as Restore, Move, Size, Minimize
            // and Maximize, depending on the style; here it holds only Close.
            fixed (char* close = "Close") AppendMenuW(w.SystemMenu, 0, 0xF060, close);
        }
        return bRevert != 0 ? 0 : w.SystemMenu;
    }

    // GDI objects and resources.
    static int GdiAdd(int kind, int width, int height, uint color)
    {
        int h = NewHandle();
        lock (s_gdiObjects) s_gdiObjects[h] = (kind, width, height, color);
        return h;
    }

    /// <summary>A stock object's handle: the same one for each index.</summary>
    internal static int GetStockObject(int i)
    {
        lock (s_gdiObjects)
        {
            foreach (var o in s_gdiObjects) if (o.Value.kind == GdiStock && o.Value.color == (uint)i) return o.Key;
        }
        // Any index gets a handle, whereas Windows returns null for an index that names no stock
        // object.
        return GdiAdd(GdiStock, 0, 0, (uint)i);
    }

    internal static HBRUSH__* CreateSolidBrush(uint color) => (HBRUSH__*)GdiAdd(GdiBrush, 0, 0, color);

    /// <summary>The program's bitmaps are not here: each loads as a blank placeholder.</summary>
    internal static int LoadBitmapW(HINSTANCE__* hInstance, ushort id) => GdiAdd(GdiBitmap, PlaceholderSize, PlaceholderSize, 0);
    internal static HICON__* LoadIconW(HINSTANCE__* hInstance, ushort id) => (HICON__*)GdiAdd(GdiIcon, PlaceholderSize, PlaceholderSize, 0);
    internal static HICON__* LoadCursorW(HINSTANCE__* hInstance, ushort id) => (HICON__*)GdiAdd(GdiIcon, PlaceholderSize, PlaceholderSize, 0);

    internal static int DeleteObject(int ho)
    {
        lock (s_gdiObjects) return s_gdiObjects.TryGetValue(ho, out var o) && o.kind != GdiStock && s_gdiObjects.Remove(ho) ? 1 : 0;
    }

    internal static bool GdiObjectExists(int h)
    {
        lock (s_gdiObjects) return s_gdiObjects.ContainsKey(h);
    }

    /// <summary>Fills a 32-bit BITMAP (type, width, height, width bytes, planes, bits) or LOGBRUSH (style, colour).</summary>
    internal static int GetObjectW(int h, int c, void* pv)
    {
        (int kind, int width, int height, uint color) o;
        lock (s_gdiObjects) if (!s_gdiObjects.TryGetValue(h, out o)) return 0;
        int* fields = (int*)pv;
        if (o.kind == GdiBitmap && c >= 24)
        {
            fields[0] = 0; fields[1] = o.width; fields[2] = o.height; fields[3] = o.width * 4; fields[4] = 1 | 32 << 16; fields[5] = 0;
            return 24;
        }
        if (o.kind == GdiBrush && c >= 12)
        {
            fields[0] = 0; fields[1] = (int)o.color; fields[2] = 0;
            return 12;
        }
        return 0;
    }

    /// <summary>The code reads some handles through a pointer: only its low 32 bits are the handle.</summary>
    internal static int GetObjectW(void* h, int c, void* pv) => GetObjectW((int)(long)h, c, pv);

    // Kernel.
    /// <summary>Windows NT's version word: the high bit clear.</summary>
    internal static uint GetVersion() => 0x1DB10106u;
    internal static void Sleep(uint dwMilliseconds) => Thread.Sleep((int)dwMilliseconds);
    internal static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection) => new Span<byte>(lpCriticalSection, sizeof(_RTL_CRITICAL_SECTION)).Clear();

    internal static uint GetCurrentDirectoryW(uint nBufferLength, char* lpBuffer)
    {
        string dir = Directory.GetCurrentDirectory();
        return nBufferLength > dir.Length ? (uint)HostCopyString(dir, lpBuffer, (int)nBufferLength) : (uint)dir.Length + 1;
    }

    internal static int CreateDirectoryW(char* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
    {
        string path = new string(lpPathName);
        if (Directory.Exists(path) || File.Exists(path)) return 0;
        // Directory.CreateDirectory also makes any missing parent folders, where CreateDirectoryW
        // fails if the parent does not exist.
        try { Directory.CreateDirectory(path); return 1; } catch (IOException) { return 0; } catch (UnauthorizedAccessException) { return 0; }
    }

    internal static int DeleteFileW(char* lpFileName)
    {
        string path = new string(lpFileName);
        if (!File.Exists(path)) return 0;
        try { File.Delete(path); return 1; } catch (IOException) { return 0; } catch (UnauthorizedAccessException) { return 0; }
    }

    /// <summary>A key's value from an INI file (sections and keys in any case), or null.</summary>
    static string IniRead(string file, string section, string key)
    {
        if (!File.Exists(file)) return null;
        string current = null;
        foreach (var raw in File.ReadAllLines(file))
        {
            string line = raw.Trim();
            if (line.StartsWith("[") && line.EndsWith("]")) current = line.Substring(1, line.Length - 2).Trim();
            else if (current != null && string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && line.IndexOf('=') > 0
                     && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                return line.Substring(line.IndexOf('=') + 1).Trim();
        }
        return null;
    }

    /// <summary>
    /// A null section or key reads as an empty name here, where Windows then lists the section or
    /// key names. A file name without a path is read from the current folder, not the Windows
    /// folder.
    /// </summary>
    internal static uint GetPrivateProfileStringW(char* lpAppName, char* lpKeyName, char* lpDefault, char* lpReturnedString, uint nSize, char* lpFileName)
    {
        string value = IniRead(new string(lpFileName), new string(lpAppName), new string(lpKeyName)) ?? HostString((long)lpDefault);
        return (uint)HostCopyString(value, lpReturnedString, (int)nSize);
    }

    internal static uint GetPrivateProfileIntW(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
    {
        string value = IniRead(new string(lpFileName), new string(lpAppName), new string(lpKeyName));
        if (value == null) return (uint)nDefault;
        int end = value.StartsWith("-") ? 1 : 0;
        while (end < value.Length && char.IsDigit(value[end])) end++;
        return int.TryParse(value.Substring(0, end), out int n) ? (uint)n : 0u;
    }

    /// <summary>The screen: each top-level window, then its controls, one line each.</summary>
    internal static string HostScreen(Func<HostWindow, string> describe)
    {
        var screen = new StringBuilder();
        foreach (var top in HostChildren(0))
        {
            screen.AppendLine($"window '{top.Text}' {(top.Visible ? "shown" : "hidden")}{(top.Handle == s_active ? " active" : "")}{describe(top)}");
            foreach (var c in HostChildren(top.Handle))
            {
                string content = c.Items.Count > 0 ? $" selection {c.Selection} of {c.Items.Count}" : c.Text.Length > 0 ? $" '{c.Text}'" : "";
                screen.AppendLine($"  control {c.Id} {(c.Enabled ? "enabled" : "disabled")} {(c.Visible ? "shown" : "hidden")}{content}{describe(c)}");
            }
        }
        return screen.ToString();
    }
}
