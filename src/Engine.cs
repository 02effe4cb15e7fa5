using System;
using System.IO;

// The program's own engine: the settings, the watermark (text through OutlineText, image through a
// colour matrix), the listed images processed, the previews, the pages' set-up and the XML helper.
internal unsafe partial class Module1
{
    internal static string s_outputFolder = "output", s_watermarkText = "", s_fontFamily = "", s_imageFile = "";
    internal static int s_fontSize = 24, s_textEffect;
    internal static Gdiplus.Bitmap* s_previewBitmap;
    static readonly object s_textLayoutLock = new object();
    const int PreviewWidth = 320, PreviewHeight = 240;
    const int PixelFormat32bppARGB = 0x26200A;
    const int EffectNone = 0, EffectGlow = 1, EffectOutline = 2, EffectDoubleOutline = 3, EffectShadow = 4, EffectDiffusedShadow = 5;

    static string Setting(string section, string key, string file, string defaultValue = "")
    {
        char* buffer = stackalloc char[520];
        fixed (char* s = section, k = key, d = defaultValue, f = file) GetPrivateProfileString(s, k, d, buffer, 520, f);
        return new string(buffer);
    }

    static int Setting(string section, string key, int defaultValue, string file)
    {
        fixed (char* s = section, k = key, f = file) return (int)GetPrivateProfileInt(s, k, defaultValue, f);
    }

    /// <summary>Reads the settings file (Watermark.ini beside the program unless named).</summary>
    internal static void LoadSettings(string file = null)
    {
        file = file ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Watermark.ini");
        s_outputFolder = Setting("Output", "Folder", file, "output");
        s_watermarkText = Setting("Text", "Text", file);
        s_fontFamily = Setting("Text", "Font", file);
        s_fontSize = Setting("Text", "Size", 24, file);
        s_textEffect = Setting("Text", "Effect", EffectOutline, file);
        s_imageFile = Setting("Image", "File", file);
        g_nImageLocationVal = Setting("Image", "Location", 8, file);
        g_nImageTransparencyVal = Setting("Image", "Transparency", 50, file);
    }


    static void OutlineTextSetEffect(TextDesigner.OutlineText* outline, int effect, Gdiplus.Brush* brush, Gdiplus.Color text, Gdiplus.Color outline1, Gdiplus.Color outline2, int thickness1, int thickness2)
    {
        outline->effect = effect; outline->pbrushText = brush; outline->clrText = text;
        outline->clrOutline1 = outline1; outline->clrOutline2 = outline2; outline->thickness1 = thickness1; outline->thickness2 = thickness2;
    }

    /// <summary>Draws the path's outline with a round-joined pen of that colour and width.</summary>
    static void OutlineTextStroke(Gdiplus.Graphics* graphics, Gdiplus.GraphicsPath* path, Gdiplus.Color color, float width)
    {
        Gdiplus.Pen pen;
        PenConstruct(&pen, &color, width);
        PenSetLineJoin(&pen, Gdiplus.LineJoin.LineJoinRound);
        GraphicsDrawPath(graphics, &pen, path);
        PenDestruct(&pen);
    }

    static void OutlineTextFill(Gdiplus.Graphics* graphics, Gdiplus.GraphicsPath* path, Gdiplus.Brush* brush, Gdiplus.Color color)
    {
        if (brush != null) { GraphicsFillPath(graphics, brush, path); return; }
        Gdiplus.Brush solid;
        SolidBrush(&solid, color);
        GraphicsFillPath(graphics, &solid, path);
        GdipDeleteBrush(solid.nativeData);
    }

    /// <summary>A solid brush of the colour in the Brush wrapper; the caller deletes its nativeData.</summary>
    static void SolidBrush(Gdiplus.Brush* brush, Gdiplus.Color color)
    {
        *brush = default;
        Gdiplus.GpBrush* native;
        BrushSetStatus(brush, GdipCreateSolidFill(ColorGetValue(&color), &native));
        BrushSetNativeBrush(brush, native);
    }

