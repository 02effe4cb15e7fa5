using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    internal static tagCONTROL* InitializeControl(tagCONTROL* control)
    {
        // The first 4 bytes are left untouched; only the four ints after them are zeroed.
        int* fields = (int*)((byte*)control + 4);
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
        fields[3] = 0;
        return control;
    }

    internal static void OutputPreviewDlgOnSize(COutputPreviewDlg* dialog, uint nType, int cx, int cy)
    {
        WndDefault((CWnd*)dialog);
    }

    internal static void OutputPreviewDlgOnLButtonUp(COutputPreviewDlg* dialog, uint nFlags, CPoint point)
    {
        ReleaseCapture();
        WndDefault((CWnd*)dialog);
    }

    internal static std.ControlVector* ControlVectorConstruct(std.ControlVector* vector)
    {
        // The vector is three 32-bit pointers: first element, one past the last element, and end
        // of storage. Empty means all three are zero.
        int* fields = (int*)vector;
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
        return vector;
    }

    internal static void ControlVectorTidy(std.ControlVector* vector)
    {
        int* fields = (int*)vector;
        if (fields[0] != 0)
        {
            // Iterators are orphaned before the storage is freed, so none is left pointing into
            // freed memory.
            ContainerOrphanAll((std._Container_base0*)vector);
            delete((void*)fields[0]);
        }
        // Reset even when nothing was allocated, so the vector is always left empty and a second
        // call frees nothing twice.
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
    }

    internal static std.ControlVectorConstIterator* ControlVectorBegin(std.ControlVector* vector, std.ControlVectorConstIterator* result)
    {
        *(int*)result = *(int*)vector;
        return result;
    }

    internal static std.ControlVectorConstIterator* ControlVectorEnd(std.ControlVector* vector, std.ControlVectorConstIterator* result)
    {
        *(int*)result = ((int*)vector)[1];
        return result;
    }

    internal static uint ControlVectorSize(std.ControlVector* vector)
    {
        int* fields = (int*)vector;
        // Elements are 4-byte pointers. Subtraction binds tighter than the shift, so first 0x1000
        // and last 0x100C give 12 >> 2 = 3.
        return (uint)(fields[1] - fields[0] >> 2);
    }

    internal static void ControlVectorPushBack(std.ControlVector* vector, tagCONTROL** value)
    {
        int* fields = (int*)vector;
        // The allocator lives right after the three pointers, at byte 12.
        std.ControlAllocator* allocator = (std.ControlAllocator*)((byte*)vector + 12);
        tagCONTROL** last = (tagCONTROL**)fields[1];
        // A value that points into the vector itself would dangle if Reserve reallocated, so that
        // case is handled apart.
        bool inside = value < last && (tagCONTROL**)fields[0] <= value;
        if (inside)
        {
            // Only the index survives reallocation; the source address is rebuilt from the new
            // first pointer below.
            uint index = (uint)((int*)value - (int*)fields[0]);
            // When full, storage grows by at least one slot before the new element is written.
            if (last == (tagCONTROL**)fields[2])
            {
                ControlVectorReserve(vector, 1u);
            }
            ConstructElementFromInside(allocator, (tagCONTROL**)fields[1], (tagCONTROL**)((int*)fields[0] + index));
        }
        else
        {
            if (last == (tagCONTROL**)fields[2])
            {
                ControlVectorReserve(vector, 1u);
            }
            ConstructElement(allocator, (tagCONTROL**)fields[1], value);
        }
        // Advances last by one 4-byte element; this runs only after the slot has been written.
        fields[1] += 4;
    }

    internal static std.ControlVectorConstIterator* ConstIteratorConstruct(std.ControlVectorConstIterator* iterator)
    {
        *(int*)iterator = 0;
        return iterator;
    }

    internal static tagCONTROL** ConstIteratorDereference(std.ControlVectorConstIterator* iterator)
    {
        return *(tagCONTROL***)iterator;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IteratorNotEquals(std.ControlVectorIterator* iterator, std.ControlVectorIterator* other)
    {
        return *(int*)iterator != *(int*)other;
    }

    /// <summary>
    /// Elements are raw pointers, so destroying them has nothing to do; the same holds for the
    /// DestroyRange overloads.
    /// </summary>
    internal static void ControlVectorDestroy(std.ControlVector* vector, tagCONTROL** first, tagCONTROL** last)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ControlVectorInside(std.ControlVector* vector, tagCONTROL** pointer)
    {
        int* fields = (int*)vector;
        return pointer < (tagCONTROL**)fields[1] && (tagCONTROL**)fields[0] <= pointer;
    }

    internal static void ControlVectorRelease(std.ControlVector* vector)
    {
        int* fields = (int*)vector;
        if (fields[0] != 0)
        {
            ContainerOrphanAll((std._Container_base0*)vector);
            delete((void*)fields[0]);
        }
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
    }

    internal static void ControlVectorOrphanRange(std.ControlVector* vector, tagCONTROL** first, tagCONTROL** last)
    {
    }

    internal static std.ControlVectorVal* VectorValConstruct(std.ControlVectorVal* vectorVal, std.ControlAllocator* allocator)
    {
        int* fields = (int*)vectorVal;
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
        return vectorVal;
    }

    internal static void VectorValDestruct(std.ControlVectorVal* vectorVal)
    {
    }

    internal static std.ControlAllocator* AllocatorConstruct(std.ControlAllocator* allocator)
    {
        return allocator;
    }

    internal static std.ControlAllocator* AllocatorCopy(std.ControlAllocator* allocator, std.ControlAllocator* other)
    {
        return allocator;
    }

    internal static std.ControlVectorConstIterator* ConstIteratorConstruct(std.ControlVectorConstIterator* iterator, tagCONTROL** pointer, std._Container_base0* container)
    {
        *(tagCONTROL***)iterator = pointer;
        return iterator;
    }

    internal static std.ControlVectorConstIterator* ConstIteratorIncrement(std.ControlVectorConstIterator* iterator)
    {
        *(int*)iterator += 4;
        return iterator;
    }

    internal static std.ControlVectorIterator* IteratorConstruct(std.ControlVectorIterator* iterator)
    {
        *(int*)iterator = 0;
        return iterator;
    }

    internal static tagCONTROL** IteratorDereference(std.ControlVectorIterator* iterator)
    {
        return *(tagCONTROL***)iterator;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IteratorEquals(std.ControlVectorIterator* iterator, std.ControlVectorIterator* other)
    {
        return *(int*)iterator == *(int*)other;
    }

    internal static uint ControlVectorCapacity(std.ControlVector* vector)
    {
        int* fields = (int*)vector;
        return (uint)(fields[2] - fields[0] >> 2);
    }

    internal static uint ControlVectorMaxSize(std.ControlVector* vector)
    {
        // 1073741823 is 2^30 - 1, the largest element count whose size in bytes (times 4, giving
        // 4294967292) still fits in 32 bits.
        return 1073741823u;
    }

    internal static uint ControlVectorGrowTo(std.ControlVector* vector, uint count)
    {
        const uint MaxSize = 1073741823u;
        int* fields = (int*)vector;
        uint capacity = (uint)(fields[2] - fields[0] >> 2);
        uint half = capacity >> 1;
        // Grows by half the current capacity. Capacity 10 gives 15, and capacity 0 gives 0. If
        // adding half would pass MaxSize, grown becomes 0 so the request itself wins.
        uint grown = MaxSize - half < capacity ? 0u : half + capacity;
        // Never returns less than count. Capacity 10 with count 20 returns 20.
        return grown < count ? count : grown;
    }

    internal static void AllocatorDeallocate(std.ControlAllocator* allocator, tagCONTROL** pointer, uint count)
    {
        delete(pointer);
    }

    internal static std.ControlVectorIterator* IteratorConstruct(std.ControlVectorIterator* iterator, tagCONTROL** pointer, std._Container_base0* container)
    {
        *(tagCONTROL***)iterator = pointer;
        return iterator;
    }

    internal static std.ControlVectorIterator* IteratorIncrement(std.ControlVectorIterator* iterator)
    {
        *(int*)iterator += 4;
        return iterator;
    }

    internal static void IteratorCompat(std.ControlVectorIterator* iterator, std.ControlVectorIterator* other)
    {
    }

    internal static tagCONTROL** AllocatorAllocate(std.ControlAllocator* allocator, uint count)
    {
        return AllocateControls(count, null);
    }

    internal static uint AllocatorMaxSize(std.ControlAllocator* allocator)
    {
        return 1073741823u;
    }

    internal static tagCONTROL** ForwardControlPointer(tagCONTROL** value)
    {
        return value;
    }

    internal static void ConstructElementFromInside(std.ControlAllocator* allocator, tagCONTROL** destination, tagCONTROL** source)
    {
        if (destination != null)
        {
            *destination = *source;
        }
    }

    internal static void ConstructElement(std.ControlAllocator* allocator, tagCONTROL** destination, tagCONTROL** source)
    {
        if (destination != null)
        {
            *destination = *source;
        }
    }

    internal static tagCONTROL** MoveControls(tagCONTROL** first, tagCONTROL** last, tagCONTROL** destination)
    {
        // last must not precede first, or the uint cast turns the negative span into a huge byte
        // count.
        uint byteCount = (uint)((byte*)last - (byte*)first);
        // memmove, not memcpy, so overlapping source and destination ranges are copied correctly.
        memmove(destination, first, byteCount);
        // Returns the slot just past the last element copied.
        return (tagCONTROL**)((byte*)destination + byteCount);
    }

    internal static void DestroyRange(tagCONTROL** first, tagCONTROL** last, std.ControlAllocator* allocator)
    {
    }

    internal static tagCONTROL** ControlVectorMoveRange(std.ControlVector* vector, tagCONTROL** first, tagCONTROL** last, tagCONTROL** destination)
    {
        uint byteCount = (uint)((byte*)last - (byte*)first);
        return (tagCONTROL**)((byte*)memmove(destination, first, byteCount) + byteCount);
    }

    internal static void AllocatorConstructValue(std.ControlAllocator* allocator, tagCONTROL** destination, tagCONTROL** value)
    {
        if (destination != null)
        {
            *destination = *value;
        }
    }

    internal static tagCONTROL** MoveControlPointer(tagCONTROL** value)
    {
        return value;
    }

    internal static void AllocatorConstructCopy(std.ControlAllocator* allocator, tagCONTROL** destination, tagCONTROL** value)
    {
        if (destination != null)
        {
            *destination = *value;
        }
    }

    internal static tagCONTROL** ForwardControlArgument(tagCONTROL** value)
    {
        return value;
    }

    internal static std._Scalar_ptr_iterator_tag GetPointerCategory(tagCONTROL** first, tagCONTROL** second)
    {
        return default;
    }

    internal static tagCONTROL** MoveControls(tagCONTROL** first, tagCONTROL** last, tagCONTROL** destination, std._Scalar_ptr_iterator_tag category)
    {
        uint byteCount = (uint)((byte*)last - (byte*)first);
        memmove(destination, first, byteCount);
        return (tagCONTROL**)((byte*)destination + byteCount);
    }

    internal static void DestroyRange(tagCONTROL** first, tagCONTROL** last, std.ControlAllocator* allocator, std._Scalar_ptr_iterator_tag category)
    {
    }

    internal static tagCONTROL** UninitializedMoveControls(tagCONTROL** first, tagCONTROL** last, tagCONTROL** destination, std.ControlAllocator* allocator)
    {
        uint byteCount = (uint)((byte*)last - (byte*)first);
        return (tagCONTROL**)((byte*)memmove(destination, first, byteCount) + byteCount);
    }

    internal static void ConstructControlPointer(tagCONTROL** destination, tagCONTROL** value)
    {
        if (destination != null)
        {
            *destination = *value;
        }
    }

    internal static tagCONTROL** NullControlPointer(tagCONTROL** pointer)
    {
        return null;
    }

    internal static tagCONTROL** UninitializedCopyControls(tagCONTROL** first, tagCONTROL** last, tagCONTROL** destination, std.ControlAllocator* allocator, tagCONTROL** valueTag, std._Scalar_ptr_iterator_tag category)
    {
        uint byteCount = (uint)((byte*)last - (byte*)first);
        return (tagCONTROL**)((byte*)memmove(destination, first, byteCount) + byteCount);
    }

    internal static void delete(void* pointer, void* _Where)
    {
    }

    /// <summary>
    /// Placement new allocates nothing and hands back _Where; the matching placement delete above
    /// frees nothing.
    /// </summary>
    internal static void* @new(uint size, void* _Where) => _Where;

    internal static CWnd* GetCaptureWindow()
    {
        return WndFromHandle(GetCapture());
    }

    internal static void WndOnGetMinMaxInfo(CWnd* window, tagMINMAXINFO* lpMMI)
    {
        WndDefault(window);
    }

    internal static int ScrollBarSetScrollPos(CScrollBar* scrollBar, int nPos, int bRedraw)
    {
        // SB_CTL makes the call act on the scroll bar control itself rather than on a window's
        // built-in bar. The HWND is read from byte 32 of the object, as in the other CWnd wrappers
        // here.
        const int SB_CTL = 2;
        return SetScrollPos(*(int*)((byte*)scrollBar + 32), SB_CTL, nPos, bRedraw);
    }

    internal static int ScrollBarGetScrollInfo(CScrollBar* scrollBar, tagSCROLLINFO* lpScrollInfo, uint nMask)
    {
        const int SB_CTL = 2;
        return WndGetScrollInfo((CWnd*)scrollBar, SB_CTL, lpScrollInfo, nMask);
    }

    internal static int ScrollBarSetScrollInfo(CScrollBar* scrollBar, tagSCROLLINFO* lpScrollInfo, int bRedraw)
    {
        const int SB_CTL = 2;
        return WndSetScrollInfo((CWnd*)scrollBar, SB_CTL, lpScrollInfo, bRedraw);
    }

    internal static HICON__* AppLoadCursor(CWinApp* app, uint nIDResource)
    {
        // Resource IDs are 16-bit, so higher bits are dropped: 0x10001 becomes 1.
        ushort resourceId = (ushort)nIDResource;
        // 12 is RT_GROUP_CURSOR, the resource type searched for the cursor.
        return LoadCursorW(AfxFindResourceHandle(resourceId, 12), resourceId);
    }

    internal static void PreferenceDlgDoDataExchange(CPreferenceDlg* dialog, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1027, (CWnd*)((byte*)dialog + 152));
    }

    internal static AFX_MSGMAP* PreferenceDlgGetMessageMap(CPreferenceDlg* dialog)
    {
        return PreferenceDlgGetThisMessageMap();
    }

    internal static void PreferenceDlgOnTabSelChange(CPreferenceDlg* dialog, tagNMHDR* pNMHDR, int* pResult)
    {
        const uint TCM_GETCURSEL = 0x130B;
        const int SW_HIDE = 0;
        const int SW_SHOW = 5;
        // TCM_GETCURSEL returns -1 when no tab is selected.
        int selection = SendMessageW(*(int*)((byte*)dialog + 184), TCM_GETCURSEL, 0u, 0);
        switch (selection)
        {
            case 0:
                PreferenceDlgPrepareGeneralPage(dialog);
                break;
            case 1:
                PreferenceDlgPrepareSecondPage(dialog);
                break;
            case 2:
                PreferenceDlgPrepareThirdPage(dialog);
                break;
            case 3:
                PreferenceDlgPrepareResizingPage(dialog);
                break;
        }
        // With no valid selection the pages keep their current visibility, rather than all four
        // being hidden.
        if (selection >= 0 && selection <= 3)
        {
            // Exactly one page is shown: the one whose index matches the selection.
            WndShowWindow((CWnd*)((byte*)dialog + 268), selection == 0 ? SW_SHOW : SW_HIDE);
            WndShowWindow((CWnd*)((byte*)dialog + 1112), selection == 1 ? SW_SHOW : SW_HIDE);
            WndShowWindow((CWnd*)((byte*)dialog + 1956), selection == 2 ? SW_SHOW : SW_HIDE);
            WndShowWindow((CWnd*)((byte*)dialog + 2464), selection == 3 ? SW_SHOW : SW_HIDE);
        }
        *pResult = 0;
    }

    internal static int PreferenceDlgPreTranslateMessage(CPreferenceDlg* dialog, tagMSG* pMsg)
    {
        const int WM_KEYDOWN = 0x0100;
        // Bytes 4 and 8 of MSG are the message and its wParam, the virtual-key code.
        char key = (char)(*(int*)((byte*)pMsg + 8));
        if (*(int*)((byte*)pMsg + 4) == WM_KEYDOWN && (key == 27 || key == '\r'))
        {
            // Returning nonzero consumes Escape (27) and Enter, so the dialog's default
            // close-on-key handling never runs.
            return 1;
        }
        return DialogPreTranslateMessage((CDialog*)dialog, pMsg);
    }

    internal static void TabCtrlSetCurFocus(CTabCtrl* tabCtrl, int nItem)
    {
        const uint TCM_SETCURFOCUS = 0x1330;
        SendMessageW(*(int*)((byte*)tabCtrl + 32), TCM_SETCURFOCUS, (uint)nItem, 0);
    }

    internal static void QuickStartDlgDoDataExchange(CQuickStartDlg* dialog, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1, (CWnd*)((byte*)dialog + 148));
    }

    internal static AFX_MSGMAP* QuickStartDlgGetMessageMap(CQuickStartDlg* dialog)
    {
        return QuickStartDlgGetThisMessageMap();
    }

    internal static void QuickStartDlgOnDrawItem(CQuickStartDlg* dialog, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
    {
        WndOnDrawItem((CWnd*)dialog, nIDCtl, lpDrawItemStruct);
    }

    internal static void QuickStartDlgOnDestroy(CQuickStartDlg* dialog)
    {
        WndOnDestroy((CWnd*)dialog);
        GdiObjectDeleteObject((CGdiObject*)((byte*)dialog + 264));
    }

    internal static void RegisterDlgDoDataExchange(CRegisterDlg* dialog, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1009, (CWnd*)((byte*)dialog + 148));
        DDX_Control(pDX, 1010, (CWnd*)((byte*)dialog + 264));
        DDX_Control(pDX, 1005, (CWnd*)((byte*)dialog + 380));
        DDX_Control(pDX, 1006, (CWnd*)((byte*)dialog + 496));
        DDX_Control(pDX, 1008, (CWnd*)((byte*)dialog + 612));
        DDX_Control(pDX, 1007, (CWnd*)((byte*)dialog + 728));
    }

    internal static AFX_MSGMAP* RegisterDlgGetMessageMap(CRegisterDlg* dialog)
    {
        return RegisterDlgGetThisMessageMap();
    }

    internal static int RegisterDlgPreTranslateMessage(CRegisterDlg* dialog, tagMSG* pMsg)
    {
        const int WM_KEYDOWN = 0x0100;
        char key = (char)(*(int*)((byte*)pMsg + 8));
        if (*(int*)((byte*)pMsg + 4) == WM_KEYDOWN && (key == 27 || key == '\r'))
        {
            return 1;
        }
        return DialogPreTranslateMessage((CDialog*)dialog, pMsg);
    }

    internal static void DetectWindowsNT()
    {
        // GetVersion sets its high bit only on the non-NT Windows family, so a clear bit means NT.
        g_bNT = (GetVersion() & 0x80000000u) == 0u;
    }

    internal static AFX_MSGMAP* WatermarkAppGetMessageMap(CZenlaRoWatermarkApp* app)
    {
        return WatermarkAppGetThisMessageMap();
    }

    internal static void WatermarkAppDestruct(CZenlaRoWatermarkApp* app)
    {
        WinAppDestruct((CWinApp*)app);
    }

    internal static uint AppGetRecoveryPingInterval(CWinApp* app)
    {
        // Milliseconds: 5000 is five seconds.
        return 5000u;
    }

    internal static void* AppGetRecoveryParameter(CWinApp* app)
    {
        return null;
    }

    internal static uint AppGetRestartFlags(CWinApp* app)
    {
        return 0u;
    }

    internal static int AppRestoresAutosavedFilesAtRestart(CWinApp* app)
    {
        // These flags return the masked bit, not 1. With flags 0x3C, the result here is 32, so
        // callers must test for nonzero rather than compare to 1.
        return *(int*)((byte*)app + 172) & 32;
    }

    internal static int AppReopensPreviousFilesAtRestart(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 16;
    }

    internal static int AppSupportsAutosaveAtInterval(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 8;
    }

    internal static int AppSupportsAutosaveAtRestart(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 4;
    }

    internal static int AppSupportsApplicationRecovery(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 2;
    }

    internal static int AppSupportsRestartManager(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 1;
    }

    internal static int AppIsEnabledByDefault(CWinApp* app)
    {
        return 1;
    }

    internal static void WatermarkDlgDoDataExchange(CZenlaRoWatermarkDlg* dialog, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1159, (CWnd*)((byte*)dialog + 152));
        DDX_Control(pDX, 1004, (CWnd*)((byte*)dialog + 3188));
        DDX_Control(pDX, 1003, (CWnd*)((byte*)dialog + 6224));
        DDX_Control(pDX, 1002, (CWnd*)((byte*)dialog + 6664));
        DDX_Control(pDX, 1000, (CWnd*)((byte*)dialog + 7104));
    }

    internal static AFX_MSGMAP* WatermarkDlgGetMessageMap(CZenlaRoWatermarkDlg* dialog)
    {
        return WatermarkDlgGetThisMessageMap();
    }

    internal static int WatermarkDlgOnEraseBkgnd(CZenlaRoWatermarkDlg* dialog, CDC* pDC)
    {
        return 1;
    }

    internal static HICON__* WatermarkDlgGetIcon(CZenlaRoWatermarkDlg* dialog)
    {
        return *(HICON__**)((byte*)dialog + 10140);
    }

    internal static uint DelayedStartupProc(void* pParameter)
    {
        // Runs on a worker thread and waits one second before reporting startup.
        Sleep(1000u);
        // Posted rather than sent, so the handler runs on the window's own thread and this thread
        // does not wait for it.
        PostMessageW(*(int*)((byte*)pParameter + 32), WM_STARTUP_COMPLETE, 0u, 0);
        return 0u;
    }

    internal static int WatermarkDlgOnStartupComplete(CZenlaRoWatermarkDlg* dialog, uint wp, int lp)
    {
        CCoolButtonBar* buttonBar = (CCoolButtonBar*)((byte*)dialog + 7104);
        // The three buttons become usable only once startup has completed.
        CoolButtonBarEnableButton(buttonBar, ButtonOpenEditor, 1);
        CoolButtonBarEnableButton(buttonBar, ButtonOpenPreferences, 1);
        CoolButtonBarEnableButton(buttonBar, ButtonProcess, 1);
        WndFromHandle(SetActiveWindow(*(int*)((byte*)dialog + 32)));
        return 0;
    }

    internal static void WatermarkDlgOnListClick(CZenlaRoWatermarkDlg* dialog, tagNMHDR* pNMHDR, int* pResult)
    {
        const uint LVIS_SELECTED = 2u;
        // Byte 12 of the notification is the clicked item index. It is -1 when the click lands
        // outside any item.
        int item = *(int*)((byte*)pNMHDR + 12);
        if (item != -1)
        {
            *(int*)((byte*)dialog + 15096) = item;
        }
        else
        {
            // A click on empty space reselects the remembered item, so the list never loses its
            // selection.
            ListCtrlSetItemState((CListCtrl*)((byte*)dialog + 6224), *(int*)((byte*)dialog + 15096), LVIS_SELECTED, LVIS_SELECTED);
        }
        *pResult = 0;
    }

    internal static void WatermarkDlgOnListDoubleClick(CZenlaRoWatermarkDlg* dialog, tagNMHDR* pNMHDR, int* pResult)
    {
        // Double-clicks off any item give a negative index and open no preview.
        if (pNMHDR != null && *(int*)((byte*)pNMHDR + 12) >= 0)
        {
            WatermarkDlgPreviewSelectedImage(dialog);
        }
        *pResult = 0;
    }

    internal static uint ProcessWatermarkProc(void* pParameter)
    {
        WatermarkDlgProcessImages((CZenlaRoWatermarkDlg*)pParameter);
        return 0u;
    }

    internal static void WatermarkDlgSetImageSize(CZenlaRoWatermarkDlg* dialog, int nWidth, int nHeight)
    {
        *(int*)((byte*)dialog + 15184) = nWidth;
        *(int*)((byte*)dialog + 15188) = nHeight;
    }

    internal static tagCONTROL** ControlVectorAt(std.ControlVector* vector, uint position)
    {
        // No bounds check: position must be less than ControlVectorSize.
        return (tagCONTROL**)((int*)*(int*)vector + position);
    }

    internal static int WndEnableScrollBar(CWnd* window, int nSBFlags, uint nArrowFlags)
    {
        return EnableScrollBar(*(int*)((byte*)window + 32), (uint)nSBFlags, nArrowFlags);
    }

    internal static int MenuGetMenuString(CMenu* menu, uint nIDItem, char* lpString, int nMaxCount, uint nFlags)
    {
        return GetMenuStringW(*(int*)((byte*)menu + 4), nIDItem, lpString, nMaxCount, nFlags);
    }

    internal static int MenuRemoveMenu(CMenu* menu, uint nPosition, uint nFlags)
    {
        return RemoveMenu(*(int*)((byte*)menu + 4), nPosition, nFlags);
    }

    internal static __POSITION* FileDialogGetStartPosition(CFileDialog* dialog)
    {
        return (__POSITION*)*(int*)((byte*)FileDialogGetOFN(dialog) + 28);
    }

    internal static CWnd* WndSetActiveWindow(CWnd* window)
    {
        return WndFromHandle(SetActiveWindow(*(int*)((byte*)window + 32)));
    }

    internal static int ListCtrlDeleteItem(CListCtrl* listCtrl, int nItem)
    {
        const uint LVM_DELETEITEM = 0x1008;
        return SendMessageW(*(int*)((byte*)listCtrl + 32), LVM_DELETEITEM, (uint)nItem, 0);
    }

    internal static int ListCtrlGetNextItem(CListCtrl* listCtrl, int nItem, int nFlags)
    {
        const uint LVM_GETNEXTITEM = 0x100C;
        // Flags travel in the low word of lParam, and the high word is zero.
        return SendMessageW(*(int*)((byte*)listCtrl + 32), LVM_GETNEXTITEM, (uint)nItem, (ushort)nFlags);
    }

    internal static int ListCtrlDeleteAllItems(CListCtrl* listCtrl)
    {
        const uint LVM_DELETEALLITEMS = 0x1009;
        return SendMessageW(*(int*)((byte*)listCtrl + 32), LVM_DELETEALLITEMS, 0u, 0);
    }

    internal static int WndPostMessage(CWnd* window, uint message, uint wParam, int lParam)
    {
        return PostMessageW(*(int*)((byte*)window + 32), message, wParam, lParam);
    }

    internal static int DcDrawIcon(CDC* dc, int x, int y, HICON__* hIcon)
    {
        return DrawIcon(*(int*)((byte*)dc + 4), x, y, hIcon);
    }

    internal static int WndIsIconic(CWnd* window)
    {
        return IsIconic(*(int*)((byte*)window + 32));
    }

    internal static void WndOnSysCommand(CWnd* window, uint nID, int lParam)
    {
        WndDefault(window);
    }

    internal static HICON__* WndSetIcon(CWnd* window, HICON__* hIcon, int bBigIcon)
    {
        const uint WM_SETICON = 0x0080;
        // A nonzero bBigIcon selects the large icon. The previous icon is returned.
        return (HICON__*)SendMessageW(*(int*)((byte*)window + 32), WM_SETICON, (uint)bBigIcon, (int)hIcon);
    }

    internal static int MenuAppendMenu(CMenu* menu, uint nFlags, uint nIDNewItem, char* lpszNewItem)
    {
        return AppendMenuW(*(int*)((byte*)menu + 4), nFlags, nIDNewItem, lpszNewItem);
    }

    internal static CMenu* WndGetSystemMenu(CWnd* window, int bRevert)
    {
        return MenuFromHandle(GetSystemMenu(*(int*)((byte*)window + 32), bRevert));
    }

    internal static HICON__* AppLoadIcon(CWinApp* app, uint nIDResource)
    {
        ushort resourceId = (ushort)nIDResource;
        // 14 is RT_GROUP_ICON, the resource type searched for the icon.
        return LoadIconW(AfxFindResourceHandle(resourceId, 14), resourceId);
    }

    internal static int CriticalSectionTerm(ATL.CComCriticalSection* criticalSection)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)criticalSection);
        return 0;
    }

    internal static ATL.CHandle* HandleConstructFrom(ATL.CHandle* handle, ATL.CHandle* source)
    {
        // The value is read before the source is cleared, so the move also works when handle and
        // source are the same object.
        void* value = *(void**)source;
        *(void**)source = null;
        *(void**)handle = value;
        return handle;
    }

    internal static void HandleAttach(ATL.CHandle* handle, void* value)
    {
        *(void**)handle = value;
    }

    internal static void* HandleDetach(ATL.CHandle* handle)
    {
        void* value = *(void**)handle;
        *(void**)handle = null;
        return value;
    }

    internal static ATL.CAtlReleaseManagedClassFactories* ReleaseManagedClassFactoriesConstruct(ATL.CAtlReleaseManagedClassFactories* factories)
    {
        return factories;
    }

    internal static void RegisterReleaseManagedClassFactories()
    {
        _atexit_m(&ReleaseManagedClassFactories);
    }

    internal static ATL.CRegKey* RegKeyConstructFrom(ATL.CRegKey* regKey, ATL.CRegKey* source)
    {
        // The key is read before the source fields are zeroed, so the move still works when regKey
        // and source are the same object.
        HKEY__* hKey = *(HKEY__**)source;
        int* sourceFields = (int*)source;
        sourceFields[0] = 0;
        sourceFields[1] = 0;
        sourceFields[2] = 0;
        *(HKEY__**)regKey = hKey;
        int* fields = (int*)regKey;
        fields[1] = 0;
        fields[2] = 0;
        return regKey;
    }

    internal static HKEY__* RegKeyDetach(ATL.CRegKey* regKey)
    {
        HKEY__* hKey = *(HKEY__**)regKey;
        int* fields = (int*)regKey;
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
        return hKey;
    }

    /// <summary>
    /// Any key already held is overwritten without being closed; detach or close it first.
    /// </summary>
    internal static void RegKeyAttach(ATL.CRegKey* regKey, HKEY__* hKey)
    {
        *(HKEY__**)regKey = hKey;
        int* fields = (int*)regKey;
        fields[1] = 0;
        fields[2] = 0;
    }

    internal static Gdiplus.SizeF* SizeFConstruct(Gdiplus.SizeF* size)
    {
        float* values = (float*)size;
        values[1] = 0f;
        values[0] = 0f;
        return size;
    }

    internal static Gdiplus.SizeF* SizeFConstruct(Gdiplus.SizeF* size, Gdiplus.SizeF* source)
    {
        float* values = (float*)size;
        float* sourceValues = (float*)source;
        values[0] = sourceValues[0];
        values[1] = sourceValues[1];
        return size;
    }

    internal static Gdiplus.SizeF* SizeFConstruct(Gdiplus.SizeF* size, float width, float height)
    {
        float* values = (float*)size;
        values[0] = width;
        values[1] = height;
        return size;
    }

    internal static Gdiplus.Size* SizeConstruct(Gdiplus.Size* size, Gdiplus.Size* source)
    {
        int* values = (int*)size;
        int* sourceValues = (int*)source;
        values[0] = sourceValues[0];
        values[1] = sourceValues[1];
        return size;
    }

    internal static Gdiplus.PointF* PointFConstruct(Gdiplus.PointF* point, Gdiplus.PointF* source)
    {
        float* values = (float*)point;
        float* sourceValues = (float*)source;
        values[0] = sourceValues[0];
        values[1] = sourceValues[1];
        return point;
    }

    internal static Gdiplus.PointF* PointFConstruct(Gdiplus.PointF* point, float x, float y)
    {
        float* values = (float*)point;
        values[0] = x;
        values[1] = y;
        return point;
    }

    internal static Gdiplus.RectF* RectFConstruct(Gdiplus.RectF* rect)
    {
        float* values = (float*)rect;
        values[3] = 0f;
        values[2] = 0f;
        values[1] = 0f;
        values[0] = 0f;
        return rect;
    }

    internal static Gdiplus.RectF* RectFConstruct(Gdiplus.RectF* rect, float x, float y, float width, float height)
    {
        float* values = (float*)rect;
        values[0] = x;
        values[1] = y;
        values[2] = width;
        values[3] = height;
        return rect;
    }

    internal static Gdiplus.ImageAttributes* ImageAttributesConstruct(Gdiplus.ImageAttributes* attributes)
    {
        *(void**)attributes = null;
        *(int*)((byte*)attributes + sizeof(void*)) = (int)GdipCreateImageAttributes((Gdiplus.GpImageAttributes**)attributes);
        return attributes;
    }

    internal static void ImageAttributesDestruct(Gdiplus.ImageAttributes* attributes)
    {
        GdipDisposeImageAttributes(*(Gdiplus.GpImageAttributes**)attributes);
    }

    internal static Gdiplus.Status ImageAttributesSetColorMatrix(Gdiplus.ImageAttributes* attributes, Gdiplus.ColorMatrix* colorMatrix,
        Gdiplus.ColorMatrixFlags mode, Gdiplus.ColorAdjustType type)
    {
        // enableFlag 1 turns the matrix on, and no gray matrix is passed.
        Gdiplus.Status status = GdipSetImageAttributesColorMatrix(*(Gdiplus.GpImageAttributes**)attributes, type, 1, colorMatrix, null, mode);
        // Only a failure writes lastResult; a later success leaves an earlier failure in place.
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)attributes + sizeof(void*)) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status ImageAttributesSetStatus(Gdiplus.ImageAttributes* attributes, Gdiplus.Status status)
    {
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)attributes + sizeof(void*)) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.StringFormat* StringFormatConstruct(Gdiplus.StringFormat* format, Gdiplus.StringFormat* source)
    {
        *(void**)format = null;
        *(int*)((byte*)format + sizeof(void*)) = (int)GdipCloneStringFormat(*(Gdiplus.GpStringFormat**)source, (Gdiplus.GpStringFormat**)format);
        return format;
    }

    internal static Gdiplus.Status GraphicsPathReset(Gdiplus.GraphicsPath* path)
    {
        Gdiplus.Status status = GdipResetPath(*(Gdiplus.GpPath**)path);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)path + sizeof(void*)) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static void GraphicsPathSetNativePath(Gdiplus.GraphicsPath* path, Gdiplus.GpPath* nativePath)
    {
        *(Gdiplus.GpPath**)path = nativePath;
    }

    internal static Gdiplus.Status GraphicsResetTransform(Gdiplus.Graphics* graphics)
    {
        Gdiplus.Status status = GdipResetWorldTransform(*(Gdiplus.GpGraphics**)graphics);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)graphics + sizeof(void*)) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsTranslateTransform(Gdiplus.Graphics* graphics, float dx, float dy, Gdiplus.MatrixOrder order)
    {
        Gdiplus.Status status = GdipTranslateWorldTransform(*(Gdiplus.GpGraphics**)graphics, dx, dy, order);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)graphics + sizeof(void*)) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsRotateTransform(Gdiplus.Graphics* graphics, float angle, Gdiplus.MatrixOrder order)
    {
        Gdiplus.Status status = GdipRotateWorldTransform(*(Gdiplus.GpGraphics**)graphics, angle, order);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)graphics + sizeof(void*)) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsDrawImage(Gdiplus.Graphics* graphics, Gdiplus.Image* image, int x, int y)
    {
        // Image begins with a vtable slot, so its native pointer is at sizeof(void*). A null image
        // passes a null native pointer through to GDI+.
        Gdiplus.GpImage* nativeImage = image != null ? *(Gdiplus.GpImage**)((byte*)image + sizeof(void*)) : null;
        Gdiplus.Status status = GdipDrawImageI(*(Gdiplus.GpGraphics**)graphics, nativeImage, x, y);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)graphics + sizeof(void*)) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }
}
