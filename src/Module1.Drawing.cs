/*
 * Wrappers over the flat GDI+ functions, a few MFC and Win32 helpers, and setup for a markup
 * object, all working on raw struct pointers at fixed field offsets. Most GDI+ wrappers follow one
 * pattern: call the Gdip function with the wrapper's native handle, and on a non-Ok status write
 * that status into the wrapper's lastResult and return it. The setters never clear lastResult, so
 * it keeps the latest failure across later successes. Construct functions fill a caller-provided
 * struct and return the same pointer, while Destruct functions release only the native handle.
 * GDIPathToGraphicsPath rebuilds a GraphicsPath from GDI point and type arrays through the AddLine
 * and AddBezier wrappers. The button handlers share one int state field and repaint only when that
 * state changes.
 */
using System.Runtime.InteropServices;


internal unsafe partial class Module1
{
    internal static void MarkupInitialize(CMarkup* markup)
    {
        markup->filePos /* @0x2c */ = null;

        // The constructed flag is set only after the init block completes. If that block throws,
        // the finally deletes the raw allocation so it does not leak. On normal completion the
        // finally does nothing and ownership passes to markup->map.
        SavedPosMapArray* newMaps = (SavedPosMapArray*)@new(4u);
        bool mapsConstructed = false;

        try
        {
            if (newMaps != null)
            {
                newMaps->pMaps /* @0x00 */ = null;
            }
            mapsConstructed = true;
        }
        finally
        {
            if (!mapsConstructed) delete(newMaps);
        }

        markup->map /* @0x30 */ = newMaps;

        // Same guarded-construction pattern as the map array: the three tree indices start at 0,
        // and the block is freed only if initialization throws.
        ElemPosTree* newTree = (ElemPosTree*)@new(12u);
        bool treeConstructed = false;

        try
        {
            if (newTree != null)
            {
                newTree->iPosParent /* @0x08 */ = 0;
                newTree->iElemChild /* @0x04 */ = 0;
                newTree->iElemParent /* @0x00 */ = 0;
            }
            treeConstructed = true;
        }
        finally
        {
            if (!treeConstructed) delete(newTree);
        }

        markup->aPos /* @0x34 */ = newTree;
        markup->posFree /* @0x28 */ = 0;
    }

    /// <summary>
    /// nNodeFlags is 1 only when iPos is non-zero. Node type and offset are reset on every call.
    /// </summary>
    internal static void MarkupSetPos(CMarkup* markup, int iPosParent, int iPos, int iPosChild)
    {
        markup->iPosParent /* @0x08 */ = iPosParent;
        markup->iPosChild /* @0x10 */ = iPosChild;
        markup->iPos /* @0x0c */ = iPos;
        markup->nNodeType /* @0x20 */ = 0;
        markup->nNodeOffset /* @0x24 */ = 0;

        markup->nNodeFlags /* @0x1c */ = iPos != 0 ? 1 : 0;
    }

    /// <summary>
    /// The markup pointer itself is cast to a CString, so the string being edited is the one stored
    /// at offset 0 of the CMarkup. nLeft and nReplace are passed through unchanged.
    /// </summary>
    internal static void MarkupInsertReplace(CMarkup* markup, int nLeft, int nReplace, ATL.CString* strInsert)
        => x_StrInsertReplace((ATL.CString*)markup, nLeft, nReplace, strInsert);

    /// <summary>
    /// True when CStringCompare returns 0; both CStringNotEquals overloads return the opposite of this test.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CStringEquals(ATL.CString* str1, char* psz2)
        => CStringCompare(str1, psz2) == 0;

    /// <summary>
    /// The second CString is turned into its character buffer through CSimpleStringGetString, so
    /// the comparison runs through the same CStringCompare path as the char* overload.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CStringNotEquals(ATL.CString* str1, ATL.CString* str2)
        => CStringCompare(str1, CSimpleStringGetString((ATL.CSimpleString*)str2)) != 0;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CStringNotEquals(ATL.CString* str1, char* psz2)
        => CStringCompare(str1, psz2) != 0;

    /// <summary>
    /// Always deletes the native path. Bit 0 of flags decides whether the wrapper's own memory is
    /// also returned through GdipFree. The same pointer is returned in both cases, so when bit 0 is
    /// set the caller gets back an address that has already been freed.
    /// </summary>
    internal static void* GraphicsPathDeletingDestruct(Gdiplus.GraphicsPath* path, uint flags)
    {
        GdipDeletePath(path->nativeGraphicsPath /* @0x00 */);
        if ((flags & 1u) != 0u)
        {
            GdipFree(path);
        }
        return path;
    }

    internal static int RectGetTop(Gdiplus.Rect* re) => re->Y /* @0x04 */;
    internal static int RectGetLeft(Gdiplus.Rect* re) => re->X /* @0x00 */;

    /// <summary>
    /// Copies X and Y from another point into the target and returns the target, acting as a copy
    /// constructor.
    /// </summary>
    internal static Gdiplus.Point* PointConstruct(Gdiplus.Point* target, Gdiplus.Point* point)
    {
        target->X /* @0x00 */ = point->X;
        target->Y /* @0x04 */ = point->Y;
        return target;
    }

