using Microsoft.Win32;
using Microsoft.VisualC;

using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

#pragma warning disable 219, 162

internal partial class Module1
{
    /// <summary>
    /// Reads exactly one RECT from the archive. A short read means the stream ended early, so it
    /// raises an archive exception (cause code 3) rather than return a partly filled rectangle.
    /// </summary>
    internal static unsafe CArchive* ArchiveExtract(CArchive* ar, tagRECT* rect)
    {
        if (ArchiveRead(ar, (void*)rect, (uint)sizeof(tagRECT)) != sizeof(tagRECT))
        {
            AfxThrowArchiveException(3, null);
        }
        return ar;
    }
    
    internal static unsafe void StringArrayRemoveAll(CStringArray* a)
    {
        StringArraySetSize(a, 0, -1);
    }
    
    /// <summary>
    /// Bit 0 of the archive's mode word set means the archive is loading. ArchiveIsStoring below returns the
    /// opposite bit, so exactly one of the two is 1.
    /// </summary>
    internal static unsafe int ArchiveIsLoading(CArchive* a)
    {
        return *((int*)((byte*)a + 24)) & 1;
    }
    
    internal static unsafe CArchive* ArchiveExtract(CArchive* a, int* i)
    {
        return ArchiveExtractLong(a, i);
    }
    
    internal static unsafe void DWordArrayRemoveAll(CDWordArray* a)
    {
        DWordArraySetSize(a, 0, -1);
    }
    
    internal static unsafe void ByteArrayRemoveAll(CByteArray* a)
    {
        ByteArraySetSize(a, 0, -1);
    }
    
    internal static unsafe CArchive* ArchiveInsert(CArchive* ar, tagRECT* rect)
    {
        ArchiveWrite(ar, (void*)rect, (uint)sizeof(tagRECT));
        return ar;
    }
    
    /// <summary>
    /// Bounds-checked element access for a word array. The data pointer is at offset 4 and the
    /// element count at offset 8, with 2 bytes per element. Example: index 3 gives data + 6. An
    /// index below 0 or at or past the count throws instead of returning a pointer. The pointer
    /// arithmetic assumes 32-bit addresses.
    /// </summary>
    internal static unsafe ushort* WordArrayElementAt(CWordArray* a, int nIndex)
    {
        if (nIndex >= 0 & nIndex < *((int*)((byte*)a + 8)))
        {
            return (ushort*)(nIndex * 2 + *((int*)((byte*)a + 4)));
        }
        AfxThrowInvalidArgException();
        return (ushort*)0;
    }

    /// <summary>
    /// Same checked lookup as WordArrayElementAt. Both must keep the same layout (data at 4, count at 8).
    /// </summary>
    internal static unsafe ushort* WordArrayAt(CWordArray* a, int nIndex)
    {
        if (nIndex >= 0 & nIndex < *((int*)((byte*)a + 8)))
        {
            return (ushort*)(nIndex * 2 + *((int*)((byte*)a + 4)));
        }
        AfxThrowInvalidArgException();
        return (ushort*)0;
    }
    
    internal static unsafe int WordArrayGetSize(CWordArray* a)
    {
        return *((int*)((byte*)a + 8));
    }
    
    internal static unsafe int ArchiveIsStoring(CArchive* a)
    {
        return ~*((int*)((byte*)a + 24)) & 1;
    }
    
    internal static unsafe CArchive* ArchiveInsert(CArchive* ar, CObject* pOb)
    {
        ArchiveWriteObject(ar, pOb);
        return ar;
    }
    
    internal static unsafe void ObjectDelete(void* p)
    {
        delete(p);
    }
    
    internal static unsafe void* ObjectNew(uint nSize)
    {
        return @new(nSize);
    }
    
    internal static unsafe AFX_MSGMAP* CoolButtonBarGetMessageMap(CCoolButtonBar* a)
    {
        return CoolButtonBarGetThisMessageMap();
    }
    
    /// <summary>
    /// Loads the four toolbar bitmaps and saves their resource IDs at offsets 3016 to 3028, so CoolButtonBarOnSysColorChange
    /// can load them again later. nBitmapID must point to at least four IDs.
    /// </summary>
    internal static unsafe void CoolButtonBarInitialize(CCoolButtonBar* a, int nMaxButtons, _COOLBUTTONBAR_DATA* pData, int* nBitmapID, sbyte* resDllFile)
    {
        CBitmapLoadBitmap((CBitmap*)((byte*)a + 2932), (uint)(*nBitmapID));
        CBitmapLoadBitmap((CBitmap*)((byte*)a + 2924), (uint)(*(nBitmapID + 1)));
        CBitmapLoadBitmap((CBitmap*)((byte*)a + 2940), (uint)(*(nBitmapID + 2)));
        CBitmapLoadBitmap((CBitmap*)((byte*)a + 2948), (uint)(*(nBitmapID + 3)));
        *((int*)((byte*)a + 3016)) = (int)(*nBitmapID);
        *((int*)((byte*)a + 3020)) = (int)(*(nBitmapID + 1));
        *((int*)((byte*)a + 3024)) = (int)(*(nBitmapID + 2));
        *((int*)((byte*)a + 3028)) = (int)(*(nBitmapID + 3));
        *((int*)((byte*)a + 3032)) = 1;
        // Fills a BITMAP structure (24 bytes on 32-bit) at offset 2956 from the handle of the
        // bitmap at 2932, which sits at 2936. CoolButtonBarGetBitmapSize reads the width and height back from offsets
        // 2960 and 2964.
        GetObjectW(*((int*)((byte*)a + 2936)), 24, (void*)((byte*)a + 2956));
        *((int*)((byte*)a + 2980)) = -1;
        *((int*)((byte*)a + 2984)) = -1;
        *((int*)((byte*)a + 120)) = nMaxButtons;
        CoolButtonBarSetButtons(a, pData);
    }
    
