/*
 * Checks the framework layer the app calls into. It covers archive serialization and its
 * exceptions, typed arrays, string comparison, file, profile and folder calls, handle ownership
 * transfer, a growable control vector, menus, window state and raw allocation. Most objects are
 * built in memory from Module1.@new, and their fields are read or written by byte or int offset.
 * The tests therefore also record those field layouts.
 */
using System;
using System.IO;
using Xunit;

public unsafe class StandInTests
{
    [Fact]
    public void ARectStoredInAnArchiveLoadsBackAndAShortReadRaisesTheArchiveException()
    {
        // The archive starts zeroed, which makes it storing: IsStoring is 1 and IsLoading is 0. A
        // null object can be written, but writing the archive itself as an object raises
        // CArchiveException.
        var ar = (CArchive*)Module1.@new((uint)sizeof(CArchive));
        var rect = (tagRECT*)Module1.@new(16);
        *rect = new tagRECT { left = 1, top = 2, right = 3, bottom = 4 };
        Module1.ArchiveInsert(ar, rect);
        Module1.ArchiveInsert(ar, (CObject*)null);
        Assert.Equal(0, Module1.ArchiveIsLoading(ar)); Assert.Equal(1, Module1.ArchiveIsStoring(ar));
        Assert.IsType<CArchiveException>(Record.Exception(() => Module1.ArchiveInsert(ar, (CObject*)ar)));
        // Switches to loading mode and rewinds. The buffer end moves to where writing stopped, and
        // the read position returns to the start.
        ar->m_nMode = 1;
        ar->m_lpBufMax = ar->m_lpBufCur; ar->m_lpBufCur = ar->m_lpBufStart;
        var back = (tagRECT*)Module1.@new(16);
        Module1.ArchiveExtract(ar, back);
        Assert.Equal(*rect, *back);
        // After the rectangle is read back, the next reads of an int and of a rectangle fail with
        // cause 3. Storing while in loading mode fails with cause 2.
        Assert.Equal(3, Assert.Throws<CArchiveException>(() => Module1.ArchiveExtract(ar, (int*)back)).Cause);
        Assert.Equal(3, Assert.Throws<CArchiveException>(() => Module1.ArchiveExtract(ar, back)).Cause);
        Assert.Equal(2, Assert.Throws<CArchiveException>(() => Module1.ArchiveInsert(ar, rect)).Cause);
    }

    [Fact]
    public void ArraysCheckTheirIndexAndClearThroughSetSize()
    {
        var words = (CWordArray*)Module1.@new((uint)sizeof(CWordArray));
        ushort* data = stackalloc ushort[3] { 7, 8, 9 };
        ((int*)words)[1] = (int)Module1.@new(6); ((int*)words)[2] = 3;
        Module1.memmove((void*)((int*)words)[1], data, 6);
        Assert.Equal(9, *Module1.WordArrayElementAt(words, 2));
        Assert.Equal(8, *Module1.WordArrayAt(words, 1));
        Assert.Equal(3, Module1.WordArrayGetSize(words));
        // Index 3, equal to the size, and index -1 both throw CInvalidArgException, from both
        // ElementAt and At.
        Assert.Throws<CInvalidArgException>(() => Module1.WordArrayElementAt(words, 3));
        Assert.Throws<CInvalidArgException>(() => Module1.WordArrayAt(words, -1));
        var strings = (CStringArray*)Module1.@new((uint)sizeof(CStringArray));
        // Growing to 2 creates empty strings that can be set in place through ElementAt.
        Module1.StringArraySetSize(strings, 2, -1);
        Module1.CStringSet(Module1.StringArrayElementAt(strings, 1), "two");
        Assert.Equal("two", Module1.CStringText(Module1.StringArrayElementAt(strings, 1)));
        Assert.Throws<CInvalidArgException>(() => Module1.StringArrayElementAt(strings, 2));
        Module1.StringArrayRemoveAll(strings);
        Assert.Equal(0, Module1.StringArrayGetSize(strings));
        var bytes = (CByteArray*)Module1.@new((uint)sizeof(CByteArray));
        var dwords = (CDWordArray*)Module1.@new((uint)sizeof(CDWordArray));
        Module1.ByteArraySetSize(bytes, 5, 0); Module1.DWordArraySetSize(dwords, 4, 0);
        Module1.ByteArrayRemoveAll(bytes); Module1.DWordArrayRemoveAll(dwords);
        // After RemoveAll, the size field of each array and the byte array's data pointer are
        // read. Their sum is expected to be zero.
        Assert.Equal(0, ((int*)bytes)[2] + ((int*)dwords)[2] + ((int*)bytes)[1]);
    }

