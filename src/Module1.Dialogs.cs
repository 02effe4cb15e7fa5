internal partial class Module1
{
    /// <summary>
    /// Reads exactly sizeof(tagRECT) bytes from the archive straight into rect. A short read throws
    /// an archive exception with cause code 3 instead of leaving a partly filled rectangle. It
    /// returns ar, so calls can be chained.
    /// </summary>
    internal static unsafe CArchive* ArchiveExtract(CArchive* ar, tagRECT* rect)
    {
        if (ArchiveRead(ar, rect, (uint)sizeof(tagRECT)) != sizeof(tagRECT))
        {
            AfxThrowArchiveException(3, null);
        }
        return ar;
    }
    
    /// <summary>
    /// Shrinks the array to zero elements. The -1 grow-by argument leaves the array's current
    /// growth setting unchanged.
    /// </summary>
    internal static unsafe void StringArrayRemoveAll(CStringArray* array)
    {
        StringArraySetSize(array, 0, -1);
    }
    
    /// <summary>
    /// Bit 0 of the archive's mode word set means the archive is loading. ArchiveIsStoring below returns the
    /// opposite bit, so exactly one of the two is 1.
    /// </summary>
    internal static unsafe int ArchiveIsLoading(CArchive* ar)
    {
        return *((int*)((byte*)ar + 24)) & 1;
    }
    
    /// <summary>
    /// Reads the int as a 32-bit long through ArchiveExtractLong and returns ar for chaining.
    /// </summary>
    internal static unsafe CArchive* ArchiveExtract(CArchive* ar, int* i)
    {
        return ArchiveExtractLong(ar, i);
    }
    
    /// <summary>
    /// Empties the array by setting its size to 0. The -1 keeps the existing grow-by value.
    /// </summary>
    internal static unsafe void DWordArrayRemoveAll(CDWordArray* array)
    {
        DWordArraySetSize(array, 0, -1);
    }
    
    /// <summary>
    /// Empties the byte array the same way as DWordArrayRemoveAll: size 0, grow-by -1.
    /// </summary>
    internal static unsafe void ByteArrayRemoveAll(CByteArray* array)
    {
        ByteArraySetSize(array, 0, -1);
    }
    
    /// <summary>
    /// Writes the rectangle's raw bytes. Unlike the matching ArchiveExtract, no byte count is
    /// checked here. It returns ar for chaining.
    /// </summary>
    internal static unsafe CArchive* ArchiveInsert(CArchive* ar, tagRECT* rect)
    {
        ArchiveWrite(ar, rect, (uint)sizeof(tagRECT));
        return ar;
    }
    
    /// <summary>
    /// Reads the element count at offset 8 and the data pointer at offset 4. Both bounds tests are
    /// evaluated, because &amp; does not short-circuit. A valid index gives data + index * 2. For
    /// example, data at 0x1000 and index 3 give 0x1006. A negative index, or one equal to or above
    /// the count, goes to AfxThrowInvalidArgException.
    /// </summary>
    internal static unsafe ushort* WordArrayElementAt(CWordArray* array, int nIndex)
    {
        if (nIndex >= 0 & nIndex < *((int*)((byte*)array + 8)))
        {
            return (ushort*)(nIndex * 2 + *((int*)((byte*)array + 4)));
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Same checked lookup as WordArrayElementAt. Both must keep the same layout (data at 4, count at 8).
    /// </summary>
    internal static unsafe ushort* WordArrayAt(CWordArray* array, int nIndex)
    {
        if (nIndex >= 0 & nIndex < *((int*)((byte*)array + 8)))
        {
            return (ushort*)(nIndex * 2 + *((int*)((byte*)array + 4)));
        }
        AfxThrowInvalidArgException();
        return null;
    }
    
    internal static unsafe int WordArrayGetSize(CWordArray* array)
    {
        // Returns the same count field at offset 8 that the WordArrayElementAt and WordArrayAt
        // bounds checks compare against.
        return *((int*)((byte*)array + 8));
    }
    
    internal static unsafe int ArchiveIsStoring(CArchive* ar)
    {
        // Flips bit 0 of the mode word at offset 24. For example, a mode word of 0 gives ~0 & 1 =
        // 1 (storing), and a mode word of 1 gives 0.
        return ~*((int*)((byte*)ar + 24)) & 1;
    }
    
    internal static unsafe CArchive* ArchiveInsert(CArchive* ar, CObject* pOb)
    {
        // Writes the object through ArchiveWriteObject and returns ar, so inserts can be chained
        // like the tagRECT overload.
        ArchiveWriteObject(ar, pOb);
        return ar;
    }
    
    internal static unsafe void ObjectDelete(void* p)
    {
        // Releases memory with delete. Pair it with blocks that came from ObjectNew.
        delete(p);
    }
    
    internal static unsafe void* ObjectNew(uint nSize)
    {
        // Allocates nSize bytes with new. The memory is released with ObjectDelete.
        return @new(nSize);
    }
    
    internal static unsafe AFX_MSGMAP* CoolButtonBarGetMessageMap(CCoolButtonBar* bar)
    {
        // Ignores bar and returns the class's static message map.
        return CoolButtonBarGetThisMessageMap();
    }
    
    /// <summary>
    /// Loads the four toolbar bitmaps and saves their resource IDs at offsets 3016 to 3028, so CoolButtonBarOnSysColorChange
    /// can load them again later. nBitmapID must point to at least four IDs.
    /// </summary>
    internal static unsafe void CoolButtonBarInitialize(CCoolButtonBar* bar, int nMaxButtons, _COOLBUTTONBAR_DATA* pData, int* nBitmapID, sbyte* resDllFile)
    {
        // Each ID goes to a fixed slot: ID 0 to the bitmap at 2932, ID 1 to 2924, ID 2 to 2940 and
        // ID 3 to 2948. This is not in offset order. CoolButtonBarOnSysColorChange reloads the
        // slots with the same pairing from the IDs saved below.
        CBitmapLoadBitmap((CBitmap*)((byte*)bar + 2932), (uint)(*nBitmapID));
        CBitmapLoadBitmap((CBitmap*)((byte*)bar + 2924), (uint)(*(nBitmapID + 1)));
        CBitmapLoadBitmap((CBitmap*)((byte*)bar + 2940), (uint)(*(nBitmapID + 2)));
        CBitmapLoadBitmap((CBitmap*)((byte*)bar + 2948), (uint)(*(nBitmapID + 3)));
        *((int*)((byte*)bar + 3016)) = *nBitmapID;
        *((int*)((byte*)bar + 3020)) = *(nBitmapID + 1);
        *((int*)((byte*)bar + 3024)) = *(nBitmapID + 2);
        *((int*)((byte*)bar + 3028)) = *(nBitmapID + 3);
        *((int*)((byte*)bar + 3032)) = 1;
        // Fills a BITMAP structure (24 bytes on 32-bit) at offset 2956 from the handle of the
        // bitmap at 2932, which sits at 2936. CoolButtonBarGetBitmapSize reads the width and height back from offsets
        // 2960 and 2964.
        GetObjectW(*((int*)((byte*)bar + 2936)), 24, (byte*)bar + 2956);
        *((int*)((byte*)bar + 2980)) = -1;
        *((int*)((byte*)bar + 2984)) = -1;
        *((int*)((byte*)bar + 120)) = nMaxButtons;
        // The count at offset 120 is set to nMaxButtons before CoolButtonBarSetButtons runs. The
        // enable and disable loops later use this same field as the number of 28-byte button
        // entries.
        CoolButtonBarSetButtons(bar, pData);
    }
    
    /// <summary>
    /// Only stores the notify target's HWND at 2988 and the message number at 2992, both as 32-bit
    /// ints. Nothing is sent here.
    /// </summary>
    internal static unsafe void CoolButtonBarSetNotifyWindow(CCoolButtonBar* bar, HWND__* hNotifyWnd, uint nMsg)
    {
        *((int*)((byte*)bar + 2988)) = (int)hNotifyWnd;
        *((int*)((byte*)bar + 2992)) = (int)nMsg;
    }
    
    /// <summary>
    /// Button entries are 28 bytes apart, starting at offset 124. Each entry has its enabled byte
    /// first and the button ID 4 bytes later. The loop walks the ID fields from offset 128. For
    /// example, a match at nCounter 2 compares the ID at 184 and clears the byte at 180. Only the
    /// first entry with buttonID is changed.
    /// </summary>
    internal static unsafe void CoolButtonBarDisableButton(CCoolButtonBar* bar, int buttonID, int bRedraw)
    {
        int nCounter = 0;
        CCoolButtonBar* button;
        int nCount;
        // A count of 0 or less skips the search entirely, so nothing is changed or redrawn.
        if (0 < (nCount = *((int*)((byte*)bar + 120))))
        {
            button = (CCoolButtonBar*)((byte*)bar + 128);
            for (; ; )
            {
                if (*((int*)button) == buttonID)
                {
                    *((byte*)bar + nCounter * 28 + 124) = 0;
                    // The redraw is requested only when a matching button was found. It
                    // invalidates the whole client area of the HWND at offset 32 without erasing
                    // the background.
                    if (bRedraw != 0)
                    {
                        InvalidateRect(*((int*)((byte*)bar + 32)), null, 0);
                    }
                    break;
                }
                nCounter = nCounter + 1;
                button = (CCoolButtonBar*)((byte*)button + 28);
                // Leaves the loop after the last entry when no ID matched. In that case bRedraw
                // has no effect.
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
    internal static unsafe void CoolButtonBarEnableButton(CCoolButtonBar* bar, int buttonID, int bRedraw)
    {
        int nCounter = 0;
        CCoolButtonBar* button;
        int nCount;
        // As in the disable version, an unknown buttonID changes nothing and causes no redraw,
        // even when bRedraw is nonzero.
        if (0 < (nCount = *((int*)((byte*)bar + 120))))
        {
            button = (CCoolButtonBar*)((byte*)bar + 128);
            for (; ; )
            {
                if (*((int*)button) == buttonID)
                {
                    *((byte*)bar + nCounter * 28 + 124) = 1;
                    if (bRedraw != 0)
                    {
                        InvalidateRect(*((int*)((byte*)bar + 32)), null, 0);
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
    /// Starts directly at the first enabled byte (offset 124) and steps 28 bytes per entry. The
    /// count at offset 120 is read again on every pass.
    /// </summary>
    internal static unsafe void CoolButtonBarDisableAll(CCoolButtonBar* bar, int bRedraw)
    {
        CCoolButtonBar* button;
        int nCounter = 0;
        if (0 < *((int*)((byte*)bar + 120)))
        {
            button = (CCoolButtonBar*)((byte*)bar + 124);
            do
            {
                *((byte*)button) = 0;
                nCounter = nCounter + 1;
                button = (CCoolButtonBar*)((byte*)button + 28);
            }
            while (nCounter < *((int*)((byte*)bar + 120)));
        }
        // Unlike CoolButtonBarDisableButton, the redraw here happens whenever bRedraw is nonzero,
        // even when the bar has no buttons.
        if (bRedraw != 0)
        {
            InvalidateRect(*((int*)((byte*)bar + 32)), null, 0);
        }
    }

    /// <summary>
    /// Sets every button's enabled byte to 1, using the same stride and start as CoolButtonBarDisableAll.
    /// </summary>
    internal static unsafe void CoolButtonBarEnableAll(CCoolButtonBar* bar, int bRedraw)
    {
        CCoolButtonBar* button;
        int nCounter = 0;
        if (0 < *((int*)((byte*)bar + 120)))
        {
            button = (CCoolButtonBar*)((byte*)bar + 124);
            do
            {
                *((byte*)button) = 1;
                nCounter = nCounter + 1;
                button = (CCoolButtonBar*)((byte*)button + 28);
            }
            while (nCounter < *((int*)((byte*)bar + 120)));
        }
        // Redraws whenever bRedraw is nonzero, whatever the button count. The 0 argument means the
        // background is not erased.
        if (bRedraw != 0)
        {
            InvalidateRect(*((int*)((byte*)bar + 32)), null, 0);
        }
    }
    
    /// <summary>
    /// Returns the bitmap width and height cached by GetObjectW. They are only valid after CoolButtonBarInitialize or
    /// CoolButtonBarOnSysColorChange has run.
    /// </summary>
    internal static unsafe CSize* CoolButtonBarGetBitmapSize(CCoolButtonBar* bar, CSize* size)
    {
        *((int*)size) = *((int*)((byte*)bar + 2960));
        *((int*)((byte*)size + 4)) = *((int*)((byte*)bar + 2964));
        // Writes the width to the first int of size and the height to the second, then returns the
        // caller's own size pointer.
        return size;
    }
    
    /// <summary>
    /// Returns nonzero without drawing anything. This reports the background as already erased, so
    /// the default erase is skipped.
    /// </summary>
    internal static unsafe int CoolButtonBarOnEraseBkgnd(CCoolButtonBar* bar, CDC* pDC)
    {
        return 1;
    }
    
    internal static unsafe void CoolButtonBarPreSubclassWindow(CCoolButtonBar* bar)
    {
        // Forwards to the base CWnd handling with no extra setup.
        WndPreSubclassWindow((CWnd*)bar);
    }
    
    /// <summary>
    /// Depends on CoolButtonBarInitialize having saved the four resource IDs at 3016 to 3028. The
    /// handler rebuilds the bitmaps, refreshes the cached size and tooltips, then lays out and
    /// repaints. It always returns 0.
    /// </summary>
    internal static unsafe int CoolButtonBarOnSysColorChange(CCoolButtonBar* bar, uint wp, int lp)
    {
        CCoolButtonBar* buttons;
        // The old GDI objects are deleted before the reload, so each bitmap slot then holds only
        // the newly loaded handle.
        GdiObjectDeleteObject((CGdiObject*)((byte*)bar + 2932));
        GdiObjectDeleteObject((CGdiObject*)((byte*)bar + 2924));
        GdiObjectDeleteObject((CGdiObject*)((byte*)bar + 2940));
        GdiObjectDeleteObject((CGdiObject*)((byte*)bar + 2948));
        // Uses the same ID-to-slot pairing as CoolButtonBarInitialize: 3016 to 2932, 3020 to 2924,
        // 3024 to 2940 and 3028 to 2948.
        CBitmapLoadBitmap((CBitmap*)((byte*)bar + 2932), (uint)(*((int*)((byte*)bar + 3016))));
        CBitmapLoadBitmap((CBitmap*)((byte*)bar + 2924), (uint)(*((int*)((byte*)bar + 3020))));
        CBitmapLoadBitmap((CBitmap*)((byte*)bar + 2940), (uint)(*((int*)((byte*)bar + 3024))));
        CBitmapLoadBitmap((CBitmap*)((byte*)bar + 2948), (uint)(*((int*)((byte*)bar + 3028))));
        *((int*)((byte*)bar + 3032)) = 1;
        // Refreshes the cached BITMAP at 2956 from the reloaded bitmap's handle, so
        // CoolButtonBarGetBitmapSize returns the new dimensions.
        GetObjectW(*((int*)((byte*)bar + 2936)), 24, (byte*)bar + 2956);
        // A nonzero value at offset 3000 is passed to ToolTipCtrlAddTool once per button, with each button's ID
        // offset by 100.
        if (*((int*)((byte*)bar + 3000)) != 0)
        {
            int nCount = 0;
            if (0 < *((int*)((byte*)bar + 120)))
            {
                buttons = (CCoolButtonBar*)((byte*)bar + 128);
                do
                {
                    // Reads each button ID from the entry's ID field, starting at offset 128 with
                    // a 28-byte stride. For example, a button ID of 40001 is registered as tool
                    // 40101.
                    ToolTipCtrlAddTool(*((int*)((byte*)bar + 3000)), (CWnd*)bar, (uint)(*((int*)buttons) + 100));
                    nCount = nCount + 1;
                    buttons = (CCoolButtonBar*)((byte*)buttons + 28);
                }
                while (nCount < *((int*)((byte*)bar + 120)));
            }
        }
        // Layout runs after the bitmaps and cached size have been refreshed. The InvalidateRect
        // after it passes 1, so the background is erased, unlike the 0 used by the enable and
        // disable helpers.
        CoolButtonBarLayoutButtons(bar);
        InvalidateRect(*((int*)((byte*)bar + 32)), null, 1);
        return 0;
    }
    
    internal static unsafe void ToolTipCtrlActivate(CToolTipCtrl* toolTip, int bActivate)
    {
        // Sends TTM_ACTIVATE (1025) to the tooltip's HWND at offset 32, with bActivate as wParam.
        SendMessageW(*((int*)((byte*)toolTip + 32)), 1025U, (uint)bActivate, 0);
    }
    
    internal static unsafe CWnd* WndSetCapture(CWnd* window)
    {
        // SetCapture returns the window that held the capture before. The result therefore wraps
        // that earlier window, not this one.
        return WndFromHandle(SetCapture(*((int*)((byte*)window + 32))));
    }
    
    /// <summary>
    /// Stores x in the first int and y in the second, then returns the same pointer.
    /// </summary>
    internal static unsafe CPoint* CPointConstruct(CPoint* point, int initX, int initY)
    {
        *((int*)point) = initX;
        *((int*)((byte*)point + 4)) = initY;
        return point;
    }
    
    internal static unsafe HINSTANCE__* AfxGetInstanceHandle()
    {
        // The instance handle is read from offset 8 of the current module state.
        return (HINSTANCE__*)(*((int*)((byte*)AfxGetModuleState() + 8)));
    }
    
    internal static unsafe CMenu* MenuGetSubMenu(CMenu* menu, int nPos)
    {
        // A CMenu keeps its HMENU at offset 4. Every Menu wrapper below reads it from there.
        return MenuFromHandle(GetSubMenu(*((int*)((byte*)menu + 4)), nPos));
    }
    
    internal static unsafe uint MenuCheckMenuItem(CMenu* menu, uint nIDCheckItem, uint nCheck)
    {
        return CheckMenuItem(*((int*)((byte*)menu + 4)), nIDCheckItem, nCheck);
    }
    
    internal static unsafe int MenuModifyMenu(CMenu* menu, uint nPosition, uint nFlags, uint nIDNewItem, char* lpszNewItem)
    {
        return ModifyMenuW(*((int*)((byte*)menu + 4)), nPosition, nFlags, nIDNewItem, lpszNewItem);
    }
    
    internal static unsafe uint MenuGetMenuItemID(CMenu* menu, int nPos)
    {
        return GetMenuItemID(*((int*)((byte*)menu + 4)), nPos);
    }
    
    internal static unsafe int MenuGetMenuItemCount(CMenu* menu)
    {
        return GetMenuItemCount(*((int*)((byte*)menu + 4)));
    }
    
    /// <summary>
    /// Thin wrapper that calls the wide-character GetPrivateProfileStringW with the same arguments.
    /// </summary>
    internal static unsafe uint GetPrivateProfileString(char* lpAppName, char* lpKeyName, char* lpDefault, char* lpReturnedString, uint nSize, char* lpFileName)
    {
        return GetPrivateProfileStringW(lpAppName, lpKeyName, lpDefault, lpReturnedString, nSize, lpFileName);
    }
    
    /// <summary>
    /// Zeroes the first field, stores dwUserData at offset 4 and the bAbsolutePath flag at offset
    /// 8.
    /// </summary>
    internal static unsafe CARRegistrySP* ARRegistrySPConstruct(CARRegistrySP* registry, int bAbsolutePath, uint dwUserData)
    {
        *((int*)registry) = 0;
        *((int*)((byte*)registry + 4)) = (int)dwUserData;
        *((int*)((byte*)registry + 8)) = bAbsolutePath;
        return registry;
    }
    
    internal static unsafe bool CStringNotEquals(ATL.CString* str1, char ch2)
    {
        // Returns false only for a one-character string equal to ch2. For example, "a" against 'a'
        // gives false, while "ab" or an empty string against 'a' give true.
        if (CSimpleStringGetLength((ATL.CSimpleString*)str1) == 1 && CSimpleStringGetAt((ATL.CSimpleString*)str1, 0) == ch2)
        {
            return false;
        }
        return true;
    }
    
    internal static unsafe void AboutDlgDoDataExchange(CAboutDlg* dialog, CDataExchange* pDX)
    {
        // Binds seven controls. The first member is at 148, and the others start at 264 with a
        // 316-byte spacing. Every ID bound here is also in the AboutDlgOnCtlColor child-mode list.
        DDX_Control(pDX, 1158, (CWnd*)((byte*)dialog + 148));
        DDX_Control(pDX, 1121, (CWnd*)((byte*)dialog + 264));
        DDX_Control(pDX, 1120, (CWnd*)((byte*)dialog + 580));
        DDX_Control(pDX, 1118, (CWnd*)((byte*)dialog + 896));
        DDX_Control(pDX, 1117, (CWnd*)((byte*)dialog + 1212));
        DDX_Control(pDX, 1115, (CWnd*)((byte*)dialog + 1528));
        DDX_Control(pDX, 1113, (CWnd*)((byte*)dialog + 1844));
    }
    
    internal static unsafe AFX_MSGMAP* AboutDlgGetMessageMap(CAboutDlg* dialog)
    {
        return AboutDlgGetThisMessageMap();
    }
    
    internal static unsafe int AboutDlgOnCreate(CAboutDlg* dialog, tagCREATESTRUCTW* cs)
    {
        // Only forwards to the base CWnd create handler.
        return WndOnCreate((CWnd*)dialog, cs);
    }
    
    /// <summary>
    /// In child mode, the style mask 0x3F33FFFF clears WS_POPUP, WS_CHILD, WS_CAPTION, WS_SYSMENU
    /// and WS_THICKFRAME. The code then adds WS_CHILD, so the dialog can be embedded in a parent
    /// window without a frame. The flag must be set through AboutDlgSetChild before this runs.
    /// </summary>
    internal static unsafe void AboutDlgPreSubclassWindow(CAboutDlg* dialog)
    {
        if (*((int*)((byte*)dialog + 2160)) != 0)
        {
            // Offset -16 is the window style. For example, a popup style with a caption and system
            // menu, 0x80C80000, masked with 0x3F33FFFF gives 0. Adding WS_CHILD then gives
            // 0x40000000.
            int lStyle = GetWindowLongW(*((int*)((byte*)dialog + 32)), -16) & 1060372479 | 1073741824;
            SetWindowLongW(*((int*)((byte*)dialog + 32)), -16, lStyle);
        }
        // The base handler runs after the style change, so it sees the child style.
        WndPreSubclassWindow((CWnd*)dialog);
    }
    
    /// <summary>
    /// Sets the child-mode flag at 2160 that AboutDlgPreSubclassWindow and AboutDlgOnCtlColor read.
    /// </summary>
    internal static unsafe void AboutDlgSetChild(CAboutDlg* dialog, int bChild)
    {
        *((int*)((byte*)dialog + 2160)) = bChild;
    }
    
    /// <summary>
    /// In child mode, the listed static controls get mode 1 from DcSetBkMode and stock object 0 as their
    /// brush. Other controls, and all controls outside child mode, keep the default brush.
    /// </summary>
    internal static unsafe HBRUSH__* AboutDlgOnCtlColor(CAboutDlg* dialog, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        // The base brush is always computed, even when child mode replaces it below.
        HBRUSH__* hbr = WndOnCtlColor((CWnd*)dialog, pDC, pWnd, nCtlColor);
        int id = WndGetDlgCtrlID(pWnd);
        if (*((int*)((byte*)dialog + 2160)) != 0)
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
    internal static unsafe int AboutDlgPreTranslateMessage(CAboutDlg* dialog, tagMSG* pMsg)
    {
        // In a 32-bit MSG the message is at offset 4 and wParam at offset 8. wParam is cast to a
        // char before the message check. For any message other than WM_KEYDOWN the cast value is
        // not used.
        char nVirtKey = (char)*((int*)((byte*)pMsg + 8));
        if (*((int*)((byte*)pMsg + 4)) == 256)
        {
            if (nVirtKey == 27 | nVirtKey == 13)
            {
                return 1;
            }
        }
        return DialogPreTranslateMessage((CDialog*)dialog, pMsg);
    }
    
    internal static unsafe int DialogCreate(CDialog* dialog, uint nIDTemplate, CWnd* pParentWnd)
    {
        // Converts the numeric template ID into a resource-name pointer. Only the low 16 bits are
        // kept, so 0x10065 becomes 0x65.
        return DialogCreate(dialog, (char*)(ushort)nIDTemplate, pParentWnd);
    }
    
    internal static unsafe void AddNewLayerDlgDoDataExchange(CAddNewLayerDlg* dialog, CDataExchange* pDX)
    {
        // Binds control ID 1 to the member at offset 148.
        DDX_Control(pDX, 1, (CWnd*)((byte*)dialog + 148));
    }
    
    internal static unsafe AFX_MSGMAP* AddNewLayerDlgGetMessageMap(CAddNewLayerDlg* dialog)
    {
        return AddNewLayerDlgGetThisMessageMap();
    }
    
    internal static unsafe int AddNewLayerDlgOnInitDialog(CAddNewLayerDlg* dialog)
    {
        DialogOnInitDialog((CDialog*)dialog);
        // Sets the caption from the CString at offset 264 after base initialization. Returning 1
        // leaves initial focus to the default dialog handling.
        WndSetWindowText((CWnd*)dialog, CSimpleStringGetString((ATL.CSimpleString*)((byte*)dialog + 264)));
        return 1;
    }
    
    internal static unsafe HBRUSH__* AddNewLayerDlgOnCtlColor(CAddNewLayerDlg* dialog, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        // Every control gets the base brush unchanged.
        HBRUSH__* hbr = WndOnCtlColor((CWnd*)dialog, pDC, pWnd, nCtlColor);
        WndGetDlgCtrlID(pWnd);
        return hbr;
    }
    
    internal static unsafe void AddNewLayerDlgOnDrawItem(CAddNewLayerDlg* dialog, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        // Draw requests go to the base handler without custom drawing.
        WndOnDrawItem((CWnd*)dialog, nIDCtl, lpDrawItemStruct);
    }
    
    internal static unsafe ATL.CString* StringArrayElementAt(CStringArray* array, int nIndex)
    {
        // Elements are 4 bytes apart, so for example index 2 gives data + 8. The bounds rule is
        // the same as in WordArrayElementAt: 0 <= index < count at offset 8, otherwise
        // AfxThrowInvalidArgException.
        if (nIndex >= 0 & nIndex < *((int*)((byte*)array + 8)))
        {
            return (ATL.CString*)(nIndex * 4 + *((int*)((byte*)array + 4)));
        }
        AfxThrowInvalidArgException();
        return null;
    }
    
    internal static unsafe int StringArrayGetSize(CStringArray* array)
    {
        // Returns the count at offset 8 that StringArrayElementAt checks against.
        return *((int*)((byte*)array + 8));
    }
    
    internal static unsafe int WndMessageBox(CWnd* window, char* lpszText, char* lpszCaption, uint nType)
    {
        // Forwards to WndMessageBoxW and returns its button result.
        return WndMessageBoxW(window, lpszText, lpszCaption, nType);
    }
    
    internal static unsafe void AddNewTempDlgDoDataExchange(CAddNewTempDlg* dialog, CDataExchange* pDX)
    {
        // Same single binding as the add-layer dialog: control ID 1 to the member at offset 148.
        DDX_Control(pDX, 1, (CWnd*)((byte*)dialog + 148));
    }
    
    internal static unsafe AFX_MSGMAP* AddNewTempDlgGetMessageMap(CAddNewTempDlg* dialog)
    {
        return AddNewTempDlgGetThisMessageMap();
    }
    
    internal static unsafe int AddNewTempDlgOnInitDialog(CAddNewTempDlg* dialog)
    {
        DialogOnInitDialog((CDialog*)dialog);
        // The caption comes from the CString at offset 264, set after base initialization.
        WndSetWindowText((CWnd*)dialog, CSimpleStringGetString((ATL.CSimpleString*)((byte*)dialog + 264)));
        return 1;
    }
    
    internal static unsafe HBRUSH__* AddNewTempDlgOnCtlColor(CAddNewTempDlg* dialog, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        // Returns the base brush for every control.
        HBRUSH__* hbr = WndOnCtlColor((CWnd*)dialog, pDC, pWnd, nCtlColor);
        WndGetDlgCtrlID(pWnd);
        return hbr;
    }
    
    internal static unsafe void AddNewTempDlgOnDrawItem(CAddNewTempDlg* dialog, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        // Forwards drawing to the base handler.
        WndOnDrawItem((CWnd*)dialog, nIDCtl, lpDrawItemStruct);
    }
    
    internal static unsafe bool Str_IsSpace(sbyte ch)
    {
        // Only values 0 to 127 reach isspace. Negative bytes, such as (sbyte)0xA0 = -96, return
        // false without calling it.
        if (ch >= 0 & ch < 128)
        {
            return isspace(ch) != 0;
        }
        return false;
    }
    
    /// <summary>
    /// Zeroes the first 24 bytes of the status structure in three 8-byte writes.
    /// </summary>
    internal static unsafe CFileStatus* FileStatusConstruct(CFileStatus* status)
    {
        *((ulong*)status) = 0UL;
        *((ulong*)((byte*)status + 8)) = 0UL;
        *((ulong*)((byte*)status + 16)) = 0UL;
        return status;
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
        // Wrapper that calls DeleteFileW and returns its nonzero-on-success result.
        return DeleteFileW(lpFileName);
    }
    
    /// <summary>
    /// Sets the 64-bit time value to 0.
    /// </summary>
    internal static unsafe ATL.CTime* TimeConstruct(ATL.CTime* time)
    {
        *((long*)time) = 0L;
        return time;
    }
    
    /// <summary>
    /// Empty body: destroying the exception does nothing here.
    /// </summary>
    internal static unsafe void ExceptionDestruct(CException* exception)
    {
    }
    
    internal static unsafe void ExceptionLinkDestruct(AFX_EXCEPTION_LINK* link)
    {
        // Destroying the link only calls AfxTryCleanup.
        AfxTryCleanup();
    }
    
    internal static unsafe uint GetPrivateProfileInt(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
    {
        // Wrapper that calls GetPrivateProfileIntW and returns nDefault's fallback behaviour
        // unchanged.
        return GetPrivateProfileIntW(lpAppName, lpKeyName, nDefault, lpFileName);
    }
    
    internal static unsafe int CreateDirectory(char* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
    {
        // Wrapper that calls CreateDirectoryW with the same two arguments.
        return CreateDirectoryW(lpPathName, lpSecurityAttributes);
    }
    
    internal static unsafe void CustomMsgBoxDlgDoDataExchange(CCustomMsgBoxDlg* dialog, CDataExchange* pDX)
    {
        // Binds four controls at 116-byte spacing from offset 148. The GDI object at 612 follows
        // the last one.
        DDX_Control(pDX, 1152, (CWnd*)((byte*)dialog + 148));
        DDX_Control(pDX, 1151, (CWnd*)((byte*)dialog + 264));
        DDX_Control(pDX, 1, (CWnd*)((byte*)dialog + 380));
        DDX_Control(pDX, 1150, (CWnd*)((byte*)dialog + 496));
    }
    
    internal static unsafe AFX_MSGMAP* CustomMsgBoxDlgGetMessageMap(CCustomMsgBoxDlg* dialog)
    {
        return CustomMsgBoxDlgGetThisMessageMap();
    }
    
    internal static unsafe HBRUSH__* CustomMsgBoxDlgOnCtlColor(CCustomMsgBoxDlg* dialog, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr = WndOnCtlColor((CWnd*)dialog, pDC, pWnd, nCtlColor);
        WndGetDlgCtrlID(pWnd);
        return hbr;
    }
    
    internal static unsafe void CustomMsgBoxDlgOnDrawItem(CCustomMsgBoxDlg* dialog, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        WndOnDrawItem((CWnd*)dialog, nIDCtl, lpDrawItemStruct);
    }
    
    internal static unsafe void CustomMsgBoxDlgOnDestroy(CCustomMsgBoxDlg* dialog)
    {
        // Runs the base destroy first, then deletes the GDI object stored at offset 612.
        WndOnDestroy((CWnd*)dialog);
        GdiObjectDeleteObject((CGdiObject*)((byte*)dialog + 612));
    }
    
    internal static unsafe void EditTempImgDlgDoDataExchange(CEditTempImgDlg* dialog, CDataExchange* pDX)
    {
        // Members are 116 bytes apart, except for the 188-byte gap after the control at 844. The
        // HWNDs read by the handlers below sit 32 bytes into these members: slider at 380 (HWND at
        // 412), combo at 1032 (HWND at 1064), control at 1148 (HWND at 1180).
        DDX_Control(pDX, 1125, (CWnd*)((byte*)dialog + 148));
        DDX_Control(pDX, 1157, (CWnd*)((byte*)dialog + 264));
        DDX_Control(pDX, 1094, (CWnd*)((byte*)dialog + 380));
        DDX_Control(pDX, 1055, (CWnd*)((byte*)dialog + 496));
        DDX_Control(pDX, 1090, (CWnd*)((byte*)dialog + 612));
        DDX_Control(pDX, 1089, (CWnd*)((byte*)dialog + 728));
        DDX_Control(pDX, 1084, (CWnd*)((byte*)dialog + 844));
        DDX_Control(pDX, 1088, (CWnd*)((byte*)dialog + 1032));
        DDX_Control(pDX, 1086, (CWnd*)((byte*)dialog + 1148));
        DDX_Control(pDX, 1111, (CWnd*)((byte*)dialog + 1264));
    }
    
    internal static unsafe AFX_MSGMAP* EditTempImgDlgGetMessageMap(CEditTempImgDlg* dialog)
    {
        return EditTempImgDlgGetThisMessageMap();
    }
    
    internal static unsafe int EditTempImgDlgPreTranslateMessage(CEditTempImgDlg* dialog, tagMSG* pMsg)
    {
        // Same Escape and Enter filter as AboutDlgPreTranslateMessage. Other messages go to the
        // dialog base.
        char nVirtKey = (char)*((int*)((byte*)pMsg + 8));
        if (*((int*)((byte*)pMsg + 4)) == 256)
        {
            if (nVirtKey == 27 | nVirtKey == 13)
            {
                return 1;
            }
        }
        return DialogPreTranslateMessage((CDialog*)dialog, pMsg);
    }
    
    internal static unsafe void EditTempImgDlgOnCommand32774(CEditTempImgDlg* dialog)
    {
        // Forwards a WM_COMMAND with this command ID to the text template dialog. That
        // dialog must already exist, because its HWND is read through the global.
        SendMessageW(*((int*)((byte*)g_CpTextEditTempDlg + 32)), WM_COMMAND, 32774U, 0);
    }
    
    internal static unsafe void EditTempImgDlgOnCommand32775(CEditTempImgDlg* dialog)
    {
        // Same forwarding as the 32774 handler, for command 32775.
        SendMessageW(*((int*)((byte*)g_CpTextEditTempDlg + 32)), WM_COMMAND, 32775U, 0);
    }
    
    internal static unsafe void EditTempImgDlgOnCommand32776(CEditTempImgDlg* dialog)
    {
        // Same forwarding, for command 32776. g_CpTextEditTempDlg must already exist.
        SendMessageW(*((int*)((byte*)g_CpTextEditTempDlg + 32)), WM_COMMAND, 32776U, 0);
    }
    
    internal static unsafe void EditTempImgDlgOnTextLayerChange(CEditTempImgDlg* dialog)
    {
        // CB_GETCURSEL (327) on the control bound at 1148 returns the selected index, or -1 when
        // nothing is selected. That value is passed as-is to EditTempTextDlgSelectTextLayer on the
        // text dialog.
        EditTempTextDlgSelectTextLayer(g_CpTextEditTempDlg, SendMessageW(*((int*)((byte*)dialog + 1180)), 327U, 0U, 0));
    }
    
    internal static unsafe void EditTempImgDlgOnLocationChange(CEditTempImgDlg* dialog)
    {
        // Reads the combo box bound at offset 1032 (its HWND is at 1064). The result is stored in
        // the shared global before EditTempImgDlgUpdatePreview runs, so EditTempImgDlgUpdatePreview sees the new value.
        g_nImageLocationVal = SendMessageW(*((int*)((byte*)dialog + 1064)), 327U, 0U, 0);
        EditTempImgDlgUpdatePreview(dialog);
    }
    
    internal static unsafe void EditTempImgDlgOnTransparencyChange(CEditTempImgDlg* dialog, tagNMHDR* pNMHDR, int* pResult)
    {
        // 1024 is TBM_GETPOS on the slider bound at offset 380. The global is updated before EditTempImgDlgUpdatePreview
        // is called.
        g_nImageTransparencyVal = SendMessageW(*((int*)((byte*)dialog + 412)), 1024U, 0U, 0);
        EditTempImgDlgUpdatePreview(dialog);
        *pResult = 0;
    }
    
    internal static unsafe int SliderCtrlGetPos(CSliderCtrl* sliderCtrl)
    {
        // TBM_GETPOS on the slider's HWND at offset 32. Every control wrapper below reads the HWND
        // from that same offset.
        return SendMessageW(*((int*)((byte*)sliderCtrl + 32)), 1024U, 0U, 0);
    }
    
    internal static unsafe int ComboBoxGetCurSel(CComboBox* comboBox)
    {
        // CB_GETCURSEL. It returns -1 when there is no selection.
        return SendMessageW(*((int*)((byte*)comboBox + 32)), 327U, 0U, 0);
    }
    
    internal static unsafe int MenuLoadMenu(CMenu* menu, uint nIDResource)
    {
        ushort resourceId = (ushort)nIDResource;
        // Keeps only the low 16 bits of the ID. It finds the module holding a menu resource (type
        // 4), loads the menu and attaches it, returning the attach result.
        return MenuAttach(menu, LoadMenuW(AfxFindResourceHandle(resourceId, 4), resourceId));
    }
    
    internal static unsafe void SliderCtrlSetPos(CSliderCtrl* sliderCtrl, int nPos)
    {
        // TBM_SETPOS with wParam 1, so the slider redraws at the new position.
        SendMessageW(*((int*)((byte*)sliderCtrl + 32)), 1029U, 1U, nPos);
    }
    
    internal static unsafe int ComboBoxSetCurSel(CComboBox* comboBox, int nSelect)
    {
        // CB_SETCURSEL. The index goes in wParam.
        return SendMessageW(*((int*)((byte*)comboBox + 32)), 334U, (uint)nSelect, 0);
    }
    
    internal static unsafe void ComboBoxResetContent(CComboBox* comboBox)
    {
        // CB_RESETCONTENT removes all items.
        SendMessageW(*((int*)((byte*)comboBox + 32)), 331U, 0U, 0);
    }
    
    internal static unsafe void WndSetOwner(CWnd* window, CWnd* pOwnerWnd)
    {
        *((int*)((byte*)window + 84)) = pOwnerWnd != null ? *((int*)((byte*)pOwnerWnd + 32)) : 0;
    }
    
    internal static unsafe void SpinButtonCtrlSetRange32(CSpinButtonCtrl* spinButtonCtrl, int nLower, int nUpper)
    {
        // UDM_SETRANGE32 takes the lower limit in wParam and the upper limit in lParam.
        SendMessageW(*((int*)((byte*)spinButtonCtrl + 32)), 1135U, (uint)nLower, nUpper);
    }
    
    internal static unsafe void SliderCtrlSetTicFreq(CSliderCtrl* sliderCtrl, int nFreq)
    {
        // TBM_SETTICFREQ. The frequency goes in wParam.
        SendMessageW(*((int*)((byte*)sliderCtrl + 32)), 1044U, (uint)nFreq, 0);
    }
    
    internal static unsafe int ComboBoxAddString(CComboBox* comboBox, char* lpszString)
    {
        // CB_ADDSTRING. The string pointer goes in lParam and the new item's index is returned.
        return SendMessageW(*((int*)((byte*)comboBox + 32)), 323U, 0U, lpszString);
    }
    
    internal static unsafe int ComboBoxDeleteString(CComboBox* comboBox, uint nIndex)
    {
        // CB_DELETESTRING on index nIndex.
        return SendMessageW(*((int*)((byte*)comboBox + 32)), 324U, nIndex, 0);
    }
    
    internal static unsafe int ComboBoxGetCount(CComboBox* comboBox)
    {
        // CB_GETCOUNT returns the number of items.
        return SendMessageW(*((int*)((byte*)comboBox + 32)), 326U, 0U, 0);
    }
    
    internal static unsafe void EditTemplateDlgDoDataExchange(CEditTemplateDlg* dialog, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1125, (CWnd*)((byte*)dialog + 148));
        // The tab control bound at 264 has its HWND at 296, which EditTemplateDlgOnTabSelChange
        // queries.
        DDX_Control(pDX, 1027, (CWnd*)((byte*)dialog + 264));
    }
    
    internal static unsafe AFX_MSGMAP* EditTemplateDlgGetMessageMap(CEditTemplateDlg* dialog)
    {
        return EditTemplateDlgGetThisMessageMap();
    }
    
    internal static unsafe HBRUSH__* EditTemplateDlgOnCtlColor(CEditTemplateDlg* dialog, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr = WndOnCtlColor((CWnd*)dialog, pDC, pWnd, nCtlColor);
        // DoWatermark runs on every control-colour request, after the base brush is chosen. The
        // returned brush is not changed.
        DoWatermark(null, 0, 0, 0, 1);
        return hbr;
    }
    
    internal static unsafe void EditTemplateDlgOnTabSelChange(CEditTemplateDlg* dialog, tagNMHDR* pNMHDR, int* pResult)
    {
        // TCM_GETCURSEL (4875) on the tab HWND. Tab 0 prepares and shows the text dialog, tab 1
        // the image dialog. The page is prepared before it is shown (5) and the other page hidden
        // (0). Any other value, including -1, changes no page, though *pResult is still set. Both
        // global dialogs must exist.
        int selection = SendMessageW(*((int*)((byte*)dialog + 296)), 4875U, 0U, 0);
        if (selection != 0)
        {
            if (selection == 1)
            {
                EditTemplateDlgPrepareImagePage(dialog);
                WndShowWindow((CWnd*)g_CpTextEditTempDlg, 0);
                WndShowWindow((CWnd*)g_CpImgEditTempDlg, 5);
            }
        }
        else
        {
            EditTemplateDlgPrepareTextPage(dialog);
            WndShowWindow((CWnd*)g_CpTextEditTempDlg, 5);
            WndShowWindow((CWnd*)g_CpImgEditTempDlg, 0);
        }
        *pResult = 0;
    }
    
    internal static unsafe int TabCtrlGetCurSel(CTabCtrl* tabCtrl)
    {
        // TCM_GETCURSEL returns the selected tab index, or -1.
        return SendMessageW(*((int*)((byte*)tabCtrl + 32)), 4875U, 0U, 0);
    }
    
    internal static unsafe int TabCtrlInsertItem(CTabCtrl* tabCtrl, int nItem, char* lpszItem, int nImage)
    {
        // Mask 3 passes both the text and the image index. The item lParam is 0.
        return TabCtrlInsertItem(tabCtrl, 3U, nItem, lpszItem, nImage, 0);
    }
    
    internal static unsafe void EvaluationDlgDoDataExchange(CEvaluationDlg* dialog, CDataExchange* pDX)
    {
        // Binds three controls at 116-byte spacing from 148.
        DDX_Control(pDX, 1, (CWnd*)((byte*)dialog + 148));
        DDX_Control(pDX, 1133, (CWnd*)((byte*)dialog + 264));
        DDX_Control(pDX, 1134, (CWnd*)((byte*)dialog + 380));
    }
    
    internal static unsafe AFX_MSGMAP* EvaluationDlgGetMessageMap(CEvaluationDlg* dialog)
    {
        return EvaluationDlgGetThisMessageMap();
    }
    
    internal static unsafe void EvaluationDlgOnDestroy(CEvaluationDlg* dialog)
    {
        // Base destroy runs first. The raw handle at 500 is then freed with DeleteObject, and the
        // wrapped object at 504 through GdiObjectDeleteObject.
        WndOnDestroy((CWnd*)dialog);
        DeleteObject(*((int*)((byte*)dialog + 500)));
        GdiObjectDeleteObject((CGdiObject*)((byte*)dialog + 504));
    }
    
    internal static unsafe HBRUSH__* EvaluationDlgOnCtlColor(CEvaluationDlg* dialog, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* hbr = WndOnCtlColor((CWnd*)dialog, pDC, pWnd, nCtlColor);
        // Returns the base brush for every control.
        WndGetDlgCtrlID(pWnd);
        return hbr;
    }
    
    internal static unsafe void EvaluationDlgOnDrawItem(CEvaluationDlg* dialog, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        // Forwards drawing to the base handler.
        WndOnDrawItem((CWnd*)dialog, nIDCtl, lpDrawItemStruct);
    }
    
    internal static unsafe void EvaluationDlgOnButton1133(CEvaluationDlg* dialog)
    {
        // Ends the dialog with result 10, which is returned to whoever ran it modally.
        DialogEndDialog((CDialog*)dialog, 10);
    }
    
    internal static unsafe int CBrushCreateSolidBrush(CBrush* brush, uint crColor)
    {
        // Creates the brush and attaches its handle. The attach result is returned.
        return GdiObjectAttach((CGdiObject*)brush, CreateSolidBrush(crColor));
    }
    
    internal static unsafe void GeneralConfDlgDoDataExchange(CGeneralConfDlg* dialog, CDataExchange* pDX)
    {
        // Binds six controls at 116-byte spacing. ID 1025 is at 496 and ID 1021 at 728, which the
        // enable and disable helpers below use.
        DDX_Control(pDX, 1022, (CWnd*)((byte*)dialog + 148));
        DDX_Control(pDX, 1018, (CWnd*)((byte*)dialog + 264));
        DDX_Control(pDX, 1020, (CWnd*)((byte*)dialog + 380));
        DDX_Control(pDX, 1025, (CWnd*)((byte*)dialog + 496));
        DDX_Control(pDX, 1026, (CWnd*)((byte*)dialog + 612));
        DDX_Control(pDX, 1021, (CWnd*)((byte*)dialog + 728));
    }
    
    internal static unsafe AFX_MSGMAP* GeneralConfDlgGetMessageMap(CGeneralConfDlg* dialog)
    {
        return GeneralConfDlgGetThisMessageMap();
    }
    
    internal static unsafe int GeneralConfDlgPreTranslateMessage(CGeneralConfDlg* dialog, tagMSG* pMsg)
    {
        // Same Escape and Enter filter as AboutDlgPreTranslateMessage.
        char nVirtKey = (char)*((int*)((byte*)pMsg + 8));
        if (*((int*)((byte*)pMsg + 4)) == 256)
        {
            if (nVirtKey == 27 | nVirtKey == 13)
            {
                return 1;
            }
        }
        return DialogPreTranslateMessage((CDialog*)dialog, pMsg);
    }
    
    internal static unsafe void GeneralConfDlgDisable1021(CGeneralConfDlg* dialog)
    {
        // Disables the control bound as ID 1021 (member at 728).
        WndEnableWindow((CWnd*)((byte*)dialog + 728), 0);
    }
    
    internal static unsafe void GeneralConfDlgEnable1021(CGeneralConfDlg* dialog)
    {
        // Re-enables the ID 1021 control.
        WndEnableWindow((CWnd*)((byte*)dialog + 728), 1);
    }
    
    internal static unsafe void GeneralConfDlgDisable1025(CGeneralConfDlg* dialog)
    {
        // Disables the control bound as ID 1025 (member at 496).
        WndEnableWindow((CWnd*)((byte*)dialog + 496), 0);
    }
    
    internal static unsafe void GeneralConfDlgEnable1025(CGeneralConfDlg* dialog)
    {
        // Re-enables the ID 1025 control.
        WndEnableWindow((CWnd*)((byte*)dialog + 496), 1);
    }
    
    internal static unsafe void GeneralConfDlgOnPaint(CGeneralConfDlg* dialog)
    {
        // Painting is left to the default window procedure.
        WndDefault((CWnd*)dialog);
    }
    
    internal static unsafe bool MarkupSetData(CMarkup* markup, int nValue)
    {
        // Passes the int at offset 12 of the markup object as the element argument, together with
        // nValue.
        return MarkupSetElementData(markup, *((int*)((byte*)markup + 12)), nValue);
    }
    
    internal static unsafe int ButtonGetCheck(CButton* button)
    {
        // BM_GETCHECK returns the button's check state.
        return SendMessageW(*((int*)((byte*)button + 32)), 240U, 0U, 0);
    }
    
    internal static unsafe void WndDefaultHandler(CWnd* window)
    {
        // Passes the current message to the default handling.
        WndDefault(window);
    }
    
    internal static unsafe void ButtonSetCheck(CButton* button, int nCheck)
    {
        // BM_SETCHECK. The state goes in wParam.
        SendMessageW(*((int*)((byte*)button + 32)), 241U, (uint)nCheck, 0);
    }
    
    internal static unsafe int ComboBoxSetItemData(CComboBox* comboBox, int nIndex, uint dwItemData)
    {
        // CB_SETITEMDATA: the index goes in wParam and the data in lParam.
        return SendMessageW(*((int*)((byte*)comboBox + 32)), 337U, (uint)nIndex, (int)dwItemData);
    }
    
    internal static unsafe void ImgResizingSettingDlgDoDataExchange(CImgResizingSettingDlg* dialog, CDataExchange* pDX)
    {
        // Binds ID 1171 to the member at 380 and ID 1172 to the member at 496. The enable helpers
        // below toggle these two.
        DDX_Control(pDX, 1169, (CWnd*)((byte*)dialog + 148));
        DDX_Control(pDX, 1168, (CWnd*)((byte*)dialog + 264));
        DDX_Control(pDX, 1171, (CWnd*)((byte*)dialog + 380));
        DDX_Control(pDX, 1172, (CWnd*)((byte*)dialog + 496));
    }
    
    internal static unsafe AFX_MSGMAP* ImgResizingSettingDlgGetMessageMap(CImgResizingSettingDlg* dialog)
    {
        return ImgResizingSettingDlgGetThisMessageMap();
    }
    
    internal static unsafe void ImgResizingSettingDlgOnPaint(CImgResizingSettingDlg* dialog)
    {
        // Painting is left to the default window procedure.
        WndDefault((CWnd*)dialog);
    }
    
    /// <summary>
    /// Exactly one of the two resize controls is enabled. ImgResizingSettingDlgEnableBoth enables both.
    /// </summary>
    internal static unsafe void ImgResizingSettingDlgEnable1171Only(CImgResizingSettingDlg* dialog)
    {
        WndEnableWindow((CWnd*)((byte*)dialog + 380), 1);
        WndEnableWindow((CWnd*)((byte*)dialog + 496), 0);
    }
    
    internal static unsafe void ImgResizingSettingDlgEnable1172Only(CImgResizingSettingDlg* dialog)
    {
        // Mirror of ImgResizingSettingDlgEnable1171Only: the ID 1171 control is disabled and the
        // ID 1172 control enabled.
        WndEnableWindow((CWnd*)((byte*)dialog + 380), 0);
        WndEnableWindow((CWnd*)((byte*)dialog + 496), 1);
    }
    
    internal static unsafe void ImgResizingSettingDlgEnableBoth(CImgResizingSettingDlg* dialog)
    {
        // Enables both resize controls.
        WndEnableWindow((CWnd*)((byte*)dialog + 380), 1);
        WndEnableWindow((CWnd*)((byte*)dialog + 496), 1);
    }
    
    /// <summary>
    /// Empty body: adopting a parent does nothing for this iterator base.
    /// </summary>
    internal static unsafe void IteratorBaseAdopt(std._Iterator_base0* iterator, void* parent)
    {
    }
    
    internal static unsafe void OutputPreviewDlgDoDataExchange(COutputPreviewDlg* dialog, CDataExchange* pDX)
    {
        // Binds six controls at 116-byte spacing from 148.
        DDX_Control(pDX, 1142, (CWnd*)((byte*)dialog + 148));
        DDX_Control(pDX, 1143, (CWnd*)((byte*)dialog + 264));
        DDX_Control(pDX, 1144, (CWnd*)((byte*)dialog + 380));
        DDX_Control(pDX, 1139, (CWnd*)((byte*)dialog + 496));
        DDX_Control(pDX, 1140, (CWnd*)((byte*)dialog + 612));
        DDX_Control(pDX, 1141, (CWnd*)((byte*)dialog + 728));
    }
    
    internal static unsafe AFX_MSGMAP* OutputPreviewDlgGetMessageMap(COutputPreviewDlg* dialog)
    {
        return OutputPreviewDlgGetThisMessageMap();
    }
    
    internal static unsafe void OutputPreviewDlgOnDrawItem(COutputPreviewDlg* dialog, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        // Forwards drawing to the base handler.
        WndOnDrawItem((CWnd*)dialog, nIDCtl, lpDrawItemStruct);
    }

    /// <summary>
    /// Only stores the width at 916 and the height at 920. Nothing is redrawn here.
    /// </summary>
    internal static unsafe void OutputPreviewDlgSetImageSize(COutputPreviewDlg* dialog, int nWidth, int nHeight)
    {
        *((int*)((byte*)dialog + 916)) = nWidth;
        *((int*)((byte*)dialog + 920)) = nHeight;
    }
}
