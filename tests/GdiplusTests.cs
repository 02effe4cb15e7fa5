/*
 * Checks the GDI+ wrapper layer. One test converts GDI point and type arrays into a GraphicsPath.
 * The other uses the Graphics, Brush and ImageAttributes wrappers to fill, transform and draw
 * through a colour matrix, and checks how each wrapper records its last status.
 */
using Xunit;

public unsafe class GdiplusTests
{
    [Fact]
    public void PointsAndTypesBecomeAPathOfLinesCurvesAndClosedFigures()
    {
        // Start is called before any path object is made.
        TestHelpers.Start();
        var path = (Gdiplus.GraphicsPath*)Module1.GdiplusBaseNew((uint)sizeof(Gdiplus.GraphicsPath));
        Module1.GraphicsPathConstruct(path, Gdiplus.FillMode.FillModeAlternate);
        var points = stackalloc tagPOINT[9];
        int[] xy = { 0, 0, 10, 0, 10, 10, 20, 20, 30, 20, 30, 30, 40, 40, 50, 40, 60, 50 };
        for (int i = 0; i < 9; i++) { points[i].x = xy[2 * i]; points[i].y = xy[2 * i + 1]; }
        // The nine GDI types are move, line, line with close, move, bezier plus two points, move
        // and line.
        byte* types = stackalloc byte[9] { 6, 2, 3, 6, 4, 0, 0, 6, 2 };
        Module1.GDIPathToGraphicsPath(path, points, types, 9);
        int count;
        Module1.GdipGetPointCount(path->nativeGraphicsPath, out count);
        var read = stackalloc Gdiplus.PointF[count];
        var kinds = stackalloc byte[count];
        Module1.GdipGetPathPoints(path->nativeGraphicsPath, read, count);
        Module1.GdipGetPathTypes(path->nativeGraphicsPath, kinds, count);
        Assert.Equal(Gdiplus.Status.Ok, path->lastResult);
        Assert.Equal(10, count);
        // The expected GDI+ types show how the nine points become ten. Point 2 becomes a closing
        // line (0x81). Points 4 to 6 become a bezier whose last point closes (0x83). The last
        // figure gains a tenth point, a line back to its start (50, 40).
        Assert.Equal(new byte[] { 0, 1, 0x81, 0, 3, 3, 0x83, 0, 1, 1 }, new System.Span<byte>(kinds, count).ToArray());
        Assert.Equal(30f, read[5].X); Assert.Equal(30f, read[5].Y);
        Assert.Equal(60f, read[8].X); Assert.Equal(50f, read[9].X); Assert.Equal(40f, read[9].Y);
        // Reset must leave the path with zero points.
        Module1.GraphicsPathReset(path);
        Module1.GdipGetPointCount(path->nativeGraphicsPath, out count);
        Assert.Equal(0, count);
        Module1.GraphicsPathDeletingDestruct(path, 1);
    }