    [Fact]
    public void StringsCompareByTheirCharacters()
    {
        var abc = TestHelpers.Str("abc");
        fixed (char* same = "abc", other = "abd")
        {
            Assert.True(Module1.CStringEquals(abc, same)); Assert.False(Module1.CStringEquals(abc, other));
            Assert.False(Module1.CStringNotEquals(abc, same)); Assert.True(Module1.CStringNotEquals(abc, other));
        }
        Assert.True(Module1.CStringEquals(abc, TestHelpers.Str("abc"))); Assert.True(Module1.CStringNotEquals(abc, TestHelpers.Str("ab")));
        Assert.False(Module1.CStringNotEquals(abc, TestHelpers.Str("abc")));
        // Comparing with one character: "x" is equal, while "xx" and "" are not. A negative sbyte
        // such as -96 (0xA0 unsigned) is not treated as space.
        Assert.False(Module1.CStringNotEquals(TestHelpers.Str("x"), 'x')); Assert.True(Module1.CStringNotEquals(TestHelpers.Str("xx"), 'x')); Assert.True(Module1.CStringNotEquals(TestHelpers.Str(""), 'x'));
        Assert.True(Module1.Str_IsSpace((sbyte)'\t')); Assert.False(Module1.Str_IsSpace((sbyte)'a')); Assert.False(Module1.Str_IsSpace(-96));
    }

    [Fact]
    public void SettingsFilesAndFoldersAreReal()
    {
        string dir = Path.Combine(Path.GetTempPath(), "wm-" + Guid.NewGuid().ToString("N")), ini = Path.Combine(dir, "a.ini");
        fixed (char* d = dir, f = ini, section = "Text", key = "Size", name = "Font", none = "Missing", def = "Sans")
        {
            // CreateDirectory returns 1 when it creates the folder and 0 when the folder already
            // exists.
            Assert.Equal(1, Module1.CreateDirectory(d, null));
            Assert.Equal(0, Module1.CreateDirectory(d, null));
            // Section and key lookups ignore case, and spaces around '=' are trimmed.
            // "Text"/"Size" therefore finds "size = 36" under [text], not the Size=1 under
            // [Other].
            File.WriteAllText(ini, "[Other]\nSize=1\n[text]\nsize = 36\nFont=Serif\n");
            char* buffer = stackalloc char[260];
            Assert.Equal(5u, Module1.GetPrivateProfileString(section, name, def, buffer, 64, f));
            Assert.Equal("Serif", new string(buffer));
            // A buffer of 3 holds two characters plus the terminator, so the default "Sans" comes
            // back as "Sa".
            Module1.GetPrivateProfileString(section, none, def, buffer, 3, f);
            Assert.Equal("Sa", new string(buffer));
            Assert.Equal(36u, Module1.GetPrivateProfileInt(section, key, 5, f));
            // A missing key returns the supplied default, 5.
            Assert.Equal(5u, Module1.GetPrivateProfileInt(section, none, 5, f));
            Assert.Equal(1, Module1.DeleteFile(f)); Assert.Equal(0, Module1.DeleteFile(f));
            // GetCurrentDirectory returns the length of the path it copied.
            Assert.Equal((uint)Directory.GetCurrentDirectory().Length, Module1.GetCurrentDirectory(260, buffer));
        }
        // LoadSettings is called on the deleted file and then without a path. Both calls leave
        // s_outputFolder as "output", and the defaults are location 8 and transparency 50.
        Module1.LoadSettings(ini);
        Assert.Equal("output", Module1.s_outputFolder);
        Module1.LoadSettings();
        Assert.Equal("output", Module1.s_outputFolder); Assert.Equal(8, Module1.g_nImageLocationVal); Assert.Equal(50, Module1.g_nImageTransparencyVal);
        var sp = (CARRegistrySP*)Module1.@new(12);
        // The arguments land in reverse: 9 goes to int 1 and 1 goes to int 2.
        Module1.ARRegistrySPConstruct(sp, 1, 9);
        Assert.Equal(9, ((int*)sp)[1]); Assert.Equal(1, ((int*)sp)[2]);
        var folder = (CFolderDlg*)Module1.@new(16);
        Module1.FolderDlgSetTitle(folder, TestHelpers.Str("Pick"));
        // The folder dialog keeps its title string at byte offset 12.
        Assert.Equal("Pick", Module1.CStringText((ATL.CString*)((byte*)folder + 12)));
        var file = (CFileDialog*)Module1.@new((uint)sizeof(CFileDialog));
        *(int*)((byte*)Module1.FileDialogGetOFN(file) + 28) = 0x1234;
        *(int*)((byte*)Module1.FileDialogGetOFN(file) + 32) = 260;
        // With 260 at offset 32, the start position read back is the value stored at offset 28 of
        // the OFN block.
        Assert.Equal(0x1234, (long)Module1.FileDialogGetStartPosition(file));
    }

