using System.Runtime.InteropServices;

// The program's own classes, as blocks of the size their highest offset implies (32-bit layout).
[StructLayout(LayoutKind.Sequential, Size = 2164)] internal struct CAboutDlg { }
[StructLayout(LayoutKind.Sequential, Size = 268)] internal struct CAddNewLayerDlg { }
[StructLayout(LayoutKind.Sequential, Size = 268)] internal struct CAddNewTempDlg { }
[StructLayout(LayoutKind.Sequential, Size = 620)] internal struct CCustomMsgBoxDlg { }
[StructLayout(LayoutKind.Sequential, Size = 1380)] internal struct CEditTempImgDlg { }
[StructLayout(LayoutKind.Sequential, Size = 380)] internal struct CEditTemplateDlg { }
[StructLayout(LayoutKind.Sequential, Size = 512)] internal struct CEvaluationDlg { }
[StructLayout(LayoutKind.Sequential, Size = 844)] internal struct CGeneralConfDlg { }
[StructLayout(LayoutKind.Sequential, Size = 612)] internal struct CImgResizingSettingDlg { }
[StructLayout(LayoutKind.Sequential, Size = 924)] internal struct COutputPreviewDlg { }
[StructLayout(LayoutKind.Sequential, Size = 3076)] internal struct CPreferenceDlg { }
[StructLayout(LayoutKind.Sequential, Size = 272)] internal struct CQuickStartDlg { }
[StructLayout(LayoutKind.Sequential, Size = 844)] internal struct CRegisterDlg { }
[StructLayout(LayoutKind.Sequential, Size = 15192)] internal struct CZenlaRoWatermarkDlg { }
[StructLayout(LayoutKind.Sequential, Size = 176)] internal struct CZenlaRoWatermarkApp { }
/// <summary>The text page of the template editor: a dialog with the combo of text layers.</summary>
[StructLayout(LayoutKind.Sequential, Size = 264)] internal struct CEditTempTextDlg { }
[StructLayout(LayoutKind.Sequential, Size = 3036)] internal struct CCoolButtonBar { }
[StructLayout(LayoutKind.Sequential, Size = 184)] internal struct CBmpButton { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CFolderDlg { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CARRegistrySP { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct tagCONTROL { }
/// <summary>One button of the bar: its command ID and whether it starts enabled.</summary>
internal struct _COOLBUTTONBAR_DATA { public int nID, bEnabled; }

/// <summary>A pointer that the 32-bit code keeps in a 4-byte slot (the heap lies below 2 GB).</summary>
internal unsafe struct Ptr32<T> where T : unmanaged
{
    int value;
    public static implicit operator Ptr32<T>(T* p) => new Ptr32<T> { value = (int)p };
    public static implicit operator T*(Ptr32<T> p) => (T*)p.value;
}

internal struct SavedPosMapArray { public Ptr32<int> pMaps; }
internal struct ElemPosTree { public int iElemParent, iElemChild, iPosParent; }

/// <summary>The XML document: its text at 0, the current positions at 8 to 0x10, the node at 0x1c to 0x24.</summary>
internal struct CMarkup
{
    public ATL.CString strDoc;
    public int strResult, iPosParent, iPos, iPosChild, iPosFree, iPosDeleted, nNodeFlags, nNodeType, nNodeOffset, posFree;
    public Ptr32<byte> filePos;
    public Ptr32<SavedPosMapArray> map;
    public Ptr32<ElemPosTree> aPos;
}

namespace TextDesigner
{
    internal struct GDIPath { }

    /// <summary>The outlined-text renderer: the effect the setters chose, then the background bitmap and antialiasing.</summary>
    internal unsafe struct OutlineText
    {
        public int effect, thickness1, thickness2;
        public Gdiplus.Color clrText, clrOutline1, clrOutline2;
        public Gdiplus.Bitmap* _Bitmap;
        public bool bEnableAntiAlias;
        public Gdiplus.Brush* pbrushText;
        public Gdiplus.Point ptOffset;
    }

    internal struct stBezier { public float x1, y1, x2, y2, x3, y3, x4, y4; }
    internal struct stStart { public float x, y; }
}
