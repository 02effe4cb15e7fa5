/*
 * Drives the app's dialogs through Module1 exports and TestHelpers, then checks page visibility,
 * enabled state, window styles, key handling and freed GDI objects. A dialog is made with
 * TestHelpers.Dialog or with AfxNew followed by DialogCreate. Its embedded controls are reached at
 * fixed byte offsets into the dialog object, and commands, tab changes or messages are sent to
 * them. WndDestroyWindow tears the dialogs down at the end. Some checks read process-wide state
 * that the dialogs set, such as the template editor page globals and s_lastMessageBox.
 */
using Xunit;

public unsafe class DialogTests
{
    [Fact]
    public void TheTemplateEditorSwitchesBetweenItsTextAndImagePages()
    {
        // Settings are loaded before the editor exists because its pages fill themselves from
        // them. The later check that control 1086 starts with "WM" depends on this.
        TestHelpers.Settings();
        var editor = TestHelpers.Dialog(Module1.Classes.EditTemplateDlg);
        var text = TestHelpers.Window(Module1.g_CpTextEditTempDlg);
        var image = TestHelpers.Window(Module1.g_CpImgEditTempDlg);
        Assert.True(text.Visible); Assert.False(image.Visible);
        Assert.Equal(TestHelpers.Hwnd(editor), text.Parent);
        // The editor's tab control sits at byte offset 264. Selecting index 1 hides the text page
        // and shows the image page, and both stay children of the editor.
        Module1.TabCtrlSetCurFocus((CTabCtrl*)((byte*)editor + 264), 1);
        Assert.False(text.Visible); Assert.True(image.Visible);
        // Nine entries give the location combo valid selections 0 to 8. The engine tests select 4,
        // and loaded settings default to 8.
        Assert.Equal(9, TestHelpers.Child(Module1.g_CpImgEditTempDlg, 1088).Items.Count);
        Module1.TabCtrlSetCurFocus((CTabCtrl*)((byte*)editor + 264), 0);
        Assert.True(text.Visible); Assert.False(image.Visible);
        Assert.Equal("WM", TestHelpers.Child(Module1.g_CpTextEditTempDlg, 1086).Items[0]);
        Module1.WndDestroyWindow((CWnd*)editor);
    }

    [Fact]
    public void ThePreferencesShowOnePageAndItsButtonsEnableTheirControls()
    {
        var prefs = (byte*)TestHelpers.Dialog(Module1.Classes.PreferenceDlg);
        // These are the byte offsets of the four pages inside the preferences object. Only the
        // page whose index matches the selected tab, 3 here, may be visible, so the loop expects
        // true only when i == 3.
        int[] offsets = { 268, 1112, 1956, 2464 };
        Module1.TabCtrlSetCurFocus((CTabCtrl*)(prefs + 152), 3);
        for (int i = 0; i < 4; i++) Assert.Equal(i == 3, TestHelpers.Window(prefs + offsets[i]).Visible);
        var resizing = prefs + 2464;
        // Commands 1168 and 1169 form a pair on the page at offset 2464. 1168 enables 1171 and
        // disables 1172, and 1169 does the reverse.
        TestHelpers.Command(resizing, 1168);
        Assert.True(TestHelpers.Child(resizing, 1171).Enabled); Assert.False(TestHelpers.Child(resizing, 1172).Enabled);
        TestHelpers.Command(resizing, 1169);
        Assert.False(TestHelpers.Child(resizing, 1171).Enabled); Assert.True(TestHelpers.Child(resizing, 1172).Enabled);
        Module1.TabCtrlSetCurFocus((CTabCtrl*)(prefs + 152), 0);
        Assert.True(TestHelpers.Window(prefs + 268).Visible);
        var general = prefs + 268;
        // On the general page, control 1021 starts disabled and command 1020 enables it. After
        // command 1022, control 1025 is disabled.
        Assert.False(TestHelpers.Child(general, 1021).Enabled);
        TestHelpers.Command(general, 1020);
        Assert.True(TestHelpers.Child(general, 1021).Enabled);
        TestHelpers.Command(general, 1022);
        Assert.False(TestHelpers.Child(general, 1025).Enabled);
        // A key-down of Escape aimed at the page window is consumed (AfxPreTranslate returns 1)
        // but does not end the preferences dialog.
        var escape = new tagMSG { hwnd = TestHelpers.Hwnd(general), message = 0x0100, wParam = 27 };
        Assert.Equal(1, Module1.AfxPreTranslate(&escape));
        Assert.False(TestHelpers.Window(prefs).Ended);
        Module1.WndDestroyWindow((CWnd*)prefs);
    }

