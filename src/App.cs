/*
 * Registers a class table for each of the program's windows, builds each class's message map on
 * first request and runs the program. Main starts GDI+, reads the settings, stores the application
 * object in the module state and runs the main dialog modally. That dialog's set-up adds the About
 * item and the icon, and builds a three-button bar. The bar's clicks come back as
 * WM_COOLBUTTONBAR_CLICK, which opens the template editor or the preferences, or starts processing
 * on a thread. The bar keeps a button count at +120 and 28-byte button records from +124. The
 * editor and preferences dialogs create their tab pages as children, then run their tab handler
 * once themselves.
 */
using System;

// The joins: the start, each class's table and message map, the main dialog's set-up, the button
// bar's own parts and the pages of the template editor and the preferences.
internal unsafe partial class Module1
{
    internal static bool g_bNT;
    /// <summary>
    /// Read by LoadSettings and used by DoWatermark, which clamps the location to 0..8, a cell of a
    /// 3 by 3 grid, and the transparency to a percentage from 0 to 100.
    /// </summary>
    internal static int g_nImageLocationVal, g_nImageTransparencyVal;
    /// <summary>
    /// Set each time the template editor opens; the engine's page-preparing helpers reach the pages
    /// only through these two pointers.
    /// </summary>
    internal static CEditTempTextDlg* g_CpTextEditTempDlg;
    internal static CEditTempImgDlg* g_CpImgEditTempDlg;

    /// <summary>
    /// The last two are the program's own messages: the bar's click notification, registered
    /// through CoolButtonBarSetNotifyWindow, and the startup message handled by
    /// WatermarkDlgOnStartupComplete.
    /// </summary>
    const uint WM_CREATE = 0x0001, WM_DESTROY = 0x0002, WM_SIZE = 0x0005, WM_PAINT = 0x000F, WM_ERASEBKGND = 0x0014,
        WM_SYSCOLORCHANGE = 0x0015, WM_CTLCOLOR = 0x0019, WM_DRAWITEM = 0x002B, WM_QUERYDRAGICON = 0x0037, WM_NOTIFY = 0x004E,
        WM_COMMAND = 0x0111, WM_SYSCOMMAND = 0x0112, WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202,
        WM_MOUSELEAVE = 0x02A3, WM_STARTUP_COMPLETE = 5037, WM_COOLBUTTONBAR_CLICK = 0x0464;
    /// <summary>
    /// Win32 notification codes are negative numbers, so they are kept as unchecked uint casts that
    /// match the unsigned code the map compares against.
    /// </summary>
    const uint NM_CLICK = unchecked((uint)-2), NM_DBLCLK = unchecked((uint)-3), NM_RELEASEDCAPTURE = unchecked((uint)-16),
        TCN_SELCHANGE = unchecked((uint)-551), BN_CLICKED = 0, CBN_SELCHANGE = 1;
    /// <summary>
    /// PageStyle is the child-window bit, used for the classes whose dialogs are created inside
    /// another dialog as tab pages.
    /// </summary>
    const int DialogStyle = unchecked((int)0x90C80000), PageStyle = 0x40000000;
    /// <summary>
    /// The About ID keeps its low four bits clear, because WatermarkDlgOnSysCommand masks them off
    /// before comparing.
    /// </summary>
    const uint IDM_ABOUTBOX = 0x0010, IDR_MAINFRAME = 128;
    /// <summary>
    /// The IDs given to the three bar buttons; WatermarkDlgOnButtonBarClick switches on the same
    /// values.
    /// </summary>
    const int ButtonOpenEditor = 11, ButtonOpenPreferences = 12, ButtonProcess = 13;

    /// <summary>The class tables, one for each class of the program, made on first use.</summary>
    internal static class Classes
    {
        /// <summary>
        /// A shorthand for dialog classes. Null init or ptm means the class registers no
        /// OnInitDialog or PreTranslateMessage of its own.
        /// </summary>
        static int Dialog(int size, void* map, void* ddx, void* init = null, void* ptm = null, int style = DialogStyle)
            => AfxRegisterClass(new AfxClass { Size = size, Style = style, GetMessageMap = map, DoDataExchange = ddx, OnInitDialog = init, PreTranslateMessage = ptm });