    [Fact]
    public void TheWrappersFillTransformDrawThroughAColourMatrixAndReadPixelsBack()
    {
        // An 8 by 8 canvas receives the draws. A 2 by 2 source is filled red through its own
        // Graphics.
        var canvas = Module1.NewBitmap(8, 8);
        var source = Module1.NewBitmap(2, 2);
        Gdiplus.Graphics g = default, s = default;
        Gdiplus.GpGraphics* native;
        Module1.GdipGetImageGraphicsContext(canvas->nativeImage, &native); Module1.GraphicsSetNativeGraphics(&g, native);
        Module1.GdipGetImageGraphicsContext(source->nativeImage, &native); Module1.GraphicsSetNativeGraphics(&s, native);
        Gdiplus.Color red, blue;
        Module1.ColorConstruct(&red, 255, 0, 0); Module1.ColorConstruct(&blue, 0, 0, 255);
        Gdiplus.Brush brush = default;
        Gdiplus.GpBrush* nb;
        Module1.BrushSetStatus(&brush, Module1.GdipCreateSolidFill(Module1.ColorGetValue(&red), &nb));
        Module1.BrushSetNativeBrush(&brush, nb);
        Assert.Equal(Gdiplus.Status.Ok, Module1.GraphicsFillRectangle(&s, &brush, 0, 0, 2, 2));
        Module1.BrushSetNativeBrush(&brush, null);
        Module1.GdipCreateSolidFill(Module1.ColorGetValue(&blue), &nb); Module1.BrushSetNativeBrush(&brush, nb);
        Module1.GraphicsFillRectangle(&g, &brush, 0, 0, 8, 8);
        // Ok is 0, so the OR of the results is Ok only when every setter succeeds.
        Assert.Equal(Gdiplus.Status.Ok, Module1.GraphicsSetPageScale(&g, 1f) | Module1.GraphicsSetPageUnit(&g, Gdiplus.Unit.UnitPixel) | Module1.GraphicsSetTextRenderingHint(&g, 0) | Module1.GraphicsSetSmoothingMode(&g, 0)
            | Module1.GraphicsSetInterpolationMode(&g, 0) | Module1.GraphicsSetCompositingQuality(&g, 0) | Module1.GraphicsSetCompositingMode(&g, 0));
        Gdiplus.ImageAttributes attributes;
        Module1.ImageAttributesConstruct(&attributes);
        Assert.Equal(Gdiplus.Status.Ok, attributes.lastResult);
        Gdiplus.ColorMatrix m = default;
        // The 5 by 5 matrix is stored row by row, so indexes 0, 6, 12, 18 and 24 form the
        // diagonal. Index 18 = 3 * 5 + 3 scales alpha by 0.5.
        for (int i = 0; i < 5; i++) m.m[i * 6] = 1f;
        m.m[18] = 0.5f;
        Assert.Equal(Gdiplus.Status.Ok, Module1.ImageAttributesSetColorMatrix(&attributes, &m, 0, Gdiplus.ColorAdjustType.ColorAdjustTypeBitmap));
        // The (4, 4) translation puts the half-alpha red copy on pixels 4 to 5 of the blue canvas.
        // Pixel (5, 5) should then be near 0x7F red and 0x7F blue.
        Module1.GraphicsTranslateTransform(&g, 4, 4, Gdiplus.MatrixOrder.MatrixOrderPrepend);
        Module1.GraphicsSetStatus(&g, Module1.GdipDrawImageRectRectI(g.nativeGraphics, source->nativeImage, 0, 0, 2, 2, 0, 0, 2, 2, Gdiplus.Unit.UnitPixel, attributes.nativeImageAttr, null, null));
        // With the transform reset, the source lands unscaled at (0, 0). Pixel 0 is red, and pixel
        // 7, at (7, 0), keeps the blue fill. The rotation comes after all drawing, so it changes
        // no pixel.
        Module1.GraphicsResetTransform(&g);
        Assert.Equal(Gdiplus.Status.Ok, Module1.GraphicsDrawImage(&g, (Gdiplus.Image*)source, 0, 0));
        Module1.GraphicsRotateTransform(&g, 90, 0);
        Module1.ImageAttributesDestruct(&attributes);
        var pixels = TestHelpers.Pixels(canvas);
        Assert.Equal(0xFFFF0000u, pixels[0]);
        Assert.Equal(0xFF0000FFu, pixels[7]);
        uint blend = pixels[5 * 8 + 5];
        Assert.InRange((blend >> 16) & 0xFF, 0x7Eu, 0x81u); Assert.InRange(blend & 0xFF, 0x7Eu, 0x81u);
        // A negative scale returns InvalidParameter and stores it in lastResult. A later
        // successful call returns Ok but leaves that stored error in place.
        Assert.Equal(Gdiplus.Status.InvalidParameter, Module1.GraphicsSetPageScale(&g, -1f));
        Assert.Equal(Gdiplus.Status.InvalidParameter, g.lastResult);
        Assert.Equal(Gdiplus.Status.Ok, Module1.GraphicsSetPageScale(&g, 1f));
        Assert.Equal(Gdiplus.Status.InvalidParameter, g.lastResult);
        Assert.NotEqual(Gdiplus.Status.Ok, Module1.GraphicsTranslateTransform(&g, float.NaN, 0, (Gdiplus.MatrixOrder)7));
        // The status field is read at offset sizeof(void*), directly after the native graphics
        // pointer.
        Assert.Equal(Gdiplus.Status.InvalidParameter, *(Gdiplus.Status*)((byte*)&g + sizeof(void*)));
        Module1.GraphicsDestruct(&g); Module1.GraphicsDestruct(&s);
        Module1.GdipDeleteBrush(nb);
    }
}