    [Fact]
    public void OwnershipMovesBetweenHoldersAndTheRegisteredCleanUpRunsAtExit()
    {
        ATL.CRegKey a, b;
        Module1.RegKeyAttach(&a, (HKEY__*)77);
        // Constructing from another holder moves the handle. The source then detaches 0 and the
        // new holder detaches 77. CHandle behaves the same way below.
        Module1.RegKeyConstructFrom(&b, &a);
        Assert.Equal(0L, (long)Module1.RegKeyDetach(&a));
        Assert.Equal(77L, (long)Module1.RegKeyDetach(&b));
        ATL.CHandle h1, h2;
        Module1.HandleAttach(&h1, (void*)5);
        Module1.HandleConstructFrom(&h2, &h1);
        Assert.Equal(0L, (long)Module1.HandleDetach(&h1)); Assert.Equal(5L, (long)Module1.HandleDetach(&h2));
        // Registering the release adds an exit handler. Running it must empty the factory list.
        Module1.s_managedClassFactories.Add((IntPtr)Module1.@new(8));
        Module1.RegisterReleaseManagedClassFactories();
        Module1.RunAtExit();
        Assert.Empty(Module1.s_managedClassFactories);
        var link = (AFX_EXCEPTION_LINK*)Module1.@new(8);
        link->m_pLinkPrev = 12; link->m_pException = (int)Module1.@new(8);
        Module1.s_exceptionLinkTop = (int)link;
        // Destroying the link pops the top back to m_pLinkPrev (12) and clears m_pException. The
        // top is then reset to 0 so that no later code sees this link.
        Module1.ExceptionLinkDestruct(link);
        Assert.Equal(12, Module1.s_exceptionLinkTop); Assert.Equal(0, link->m_pException);
        Module1.s_exceptionLinkTop = 0;
        var section = (ATL.CComCriticalSection*)Module1.@new(24);
        *(int*)section = 1;
        // Term returns 0 and clears the first int of the section.
        Assert.Equal(0, Module1.CriticalSectionTerm(section) + *(int*)section);
    }

