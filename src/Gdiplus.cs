/*
 * Mirrors the GDI+ constants, handle types and class layouts that the program uses, and declares
 * the flat API it calls through P/Invoke. The empty Gp* structs are only pointer targets, so each
 * kind of native handle has its own type. The wrapper structs carry those handles, and callers
 * read the native pointer out of a wrapper before passing it to a flat function. Creation calls
 * write a new handle through a double pointer, and each one is paired with a Delete or Dispose
 * call. Every Gdip* call returns a Status, and GdiplusStartup has to succeed before the others are
 * used.
 */
using System.Runtime.InteropServices;

// The GDI+ types the code reaches, laid out as GDI+'s own classes are: the wrappers hold the native
// pointer by name, so they keep this machine's pointer size.
namespace Gdiplus
{
    /// <summary>
    /// Each value equals GDI+'s numeric code, so Ok being 0 makes a success test a compare against
    /// zero; codes past 8 still arrive as unnamed enum values.
    /// </summary>
    internal enum Status { Ok = 0, GenericError = 1, InvalidParameter = 2, OutOfMemory = 3, ObjectBusy = 4, InsufficientBuffer = 5, NotImplemented = 6, Win32Error = 7, WrongState = 8 }
    internal enum Unit { UnitWorld = 0, UnitDisplay = 1, UnitPixel = 2, UnitPoint = 3, UnitInch = 4, UnitDocument = 5, UnitMillimeter = 6 }
    internal enum FillMode { FillModeAlternate = 0, FillModeWinding = 1 }
    internal enum LineJoin { LineJoinMiter = 0, LineJoinBevel = 1, LineJoinRound = 2, LineJoinMiterClipped = 3 }
    /// <summary>
    /// Only 0 and 4 are named; any other hint cast to this type still passes to
    /// GdipSetTextRenderingHint unchanged.
    /// </summary>
    internal enum TextRenderingHint { TextRenderingHintSystemDefault = 0, TextRenderingHintAntiAlias = 4 }
    internal enum SmoothingMode { SmoothingModeDefault = 0, SmoothingModeHighSpeed = 1, SmoothingModeHighQuality = 2, SmoothingModeNone = 3, SmoothingModeAntiAlias = 4 }
    internal enum InterpolationMode { InterpolationModeDefault = 0, InterpolationModeHighQualityBicubic = 7 }
    internal enum CompositingQuality { CompositingQualityDefault = 0, CompositingQualityHighQuality = 2 }
    internal enum CompositingMode { CompositingModeSourceOver = 0, CompositingModeSourceCopy = 1 }
    /// <summary>
    /// With Prepend the new rotation or translation applies before the existing world transform,
    /// and with Append it applies after, so the same two calls in the two orders can place a
    /// drawing differently.
    /// </summary>
    internal enum MatrixOrder { MatrixOrderPrepend = 0, MatrixOrderAppend = 1 }
    internal enum ColorMatrixFlags { ColorMatrixFlagsDefault = 0 }
    internal enum ColorAdjustType { ColorAdjustTypeDefault = 0, ColorAdjustTypeBitmap = 1 }

    /// <summary>
    /// These structs are never dereferenced. They exist so that a GpPen* cannot be passed where a
    /// GpPath* is expected.
    /// </summary>
    internal struct GpPath { } internal struct GpPen { } internal struct GpBrush { } internal struct GpGraphics { }
    internal struct GpImage { } internal struct GpImageAttributes { } internal struct GpStringFormat { } internal struct GpFontFamily { }