    /// <summary>
    /// A null family or a null format becomes a null native handle in the flat call. The path,
    /// however, is dereferenced without a check, so it must be non-null.
    /// </summary>
    internal static Gdiplus.Status GraphicsPathAddString(Gdiplus.GraphicsPath* path, char* @string, int length, Gdiplus.FontFamily* family, int style, float emSize, Gdiplus.Rect* layoutRect, Gdiplus.StringFormat* format)
    {
        var status = GdipAddPathStringI(path->nativeGraphicsPath /* @0x00 */, @string, length, family == null ? null : family->nativeFontFamily /* @0x00 */, style, emSize, layoutRect, format == null ? null : format->nativeFormat /* @0x00 */);
        if (status != Gdiplus.Status.Ok)
        {
            path->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// The brush's native handle is read at offset 0x04, unlike pens and paths, which keep theirs
    /// at 0x00. Graphics, brush and path are all dereferenced without null checks.
    /// </summary>
    internal static Gdiplus.Status GraphicsFillPath(Gdiplus.Graphics* graphics, Gdiplus.Brush* brush, Gdiplus.GraphicsPath* path)
    {
        var status = GdipFillPath(graphics->nativeGraphics /* @0x00 */, brush->nativeData /* @0x04 */, path->nativeGraphicsPath /* @0x00 */);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Only records a failure: Ok leaves the brush's lastResult, at offset 0x08, untouched and
    /// simply returns Ok.
    /// </summary>
    internal static Gdiplus.Status BrushSetStatus(Gdiplus.Brush* brush, Gdiplus.Status status)
    {
        if (status != Gdiplus.Status.Ok)
        {
            brush->lastResult /* @0x08 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static void GdiplusBaseDelete(void* in_pVoid) => GdipFree(in_pVoid);

    /// <summary>
    /// Stores the native brush handle without releasing any previous one, so the caller manages the
    /// old handle.
    /// </summary>
    internal static void BrushSetNativeBrush(Gdiplus.Brush* brush, Gdiplus.GpBrush* nativeBrush) => brush->nativeData /* @0x04 */ = nativeBrush;

    internal static Gdiplus.Status GraphicsSetStatus(Gdiplus.Graphics* graphics, Gdiplus.Status status)
    {
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Pen and path are each mapped to a null native handle when null, which lets GDI+ report the
    /// error. The graphics pointer must be non-null.
    /// </summary>
    internal static Gdiplus.Status GraphicsDrawPath(Gdiplus.Graphics* graphics, Gdiplus.Pen* pen, Gdiplus.GraphicsPath* path)
    {
        Gdiplus.GpPath* nativePath = path == null ? null : path->nativeGraphicsPath /* @0x00 */;
        Gdiplus.GpPen* nativePen = pen == null ? null : pen->nativePen /* @0x00 */;
        var status = GdipDrawPath(graphics->nativeGraphics /* @0x00 */, nativePen, nativePath);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status PenSetStatus(Gdiplus.Pen* pen, Gdiplus.Status status)
    {
        if (status != Gdiplus.Status.Ok)
        {
            pen->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status PenSetLineJoin(Gdiplus.Pen* pen, Gdiplus.LineJoin lineJoin)
    {
        var status = GdipSetPenLineJoin(pen->nativePen /* @0x00 */, lineJoin);
        if (status != Gdiplus.Status.Ok)
        {
            pen->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static void PenDestruct(Gdiplus.Pen* pen) => GdipDeletePen(pen->nativePen /* @0x00 */);

    internal static uint ColorGetValue(Gdiplus.Color* color) => color->Value /* @0x00 */;

    /// <summary>
    /// The handle is cleared before creation so the field has a defined value before GdipCreatePen1
    /// writes to it. Unlike the setters, the create status is always stored, including Ok. The
    /// width is interpreted in world units.
    /// </summary>
    internal static Gdiplus.Pen* PenConstruct(Gdiplus.Pen* pen, Gdiplus.Color* color, float width)
    {
        pen->nativePen /* @0x00 */ = null;
        pen->lastResult /* @0x04 */ = GdipCreatePen1(color->Value /* @0x00 */, width, Gdiplus.Unit.UnitWorld, &pen->nativePen);
        return pen;
    }

    internal static Gdiplus.Rect* RectConstruct(Gdiplus.Rect* rect, int x, int y, int width, int height)
    {
        rect->X      /* @0x00 */ = x;
        rect->Y      /* @0x04 */ = y;
        rect->Width  /* @0x08 */ = width;
        rect->Height /* @0x0c */ = height;
        return rect;
    }

    internal static Gdiplus.Status GraphicsPathSetStatus(Gdiplus.GraphicsPath* path, Gdiplus.Status status)
    {
        if (status != Gdiplus.Status.Ok)
        {
            path->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static void GraphicsPathDestruct(Gdiplus.GraphicsPath* path) => GdipDeletePath(path->nativeGraphicsPath /* @0x00 */);

    /// <summary>
    /// Same pattern as PenConstruct for a path: the handle is nulled first and the create status is stored.
    /// </summary>
    internal static Gdiplus.GraphicsPath* GraphicsPathConstruct(Gdiplus.GraphicsPath* path, Gdiplus.FillMode fillMode)
    {
        path->nativeGraphicsPath /* @0x00 */ = null;
        path->lastResult /* @0x04 */ = GdipCreatePath(fillMode, &path->nativeGraphicsPath);
        return path;
    }

    internal static Gdiplus.Color* ColorConstruct(Gdiplus.Color* color)
    {
        // Default colour: alpha 0xFF with zero red, green and blue in the ARGB packing, which
        // gives opaque black.
        color->Value /* @0x00 */ = 0xFF000000u;
        return color;
    }

    /// <summary>
    /// Construction and destruction are no-ops: the struct needs no initialisation and owns nothing
    /// to release.
    /// </summary>
    internal static TextDesigner.GDIPath* GDIPathConstruct(TextDesigner.GDIPath* gdiPath) => gdiPath;
    internal static void GDIPathDestruct(TextDesigner.GDIPath* gdiPath) { }

    /// <summary>
    /// Replays a GDI point/type list into a GraphicsPath. previous tracks the last point drawn to,
    /// and figureStart tracks the first point of the open figure. The list is expected to begin
    /// with a move, because line and Bézier entries read previous, which starts as null. Example
    /// with types [6,2,2,3] and points A,B,C,D: the move sets start and previous to A; lines A-B
    /// and B-C follow; C-D is added, the figure is closed, previous goes back to A and start is
    /// cleared, so no closing line is added after the loop.
    /// </summary>
    internal static void GDIPathToGraphicsPath(Gdiplus.GraphicsPath* pPath
                    , tagPOINT* lppt
                    , byte* lpbTypes
                    , int cCount)
    {
        tagPOINT* current;
        tagPOINT* previous = null;
        tagPOINT* figureStart = null;
        int index = 0;
        if (0 < cCount)
        {
            current = lppt;
            // bezierEnd starts two points ahead of current and advances with it in lockstep, so it
            // always equals current + 2, the end point of a Bézier segment.
            tagPOINT* bezierEnd = lppt + 2;

            do
            {
                switch (lpbTypes[index])
                {
                    case 2: // PT_LINETO
                        GraphicsPathAddLine(pPath, previous->x, previous->y, current->x, current->y);
                        previous = current;
                        break;
                    case 3: // PT_LINETO | PT_CLOSEFIGURE
                        GraphicsPathAddLine(pPath, previous->x, previous->y, current->x, current->y);
                        previous = current;
                        // The figure is closed only if a move opened it. A close failure is
                        // recorded in lastResult but not returned, and the walk continues.
                        if (figureStart != null)
                        {
                            var status = GdipClosePathFigure(pPath->nativeGraphicsPath /* @0x00 */);
                            if (status != Gdiplus.Status.Ok)
                            {
                                pPath->lastResult /* @0x04 */ = status;
                            }
                            // After closing, drawing continues from the figure's first point, not
                            // from the last point drawn.
                            previous = figureStart;
                        }
                        figureStart = null;
                        break;
                    case 4: // PT_BEZIERTO
                        // A Bézier segment uses three points: current and current[1] as control
                        // points and bezierEnd as the end point. The extra +2 here, plus the
                        // loop's +1, advances index and both pointers by three entries in total.
                        GraphicsPathAddBezier(pPath, previous->x, previous->y, current->x, current->y, current[1].x, current[1].y, bezierEnd->x, bezierEnd->y);
                        index += 2;
                        bezierEnd += 2;
                        current += 2;
                        // current now points at the Bézier's end point, which becomes the start of
                        // the next segment.
                        previous = current;
                        break;
                    case 5: // PT_BEZIERTO | PT_CLOSEFIGURE
                        GraphicsPathAddBezier(pPath, previous->x, previous->y, current->x, current->y, current[1].x, current[1].y, bezierEnd->x, bezierEnd->y);
                        index += 2;
                        bezierEnd += 2;
                        current += 2;
                        previous = current;
                        if (figureStart != null)
                        {
                            var status = GdipClosePathFigure(pPath->nativeGraphicsPath /* @0x00 */);
                            if (status != Gdiplus.Status.Ok)
                            {
                                pPath->lastResult /* @0x04 */ = status;
                            }
                            previous = figureStart;
                        }
                        figureStart = null;
                        break;
                    case 6: // PT_MOVETO
                        // A new move closes any figure still open from earlier entries. index > 0
                        // skips this when the move is the very first entry.
                        if (figureStart != null && index > 0)
                        {
                            var status = GdipClosePathFigure(pPath->nativeGraphicsPath /* @0x00 */);
                            if (status != Gdiplus.Status.Ok)
                            {
                                pPath->lastResult /* @0x04 */ = status;
                            }
                        }
                        figureStart = current;
                        previous = current;
                        break;
                    // Any other type value is skipped; its point is consumed without drawing.
                    default:
                        break;
                }
                ++index;
                bezierEnd++;
                current++;
            }
            while (index < cCount);
            // If the last figure was never closed and more than one entry was read, a line is
            // drawn from the last point back to the figure start. No CloseFigure call is made, so
            // the figure is joined by an explicit line rather than marked closed.
            if (figureStart != null && index > 1)
            {
                GraphicsPathAddLine(pPath, previous->x, previous->y, figureStart->x, figureStart->y);
            }
        }
    }

    internal static TextDesigner.stBezier* BezierConstruct(TextDesigner.stBezier* bezier)
    {
        // Treats the struct as eight consecutive floats, that is, four points, and zeroes all of
        // them.
        float* coordinates = (float*)bezier;
        for (int i = 0; i < 8; i++)
        {
            coordinates[i] = 0f;
        }
        return bezier;
    }

    internal static TextDesigner.stStart* StartPointConstruct(TextDesigner.stStart* start)
    {
        // Treats the struct as two consecutive floats and zeroes both.
        float* coordinates = (float*)start;
        coordinates[1] = 0f;
        coordinates[0] = 0f;
        return start;
    }

    /// <summary>
    /// Float Bézier drawn with the pen's handle. Neither the graphics nor the pen is null-checked.
    /// </summary>
    internal static Gdiplus.Status GraphicsDrawBezier(Gdiplus.Graphics* graphics, Gdiplus.Pen* pen, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
    {
        var status = GdipDrawBezier(graphics->nativeGraphics /* @0x00 */, pen->nativePen /* @0x00 */, x1, y1, x2, y2, x3, y3, x4, y4);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Unpacks four PointF structs into the same flat call that the float overload uses.
    /// </summary>
    internal static Gdiplus.Status GraphicsDrawBezier(Gdiplus.Graphics* graphics, Gdiplus.Pen* pen, Gdiplus.PointF* pt1, Gdiplus.PointF* pt2, Gdiplus.PointF* pt3, Gdiplus.PointF* pt4)
    {
        var status = GdipDrawBezier(
                       graphics->nativeGraphics /* @0x00 */
             , pen->nativePen /* @0x00 */
             , pt1->X /* @0x00 */
             , pt1->Y /* @0x04 */
             , pt2->X /* @0x00 */
             , pt2->Y /* @0x04 */
             , pt3->X /* @0x00 */
             , pt3->Y /* @0x04 */
             , pt4->X /* @0x00 */
             , pt4->Y /* @0x04 */);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Float line drawn directly on the graphics. The failure handling is the same as for the
    /// Bézier overloads.
    /// </summary>
    internal static Gdiplus.Status GraphicsDrawLine(Gdiplus.Graphics* graphics, Gdiplus.Pen* pen, float x1, float y1, float x2, float y2)
    {
        var status = GdipDrawLine(graphics->nativeGraphics /* @0x00 */, pen->nativePen /* @0x00 */, x1, y1, x2, y2);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsDrawLine(Gdiplus.Graphics* graphics, Gdiplus.Pen* pen, Gdiplus.PointF* pt1, Gdiplus.PointF* pt2)
    {
        var status = GdipDrawLine(graphics->nativeGraphics /* @0x00 */, pen->nativePen /* @0x00 */, pt1->X /* @0x00 */, pt1->Y /* @0x04 */, pt2->X /* @0x00 */, pt2->Y /* @0x04 */);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Zeroes both coordinates of a PointF and returns it.
    /// </summary>
    internal static Gdiplus.PointF* PointFConstruct(Gdiplus.PointF* point)
    {
        point->Y /* @0x04 */ = 0f;
        point->X /* @0x00 */ = 0f;
        return point;
    }

    /// <summary>
    /// Frees the point and type arrays only when they are set. After PathDataConstruct both are null, so nothing
    /// is freed.
    /// </summary>
    internal static void PathDataDestruct(Gdiplus.PathData* pathData)
    {
        // Each array address is passed to DeleteArray as a uint, and the zero test skips arrays
        // that are not set.
        uint points = (uint)pathData->Points /* @0x04 */;
        if (points != 0u)
        {
            DeleteArray(points);
        }
        uint types = (uint)pathData->Types /* @0x08 */;
        if (types != 0u)
        {
            DeleteArray(types);
        }
    }

    /// <summary>
    /// The count is 0 and both arrays are null, which PathDataDestruct treats as nothing to free.
    /// </summary>
    internal static Gdiplus.PathData* PathDataConstruct(Gdiplus.PathData* pathData)
    {
        pathData->Count  /* @0x00 */ = 0;
        pathData->Points /* @0x04 */ = null;
        pathData->Types  /* @0x08 */ = null;
        return pathData;
    }

    /// <summary>
    /// Integer-coordinate variants that add to the path rather than draw; GDIPathToGraphicsPath
    /// relies on these to record per-path failures.
    /// </summary>
    internal static Gdiplus.Status GraphicsPathAddBezier(Gdiplus.GraphicsPath* path, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4)
    {
        var status = GdipAddPathBezierI(path->nativeGraphicsPath /* @0x00 */, x1, y1, x2, y2, x3, y3, x4, y4);
        if (status != Gdiplus.Status.Ok)
        {
            path->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsPathAddLine(Gdiplus.GraphicsPath* path, int x1, int y1, int x2, int y2)
    {
        var status = GdipAddPathLineI(path->nativeGraphicsPath /* @0x00 */, x1, y1, x2, y2);
        if (status != Gdiplus.Status.Ok)
        {
            path->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsPathCloseFigure(Gdiplus.GraphicsPath* path)
    {
        var status = GdipClosePathFigure(path->nativeGraphicsPath /* @0x00 */);
        if (status != Gdiplus.Status.Ok)
        {
            path->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Unlike the other graphics wrappers, this returns nothing: a failure is visible only through
    /// lastResult.
    /// </summary>
    internal static void GraphicsReleaseHDC(Gdiplus.Graphics* graphics, HDC__* hdc)
    {
        var status = GdipReleaseDC(graphics->nativeGraphics /* @0x00 */, hdc);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
        }
    }

    /// <summary>
    /// Allocates through GdipAlloc, which pairs with GdiplusBaseDelete and GdipFree rather than
    /// with the C runtime allocator.
    /// </summary>
    internal static void* GdiplusBaseNew(uint in_size) => GdipAlloc(in_size);

    /// <summary>
    /// Colour overloads pass a null brush, and brush overloads pass a default colour.
    /// Single-outline effects repeat clrOutline in both outline slots and use 0 as the second
    /// thickness.
    /// </summary>
    internal static void OutlineTextGlow(TextDesigner.OutlineText* outline, Gdiplus.Color clrText, Gdiplus.Color clrOutline, int nThickness) => OutlineTextSetEffect(outline, EffectGlow, null, clrText, clrOutline, clrOutline, nThickness, 0);
    internal static void OutlineTextGlow(TextDesigner.OutlineText* outline, Gdiplus.Brush* pbrushText, Gdiplus.Color clrOutline, int nThickness) => OutlineTextSetEffect(outline, EffectGlow, pbrushText, default, clrOutline, clrOutline, nThickness, 0);
    internal static void OutlineTextOutline(TextDesigner.OutlineText* outline, Gdiplus.Color clrText, Gdiplus.Color clrOutline, int nThickness) => OutlineTextSetEffect(outline, EffectOutline, null, clrText, clrOutline, clrOutline, nThickness, 0);
    internal static void OutlineTextOutline(TextDesigner.OutlineText* outline, Gdiplus.Brush* pbrushText, Gdiplus.Color clrOutline, int nThickness) => OutlineTextSetEffect(outline, EffectOutline, pbrushText, default, clrOutline, clrOutline, nThickness, 0);
    internal static void OutlineTextDoubleOutline(TextDesigner.OutlineText* outline, Gdiplus.Color clrText, Gdiplus.Color clrOutline1, Gdiplus.Color clrOutline2, int nThickness1, int nThickness2) => OutlineTextSetEffect(outline, EffectDoubleOutline, null, clrText, clrOutline1, clrOutline2, nThickness1, nThickness2);
    internal static void OutlineTextDoubleOutline(TextDesigner.OutlineText* outline, Gdiplus.Brush* pbrushText, Gdiplus.Color clrOutline1, Gdiplus.Color clrOutline2, int nThickness1, int nThickness2) => OutlineTextSetEffect(outline, EffectDoubleOutline, pbrushText, default, clrOutline1, clrOutline2, nThickness1, nThickness2);
    /// <summary>
    /// The shadow effects reuse the outline's current text brush and text colour, so only the
    /// effect, the shadow colour and the thickness change. The offset is copied in after
    /// OutlineTextSetEffect returns.
    /// </summary>
    internal static void OutlineTextShadow(TextDesigner.OutlineText* outline, Gdiplus.Color color, int nThickness, Gdiplus.Point* ptOffset)
    {
        OutlineTextSetEffect(outline, EffectShadow, outline->pbrushText, outline->clrText, color, color, nThickness, 0);
        outline->ptOffset = *ptOffset;
    }
    internal static void OutlineTextDiffusedShadow(TextDesigner.OutlineText* outline, Gdiplus.Color color, int nThickness, Gdiplus.Point* ptOffset)
    {
        OutlineTextSetEffect(outline, EffectDiffusedShadow, outline->pbrushText, outline->clrText, color, color, nThickness, 0);
        outline->ptOffset = *ptOffset;
    }

    /// <summary>
    /// Stores only the pointer; the bitmap itself is not copied.
    /// </summary>
    internal static void OutlineTextSetBitmap(TextDesigner.OutlineText* outline, Gdiplus.Bitmap* pBitmap) => outline->_Bitmap /* @0x1c */ = pBitmap;
    internal static void OutlineTextEnableAntiAlias(TextDesigner.OutlineText* outline, [MarshalAs(UnmanagedType.U1)] bool bEnable) => outline->bEnableAntiAlias /* @0x20 */ = bEnable;

    /// <summary>
    /// Blends each colour channel of source over dest by nAlpha, and the result always has alpha
    /// 0xFF. The early returns give back dest or source unchanged, including their own alpha bytes.
    /// </summary>
    internal static uint OutlineTextAlphaBlend(TextDesigner.OutlineText* outline, uint dest, uint source, byte nAlpha)
    {
        if (0 == nAlpha) return dest;
        if (255 == nAlpha) return source;
        // For a byte, ~nAlpha equals 255 - nAlpha, the weight given to dest.
        byte inverse = (byte)~nAlpha;
        // Each channel is a weighted sum shifted right by 8. Example: dest red 200, source red
        // 100, alpha 128 gives inverse 127, and (200*127 + 100*128) >> 8 = 38200 >> 8 = 149.
        uint red = (byte)(((byte)(dest >> 16) * inverse + (byte)(source >> 16) * nAlpha) >> 8);
        uint green = (byte)(((byte)(dest >> 8) * inverse + (byte)(source >> 8) * nAlpha) >> 8);
        uint blue = (byte)(((byte)dest * inverse + (byte)source * nAlpha) >> 8);
        return 0xFF000000u | red << 16 | green << 8 | blue;
    }

    /// <summary>
    /// A null image becomes a null native handle. The image's handle sits at offset 0x04 and its
    /// lastResult at 0x08, the same layout Bitmap uses below.
    /// </summary>
    internal static Gdiplus.Status GraphicsDrawImage(Gdiplus.Graphics* graphics, Gdiplus.Image* image, int x, int y, int width, int height)
    {
        var nativeImage = image == null ? null : image->nativeImage /* @0x04 */;
        var status = GdipDrawImageRectI(graphics->nativeGraphics /* @0x00 */, nativeImage, x, y, width, height);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Takes the BitmapData that BitmapLockBits filled, so the two calls must be paired on the same
    /// bitmap.
    /// </summary>
    internal static Gdiplus.Status BitmapUnlockBits(Gdiplus.Bitmap* bitmap, Gdiplus.BitmapData* lockedBitmapData)
    {
        var status = GdipBitmapUnlockBits(bitmap->nativeImage /* @0x04 */, lockedBitmapData);
        if (status != Gdiplus.Status.Ok)
        {
            bitmap->lastResult /* @0x08 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Colour channels come from the packed ARGB value: blue is the low byte, green the next byte,
    /// red bits 16 to 23, and alpha the top byte.
    /// </summary>
    internal static byte ColorGetBlue(Gdiplus.Color* color) => (byte)(color->Value /* @0x00 */);
    internal static byte ColorGetB(Gdiplus.Color* color) => (byte)(color->Value /* @0x00 */);
    internal static byte ColorGetGreen(Gdiplus.Color* color) => (byte)(color->Value /* @0x00 */ >> 8);
    internal static byte ColorGetG(Gdiplus.Color* color) => (byte)(color->Value /* @0x00 */ >> 8);

    internal static byte ColorGetRed(Gdiplus.Color* color) => (byte)(color->Value /* @0x00 */ >> 16);
    internal static byte ColorGetR(Gdiplus.Color* color) => (byte)(color->Value /* @0x00 */ >> 16);

    /// <summary>
    /// rect, flags and format pass straight through to GdipBitmapLockBits. On success the caller
    /// owns the lock until BitmapUnlockBits runs.
    /// </summary>
    internal static Gdiplus.Status BitmapLockBits(Gdiplus.Bitmap* bitmap, Gdiplus.Rect* rect, uint flags, int format, Gdiplus.BitmapData* lockedBitmapData)
    {
        var status = GdipBitmapLockBits(bitmap->nativeImage /* @0x04 */, rect, flags, format, lockedBitmapData);
        if (status != Gdiplus.Status.Ok)
        {
            bitmap->lastResult /* @0x08 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Page scale and page unit change how later drawing coordinates map to the device.
    /// </summary>
    internal static Gdiplus.Status GraphicsSetPageScale(Gdiplus.Graphics* graphics, float scale)
    {
        var status = GdipSetPageScale(graphics->nativeGraphics /* @0x00 */, scale);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsSetPageUnit(Gdiplus.Graphics* graphics, Gdiplus.Unit unit)
    {
        var status = GdipSetPageUnit(graphics->nativeGraphics /* @0x00 */, unit);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Rendering-quality setters are one-to-one pass-throughs with the standard failure recording.
    /// </summary>
    internal static Gdiplus.Status GraphicsSetTextRenderingHint(Gdiplus.Graphics* graphics, Gdiplus.TextRenderingHint newMode)
    {
        var status = GdipSetTextRenderingHint(graphics->nativeGraphics /* @0x00 */, newMode);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsSetSmoothingMode(Gdiplus.Graphics* graphics, Gdiplus.SmoothingMode smoothingMode)
    {
        var status = GdipSetSmoothingMode(graphics->nativeGraphics /* @0x00 */, smoothingMode);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsSetInterpolationMode(Gdiplus.Graphics* graphics, Gdiplus.InterpolationMode interpolationMode)
    {
        var status = GdipSetInterpolationMode(graphics->nativeGraphics /* @0x00 */, interpolationMode);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsSetCompositingQuality(Gdiplus.Graphics* graphics, Gdiplus.CompositingQuality compositingQuality)
    {
        var status = GdipSetCompositingQuality(graphics->nativeGraphics /* @0x00 */, compositingQuality);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status GraphicsSetCompositingMode(Gdiplus.Graphics* graphics, Gdiplus.CompositingMode compositingMode)
    {
        var status = GdipSetCompositingMode(graphics->nativeGraphics /* @0x00 */, compositingMode);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Integer rectangle fill using the brush handle at offset 0x04, as GraphicsFillPath does.
    /// </summary>
    internal static Gdiplus.Status GraphicsFillRectangle(Gdiplus.Graphics* graphics, Gdiplus.Brush* brush, int x, int y, int width, int height)
    {
        var status = GdipFillRectangleI(graphics->nativeGraphics /* @0x00 */, brush->nativeData /* @0x04 */, x, y, width, height);
        if (status != Gdiplus.Status.Ok)
        {
            graphics->lastResult /* @0x04 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Deletes only the native graphics object; the wrapper's memory stays with the caller.
    /// </summary>
    internal static void GraphicsDestruct(Gdiplus.Graphics* graphics) => GdipDeleteGraphics(graphics->nativeGraphics /* @0x00 */);
    internal static void GraphicsSetNativeGraphics(Gdiplus.Graphics* graphics, Gdiplus.GpGraphics* nativeGraphics) => graphics->nativeGraphics /* @0x00 */ = nativeGraphics;

    /// <summary>
    /// Records only failures in the image's lastResult, which sits at offset 0x08.
    /// </summary>
    internal static Gdiplus.Status ImageSetStatus(Gdiplus.Image* image, Gdiplus.Status status)
    {
        if (status != Gdiplus.Status.Ok)
        {
            image->lastResult /* @0x08 */ = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static void ImageSetNativeImage(Gdiplus.Image* image, Gdiplus.GpImage* nativeImage) => image->nativeImage /* @0x04 */ = nativeImage;

    internal static Gdiplus.Point* PointConstruct(Gdiplus.Point* point, int x, int y)
    {
        point->X /* @0x00 */ = x;
        point->Y /* @0x04 */ = y;
        return point;
    }

    internal static byte ColorGetAlpha(Gdiplus.Color* color) => (byte)(color->Value /* @0x00 */ >> 24);
    internal static byte ColorGetA(Gdiplus.Color* color) => (byte)(color->Value /* @0x00 */ >> 24);

    /// <summary>
    /// Packs the channels into ARGB by shifting each one in. Example: a=0x80, r=0x10, g=0x20,
    /// b=0x30 gives 0x80102030.
    /// </summary>
    internal static Gdiplus.Color* ColorConstruct(Gdiplus.Color* color, byte a, byte r, byte g, byte b)
    {
        color->Value /* @0x00 */ = (((uint)a << 8 | r) << 8 | g) << 8 | b;
        return color;
    }

    /// <summary>
    /// Same packing as ColorConstruct, returned as a value.
    /// </summary>
    internal static uint ColorMakeARGB(byte a, byte r, byte g, byte b) => (((uint)a << 8 | r) << 8 | g) << 8 | b;

    /// <summary>
    /// Forces alpha to 0xFF. ~255u is 0xFFFFFF00, so r=0x12 gives 0xFFFFFF12. The two 8-bit shifts
    /// push the upper bytes out of the 32-bit value: with g=0x34 and b=0x56 the steps are
    /// 0xFFFF1234 and then 0xFF123456.
    /// </summary>
    internal static Gdiplus.Color* ColorConstruct(Gdiplus.Color* color, byte r, byte g, byte b)
    {
        color->Value /* @0x00 */ = ((r | ~255u) << 8 | g) << 8 | b;
        return color;
    }

    internal static Gdiplus.Point* PointConstruct(Gdiplus.Point* point)
    {
        point->Y /* @0x04 */ = 0;
        point->X /* @0x00 */ = 0;
        return point;
    }

    /// <summary>
    /// The title CString lives 12 bytes into the dialog object, and the assignment copies into it.
    /// </summary>
    internal static void FolderDlgSetTitle(CFolderDlg* dialog, ATL.CString* Title) => CStringAssign((ATL.CString*)((byte*)dialog + 12), Title);

    internal static uint GetCurrentDirectory(uint nBufferLength, char* lpBuffer) => GetCurrentDirectoryW(nBufferLength, lpBuffer);

    /// <summary>
    /// The button argument is not used; the map is the same for every instance.
    /// </summary>
    internal static AFX_MSGMAP* BmpButtonGetMessageMap(CBmpButton* button)
    {
        return BmpButtonGetThisMessageMap();
    }

    /// <summary>
    /// Reloads all four state bitmaps only when every ID is non-zero; otherwise nothing changes.
    /// Any existing GDI handles are deleted first, so repeated calls do not keep the old bitmaps.
    /// The four CBitmap members sit 8 bytes apart, and the LoadBitmap results are not checked.
    /// </summary>
    internal static void BmpButtonLoadBitmaps(CBmpButton* button, uint iNormalID, uint iHotID, uint iFocusID, uint iDisableID)
    {
        if (iNormalID > 0 && iHotID > 0 &&
            iFocusID > 0 && iDisableID > 0)
        {
            CBitmap* bmpNormal  = (CBitmap*)((byte*)button + 0x74);
            CBitmap* bmpHot     = (CBitmap*)((byte*)button + 0x7c);
            CBitmap* bmpFocus   = (CBitmap*)((byte*)button + 0x84);
            CBitmap* bmpDisable = (CBitmap*)((byte*)button + 0x8c);

            if (GdiObjectGetSafeHandle((CGdiObject*)bmpNormal) != null) GdiObjectDeleteObject((CGdiObject*)bmpNormal);
            if (GdiObjectGetSafeHandle((CGdiObject*)bmpHot) != null) GdiObjectDeleteObject((CGdiObject*)bmpHot);
            if (GdiObjectGetSafeHandle((CGdiObject*)bmpFocus) != null) GdiObjectDeleteObject((CGdiObject*)bmpFocus);
            if (GdiObjectGetSafeHandle((CGdiObject*)bmpDisable) != null) GdiObjectDeleteObject((CGdiObject*)bmpDisable);

            CBitmapLoadBitmap(bmpNormal, iNormalID);
            CBitmapLoadBitmap(bmpHot, iHotID);
            CBitmapLoadBitmap(bmpFocus, iFocusID);
            CBitmapLoadBitmap(bmpDisable, iDisableID);
        }
    }

    /// <summary>
    /// Stores four ints starting at byte offset 168, in the order left, top, right, bottom.
    /// </summary>
    internal static void BmpButtonSetBorderWidths(CBmpButton* button, int nLeftWidth, int nTopWidth, int nRightWidth, int nBottomWidth)
    {
        int* widths = (int*)((byte*)button + 168);
        widths[0] = nLeftWidth;
        widths[1] = nTopWidth;
        widths[2] = nRightWidth;
        widths[3] = nBottomWidth;
    }

    /// <summary>
    /// The int at offset 148 holds the button's current state, which this handler sets to 2. The
    /// window is invalidated only on a change, so repeated messages do not cause repeated repaints.
    /// The handle is read from offset 32, and with a null rectangle and no erase the whole client
    /// area is repainted over the existing background.
    /// </summary>
    internal static void BmpButtonOnLButtonDown(CBmpButton* button, uint nFlags, CPoint point)
    {
        int* state = (int*)((byte*)button + 148);
        if (2 != *state)
        {
            *state = 2;
            InvalidateRect(*(int*)((byte*)button + 32), null, 0);
        }
        // The message is still passed on for default processing after the state update.
        WndDefault((CWnd*)button);
    }

    /// <summary>
    /// Same as BmpButtonOnLButtonDown, with state 1.
    /// </summary>
    internal static void BmpButtonOnMouseMove(CBmpButton* button, uint nFlags, CPoint point)
    {
        int* state = (int*)((byte*)button + 148);
        if (1 != *state)
        {
            *state = 1;
            InvalidateRect(*(int*)((byte*)button + 32), null, 0);
        }
        WndDefault((CWnd*)button);
    }

    /// <summary>
    /// Resets the state to 0 and repaints on change. Unlike the other two handlers it does not call
    /// WndDefault, and it returns 0.
    /// </summary>
    internal static int BmpButtonOnMouseLeave(CBmpButton* button, uint wParam, int lParam)
    {
        int* state = (int*)((byte*)button + 148);
        if (0 != *state)
        {
            *state = 0;
            InvalidateRect(*(int*)((byte*)button + 32), null, 0);
        }
        return 0;
    }

    /// <summary>
    /// Returns non-zero without drawing, which reports the background as already erased, so the
    /// window is not cleared before painting.
    /// </summary>
    internal static int BmpButtonOnEraseBkgnd(CBmpButton* button, CDC* pDC)
    {
        return 1;
    }

    /// <summary>
    /// Plain differences of the edges, so a rectangle that is not normalized gives a negative width
    /// or height.
    /// </summary>
    internal static int CRectWidth(CRect* rect) => rect->right - rect->left;
    internal static int CRectHeight(CRect* rect) => rect->bottom - rect->top;

    internal static int GetObject(void* h, int c, void* pv) => GetObjectW(h, c, pv);

    /// <summary>
    /// Both overloads read the GDI handle at offset 4 of the CGdiObject without a null check. The
    /// GetSafeHandle variant below returns null for a null object.
    /// </summary>
    internal static int GdiObjectGetObject(CGdiObject* gdiObject, int nCount, void* lpObject) => GetObjectW(*(void**)((byte*)gdiObject + 4), nCount, lpObject);
    internal static int GdiObjectGetObjectW(CGdiObject* gdiObject, int nCount, void* lpObject) => GetObjectW(*(void**)((byte*)gdiObject + 4), nCount, lpObject);

    internal static void* GdiObjectGetSafeHandle(CGdiObject* gdiObject)
    {
        return gdiObject == null ? null : *(void**)((byte*)gdiObject + 4);
    }
}