        /// <summary>
        /// Static readonly fields run their initializers in textual order before the first access
        /// to Classes, so every class is registered in one pass the first time any ID is read.
        /// </summary>
        internal static readonly int App = AfxRegisterClass(new AfxClass { Size = sizeof(CZenlaRoWatermarkApp), GetMessageMap = (delegate*<CZenlaRoWatermarkApp*, AFX_MSGMAP*>)&WatermarkAppGetMessageMap });
        internal static readonly int BmpButton = AfxRegisterClass(new AfxClass { Size = sizeof(CBmpButton), GetMessageMap = (delegate*<CBmpButton*, AFX_MSGMAP*>)&BmpButtonGetMessageMap });
        /// <summary>
        /// The bar alone also registers PreSubclassWindow and a Describe callback, which renders
        /// the button records as text.
        /// </summary>
        internal static readonly int CoolButtonBar = AfxRegisterClass(new AfxClass
        {
            Size = sizeof(CCoolButtonBar), GetMessageMap = (delegate*<CCoolButtonBar*, AFX_MSGMAP*>)&CoolButtonBarGetMessageMap,
            PreSubclassWindow = (delegate*<CCoolButtonBar*, void>)&CoolButtonBarPreSubclassWindow, Describe = bar => CoolButtonBarDescribe((CCoolButtonBar*)bar)
        });
        internal static readonly int WatermarkDlg = Dialog(sizeof(CZenlaRoWatermarkDlg), (delegate*<CZenlaRoWatermarkDlg*, AFX_MSGMAP*>)&WatermarkDlgGetMessageMap,
            (delegate*<CZenlaRoWatermarkDlg*, CDataExchange*, void>)&WatermarkDlgDoDataExchange, (delegate*<CZenlaRoWatermarkDlg*, int>)&WatermarkDlgOnInitDialog);
        internal static readonly int AboutDlg = AfxRegisterClass(new AfxClass
        {
            Size = sizeof(CAboutDlg), Style = DialogStyle, GetMessageMap = (delegate*<CAboutDlg*, AFX_MSGMAP*>)&AboutDlgGetMessageMap, DoDataExchange = (delegate*<CAboutDlg*, CDataExchange*, void>)&AboutDlgDoDataExchange,
            PreTranslateMessage = (delegate*<CAboutDlg*, tagMSG*, int>)&AboutDlgPreTranslateMessage, PreSubclassWindow = (delegate*<CAboutDlg*, void>)&AboutDlgPreSubclassWindow
        });
        internal static readonly int AddNewLayerDlg = Dialog(sizeof(CAddNewLayerDlg), (delegate*<CAddNewLayerDlg*, AFX_MSGMAP*>)&AddNewLayerDlgGetMessageMap,
            (delegate*<CAddNewLayerDlg*, CDataExchange*, void>)&AddNewLayerDlgDoDataExchange, (delegate*<CAddNewLayerDlg*, int>)&AddNewLayerDlgOnInitDialog);
        internal static readonly int AddNewTempDlg = Dialog(sizeof(CAddNewTempDlg), (delegate*<CAddNewTempDlg*, AFX_MSGMAP*>)&AddNewTempDlgGetMessageMap,
            (delegate*<CAddNewTempDlg*, CDataExchange*, void>)&AddNewTempDlgDoDataExchange, (delegate*<CAddNewTempDlg*, int>)&AddNewTempDlgOnInitDialog);
        internal static readonly int CustomMsgBoxDlg = Dialog(sizeof(CCustomMsgBoxDlg), (delegate*<CCustomMsgBoxDlg*, AFX_MSGMAP*>)&CustomMsgBoxDlgGetMessageMap, (delegate*<CCustomMsgBoxDlg*, CDataExchange*, void>)&CustomMsgBoxDlgDoDataExchange);
        internal static readonly int EvaluationDlg = Dialog(sizeof(CEvaluationDlg), (delegate*<CEvaluationDlg*, AFX_MSGMAP*>)&EvaluationDlgGetMessageMap, (delegate*<CEvaluationDlg*, CDataExchange*, void>)&EvaluationDlgDoDataExchange);
        internal static readonly int RegisterDlg = Dialog(sizeof(CRegisterDlg), (delegate*<CRegisterDlg*, AFX_MSGMAP*>)&RegisterDlgGetMessageMap,
            (delegate*<CRegisterDlg*, CDataExchange*, void>)&RegisterDlgDoDataExchange, null, (delegate*<CRegisterDlg*, tagMSG*, int>)&RegisterDlgPreTranslateMessage);
        internal static readonly int QuickStartDlg = Dialog(sizeof(CQuickStartDlg), (delegate*<CQuickStartDlg*, AFX_MSGMAP*>)&QuickStartDlgGetMessageMap, (delegate*<CQuickStartDlg*, CDataExchange*, void>)&QuickStartDlgDoDataExchange);
        internal static readonly int OutputPreviewDlg = Dialog(sizeof(COutputPreviewDlg), (delegate*<COutputPreviewDlg*, AFX_MSGMAP*>)&OutputPreviewDlgGetMessageMap, (delegate*<COutputPreviewDlg*, CDataExchange*, void>)&OutputPreviewDlgDoDataExchange);
        internal static readonly int EditTemplateDlg = Dialog(sizeof(CEditTemplateDlg), (delegate*<CEditTemplateDlg*, AFX_MSGMAP*>)&EditTemplateDlgGetMessageMap,
            (delegate*<CEditTemplateDlg*, CDataExchange*, void>)&EditTemplateDlgDoDataExchange, (delegate*<CEditTemplateDlg*, int>)&EditTemplateDlgOnInitDialog);
        /// <summary>
        /// The text page registers no handlers of its own: it takes the plain dialog map and has
        /// only data exchange.
        /// </summary>
        internal static readonly int EditTempTextDlg = Dialog(sizeof(CEditTempTextDlg), (delegate*<void*, AFX_MSGMAP*>)&AfxDialogMessageMap,
            (delegate*<CEditTempTextDlg*, CDataExchange*, void>)&EditTempTextDlgDoDataExchange, null, null, PageStyle);
        internal static readonly int EditTempImgDlg = Dialog(sizeof(CEditTempImgDlg), (delegate*<CEditTempImgDlg*, AFX_MSGMAP*>)&EditTempImgDlgGetMessageMap,
            (delegate*<CEditTempImgDlg*, CDataExchange*, void>)&EditTempImgDlgDoDataExchange, null, (delegate*<CEditTempImgDlg*, tagMSG*, int>)&EditTempImgDlgPreTranslateMessage, PageStyle);
        internal static readonly int PreferenceDlg = Dialog(sizeof(CPreferenceDlg), (delegate*<CPreferenceDlg*, AFX_MSGMAP*>)&PreferenceDlgGetMessageMap,
            (delegate*<CPreferenceDlg*, CDataExchange*, void>)&PreferenceDlgDoDataExchange, (delegate*<CPreferenceDlg*, int>)&PreferenceDlgOnInitDialog,
            (delegate*<CPreferenceDlg*, tagMSG*, int>)&PreferenceDlgPreTranslateMessage);
        internal static readonly int GeneralConfDlg = Dialog(sizeof(CGeneralConfDlg), (delegate*<CGeneralConfDlg*, AFX_MSGMAP*>)&GeneralConfDlgGetMessageMap,
            (delegate*<CGeneralConfDlg*, CDataExchange*, void>)&GeneralConfDlgDoDataExchange, null, (delegate*<CGeneralConfDlg*, tagMSG*, int>)&GeneralConfDlgPreTranslateMessage, PageStyle);
        internal static readonly int ImgResizingSettingDlg = Dialog(sizeof(CImgResizingSettingDlg), (delegate*<CImgResizingSettingDlg*, AFX_MSGMAP*>)&ImgResizingSettingDlgGetMessageMap,
            (delegate*<CImgResizingSettingDlg*, CDataExchange*, void>)&ImgResizingSettingDlgDoDataExchange, null, null, PageStyle);
        /// <summary>
        /// The plain page class used for the second and third preference pages. Its size of 844
        /// matches the embedded slots: 1112 + 844 = 1956.
        /// </summary>
        internal static readonly int PreferencePage = Dialog(844, (delegate*<void*, AFX_MSGMAP*>)&AfxDialogMessageMap, null, null, null, PageStyle);
    }

