/*
 * Drives two controls through the stubbed Windows host. The first is a button bar that reports
 * clicks on enabled buttons to a notify window and rebuilds its bitmap and tooltip tools on a
 * colour change. The second is a bitmap button whose hover and press state follows mouse messages,
 * with one repaint per change.
 */
using System.Collections.Generic;
using Xunit;

public unsafe class ControlTests
{
    [Fact]
    public void TheBarNotifiesClicksOnEnabledButtonsOnlyAndRebuildsItsBitmaps()
    {
        var dialog = TestHelpers.MainDialog();
        var bar = (CCoolButtonBar*)((byte*)dialog + 7104);
        var clicked = new List<uint>();
        var notify = Module1.HostCreateWindow(0, 0, 0);
        notify.Procedure = (m, w, l) => { if (m == 0x0400) clicked.Add(w); return 0; };
        Module1.CoolButtonBarSetNotifyWindow(bar, (HWND__*)notify.Handle, 0x0400);
        CSize size;
        Module1.CoolButtonBarGetBitmapSize(bar, &size);
        Assert.Equal(32, size.cx);
        // The 32-pixel bitmap holds three buttons, so each is 10 wide. In WM_LBUTTONUP (0x0202) x
        // is the low word of lParam: x 11 falls on ID 12, and x 21 falls on ID 13.
        int width = size.cx / 3;
        TestHelpers.Send(bar, 0x0202, 0, width + 1);
        Assert.Empty(clicked);
        Module1.CoolButtonBarEnableButton(bar, 12, 1);
        int repaints = TestHelpers.Window(bar).Repaints;
        TestHelpers.Send(bar, 0x0202, 0, width + 1);
        TestHelpers.Send(bar, 0x0202, 0, 2 * width + 1);
        Assert.Equal(new uint[] { 12 }, clicked);
        Module1.CoolButtonBarEnableAll(bar, 1);
        TestHelpers.Send(bar, 0x0202, 0, 2 * width + 1);
        Assert.Equal(new uint[] { 12, 13 }, clicked);
        Module1.CoolButtonBarDisableButton(bar, 13, 0);
        Module1.CoolButtonBarDisableAll(bar, 1);
        Assert.Equal(repaints + 2, TestHelpers.Window(bar).Repaints);

        var tip = (CToolTipCtrl*)Module1.@new((uint)sizeof(CToolTipCtrl));
        *(int*)((byte*)tip + 32) = Module1.HostCreateWindow(0, 0, 0).Handle;
        *(int*)((byte*)bar + 3000) = (int)tip;
        int oldBitmap = *(int*)((byte*)bar + 2936);
        // 0x0015 is WM_SYSCOLORCHANGE. The bar frees its old bitmap, loads a new one and registers
        // tools 111 to 113 with the tooltip attached above.
        TestHelpers.Send(bar, 0x0015);
        Assert.False(Module1.GdiObjectExists(oldBitmap));
        Assert.True(Module1.GdiObjectExists(*(int*)((byte*)bar + 2936)));
        Assert.Equal(new uint[] { 111, 112, 113 }, TestHelpers.Window(tip).Tools);
        Module1.ToolTipCtrlActivate(tip, 0);
        Assert.False(TestHelpers.Window(tip).TipActive);
        Module1.WndDestroyWindow((CWnd*)dialog);
    }

    [Fact]
    public void TheBitmapButtonChangesStateOnMouseMessagesRepaintingOnce()
    {
        var button = (CBmpButton*)Module1.AfxNew(Module1.Classes.BmpButton);
        var window = Module1.HostCreateWindow(0, 1, 0);
        Module1.AfxAttach(button, window.Handle);
        // With a zero fourth ID nothing is stored at 0x78; with all four IDs, GetObject reads back
        // the 32-pixel placeholder.
        Module1.BmpButtonLoadBitmaps(button, 1, 2, 3, 0);
        Assert.Equal(0, *(int*)((byte*)button + 0x78));
        Module1.BmpButtonLoadBitmaps(button, 1, 2, 3, 4);
        int normal = *(int*)((byte*)button + 0x78);
        BITMAP bitmap;
        Assert.Equal(24, Module1.GetObject((void*)normal, 24, &bitmap));
        Assert.Equal(32, bitmap.width);
        Module1.BmpButtonLoadBitmaps(button, 5, 6, 7, 8);
        Assert.False(Module1.GdiObjectExists(normal));
        Module1.BmpButtonSetBorderWidths(button, 1, 2, 3, 4);
        Assert.Equal(4, *(int*)((byte*)button + 180));

        // Mouse move (0x0200), button down (0x0201) and mouse leave (0x02A3) step the state at 148
        // to 1, 2 and 0. A repeat of the same message leaves both the state and the repaint count
        // unchanged.
        TestHelpers.Send(button, 0x0200);
        TestHelpers.Send(button, 0x0200);
        Assert.Equal(1, *(int*)((byte*)button + 148));
        Assert.Equal(1, window.Repaints);
        TestHelpers.Send(button, 0x0201);
        Assert.Equal(2, *(int*)((byte*)button + 148));
        TestHelpers.Send(button, 0x02A3);
        TestHelpers.Send(button, 0x02A3);
        Assert.Equal(0, *(int*)((byte*)button + 148));
        Assert.Equal(3, window.Repaints);
        Assert.Equal(1, TestHelpers.Send(button, 0x0014));
    }

    struct BITMAP { public int type, width, height, widthBytes, planesBits, bits; }
}