    [Fact]
    public void TheAboutBoxIsAPopupOrAChildWithoutCaption()
    {
        var popup = TestHelpers.Dialog(Module1.Classes.AboutDlg);
        Assert.Equal(0x00C00000, TestHelpers.Window(popup).Style & 0x00C00000);
        var about = Module1.AfxNew(Module1.Classes.AboutDlg);
        Module1.AboutDlgSetChild((CAboutDlg*)about, 1);
        Module1.DialogCreate((CDialog*)about, null, (CWnd*)popup);
        int style = TestHelpers.Window(about).Style;
        // The mask 0xC0C00000 keeps the popup, child and caption bits. After AboutDlgSetChild(…,
        // 1) and creation under the popup, only the child bit 0x40000000 may remain.
        Assert.Equal(0x40000000, style & unchecked((int)0xC0C00000));
        // Message 0x0138 asks the dialog for a brush to paint control 1158. The child answers with
        // stock object 0, and the popup answers with some other brush.
        Assert.Equal(Module1.GetStockObject(0), (int)TestHelpers.Send(about, 0x0138, 77, TestHelpers.Child(about, 1158).Handle));
        Assert.NotEqual(Module1.GetStockObject(0), (int)TestHelpers.Send(popup, 0x0138, 78, TestHelpers.Child(popup, 1158).Handle));
        // DcSetBkMode returns the previous mode, so the value 1 shows that answering for the child
        // also changed the DC passed as wParam 77.
        Assert.Equal(1, Module1.DcSetBkMode((CDC*)Module1.MenuFromHandle(77), 2));
        Module1.WndDestroyWindow((CWnd*)popup);
    }

    [Fact]
    public void TheNameDialogsTakeTheirTitleFromTheirString()
    {
        foreach (int cls in new[] { Module1.Classes.AddNewLayerDlg, Module1.Classes.AddNewTempDlg })
        {
            var dialog = Module1.AfxNew(cls);
            // The string at offset 264 must be set before DialogCreate, because the created window
            // takes it as its caption.
            Module1.CStringSet((ATL.CString*)((byte*)dialog + 264), "Layer 2");
            Module1.DialogCreate((CDialog*)dialog, 0, null);
            Assert.Equal("Layer 2", TestHelpers.Window(dialog).Text);
            Assert.NotNull(TestHelpers.Child(dialog, 1));
            Module1.WndDestroyWindow((CWnd*)dialog);
        }
    }

    [Fact]
    public void TheSmallDialogsFilterKeysEndAndFreeTheirObjects()
    {
        var evaluation = TestHelpers.Dialog(Module1.Classes.EvaluationDlg);
        // After a successful create, the brush object at offset 504 holds its handle at 508. A
        // second, raw handle is stored at 500. Both must be gone once the dialog is destroyed.
        int brush = Module1.CBrushCreateSolidBrush((CBrush*)((byte*)evaluation + 504), 0x0000FF) == 1 ? *(int*)((byte*)evaluation + 508) : 0;
        *(int*)((byte*)evaluation + 500) = (int)Module1.CreateSolidBrush(0xFF);
        int raw = *(int*)((byte*)evaluation + 500);
        // Command 1133 ends the dialog with result 10.
        TestHelpers.Command(evaluation, 1133);
        Assert.True(TestHelpers.Window(evaluation).Ended); Assert.Equal(10, TestHelpers.Window(evaluation).Result);
        Module1.WndDestroyWindow((CWnd*)evaluation);
        Assert.False(Module1.GdiObjectExists(brush)); Assert.False(Module1.GdiObjectExists(raw));

        var register = TestHelpers.Dialog(Module1.Classes.RegisterDlg);
        // Enter aimed at control 1009 is consumed without ending the register dialog.
        var enter = new tagMSG { hwnd = TestHelpers.Child(register, 1009).Handle, message = 0x0100, wParam = 13 };
        Assert.Equal(1, Module1.AfxPreTranslate(&enter));
        Assert.False(TestHelpers.Window(register).Ended);
        var message = TestHelpers.Dialog(Module1.Classes.CustomMsgBoxDlg);
        // With a message box dialog also open, the global pre-translate still swallows Enter.
        // Passing the same message to the message box's own DialogPreTranslateMessage ends that
        // box.
        Assert.Equal(1, Module1.AfxPreTranslate(&enter));
        Assert.Equal(1, Module1.DialogPreTranslateMessage((CDialog*)message, &enter));
        Assert.True(TestHelpers.Window(message).Ended);
        var quickStart = TestHelpers.Dialog(Module1.Classes.QuickStartDlg);
        // Each pair is a dialog and the byte offset of its brush object. The handle is read at
        // offset + 4 after creation, and it must no longer exist once the dialog is destroyed.
        foreach (var (dialog, gdiObject) in new[] { ((System.IntPtr)message, 612), ((System.IntPtr)quickStart, 264) })
        {
            var obj = (byte*)dialog + gdiObject;
            Module1.CBrushCreateSolidBrush((CBrush*)obj, 0xFF);
            int h = *(int*)(obj + 4);
            Module1.WndDestroyWindow((CWnd*)dialog);
            Assert.False(Module1.GdiObjectExists(h));
        }
        // With type 4 the box returns 6 without any input, and its text is kept in
        // s_lastMessageBox for the check below.
        Assert.Equal(6, Module1.WndMessageBox((CWnd*)register, Module1.CSimpleStringGetString((ATL.CSimpleString*)TestHelpers.Str("Saved")), null, 4));
        Assert.Equal("Saved", Module1.s_lastMessageBox);
        Module1.WndDestroyWindow((CWnd*)register);
    }
}