    /// <summary>
    /// Caches, one per class. Each GetThisMessageMap builds its map on the first call and returns
    /// the same pointer after that.
    /// </summary>
    static AFX_MSGMAP* s_bmpButtonMap, s_coolButtonBarMap, s_aboutDlgMap, s_addNewLayerDlgMap, s_addNewTempDlgMap, s_customMsgBoxDlgMap,
        s_editTempImgDlgMap, s_editTemplateDlgMap, s_evaluationDlgMap, s_generalConfDlgMap, s_imgResizingSettingDlgMap, s_outputPreviewDlgMap,
        s_preferenceDlgMap, s_quickStartDlgMap, s_registerDlgMap, s_watermarkAppMap, s_watermarkDlgMap;

    /// <summary>
    /// Each AfxEntry gives the message, the notification code, the control ID, the handler's
    /// signature and the handler. The two control classes pass a null base, while every dialog map
    /// chains AfxDialogMessageMap.
    /// </summary>
    internal static AFX_MSGMAP* BmpButtonGetThisMessageMap() => s_bmpButtonMap != null ? s_bmpButtonMap : s_bmpButtonMap = AfxMessageMap(null,
        AfxEntry(WM_LBUTTONDOWN, 0, 0, AfxSig.vwp, (delegate*<CBmpButton*, uint, CPoint, void>)&BmpButtonOnLButtonDown),
        AfxEntry(WM_MOUSEMOVE, 0, 0, AfxSig.vwp, (delegate*<CBmpButton*, uint, CPoint, void>)&BmpButtonOnMouseMove),
        AfxEntry(WM_MOUSELEAVE, 0, 0, AfxSig.lwl, (delegate*<CBmpButton*, uint, int, int>)&BmpButtonOnMouseLeave),
        AfxEntry(WM_ERASEBKGND, 0, 0, AfxSig.bD, (delegate*<CBmpButton*, CDC*, int>)&BmpButtonOnEraseBkgnd));

    internal static AFX_MSGMAP* CoolButtonBarGetThisMessageMap() => s_coolButtonBarMap != null ? s_coolButtonBarMap : s_coolButtonBarMap = AfxMessageMap(null,
        AfxEntry(WM_ERASEBKGND, 0, 0, AfxSig.bD, (delegate*<CCoolButtonBar*, CDC*, int>)&CoolButtonBarOnEraseBkgnd),
        AfxEntry(WM_SYSCOLORCHANGE, 0, 0, AfxSig.lwl, (delegate*<CCoolButtonBar*, uint, int, int>)&CoolButtonBarOnSysColorChange),
        AfxEntry(WM_LBUTTONUP, 0, 0, AfxSig.vwp, (delegate*<CCoolButtonBar*, uint, CPoint, void>)&CoolButtonBarOnLButtonUp));