    /// <summary>
    /// The field order is the layout: moving a field changes the offset at which the native pointer
    /// is read.
    /// </summary>
    internal unsafe struct Graphics { public GpGraphics* nativeGraphics; public Status lastResult; }
    internal unsafe struct GraphicsPath { public GpPath* nativeGraphicsPath; public Status lastResult; }
    internal unsafe struct Pen { public GpPen* nativePen; public Status lastResult; }
    /// <summary>
    /// Brush, Image and Bitmap begin with a vtable slot, so their native pointer sits one pointer
    /// size in: 4 bytes on 32-bit and 8 on 64-bit.
    /// </summary>
    internal unsafe struct Brush { public void* vtable; public GpBrush* nativeData; public Status lastResult; }
    internal unsafe struct Image { public void* vtable; public GpImage* nativeImage; public Status lastResult; }
    /// <summary>
    /// Same layout as Image and the same GpImage handle type, so a Bitmap can be handled as an
    /// Image when reading its native pointer.
    /// </summary>
    internal unsafe struct Bitmap { public void* vtable; public GpImage* nativeImage; public Status lastResult; }
    internal unsafe struct ImageAttributes { public GpImageAttributes* nativeImageAttr; public Status lastResult; }
    internal unsafe struct StringFormat { public GpStringFormat* nativeFormat; public Status lastResult; }
    internal unsafe struct FontFamily { public GpFontFamily* nativeFontFamily; public Status lastResult; }
    /// <summary>
    /// A packed ARGB value with alpha in the top byte, for example 0xFF000000 for opaque black;
    /// GdipCreatePen1 and GdipCreateSolidFill take the raw uint.
    /// </summary>
    internal struct Color { public uint Value; }
    internal struct Rect { public int X, Y, Width, Height; }
    internal struct Point { public int X, Y; }
    internal struct PointF { public float X, Y; }
    internal struct SizeF { public float Width, Height; }
    internal struct Size { public int Width, Height; }
    internal struct RectF { public float X, Y, Width, Height; }
    /// <summary>
    /// Points and Types are parallel arrays of Count entries each, sized from GdipGetPointCount
    /// before the points and types are fetched.
    /// </summary>
    internal unsafe struct PathData { public int Count; public PointF* Points; public byte* Types; }
    /// <summary>GDI+'s BitmapData; libgdiplus writes its own fields (palette, resolution, region) past Reserved.</summary>
    internal unsafe struct BitmapData { public int Width, Height, Stride, PixelFormat; public void* Scan0; public void* Reserved; fixed byte libgdiplusFields[96]; }
    /// <summary>
    /// A 5×5 matrix in 25 floats, row by row; the identity has 1 at indices 0, 6, 12, 18 and 24,
    /// and zeros elsewhere.
    /// </summary>
    internal unsafe struct ColorMatrix { public fixed float m[25]; }
    /// <summary>
    /// GdiplusVersion is 1 for GDI+ 1.0; the two trailing ints are Win32 BOOLs, where any nonzero
    /// value means true.
    /// </summary>
    internal unsafe struct GdiplusStartupInput { public int GdiplusVersion; public void* DebugEventCallback; public int SuppressBackgroundThread, SuppressExternalCodecs; }
}

