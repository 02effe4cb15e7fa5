/*
 * Gives the tests one place to start GDI+, build dialogs, find their windows and deliver messages
 * as Windows would, plus image files and pixel reads for checking output. Every window lookup goes
 * through the handle Hwnd reads, and Settings writes static program fields directly, which is why
 * the assembly turns off parallel test runs.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the tests share: GDI+ started, dialogs made as the program makes them, messages as Windows sends them.</summary>
static unsafe class TestHelpers
{
    static TestHelpers()
    {
        var input = new Gdiplus.GdiplusStartupInput { GdiplusVersion = 1 };
        Module1.GdiplusStartup(out _, &input, null);
    }

    /// <summary>
    /// Calling this empty method is enough to trigger the static constructor above.
    /// </summary>
    public static void Start() { }

    public static void* Dialog(int classId, void* parent = null)
    {
        Start();
        void* dialog = Module1.AfxNew(classId);
        Assert.Equal(1, Module1.DialogCreate((CDialog*)dialog, null, (CWnd*)parent));
        return dialog;
    }

    public static CZenlaRoWatermarkDlg* MainDialog()
    {
        Start();
        var dialog = Module1.NewWatermarkDlg();
        Module1.DialogCreate((CDialog*)dialog, null, null);
        return dialog;
    }

    /// <summary>
    /// Reads the handle the object keeps at byte 32; Window, Child and Send all go through it.
    /// </summary>
    public static int Hwnd(void* obj) => *(int*)((byte*)obj + 32);
    public static HostWindow Window(void* obj) => Module1.HostFind(Hwnd(obj));
    public static HostWindow Child(void* dialog, int id)
    {
        // Returns the first child whose Id matches, or null when none does.
        foreach (var w in Module1.HostChildren(Hwnd(dialog))) if (w.Id == id) return w;
        return null;
    }

    public static long Send(void* obj, uint msg, uint wParam = 0, long lParam = 0) => Module1.HostSend(Hwnd(obj), msg, wParam, lParam);
    /// <summary>
    /// The code goes in the high word and the id in the low word, so id 1000 gives wParam 1000 with
    /// code 0 and 0x103E8 with code 1.
    /// </summary>
    public static long Command(void* dialog, int id, int code = 0) => Send(dialog, 0x0111, (uint)(code << 16 | id));

    /// <summary>WM_NOTIFY from control id with the item at +12, as NMITEMACTIVATE carries it.</summary>
    public static long Notify(void* dialog, int id, int code, int item = 0)
    {
        int* header = stackalloc int[8];
        // Indexes 1, 2 and 3 sit at bytes 4, 8 and 12.
        header[1] = id; header[2] = code; header[3] = item;
        return Send(dialog, 0x004E, (uint)id, (long)header);
    }

    public static void AddItem(HostWindow list, string text)
    {
        int* item = stackalloc int[15];
        ATL.CString s = default;
        Module1.CStringSet(&s, text);
        // Item index int.MaxValue places each new item after the existing ones.
        item[1] = int.MaxValue; item[5] = *(int*)&s;
        Module1.SendMessageW(list.Handle, 0x104D, 0, item);
    }

    public static ATL.CString* Str(string text)
    {
        var s = (ATL.CString*)Module1.@new(4);
        Module1.CStringSet(s, text);
        return s;
    }

    public static string Png(string name, int width, int height, Color color)
    {
        // The Guid in "N" form keeps each file name unique; the file stays in the temp folder.
        string path = Path.Combine(Path.GetTempPath(), "wm-" + Guid.NewGuid().ToString("N") + "-" + name);
        using (var b = new Bitmap(width, height))
        {
            using (var g = Graphics.FromImage(b)) g.Clear(color);
            b.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        }
        return path;
    }

    /// <summary>The bitmap's pixels, read back through LockBits (BitmapLockBits, BitmapUnlockBits).</summary>
    public static uint[] Pixels(Gdiplus.Bitmap* bitmap)
    {
        int width, height;
        Module1.GdipGetImageWidth(bitmap->nativeImage, out width);
        Module1.GdipGetImageHeight(bitmap->nativeImage, out height);
        Gdiplus.Rect rect;
        Module1.RectConstruct(&rect, 0, 0, width, height);
        Gdiplus.BitmapData data;
        Assert.Equal(Gdiplus.Status.Ok, Module1.BitmapLockBits(bitmap, &rect, 1, 0x26200A, &data));
        var pixels = new uint[width * height];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++) pixels[y * width + x] = ((uint*)((byte*)data.Scan0 + y * data.Stride))[x];
        Assert.Equal(Gdiplus.Status.Ok, Module1.BitmapUnlockBits(bitmap, &data));
        return pixels;
    }

    public static void Settings(string text = "WM", int effect = 2, string image = "", int location = 8, int transparency = 50)
    {
        // These static values persist into later tests until Settings runs again; font size and
        // family are fixed whatever the arguments.
        Module1.s_watermarkText = text; Module1.s_textEffect = effect; Module1.s_imageFile = image; Module1.s_fontSize = 20;
        Module1.s_fontFamily = "DejaVu Sans";
        Module1.g_nImageLocationVal = location; Module1.g_nImageTransparencyVal = transparency;
    }
}