    internal static AFX_MSGMAP* AboutDlgGetThisMessageMap() => s_aboutDlgMap != null ? s_aboutDlgMap : s_aboutDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_CREATE, 0, 0, AfxSig.iCREATE, (delegate*<CAboutDlg*, tagCREATESTRUCTW*, int>)&AboutDlgOnCreate),
        AfxEntry(WM_CTLCOLOR, 0, 0, AfxSig.hDWw, (delegate*<CAboutDlg*, CDC*, CWnd*, uint, HBRUSH__*>)&AboutDlgOnCtlColor));

    internal static AFX_MSGMAP* AddNewLayerDlgGetThisMessageMap() => s_addNewLayerDlgMap != null ? s_addNewLayerDlgMap : s_addNewLayerDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_CTLCOLOR, 0, 0, AfxSig.hDWw, (delegate*<CAddNewLayerDlg*, CDC*, CWnd*, uint, HBRUSH__*>)&AddNewLayerDlgOnCtlColor),
        AfxEntry(WM_DRAWITEM, 0, 0, AfxSig.vOWNER, (delegate*<CAddNewLayerDlg*, int, tagDRAWITEMSTRUCT*, void>)&AddNewLayerDlgOnDrawItem));

    internal static AFX_MSGMAP* AddNewTempDlgGetThisMessageMap() => s_addNewTempDlgMap != null ? s_addNewTempDlgMap : s_addNewTempDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_CTLCOLOR, 0, 0, AfxSig.hDWw, (delegate*<CAddNewTempDlg*, CDC*, CWnd*, uint, HBRUSH__*>)&AddNewTempDlgOnCtlColor),
        AfxEntry(WM_DRAWITEM, 0, 0, AfxSig.vOWNER, (delegate*<CAddNewTempDlg*, int, tagDRAWITEMSTRUCT*, void>)&AddNewTempDlgOnDrawItem));

    internal static AFX_MSGMAP* CustomMsgBoxDlgGetThisMessageMap() => s_customMsgBoxDlgMap != null ? s_customMsgBoxDlgMap : s_customMsgBoxDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_CTLCOLOR, 0, 0, AfxSig.hDWw, (delegate*<CCustomMsgBoxDlg*, CDC*, CWnd*, uint, HBRUSH__*>)&CustomMsgBoxDlgOnCtlColor),
        AfxEntry(WM_DRAWITEM, 0, 0, AfxSig.vOWNER, (delegate*<CCustomMsgBoxDlg*, int, tagDRAWITEMSTRUCT*, void>)&CustomMsgBoxDlgOnDrawItem),
        AfxEntry(WM_DESTROY, 0, 0, AfxSig.v, (delegate*<CCustomMsgBoxDlg*, void>)&CustomMsgBoxDlgOnDestroy));

    /// <summary>
    /// Command entries with code 0 route IDs 32774 to 32776 whatever their notification. 1086 and
    /// 1088 fire on combo selection changes, and 1094 fires when the slider releases the mouse
    /// capture.
    /// </summary>
    internal static AFX_MSGMAP* EditTempImgDlgGetThisMessageMap() => s_editTempImgDlgMap != null ? s_editTempImgDlgMap : s_editTempImgDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_COMMAND, 0, 32774, AfxSig.v, (delegate*<CEditTempImgDlg*, void>)&EditTempImgDlgOnCommand32774),
        AfxEntry(WM_COMMAND, 0, 32775, AfxSig.v, (delegate*<CEditTempImgDlg*, void>)&EditTempImgDlgOnCommand32775),
        AfxEntry(WM_COMMAND, 0, 32776, AfxSig.v, (delegate*<CEditTempImgDlg*, void>)&EditTempImgDlgOnCommand32776),
        AfxEntry(WM_COMMAND, CBN_SELCHANGE, 1086, AfxSig.v, (delegate*<CEditTempImgDlg*, void>)&EditTempImgDlgOnTextLayerChange),
        AfxEntry(WM_COMMAND, CBN_SELCHANGE, 1088, AfxSig.v, (delegate*<CEditTempImgDlg*, void>)&EditTempImgDlgOnLocationChange),
        AfxEntry(WM_NOTIFY, NM_RELEASEDCAPTURE, 1094, AfxSig.vNMHDRpl, (delegate*<CEditTempImgDlg*, tagNMHDR*, int*, void>)&EditTempImgDlgOnTransparencyChange));

    internal static AFX_MSGMAP* EditTemplateDlgGetThisMessageMap() => s_editTemplateDlgMap != null ? s_editTemplateDlgMap : s_editTemplateDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_CTLCOLOR, 0, 0, AfxSig.hDWw, (delegate*<CEditTemplateDlg*, CDC*, CWnd*, uint, HBRUSH__*>)&EditTemplateDlgOnCtlColor),
        AfxEntry(WM_NOTIFY, TCN_SELCHANGE, 1027, AfxSig.vNMHDRpl, (delegate*<CEditTemplateDlg*, tagNMHDR*, int*, void>)&EditTemplateDlgOnTabSelChange));

    internal static AFX_MSGMAP* EvaluationDlgGetThisMessageMap() => s_evaluationDlgMap != null ? s_evaluationDlgMap : s_evaluationDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_DESTROY, 0, 0, AfxSig.v, (delegate*<CEvaluationDlg*, void>)&EvaluationDlgOnDestroy),
        AfxEntry(WM_CTLCOLOR, 0, 0, AfxSig.hDWw, (delegate*<CEvaluationDlg*, CDC*, CWnd*, uint, HBRUSH__*>)&EvaluationDlgOnCtlColor),
        AfxEntry(WM_DRAWITEM, 0, 0, AfxSig.vOWNER, (delegate*<CEvaluationDlg*, int, tagDRAWITEMSTRUCT*, void>)&EvaluationDlgOnDrawItem),
        AfxEntry(WM_COMMAND, BN_CLICKED, 1133, AfxSig.v, (delegate*<CEvaluationDlg*, void>)&EvaluationDlgOnButton1133));

    /// <summary>
    /// The check boxes 1018 and 1020 disable and enable control 1021, and 1022 and 1026 do the same
    /// for 1025. PreferenceDlgPrepareGeneralPage applies the same rules from the current check
    /// states.
    /// </summary>
    internal static AFX_MSGMAP* GeneralConfDlgGetThisMessageMap() => s_generalConfDlgMap != null ? s_generalConfDlgMap : s_generalConfDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_COMMAND, BN_CLICKED, 1018, AfxSig.v, (delegate*<CGeneralConfDlg*, void>)&GeneralConfDlgDisable1021),
        AfxEntry(WM_COMMAND, BN_CLICKED, 1020, AfxSig.v, (delegate*<CGeneralConfDlg*, void>)&GeneralConfDlgEnable1021),
        AfxEntry(WM_COMMAND, BN_CLICKED, 1022, AfxSig.v, (delegate*<CGeneralConfDlg*, void>)&GeneralConfDlgDisable1025),
        AfxEntry(WM_COMMAND, BN_CLICKED, 1026, AfxSig.v, (delegate*<CGeneralConfDlg*, void>)&GeneralConfDlgEnable1025),
        AfxEntry(WM_PAINT, 0, 0, AfxSig.v, (delegate*<CGeneralConfDlg*, void>)&GeneralConfDlgOnPaint));

    /// <summary>
    /// Each of the three buttons leaves a different set of size boxes enabled, the same choice
    /// PreferenceDlgPrepareResizingPage makes from the check states.
    /// </summary>
    internal static AFX_MSGMAP* ImgResizingSettingDlgGetThisMessageMap() => s_imgResizingSettingDlgMap != null ? s_imgResizingSettingDlgMap : s_imgResizingSettingDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_COMMAND, BN_CLICKED, 1168, AfxSig.v, (delegate*<CImgResizingSettingDlg*, void>)&ImgResizingSettingDlgEnable1171Only),
        AfxEntry(WM_COMMAND, BN_CLICKED, 1169, AfxSig.v, (delegate*<CImgResizingSettingDlg*, void>)&ImgResizingSettingDlgEnable1172Only),
        AfxEntry(WM_COMMAND, BN_CLICKED, 1170, AfxSig.v, (delegate*<CImgResizingSettingDlg*, void>)&ImgResizingSettingDlgEnableBoth),
        AfxEntry(WM_PAINT, 0, 0, AfxSig.v, (delegate*<CImgResizingSettingDlg*, void>)&ImgResizingSettingDlgOnPaint));

    internal static AFX_MSGMAP* OutputPreviewDlgGetThisMessageMap() => s_outputPreviewDlgMap != null ? s_outputPreviewDlgMap : s_outputPreviewDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_DRAWITEM, 0, 0, AfxSig.vOWNER, (delegate*<COutputPreviewDlg*, int, tagDRAWITEMSTRUCT*, void>)&OutputPreviewDlgOnDrawItem),
        AfxEntry(WM_SIZE, 0, 0, AfxSig.vwii, (delegate*<COutputPreviewDlg*, uint, int, int, void>)&OutputPreviewDlgOnSize),
        AfxEntry(WM_LBUTTONUP, 0, 0, AfxSig.vwp, (delegate*<COutputPreviewDlg*, uint, CPoint, void>)&OutputPreviewDlgOnLButtonUp));

    internal static AFX_MSGMAP* PreferenceDlgGetThisMessageMap() => s_preferenceDlgMap != null ? s_preferenceDlgMap : s_preferenceDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_NOTIFY, TCN_SELCHANGE, 1027, AfxSig.vNMHDRpl, (delegate*<CPreferenceDlg*, tagNMHDR*, int*, void>)&PreferenceDlgOnTabSelChange));

    internal static AFX_MSGMAP* QuickStartDlgGetThisMessageMap() => s_quickStartDlgMap != null ? s_quickStartDlgMap : s_quickStartDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_DRAWITEM, 0, 0, AfxSig.vOWNER, (delegate*<CQuickStartDlg*, int, tagDRAWITEMSTRUCT*, void>)&QuickStartDlgOnDrawItem),
        AfxEntry(WM_DESTROY, 0, 0, AfxSig.v, (delegate*<CQuickStartDlg*, void>)&QuickStartDlgOnDestroy));

    /// <summary>
    /// The registration dialog adds no entries, so it handles only what the dialog base map holds.
    /// </summary>
    internal static AFX_MSGMAP* RegisterDlgGetThisMessageMap() => s_registerDlgMap != null ? s_registerDlgMap : s_registerDlgMap = AfxMessageMap(AfxDialogMessageMap(null));

    /// <summary>
    /// The application object's map has neither a base nor entries.
    /// </summary>
    internal static AFX_MSGMAP* WatermarkAppGetThisMessageMap() => s_watermarkAppMap != null ? s_watermarkAppMap : s_watermarkAppMap = AfxMessageMap(null);

    /// <summary>
    /// The last two entries are the click and the double click on list control 1003, the image list
    /// that WatermarkDlgProcessImages walks.
    /// </summary>
    internal static AFX_MSGMAP* WatermarkDlgGetThisMessageMap() => s_watermarkDlgMap != null ? s_watermarkDlgMap : s_watermarkDlgMap = AfxMessageMap(AfxDialogMessageMap(null),
        AfxEntry(WM_SYSCOMMAND, 0, 0, AfxSig.vwl, (delegate*<CZenlaRoWatermarkDlg*, uint, int, void>)&WatermarkDlgOnSysCommand),
        AfxEntry(WM_QUERYDRAGICON, 0, 0, AfxSig.hv, (delegate*<CZenlaRoWatermarkDlg*, HICON__*>)&WatermarkDlgGetIcon),
        AfxEntry(WM_ERASEBKGND, 0, 0, AfxSig.bD, (delegate*<CZenlaRoWatermarkDlg*, CDC*, int>)&WatermarkDlgOnEraseBkgnd),
        AfxEntry(WM_STARTUP_COMPLETE, 0, 0, AfxSig.lwl, (delegate*<CZenlaRoWatermarkDlg*, uint, int, int>)&WatermarkDlgOnStartupComplete),
        AfxEntry(WM_COOLBUTTONBAR_CLICK, 0, 0, AfxSig.lwl, (delegate*<CZenlaRoWatermarkDlg*, uint, int, int>)&WatermarkDlgOnButtonBarClick),
        AfxEntry(WM_NOTIFY, NM_CLICK, 1003, AfxSig.vNMHDRpl, (delegate*<CZenlaRoWatermarkDlg*, tagNMHDR*, int*, void>)&WatermarkDlgOnListClick),
        AfxEntry(WM_NOTIFY, NM_DBLCLK, 1003, AfxSig.vNMHDRpl, (delegate*<CZenlaRoWatermarkDlg*, tagNMHDR*, int*, void>)&WatermarkDlgOnListDoubleClick));

    /// <summary>The start: what the application's InitInstance does.</summary>
    internal static int Main()
    {
        // GDI+ must be started before LoadSettings or any drawing. The token is discarded here.
        Gdiplus.GdiplusStartupInput input = new Gdiplus.GdiplusStartupInput { GdiplusVersion = 1 };
        GdiplusStartup(out _, &input, null);
        DetectWindowsNT();
        // The settings fill the globals that DoWatermark and the editor pages read, so they are
        // loaded before any dialog exists.
        LoadSettings();
        var app = (CZenlaRoWatermarkApp*)AfxNew(Classes.App);
        *(int*)((byte*)AfxGetModuleState() + 4) = (int)app;
        // This call blocks until the main dialog closes, and only after that is the application
        // object destroyed.
        DialogDoModal((CDialog*)NewWatermarkDlg(), null);
        WatermarkAppDestruct(app);
        return 0;
    }

    /// <summary>The main dialog with its button bar member constructed.</summary>
    internal static CZenlaRoWatermarkDlg* NewWatermarkDlg()
    {
        // Writing the bar's class ID into the first int of the embedded member at +7104 is how it
        // gets its table. WatermarkDlgOnInitDialog then uses the same address as the bar.
        var dialog = (CZenlaRoWatermarkDlg*)AfxNew(Classes.WatermarkDlg);
        *(int*)((byte*)dialog + 7104) = Classes.CoolButtonBar;
        return dialog;
    }

    internal static int WatermarkDlgOnInitDialog(CZenlaRoWatermarkDlg* dialog)
    {
        // The base set-up runs first, so the dialog's window and controls exist before the menu,
        // icon and bar calls use them.
        DialogOnInitDialog((CDialog*)dialog);
        CMenu* systemMenu = WndGetSystemMenu((CWnd*)dialog, 0);
        if (systemMenu != null)
        {
            // A separator goes in first, then the About item whose ID WatermarkDlgOnSysCommand
            // recognises.
            MenuAppendMenu(systemMenu, 0x800, 0, null);
            fixed (char* about = "&About...") MenuAppendMenu(systemMenu, 0, IDM_ABOUTBOX, about);
        }
        // The same module-state slot that Main filled. The icon is also kept at +10140 in the
        // dialog.
        HICON__* icon = AppLoadIcon((CWinApp*)*(int*)((byte*)AfxGetModuleState() + 4), IDR_MAINFRAME);
        *(int*)((byte*)dialog + 10140) = (int)icon;
        // WM_SETICON's big icon (1) and then its small icon (0) are given the same handle.
        WndSetIcon((CWnd*)dialog, icon, 1);
        WndSetIcon((CWnd*)dialog, icon, 0);

        // A stackalloc block starts zeroed, so each record holds only the ID written on the next
        // line.
        var buttons = stackalloc _COOLBUTTONBAR_DATA[3];
        buttons[0].nID = ButtonOpenEditor; buttons[1].nID = ButtonOpenPreferences; buttons[2].nID = ButtonProcess;
        int* bitmaps = stackalloc int[4] { 140, 141, 142, 143 };
        var bar = (CCoolButtonBar*)((byte*)dialog + 7104);
        CoolButtonBarInitialize(bar, 3, buttons, bitmaps, null);
        // +32 holds a window's handle in these objects, as ListCtrlGetItemCount also reads it.
        // Clicks arrive at the dialog as WM_COOLBUTTONBAR_CLICK carrying the button ID.
        CoolButtonBarSetNotifyWindow(bar, (HWND__*)*(int*)((byte*)dialog + 32), WM_COOLBUTTONBAR_CLICK);
        // The delayed startup runs on its own thread with the dialog pointer. Returning 1 from
        // OnInitDialog lets the system set the default focus.
        AfxBeginThread(&DelayedStartupProc, dialog);
        return 1;
    }

    internal static void WatermarkDlgOnSysCommand(CZenlaRoWatermarkDlg* dialog, uint nID, int lParam)
    {
        // The low four bits of a WM_SYSCOMMAND ID are used by the system, so they are masked. For
        // example 0x0013 still matches 0x0010.
        if ((nID & 0xFFF0) == IDM_ABOUTBOX) DialogDoModal((CDialog*)AfxNew(Classes.AboutDlg), (CWnd*)dialog);
        else WndOnSysCommand((CWnd*)dialog, nID, lParam);
    }

    /// <summary>The button bar's notification: the editor, the preferences, or the watermarking thread.</summary>
    internal static int WatermarkDlgOnButtonBarClick(CZenlaRoWatermarkDlg* dialog, uint buttonID, int lParam)
    {
        // An unknown ID matches no case and is ignored. The result is 0 either way.
        switch ((int)buttonID)
        {
            case ButtonOpenEditor: DialogDoModal((CDialog*)AfxNew(Classes.EditTemplateDlg), (CWnd*)dialog); break;
            case ButtonOpenPreferences: DialogDoModal((CDialog*)AfxNew(Classes.PreferenceDlg), (CWnd*)dialog); break;
            // Processing runs on a worker thread while the dialog keeps its message loop.
            // DoWatermark's text-layout lock makes it take turns with the previews.
            case ButtonProcess: AfxBeginThread(&ProcessWatermarkProc, dialog); break;
        }
        return 0;
    }

    /// <summary>Copies each button's ID and enabled flag into its 28-byte record at +124, then lays the bar out.</summary>
    internal static void CoolButtonBarSetButtons(CCoolButtonBar* bar, _COOLBUTTONBAR_DATA* pData)
    {
        int count = *(int*)((byte*)bar + 120);
        for (int i = 0; i < count; i++)
        {
            // Record layout: the enabled byte at +0, the ID at +4 and the rectangle's four ints at
            // +8, 24 bytes used in a 28-byte stride. Button 2's record starts at 124 + 56 = 180,
            // with its ID at 184.
            byte* record = (byte*)bar + 124 + i * 28;
            *record = (byte)(pData[i].bEnabled != 0 ? 1 : 0);
            *(int*)(record + 4) = pData[i].nID;
        }
        // The rectangles depend on the count, so the layout is redone after every change to the
        // buttons.
        CoolButtonBarLayoutButtons(bar);
    }

    /// <summary>Lays the buttons side by side: the bitmap holds one image per button, each its width over the count.</summary>
    internal static void CoolButtonBarLayoutButtons(CCoolButtonBar* bar)
    {
        int count = *(int*)((byte*)bar + 120);
        // The guard keeps a zero count from dividing by zero below.
        if (count <= 0) return;
        CSize size;
        CoolButtonBarGetBitmapSize(bar, &size);
        // The bitmap is split into equal columns by integer division. With a width of 301 and 3
        // buttons each column is 100 wide, so the last pixel column belongs to no button.
        int width = size.cx / count;
        for (int i = 0; i < count; i++)
        {
            // 132 is 124 + 8, the rectangle inside each record: left, top, right, bottom.
            int* rect = (int*)((byte*)bar + 132 + i * 28);
            // For example, button 1 of a 300-wide bitmap gets left 100 and right 200, from the top
            // to the bitmap's height.
            rect[0] = i * width; rect[1] = 0; rect[2] = (i + 1) * width; rect[3] = size.cy;
        }
    }

    /// <summary>A click on an enabled button sends the notify window CoolButtonBarSetNotifyWindow's message with the button's ID.</summary>
    internal static void CoolButtonBarOnLButtonUp(CCoolButtonBar* bar, uint nFlags, CPoint point)
    {
        int count = *(int*)((byte*)bar + 120);
        for (int i = 0; i < count; i++)
        {
            byte* record = (byte*)bar + 124 + i * 28;
            int* rect = (int*)(record + 8);
            // The right and bottom edges are exclusive, so x = 200 falls in the next button, not
            // in button 1.
            if (point.x >= rect[0] && point.x < rect[2] && point.y >= rect[1] && point.y < rect[3])
            {
                // The notify window is at +2988 and its message at +2992. The ID goes in wParam,
                // and SendMessage waits, so a modal dialog opened by the handler runs inside this
                // call.
                if (*record != 0) SendMessageW(*(int*)((byte*)bar + 2988), (uint)*(int*)((byte*)bar + 2992), (uint)*(int*)(record + 4), 0);
                // The first hit ends the search, so a click on a disabled button is swallowed and
                // sends nothing.
                return;
            }
        }
    }

    static string CoolButtonBarDescribe(CCoolButtonBar* bar)
    {
        var text = new System.Text.StringBuilder(" buttons");
        // The count is reread on each pass, and the ID at 128 + i*28 is the record's +4 field.
        // With two buttons the text reads " buttons 11:enabled 12:disabled".
        for (int i = 0; i < *(int*)((byte*)bar + 120); i++)
            text.Append($" {*(int*)((byte*)bar + 128 + i * 28)}:{(*((byte*)bar + 124 + i * 28) != 0 ? "enabled" : "disabled")}");
        return text.ToString();
    }

    internal static void EditTempTextDlgDoDataExchange(CEditTempTextDlg* dialog, CDataExchange* pDX)
    {
        // This binds control 1086 to the member at +148, the combo that
        // EditTempTextDlgSelectTextLayer and EditTemplateDlgPrepareTextPage reach at the same
        // offset.
        DDX_Control(pDX, 1086, (CWnd*)((byte*)dialog + 148));
    }

    /// <summary>The template editor: the text and image tabs, each page a child it makes.</summary>
    internal static int EditTemplateDlgOnInitDialog(CEditTemplateDlg* dialog)
    {
        DialogOnInitDialog((CDialog*)dialog);
        // The tab control sits at +264. Tab 0 is the text page and tab 1 the image page.
        var tab = (CTabCtrl*)((byte*)dialog + 264);
        fixed (char* text = "Text") TabCtrlInsertItem(tab, 0, text, -1);
        fixed (char* image = "Image") TabCtrlInsertItem(tab, 1, image, -1);
        // The globals must be set before the tab handler runs, because the engine's Prepare
        // helpers find the pages only through them.
        g_CpTextEditTempDlg = (CEditTempTextDlg*)AfxNew(Classes.EditTempTextDlg);
        g_CpImgEditTempDlg = (CEditTempImgDlg*)AfxNew(Classes.EditTempImgDlg);
        // Both pages are created at once as children of the editor, and the tab handler chooses
        // between them.
        DialogCreate((CDialog*)g_CpTextEditTempDlg, 0, (CWnd*)dialog);
        DialogCreate((CDialog*)g_CpImgEditTempDlg, 0, (CWnd*)dialog);
        int result;
        // The handler is called directly with a null header to prepare and show the first
        // selection. It must therefore tolerate a null NMHDR, and its result is not used.
        EditTemplateDlgOnTabSelChange(dialog, null, &result);
        return 1;
    }

    /// <summary>The preferences: four tabs, each page a child at +268, +1112, +1956 and +2464.</summary>
    internal static int PreferenceDlgOnInitDialog(CPreferenceDlg* dialog)
    {
        DialogOnInitDialog((CDialog*)dialog);
        // The tab control sits at +152, and the pages are embedded in the dialog, not allocated.
        var tab = (CTabCtrl*)((byte*)dialog + 152);
        // These offsets must match the engine's PreferenceDlgPrepare helpers, which read the pages
        // and their +32 handles at 268, 1112, 1956 and 2464.
        int* offsets = stackalloc int[4] { 268, 1112, 1956, 2464 };
        int* classes = stackalloc int[4] { Classes.GeneralConfDlg, Classes.PreferencePage, Classes.PreferencePage, Classes.ImgResizingSettingDlg };
        for (int i = 0; i < 4; i++)
        {
            // The labels read "Page 1" to "Page 4". Each string is pinned only for the insert
            // call.
            fixed (char* label = "Page " + (i + 1)) TabCtrlInsertItem(tab, i, label, -1);
            var page = (CDialog*)((byte*)dialog + offsets[i]);
            *(int*)page = classes[i];
            DialogCreate(page, 0, (CWnd*)dialog);
        }
        int result;
        // As in the editor, the handler runs once with a null header so the initial page is
        // prepared before the dialog shows.
        PreferenceDlgOnTabSelChange(dialog, null, &result);
        return 1;
    }
}