    /// <summary>The graphics that draw on an image, in the Graphics wrapper; the caller deletes it (GraphicsDestruct).</summary>
    static Gdiplus.Status GraphicsFromImage(Gdiplus.Graphics* graphics, Gdiplus.GpImage* image)
    {
        *graphics = default;
        Gdiplus.GpGraphics* native;
        var status = GdipGetImageGraphicsContext(image, &native);
        GraphicsSetNativeGraphics(graphics, native);
        return status;
    }

    /// <summary>Rings of growing width and fading alpha around the path: the glow and the diffused shadow.</summary>
    static void OutlineTextHalo(Gdiplus.Graphics* graphics, Gdiplus.GraphicsPath* path, Gdiplus.Color color, int thickness)
    {
        for (int i = 1; i <= thickness; i++)
        {
            Gdiplus.Color ring;
            ColorConstruct(&ring, (byte)(ColorGetAlpha(&color) / (thickness + 1)), ColorGetRed(&color), ColorGetGreen(&color), ColorGetBlue(&color));
            OutlineTextStroke(graphics, path, ring, i * 2);
        }
    }

    /// <summary>Renders text with the effect set on the background bitmap (OutlineTextSetBitmap), antialiased when OutlineTextEnableAntiAlias enabled it.</summary>
    internal static Gdiplus.Status OutlineTextDrawString(TextDesigner.OutlineText* outline, string text, Gdiplus.FontFamily* family, int style, float emSize, Gdiplus.Rect* layout, Gdiplus.StringFormat* format)
    {
        Gdiplus.Graphics graphics;
        var status = GraphicsFromImage(&graphics, outline->_Bitmap->nativeImage);
        if (status != Gdiplus.Status.Ok) return status;
        GraphicsSetSmoothingMode(&graphics, outline->bEnableAntiAlias ? Gdiplus.SmoothingMode.SmoothingModeAntiAlias : Gdiplus.SmoothingMode.SmoothingModeNone);
        Gdiplus.GraphicsPath path;
        GraphicsPathConstruct(&path, Gdiplus.FillMode.FillModeWinding);
        fixed (char* chars = text) status = GraphicsPathAddString(&path, chars, text.Length, family, style, emSize, layout, format);
        if (status == Gdiplus.Status.Ok)
        {
            switch (outline->effect)
            {
                case EffectGlow: OutlineTextHalo(&graphics, &path, outline->clrOutline1, outline->thickness1); break;
                case EffectOutline: OutlineTextStroke(&graphics, &path, outline->clrOutline1, outline->thickness1); break;
                case EffectDoubleOutline:
                    OutlineTextStroke(&graphics, &path, outline->clrOutline2, outline->thickness1 + outline->thickness2);
                    OutlineTextStroke(&graphics, &path, outline->clrOutline1, outline->thickness1);
                    break;
                case EffectShadow: case EffectDiffusedShadow:
                    GraphicsTranslateTransform(&graphics, outline->ptOffset.X, outline->ptOffset.Y, Gdiplus.MatrixOrder.MatrixOrderPrepend);
                    if (outline->effect == EffectShadow) OutlineTextFill(&graphics, &path, null, outline->clrOutline1);
                    else OutlineTextHalo(&graphics, &path, outline->clrOutline1, outline->thickness1);
                    GraphicsResetTransform(&graphics);
                    break;
            }
            OutlineTextFill(&graphics, &path, outline->pbrushText, outline->clrText);
        }
        GraphicsPathDestruct(&path);
        GraphicsDestruct(&graphics);
        return status;
    }