    [Fact]
    public void PushingPastTheCapacityGrowsByHalfAndKeepsEveryElement()
    {
        var v = (std.ControlVector*)Module1.@new(16);
        Module1.ControlVectorConstruct(v);
        var controls = (tagCONTROL*)Module1.@new(20 * 8);
        for (int i = 0; i < 7; i++) { tagCONTROL* c = controls + i; Module1.ControlVectorPushBack(v, &c); }
        Assert.Equal(7u, Module1.ControlVectorSize(v));
        // After seven pushes the capacity is 9, room for two more. The tenth push grows it by
        // half: 9 + 9 / 2 = 13 in integer division.
        Assert.Equal(9u, Module1.ControlVectorCapacity(v));
        for (int i = 0; i < 7; i++) Assert.Equal((int)(controls + i), *(int*)Module1.ControlVectorAt(v, (uint)i));
        // These pushes pass pointers into the vector's own buffer. The third one reallocates, yet
        // index 9 still receives controls + 5, so push must take the value before the old buffer
        // is released.
        Module1.ControlVectorPushBack(v, Module1.ControlVectorAt(v, 3));
        Module1.ControlVectorPushBack(v, Module1.ControlVectorAt(v, 1));
        Module1.ControlVectorPushBack(v, Module1.ControlVectorAt(v, 5));
        Assert.Equal(13u, Module1.ControlVectorCapacity(v));
        Assert.Equal((int)(controls + 3), *(int*)Module1.ControlVectorAt(v, 7));
        Assert.Equal((int)(controls + 1), *(int*)Module1.ControlVectorAt(v, 8));
        Assert.Equal((int)(controls + 5), *(int*)Module1.ControlVectorAt(v, 9));
        std.ControlVectorConstIterator it = default, end = default;
        Module1.ControlVectorBegin(v, &it); Module1.ControlVectorEnd(v, &end);
        int n = 0;
        // The n < 10 bound stops the loop even if the iterator never reaches end.
        for (; Module1.IteratorNotEquals((std.ControlVectorIterator*)&it, (std.ControlVectorIterator*)&end) && n < 10; Module1.ConstIteratorIncrement(&it))
            Assert.Equal((int)(controls + new[] { 0, 1, 2, 3, 4, 5, 6, 3, 1, 5 }[n++]), *(int*)Module1.ConstIteratorDereference(&it));
        Assert.Equal(10, n);
        // Tidy empties the vector to size 0.
        Module1.ControlVectorTidy(v);
        Assert.Equal(0u, Module1.ControlVectorSize(v));
    }

    [Fact]
    public void AMenuIsBuiltCheckedRenamedAndReadBack()
    {
        var menu = (CMenu*)Module1.@new(8);
        Assert.Equal(1, Module1.MenuLoadMenu(menu, 128));
        var sub = Module1.MenuFromHandle(Module1.CreateMenu());
        fixed (char* open = "Open", save = "Save", popup = "File", renamed = "Save all")
        {
            // Flag 0x10 appends the submenu. The submenu's handle is read at offset 4 of its CMenu
            // object.
            Module1.MenuAppendMenu(menu, 0x10, (uint)*(int*)((byte*)sub + 4), popup);
            Module1.MenuAppendMenu(menu, 0, 100, open);
            Module1.MenuAppendMenu(menu, 0, 101, save);
            // CheckMenuItem returns the previous state. It gives 0 before checking, 8 after, and
            // 0xFFFFFFFF for the unknown ID 999.
            Assert.Equal(0u, Module1.MenuCheckMenuItem(menu, 101, 8));
            Assert.Equal(8u, Module1.MenuCheckMenuItem(menu, 101, 0));
            Assert.Equal(0xFFFFFFFFu, Module1.MenuCheckMenuItem(menu, 999, 8));
            // Flag 0x400 addresses the item by position 2, giving it the new text and ID 102.
            Assert.Equal(1, Module1.MenuModifyMenu(menu, 2, 0x400, 102, renamed));
        }
        char* text = stackalloc char[32];
        // The return value 8 is the length of "Save all". The popup at position 0 reports ID
        // 0xFFFFFFFF.
        Assert.Equal(8, Module1.MenuGetMenuString(menu, 102, text, 32, 0));
        Assert.Equal("Save all", new string(text));
        Assert.Equal(102u, Module1.MenuGetMenuItemID(menu, 2)); Assert.Equal(0xFFFFFFFFu, Module1.MenuGetMenuItemID(menu, 0));
        Assert.Equal(*(int*)((byte*)sub + 4), *(int*)((byte*)Module1.MenuGetSubMenu(menu, 0) + 4));
        // Removing command 100 leaves the popup and the renamed item.
        Assert.Equal(1, Module1.MenuRemoveMenu(menu, 100, 0));
        Assert.Equal(2, Module1.MenuGetMenuItemCount(menu));
        var window = Module1.WndFromHandle(Module1.HostCreateWindow(0, 0, 0).Handle);
        // The first item of a new window's system menu has ID 0xF060.
        Assert.Equal(0xF060u, Module1.MenuGetMenuItemID(Module1.WndGetSystemMenu(window, 0), 0));
    }