    internal static unsafe void CoolButtonBarSetNotifyWindow(CCoolButtonBar* a, HWND__* hNotifyWnd, uint nMsg)
    {
        *((int*)((byte*)a + 2988)) = (int)hNotifyWnd;
        *((int*)((byte*)a + 2992)) = (int)nMsg;
    }
    
    /// <summary>
    /// Disables the first button whose ID matches buttonID. Each button record is 28 bytes: the ID
    /// is at 128 + n*28 and the enabled byte sits 4 bytes before it, at 124 + n*28. An unknown ID
    /// or a zero count leaves everything unchanged. Nothing is redrawn unless bRedraw is nonzero.
    /// </summary>
    internal static unsafe void CoolButtonBarDisableButton(CCoolButtonBar* a, int buttonID, int bRedraw)
    {
        int nCounter = 0;
        CCoolButtonBar* button;
        int nCount;
        if (0 < (nCount = *((int*)((byte*)a + 120))))
        {
            button = (CCoolButtonBar*)((byte*)a + 128);
            for (; ; )
            {
                if (*((int*)button) == buttonID)
                {
                    *((byte*)a + nCounter * 28 + 124) = 0;
                    if (bRedraw != 0)
                    {
                        InvalidateRect(*((int*)((byte*)a + 32)), (void*)0, 0);
                    }
                    break;
                }
                nCounter = nCounter + 1;
                button = (CCoolButtonBar*)((byte*)button + 28);
                if (nCounter >= nCount)
                {
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Mirror of CoolButtonBarDisableButton that sets the enabled byte to 1. Only the first matching ID is changed.
    /// </summary>
    internal static unsafe void CoolButtonBarEnableButton(CCoolButtonBar* a, int buttonID, int bRedraw)
    {
        int nCounter = 0;
        CCoolButtonBar* button;
        int nCount;
        if (0 < (nCount = *((int*)((byte*)a + 120))))
        {
            button = (CCoolButtonBar*)((byte*)a + 128);
            for (; ; )
            {
                if (*((int*)button) == buttonID)
                {
                    *((byte*)a + nCounter * 28 + 124) = 1;
                    if (bRedraw != 0)
                    {
                        InvalidateRect(*((int*)((byte*)a + 32)), (void*)0, 0);
                    }
                    break;
                }
                nCounter = nCounter + 1;
                button = (CCoolButtonBar*)((byte*)button + 28);
                if (nCounter >= nCount)
                {
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Clears the enabled byte of every button. The walk starts at 124, not 128, because it steps
    /// over the flag bytes rather than the IDs. The redraw happens even when there are no buttons.
    /// </summary>
    internal static unsafe void CoolButtonBarDisableAll(CCoolButtonBar* a, int bRedraw)
    {
        CCoolButtonBar* button;
        int nCounter = 0;
        if (0 < *((int*)((byte*)a + 120)))
        {
            button = (CCoolButtonBar*)((byte*)a + 124);
            do
            {
                *((byte*)button) = 0;
                nCounter = nCounter + 1;
                button = (CCoolButtonBar*)((byte*)button + 28);
            }
            while (nCounter < *((int*)((byte*)a + 120)));
        }
        if (bRedraw != 0)
        {
            InvalidateRect(*((int*)((byte*)a + 32)), (void*)0, 0);
        }
    }

    /// <summary>
    /// Sets every button's enabled byte to 1, using the same stride and start as CoolButtonBarDisableAll.
    /// </summary>
    internal static unsafe void CoolButtonBarEnableAll(CCoolButtonBar* a, int bRedraw)
    {
        CCoolButtonBar* button;
        int nCounter = 0;
        if (0 < *((int*)((byte*)a + 120)))
        {
            button = (CCoolButtonBar*)((byte*)a + 124);
            do
            {
                *((byte*)button) = 1;
                nCounter = nCounter + 1;
                button = (CCoolButtonBar*)((byte*)button + 28);
            }
            while (nCounter < *((int*)((byte*)a + 120)));
        }
        if (bRedraw != 0)
        {
            InvalidateRect(*((int*)((byte*)a + 32)), (void*)0, 0);
        }
    }
    
    /// <summary>
    /// Returns the bitmap width and height cached by GetObjectW. They are only valid after CoolButtonBarInitialize or
    /// CoolButtonBarOnSysColorChange has run.
    /// </summary>
    internal static unsafe CSize* CoolButtonBarGetBitmapSize(CCoolButtonBar* a, CSize* b)
    {
        *((int*)b) = *((int*)((byte*)a + 2960));
        *((int*)((byte*)b + 4)) = *((int*)((byte*)a + 2964));
        return b;
    }
    
    internal static unsafe int CoolButtonBarOnEraseBkgnd(CCoolButtonBar* a, CDC* pDC)
    {
        return 1;
    }
    
    internal static unsafe void CoolButtonBarPreSubclassWindow(CCoolButtonBar* a)
    {
        WndPreSubclassWindow((CWnd*)a);
    }
    
    /// <summary>
    /// Rebuilds the bar's GDI state: it deletes the four bitmaps, loads them again from the saved
    /// IDs and refreshes the cached BITMAP info. Deletion must come first, or loading into the same
    /// objects would leave the old handles behind.
    /// </summary>
    internal static unsafe int CoolButtonBarOnSysColorChange(CCoolButtonBar* a, uint wp, int lp)
    {
        CCoolButtonBar* buttons;
        GdiObjectDeleteObject((CGdiObject*)((byte*)a + 2932));
        GdiObjectDeleteObject((CGdiObject*)((byte*)a + 2924));
        GdiObjectDeleteObject((CGdiObject*)((byte*)a + 2940));
        GdiObjectDeleteObject((CGdiObject*)((byte*)a + 2948));
        CBitmapLoadBitmap((CBitmap*)((byte*)a + 2932), (uint)(*((int*)((byte*)a + 3016))));
        CBitmapLoadBitmap((CBitmap*)((byte*)a + 2924), (uint)(*((int*)((byte*)a + 3020))));
        CBitmapLoadBitmap((CBitmap*)((byte*)a + 2940), (uint)(*((int*)((byte*)a + 3024))));
        CBitmapLoadBitmap((CBitmap*)((byte*)a + 2948), (uint)(*((int*)((byte*)a + 3028))));
        *((int*)((byte*)a + 3032)) = 1;
        GetObjectW(*((int*)((byte*)a + 2936)), 24, (void*)((byte*)a + 2956));
        // A nonzero value at offset 3000 is passed to ToolTipCtrlAddTool once per button, with each button's ID
        // offset by 100.
        if (*((int*)((byte*)a + 3000)) != 0)
        {
            int nCount = 0;
            if (0 < *((int*)((byte*)a + 120)))
            {
                buttons = (CCoolButtonBar*)((byte*)a + 128);
                do
                {
                    ToolTipCtrlAddTool(*((int*)((byte*)a + 3000)), (CWnd*)a, (uint)(*((int*)buttons) + 100));
                    nCount = nCount + 1;
                    buttons = (CCoolButtonBar*)((byte*)buttons + 28);
                }
                while (nCount < *((int*)((byte*)a + 120)));
            }
        }
        CoolButtonBarLayoutButtons(a);
        // The last argument here is 1, unlike the enable and disable helpers, so the background is
        // erased too, as the bitmaps may have changed.
        InvalidateRect(*((int*)((byte*)a + 32)), (void*)0, 1);
        return 0;
    }
    
    internal static unsafe void ToolTipCtrlActivate(CToolTipCtrl* a, int bActivate)
    {
        // 1025 is TTM_ACTIVATE, which turns the tooltip on or off without destroying it.
        SendMessageW(*((int*)((byte*)a + 32)), 1025U, (uint)bActivate, 0);
    }
    
    internal static unsafe CWnd* WndSetCapture(CWnd* a)
    {
        return WndFromHandle(SetCapture(*((int*)((byte*)a + 32))));
    }
    
    internal static unsafe CPoint* CPointConstruct(CPoint* a, int initX, int initY)
    {
        *((int*)a) = initX;
        *((int*)((byte*)a + 4)) = initY;
        return a;
    }
    
    internal static unsafe HINSTANCE__* AfxGetInstanceHandle()
    {
        return (HINSTANCE__*)(*((int*)((byte*)AfxGetModuleState() + 8)));
    }
    
    internal static unsafe CMenu* MenuGetSubMenu(CMenu* a, int nPos)
    {
        return MenuFromHandle(GetSubMenu(*((int*)((byte*)a + 4)), nPos));
    }
    
    internal static unsafe uint MenuCheckMenuItem(CMenu* a, uint nIDCheckItem, uint nCheck)
    {
        return CheckMenuItem(*((int*)((byte*)a + 4)), nIDCheckItem, nCheck);
    }
    
    internal static unsafe int MenuModifyMenu(CMenu* a, uint nPosition, uint nFlags, uint nIDNewItem, char* lpszNewItem)
    {
        return ModifyMenuW(*((int*)((byte*)a + 4)), nPosition, nFlags, nIDNewItem, lpszNewItem);
    }
    
    internal static unsafe uint MenuGetMenuItemID(CMenu* a, int nPos)
    {
        return GetMenuItemID(*((int*)((byte*)a + 4)), nPos);
    }
    
    internal static unsafe int MenuGetMenuItemCount(CMenu* a)
    {
        return GetMenuItemCount(*((int*)((byte*)a + 4)));
    }
    
    internal static unsafe uint GetPrivateProfileString(char* lpAppName, char* lpKeyName, char* lpDefault, char* lpReturnedString, uint nSize, char* lpFileName)
    {
        return GetPrivateProfileStringW(lpAppName, lpKeyName, lpDefault, lpReturnedString, nSize, lpFileName);
    }
    
    internal static unsafe CARRegistrySP* ARRegistrySPConstruct(CARRegistrySP* a, int bAbsolutePath, uint dwUserData)
    {
        *((int*)a) = 0;
        *((int*)((byte*)a + 4)) = (int)dwUserData;
        *((int*)((byte*)a + 8)) = bAbsolutePath;
        return a;
    }
    
    /// <summary>
    /// Returns false only when the string is exactly one character long and that character is ch2.
    /// An empty string or any longer string returns true.
    /// </summary>
    internal static unsafe bool CStringNotEquals(ATL.CString* str1, char ch2)
    {
        if (CSimpleStringGetLength((ATL.CSimpleString*)str1) == 1 && CSimpleStringGetAt((ATL.CSimpleString*)str1, 0) == ch2)
        {
            return false;
        }
        return true;
    }
    
    internal static unsafe void AboutDlgDoDataExchange(CAboutDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1158, (CWnd*)((byte*)a + 148));
        DDX_Control(pDX, 1121, (CWnd*)((byte*)a + 264));
        DDX_Control(pDX, 1120, (CWnd*)((byte*)a + 580));
        DDX_Control(pDX, 1118, (CWnd*)((byte*)a + 896));
        DDX_Control(pDX, 1117, (CWnd*)((byte*)a + 1212));
        DDX_Control(pDX, 1115, (CWnd*)((byte*)a + 1528));
        DDX_Control(pDX, 1113, (CWnd*)((byte*)a + 1844));
    }
    
    internal static unsafe AFX_MSGMAP* AboutDlgGetMessageMap(CAboutDlg* a)
    {
        return AboutDlgGetThisMessageMap();
    }
    
    internal static unsafe int AboutDlgOnCreate(CAboutDlg* a, tagCREATESTRUCTW* cs)
    {
        return WndOnCreate((CWnd*)a, cs);
    }
    
    /// <summary>
    /// In child mode, the style mask 0x3F33FFFF clears WS_POPUP, WS_CHILD, WS_CAPTION, WS_SYSMENU
    /// and WS_THICKFRAME. The code then adds WS_CHILD, so the dialog can be embedded in a parent
    /// window without a frame. The flag must be set through AboutDlgSetChild before this runs.
    /// </summary>
    internal static unsafe void AboutDlgPreSubclassWindow(CAboutDlg* a)
    {
        if (*((int*)((byte*)a + 2160)) != 0)
        {
            int lStyle = GetWindowLongW(*((int*)((byte*)a + 32)), -16) & 1060372479 | 1073741824;
            SetWindowLongW(*((int*)((byte*)a + 32)), -16, lStyle);
        }
        WndPreSubclassWindow((CWnd*)a);
    }
    
    internal static unsafe void AboutDlgSetChild(CAboutDlg* a, int bChild)
    {
        *((int*)((byte*)a + 2160)) = bChild;
    }
    
    /// <summary>
    /// In child mode, the listed static controls get mode 1 from DcSetBkMode and stock object 0 as their
    /// brush. Other controls, and all controls outside child mode, keep the default brush.
    /// </summary>
    internal static unsafe HBRUSH__* AboutDlgOnCtlColor(CAboutDlg* a, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr;
        int id;
        hbr = WndOnCtlColor((CWnd*)a, pDC, pWnd, nCtlColor);
        id = WndGetDlgCtrlID(pWnd);
        if (*((int*)((byte*)a + 2160)) != 0)
        {
            switch (id)
            {
                case 1031:
                case 1032:
                case 1112:
                case 1113:
                case 1114:
                case 1115:
                case 1116:
                case 1117:
                case 1118:
                case 1119:
                case 1120:
                case 1121:
                case 1158:
                    DcSetBkMode(pDC, 1);
                    return (HBRUSH__*)GetStockObject(0);
            }
        }
        return hbr;
    }
    
    /// <summary>
    /// Swallows WM_KEYDOWN (256) for Escape (27) and Enter (13), so those keys cannot close the
    /// dialog. The same filter appears in EditTempImgDlgPreTranslateMessage and GeneralConfDlgPreTranslateMessage.
    /// </summary>
    internal static unsafe int AboutDlgPreTranslateMessage(CAboutDlg* a, tagMSG* pMsg)
    {
        char nVirtKey = (char)*((int*)((byte*)pMsg + 8));
        if (*((int*)((byte*)pMsg + 4)) == 256)
        {
            if (nVirtKey == 27 | nVirtKey == 13)
            {
                return 1;
            }
        }
        return DialogPreTranslateMessage((CDialog*)a, pMsg);
    }
    
    internal static unsafe int DialogCreate(CDialog* a, uint nIDTemplate, CWnd* pParentWnd)
    {
        return DialogCreate(a, (char*)(ushort)nIDTemplate, pParentWnd);
    }
    
    internal static unsafe void AddNewLayerDlgDoDataExchange(CAddNewLayerDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1, (CWnd*)((byte*)a + 148));
    }
    
    internal static unsafe AFX_MSGMAP* AddNewLayerDlgGetMessageMap(CAddNewLayerDlg* a)
    {
        return AddNewLayerDlgGetThisMessageMap();
    }
    
    internal static unsafe int AddNewLayerDlgOnInitDialog(CAddNewLayerDlg* a)
    {
        DialogOnInitDialog((CDialog*)a);
        WndSetWindowText((CWnd*)a, CSimpleStringGetString((ATL.CSimpleString*)((byte*)a + 264)));
        return 1;
    }
    
    internal static unsafe HBRUSH__* AddNewLayerDlgOnCtlColor(CAddNewLayerDlg* a, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr;
        hbr = WndOnCtlColor((CWnd*)a, pDC, pWnd, nCtlColor);
        WndGetDlgCtrlID(pWnd);
        return hbr;
    }
    
    internal static unsafe void AddNewLayerDlgOnDrawItem(CAddNewLayerDlg* a, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        WndOnDrawItem((CWnd*)a, nIDCtl, lpDrawItemStruct);
    }
    
    internal static unsafe ATL.CString* StringArrayElementAt(CStringArray* a, int nIndex)
    {
        if (nIndex >= 0 & nIndex < *((int*)((byte*)a + 8)))
        {
            return (ATL.CString*)(nIndex * 4 + *((int*)((byte*)a + 4)));
        }
        AfxThrowInvalidArgException();
        return (ATL.CString*)0;
    }
    
    internal static unsafe int StringArrayGetSize(CStringArray* a)
    {
        return *((int*)((byte*)a + 8));
    }
    
    internal static unsafe int WndMessageBox(CWnd* a, char* lpszText, char* lpszCaption, uint nType)
    {
        return WndMessageBoxW(a, lpszText, lpszCaption, nType);
    }
    
    internal static unsafe void AddNewTempDlgDoDataExchange(CAddNewTempDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1, (CWnd*)((byte*)a + 148));
    }
    
    internal static unsafe AFX_MSGMAP* AddNewTempDlgGetMessageMap(CAddNewTempDlg* a)
    {
        return AddNewTempDlgGetThisMessageMap();
    }
    
    internal static unsafe int AddNewTempDlgOnInitDialog(CAddNewTempDlg* a)
    {
        DialogOnInitDialog((CDialog*)a);
        WndSetWindowText((CWnd*)a, CSimpleStringGetString((ATL.CSimpleString*)((byte*)a + 264)));
        return 1;
    }
    
    internal static unsafe HBRUSH__* AddNewTempDlgOnCtlColor(CAddNewTempDlg* a, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr;
        hbr = WndOnCtlColor((CWnd*)a, pDC, pWnd, nCtlColor);
        WndGetDlgCtrlID(pWnd);
        return hbr;
    }
    
    internal static unsafe void AddNewTempDlgOnDrawItem(CAddNewTempDlg* a, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        WndOnDrawItem((CWnd*)a, nIDCtl, lpDrawItemStruct);
    }
    
    /// <summary>
    /// isspace is only defined for EOF and unsigned char values. Negative sbyte input (bytes 128
    /// and above) is therefore answered false here rather than passed on.
    /// </summary>
    internal static unsafe bool Str_IsSpace(sbyte ch)
    {
        if (ch >= 0 & ch < 128)
        {
            return isspace((int)ch) != 0;
        }
        return false;
    }
    
    /// <summary>
    /// Zeroes the first 24 bytes of the status block so that unset fields do not hold garbage.
    /// </summary>
    internal static unsafe CFileStatus* FileStatusConstruct(CFileStatus* a)
    {
        *((ulong*)a) = 0UL;
        *((ulong*)((byte*)a + 8)) = 0UL;
        *((ulong*)((byte*)a + 16)) = 0UL;
        return a;
    }

    /// <summary>
    /// True only when CStringCompare compares the two strings as equal, meaning it returns 0.
    /// </summary>
    internal static unsafe bool CStringEquals(ATL.CString* str1, ATL.CString* str2)
    {
        return CStringCompare(str1, CSimpleStringGetString((ATL.CSimpleString*)str2)) == 0;
    }
    
    internal static unsafe int DeleteFile(char* lpFileName)
    {
        return DeleteFileW(lpFileName);
    }
    
    internal static unsafe ATL.CTime* TimeConstruct(ATL.CTime* a)
    {
        *((long*)a) = 0L;
        return a;
    }
    
    internal static unsafe void ExceptionDestruct(CException* a)
    {
    }
    
    internal static unsafe void ExceptionLinkDestruct(AFX_EXCEPTION_LINK* a)
    {
        AfxTryCleanup();
    }
    
    internal static unsafe uint GetPrivateProfileInt(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
    {
        return GetPrivateProfileIntW(lpAppName, lpKeyName, nDefault, lpFileName);
    }
    
    internal static unsafe int CreateDirectory(char* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
    {
        return CreateDirectoryW(lpPathName, lpSecurityAttributes);
    }
    
    internal static unsafe void CustomMsgBoxDlgDoDataExchange(CCustomMsgBoxDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1152, (CWnd*)((byte*)a + 148));
        DDX_Control(pDX, 1151, (CWnd*)((byte*)a + 264));
        DDX_Control(pDX, 1, (CWnd*)((byte*)a + 380));
        DDX_Control(pDX, 1150, (CWnd*)((byte*)a + 496));
    }
    
    internal static unsafe AFX_MSGMAP* CustomMsgBoxDlgGetMessageMap(CCustomMsgBoxDlg* a)
    {
        return CustomMsgBoxDlgGetThisMessageMap();
    }
    
    internal static unsafe HBRUSH__* CustomMsgBoxDlgOnCtlColor(CCustomMsgBoxDlg* a, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr;
        hbr = WndOnCtlColor((CWnd*)a, pDC, pWnd, nCtlColor);
        WndGetDlgCtrlID(pWnd);
        return hbr;
    }
    
    internal static unsafe void CustomMsgBoxDlgOnDrawItem(CCustomMsgBoxDlg* a, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        WndOnDrawItem((CWnd*)a, nIDCtl, lpDrawItemStruct);
    }
    
    internal static unsafe void CustomMsgBoxDlgOnDestroy(CCustomMsgBoxDlg* a)
    {
        WndOnDestroy((CWnd*)a);
        GdiObjectDeleteObject((CGdiObject*)((byte*)a + 612));
    }
    
    internal static unsafe void EditTempImgDlgDoDataExchange(CEditTempImgDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1125, (CWnd*)((byte*)a + 148));
        DDX_Control(pDX, 1157, (CWnd*)((byte*)a + 264));
        DDX_Control(pDX, 1094, (CWnd*)((byte*)a + 380));
        DDX_Control(pDX, 1055, (CWnd*)((byte*)a + 496));
        DDX_Control(pDX, 1090, (CWnd*)((byte*)a + 612));
        DDX_Control(pDX, 1089, (CWnd*)((byte*)a + 728));
        DDX_Control(pDX, 1084, (CWnd*)((byte*)a + 844));
        DDX_Control(pDX, 1088, (CWnd*)((byte*)a + 1032));
        DDX_Control(pDX, 1086, (CWnd*)((byte*)a + 1148));
        DDX_Control(pDX, 1111, (CWnd*)((byte*)a + 1264));
    }
    
    internal static unsafe AFX_MSGMAP* EditTempImgDlgGetMessageMap(CEditTempImgDlg* a)
    {
        return EditTempImgDlgGetThisMessageMap();
    }
    
    internal static unsafe int EditTempImgDlgPreTranslateMessage(CEditTempImgDlg* a, tagMSG* pMsg)
    {
        char nVirtKey = (char)*((int*)((byte*)pMsg + 8));
        if (*((int*)((byte*)pMsg + 4)) == 256)
        {
            if (nVirtKey == 27 | nVirtKey == 13)
            {
                return 1;
            }
        }
        return DialogPreTranslateMessage((CDialog*)a, pMsg);
    }
    
    internal static unsafe void EditTempImgDlgOnCommand32774(CEditTempImgDlg* a)
    {
        // Forwards a WM_COMMAND (273) with this command ID to the text template dialog. That
        // dialog must already exist, because its HWND is read through the global.
        SendMessageW(*((int*)((byte*)g_CpTextEditTempDlg + 32)), 273U, 32774U, 0);
    }
    
    internal static unsafe void EditTempImgDlgOnCommand32775(CEditTempImgDlg* a)
    {
        SendMessageW(*((int*)((byte*)g_CpTextEditTempDlg + 32)), 273U, 32775U, 0);
    }
    
    internal static unsafe void EditTempImgDlgOnCommand32776(CEditTempImgDlg* a)
    {
        SendMessageW(*((int*)((byte*)g_CpTextEditTempDlg + 32)), 273U, 32776U, 0);
    }
    
    /// <summary>
    /// 327 is CB_GETCURSEL. The result is -1 (CB_ERR) when nothing is selected, and that value is
    /// forwarded unchanged.
    /// </summary>
    internal static unsafe void EditTempImgDlgOnTextLayerChange(CEditTempImgDlg* a)
    {
        // The handle at 1180 is the HWND field (offset 32) of the control bound at offset 1148.
        int j = SendMessageW(*((int*)((byte*)a + 1180)), 327U, 0U, 0);
        EditTempTextDlgSelectTextLayer(g_CpTextEditTempDlg, j);
    }
    
    internal static unsafe void EditTempImgDlgOnLocationChange(CEditTempImgDlg* a)
    {
        // Reads the combo box bound at offset 1032 (its HWND is at 1064). The result is stored in
        // the shared global before EditTempImgDlgUpdatePreview runs, so EditTempImgDlgUpdatePreview sees the new value.
        g_nImageLocationVal = SendMessageW(*((int*)((byte*)a + 1064)), 327U, 0U, 0);
        EditTempImgDlgUpdatePreview(a);
    }
    
    internal static unsafe void EditTempImgDlgOnTransparencyChange(CEditTempImgDlg* a, tagNMHDR* pNMHDR, int* pResult)
    {
        // 1024 is TBM_GETPOS on the slider bound at offset 380. The global is updated before EditTempImgDlgUpdatePreview
        // is called.
        g_nImageTransparencyVal = SendMessageW(*((int*)((byte*)a + 412)), 1024U, 0U, 0);
        EditTempImgDlgUpdatePreview(a);
        *((int*)pResult) = 0;
    }
    
    internal static unsafe int SliderCtrlGetPos(CSliderCtrl* a)
    {
        return SendMessageW(*((int*)((byte*)a + 32)), 1024U, 0U, 0);
    }
    
    internal static unsafe int ComboBoxGetCurSel(CComboBox* a)
    {
        return SendMessageW(*((int*)((byte*)a + 32)), 327U, 0U, 0);
    }
    
    internal static unsafe int MenuLoadMenu(CMenu* a, uint nIDResource)
    {
        ushort num = (ushort)nIDResource;
        return MenuAttach(a, LoadMenuW(AfxFindResourceHandle(num, 4), num));
    }
    
    internal static unsafe void SliderCtrlSetPos(CSliderCtrl* a, int nPos)
    {
        // 1029 is TBM_SETPOS, and a wParam of 1 makes the slider redraw at the new position.
        SendMessageW(*((int*)((byte*)a + 32)), 1029U, 1U, nPos);
    }
    
    internal static unsafe int ComboBoxSetCurSel(CComboBox* a, int nSelect)
    {
        // 334 is CB_SETCURSEL. Passing -1 clears the selection.
        return SendMessageW(*((int*)((byte*)a + 32)), 334U, (uint)nSelect, 0);
    }
    
    internal static unsafe void ComboBoxResetContent(CComboBox* a)
    {
        // 331 is CB_RESETCONTENT, which removes every item.
        SendMessageW(*((int*)((byte*)a + 32)), 331U, 0U, 0);
    }
    
    internal static unsafe void WndSetOwner(CWnd* a, CWnd* pOwnerWnd)
    {
        HWND__* ptr;
        if (pOwnerWnd != null)
        {
            ptr = (HWND__*)(*((int*)((byte*)pOwnerWnd + 32)));
        }
        else
        {
            ptr = null;
        }
        *((int*)((byte*)a + 84)) = (int)ptr;
    }
    
    internal static unsafe void SpinButtonCtrlSetRange32(CSpinButtonCtrl* a, int nLower, int nUpper)
    {
        // 1135 is UDM_SETRANGE32, which takes full 32-bit lower and upper bounds.
        SendMessageW(*((int*)((byte*)a + 32)), 1135U, (uint)nLower, nUpper);
    }
    
    /// <summary>
    /// 1044 is TBM_SETTICFREQ.
    /// </summary>
    internal static unsafe void SliderCtrlSetTicFreq(CSliderCtrl* a, int nFreq)
    {
        SendMessageW(*((int*)((byte*)a + 32)), 1044U, (uint)nFreq, 0);
    }
    
    internal static unsafe int ComboBoxAddString(CComboBox* a, char* lpszString)
    {
        // 323 is CB_ADDSTRING. It returns the new index, or a negative value on failure.
        return SendMessageW(*((int*)((byte*)a + 32)), 323U, 0U, lpszString);
    }
    
    internal static unsafe int ComboBoxDeleteString(CComboBox* a, uint nIndex)
    {
        // 324 is CB_DELETESTRING. It returns the remaining count, or a negative value for a bad
        // index.
        return SendMessageW(*((int*)((byte*)a + 32)), 324U, nIndex, 0);
    }
    
    internal static unsafe int ComboBoxGetCount(CComboBox* a)
    {
        // 326 is CB_GETCOUNT.
        return SendMessageW(*((int*)((byte*)a + 32)), 326U, 0U, 0);
    }
    
    internal static unsafe void EditTemplateDlgDoDataExchange(CEditTemplateDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1125, (CWnd*)((byte*)a + 148));
        DDX_Control(pDX, 1027, (CWnd*)((byte*)a + 264));
    }
    
    internal static unsafe AFX_MSGMAP* EditTemplateDlgGetMessageMap(CEditTemplateDlg* a)
    {
        return EditTemplateDlgGetThisMessageMap();
    }
    
    internal static unsafe HBRUSH__* EditTemplateDlgOnCtlColor(CEditTemplateDlg* a, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr;
        hbr = WndOnCtlColor((CWnd*)a, pDC, pWnd, nCtlColor);
        DoWatermark(null, 0, 0, 0, 1);
        return hbr;
    }
    
    /// <summary>
    /// 4875 is TCM_GETCURSEL. Tab 0 shows the text page and hides the image page, while tab 1 does
    /// the reverse (0 and 5 match SW_HIDE and SW_SHOW). Any other result, including -1, changes
    /// nothing.
    /// </summary>
    internal static unsafe void EditTemplateDlgOnTabSelChange(CEditTemplateDlg* a, tagNMHDR* pNMHDR, int* pResult)
    {
        int num = SendMessageW(*((int*)((byte*)a + 296)), 4875U, 0U, 0);
        if (num != 0)
        {
            if (num == 1)
            {
                EditTemplateDlgPrepareImagePage(a);
                WndShowWindow((CWnd*)g_CpTextEditTempDlg, 0);
                WndShowWindow((CWnd*)g_CpImgEditTempDlg, 5);
            }
        }
        else
        {
            EditTemplateDlgPrepareTextPage(a);
            WndShowWindow((CWnd*)g_CpTextEditTempDlg, 5);
            WndShowWindow((CWnd*)g_CpImgEditTempDlg, 0);
        }
        *((int*)pResult) = 0;
    }
    
    internal static unsafe int TabCtrlGetCurSel(CTabCtrl* a)
    {
        return SendMessageW(*((int*)((byte*)a + 32)), 4875U, 0U, 0);
    }
    
    internal static unsafe int TabCtrlInsertItem(CTabCtrl* a, int nItem, char* lpszItem, int nImage)
    {
        return TabCtrlInsertItem(a, 3U, nItem, lpszItem, nImage, 0);
    }
    
    internal static unsafe void EvaluationDlgDoDataExchange(CEvaluationDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1, (CWnd*)((byte*)a + 148));
        DDX_Control(pDX, 1133, (CWnd*)((byte*)a + 264));
        DDX_Control(pDX, 1134, (CWnd*)((byte*)a + 380));
    }
    
    internal static unsafe AFX_MSGMAP* EvaluationDlgGetMessageMap(CEvaluationDlg* a)
    {
        return EvaluationDlgGetThisMessageMap();
    }
    
    /// <summary>
    /// Deletes the raw GDI handle at offset 500 and the wrapped object at offset 504 after the base
    /// cleanup, so neither outlives the dialog.
    /// </summary>
    internal static unsafe void EvaluationDlgOnDestroy(CEvaluationDlg* a)
    {
        WndOnDestroy((CWnd*)a);
        DeleteObject(*((int*)((byte*)a + 500)));
        GdiObjectDeleteObject((CGdiObject*)((byte*)a + 504));
    }
    
    internal static unsafe HBRUSH__* EvaluationDlgOnCtlColor(CEvaluationDlg* a, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr;
        hbr = WndOnCtlColor((CWnd*)a, pDC, pWnd, nCtlColor);
        WndGetDlgCtrlID(pWnd);
        return hbr;
    }
    
    internal static unsafe void EvaluationDlgOnDrawItem(CEvaluationDlg* a, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        WndOnDrawItem((CWnd*)a, nIDCtl, lpDrawItemStruct);
    }
    
    internal static unsafe void EvaluationDlgOnButton1133(CEvaluationDlg* a)
    {
        DialogEndDialog((CDialog*)a, 10);
    }
    
    internal static unsafe int CBrushCreateSolidBrush(CBrush* a, uint crColor)
    {
        return GdiObjectAttach((CGdiObject*)a, (void*)CreateSolidBrush(crColor));
    }
    
    internal static unsafe void GeneralConfDlgDoDataExchange(CGeneralConfDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1022, (CWnd*)((byte*)a + 148));
        DDX_Control(pDX, 1018, (CWnd*)((byte*)a + 264));
        DDX_Control(pDX, 1020, (CWnd*)((byte*)a + 380));
        DDX_Control(pDX, 1025, (CWnd*)((byte*)a + 496));
        DDX_Control(pDX, 1026, (CWnd*)((byte*)a + 612));
        DDX_Control(pDX, 1021, (CWnd*)((byte*)a + 728));
    }
    
    internal static unsafe AFX_MSGMAP* GeneralConfDlgGetMessageMap(CGeneralConfDlg* a)
    {
        return GeneralConfDlgGetThisMessageMap();
    }
    
    internal static unsafe int GeneralConfDlgPreTranslateMessage(CGeneralConfDlg* a, tagMSG* pMsg)
    {
        char nVirtKey = (char)*((int*)((byte*)pMsg + 8));
        if (*((int*)((byte*)pMsg + 4)) == 256)
        {
            if (nVirtKey == 27 | nVirtKey == 13)
            {
                return 1;
            }
        }
        return DialogPreTranslateMessage((CDialog*)a, pMsg);
    }
    
    internal static unsafe void GeneralConfDlgDisable1021(CGeneralConfDlg* a)
    {
        WndEnableWindow((CWnd*)((byte*)a + 728), 0);
    }
    
    internal static unsafe void GeneralConfDlgEnable1021(CGeneralConfDlg* a)
    {
        WndEnableWindow((CWnd*)((byte*)a + 728), 1);
    }
    
    internal static unsafe void GeneralConfDlgDisable1025(CGeneralConfDlg* a)
    {
        WndEnableWindow((CWnd*)((byte*)a + 496), 0);
    }
    
    internal static unsafe void GeneralConfDlgEnable1025(CGeneralConfDlg* a)
    {
        WndEnableWindow((CWnd*)((byte*)a + 496), 1);
    }
    
    internal static unsafe void GeneralConfDlgOnPaint(CGeneralConfDlg* a)
    {
        WndDefault((CWnd*)a);
    }
    
    internal static unsafe bool MarkupSetData(CMarkup* a, int nValue)
    {
        return MarkupSetElementData(a, *((int*)((byte*)a + 12)), nValue);
    }
    
    /// <summary>
    /// 240 is BM_GETCHECK, which returns 0, 1 or 2 (indeterminate).
    /// </summary>
    internal static unsafe int ButtonGetCheck(CButton* a)
    {
        return SendMessageW(*((int*)((byte*)a + 32)), 240U, 0U, 0);
    }
    
    internal static unsafe void WndDefaultHandler(CWnd* a)
    {
        WndDefault(a);
    }
    
    internal static unsafe void ButtonSetCheck(CButton* a, int nCheck)
    {
        // 241 is BM_SETCHECK.
        SendMessageW(*((int*)((byte*)a + 32)), 241U, (uint)nCheck, 0);
    }
    
    internal static unsafe int ComboBoxSetItemData(CComboBox* a, int nIndex, uint dwItemData)
    {
        // 337 is CB_SETITEMDATA. It attaches a 32-bit value to the item at nIndex.
        return SendMessageW(*((int*)((byte*)a + 32)), 337U, (uint)nIndex, (int)dwItemData);
    }
    
    internal static unsafe void ImgResizingSettingDlgDoDataExchange(CImgResizingSettingDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1169, (CWnd*)((byte*)a + 148));
        DDX_Control(pDX, 1168, (CWnd*)((byte*)a + 264));
        DDX_Control(pDX, 1171, (CWnd*)((byte*)a + 380));
        DDX_Control(pDX, 1172, (CWnd*)((byte*)a + 496));
    }
    
    internal static unsafe AFX_MSGMAP* ImgResizingSettingDlgGetMessageMap(CImgResizingSettingDlg* a)
    {
        return ImgResizingSettingDlgGetThisMessageMap();
    }
    
    internal static unsafe void ImgResizingSettingDlgOnPaint(CImgResizingSettingDlg* a)
    {
        WndDefault((CWnd*)a);
    }
    
    /// <summary>
    /// Exactly one of the two resize controls is enabled. ImgResizingSettingDlgEnableBoth enables both.
    /// </summary>
    internal static unsafe void ImgResizingSettingDlgEnable1171Only(CImgResizingSettingDlg* a)
    {
        WndEnableWindow((CWnd*)((byte*)a + 380), 1);
        WndEnableWindow((CWnd*)((byte*)a + 496), 0);
    }
    
    internal static unsafe void ImgResizingSettingDlgEnable1172Only(CImgResizingSettingDlg* a)
    {
        WndEnableWindow((CWnd*)((byte*)a + 380), 0);
        WndEnableWindow((CWnd*)((byte*)a + 496), 1);
    }
    
    internal static unsafe void ImgResizingSettingDlgEnableBoth(CImgResizingSettingDlg* a)
    {
        WndEnableWindow((CWnd*)((byte*)a + 380), 1);
        WndEnableWindow((CWnd*)((byte*)a + 496), 1);
    }
    
    internal static unsafe void IteratorBaseAdopt(std._Iterator_base0* a, void* b)
    {
    }
    
    internal static unsafe void OutputPreviewDlgDoDataExchange(COutputPreviewDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1142, (CWnd*)((byte*)a + 148));
        DDX_Control(pDX, 1143, (CWnd*)((byte*)a + 264));
        DDX_Control(pDX, 1144, (CWnd*)((byte*)a + 380));
        DDX_Control(pDX, 1139, (CWnd*)((byte*)a + 496));
        DDX_Control(pDX, 1140, (CWnd*)((byte*)a + 612));
        DDX_Control(pDX, 1141, (CWnd*)((byte*)a + 728));
    }
    
    internal static unsafe AFX_MSGMAP* OutputPreviewDlgGetMessageMap(COutputPreviewDlg* a)
    {
        return OutputPreviewDlgGetThisMessageMap();
    }
    
    internal static unsafe void OutputPreviewDlgOnDrawItem(COutputPreviewDlg* a, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        WndOnDrawItem((CWnd*)a, nIDCtl, lpDrawItemStruct);
    }

    internal static unsafe void OutputPreviewDlgSetImageSize(COutputPreviewDlg* a, int nWidth, int nHeight)
    {
        *((int*)((byte*)a + 916)) = nWidth;
        *((int*)((byte*)a + 920)) = nHeight;
    }
}