// The GDI+ flat API, from libgdiplus (Mono maps gdiplus.dll to it).
internal unsafe partial class Module1
{
    /// <summary>
    /// Each extern below binds by its own method name to an export of this library, so a renamed
    /// method no longer resolves.
    /// </summary>
    const string GdiPlus = "gdiplus.dll";
    /// <summary>
    /// The token identifies the started session. With SuppressBackgroundThread left at 0, output
    /// may be null.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdiplusStartup(out System.IntPtr token, Gdiplus.GdiplusStartupInput* input, void* output);
    /// <summary>
    /// The I-suffixed calls take integer coordinates: a start point, two control points and an end
    /// point that form one cubic segment.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipAddPathBezierI(Gdiplus.GpPath* path, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipAddPathLineI(Gdiplus.GpPath* path, int x1, int y1, int x2, int y2);
    /// <summary>
    /// length counts UTF-16 chars from string, and style holds FontStyle bits; the glyph outlines
    /// are laid out inside layoutRect at emSize.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipAddPathStringI(Gdiplus.GpPath* path, char* @string, int length, Gdiplus.GpFontFamily* family, int style, float emSize, Gdiplus.Rect* layoutRect, Gdiplus.GpStringFormat* format);
    /// <summary>
    /// Memory from GdipAlloc goes back through GdipFree, not through the program's own delete.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern void* GdipAlloc(uint size);
    [DllImport(GdiPlus)] internal static extern void GdipFree(void* ptr);
    /// <summary>
    /// On success, Scan0 and Stride in lockedBitmapData describe the pixels. They stay valid until
    /// GdipBitmapUnlockBits is called with that same BitmapData, whose trailing fields the native
    /// side also uses.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipBitmapLockBits(Gdiplus.GpImage* bitmap, Gdiplus.Rect* rect, uint flags, int format, Gdiplus.BitmapData* lockedBitmapData);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipBitmapUnlockBits(Gdiplus.GpImage* bitmap, Gdiplus.BitmapData* lockedBitmapData);
    /// <summary>
    /// The clone is a new handle owned by the caller.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipCloneStringFormat(Gdiplus.GpStringFormat* format, Gdiplus.GpStringFormat** newFormat);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipClosePathFigure(Gdiplus.GpPath* path);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipCreateImageAttributes(Gdiplus.GpImageAttributes** imageattr);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDisposeImageAttributes(Gdiplus.GpImageAttributes* imageattr);
    /// <summary>
    /// A nonzero enableFlag turns the matrix on for the given adjust type; with default flags,
    /// grayMatrix may be null.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetImageAttributesColorMatrix(Gdiplus.GpImageAttributes* imageattr, Gdiplus.ColorAdjustType type, int enableFlag, Gdiplus.ColorMatrix* colorMatrix, Gdiplus.ColorMatrix* grayMatrix, Gdiplus.ColorMatrixFlags flags);
    /// <summary>
    /// FillModeAlternate fills by even-odd crossing and FillModeWinding by nonzero winding, which
    /// differ where figures overlap.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipCreatePath(Gdiplus.FillMode brushMode, Gdiplus.GpPath** path);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDeletePath(Gdiplus.GpPath* path);
    /// <summary>
    /// Empties the path but keeps the handle, so it can be refilled without a new GdipCreatePath.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipResetPath(Gdiplus.GpPath* path);
    /// <summary>
    /// Gives the count that the arrays for GdipGetPathPoints and GdipGetPathTypes must hold.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipGetPointCount(Gdiplus.GpPath* path, out int count);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipGetPathPoints(Gdiplus.GpPath* path, Gdiplus.PointF* points, int count);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipGetPathTypes(Gdiplus.GpPath* path, byte* types, int count);
    /// <summary>
    /// width is measured in unit; color is the same packed ARGB value used in Color.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipCreatePen1(uint color, float width, Gdiplus.Unit unit, Gdiplus.GpPen** pen);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDeletePen(Gdiplus.GpPen* pen);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetPenLineJoin(Gdiplus.GpPen* pen, Gdiplus.LineJoin lineJoin);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipCreateSolidFill(uint color, Gdiplus.GpBrush** brush);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDeleteBrush(Gdiplus.GpBrush* brush);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDeleteGraphics(Gdiplus.GpGraphics* graphics);
    /// <summary>
    /// The graphics returned draws onto the image and is freed with GdipDeleteGraphics.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipGetImageGraphicsContext(Gdiplus.GpImage* image, Gdiplus.GpGraphics** graphics);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipReleaseDC(Gdiplus.GpGraphics* graphics, HDC__* hdc);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDrawBezier(Gdiplus.GpGraphics* graphics, Gdiplus.GpPen* pen, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDrawLine(Gdiplus.GpGraphics* graphics, Gdiplus.GpPen* pen, float x1, float y1, float x2, float y2);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDrawPath(Gdiplus.GpGraphics* graphics, Gdiplus.GpPen* pen, Gdiplus.GpPath* path);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipFillPath(Gdiplus.GpGraphics* graphics, Gdiplus.GpBrush* brush, Gdiplus.GpPath* path);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipFillRectangleI(Gdiplus.GpGraphics* graphics, Gdiplus.GpBrush* brush, int x, int y, int width, int height);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDrawImageI(Gdiplus.GpGraphics* graphics, Gdiplus.GpImage* image, int x, int y);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDrawImageRectI(Gdiplus.GpGraphics* graphics, Gdiplus.GpImage* image, int x, int y, int width, int height);
    /// <summary>
    /// Draws the source rectangle, measured in srcUnit, scaled into the destination rectangle;
    /// imageAttributes, callback and callbackData may be null.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDrawImageRectRectI(Gdiplus.GpGraphics* graphics, Gdiplus.GpImage* image, int dstx, int dsty, int dstwidth, int dstheight, int srcx, int srcy, int srcwidth, int srcheight, Gdiplus.Unit srcUnit, Gdiplus.GpImageAttributes* imageAttributes, void* callback, void* callbackData);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipResetWorldTransform(Gdiplus.GpGraphics* graphics);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipRotateWorldTransform(Gdiplus.GpGraphics* graphics, float angle, Gdiplus.MatrixOrder order);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipTranslateWorldTransform(Gdiplus.GpGraphics* graphics, float dx, float dy, Gdiplus.MatrixOrder order);
    /// <summary>
    /// SourceCopy overwrites destination pixels including alpha, while SourceOver blends by the
    /// source alpha.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetCompositingMode(Gdiplus.GpGraphics* graphics, Gdiplus.CompositingMode compositingMode);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetCompositingQuality(Gdiplus.GpGraphics* graphics, Gdiplus.CompositingQuality compositingQuality);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetInterpolationMode(Gdiplus.GpGraphics* graphics, Gdiplus.InterpolationMode interpolationMode);
    /// <summary>
    /// The page scale multiplies coordinates given in the page unit; for example, UnitMillimeter
    /// with a scale of 2 makes one unit 2 mm.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetPageScale(Gdiplus.GpGraphics* graphics, float scale);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetPageUnit(Gdiplus.GpGraphics* graphics, Gdiplus.Unit unit);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetSmoothingMode(Gdiplus.GpGraphics* graphics, Gdiplus.SmoothingMode smoothingMode);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipSetTextRenderingHint(Gdiplus.GpGraphics* graphics, Gdiplus.TextRenderingHint mode);
    /// <summary>
    /// stride is the byte length of one row; for 32-bit pixels at width 100 it is at least 400.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipCreateBitmapFromScan0(int width, int height, int stride, int format, byte* scan0, Gdiplus.GpImage** bitmap);
    /// <summary>
    /// CharSet.Unicode marshals filename as UTF-16, which the wide-character GDI+ entry points
    /// expect.
    /// </summary>
    [DllImport(GdiPlus, CharSet = CharSet.Unicode)] internal static extern Gdiplus.Status GdipLoadImageFromFile(string filename, Gdiplus.GpImage** image);
    /// <summary>
    /// The encoder GUID selects the output format, and encoderParams may be null.
    /// </summary>
    [DllImport(GdiPlus, CharSet = CharSet.Unicode)] internal static extern Gdiplus.Status GdipSaveImageToFile(Gdiplus.GpImage* image, string filename, ref System.Guid clsidEncoder, void* encoderParams);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDisposeImage(Gdiplus.GpImage* image);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipGetImageWidth(Gdiplus.GpImage* image, out int width);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipGetImageHeight(Gdiplus.GpImage* image, out int height);
    /// <summary>
    /// A null fontCollection searches the installed system fonts for name.
    /// </summary>
    [DllImport(GdiPlus, CharSet = CharSet.Unicode)] internal static extern Gdiplus.Status GdipCreateFontFamilyFromName(string name, void* fontCollection, Gdiplus.GpFontFamily** fontFamily);
    /// <summary>
    /// The returned family is freed with GdipDeleteFontFamily like one created by name.
    /// </summary>
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipGetGenericFontFamilySansSerif(Gdiplus.GpFontFamily** fontFamily);
    [DllImport(GdiPlus)] internal static extern Gdiplus.Status GdipDeleteFontFamily(Gdiplus.GpFontFamily* fontFamily);
}