    [Fact]
    public void CaptureActivationScrollAndPostedMessagesAreSeenBackThroughTheWindow()
    {
        // Style 0x20000000, given at creation, is what later makes WndIsIconic report 1.
        var host = Module1.HostCreateWindow(0, 0, 0x20000000);
        var window = Module1.WndFromHandle(host.Handle);
        // Capture is released first, so SetCapture returns null as the previous holder.
        Module1.ReleaseCapture();
        Assert.True(Module1.WndSetCapture(window) == null);
        Assert.True(Module1.GetCaptureWindow() == window);
        // The preview dialog's button-up handler releases capture, here on a plain window.
        Module1.OutputPreviewDlgOnLButtonUp((COutputPreviewDlg*)window, 0, default);
        Assert.True(Module1.GetCaptureWindow() == null);
        Module1.WndSetActiveWindow(window);
        Assert.Equal(host.Handle, Module1.GetActiveWindow());
        Assert.Equal(1, Module1.WndIsIconic(window));
        Assert.Equal(1, Module1.WndEnableScrollBar(window, 2, 3));
        var info = new tagSCROLLINFO { fMask = 1, nMin = 0, nMax = 50 };
        Module1.ScrollBarSetScrollInfo((CScrollBar*)window, &info, 1);
        // The range is 0 to 50. Setting 80 returns the old position 0 and is clamped, so
        // GetScrollInfo reads nPos 50.
        Assert.Equal(0, Module1.ScrollBarSetScrollPos((CScrollBar*)window, 80, 0));
        var back = new tagSCROLLINFO();
        Module1.ScrollBarGetScrollInfo((CScrollBar*)window, &back, 5);
        Assert.Equal(50, back.nMax); Assert.Equal(50, back.nPos);
        // The queue is drained first, so the next message read is the one posted here.
        while (Module1.HostGetMessage(out _, () => false)) { }
        Assert.Equal(1, Module1.WndPostMessage(window, 0x0400, 3, 4));
        Assert.True(Module1.HostGetMessage(out tagMSG msg, () => false));
        Assert.Equal(host.Handle, msg.hwnd); Assert.Equal(0x0400u, msg.message); Assert.Equal(4, msg.lParam);
        var dc = (CDC*)Module1.@new(8);
        Assert.Equal(1, Module1.DcDrawIcon(dc, 0, 0, Module1.AppLoadCursor(null, 1)));
        // DrawIcon succeeds for a loaded cursor and returns 0 for an unknown handle.
        Assert.Equal(0, Module1.DcDrawIcon(dc, 0, 0, (HICON__*)12345));
        Assert.NotEqual(0L, (long)Module1.AfxGetInstanceHandle());
        var owner = Module1.HostCreateWindow(0, 0, 0);
        Module1.WndSetOwner(window, Module1.WndFromHandle(owner.Handle));
        // The owner's handle is stored at byte offset 84 of the window object.
        Assert.Equal(owner.Handle, *(int*)((byte*)window + 84));
        var rect = new CRect { left = 5, top = 2, right = 1, bottom = 9 };
        // Width is right minus left, 1 - 5 = -4, without normalizing. Height is 9 - 2 = 7.
        Assert.Equal(-4, Module1.CRectWidth(&rect)); Assert.Equal(7, Module1.CRectHeight(&rect));
        CPoint p;
        Module1.CPointConstruct(&p, 3, 4);
        Assert.Equal(4, p.y);
        void* block = Module1.ObjectNew(4);
        // Placement new returns the given block. After ObjectDelete, the next 4-byte allocation is
        // expected to reuse that same block.
        Assert.True(Module1.@new(4, block) == block);
        Module1.ObjectDelete(block);
        Assert.True(Module1.@new(4) == block);
    }
}