    /// <summary>A 32-bit ARGB bitmap of the given size, or of the image file's contents; null when the file can't be read.</summary>
    internal static Gdiplus.Bitmap* NewBitmap(int width, int height, string file = null)
    {
        Gdiplus.GpImage* loaded = null;
        if (file != null && (!File.Exists(file) || GdipLoadImageFromFile(file, &loaded) != Gdiplus.Status.Ok)) return null;
        if (loaded != null) { GdipGetImageWidth(loaded, out width); GdipGetImageHeight(loaded, out height); }
        var bitmap = (Gdiplus.Bitmap*)@new((uint)sizeof(Gdiplus.Bitmap));
        Gdiplus.GpImage* native;
        GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppARGB, null, &native);
        ImageSetNativeImage((Gdiplus.Image*)bitmap, native);
        if (loaded != null)
        {
            Gdiplus.Graphics graphics;
            GraphicsFromImage(&graphics, native);
            GraphicsSetCompositingMode(&graphics, Gdiplus.CompositingMode.CompositingModeSourceCopy);
            var image = ImageOf(loaded);
            GraphicsDrawImage(&graphics, image, 0, 0, width, height);
            delete(image);
            GraphicsDestruct(&graphics);
            GdipDisposeImage(loaded);
        }
        return bitmap;
    }

    static Gdiplus.Image* ImageOf(Gdiplus.GpImage* native)
    {
        var image = (Gdiplus.Image*)@new((uint)sizeof(Gdiplus.Image));
        ImageSetNativeImage(image, native);
        return image;
    }

    internal static void BitmapDelete(Gdiplus.Bitmap* bitmap)
    {
        if (bitmap == null) return;
        GdipDisposeImage(bitmap->nativeImage);
        delete(bitmap);
    }

    /// <summary>Where a layer of that size goes on the image: combo 1088's index, a 3 by 3 grid from top left to bottom right.</summary>
    static Gdiplus.Point WatermarkPlace(int imageWidth, int imageHeight, int width, int height, int margin)
    {
        int column = Math.Max(0, Math.Min(8, g_nImageLocationVal)) % 3, row = Math.Max(0, Math.Min(8, g_nImageLocationVal)) / 3;
        Gdiplus.Point at;
        PointConstruct(&at, margin + column * (imageWidth - width - 2 * margin) / 2, margin + row * (imageHeight - height - 2 * margin) / 2);
        return at;
    }

    /// <summary>
    /// Draws the current watermark on pImage, or on a light sample of nWidth by nHeight (the preview size when 0) when
    /// pImage is null: the image layer with g_nImageTransparencyVal's transparency, then the text layer through
    /// OutlineText, both placed by g_nImageLocationVal, nMargin pixels from the edges. With bPreview the result
    /// becomes the preview that the preview controls show. Returns the drawn bitmap.
    /// </summary>
    internal static Gdiplus.Bitmap* DoWatermark(Gdiplus.Bitmap* pImage, int nWidth, int nHeight, int nMargin, int bPreview)
    {
        if (pImage == null)
        {
            nWidth = nWidth > 0 ? nWidth : PreviewWidth;
            nHeight = nHeight > 0 ? nHeight : PreviewHeight;
            pImage = NewBitmap(nWidth, nHeight);
            Gdiplus.Graphics sample;
            GraphicsFromImage(&sample, pImage->nativeImage);
            Gdiplus.Color light;
            Gdiplus.Brush brush;
            SolidBrush(&brush, *ColorConstruct(&light, 0xF0, 0xF0, 0xF0));
            GraphicsFillRectangle(&sample, &brush, 0, 0, nWidth, nHeight);
            GdipDeleteBrush(brush.nativeData);
            GraphicsDestruct(&sample);
        }
        int width, height;
        GdipGetImageWidth(pImage->nativeImage, out width);
        GdipGetImageHeight(pImage->nativeImage, out height);

        var layer = s_imageFile.Length > 0 ? NewBitmap(0, 0, s_imageFile) : null;
        if (layer != null)
        {
            int layerWidth, layerHeight;
            GdipGetImageWidth(layer->nativeImage, out layerWidth);
            GdipGetImageHeight(layer->nativeImage, out layerHeight);
            Gdiplus.Graphics graphics;
            GraphicsFromImage(&graphics, pImage->nativeImage);
            Gdiplus.ImageAttributes attributes;
            ImageAttributesConstruct(&attributes);
            Gdiplus.ColorMatrix matrix = default;
            for (int i = 0; i < 5; i++) matrix.m[i * 6] = 1f;
            matrix.m[18] = (100 - Math.Max(0, Math.Min(100, g_nImageTransparencyVal))) / 100f;
            ImageAttributesSetColorMatrix(&attributes, &matrix, Gdiplus.ColorMatrixFlags.ColorMatrixFlagsDefault, Gdiplus.ColorAdjustType.ColorAdjustTypeBitmap);
            var at = WatermarkPlace(width, height, layerWidth, layerHeight, nMargin);
            GraphicsSetStatus(&graphics, GdipDrawImageRectRectI(graphics.nativeGraphics, layer->nativeImage, at.X, at.Y, layerWidth, layerHeight, 0, 0, layerWidth, layerHeight,
                Gdiplus.Unit.UnitPixel, attributes.nativeImageAttr, null, null));
            ImageAttributesDestruct(&attributes);
            GraphicsDestruct(&graphics);
            BitmapDelete(layer);
        }

        if (s_watermarkText.Length > 0)
        {
            TextDesigner.OutlineText outline = default;
            Gdiplus.Color white, black;
            ColorConstruct(&white, 255, 255, 255);
            ColorConstruct(&black);
            switch (s_textEffect)
            {
                case EffectGlow: OutlineTextGlow(&outline, white, black, 4); break;
                case EffectDoubleOutline: OutlineTextDoubleOutline(&outline, white, black, white, 2, 2); break;
                case EffectShadow: case EffectDiffusedShadow:
                    {
                        Gdiplus.Point offset;
                        PointConstruct(&offset, 3, 3);
                        OutlineTextOutline(&outline, white, black, 0);
                        if (s_textEffect == EffectShadow) OutlineTextShadow(&outline, black, 4, &offset); else OutlineTextDiffusedShadow(&outline, black, 4, &offset);
                        break;
                    }
                default: OutlineTextOutline(&outline, white, black, s_textEffect == EffectNone ? 0 : 2); break;
            }
            OutlineTextSetBitmap(&outline, pImage);
            OutlineTextEnableAntiAlias(&outline, true);
            Gdiplus.FontFamily family = default;
            Gdiplus.Rect layout;
            var at = WatermarkPlace(width, height, width / 2, s_fontSize * 3 / 2, nMargin);
            RectConstruct(&layout, at.X, at.Y, width / 2, s_fontSize * 3 / 2);
            // libgdiplus finds fonts and lays text out through fontconfig and pango, which crash when two threads do
            // it at once: the processing thread and a preview take turns.
            lock (s_textLayoutLock)
            {
                if (GdipCreateFontFamilyFromName(s_fontFamily, null, &family.nativeFontFamily) != Gdiplus.Status.Ok) GdipGetGenericFontFamilySansSerif(&family.nativeFontFamily);
                OutlineTextDrawString(&outline, s_watermarkText, &family, 1, s_fontSize, &layout, null);
                GdipDeleteFontFamily(family.nativeFontFamily);
            }
        }

        if (bPreview != 0)
        {
            if (s_previewBitmap != pImage) BitmapDelete(s_previewBitmap);
            s_previewBitmap = pImage;
        }
        return pImage;
    }

    static readonly Guid PngEncoder = new Guid("557cf406-1a04-11d3-9a73-0000f81ef32e"), JpegEncoder = new Guid("557cf401-1a04-11d3-9a73-0000f81ef32e"),
        BmpEncoder = new Guid("557cf400-1a04-11d3-9a73-0000f81ef32e");

    internal static int ListCtrlGetItemCount(CListCtrl* listCtrl) => SendMessageW(*(int*)((byte*)listCtrl + 32), 0x1004, 0u, 0);

    internal static string ListCtrlGetItemText(CListCtrl* listCtrl, int nItem)
    {
        int* item = stackalloc int[15];
        char* text = (char*)@new(1040);
        item[5] = (int)text; item[6] = 520;
        SendMessageW(*(int*)((byte*)listCtrl + 32), 0x1073, (uint)nItem, item);
        string result = new string(text);
        delete(text);
        return result;
    }

    /// <summary>Each image of list 1003, watermarked, saved under its own name in the output folder; unreadable files are skipped.</summary>
    internal static void WatermarkDlgProcessImages(CZenlaRoWatermarkDlg* dialog)
    {
        var list = (CListCtrl*)((byte*)dialog + 6224);
        string folder = Path.GetFullPath(s_outputFolder);
        fixed (char* path = folder) CreateDirectory(path, null);
        for (int i = 0; i < ListCtrlGetItemCount(list); i++)
        {
            string file = ListCtrlGetItemText(list, i);
            var image = NewBitmap(0, 0, file);
            if (image == null) continue;
            DoWatermark(image, 0, 0, 0, 0);
            string extension = Path.GetExtension(file).ToLowerInvariant();
            Guid encoder = extension == ".jpg" || extension == ".jpeg" ? JpegEncoder : extension == ".bmp" ? BmpEncoder : PngEncoder;
            GdipSaveImageToFile(image->nativeImage, Path.Combine(folder, Path.GetFileName(file)), ref encoder, null);
            BitmapDelete(image);
        }
    }

    /// <summary>The preview of the selected image of list 1003: watermarked, sized, shown by COutputPreviewDlg.</summary>
    internal static void WatermarkDlgPreviewSelectedImage(CZenlaRoWatermarkDlg* dialog)
    {
        var list = (CListCtrl*)((byte*)dialog + 6224);
        int item = ListCtrlGetNextItem(list, -1, 2);
        var image = item < 0 ? null : NewBitmap(0, 0, ListCtrlGetItemText(list, item));
        if (image == null) return;
        DoWatermark(image, 0, 0, 0, 1);
        int width, height;
        GdipGetImageWidth(image->nativeImage, out width);
        GdipGetImageHeight(image->nativeImage, out height);
        var preview = (COutputPreviewDlg*)AfxNew(Classes.OutputPreviewDlg);
        OutputPreviewDlgSetImageSize(preview, width, height);
        WatermarkDlgSetImageSize(dialog, width, height);
        DialogDoModal((CDialog*)preview, (CWnd*)dialog);
    }

    /// <summary>The image page's preview drawn again with the current location and transparency.</summary>
    internal static void EditTempImgDlgUpdatePreview(CEditTempImgDlg* dialog)
    {
        DoWatermark(null, 0, 0, 0, 1);
        InvalidateRect(*(int*)((byte*)dialog + 180), null, 0);
    }

    /// <summary>The text page selects the text layer at that index (its combo 1086).</summary>
    internal static void EditTempTextDlgSelectTextLayer(CEditTempTextDlg* dialog, int index) => ComboBoxSetCurSel((CComboBox*)((byte*)dialog + 148), index);

    static void FillTextLayers(CComboBox* combo)
    {
        int selection = ComboBoxGetCurSel(combo);
        ComboBoxResetContent(combo);
        fixed (char* text = s_watermarkText) ComboBoxAddString(combo, text);
        ComboBoxSetCurSel(combo, selection < 0 ? 0 : selection);
    }

    /// <summary>Before the text page shows: its combo lists the text layer.</summary>
    internal static void EditTemplateDlgPrepareTextPage(CEditTemplateDlg* dialog) => FillTextLayers((CComboBox*)((byte*)g_CpTextEditTempDlg + 148));

    /// <summary>Before the image page shows: the nine locations, the transparency slider and the text layers, from the globals.</summary>
    internal static void EditTemplateDlgPrepareImagePage(CEditTemplateDlg* dialog)
    {
        var page = (byte*)g_CpImgEditTempDlg;
        var location = (CComboBox*)(page + 1032);
        ComboBoxResetContent(location);
        foreach (var name in new[] { "Top left", "Top", "Top right", "Left", "Centre", "Right", "Bottom left", "Bottom", "Bottom right" })
            fixed (char* text = name) ComboBoxAddString(location, text);
        ComboBoxSetCurSel(location, g_nImageLocationVal);
        var slider = (CSliderCtrl*)(page + 380);
        SendMessageW(*(int*)(page + 412), 0x0406, 1u, 100 << 16);
        SliderCtrlSetTicFreq(slider, 10);
        SliderCtrlSetPos(slider, g_nImageTransparencyVal);
        FillTextLayers((CComboBox*)(page + 1148));
    }

    /// <summary>Before the general page shows: each edit box enabled as its check box says.</summary>
    internal static void PreferenceDlgPrepareGeneralPage(CPreferenceDlg* dialog)
    {
        var page = (CGeneralConfDlg*)((byte*)dialog + 268);
        if (ButtonGetCheck((CButton*)((byte*)page + 380)) != 0) GeneralConfDlgEnable1021(page); else GeneralConfDlgDisable1021(page);
        if (ButtonGetCheck((CButton*)((byte*)page + 612)) != 0) GeneralConfDlgEnable1025(page); else GeneralConfDlgDisable1025(page);
    }

    /// <summary>Before the second and third pages show: they repaint with the current settings.</summary>
    internal static void PreferenceDlgPrepareSecondPage(CPreferenceDlg* dialog) => InvalidateRect(*(int*)((byte*)dialog + 1112 + 32), null, 1);
    internal static void PreferenceDlgPrepareThirdPage(CPreferenceDlg* dialog) => InvalidateRect(*(int*)((byte*)dialog + 1956 + 32), null, 1);

    /// <summary>Before the resizing page shows: its size boxes enabled for the checked choice.</summary>
    internal static void PreferenceDlgPrepareResizingPage(CPreferenceDlg* dialog)
    {
        var page = (CImgResizingSettingDlg*)((byte*)dialog + 2464);
        if (ButtonGetCheck((CButton*)((byte*)page + 264)) != 0) ImgResizingSettingDlgEnable1171Only(page);
        else if (ButtonGetCheck((CButton*)((byte*)page + 148)) != 0) ImgResizingSettingDlgEnable1172Only(page);
        else ImgResizingSettingDlgEnableBoth(page);
    }

    /// <summary>Replaces nReplace characters at nLeft of the string with strInsert.</summary>
    internal static void x_StrInsertReplace(ATL.CString* str, int nLeft, int nReplace, ATL.CString* strInsert)
    {
        string text = CStringText(str);
        CStringSet(str, text.Substring(0, nLeft) + CStringText(strInsert) + text.Substring(nLeft + nReplace));
    }

    /// <summary>Sets the data of element iPos (counted in document order from 1) to the number; false when there is none or it has child elements.</summary>
    internal static bool MarkupSetElementData(CMarkup* markup, int iPos, int nValue)
    {
        string doc = CStringText(&markup->strDoc);
        int element = 0, at = -1;
        for (int i = doc.IndexOf('<'); i >= 0 && iPos > 0; i = doc.IndexOf('<', i + 1))
            if (i + 1 < doc.Length && char.IsLetter(doc[i + 1]) && ++element == iPos) { at = i; break; }
        if (at < 0) return false;
        int close = doc.IndexOf('>', at);
        if (close < 0) return false;
        string name = doc.Substring(at + 1, close - at - 1).Split(' ', '/', '\t', '\r', '\n')[0];
        ATL.CString value = default;
        int left, replace;
        if (doc[close - 1] == '/')
        {
            CStringSet(&value, ">" + nValue + "</" + name + ">");
            left = close - 1; replace = 2;
        }
        else
        {
            left = close + 1;
            int depth = 1, i = left;
            for (; depth > 0 && (i = doc.IndexOf('<', i)) >= 0; i++)
            {
                if (doc[i + 1] == '/') depth--;
                else if (char.IsLetter(doc[i + 1])) return false;
            }
            if (i < 0) return false;
            replace = i - 1 - left;
            CStringSet(&value, nValue.ToString());
        }
        x_StrInsertReplace(&markup->strDoc, left, replace, &value);
        delete((void*)*(int*)&value);
        return true;
    }
}
