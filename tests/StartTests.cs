/*
 * Exercises the program's start-up and its main dialog: one test runs the entry point with console
 * output captured and checks the printed screen, the others build the dialog, send it messages,
 * read its state at fixed byte offsets and destroy it.
 */
using System;
using System.IO;
using Xunit;

public unsafe class StartTests
{
    [Fact]
    public void TheStartEnablesTheBarButtonsAfterStartUpAndPrintsTheScreen()
    {
        TestHelpers.Start();
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        // Restoring the console in finally keeps later tests writing to the real output even when
        // Main throws.
        try { Assert.Equal(0, Module1.Main()); }
        finally { Console.SetOut(console); }
        Assert.Contains("window '' shown active", output.ToString());
        Assert.Contains("control 1000 enabled shown buttons 11:enabled 12:enabled 13:enabled", output.ToString());
        Assert.True(Module1.g_bNT);
    }

    [Fact]
    public void ButtonsStayDisabledUntilTheStartupMessageThenTheDialogIsActive()
    {
        var dialog = TestHelpers.MainDialog();
        var bar = (byte*)dialog + 7104;
        for (int i = 0; i < 3; i++) Assert.Equal(0, bar[124 + i * 28]);
        Assert.NotEqual(0, (long)Module1.WatermarkDlgGetIcon(dialog));
        Assert.Equal(0x10, (int)Module1.GetMenuItemID(Module1.GetSystemMenu(TestHelpers.Hwnd(dialog), 0), 2));
        // Clearing the active window first means the check below can only pass if message 5037
        // activated the dialog.
        Module1.SetActiveWindow(0);
        TestHelpers.Send(dialog, 5037);
        for (int i = 0; i < 3; i++) Assert.Equal(1, bar[124 + i * 28]);
        Assert.Equal(TestHelpers.Hwnd(dialog), Module1.GetActiveWindow());
        Module1.WndDestroyWindow((CWnd*)dialog);
    }

    [Fact]
    public void AClickRemembersTheItemAndAClickOnEmptySpaceSelectsItAgain()
    {
        var dialog = TestHelpers.MainDialog();
        var list = TestHelpers.Child(dialog, 1003);
        TestHelpers.AddItem(list, "a.png"); TestHelpers.AddItem(list, "b.png"); TestHelpers.AddItem(list, "c.png");
        // Code -2 is a click on item 1; the next assertions show the index is stored while nothing
        // is selected.
        TestHelpers.Notify(dialog, 1003, -2, 1);
        Assert.Equal(1, *(int*)((byte*)dialog + 15096));
        var listCtrl = (CListCtrl*)((byte*)dialog + 6224);
        Assert.Equal(-1, Module1.ListCtrlGetNextItem(listCtrl, -1, 2));
        // A click with item -1 selects the stored index 1 again.
        TestHelpers.Notify(dialog, 1003, -2, -1);
        Assert.Equal(1, Module1.ListCtrlGetNextItem(listCtrl, -1, 2));
        // Deleting item 0 shifts the selected item from index 1 to 0.
        Assert.Equal(1, Module1.ListCtrlDeleteItem(listCtrl, 0));
        Assert.Equal(0, Module1.ListCtrlGetNextItem(listCtrl, -1, 2));
        Module1.ListCtrlDeleteAllItems(listCtrl);
        Assert.Empty(list.Items);
        Module1.WndDestroyWindow((CWnd*)dialog);
    }
}
