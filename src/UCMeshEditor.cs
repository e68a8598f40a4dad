/*
 * Hosts a mesh editor inside a WinForms control and turns mouse input and host calls into
 * operations on a MeshEditor that draws into the control's window handle. EditorType picks one of
 * two input schemes: mode 0 edits heights using CommandStatus and EditorParameter, and any other
 * value brushes facies using CommandStatusF and KedEditorParameter. A stroke runs in three steps.
 * The press calls StartCommand, each move applies the tool once the pointer has travelled more
 * than three pixels, and the release applies a single-click edit if no drag step ran, then calls
 * EndCommand. A 25 ms timer renders the view and writes any view or mouse change into two named
 * memory-mapped blocks. Disposal writes cleared records, closes the blocks and frees the editor.
 */
using GeoSigmaDrawLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.MemoryMappedFiles;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace MeshProcess
{
    public class UCMeshEditor : UserControl
    {
        #region 设备属性
        [DllImport("User32.dll")]
        extern static IntPtr GetDC(IntPtr hWnd);
        [DllImport("User32.dll")]
        extern static int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// Called only from the Load handler, with the HORZSIZE/HORZRES and VERTSIZE/VERTRES
        /// indices below, to get the physical millimeters covered by one screen pixel.
        /// </summary>
        [DllImport("gdi32.dll")]
        public extern static int GetDeviceCaps(IntPtr hdc, int nIndex);
        private const int SM_CXSCREEN = 0; // x坐标 Width
        private const int SM_CYSCREEN = 1; // y坐标 Height

        private const int HORZSIZE = 4;   /* Horizontal size in millimeters */
        private const int VERTSIZE = 6;   /* Vertical size in millimeters */
        private const int HORZRES = 8;   /* Horizontal width in pixels */
        private const int VERTRES = 10;   /* Vertical width in pixels */
        private const int LOGPIXELSX = 88;    /* Logical pixels/inch in X */
        private const int LOGPIXELSY = 90;    /* Logical pixels/inch in Y */
        private const int DESKTOPVERTRES = 117;   /* DESKTOP height */
        private const int DESKTOPHORZRES = 118;   /* DESKTOP width */

        [DllImport("User32.dll")]
        extern static
        public int GetSystemMetrics(int nIndex);
        #endregion

        #region 参数属性

        /// <summary>
        /// Construction-mode tool settings: radius, strength, compute type and well radius feed
        /// every stroke, and the contour fields are refreshed from the editor by
        /// updateEditorParProperty after opening, undo, redo and expression edits.
        /// </summary>
        public GridEditorParameter EditorParameter { get; set; }

        /// <summary>
        /// Facies-mode brush settings; only OperatorRadius and Strength are read here, and feather
        /// and smoothing strength is scaled by 0.5, so 40 reaches the brush as 20.
        /// </summary>
        public KedGridEditorParameter KedEditorParameter { get; set; }

        /// <summary>
        /// Read when OpenDraw calls CreateMesh, so a change after that affects only the next
        /// OpenDraw.
        /// </summary>
        public string ContourLayerName { get; set; } = "等值线";

        public string LineLayerName { get; set; } = @"等值线\标注";

        public string LineLayerNoName { get; set; } = @"等值线\无标注";

        public string FaultLayerName { get; set; } = @"断层";

        /// <summary>
        /// The empty-string default still passes the null checks in GetPointList and the volume
        /// queries; only null makes them return empty arrays.
        /// </summary>
        public string PointLayerName { get; set; } = string.Empty;

        public string OtherLineLayerName { get; set; } = string.Empty;

        /// <summary>
        /// Radius for the OptimizeMesh drag, set by StartOptimizeMesh and used in place of
        /// EditorParameter.OperatorRadius for that tool.
        /// </summary>
        public float OptimizeMeshRadius { get; set; } = 50f;

        public System.Windows.Forms.Cursor CurrentCursor { get; set; }

        /// <summary>
        /// Active construction tool; the Start methods set it after EnableDrawPolygon(false),
        /// because that call goes through ClearCircle and resets it to Unknown.
        /// </summary>
        public OperaCommandType CommandStatus { get; set; } = OperaCommandType.Unknown;

        /// <summary>
        /// Pointer position at the press or at the last applied drag step; a move must leave it by
        /// more than three pixels on one axis before the next step is applied.
        /// </summary>
        Point mousePtLast = new Point();

        /// <summary>
        /// Set once any drag step has been applied in the current stroke, so the release handler
        /// skips its single-click edit; each handled release resets it.
        /// </summary>
        bool IsOperatorMoving = false;

        /// <summary>
        /// Starts true; mouse edits, expression edits and full smoothing clear it, and only a
        /// successful PushbackData sets it back.
        /// </summary>
        public bool IsSaved { get; set; } = true;

        /// <summary>
        /// Last view origin and scale written to the shared view block; the timer writes the block
        /// again only when one of the three differs.
        /// </summary>
        double ViewXLast = 0;
        double ViewYLast = 0;
        double ViewScaleLast = 0;

        /// <summary>
        /// Last editor mouse coordinates written to the shared mouse block, compared the same way
        /// on every tick.
        /// </summary>
        double MouseXLast = 0;
        double MouseYLast = 0;

        /// <summary>
        /// Screen position of the last move seen in an editing mode, kept so SetDrawCircle can
        /// redraw the brush circle without a mouse event.
        /// </summary>
        int mousePositionX = 0;

        int mousePositionY = 0;

        // create the mapped file.
        MemoryMappedFile mmfMousePos = null;

        /// <summary>
        /// View over the whole 512-byte DrawerMousePos block; every write starts at offset 0 and
        /// replaces the previous record.
        /// </summary>
        MemoryMappedViewAccessor accessorMousePos = null;

        /// <summary>
        /// Named block DrawerViewStatus, created or opened once in InitEditor; any process that
        /// opens the same name sees what is written here.
        /// </summary>
        MemoryMappedFile mmfViewStatus = null;

        MemoryMappedViewAccessor accessorViewStatus = null;


        /// <summary>
        /// 0:构造
        /// 1:矿体形态
        /// </summary>
        int EditorType = 0;


        /// <summary>
        /// Null until InitEditor or OpenDraw runs, and null again after Dispose.
        /// </summary>
        public MeshEditor Editor => editor;

        #endregion

        MeshEditor editor;

        /// <summary>
        /// Drives RenderView and the status polling every 25 ms on the UI thread.
        /// </summary>
        Timer timerMain;

        /// <summary>
        /// Press position; the drag-shape tool measures every move from this fixed anchor rather
        /// than from the previous step.
        /// </summary>
        Point mouseDownPt;
        Point mouseUpPt;
        /// <summary>
        /// Screen pixel recorded by the one-shot trend pick on press, for UpdateTrendPtChanged
        /// subscribers to read.
        /// </summary>
        public Point mouseTrendPt = new Point();
        /// <summary>
        /// Millimeters per screen pixel, set by the Load handler and 0 until then; a display 345 mm
        /// wide at 1920 pixels gives about 0.18.
        /// </summary>
        public double unitX = 0;
        public double unitY = 0;

        /// <summary>
        /// Raised after construction edits that can change the surface: each applied drag step,
        /// each handled release, undo, redo and the polygon lift, press and smooth calls.
        /// </summary>
        public event EventHandler UpdateVolumeChanged;

        public event EventHandler UpdateTrendPtChanged;

        /// <summary>
        /// Active facies tool, used in place of CommandStatus whenever EditorType is not 0.
        /// </summary>
        public OperaCommandType_F CommandStatusF { get; set; } = OperaCommandType_F.Unknown;

        private System.ComponentModel.IContainer components = null;

        private void UCMeshEditor_Load(object sender, EventArgs e)
        {
            // The pixel size is measured on this control's own device context; the handle is
            // released before the Graphics object is disposed.
            Graphics graphics = this.CreateGraphics();
            IntPtr hdc = graphics.GetHdc();
            // The cast to double before dividing keeps the fraction; integer division of
            // millimeters by pixels would give 0.
            unitX = (double)GetDeviceCaps(hdc, HORZSIZE) / GetDeviceCaps(hdc, HORZRES);
            unitY = (double)GetDeviceCaps(hdc, VERTSIZE) / GetDeviceCaps(hdc, VERTRES);
            graphics.ReleaseHdc(hdc);
            graphics.Dispose();
        }

        public UCMeshEditor()
        {
            InitializeComponent();

            // Both parameter objects exist from construction, so the handlers can read them before
            // any mesh is opened.
            EditorParameter = new GridEditorParameter();
            KedEditorParameter = new KedGridEditorParameter();
        }

        public void InitEditor()
        {
            // The editor draws straight into this control's window handle on a white background,
            // so the handle has to exist before this call.
            editor = new MeshEditor();
            editor.InitViewWithColor(Handle, 255, 255, 255);

            // The shared blocks are set up only once; a later InitEditor reuses the existing
            // accessors.
            if (mmfViewStatus == null)
            {
                int mmMaxSize = 512; // the desired length
                // CreateOrOpen attaches to a block of this name if one already exists; otherwise
                // it creates a 512-byte block.
                mmfViewStatus = MemoryMappedFile.CreateOrOpen("DrawerViewStatus", mmMaxSize);
                accessorViewStatus = mmfViewStatus.CreateViewAccessor(0, mmMaxSize);
            }
            if (mmfMousePos == null)
            {
                int mmMaxSize = 512; // the desired length
                mmfMousePos = MemoryMappedFile.CreateOrOpen("DrawerMousePos", mmMaxSize);
                accessorMousePos = mmfMousePos.CreateViewAccessor(0, mmMaxSize);
            }
            // 25 ms gives about 40 ticks a second; a WinForms timer ticks on the UI thread, so a
            // render never runs in the middle of a mouse handler.
            timerMain = new Timer()
            {
                Interval = 25,

            };
            timerMain.Tick += TimerMain_Tick;
            timerMain.Enabled = true;

            timerMain.Start();
        }

        /// <summary>
        /// Lift tool: the next press starts a stroke that raises the surface under the circle.
        /// </summary>
        public void StartDragUp()
        {
            EnableDrawPolygon(false);

            CommandStatus = OperaCommandType.GridDataUp;
        }

        // 下压
        public void StartDragDown()
        {
            EnableDrawPolygon(false);

            CommandStatus = OperaCommandType.GridDataDown;
        }

        // 涂抹
        public void StartDragAway()
        {
            // Scribble acts only while dragging, segment by segment along the pointer path; a
            // click without movement applies nothing.
            EnableDrawPolygon(false);

            CommandStatus = OperaCommandType.GridDataScribble;
        }

        // 平滑
        public void StartSmooth()
        {
            // Smoothing scales Strength by 0.05 rather than 0.01, so a strength of 50 reaches the
            // editor as 2.5.
            EnableDrawPolygon(false);

            CommandStatus = OperaCommandType.GridDataSmooth;
        }

        /// <summary>
        /// The trend pick neither clears the circle nor disables polygon drawing; it stays armed
        /// until the next construction-mode press uses it.
        /// </summary>
        public void StartTrendPt()
        {
            CommandStatus = OperaCommandType.PickTrendLocation;
        }

        /// <summary>
        /// One bracketed operation: StartCommand before and EndCommand after, the same pairing the
        /// mouse strokes use.
        /// </summary>
        public void OffsetFault()
        {
            editor?.StartCommand();

            editor?.OffsetFault();

            editor?.EndCommand();
        }

        /// <summary>
        /// Returns false when no editor exists yet; CanRedo follows the same rule.
        /// </summary>
        public bool CanUndo()
        {
            if (editor != null)
            {
                return editor.CanUndo();
            }
            else
                return false;
        }

        public bool CanRedo()
        {
            if (editor != null)
            {
                return editor.CanRedo();
            }
            else
                return false;
        }

        public void Undo()
        {
            // After the editor steps back, the contour range is read again so EditorParameter
            // matches the restored surface, and then volume listeners are told.
            editor?.Undo();

            updateEditorParProperty();

            UpdateVolumeChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Redo()
        {
            editor?.Redo();

            updateEditorParProperty();

            UpdateVolumeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The Show methods only toggle editor layers and do nothing before an editor exists.
        /// </summary>
        public void ShowMesh(bool visible)
        {
            editor?.ShowMesh(visible);
        }
        public void ShowMeshVertex(bool bShow)
        {
            editor?.ShowMeshVertex(bShow);
        }
        public void ShowIsopleth(bool visible)
        {
            editor?.ShowIsopleth(visible);
        }

        public void ShowControlPoint(bool visible)
        {
            editor?.ShowControlPoint(visible);
        }

        public void ShowFault(bool visible)
        {
            editor?.ShowFault(visible);
        }

        public void ShowBound(bool visible)
        {
            editor?.ShowBound(visible);
        }

        public void ShowOtherLines(bool visible)
        {
            editor?.ShowOtherLines(visible);
        }
        private void TimerMain_Tick(object sender, EventArgs e)
        {
            // Rendering comes first and status publishing second, so the shared blocks describe
            // what was just drawn.
            editor?.RenderView();

            GetViewAndMouseStatus();
        }

        /// <summary>
        /// Reads the editor's view origin, scale and mouse position, and writes a DrawerViewStatus
        /// record to the matching block only when a value has changed.
        /// </summary>
        private void GetViewAndMouseStatus()
        {
            double tempViewX = 0;
            double tempViewY = 0;
            double tempViewScale = 0;

            // With no editor the temporaries stay 0, and nothing is written unless a non-zero view
            // had been published before.
            editor?.GetViewPos(ref tempViewX, ref tempViewY, ref tempViewScale);
            if (tempViewX != ViewXLast || tempViewY != ViewYLast || tempViewScale != ViewScaleLast)
            {
                // Divides the millimeters-per-pixel factor by the view scale: with unitX 0.18 and
                // a scale of 2, ScaleX is 0.09.
                double scaleX = 1.0 / tempViewScale * unitX;
                double scaleY = 1.0 / tempViewScale * unitY;

                // The view record fills only the window handle, origin and scale fields and
                // carries OperationType 2; the mouse record below carries 1.
                var viewStatus = new DrawerViewStatus()
                {
                    WinHandle = this.Handle,
                    CoordinateXMin = tempViewX,
                    CoordinateYMax = tempViewY,
                    ScaleX = scaleX,
                    ScaleY = scaleY,
                    OperationType = 2,
                };

                accessorViewStatus?.Write(0, ref viewStatus);

                // The stored values are updated after the write, so the next tick compares against
                // what readers already hold.
                ViewXLast = tempViewX;
                ViewYLast = tempViewY;
                ViewScaleLast = tempViewScale;

                Trace.WriteLine($"ViewStatus:{tempViewX},{tempViewY},{tempViewScale}");
            }

            double tempMouseX = 0;
            double tempMouseY = 0;
            editor?.GetMousePos(ref tempMouseX, ref tempMouseY);
            if (tempMouseX != MouseXLast || tempMouseY != MouseYLast)
            {
                var mouseStatus = new DrawerViewStatus()
                {
                    WinHandle = this.Handle,
                    MouseX = tempMouseX,
                    MouseY = tempMouseY,
                    OperationType = 1
                };

                accessorMousePos.Write(0, ref mouseStatus);
                MouseXLast = tempMouseX;
                MouseYLast = tempMouseY;
                Trace.WriteLine($"MouseStatus:{tempMouseX},{tempMouseY}");
            }
        }

        /// <summary>
        /// Overwrites both blocks with records that hold a zero handle, zero coordinates and
        /// OperationType -1, so a reader that looks afterwards finds no live view from this
        /// control.
        /// </summary>
        void clearViewStatus()
        {
            if (accessorMousePos != null)
            {
                var mouseStatus = new DrawerViewStatus()
                {
                    WinHandle = IntPtr.Zero,
                    MouseX = 0,
                    MouseY = 0,
                    OperationType = -1
                };
                accessorMousePos.Write(0, ref mouseStatus);
            }
            if (accessorViewStatus != null)
            {
                var viewStatus = new DrawerViewStatus()
                {
                    WinHandle = IntPtr.Zero,
                    CoordinateXMin = 0,
                    CoordinateYMax = 0,
                    ScaleX = 0,
                    ScaleY = 0,
                    OperationType = -1,
                };

                accessorViewStatus?.Write(0, ref viewStatus);
            }
        }

        /// <summary>
        /// Binds the editor to a drawing given as a native pointer and builds the mesh from the
        /// named layers. type is stored in EditorType before anything else, so the handlers and
        /// updateEditorParProperty follow it from here on.
        /// </summary>
        public bool OpenDraw(IntPtr pxy, int type)
        {
            EditorType = type;
            if (editor == null)
            {
                // Creates the editor, the timer and the shared blocks on first use.
                InitEditor();
            }

            editor.Xy = pxy;

            editor.CreateMesh(ContourLayerName, FaultLayerName, PointLayerName, OtherLineLayerName, type);

            // Fits the view to the new mesh before the contour settings are read back.
            editor.ZoomView();

            updateEditorParProperty();
            return true;
        }
        public bool OpenFile()
        {
            string fileName = @"C:\temp\k2.kev";
            return OpenFile(fileName);
        }

        /// <summary>
        /// Loads a drawing through DrawerData and opens its native pointer in construction mode
        /// (type 0).
        /// </summary>
        public bool OpenFile(String fileName)
        {
            DrawerData drawerdata = new DrawerData();
            drawerdata.OpenFile(fileName);

            if (editor == null)
            {
                InitEditor();
            }

            return OpenDraw(drawerdata.pXy, 0);
        }

        public void ZoomView()
        {
            // Zoom-to-fit is ignored in both clone-stamp modes, as in the wheel handler, which
            // disables wheel events in the same two modes.
            if (CommandStatus == OperaCommandType.GridCloneStamp ||
                CommandStatus == OperaCommandType.GridCloneStampCircle)
            {

            }
            else
                editor?.ZoomView();
        }
        /// <summary>
        /// Writes edits back through the editor using the current EditorType. Only success marks
        /// the control saved, but the contour settings are read back either way; with no editor it
        /// returns false.
        /// </summary>
        public bool PushbackData(string contourLayer, List<long> destroyPositions, List<long> insertedPositions, string layerName, string layerNoName)
        {
            if (editor == null)
            {
                return false;
            }

            bool ret = editor.PushbackData(contourLayer, destroyPositions, insertedPositions, layerName, layerNoName, EditorType);

            if (ret)
            {
                IsSaved = true;
            }

            updateEditorParProperty();


            return ret;
        }
        private void UCMeshEditor_MouseDown(object sender, MouseEventArgs e)
        {
            //按下空格键的时候不进入此判断
            bool isKeySpace = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space);
            // Holding space skips the press entirely, so StartCommand does not run and no stroke
            // state is touched.
            if (isKeySpace)
            {
                return;
            }
            if (EditorType == 0)//构造
            {
                // && binds tighter than ||, so this reads as "status outside the stroke tools, or
                // a trend pick". GridCloneStampCircle is not listed, so its sampling press also
                // returns here.
                if (CommandStatus != OperaCommandType.GridDataDown
                && CommandStatus != OperaCommandType.GridDataUp
                && CommandStatus != OperaCommandType.GridDataScribble
                && CommandStatus != OperaCommandType.GridDataSmooth
                && CommandStatus != OperaCommandType.OptimizeMesh
                && CommandStatus != OperaCommandType.GridCloneStamp
                && CommandStatus != OperaCommandType.GridDragShape
                || CommandStatus == OperaCommandType.PickTrendLocation)
                {
                    // The trend pick is one-shot: the pixel is stored, listeners are told, and the
                    // status falls back to Unknown.
                    if (CommandStatus == OperaCommandType.PickTrendLocation)
                    {
                        mouseTrendPt.X = e.X;
                        mouseTrendPt.Y = e.Y;

                        UpdateTrendPtChanged?.Invoke(this, EventArgs.Empty);
                        CommandStatus = OperaCommandType.Unknown;
                    }

                    return;
                }

                // Drag shape prepares the editor's data on press, before StartCommand.
                if(OperaCommandType.GridDragShape == CommandStatus)
                {
                    editor?.DragShapeChangeData();
                }

                // Both anchors start at the press point: mousePtLast for the three-pixel step test
                // and mouseDownPt for drag shape.
                mousePtLast = new Point(e.X, e.Y);

                mouseDownPt = new Point(e.X, e.Y);

                editor?.StartCommand();

            }
            else//矿体形态
            {
                // Only the four circle brushes and the magic wand start a stroke; the facies pick
                // does not, which is why its release returns before EndCommand.
                if (CommandStatusF != OperaCommandType_F.GridBrushSetCircleZ
                && CommandStatusF != OperaCommandType_F.GridFeatherBrushCircle
                && CommandStatusF != OperaCommandType_F.GridBrushSmoothCircle
                && CommandStatusF != OperaCommandType_F.GridBrushEraseCircle
                && CommandStatusF != OperaCommandType_F.GridFaciesMagicWand)
                {
                    return;
                }

                mousePtLast = new Point(e.X, e.Y);

                editor?.StartCommand();
            }
        }

        private void UCMeshEditor_MouseUp(object sender, MouseEventArgs e)
        {
            //按下空格键的时候不进入此判断
            bool isKeySpace = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space);
            // As on press, holding space ignores the release; IsOperatorMoving then keeps its
            // value until a later release resets it.
            if (isKeySpace)
            {
                return;
            }

            if(EditorType == 0)//构造
            {
                // Unlike the press list, this one includes GridCloneStampCircle, so the sampling
                // release is handled.
                if (CommandStatus != OperaCommandType.GridDataDown
                && CommandStatus != OperaCommandType.GridDataUp
                && CommandStatus != OperaCommandType.GridDataScribble
                && CommandStatus != OperaCommandType.GridDataSmooth
                && CommandStatus != OperaCommandType.OptimizeMesh
                && CommandStatus != OperaCommandType.GridCloneStamp
                && CommandStatus != OperaCommandType.GridCloneStampCircle
                && CommandStatus != OperaCommandType.GridDragShape)
                {
                    return;
                }

                mouseUpPt = new Point(e.X, e.Y);

                // A drag has already applied the tool at each step, so the click edit is skipped
                // after one; scribble, OptimizeMesh and drag shape act only while moving.
                if (!IsOperatorMoving)
                {
                    if (CommandStatus == OperaCommandType.GridDataUp)
                    { // 抬升
                        // Strength is a percentage here: 50 reaches the editor as 0.5.
                        editor?.StrechUp(e.X, e.Y, (float)EditorParameter.OperatorRadius, (EditorParameter.Strength * 0.01f), (int)EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataDown)
                    { // 下压
                        editor?.StrechDown(e.X, e.Y, (float)EditorParameter.OperatorRadius, (EditorParameter.Strength * 0.01f), (int)EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataSmooth)
                    { // 平滑
                        editor?.Smooth(e.X, e.Y, (float)EditorParameter.OperatorRadius, (EditorParameter.Strength * 0.05f), (int)EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridCloneStampCircle)
                    { // 克隆复制源

                        // The first click with the clone stamp samples the source circle and
                        // switches to GridCloneStamp; no command was begun on press for sampling,
                        // so it returns before EndCommand.
                        editor?.GridStampCloneSample(e.X, e.Y, (float)EditorParameter.OperatorRadius);

                        CommandStatus = OperaCommandType.GridCloneStamp;

                        return;
                    }
                    else if (CommandStatus == OperaCommandType.GridCloneStamp)
                    { // 克隆复制目标
                        editor?.GridStampClone(e.X, e.Y, (float)EditorParameter.OperatorRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDragShape)
                    {

                    }
                }
                // Listeners are told even when nothing is applied at release, because the drag
                // steps of the stroke may have changed the surface.
                UpdateVolumeChanged?.Invoke(this, EventArgs.Empty);

                IsOperatorMoving = false;

                // Closes the command opened by the press of this stroke.
                editor?.EndCommand();

                IsSaved = false;
            }
            else//矿体形态
            {
                if (CommandStatusF != OperaCommandType_F.GridGetFaciesZ
                && CommandStatusF != OperaCommandType_F.GridBrushSetCircleZ
                && CommandStatusF != OperaCommandType_F.GridFeatherBrushCircle
                && CommandStatusF != OperaCommandType_F.GridBrushSmoothCircle
                && CommandStatusF != OperaCommandType_F.GridBrushEraseCircle
                && CommandStatusF != OperaCommandType_F.GridFaciesMagicWand)
                {
                    return;
                }

                // Picking reads the facies type under the cursor into FaciesValueType, which
                // raises StatusValueChanged only when the value differs. No command was opened on
                // press, so it returns before EndCommand.
                if (CommandStatusF == OperaCommandType_F.GridGetFaciesZ)
                {
                    int type = 0;
                    editor?.GetFaciesType(e.X, e.Y, ref type);
                    FaciesValueType = type;

                    return;
                }
                else if (CommandStatusF == OperaCommandType_F.GridBrushSetCircleZ)
                {
                    // The facies brushes apply at release whether or not a drag happened, so the
                    // release point always gets one more application.
                    editor?.BrushSetZInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, FaciesValueType);
                }
                else if (CommandStatusF == OperaCommandType_F.GridFeatherBrushCircle)
                {
                    // Feather and smoothing strength is scaled by 0.5: 30 reaches the brush as 15.
                    editor?.FeatherBrushInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, KedEditorParameter.Strength * 0.5f);
                }
                else if (CommandStatusF == OperaCommandType_F.GridBrushSmoothCircle)
                {
                    editor?.BrushSmoothZInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, KedEditorParameter.Strength * 0.5f);
                }
                else if (CommandStatusF == OperaCommandType_F.GridBrushEraseCircle)
                {
                    editor?.BrushEraseInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius);
                }
                else if (CommandStatusF == OperaCommandType_F.GridFaciesMagicWand)
                {
                    // The wand acts only on release, with the current FaciesValueType.
                    editor?.FaciesMagicWandSetZ(e.X, e.Y, FaciesValueType);
                }

                IsOperatorMoving = false;

                editor?.EndCommand();

                IsSaved = false;
            }
        }

        private void UCMeshEditor_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves redraw the brush circle at the pointer; while the left button is held and the
            // pointer has moved far enough, one step of the active tool is applied.
            if (EditorType == 0)//构造
            {
                if (CommandStatus != OperaCommandType.GridDataDown
                && CommandStatus != OperaCommandType.GridDataUp
                && CommandStatus != OperaCommandType.GridDataScribble
                && CommandStatus != OperaCommandType.GridDataSmooth
                && CommandStatus != OperaCommandType.OptimizeMesh
                && CommandStatus != OperaCommandType.GridCloneStamp
                && CommandStatus != OperaCommandType.GridCloneStampCircle
                && CommandStatus != OperaCommandType.GridDragShape)
                {
                    return;
                }

                // Recorded before the space and button checks, so SetDrawCircle knows the last
                // hover point even when no button is down.
                mousePositionX = e.X;
                mousePositionY = e.Y;

                if (OperaCommandType.GridCloneStampCircle == CommandStatus || OperaCommandType.GridCloneStamp == CommandStatus)
                {
                    editor?.DrawCircleStampClone(e.X, e.Y, (float)EditorParameter.OperatorRadius);

                    // The clone stamp samples and pastes on release alone; a drag applies nothing
                    // and so must not mark the stroke as moving.
                    return;
                }
                else
                {
                    // The circle is drawn before the space check, so it keeps following the
                    // pointer while space is held.
                    editor?.DrawCircle(e.X, e.Y, (float)EditorParameter.OperatorRadius);
                }

                //按下空格键的时候不进入此判断
                bool isKeySpace = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space);
                if (isKeySpace)
                {
                    return;
                }

                if (e.Button != MouseButtons.Left)// 没有按下鼠标左键
                {
                    return;
                }

                Point ptCur = new Point(e.X, e.Y);
                // A step needs more than three pixels on one axis: from (100,100), a move to
                // (103,102) applies nothing and (104,100) applies a step.
                if (Math.Abs(ptCur.X - mousePtLast.X) > 3 || Math.Abs(ptCur.Y - mousePtLast.Y) > 3)
                {
                    if (CommandStatus == OperaCommandType.GridDataUp)
                    { // 抬升
                        editor?.StrechUp(e.X, e.Y, (float)EditorParameter.OperatorRadius, (EditorParameter.Strength * 0.01f), (int)EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataDown)
                    { // 下压
                        editor?.StrechDown(e.X, e.Y, (float)EditorParameter.OperatorRadius, (EditorParameter.Strength * 0.01f), (int)EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataScribble)
                    { // 涂抹
                        // Scribble and OptimizeMesh get the segment from the last applied step to
                        // the current point, so consecutive steps join into one path.
                        editor?.DragAway(mousePtLast.X, mousePtLast.Y, ptCur.X, ptCur.Y, (float)EditorParameter.OperatorRadius,
                            (EditorParameter.Strength * 0.01f), (int)EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.GridDataSmooth)
                    { // 平滑
                        editor?.Smooth(e.X, e.Y, (float)EditorParameter.OperatorRadius, (EditorParameter.Strength * 0.05f), (int)EditorParameter.ComputeType, (float)EditorParameter.WellRadius);
                    }
                    else if (CommandStatus == OperaCommandType.OptimizeMesh)
                    {// 网格优化处理
                        editor?.OptimizeMesh(mousePtLast.X, mousePtLast.Y, ptCur.X, ptCur.Y, OptimizeMeshRadius, EditorParameter.Strength * 0.05f);
                    }
                    else if (CommandStatus == OperaCommandType.GridDragShape)
                    {// 局部拉伸

                        mouseUpPt = new Point(e.X, e.Y);

                        // Drag shape always passes the press point and the current point, so each
                        // step restates the whole drag; Strength is passed unscaled.
                        editor?.DragShape(mouseDownPt.X, mouseDownPt.Y, mouseUpPt.X, mouseUpPt.Y, (float)EditorParameter.OperatorRadius, EditorParameter.Strength);
                    }

                    UpdateVolumeChanged?.Invoke(this, EventArgs.Empty);

                    IsOperatorMoving = true;

                    // The anchor moves only when a step is applied, so small moves add up until
                    // together they pass the three-pixel threshold.
                    mousePtLast = ptCur;
                }
            }
            else//矿体形态
            {
                // The magic wand and the facies pick are absent here, so they neither draw a
                // circle nor act while dragging.
                if (CommandStatusF != OperaCommandType_F.GridBrushSetCircleZ
                && CommandStatusF != OperaCommandType_F.GridFeatherBrushCircle
                && CommandStatusF != OperaCommandType_F.GridBrushSmoothCircle
                && CommandStatusF != OperaCommandType_F.GridBrushEraseCircle
                )
                {
                    return;
                }

                mousePositionX = e.X;
                mousePositionY = e.Y;

                editor?.DrawCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius);

                //按下空格键的时候不进入此判断
                bool isKeySpace = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space);
                if (isKeySpace)
                {
                    return;
                }

                if (e.Button != MouseButtons.Left)// 没有按下鼠标左键
                {
                    return;
                }

                Point ptCur = new Point(e.X, e.Y);
                if (Math.Abs(ptCur.X - mousePtLast.X) > 3 || Math.Abs(ptCur.Y - mousePtLast.Y) > 3)
                {
                    if (CommandStatusF == OperaCommandType_F.GridBrushSetCircleZ)
                    {
                        editor?.BrushSetZInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, FaciesValueType);
                    }
                    else if (CommandStatusF == OperaCommandType_F.GridFeatherBrushCircle)
                    {
                        editor?.FeatherBrushInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, KedEditorParameter.Strength * 0.5f);
                    }
                    else if (CommandStatusF == OperaCommandType_F.GridBrushSmoothCircle)
                    {
                        editor?.BrushSmoothZInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius, KedEditorParameter.Strength * 0.5f);
                    }
                    else if (CommandStatusF == OperaCommandType_F.GridBrushEraseCircle)
                    {
                        editor?.BrushEraseInCircle(e.X, e.Y, (float)KedEditorParameter.OperatorRadius);
                    }

                    IsOperatorMoving = true;

                    mousePtLast = ptCur;
                }
            }
        }
        private void UCMeshEditor_MouseWheel(object sender, MouseEventArgs e)
        {
            // Only construction mode changes wheel handling: it is switched off during clone
            // stamping and back on for any other status at the next wheel event.
            if (EditorType == 0)
            {
                if (CommandStatus == OperaCommandType.GridCloneStamp || CommandStatus == OperaCommandType.GridCloneStampCircle)
                {
                    // 关闭鼠标滚轮事件
                    editor?.SetMouseWheelState(false);
                }
                else
                {
                    // 开启鼠标滚轮事件
                    editor?.SetMouseWheelState(true);
                }
            }
        }
        /// <summary>
        /// 在窗口上绘制箭头和角度
        /// </summary>
        /// <param name="arrowName">箭头名称</param>
        /// <param name="ipx">屏幕坐标X</param>
        /// <param name="ipy">屏幕坐标Y</param>
        /// <param name="angle">角度</param>
        public void DrawTrendArrowOnWindow(string arrowName, int ipx, int ipy, float angle, float ratio)
        {
            editor?.DrawTrendArrowOnWindow(arrowName, ipx, ipy, angle, ratio);
        }

        /// <summary>
        /// 清除箭头
        /// </summary>
        /// <param name="arrowName">箭头名称</param>
        public void ClearTrendArrow(string arrowName)
        {
            editor?.ClearTrendArrow(arrowName);
        }
        /// <summary>
        /// 清除所有箭头
        /// </summary>
        public void ClearAllTrendArrows()
        {
            editor?.ClearAllTrendArrows();
        }
        public void SetProperty(double isopStep, int markStep, double minIsop, double maxIsop, double zMin, double zMax)
        {
            // Sets the contour interval, label step, contour range and Z range on the editor,
            // which must already exist.
            editor.SetProperty(isopStep, markStep, minIsop, maxIsop, zMin, zMax);
        }

        public void GetProperty(ref double isopStep, ref int markStep, ref double minIsop, ref double maxIsop, ref double zMin, ref double zMax)
        {
            // Reads the same six values back through ref arguments; updateEditorParProperty relies
            // on this after each reload.
            editor.GetProperty(ref isopStep, ref markStep, ref minIsop, ref maxIsop, ref zMin, ref zMax);
        }


        public void WellAdaptiveAdjust(int correctionType, int gridNum, float rad, float range, float factor)
        {
            // Bracketed like the other whole-surface operations; it leaves IsSaved as it is and
            // raises no UpdateVolumeChanged.
            editor?.StartCommand();

            editor?.WellAdaptiveAdjust(correctionType, gridNum, rad, range, factor);

            editor?.EndCommand();
        }

        /// <summary>
        /// 高程滤波
        /// </summary>
        /// <param name="threshold">滤波容差</param>
        public void FilterMesh(float threshold)
        {
            editor?.StartCommand();

            editor?.FilterMesh(threshold);

            editor?.EndCommand();
        }

        /// <summary>
        ///  网格优化
        /// </summary>
        /// <param name="radius">半径[应从0到无穷大]</param>
        public void StartOptimizeMesh(float radius)
        {
            // The radius is stored for later drag steps; EnableDrawPolygon runs first because it
            // resets CommandStatus.
            EnableDrawPolygon(false);

            OptimizeMeshRadius = radius;

            CommandStatus = OperaCommandType.OptimizeMesh;
        }

        /// <summary>
        /// 取消x，y绘制
        /// </summary>
        /// <param name="enable">true：开启绘制,false:关闭绘制</param>
        public void EnableDrawPolygon(bool enable)
        {
            // ClearCircle removes the brush circle and resets CommandStatus to Unknown whatever
            // enable is, so callers that want a tool have to set it after this call.
            ClearCircle();

            editor?.EnableDrawPolygon(enable);

            if (enable)
            {
                editor?.ClearCircle();

                CommandStatus = OperaCommandType.Unknown;
            }
        }

        public void ClearCircle()
        {
            // Resets only the construction tool; CommandStatusF is left as it is.
            editor?.ClearCircle();

            CommandStatus = OperaCommandType.Unknown;
        }

        /// <summary>
        /// 多边形抬升
        /// </summary>
        /// <param name="state"></param>
        public void StretchUpPolygon(bool state)
        {
            editor?.StartCommand();

            // Lifts the area inside the current polygon at Strength × 0.01 as one bracketed
            // command, then tells volume listeners.
            editor?.StretchUpPolygon(EditorParameter.Strength * 0.01f, state, (float)EditorParameter.WellRadius);

            editor?.EndCommand();

            UpdateVolumeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 多边形下压
        /// </summary>
        /// <param name="state"></param>
        public void PushDownPolygon(bool state)
        {
            editor?.StartCommand();

            editor?.PushDownPolygon(EditorParameter.Strength * 0.01f, state, (float)EditorParameter.WellRadius);

            editor?.EndCommand();

            UpdateVolumeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 多边形平滑
        /// </summary>
        /// <param name="state"></param>
        public void SmoothPolygon(bool state)
        {
            editor?.StartCommand();

            editor?.SmoothPolygon(EditorParameter.Strength * 0.01f, state, (float)EditorParameter.WellRadius);

            editor?.EndCommand();

            UpdateVolumeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 开始克隆复制区域
        /// </summary>
        public void CloneStampCircle()
        {
            EnableDrawPolygon(false);

            // Arms sampling: the next release samples the source circle, and releases after that
            // stamp copies until another tool is chosen.
            CommandStatus = OperaCommandType.GridCloneStampCircle;
        }

        public void EnablePickMeshZ(bool enable)
        {
            editor?.EnablePickMeshZ(enable);
        }
        /// <summary>
        /// 设置依据断层，遮挡面动态计算
        /// </summary>
        /// <param name="enable"></param>
        public void EnableFillFault(bool enable)
        {
            editor?.EnableFillFault(enable);
        }
        /// <summary>
        /// 设置选中标牌颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetWellColor(Color color)
        {
            // Only the RGB channels are passed on; alpha is dropped.
            editor?.SetWellColor(color.R, color.G, color.B);
        }
        /// <summary>
        /// 设置选中标牌text大小
        /// </summary>
        /// <param name="size"></param>
        public void SetWellTxtSize(float size)
        {
            editor?.SetWellTxtSize(size);
        }

        public void SetMouseMoveEvent(Delegate d)
        {
            // Passed straight to the editor; ignored when no editor exists yet.
            editor?.SetMouseMoveEvent(d);
        }

        public void SetDrawCircle()
        {
            // Redraws the brush circle at the last hover point for the four brush tools and
            // OptimizeMesh; clone-stamp and drag-shape modes are left alone.
            if (CommandStatus == OperaCommandType.GridDataDown
                || CommandStatus == OperaCommandType.GridDataUp
                || CommandStatus == OperaCommandType.GridDataScribble
                || CommandStatus == OperaCommandType.GridDataSmooth
                || CommandStatus == OperaCommandType.OptimizeMesh)
            {
                editor?.DrawCircle(mousePositionX, mousePositionY, (float)EditorParameter.OperatorRadius);
            }
        }

        public bool CompileExpressionZ(string expressionString)
        {
            if (editor == null)
            {
                return false;
            }

            return editor.CompileExpressionZ(expressionString);
        }

        public bool CalculateZByExpression(string expressionString)
        {
            if (editor == null)
            {
                return false;
            }

            // IsSaved is cleared whether or not the expression succeeded; the contour settings are
            // read back only on success.
            bool ret = editor.CalculateZByExpression(expressionString);

            IsSaved = false;

            if (ret)
            {
                updateEditorParProperty();
            }

            return ret;
        }

        public double GetZMin()
        {
            // Returns 0 when no editor exists, as GetZMax does.
            if (editor == null)
            {
                return 0;
            }
            return editor.GetZMin();
        }

        public double GetZMax()
        {
            if (editor == null)
            {
                return 0;
            }
            return editor.GetZMax();
        }

        public int GetDecimalNumber()
        {
            if (editor == null)
            {
                // -1 signals that no editor exists.
                return -1;
            }
            return editor.GetDecimalNumber();
        }

        public void SetDecimalNumber(int num)
        {
            if (editor == null)
            {
                return;
            }
            editor.SetDecimalNumber(num);
        }

        public bool GetFaultControlState()
        {
            if (editor == null)
            {
                return false;
            }
            return editor.GetFaultControlState();
        }

        public void SetFaultControlState(bool state)
        {
            if (editor == null)
            {
                return;
            }
            editor.SetFaultControlState(state);
        }

        public bool RectificationMeshWellCompute(double deltaz, int correctionType, int gridNum, int type, double factor)
        {
            // Returns false when no editor exists; otherwise returns the editor's result.
            if (editor == null)
            {
                return false;
            }

            return editor.RectificationMeshWellCompute(deltaz, correctionType, gridNum, type, factor);
        }

        public void MeshWellThreadStop()
        {
            if (editor == null)
            {
                return;
            }
            editor.MeshWellThreadStop();
        }

        public int GetWellRectificationProgress()
        {
            if (editor == null)
            {
                return 0;
            }
            return editor.GetWellRectificationProgress();
        }

        public PointDataInterop[] GetPointList()
        {
            // Returns an empty array rather than null when there is no editor or no point layer
            // name.
            if (editor == null || PointLayerName == null)
            {
                return new PointDataInterop[0];
            }
            return editor.GetPointList(PointLayerName);
        }

        public void SetWellPointList([In] PointDataInterop[] inArray, int count)
        {
            // A null or empty array is ignored; count is passed on as given, separately from the
            // array's length.
            if (inArray == null || inArray.Length == 0)
            {
                return;
            }
            editor.SetWellPointList(inArray, count);
        }

        public bool FittingCorrectionOperation(string expressionString)
        {
            if (editor == null)
            {
                return false;
            }

            // Unlike CalculateZByExpression, this brackets the change with StartCommand and
            // EndCommand; IsSaved is cleared even on failure.
            editor?.StartCommand();

            bool ret = editor.FittingCorrectionOperation(expressionString);

            editor?.EndCommand();

            IsSaved = false;

            if (ret)
            {
                updateEditorParProperty();
            }

            return ret;
        }

        public void FullSmoothGridGaussian(int type, double sigma, int iter, int gridNum)
        {
            if (editor == null)
            {
                return;
            }

            editor?.StartCommand();

            // Forwards to FullSmoothIterativeGaussian with sigma and iter unchanged.
            editor.FullSmoothIterativeGaussian(type, sigma, iter, gridNum);

            editor?.EndCommand();

            IsSaved = false;
        }

        public void FullSmoothIDWMesh(int type, double smoothCoefficient, int smoothTimes, int gridNum)
        {
            if (editor == null)
            {
                return;
            }

            editor?.StartCommand();

            // Same pattern as the Gaussian smooth: skipped with no editor, bracketed, and IsSaved
            // cleared.
            editor.FullSmoothIDWMesh(type, smoothCoefficient, smoothTimes, gridNum);

            editor?.EndCommand();

            IsSaved = false;
        }

        public LineVolumnData[] GetStatisVolumn(int volumeMode)
        {
            // Returns an empty array when there is no editor or PointLayerName is null; the
            // statistics themselves come from OtherLineLayerName.
            if (editor == null || PointLayerName == null)
            {
                return new LineVolumnData[0];
            }
            return editor.GetStatisVolumn(OtherLineLayerName, volumeMode);
        }

        public LineVolumnData[] GetContourStatisVolumn()
        {
            if (editor == null || PointLayerName == null)
            {
                return new LineVolumnData[0];
            }
            return editor.GetContourStatisVolumn(OtherLineLayerName, FaultLayerName);
        }

        /// <summary>
        /// 局部拉伸
        /// </summary>
        public void DragShape()
        {
            EnableDrawPolygon(false);

            CommandStatus = OperaCommandType.GridDragShape;
        }

        public void OSGUpdateObjectView()
        {
            if (editor == null)
            {
                return;
            }

            // Stops the timer so no render or status poll runs during the update, and starts it
            // again after EndCommand.
            timerMain.Stop();

            editor?.StartCommand();

            editor.OSGUpdateObjectView();

            updateEditorParProperty();

            IsSaved = false;

            editor?.EndCommand();

            timerMain.Start();
        }

        /// <summary>
        /// Construction mode only: the current EditorParameter values go in as ref arguments, and
        /// whatever GetProperty returns is copied back, keeping the parameter object in step with
        /// the editor.
        /// </summary>
        private void updateEditorParProperty()
        {
            if (editor == null)
            {
                return;
            }

            if (EditorType == 0)
            {
                double contourSpace = EditorParameter.ContourSpace;
                int markStep = EditorParameter.MarkStep;
                double contourMinValue = EditorParameter.ContourMinValue;
                double contourMaxValue = EditorParameter.ContourMaxValue;
                double zMin = EditorParameter.ZMin;
                double zMax = EditorParameter.ZMax;

                GetProperty(ref contourSpace, ref markStep, ref contourMinValue, ref contourMaxValue, ref zMin, ref zMax);

                EditorParameter.ContourSpace = contourSpace;
                EditorParameter.MarkStep = markStep;
                EditorParameter.ContourMinValue = contourMinValue;
                EditorParameter.ContourMaxValue = contourMaxValue;
                EditorParameter.ZMin = zMin;
                EditorParameter.ZMax = zMax;
            }
        }

        /// <summary>
        /// Raised with the new value whenever FaciesValueType actually changes.
        /// </summary>
        public event EventHandler<int> StatusValueChanged;

        /// <summary>
        /// Facies value used by the set-Z brush, the magic wand and the lasso; assigning an equal
        /// value raises no event.
        /// </summary>
        public int FaciesValueType
        {
            get
            {
                return faciesValue;
            }
            set
            {
                if (faciesValue != value)
                {
                    faciesValue = value;
                    OnStatusValueChanged(value);
                }
            }
        }

        /// <summary>
        /// Starts at 0.
        /// </summary>
        private int faciesValue;

        protected virtual void OnStatusValueChanged(int newValue)
        {
            StatusValueChanged?.Invoke(this, newValue);
        }

        /// <summary>
        /// Each facies toggle sets its own tool on true and Unknown on false, whatever tool is
        /// active, so switching one tool off can end another.
        /// </summary>
        public void BrushGetColorState(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridGetFaciesZ;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }

        public void BrushSetCircleZ(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridBrushSetCircleZ;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }

        public void FeatherBrush(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridFeatherBrushCircle;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }

        public void BrushSmoothCircle(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridBrushSmoothCircle;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }

        public void BrushEraseCircle(bool state)
        {
            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridBrushEraseCircle;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }

        public void FaciesMagicWand(bool state)
        {
            // The circle is cleared first because the wand does not draw one while moving.
            editor?.ClearCircle();

            if (state)
            {
                CommandStatusF = OperaCommandType_F.GridFaciesMagicWand;
            }
            else
            {
                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }

        /// <summary>
        /// 取消x，y绘制
        /// </summary>
        /// <param name="enable">true：开启绘制,false:关闭绘制</param>
        public void FaciesEnableDrawPolygon(bool enable)
        {
            // Unlike EnableDrawPolygon, this clears the circle and resets the facies tool only
            // when enabling.
            editor?.EnableDrawPolygon(enable);

            if (enable)
            {
                editor?.ClearCircle();

                CommandStatusF = OperaCommandType_F.Unknown;
            }
        }

        /// <summary>
        /// 多边形Z赋值[聚焦函数]
        /// </summary>
        public void FaciesPolygonLassoZ()
        {
            editor?.StartCommand();

            // Assigns the current FaciesValueType inside the polygon as one command.
            editor?.FaciesPolygonLassoZ(FaciesValueType);

            editor?.EndCommand();
        }

        /// <summary>
        /// 多边形整个图层平滑
        /// </summary>
        public void FaciesPolygonLassoSmooth()
        {
            editor?.StartCommand();

            // Strength is scaled by 0.5, as for the smoothing brush.
            editor?.FaciesPolygonLassoSmooth(KedEditorParameter.Strength * 0.5f);

            editor?.EndCommand();
        }

        /// <summary>
        /// 整个图层平滑
        /// </summary>
        public void FaciesFullImageSmooth()
        {
            editor?.StartCommand();

            editor?.FaciesFullImageSmooth(KedEditorParameter.Strength * 0.5f);

            editor?.EndCommand();
        }

        public void GetColorByZ(double z, ref int r, ref int g, ref int b)
        {
            editor?.GetColorByZ(z, ref r, ref g, ref b);
        }
        public void SetColorByZ(double z, int r, int g, int b)
        {
            editor?.SetColorByZ(z, r, g, b);
        }

        public IntPtr GetFaciesList(ref int count)
        {
            // Returns the editor's native pointer and sets count to the number of entries; an
            // editor must exist.
            return editor.GetFaciesList(ref count);
        }

        protected override void Dispose(bool disposing)
        {
            // The steps run in order: the timer stops so no later tick renders or writes, then the
            // cleared records are written, then the blocks close, and last the editor frees its
            // native data.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (timerMain != null)
            {
                timerMain.Stop();
                timerMain.Enabled = false;
            }

            clearViewStatus();

            // The views and mapped files are released after the final record is written; a reader
            // that still holds a block open keeps that record.
            accessorMousePos?.Dispose();
            accessorViewStatus?.Dispose();
            mmfMousePos?.Dispose();
            mmfViewStatus?.Dispose();
            accessorMousePos = accessorViewStatus = null;
            mmfMousePos = mmfViewStatus = null;

            // After FreeAll the field is set to null, so later calls through ?. do nothing.
            editor?.FreeAll();
            editor = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the designer size and attaches the Load handler and the four mouse handlers;
        /// without this wiring no input reaches the editor and unitX stays 0.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UCMeshEditor
            // 
            this.AutoScaleDimensions = new SizeF(12F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Margin = new Padding(4, 4, 4, 4);
            this.Name = "UCMeshEditor";
            this.Size = new Size(1154, 720);
            this.Load += new EventHandler(this.UCMeshEditor_Load);
            this.MouseDown += new MouseEventHandler(this.UCMeshEditor_MouseDown);
            this.MouseMove += new MouseEventHandler(this.UCMeshEditor_MouseMove);
            this.MouseUp += new MouseEventHandler(this.UCMeshEditor_MouseUp);
            this.MouseWheel += new MouseEventHandler(this.UCMeshEditor_MouseWheel);
            this.ResumeLayout(false);
        }
    }
}
