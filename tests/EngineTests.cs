/*
 * Exercises the watermark engine across five flows. DoWatermark renders into a 120 by 90 bitmap.
 * The main dialog previews a double-clicked list item. The process button writes files from worker
 * threads into s_outputFolder. The template editor's image page redraws its preview live. A
 * CMarkup document is edited in place. The tests share process-wide settings set through
 * TestHelpers.Settings and globals on Module1. Pixels are compared as ARGB uint arrays read back
 * by TestHelpers.Pixels.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

public unsafe class EngineTests
{
    /// <summary>
    /// Applies the settings, then renders on a blank 120 by 90 surface, so pixel (x, y) is at index
    /// y * 120 + x. For example, 5 * 120 + 5 is pixel (5, 5). The bitmap is deleted once its pixels
    /// are copied.
    /// </summary>
    static uint[] Watermarked(int location, int transparency, string image = "", int effect = 2, string text = "WM")
    {
        TestHelpers.Settings(text, effect, image, location, transparency);
        var bitmap = Module1.DoWatermark(null, 120, 90, 0, 0);
        var pixels = TestHelpers.Pixels(bitmap);
        Module1.BitmapDelete(bitmap);
        return pixels;
    }

    [Fact]
    public void DoubleClickingAnItemPreviewsItWatermarked()
    {
        TestHelpers.Settings();
        string file = TestHelpers.Png("photo.png", 200, 100, Color.SteelBlue);
        var dialog = TestHelpers.MainDialog();
        var list = TestHelpers.Child(dialog, 1003);
        TestHelpers.AddItem(list, file);
        // Item 0 of the list at offset 6224 is given state 2 before notification -3 arrives from
        // control 1003. The preview then uses that item.
        Module1.ListCtrlSetItemState((CListCtrl*)((byte*)dialog + 6224), 0, 2, 2);
        TestHelpers.Notify(dialog, 1003, -3, 0);
        // The source image size, 200 by 100, is recorded at offsets 15184 and 15188.
        Assert.Equal(200, *(int*)((byte*)dialog + 15184));
        Assert.Equal(100, *(int*)((byte*)dialog + 15188));
        var pixels = TestHelpers.Pixels(Module1.s_previewBitmap);
        uint blue = (uint)Color.SteelBlue.ToArgb();
        Assert.Contains(pixels, p => p != blue);
        // Some pixel must change while the top-left pixel keeps the source colour.
        Assert.Equal(blue, pixels[0]);
        Module1.WndDestroyWindow((CWnd*)dialog);
    }

    [Fact]
    public void TheProcessButtonWritesEachReadableImageWatermarkedToTheOutputFolder()
    {
        TestHelpers.Settings();
        // A fresh folder per run makes the directory listing below contain only this run's output.
        Module1.s_outputFolder = Path.Combine(Path.GetTempPath(), "wm-out-" + Guid.NewGuid().ToString("N"));
        string file = TestHelpers.Png("photo.png", 160, 120, Color.White);
        string broken = Path.Combine(Path.GetTempPath(), "broken.png");
        File.WriteAllText(broken, "not an image");
        var dialog = TestHelpers.MainDialog();
        var list = TestHelpers.Child(dialog, 1003);
        // The unreadable file comes first, so processing must skip it and still write the readable
        // one.
        TestHelpers.AddItem(list, broken); TestHelpers.AddItem(list, file);
        var bar = (byte*)dialog + 7104;
        Module1.CoolButtonBarEnableAll((CCoolButtonBar*)bar, 0);
        // Message 0x0202 packs x in the low word of lParam. 2 * 32 / 3 + 1 is 22 in integer
        // division, so the click lands at x 22, y 0 on the button bar.
        TestHelpers.Send(bar, 0x0202, 0, 2 * 32 / 3 + 1);
        TestHelpers.Send(bar, 0x0202, 0, 2 * 32 / 3 + 1);
        while (System.Threading.Volatile.Read(ref Module1.s_programThreads) > 0) System.Threading.Thread.Sleep(20);
        Assert.Equal(new[] { Path.GetFileName(file) }, Directory.GetFiles(Module1.s_outputFolder).Select(Path.GetFileName));
        using (var before = new Bitmap(file))
        using (var after = new Bitmap(Path.Combine(Module1.s_outputFolder, Path.GetFileName(file))))
        {
            int changed = 0;
            for (int y = 0; y < 120; y++)
                for (int x = 0; x < 160; x++)
                    if (before.GetPixel(x, y) != after.GetPixel(x, y)) { changed++; Assert.True(x >= 80 && y >= 60, $"changed at {x},{y}"); }
            Assert.True(changed > 0);
        }
        Module1.WndDestroyWindow((CWnd*)dialog);
    }

    [Fact]
    public void TheImagePageLocationAndTransparencyRedrawThePreview()
    {
        TestHelpers.Settings(image: TestHelpers.Png("logo.png", 20, 20, Color.Red), location: 0, transparency: 0);
        var editor = TestHelpers.Dialog(Module1.Classes.EditTemplateDlg);
        Module1.TabCtrlSetCurFocus((CTabCtrl*)((byte*)editor + 264), 1);
        var page = Module1.g_CpImgEditTempDlg;
        // Sending 0x0138 with the window at offset 148 as lParam produces the first preview.
        TestHelpers.Send(editor, 0x0138, 5, TestHelpers.Hwnd((byte*)editor + 148));
        var first = TestHelpers.Pixels(Module1.s_previewBitmap);
        Module1.ComboBoxSetCurSel((CComboBox*)((byte*)page + 1032), 4);
        // Selection 4 on the combo at offset 1032, then command 1088 with code 1, stores the
        // location and redraws.
        TestHelpers.Command(page, 1088, 1);
        Assert.Equal(4, Module1.g_nImageLocationVal);
        var moved = TestHelpers.Pixels(Module1.s_previewBitmap);
        Assert.NotEqual(first, moved);
        Module1.SliderCtrlSetPos((CSliderCtrl*)((byte*)page + 380), 80);
        // Notification -16 from control 1094 carries the slider position 80 into
        // g_nImageTransparencyVal and redraws.
        TestHelpers.Notify(page, 1094, -16);
        Assert.Equal(80, Module1.g_nImageTransparencyVal);
        Assert.NotEqual(moved, TestHelpers.Pixels(Module1.s_previewBitmap));
        Module1.ComboBoxSetCurSel((CComboBox*)((byte*)page + 1148), 0);
        // The image-page combo at offset 1148 shares ID 1086 with the text page's combo. Selecting
        // 0 here is expected to move the text page's selection too.
        TestHelpers.Command(page, 1086, 1);
        Assert.Equal(0, TestHelpers.Child(Module1.g_CpTextEditTempDlg, 1086).Selection);
        Module1.WndDestroyWindow((CWnd*)editor);
    }

    [Fact]
    public void TransparencyChangesHowTheImageLayerBlends()
    {
        string red = TestHelpers.Png("red.png", 30, 30, Color.Red);
        // With empty text only the image layer is drawn. Location 0 puts the red logo over pixel
        // (5, 5), and pixel (60, 60) lies outside it.
        var opaque = Watermarked(0, 0, red, text: "");
        var half = Watermarked(0, 50, red, text: "");
        var hidden = Watermarked(0, 100, red, text: "");
        Assert.Equal(0xFFFF0000u, opaque[5 * 120 + 5]);
        Assert.Equal(0xF0u, hidden[5 * 120 + 5] & 0xFF);
        // At 50 percent, the blue channel mixes 0 from red with the 0xF0 background: 0xF0 / 2 =
        // 0x78, within 0x70 to 0x80. Red stays between 0xF0 and 0xFF.
        uint blend = half[5 * 120 + 5];
        Assert.InRange((blend >> 16) & 0xFF, 0xF0u, 0xFFu);
        Assert.InRange(blend & 0xFF, 0x70u, 0x80u);
        Assert.Equal(opaque[60 * 120 + 60], hidden[60 * 120 + 60]);
    }

    [Fact]
    public void EachTextEffectDrawsAndDiffersFromTheOthers()
    {
        // Draws effects 0 to 5 at location 4. Each must differ from the text-free render and from
        // every other effect, which makes 15 pair checks.
        var drawings = Enumerable.Range(0, 6).Select(effect => Watermarked(4, 0, effect: effect)).ToList();
        var blank = Watermarked(4, 0, text: "");
        foreach (var d in drawings) Assert.NotEqual(blank, d);
        for (int i = 0; i < 6; i++)
            for (int j = i + 1; j < 6; j++) Assert.NotEqual(drawings[i], drawings[j]);
    }

    [Fact]
    public void TheMarkupSetsTheDataOfTheElementAtTheCurrentPosition()
    {
        // The markup is allocated raw and must be initialized before its document string is set.
        var markup = (CMarkup*)Module1.@new((uint)sizeof(CMarkup));
        Module1.MarkupInitialize(markup);
        Module1.CStringSet(&markup->strDoc, "<a><b>1</b><c/></a>");
        // In document order, position 2 is b and 3 is c. SetData replaces b's text, and it expands
        // the empty <c/> into <c>7</c>.
        Module1.MarkupSetPos(markup, 1, 2, 0);
        Assert.True(Module1.MarkupSetData(markup, 42));
        Assert.Equal("<a><b>42</b><c/></a>", Module1.CStringText(&markup->strDoc));
        Module1.MarkupSetPos(markup, 1, 3, 0);
        Assert.True(Module1.MarkupSetData(markup, 7));
        Assert.Equal("<a><b>42</b><c>7</c></a>", Module1.CStringText(&markup->strDoc));
        Module1.MarkupSetPos(markup, 1, 1, 0);
        // Position 1 is a, which has child elements, so SetData refuses and leaves the document
        // unchanged. Positions 0 and 9 fail as well.
        Assert.False(Module1.MarkupSetData(markup, 5));
        Assert.Equal("<a><b>42</b><c>7</c></a>", Module1.CStringText(&markup->strDoc));
        Module1.MarkupSetPos(markup, 0, 0, 0);
        Assert.False(Module1.MarkupSetData(markup, 1));
        Module1.MarkupSetPos(markup, 0, 9, 0);
        Assert.False(Module1.MarkupSetData(markup, 1));
    }
}
