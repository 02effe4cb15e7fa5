// Stand-in for MFC: the members the program calls (CWnd::Default as WndDefault, and so on), dialog
// creation, the modal loop, threads, and message dispatch through each class's message map. A C++
// object's vtable becomes its class table: a small number at offset 0 that names an AfxClass.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CObject { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CWnd { }
[StructLayout(LayoutKind.Sequential, Size = 148)] internal struct CDialog { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDC { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CGdiObject { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CBitmap { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CBrush { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CMenu { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CButton { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CComboBox { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CListCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CSliderCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CSpinButtonCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CTabCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CToolTipCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CScrollBar { }
[StructLayout(LayoutKind.Sequential, Size = 236)] internal struct CFileDialog { }
[StructLayout(LayoutKind.Sequential, Size = 176)] internal struct CWinApp { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CStringArray { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CByteArray { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CDWordArray { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CWordArray { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CException { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CFileStatus { }
internal struct AFX_EXCEPTION_LINK { public int m_pLinkPrev, m_pException; }
internal struct CDataExchange { public int m_bSaveAndValidate, m_pDlgWnd; }
internal struct CPoint { public int x, y; }
internal struct CSize { public int cx, cy; }
internal struct CRect { public int left, top, right, bottom; }
/// <summary>An archive over a memory buffer: start, current and end at 4, 8 and 12; bit 0 of the mode at 24 set when loading.</summary>
[StructLayout(LayoutKind.Explicit, Size = 28)]
internal struct CArchive { [FieldOffset(4)] public int m_lpBufStart; [FieldOffset(8)] public int m_lpBufCur; [FieldOffset(12)] public int m_lpBufMax; [FieldOffset(24)] public int m_nMode; }
internal unsafe struct AFX_MSGMAP { public AFX_MSGMAP* pBaseMap; public AFX_MSGMAP_ENTRY* lpEntries; }
internal unsafe struct AFX_MSGMAP_ENTRY { public uint nMessage, nCode, nID, nLastID; public AfxSig nSig; public void* pfn; }

/// <summary>How a map entry's handler is called (after the object): the MFC signature codes this program uses.</summary>
internal enum AfxSig { end, v, bD, hDWw, vwp, lwl, vNMHDRpl, iCREATE, vOWNER, vwii, vwl, hv }

internal class CArchiveException : Exception { public readonly int Cause; public CArchiveException(int cause) : base("archive exception " + cause) { Cause = cause; } }
internal class CInvalidArgException : Exception { public CInvalidArgException() : base("invalid argument") { } }

/// <summary>What a C++ object's vtable gives MFC: the dialog template's style and the class's virtual members.</summary>
internal unsafe sealed class AfxClass
{
    public int Size, Style;
    /// <summary>The virtual members, each taking the object first: GetMessageMap, DoDataExchange, OnInitDialog, PreTranslateMessage, PreSubclassWindow.</summary>
    public void* GetMessageMap, DoDataExchange, OnInitDialog, PreTranslateMessage, PreSubclassWindow;
    /// <summary>What the screen shows of the object beyond its window.</summary>
    public Func<IntPtr, string> Describe;
}

internal unsafe partial class Module1
{
    static readonly List<AfxClass> s_classes = new List<AfxClass> { null };
    static readonly Dictionary<int, IntPtr> s_temporaryWindows = new Dictionary<int, IntPtr>();
    internal static int s_programThreads;
    static int s_modalDepth;
    static void* s_moduleState;
    [ThreadStatic] static int s_currentHwnd;
    [ThreadStatic] static uint s_currentMessage, s_currentWParam;
    [ThreadStatic] static long s_currentLParam;
    [ThreadStatic] internal static int s_exceptionLinkTop;
    internal static string s_lastMessageBox;

    internal static int AfxRegisterClass(AfxClass c)
    {
        lock (s_classes) { s_classes.Add(c); return s_classes.Count - 1; }
    }

    internal static AfxClass AfxClassOf(void* obj)
    {
        int id = obj == null ? 0 : *(int*)obj;
        lock (s_classes) return id > 0 && id < s_classes.Count ? s_classes[id] : null;
    }

    /// <summary>operator new and the constructor: a zeroed block of the class's size with its class table.</summary>
    internal static void* AfxNew(int classId)
    {
        void* obj = @new((uint)s_classes[classId].Size);
        *(int*)obj = classId;
        return obj;
    }

    internal static AFX_MSGMAP_ENTRY AfxEntry(uint message, uint code, uint id, AfxSig sig, void* pfn)
        => new AFX_MSGMAP_ENTRY { nMessage = message, nCode = code, nID = id, nLastID = id, nSig = sig, pfn = pfn };

    /// <summary>A message map: its entries copied to the heap, ended by an AfxSig.end entry.</summary>
    internal static AFX_MSGMAP* AfxMessageMap(AFX_MSGMAP* baseMap, params AFX_MSGMAP_ENTRY[] entries)
    {
        var map = (AFX_MSGMAP*)@new((uint)sizeof(AFX_MSGMAP));
        map->pBaseMap = baseMap;
        map->lpEntries = (AFX_MSGMAP_ENTRY*)@new((uint)(sizeof(AFX_MSGMAP_ENTRY) * (entries.Length + 1)));
        for (int i = 0; i < entries.Length; i++) map->lpEntries[i] = entries[i];
        return map;
    }

    /// <summary>Joins an object to its window, as SubclassWindow does: the handle at +32, messages through its map.</summary>
    internal static void AfxAttach(void* obj, int hWnd)
    {
        var w = HostFind(hWnd);
        *(int*)((byte*)obj + 32) = hWnd;
        w.Object = (int)obj;
        var c = AfxClassOf(obj);
        if (c?.GetMessageMap != null) w.Procedure = (m, wp, lp) => AfxWndProc(obj, m, wp, lp);
        if (c?.PreSubclassWindow != null) ((delegate*<void*, void>)c.PreSubclassWindow)(obj); else WndPreSubclassWindow((CWnd*)obj);
    }

    static AFX_MSGMAP_ENTRY* AfxFindEntry(AFX_MSGMAP* map, uint message, uint code, uint id)
    {
        for (; map != null; map = map->pBaseMap)
            for (var e = map->lpEntries; e->nSig != AfxSig.end; e++)
                if (e->nMessage == message && e->nCode == code && id >= e->nID && id <= e->nLastID) return e;
        return null;
    }

    /// <summary>The window procedure of every object with a message map.</summary>
    internal static long AfxWndProc(void* obj, uint message, uint wParam, long lParam)
    {
        int hWnd = *(int*)((byte*)obj + 32);
        int savedHwnd = s_currentHwnd; uint savedMessage = s_currentMessage, savedWParam = s_currentWParam; long savedLParam = s_currentLParam;
        s_currentHwnd = hWnd; s_currentMessage = message; s_currentWParam = wParam; s_currentLParam = lParam;
        try { return AfxDispatch(obj, hWnd, message, wParam, lParam); }
        finally { s_currentHwnd = savedHwnd; s_currentMessage = savedMessage; s_currentWParam = savedWParam; s_currentLParam = savedLParam; }
    }

    static long AfxDispatch(void* obj, int hWnd, uint message, uint wParam, long lParam)
    {
        var c = AfxClassOf(obj);
        uint code = 0, id = 0, mapMessage = message;
        if (message == WM_COMMAND) { code = wParam >> 16; id = wParam & 0xFFFF; }
        else if (message == WM_NOTIFY) { code = (uint)((tagNMHDR*)lParam)->code; id = (uint)((tagNMHDR*)lParam)->idFrom; }
        else if (message >= 0x0132 && message <= 0x0138) mapMessage = WM_CTLCOLOR;                   // WM_CTLCOLORxxx
        var e = AfxFindEntry(((delegate*<void*, AFX_MSGMAP*>)c.GetMessageMap)(obj), mapMessage, code, id);
        if (e == null)
        {
            if (message == 0x0110) return c.OnInitDialog != null ? ((delegate*<void*, int>)c.OnInitDialog)(obj) : DialogOnInitDialog((CDialog*)obj); // WM_INITDIALOG
            if (message == WM_COMMAND && code == 0 && (id == 1 || id == 2) && c.Style != 0) { DialogEndDialog((CDialog*)obj, (int)id); return 0; } // IDOK, IDCANCEL
            return DefWindowProcW(hWnd, message, wParam, lParam);
        }
        void* f = e->pfn;
        CPoint point = new CPoint { x = (short)lParam, y = (short)(lParam >> 16) };
        switch (e->nSig)
        {
            case AfxSig.v: ((delegate*<void*, void>)f)(obj); return 0;
            case AfxSig.bD: case AfxSig.hDWw:
                {
                    var dc = (CDC*)@new((uint)sizeof(CDC));
                    *(int*)((byte*)dc + 4) = (int)wParam;
                    try
                    {
                        return e->nSig == AfxSig.bD ? ((delegate*<void*, CDC*, int>)f)(obj, dc)
                            : (long)((delegate*<void*, CDC*, CWnd*, uint, HBRUSH__*>)f)(obj, dc, WndFromHandle((int)lParam), message - 0x0132);
                    }
                    finally { delete(dc); }
                }
            case AfxSig.vwp: ((delegate*<void*, uint, CPoint, void>)f)(obj, wParam, point); return 0;
            case AfxSig.lwl: return ((delegate*<void*, uint, int, int>)f)(obj, wParam, (int)lParam);
            case AfxSig.vNMHDRpl: { int result = 0; ((delegate*<void*, tagNMHDR*, int*, void>)f)(obj, (tagNMHDR*)lParam, &result); return result; }
            case AfxSig.iCREATE: return ((delegate*<void*, tagCREATESTRUCTW*, int>)f)(obj, (tagCREATESTRUCTW*)lParam);
            case AfxSig.vOWNER: ((delegate*<void*, int, tagDRAWITEMSTRUCT*, void>)f)(obj, (int)wParam, (tagDRAWITEMSTRUCT*)lParam); return 1;
            case AfxSig.vwii: ((delegate*<void*, uint, int, int, void>)f)(obj, wParam, point.x, point.y); return 0;
            case AfxSig.vwl: ((delegate*<void*, uint, int, void>)f)(obj, wParam, (int)lParam); return 0;
            case AfxSig.hv: return (int)(long)((delegate*<void*, HICON__*>)f)(obj);
            default: return 0;
        }
    }

    /// <summary>CWnd::Default: the default handling of the message being handled.</summary>
    internal static int WndDefault(CWnd* window) => (int)DefWindowProcW(s_currentHwnd, s_currentMessage, s_currentWParam, s_currentLParam);

    /// <summary>CWnd::FromHandle: the attached object, or a temporary CWnd for the handle.</summary>
    internal static CWnd* WndFromHandle(int hWnd)
    {
        var w = HostFind(hWnd);
        if (w == null) return null;
        if (w.Object != 0) return (CWnd*)w.Object;
        lock (s_temporaryWindows)
        {
            if (!s_temporaryWindows.TryGetValue(hWnd, out var temporary))
            {
                temporary = (IntPtr)@new((uint)sizeof(CWnd));
                *(int*)((byte*)temporary + 32) = hWnd;
                s_temporaryWindows[hWnd] = temporary;
            }
            return (CWnd*)temporary;
        }
    }

    /// <summary>CMenu::FromHandle: a temporary CMenu holding the handle at +4.</summary>
    internal static CMenu* MenuFromHandle(int hMenu)
    {
        if (hMenu == 0) return null;
        var menu = (CMenu*)@new((uint)sizeof(CMenu));
        *(int*)((byte*)menu + 4) = hMenu;
        return menu;
    }

    internal static int MenuAttach(CMenu* menu, int hMenu)
    {
        *(int*)((byte*)menu + 4) = hMenu;
        return hMenu != 0 ? 1 : 0;
    }

    static int Hwnd(void* window) => *(int*)((byte*)window + 32);

    internal static void WndSetWindowText(CWnd* window, char* lpszString) => SendMessageW(Hwnd(window), 0x000C, 0, lpszString);

    internal static int WndShowWindow(CWnd* window, int nCmdShow)
    {
        var w = HostFind(Hwnd(window));
        if (w == null) return 0;
        bool wasVisible = w.Visible;
        w.Visible = nCmdShow != 0;
        w.Style = w.Visible ? w.Style | 0x10000000 : w.Style & ~0x10000000;
        return wasVisible ? 1 : 0;
    }

    internal static int WndEnableWindow(CWnd* window, int bEnable)
    {
        var w = HostFind(Hwnd(window));
        if (w == null) return 0;
        bool wasDisabled = !w.Enabled;
        w.Enabled = bEnable != 0;
        return wasDisabled ? 1 : 0;
    }

    internal static int WndGetDlgCtrlID(CWnd* window) => GetWindowLongW(Hwnd(window), -12);

    static HBRUSH__* s_dialogBrush;

    /// <summary>The default colour for a control: the dialog face brush.</summary>
    internal static HBRUSH__* WndOnCtlColor(CWnd* window, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        if (s_dialogBrush == null) s_dialogBrush = CreateSolidBrush(0xF0F0F0);
        return s_dialogBrush;
    }

    static readonly Dictionary<int, int> s_backgroundModes = new Dictionary<int, int>();

    /// <summary>CDC::SetBkMode on the DC's handle at +4; gives the old mode (OPAQUE, 2, at first).</summary>
    internal static int DcSetBkMode(CDC* dc, int nBkMode)
    {
        int hDC = *(int*)((byte*)dc + 4);
        lock (s_backgroundModes)
        {
            int old = s_backgroundModes.TryGetValue(hDC, out int mode) ? mode : 2;
            s_backgroundModes[hDC] = nBkMode;
            return old;
        }
    }

    /// <summary>CDialog::PreTranslateMessage: Escape and Enter end the dialog (IDCANCEL, IDOK).</summary>
    internal static int DialogPreTranslateMessage(CDialog* dialog, tagMSG* pMsg)
    {
        if (pMsg->message == 0x0100 && (pMsg->wParam == 27 || pMsg->wParam == 13))
        {
            HostSend(Hwnd(dialog), WM_COMMAND, pMsg->wParam == 27 ? 2u : 1u, 0);
            return 1;
        }
        return 0;
    }

    /// <summary>CDialog::OnInitDialog: UpdateData(FALSE), which runs the class's DoDataExchange.</summary>
    internal static int DialogOnInitDialog(CDialog* dialog)
    {
        var dx = new CDataExchange { m_bSaveAndValidate = 0, m_pDlgWnd = (int)dialog };
        var c = AfxClassOf(dialog);
        if (c?.DoDataExchange != null) ((delegate*<void*, CDataExchange*, void>)c.DoDataExchange)(dialog, &dx);
        return 1;
    }

    internal static int WndOnCreate(CWnd* window, tagCREATESTRUCTW* cs) => WndDefault(window);

    /// <summary>CWnd::PreSubclassWindow: nothing for a plain window.</summary>
    internal static void WndPreSubclassWindow(CWnd* window) { }

    internal static void WndOnDestroy(CWnd* window) => WndDefault(window);

    /// <summary>CDialog::EndDialog: the modal loop ends with this result.</summary>
    internal static void DialogEndDialog(CDialog* dialog, int nResult) => EndDialog(Hwnd(dialog), nResult);

    internal static int EndDialog(int hWnd, int nResult)
    {
        var w = HostFind(hWnd);
        if (w == null) return 0;
        w.Result = nResult;
        w.Ended = true;
        HostWakeMessageLoop();
        return 1;
    }

    /// <summary>CWnd::MessageBox: nobody is here to answer, so it shows the text and takes the default button.</summary>
    internal static int WndMessageBoxW(CWnd* window, char* lpszText, char* lpszCaption, uint nType)
    {
        s_lastMessageBox = new string(lpszText);
        Console.WriteLine("[message] " + s_lastMessageBox);
        switch (nType & 0xF)
        {
            case 2: return 3;           // MB_ABORTRETRYIGNORE: IDABORT
            case 3: case 4: return 6;   // MB_YESNOCANCEL, MB_YESNO: IDYES
            case 5: return 4;           // MB_RETRYCANCEL: IDRETRY
            default: return 1;          // IDOK
        }
    }

    static int GdiHandle(CGdiObject* obj) => *(int*)((byte*)obj + 4);

    internal static int GdiObjectAttach(CGdiObject* obj, void* hObject)
    {
        *(int*)((byte*)obj + 4) = (int)(long)hObject;
        return hObject != null ? 1 : 0;
    }

    internal static int GdiObjectDeleteObject(CGdiObject* obj)
    {
        int h = GdiHandle(obj);
        if (h == 0) return 0;
        *(int*)((byte*)obj + 4) = 0;
        return DeleteObject(h);
    }

    internal static int CBitmapLoadBitmap(CBitmap* bitmap, uint nIDResource) => GdiObjectAttach((CGdiObject*)bitmap, (void*)LoadBitmapW(AfxFindResourceHandle((ushort)nIDResource, 2), (ushort)nIDResource));

    // CArchive over a memory buffer.
    internal static uint ArchiveRead(CArchive* ar, void* lpBuf, uint nMax)
    {
        uint n = Math.Min(nMax, (uint)(ar->m_lpBufMax - ar->m_lpBufCur));
        memmove(lpBuf, (void*)ar->m_lpBufCur, n);
        ar->m_lpBufCur += (int)n;
        return n;
    }

    /// <summary>Writes at the current place, growing the buffer as a memory file does.</summary>
    internal static void ArchiveWrite(CArchive* ar, void* lpBuf, uint nMax)
    {
        if ((ar->m_nMode & 1) != 0) AfxThrowArchiveException(2, null);                 // readOnly
        if (ar->m_lpBufCur + nMax > ar->m_lpBufMax)
        {
            uint used = (uint)(ar->m_lpBufCur - ar->m_lpBufStart), size = Math.Max(64u, (used + nMax) * 2);
            byte* buffer = (byte*)@new(size);
            if (ar->m_lpBufStart != 0) memmove(buffer, (void*)ar->m_lpBufStart, used);
            delete((void*)ar->m_lpBufStart);
            ar->m_lpBufStart = (int)buffer; ar->m_lpBufCur = (int)(buffer + used); ar->m_lpBufMax = (int)(buffer + size);
        }
        memmove((void*)ar->m_lpBufCur, lpBuf, nMax);
        ar->m_lpBufCur += (int)nMax;
    }

    /// <summary>WriteObject: a null object is the null tag; no class here is serializable (badClass).</summary>
    internal static void ArchiveWriteObject(CArchive* ar, CObject* pOb)
    {
        if (pOb != null) AfxThrowArchiveException(6, null);
        ushort nullTag = 0;
        ArchiveWrite(ar, &nullTag, 2);
    }

    internal static CArchive* ArchiveExtractLong(CArchive* ar, int* i)
    {
        if (ArchiveRead(ar, i, 4) != 4) AfxThrowArchiveException(3, null);                    // endOfFile
        return ar;
    }

    internal static void AfxThrowArchiveException(int cause, char* lpszArchiveName) => throw new CArchiveException(cause);
    internal static void AfxThrowInvalidArgException() => throw new CInvalidArgException();

    /// <summary>Leaves the innermost TRY: its exception is freed and the link before it becomes the top.</summary>
    internal static void AfxTryCleanup()
    {
        var link = (AFX_EXCEPTION_LINK*)s_exceptionLinkTop;
        if (link == null) return;
        delete((void*)link->m_pException);
        link->m_pException = 0;
        s_exceptionLinkTop = link->m_pLinkPrev;
    }

    /// <summary>SetSize of an array with data at +4, size at +8, capacity at +12, growth at +16.</summary>
    static void ArraySetSize(void* array, int nNewSize, int nGrowBy, int elementSize, bool strings)
    {
        int* a = (int*)array;
        if (nGrowBy >= 0) a[4] = nGrowBy;
        if (nNewSize < 0) AfxThrowInvalidArgException();
        if (strings) for (int i = nNewSize; i < a[2]; i++) delete((void*)((int*)a[1])[i]);
        if (nNewSize > a[3])
        {
            byte* data = (byte*)@new((uint)(nNewSize * elementSize));
            if (a[1] != 0) memmove(data, (void*)a[1], (uint)(a[2] * elementSize));
            delete((void*)a[1]);
            a[1] = (int)data; a[3] = nNewSize;
        }
        else if (nNewSize > a[2]) new Span<byte>((byte*)a[1] + a[2] * elementSize, (nNewSize - a[2]) * elementSize).Clear();
        if (nNewSize == 0) { delete((void*)a[1]); a[1] = 0; a[3] = 0; }
        a[2] = nNewSize;
    }

    internal static void StringArraySetSize(CStringArray* a, int nNewSize, int nGrowBy) => ArraySetSize(a, nNewSize, nGrowBy, 4, true);
    internal static void ByteArraySetSize(CByteArray* a, int nNewSize, int nGrowBy) => ArraySetSize(a, nNewSize, nGrowBy, 1, false);
    internal static void DWordArraySetSize(CDWordArray* a, int nNewSize, int nGrowBy) => ArraySetSize(a, nNewSize, nGrowBy, 4, false);

    /// <summary>CToolTipCtrl::AddTool: a tool for the window, its text the string resource nIDText.</summary>
    internal static int ToolTipCtrlAddTool(int toolTip, CWnd* pWnd, uint nIDText)
    {
        int* info = stackalloc int[12];
        info[0] = 48; info[1] = 0x11; info[2] = Hwnd(pWnd); info[3] = (int)nIDText;              // TTF_IDISHWND | TTF_SUBCLASS
        return SendMessageW(Hwnd((void*)toolTip), 0x0432, 0, info);
    }

    internal static int ListCtrlSetItemState(CListCtrl* list, int nItem, uint nState, uint nMask)
    {
        int* item = stackalloc int[15];
        item[3] = (int)nState; item[4] = (int)nMask;
        return SendMessageW(Hwnd(list), 0x102B, (uint)nItem, item);
    }

    internal static int WndGetScrollInfo(CWnd* window, int nBar, tagSCROLLINFO* lpScrollInfo, uint nMask)
    {
        lpScrollInfo->cbSize = (uint)sizeof(tagSCROLLINFO);
        lpScrollInfo->fMask = nMask;
        return GetScrollInfo(Hwnd(window), nBar, lpScrollInfo);
    }

    internal static int WndSetScrollInfo(CWnd* window, int nBar, tagSCROLLINFO* lpScrollInfo, int bRedraw)
    {
        lpScrollInfo->cbSize = (uint)sizeof(tagSCROLLINFO);
        if (HostFind(Hwnd(window)) == null) return 0;
        SetScrollInfo(Hwnd(window), nBar, lpScrollInfo, bRedraw);
        return 1;
    }

    /// <summary>CWnd::OnDrawItem: the control draws itself (the message reflected to it) where it can.</summary>
    internal static void WndOnDrawItem(CWnd* window, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        var control = HostFind(*(int*)((byte*)lpDrawItemStruct + 20));
        if (nIDCtl == 0 || control?.Procedure == null || HostSend(control.Handle, 0x202B, (uint)nIDCtl, (long)lpDrawItemStruct) == 0) WndDefault(window);
    }

    /// <summary>CWinApp's destructor: the module no longer names it as its application.</summary>
    internal static void WinAppDestruct(CWinApp* app)
    {
        if (*(int*)((byte*)AfxGetModuleState() + 4) == (int)app) *(int*)((byte*)AfxGetModuleState() + 4) = 0;
    }

    /// <summary>CFileDialog::GetOFN: its OPENFILENAME lies at +148.</summary>
    internal static void* FileDialogGetOFN(CFileDialog* dialog) => (byte*)dialog + 148;

    /// <summary>CTabCtrl::InsertItem with a mask: a TCITEM (text at 12, image at 20, lParam at 24) sent to the tab.</summary>
    internal static int TabCtrlInsertItem(CTabCtrl* tab, uint nMask, int nItem, char* lpszItem, int nImage, int lParam)
    {
        int* item = stackalloc int[7];
        ATL.CString text = default;
        CStringSet(&text, lpszItem);
        item[0] = (int)nMask; item[3] = *(int*)&text; item[5] = nImage; item[6] = lParam;
        int at = SendMessageW(Hwnd(tab), 0x133E, (uint)nItem, item);
        delete((void*)*(int*)&text);
        return at;
    }

    /// <summary>The module state: the application at +4, the instance at +8.</summary>
    internal static void* AfxGetModuleState()
    {
        if (s_moduleState == null)
        {
            s_moduleState = @new(16);
            *(int*)((byte*)s_moduleState + 8) = NewHandle();
        }
        return s_moduleState;
    }

    internal static HINSTANCE__* AfxFindResourceHandle(ushort lpszName, int lpszType) => AfxGetInstanceHandle();

    /// <summary>DDX_Control: the dialog's child with that ID (made when it has none yet) joined to the control object.</summary>
    internal static void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
    {
        if (Hwnd(rControl) != 0) return;
        int dialog = Hwnd((void*)pDX->m_pDlgWnd);
        HostWindow child = null;
        foreach (var c in HostChildren(dialog)) if (c.Id == nIDC) { child = c; break; }
        child = child ?? HostCreateWindow(dialog, nIDC, 0x50000000);                                 // WS_CHILD | WS_VISIBLE
        AfxAttach(rControl, child.Handle);
    }

    /// <summary>CDialog::Create by template name: the window with the template's style, WM_CREATE, then WM_INITDIALOG.</summary>
    internal static int DialogCreate(CDialog* dialog, char* lpszTemplateName, CWnd* pParentWnd)
    {
        var c = AfxClassOf(dialog);
        var w = HostCreateWindow(pParentWnd == null ? 0 : Hwnd(pParentWnd), 0, c?.Style ?? 0x10C80000);
        AfxAttach(dialog, w.Handle);
        int* create = stackalloc int[12];
        create[3] = w.Parent; create[8] = w.Style;
        if (HostSend(w.Handle, WM_CREATE, 0, (long)create) == -1) { HostDestroyWindow(w.Handle); return 0; }
        HostSend(w.Handle, 0x0110, 0, 0);                                                                     // WM_INITDIALOG
        return 1;
    }

    /// <summary>Destroys the window: WM_DESTROY to it, then its children, then it is gone.</summary>
    internal static void WndDestroyWindow(CWnd* window)
    {
        int hWnd = Hwnd(window);
        if (HostFind(hWnd) == null) return;
        HostSend(hWnd, WM_DESTROY, 0, 0);
        foreach (var child in HostChildren(hWnd)) if (child.Object != 0) WndDestroyWindow((CWnd*)child.Object); else HostSend(child.Handle, WM_DESTROY, 0, 0);
        HostDestroyWindow(hWnd);
        *(int*)((byte*)window + 32) = 0;
    }

    /// <summary>CDialog::DoModal: created, run until EndDialog or until nothing more can arrive, destroyed.</summary>
    internal static int DialogDoModal(CDialog* dialog, CWnd* pParentWnd)
    {
        if (DialogCreate(dialog, null, pParentWnd) == 0) return -1;
        var w = HostFind(Hwnd(dialog));
        SetActiveWindow(w.Handle);
        s_modalDepth++;
        try
        {
            while (!w.Ended)
            {
                if (!HostGetMessage(out tagMSG msg, () => !w.Ended && Volatile.Read(ref s_programThreads) > 0))
                {
                    if (!w.Ended && s_modalDepth == 1) Console.Write(AfxScreen());
                    break;
                }
                if (AfxPreTranslate(&msg) == 0) HostSend(msg.hwnd, msg.message, msg.wParam, msg.lParam);
            }
        }
        finally { s_modalDepth--; }
        WndDestroyWindow((CWnd*)dialog);
        return w.Ended ? w.Result : 2;
    }

    /// <summary>Offers a queued message to the objects from its window up to the top-level window.</summary>
    internal static int AfxPreTranslate(tagMSG* msg)
    {
        for (var w = HostFind(msg->hwnd); w != null; w = w.Parent == 0 ? null : HostFind(w.Parent))
        {
            var c = w.Object == 0 ? null : AfxClassOf((void*)w.Object);
            if (c?.PreTranslateMessage != null ? ((delegate*<void*, tagMSG*, int>)c.PreTranslateMessage)((void*)w.Object, msg) != 0
                : c != null && c.Style != 0 && DialogPreTranslateMessage((CDialog*)w.Object, msg) != 0) return 1;
        }
        return 0;
    }

    static AFX_MSGMAP* s_dialogMap;

    /// <summary>CDialog's own map: IDOK and IDCANCEL, which the dispatch ends the dialog with.</summary>
    internal static AFX_MSGMAP* AfxDialogMessageMap(void* dialog) => s_dialogMap != null ? s_dialogMap : s_dialogMap = AfxMessageMap(null);

    internal static string AfxScreen() => HostScreen(w => w.Object == 0 ? "" : AfxClassOf((void*)w.Object)?.Describe?.Invoke((IntPtr)w.Object) ?? "");

    /// <summary>AfxBeginThread: a real thread; the modal loop waits while any such thread runs.</summary>
    internal static Thread AfxBeginThread(delegate*<void*, uint> pfnThreadProc, void* pParam)
    {
        Interlocked.Increment(ref s_programThreads);
        var thread = new Thread(() =>
        {
            try { pfnThreadProc(pParam); }
            finally { Interlocked.Decrement(ref s_programThreads); HostWakeMessageLoop(); }
        });
        thread.Start();
        return thread;
    }
}
