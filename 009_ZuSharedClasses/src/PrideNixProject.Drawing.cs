/*
 * Routes the film view's pointer input to the active frame's images according to the current tool.
 * Press, move, lift and tap pick by tool between brush strokes through the frame's image editor,
 * shapes added to the drawing layer on lift, area selections kept as a GraphicsPath, bucket fills,
 * and the layer recorder's handler for the main window's selector. Edits open with BeginEdit,
 * which saves undo state once per edit, and close through EndStroke and EditEnded, which commit
 * the layer or stop the chroma engine and reload the thumbnail. Captured-image strokes and cuts
 * are also handed to RecordPaintEdit as replayable actions. Cut, copy, paste and flip keep an
 * image in a private clipboard and float it on the frame until the next commit, and selecting any
 * tool commits that floating image first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZuColor = global::ZuGraphics.ZuColor;
using ZuImage = global::ZuGraphics.ZuImage;
using BrushShape = global::ZuGraphics.ZuBrush.BrushShape;

namespace ZuiOSLib
{
    /// <summary>
    /// The tools that work on the film view: the drawing tab's on the active frame's drawing
    /// layer, the captured-image tab's (retouch) on its captured image through its chroma engine.
    /// The film view hands over its pointer in layer pixels, with the layer pixels per view pixel.
    /// </summary>
    public partial class PrideNixProject
    {
        /// <summary>
        /// The drawing tab's tools; INVALID means none. Other takes its shape from otherShape
        /// rather than from this list.
        /// </summary>
        public enum DrawingTools
        {
            INVALID, Brush, Eraser, FillBucket, Rect, Oval, RightTriangle, IsoscelesTriangle, EquilateralTriangle,
            RightIsoscelesTriangle, RectangularSelectionTool, CircularSelectionTool, AutoColorAreaSelectionTool, Other
        }

        /// <summary>The shape tools' shapes, and the layer's own six the shape pop-out shows.</summary>
        public enum DrawingShapes
        {
            Rectangle, Oval, RightTriangle, IsoscelesTriangle, EquilateralTriangle, RightIsoscelesTriangle,
            Square, Circle, Star, Explode, Arrow, Lightning
        }

        /// <summary>
        /// The captured-image tab's tools; INVALID while a drawing tool or no tool is on.
        /// </summary>
        public enum ChromaTools { INVALID, ChromaRubber, ReplaceChroma, MagicRubber, RectSelect, LassoSelect, MagicWandSelect }

        /// <summary>The drawing tab's settings, read when a tool needs them.</summary>
        public Func<int> GetFillTolerance;
        /// <summary>
        /// Each of these may be left null, and the readers then fall back: line width 1, fill mode
        /// Both, foreground black, shape fill white, bucket colour black and fill tolerance 50.
        /// </summary>
        public Func<int> GetShapeLineWidth;
        public Func<DrawingLayer.ShapeFillMode> GetShapeFillMode;
        public Func<ZuColor> GetBrushForegroundColor;
        public Func<ZuColor> GetBrushBackgroundColor;
        /// <summary>The main window's selector takes the press while the drawing tab's rectangular selection is on.</summary>
        public Action<global::ZuGraphics.PointF> SelectorPressOnFilmView;
        /// <summary>
        /// Raised only when a press starts a brush or eraser stroke, not for shapes, fills or
        /// selections.
        /// </summary>
        public event EventHandler DrawingEventStarted;

        /// <summary>
        /// A tool with no stored setting starts at size 20, fuzziness 0.5 and the enum's default
        /// shape.
        /// </summary>
        class BrushSetting { public int Size = 20; public double Fuzzy = 0.5; public BrushShape Shape; }

        /// <summary>
        /// Keyed by the boxed tool enum. Boxed enums of different types never compare equal, so a
        /// drawing tool and a chroma tool with the same number keep separate settings.
        /// </summary>
        readonly Dictionary<object, BrushSetting> brushSettings = new Dictionary<object, BrushSetting>();
        ImageType currentImageEditMode = ImageType.None;
        DrawingTools currentDrawingTool = DrawingTools.INVALID;
        ChromaTools currentChromaTool = ChromaTools.INVALID;
        /// <summary>
        /// Colour tolerance for the magic wand and the colour-area selection, used on tap.
        /// </summary>
        byte magicWandTolerance = 50;
        /// <summary>
        /// A 32bpp copy owned here, disposed when replaced, and handed out only as fresh copies.
        /// </summary>
        Bitmap magicRubberSource;
        bool waitingForMagicRubberSource;
        /// <summary>
        /// Non-null only between a brush press and EndStroke, so it also marks a stroke in
        /// progress.
        /// </summary>
        IxbeRix.ZuBrush strokeBrush;
        /// <summary>
        /// Every point of the current stroke, kept so a captured-image stroke can be replayed when
        /// the stroke ends.
        /// </summary>
        List<Point> strokePoints;
        /// <summary>
        /// Both are in layer pixels: where the pointer went down, and where it was at the last move
        /// or hover.
        /// </summary>
        PointF pressPoint, lastPoint;
        /// <summary>
        /// Layer pixels per view pixel from the last press; it scales the brush so its width stays
        /// in view pixels.
        /// </summary>
        double toolScale = 1;
        /// <summary>
        /// editing is set by BeginEdit and cleared by EditEnded, so undo state is saved once per
        /// edit. draggingSelection is true while a press that began inside the floating image moves
        /// it.
        /// </summary>
        bool editing, draggingSelection;
        /// <summary>
        /// Non-null only while an area selection is being dragged, which is what lets a move update
        /// the area.
        /// </summary>
        List<PointF> lassoPoints;
        /// <summary>
        /// Owned here; every replacement goes through ClearSelectionArea or a method that calls it,
        /// so the old path is disposed first.
        /// </summary>
        GraphicsPath selectionPath;
        Image clipboardImage;
        /// <summary>
        /// clipboardRect is the bounds of the last selection edited and gives pasted images their
        /// place. floatingRect is where the floating image sits and is moved by drags.
        /// </summary>
        RectangleF clipboardRect, floatingRect;
        /// <summary>
        /// Cached, and rebuilt by ActiveLayerRecorder when the active frame's layer changes. While
        /// its Handler is set, moves, lifts and taps go to that handler.
        /// </summary>
        LayerUndoRecorder layerRecorder;
        /// <summary>The shape tab's pick among the layer's own six shapes, which come as the tool Other.</summary>
        DrawingShapes? otherShape;

        public ImageType CurrentImageEditMode { get { return currentImageEditMode; } }
        /// <summary>
        /// True whenever either tab's tool is chosen, since each chooser sets the edit mode.
        /// </summary>
        public bool IsUsingFilmViewTool { get { return currentImageEditMode != ImageType.None; } }
        /// <summary>Playback shows the preview-size images, which the tools don't edit.</summary>
        public bool ShouldDisplayLowResImages { get { return IsPlaying; } }
        /// <summary>A brush or shape is being drawn on the active frame.</summary>
        public bool DrawingOnActiveFrame { get; private set; }

        /// <summary>
        /// The old tool is ended before the new one is set, so a floating selection is committed
        /// under the old mode. The other tab's tool is reset, which keeps at most one of the two
        /// enums set.
        /// </summary>
        public void UserSelectDrawingTool(DrawingTools tool)
        {
            EndTool();
            currentDrawingTool = tool;
            otherShape = null;
            currentChromaTool = ChromaTools.INVALID;
            currentImageEditMode = ImageType.Drawing;
        }

        /// <summary>
        /// The one-tool overload is called first because it clears otherShape.
        /// </summary>
        public void UserSelectDrawingTool(DrawingTools tool, DrawingShapes shape)
        {
            UserSelectDrawingTool(tool);
            otherShape = shape;
        }

        public void UserSelectChromaTool(ChromaTools tool)
        {
            // Same order as the drawing chooser: end the old tool, then switch to the captured
            // image's mode.
            EndTool();
            currentChromaTool = tool;
            currentDrawingTool = DrawingTools.INVALID;
            currentImageEditMode = ImageType.Captured;
        }

        /// <summary>The pasted or moved selection goes into the image and the frame's editing ends.</summary>
        public void UserDeselectTool()
        {
            // The tool is ended before the mode goes to None, because committing a floating
            // selection needs the current state.
            EndTool();
            currentDrawingTool = DrawingTools.INVALID;
            currentChromaTool = ChromaTools.INVALID;
            currentImageEditMode = ImageType.None;
            AnimationFrame frame = ActivePlaybackFrame;
            // The frame's drawing mode is closed only when it is on.
            if (frame != null && frame.InDrawingMode)
                frame.StopDrawingMode();
        }

        /// <summary>Readies the active frame for the captured-image tools when their tab shows.</summary>
        public void UserInitDrawingOnFilmView()
        {
            // Only refreshes the view; the active editor is fetched when a press needs it.
            RefreshFilmView();
        }

        /// <summary>
        /// The floating image is committed before the area is cleared; both are needed before a
        /// tool change.
        /// </summary>
        void EndTool()
        {
            CommitFloatingSelection();
            ClearSelectionArea();
        }

        #region Brushes
        /// <summary>
        /// In captured mode settings are keyed by the chroma tool, otherwise by the drawing tool,
        /// which is INVALID when no tool is on.
        /// </summary>
        BrushSetting CurrentBrushSetting
        {
            get { return BrushSettingFor(currentImageEditMode == ImageType.Captured ? (object)currentChromaTool : currentDrawingTool); }
        }

        /// <summary>
        /// A missing entry is created with defaults and stored, so this never returns null.
        /// </summary>
        BrushSetting BrushSettingFor(object tool)
        {
            BrushSetting s;
            if (!brushSettings.TryGetValue(tool, out s))
                brushSettings[tool] = s = new BrushSetting();
            return s;
        }

        /// <summary>
        /// These three change the current tool's setting only; other tools keep theirs.
        /// </summary>
        public void UserChangeBrushSize(int size) { CurrentBrushSetting.Size = size; }
        public void UserChangeBrushFuzzy(double fuzzy) { CurrentBrushSetting.Fuzzy = fuzzy; }
        public void UserChangeBrushShape(BrushShape shape) { CurrentBrushSetting.Shape = shape; }

        /// <summary>
        /// The image is returned only for the magic rubber with a source loaded, and it is a new
        /// copy the caller owns.
        /// </summary>
        public void GetBrushSettings(ChromaTools tool, out int width, out double fuzzy, out BrushShape shape, out ZuImage magicRubberSourceImage)
        {
            BrushSetting s = BrushSettingFor(tool);
            width = s.Size;
            fuzzy = s.Fuzzy;
            shape = s.Shape;
            magicRubberSourceImage = tool == ChromaTools.MagicRubber && magicRubberSource != null ? new ZuImage(new Bitmap(magicRubberSource)) : null;
        }

        public void GetBrushSettings(DrawingTools tool, out int width, out double fuzzy)
        {
            BrushSetting s = BrushSettingFor(tool);
            width = s.Size;
            fuzzy = s.Fuzzy;
        }

        /// <summary>
        /// The brush at the current tool's settings, its width in view pixels. IxbeRix draws
        /// circles and squares; the triangle is drawn as a circle.
        /// </summary>
        IxbeRix.ZuBrush MakeBrush()
        {
            BrushSetting s = CurrentBrushSetting;
            IxbeRix.ZuBrush.BrushMode mode = IxbeRix.ZuBrush.BrushMode.Normal;
            // Only one of the two tool enums is set at a time, so at most one of these branches
            // can apply.
            if (currentDrawingTool == DrawingTools.Eraser || currentChromaTool == ChromaTools.ChromaRubber)
                mode = IxbeRix.ZuBrush.BrushMode.Rubber;
            else if (currentChromaTool == ChromaTools.ReplaceChroma)
                mode = IxbeRix.ZuBrush.BrushMode.Replacer;
            else if (currentChromaTool == ChromaTools.MagicRubber)
                mode = IxbeRix.ZuBrush.BrushMode.Magic;
            // The radius is half the size in view pixels times layer pixels per view pixel, at
            // least 1. Size 20 at scale 0.5 gives 5; size 1 at scale 1 gives 0, raised to 1. Any
            // shape but Square becomes a circle.
            IxbeRix.ZuBrush brush = new IxbeRix.ZuBrush(Math.Max(1, (int)(s.Size * toolScale / 2)), s.Fuzzy, mode,
                s.Shape == BrushShape.Square ? IxbeRix.ZuBrush.BrushShape.Square : IxbeRix.ZuBrush.BrushShape.Circle);
            // Only the normal brush gets a colour; the rubber, replacer and magic modes don't use
            // the foreground.
            if (mode == IxbeRix.ZuBrush.BrushMode.Normal)
                brush.BrushColor = GetBrushForegroundColor != null ? (Color)GetBrushForegroundColor() : Color.Black;
            // The brush gets its own copy, so replacing or disposing magicRubberSource leaves a
            // live brush alone.
            if (mode == IxbeRix.ZuBrush.BrushMode.Magic && magicRubberSource != null)
                brush.SetMagicSourceImage(new Bitmap(magicRubberSource));
            return brush;
        }

        public Action<ZuImage> MagicRubberFrameSelected;
        public bool MagicRubberHasImageLoaded { get { return magicRubberSource != null; } }

        /// <summary>
        /// The next frame the user goes to on the timeline gives the magic rubber its source; the
        /// play cursor then comes back to the frame being retouched.
        /// </summary>
        public void StartWaitingForMagicRubberSourceSelection()
        {
            // The frame being retouched is taken before the guard, while the play cursor is still
            // on it.
            AnimationFrame editFrame = ActivePlaybackFrame;
            // Only one wait runs at a time; a second call keeps the first handler.
            if (waitingForMagicRubberSource)
                return;
            waitingForMagicRubberSource = true;
            // Declared null first so the lambda can refer to itself and unsubscribe.
            Action picked = null;
            picked = () =>
            {
                AnimationFrame source = ActivePlaybackFrame;
                // Changes to the retouched frame, to no frame, or to a frame without a captured
                // image leave the handler waiting.
                if (source == editFrame || source == null || !source.HasCapturedImage)
                    return;
                // The handler unsubscribes before going back, so the return to editFrame doesn't
                // run it again.
                CurrentFrameChanged -= picked;
                waitingForMagicRubberSource = false;
                if (magicRubberSource != null)
                    magicRubberSource.Dispose();
                // The captured image is copied before being made 32bpp and disposed when the block
                // ends; only the converted copy is kept.
                using (Bitmap b = source.GetCapturedImage())
                    magicRubberSource = (Bitmap)IxbeRix.ZuPixelWriter.MakeImage32BPP(new Bitmap(b));
                if (editFrame != null)
                    GotoFrame(editFrame);
                // Listeners get a separate copy, so they can dispose it without touching the kept
                // source.
                if (MagicRubberFrameSelected != null)
                    MagicRubberFrameSelected(new ZuImage(new Bitmap(magicRubberSource)));
            };
            CurrentFrameChanged += picked;
        }
        #endregion

        #region Film view input
        /// <summary>
        /// Null when there is no active frame or no tool; otherwise the editor for the current
        /// mode's image.
        /// </summary>
        IxbeRix.ImageEditorBase ActiveEditor
        {
            get
            {
                AnimationFrame frame = ActivePlaybackFrame;
                if (frame == null || currentImageEditMode == ImageType.None)
                    return null;
                return GetActiveFrameImageEditor(currentImageEditMode, true);
            }
        }

        /// <summary>The recorder of the active frame's drawing layer, for the main window's selector.</summary>
        public LayerUndoRecorder ActiveLayerRecorder
        {
            get
            {
                // Null when there is no active frame; the frame's layer is fetched through
                // GetDrawingLayer.
                DrawingLayer layer = ActivePlaybackFrame == null ? null : GetDrawingLayer(ActivePlaybackFrame, true);
                if (layer == null)
                    return null;
                // The recorder is reused while the layer is the same object, so a handler set on
                // it survives between pointer events.
                if (layerRecorder == null || layerRecorder.Layer != layer)
                    layerRecorder = new LayerUndoRecorder(this, layer);
                return layerRecorder;
            }
        }

        bool IsBrushTool
        {
            get
            {
                return currentDrawingTool == DrawingTools.Brush || currentDrawingTool == DrawingTools.Eraser ||
                    currentChromaTool == ChromaTools.ChromaRubber || currentChromaTool == ChromaTools.ReplaceChroma || currentChromaTool == ChromaTools.MagicRubber;
            }
        }

        /// <summary>
        /// The shape a lift should add, or null for tools that draw no shape. Other yields
        /// otherShape, which is null unless the shape overload set it.
        /// </summary>
        DrawingShapes? ToolShape
        {
            get
            {
                switch (currentDrawingTool)
                {
                    case DrawingTools.Rect: return DrawingShapes.Rectangle;
                    case DrawingTools.Oval: return DrawingShapes.Oval;
                    case DrawingTools.RightTriangle: return DrawingShapes.RightTriangle;
                    case DrawingTools.IsoscelesTriangle: return DrawingShapes.IsoscelesTriangle;
                    case DrawingTools.EquilateralTriangle: return DrawingShapes.EquilateralTriangle;
                    case DrawingTools.RightIsoscelesTriangle: return DrawingShapes.RightIsoscelesTriangle;
                    case DrawingTools.Other: return otherShape;
                }
                return null;
            }
        }

        /// <summary>
        /// Rectangular, circular, rectangle and lasso only; the magic wand and colour-area tools
        /// select on tap.
        /// </summary>
        bool IsAreaSelectionTool
        {
            get
            {
                return currentDrawingTool == DrawingTools.RectangularSelectionTool || currentDrawingTool == DrawingTools.CircularSelectionTool ||
                    currentChromaTool == ChromaTools.RectSelect || currentChromaTool == ChromaTools.LassoSelect;
            }
        }

        /// <summary>True when the view should keep the pointer until the lift.</summary>
        public bool UserPressOnFilmView(global::ZuGraphics.PointF location, global::ZuGraphics.SizeF viewSize, double scale, global::ZuGraphics.PointF screenLocation)
        {
            // Returns false without touching state when no tool is on, there is no frame, playback
            // runs or the frame's image access is locked.
            AnimationFrame frame = ActivePlaybackFrame;
            if (!IsUsingFilmViewTool || frame == null || IsPlaying || frame.LockedImageAccess)
                return false;
            PointF p = location;
            toolScale = scale;
            pressPoint = lastPoint = p;
            // HasSelectionImage is checked first because floatingRect keeps its last value after a
            // commit.
            if (frame.HasSelectionImage && floatingRect.Contains(p))
            {
                draggingSelection = true;
                return true;
            }
            // A press anywhere else commits the floating image before the tool acts.
            CommitFloatingSelection();
            if (currentDrawingTool == DrawingTools.RectangularSelectionTool && SelectorPressOnFilmView != null)
            {
                // With the selector hooked up, the rectangular selection tool leaves all later
                // input to it.
                SelectorPressOnFilmView(location);
                return true;
            }
            if (IsBrushTool)
            {
                // The undo state is saved before the first dot goes onto the image.
                BeginEdit();
                strokeBrush = MakeBrush();
                // The press point is the stroke's first point, drawn as a dot; later moves add
                // line segments from it.
                strokePoints = new List<Point> { Point.Round(p) };
                ActiveEditor.DrawBrush(strokeBrush, Point.Round(p));
                DrawingOnActiveFrame = true;
                if (DrawingEventStarted != null)
                    DrawingEventStarted(this, EventArgs.Empty);
            }
            else if (ToolShape != null)
            {
                // Nothing is drawn yet; the preview comes from GetCurrentSelectionImage and the
                // shape is added on lift.
                DrawingOnActiveFrame = true;
            }
            else if (IsAreaSelectionTool)
            {
                lassoPoints = new List<PointF> { p };
                // The area starts empty, at the press point, and grows with moves.
                SetSelectionArea(p, p);
            }
            // True even for tools that act only on tap, such as the fill bucket, so the view keeps
            // the pointer until the lift.
            return true;
        }

        public void UserTouchMoveOverFilmView(global::ZuGraphics.PointF location, global::ZuGraphics.PointF clippedLocation, global::ZuGraphics.PointF unProcessedLocation, global::ZuGraphics.PointF unProcessedClippedLocation, double scale, bool ctrlDown)
        {
            PointF p = location;
            LayerUndoRecorder rec = layerRecorder;
            // The first matching case wins: recorder handler, then drag of the floating image,
            // brush stroke, lasso, and rectangle or ellipse area.
            if (rec != null && rec.Handler != null)
                rec.Handler.MouseMove(new AbstractActionInfo { Location = p });
            else if (draggingSelection)
                floatingRect.Offset(p.X - lastPoint.X, p.Y - lastPoint.Y);
            else if (strokeBrush != null && ActivePlaybackFrame != null)
            {
                // Each move draws only the segment from the last point, so the stroke stays
                // unbroken whatever the move rate.
                ActiveEditor.DrawLine(strokeBrush, Point.Round(lastPoint), Point.Round(p));
                strokePoints.Add(Point.Round(p));
            }
            else if (currentChromaTool == ChromaTools.LassoSelect && lassoPoints != null)
            {
                lassoPoints.Add(p);
                ClearSelectionArea();
                selectionPath = new GraphicsPath();
                selectionPath.AddPolygon(lassoPoints.ToArray());
            }
            else if (IsAreaSelectionTool && lassoPoints != null)
                SetSelectionArea(pressPoint, p);
            // Updated for every case, so the next move's segment and offset start here.
            lastPoint = p;
            if (RefreshPartialFilmView != null)
                RefreshPartialFilmView(RefreshFilmViewMode.FullRefresh);
        }

        /// <summary>The pointer hovering, no button down: nothing changes but the brush outline's place.</summary>
        public void UserMoveOverFilmView(global::ZuGraphics.PointF location, double scale)
        {
            lastPoint = location;
        }

        public void UserLiftOffFilmView(global::ZuGraphics.PointF location, global::ZuGraphics.PointF physicalLocation, global::ZuGraphics.PointF unConvertedLocation, global::ZuGraphics.PointF unConvertedPhysicalLocation, double scale)
        {
            PointF p = location;
            LayerUndoRecorder rec = layerRecorder;
            // The recorder's handler takes the lift and nothing else runs, so no stroke ends here.
            if (rec != null && rec.Handler != null)
            {
                rec.Handler.MouseLeftUp(new AbstractActionInfo { Location = p });
                return;
            }
            // The lift point is sent as a last move, so the stroke's final segment is drawn before
            // it ends.
            UserTouchMoveOverFilmView(location, location, unConvertedLocation, unConvertedLocation, scale, false);
            DrawingShapes? shape = ToolShape;
            // A lift at the press point adds no shape.
            if (shape != null && ActivePlaybackFrame != null && p != pressPoint)
            {
                BeginEdit();
                ZuColor line = GetBrushForegroundColor != null ? GetBrushForegroundColor() : (ZuColor)Color.Black;
                ZuColor fill = GetBrushBackgroundColor != null ? GetBrushBackgroundColor() : (ZuColor)Color.White;
                // Bounds are sorted from the two corners: press (50,40) and lift (10,70) give left
                // 10, top 40, right 50, bottom 70, a 40 by 30 box. The line width is in view
                // pixels times layer pixels per view pixel, so width 4 at scale 2 is 8.
                GetDrawingLayer(ActivePlaybackFrame, true).AddShape(new DrawingLayer.Shape
                {
                    Type = shape.Value,
                    Bounds = RectangleF.FromLTRB(Math.Min(pressPoint.X, p.X), Math.Min(pressPoint.Y, p.Y), Math.Max(pressPoint.X, p.X), Math.Max(pressPoint.Y, p.Y)),
                    LineColour = line,
                    FillColour = fill,
                    LineWidth = (float)((GetShapeLineWidth != null ? GetShapeLineWidth() : 1) * scale),
                    FillMode = GetShapeFillMode != null ? GetShapeFillMode() : DrawingLayer.ShapeFillMode.Both,
                });
            }
            // Runs for every tool that reaches the lift, ending any stroke, drag or area drag.
            EndStroke();
        }

        /// <summary>A press and lift without a drag: picks a key colour, fills, or selects by colour.</summary>
        public void UserTapOnFilmview(global::ZuGraphics.PointF location, global::ZuGraphics.PointF unConvertedLocation, global::ZuGraphics.SizeF viewSize, double scale)
        {
            Point p = Point.Round(location);
            LayerUndoRecorder rec = layerRecorder;
            AnimationFrame frame = ActivePlaybackFrame;
            // The first match wins: recorder handler, then a waiting chroma key pick, which works
            // with no tool chosen, then the tools.
            if (rec != null && rec.Handler != null)
                rec.Handler.MouseLeftUp(new AbstractActionInfo { Location = location });
            else if (waitingForChromaKeyColour)
                PickChromaKeyColour(p);
            else if (frame == null || !IsUsingFilmViewTool)
                return;
            else if (currentDrawingTool == DrawingTools.FillBucket)
            {
                // BeginEdit and the EndStroke below make the fill one undoable edit.
                BeginEdit();
                DrawingLayer layer = GetDrawingLayer(frame, true);
                // Shapes become pixels first so the fill sees them. The tolerance is capped at 255
                // to fit a byte, so 300 becomes 255.
                layer.FlattenShapes();
                layer.Fill(GetBrushBackgroundColor != null ? (Color)GetBrushBackgroundColor() : Color.Black, p, (byte)Math.Min(255, GetFillTolerance != null ? GetFillTolerance() : 50));
            }
            else if (currentDrawingTool == DrawingTools.AutoColorAreaSelectionTool || currentChromaTool == ChromaTools.MagicWandSelect)
            {
                // The wand's path replaces any earlier selection.
                ClearSelectionArea();
                IxbeRix.ImageEditorBase editor = ActiveEditor;
                selectionPath = editor.MagicWandSelect(p, editor.FullSize, magicWandTolerance, ImageResizeMode);
            }
            else if (IsAreaSelectionTool)
                ClearSelectionArea();
            // Reached by every branch except the early return, the recorder and key-pick branches
            // included.
            EndStroke();
        }

        /// <summary>Undo first gets the image as it was; shapes stop being shapes when pixels are edited.</summary>
        void BeginEdit()
        {
            // Only the first call of an edit saves undo state; EditEnded clears the flag.
            if (editing)
                return;
            editing = true;
            // The undo type follows the mode: captured-image edits and drawing edits are saved as
            // different kinds.
            SaveStateForUndo(currentImageEditMode == ImageType.Captured ? UndoActionType.CapturedImage : UndoActionType.Drawing, LocalizeTools.GetString("Drawing"), null);
            // Pixel tools on the drawing layer flatten its shapes first; shape tools keep the
            // shapes live.
            if (currentImageEditMode == ImageType.Drawing && ToolShape == null)
                GetDrawingLayer(ActivePlaybackFrame, true).FlattenShapes();
        }

        void EndStroke()
        {
            DrawingOnActiveFrame = false;
            draggingSelection = false;
            lassoPoints = null;
            // Captured-image strokes are handed on with local copies of the brush and points,
            // since the fields are reset below. The replay draws the first point as a dot and then
            // each segment, as the live stroke did.
            if (strokeBrush != null && currentImageEditMode == ImageType.Captured)
            {
                IxbeRix.ZuBrush brush = strokeBrush;
                Point[] points = strokePoints.ToArray();
                RecordPaintEdit(ActivePlaybackFrame, e =>
                {
                    e.DrawBrush(brush, points[0]);
                    for (int i = 1; i < points.Length; i++)
                        e.DrawLine(brush, points[i - 1], points[i]);
                });
            }
            strokeBrush = null;
            // Only an edit opened by BeginEdit is closed; the view is refreshed either way.
            if (editing)
                EditEnded(ActivePlaybackFrame);
            RefreshFilmView();
        }

        /// <summary>The edit is written to the frame's files, its thumbnail made again and the tab's whole-clip button readied.</summary>
        void EditEnded(AnimationFrame frame)
        {
            // The flag is cleared before the null check, so the next edit saves undo state even
            // without a frame.
            editing = false;
            if (frame == null)
                return;
            // The captured image's chroma engine is stopped and its action offered as a paint
            // action. The drawing layer is committed and offered for the whole clip.
            if (currentImageEditMode == ImageType.Captured)
            {
                frame.StopChromaEngine();
                frame.LoadThumbnailImage(true);
                SetLastWholeClipAction(WholeClipActionDisplayMode.Paint, frame);
            }
            else
            {
                frame.CommitDrawingLayer();
                frame.LoadThumbnailImage(true);
                SetLastWholeClipAction(WholeClipActionDisplayMode.WholeClip, frame);
            }
        }

        /// <summary>The shapes of the layers being drawn on, by the undo state that holds the layer's image.</summary>
        readonly Dictionary<Guid, DrawingLayer> undoShapes = new Dictionary<Guid, DrawingLayer>();
        /// <summary>The shapes that came back with the images an undo or redo set, by frame.</summary>
        readonly Dictionary<AnimationFrame, DrawingLayer> undoneShapes = new Dictionary<AnimationFrame, DrawingLayer>();

        /// <summary>
        /// Kept only when the frame is in drawing mode and its layer has shapes. A duplicate is
        /// stored, so later edits leave the kept shapes as they were.
        /// </summary>
        void KeepShapesForUndo(AnimationFrame frame, Guid undoImageID)
        {
            if (frame.InDrawingMode && frame.GetDrawingLayer(true, false).Shapes.Count > 0)
                undoShapes[undoImageID] = frame.GetDrawingLayer(true, false).CreateDuplicate();
        }

        /// <summary>
        /// The entry moves to the frame and is removed either way, so a second take for the same ID
        /// finds nothing.
        /// </summary>
        void TakeShapesFromUndo(AnimationFrame frame, Guid undoImageID)
        {
            DrawingLayer kept;
            if (undoShapes.TryGetValue(undoImageID, out kept))
                undoneShapes[frame] = kept;
            undoShapes.Remove(undoImageID);
        }

        /// <summary>
        /// Going to the frame closes its layer, so once undo or redo has gone there, the frame's
        /// layer is opened again with the shapes that were on it with that image.
        /// </summary>
        void RestoreUndoneShapes()
        {
            // Only the active frame gets its shapes back; entries for other frames are dropped by
            // the Clear.
            foreach (KeyValuePair<AnimationFrame, DrawingLayer> kept in undoneShapes)
                if (kept.Key == ActivePlaybackFrame)
                    GetDrawingLayer(kept.Key, true).TakeShapes(kept.Value);
            undoneShapes.Clear();
        }

        /// <summary>A shape the selector changed is kept in the frame's files.</summary>
        internal void DrawingLayerEdited(DrawingLayer layer)
        {
            // Like the drawing branch of EditEnded, but it leaves the editing flag alone and
            // refreshes the view.
            AnimationFrame frame = layer.ParentFrame;
            frame.CommitDrawingLayer();
            frame.LoadThumbnailImage(true);
            SetLastWholeClipAction(WholeClipActionDisplayMode.WholeClip, frame);
            RefreshFilmView();
        }
        #endregion

        #region Selection
        /// <summary>The area between two corners, a rectangle or, with the circular tool, an ellipse.</summary>
        internal void SetSelectionArea(PointF a, PointF b)
        {
            // The old path is disposed first. The corners are sorted, so they may come in any
            // order; equal corners give an empty area, as on a press.
            ClearSelectionArea();
            RectangleF r = RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
            selectionPath = new GraphicsPath();
            // Only the drawing tab's circular tool makes an ellipse; every other tool, the chroma
            // ones included, gets a rectangle.
            if (currentDrawingTool == DrawingTools.CircularSelectionTool)
                selectionPath.AddEllipse(r);
            else
                selectionPath.AddRectangle(r);
        }

        void ClearSelectionArea()
        {
            if (selectionPath != null)
                selectionPath.Dispose();
            selectionPath = null;
        }

        public byte GetMagicWandTolerance() { return magicWandTolerance; }
        public void UserChangeMagicWandTolerance(byte tolerance) { magicWandTolerance = tolerance; }

        /// <summary>
        /// Returns the image taken out of the selected area, or null.
        /// </summary>
        delegate Image SelectionEdit(IxbeRix.ImageEditorBase editor, GraphicsPath path, Size size);

        /// <summary>Runs a cut, copy or clear on the selected area of the active image; null when nothing is selected.</summary>
        Image EditSelection(SelectionEdit edit, bool changesImage, bool record = false)
        {
            IxbeRix.ImageEditorBase editor = ActiveEditor;
            // Nothing selected, or no editor: null, without opening an edit.
            if (editor == null || selectionPath == null)
                return null;
            if (changesImage)
                BeginEdit();
            Image img = edit(editor, selectionPath, editor.FullSize);
            // Set even for a clear, so a later paste goes where the last selection was.
            clipboardRect = selectionPath.GetBounds();
            if (record && currentImageEditMode == ImageType.Captured)
            {
                // The path is cloned because the field is disposed when the selection is cleared.
                // The replay disposes the image it gets back, since only the pixel change matters
                // there.
                GraphicsPath path = (GraphicsPath)selectionPath.Clone();
                RecordPaintEdit(ActivePlaybackFrame, e => { Image i = edit(e, path, e.FullSize); if (i != null) i.Dispose(); });
            }
            // EndStroke closes the edit and refreshes the view.
            if (changesImage)
                EndStroke();
            return img;
        }

        void ToClipboard(Image img)
        {
            // A null image, from nothing selected, leaves the old clipboard in place.
            if (img == null)
                return;
            // The old clipboard image is disposed, since this class owns it.
            if (clipboardImage != null)
                clipboardImage.Dispose();
            clipboardImage = img;
        }

        public void UserCopyCurrentSelection()
        {
            CommitFloatingSelection();
            // A copy doesn't change the image, so no undo state is saved and nothing is recorded.
            ToClipboard(EditSelection((e, p, s) => e.CopySelection(p, s, ImageResizeMode), false));
        }

        /// <summary>A captured image's cut area is keyed out, a drawing's made clear.</summary>
        public void UserCutCurrentSelection()
        {
            CommitFloatingSelection();
            // The chroma engine's cut takes no resize mode; other editors get ImageResizeMode.
            ToClipboard(EditSelection((e, p, s) => e is ChromaEngine ? ((ChromaEngine)e).CutSelection(p, s) : e.CutSelection(p, s, ImageResizeMode), true, true));
        }

        public void UserDeleteCurrentSelection()
        {
            CommitFloatingSelection();
            // The cleared pixels' image, if any, is returned but not kept.
            EditSelection((e, p, s) => e.ClearSelection(p, s, ImageResizeMode), true, true);
        }

        /// <summary>The copied image floats where it was copied from until the next press elsewhere.</summary>
        public void UserPasteCurrentSelection()
        {
            // A copy is floated, so the clipboard stays for further pastes.
            if (clipboardImage != null)
                Float(new Bitmap(clipboardImage), clipboardRect.Location);
        }

        /// <summary>
        /// Flips the floating image, lifting the selected area out first when nothing floats.
        /// </summary>
        public void UserFlipHoriztonallyCurrentSelection() { FlipSelection(RotateFlipType.RotateNoneFlipX); }
        public void UserFlipVerticallyCurrentSelection() { FlipSelection(RotateFlipType.RotateNoneFlipY); }

        /// <summary>A selected area is lifted out of the image first, so the flip turns it in place.</summary>
        void FlipSelection(RotateFlipType flip)
        {
            // With no floating image the selected area is cut out and floated at its bounds; with
            // no selection either, nothing happens.
            AnimationFrame frame = ActivePlaybackFrame;
            if (frame == null)
                return;
            if (!frame.HasSelectionImage)
            {
                Image lifted = EditSelection((e, p, s) => e.CutSelection(p, s, ImageResizeMode), true);
                if (lifted == null)
                    return;
                Float(lifted, clipboardRect.Location);
            }
            frame.FlipSelectionImage(flip);
            RefreshFilmView();
        }

        /// <summary>An image file becomes a floating selection in the middle of the drawing.</summary>
        public void UserImportSelectionImage(string filename)
        {
            // The image is centred on the layer: a 400 by 300 image on a 1920 by 1080 layer sits
            // at (760, 390). The mode is set to Drawing and stays so.
            AnimationFrame frame = ActivePlaybackFrame;
            if (frame == null)
                return;
            Image img = new Bitmap(IxbeRix.ZuGraphics.LoadImage(filename));
            Size layer = GetDrawingLayer(frame, true).FullSize;
            currentImageEditMode = ImageType.Drawing;
            Float(img, new PointF((layer.Width - img.Width) / 2f, (layer.Height - img.Height) / 2f));
        }

        /// <summary>
        /// Any earlier floating image is committed first. The new one is tied to the current mode's
        /// image and covers a box of its own size at the location.
        /// </summary>
        void Float(Image img, PointF location)
        {
            CommitFloatingSelection();
            AnimationFrame frame = ActivePlaybackFrame;
            frame.SetSelectionImage(img, currentImageEditMode);
            floatingRect = new RectangleF(location, img.Size);
            RefreshFilmView();
        }

        void CommitFloatingSelection()
        {
            AnimationFrame frame = ActivePlaybackFrame;
            if (frame == null || !frame.HasSelectionImage)
                return;
            // The mode is switched to the floating image's type for the commit, so BeginEdit and
            // EditEnded save and commit that image, and is restored afterwards.
            ImageType mode = currentImageEditMode;
            currentImageEditMode = frame.SelectionType;
            BeginEdit();
            using (GraphicsPath p = new GraphicsPath())
            {
                // The floating box as a path tells the frame where the image goes.
                p.AddRectangle(floatingRect);
                frame.CommitSelection(GetActiveFrameImageEditor(frame.SelectionType, true).FullSize, p);
            }
            EditEnded(frame);
            currentImageEditMode = mode;
        }

        /// <summary>Something of the selection, a floating image or a shape being drawn, is on the film view.</summary>
        public bool ShouldDrawFilmViewSelection
        {
            get
            {
                AnimationFrame frame = ActivePlaybackFrame;
                // Any of a selection path, a floating image or a shape being dragged.
                return selectionPath != null || (frame != null && frame.HasSelectionImage) || (DrawingOnActiveFrame && ToolShape != null);
            }
        }

        /// <summary>
        /// The selection drawn at the view's size: mapping takes layer pixels to view pixels, and
        /// lines are lineScale view pixels wide.
        /// </summary>
        public SelectionGraphics GetCurrentSelectionImage(global::ZuGraphics.SizeF viewSize, double lineScale, global::ZuGraphics.PointF mouse, global::ZuGraphics.ZuMatrix mapping)
        {
            // Null when there is nothing to draw; otherwise a bitmap at least 1 by 1 that the
            // caller must dispose.
            if (!ShouldDrawFilmViewSelection)
                return null;
            Bitmap img = new Bitmap(Math.Max(1, (int)viewSize.Width), Math.Max(1, (int)viewSize.Height));
            using (Graphics g = Graphics.FromImage(img))
            using (Pen pen = new Pen(Color.White, (float)(2 * lineScale)) { DashStyle = DashStyle.Dash })
            {
                // Drawing happens in layer pixels. The pen is scaled by the inverse of the
                // horizontal scale so its width stays in view pixels: with mapping scale 4 and
                // lineScale 1, the 2-pixel pen is 0.5 in layer pixels and shows 2 view pixels
                // wide.
                g.Transform = mapping;
                pen.ScaleTransform(1 / g.Transform.Elements[0], 1 / g.Transform.Elements[0]);
                AnimationFrame frame = ActivePlaybackFrame;
                if (frame != null && frame.HasSelectionImage)
                {
                    g.DrawImage(frame.SelectionImage, floatingRect);
                    g.DrawRectangle(pen, floatingRect.X, floatingRect.Y, floatingRect.Width, floatingRect.Height);
                }
                if (selectionPath != null)
                    g.DrawPath(pen, selectionPath);
                // The shape preview runs from the press point to the last point, the same corners
                // the lift uses.
                if (DrawingOnActiveFrame && ToolShape != null)
                    using (GraphicsPath shape = DrawingLayer.GetPath(pressPoint, lastPoint, ToolShape.Value))
                        g.DrawPath(pen, shape);
            }
            return new SelectionGraphics(img);
        }

        /// <summary>The selection drawing the film view shows and then disposes.</summary>
        public class SelectionGraphics : global::ZuGraphics.CachedGraphics
        {
            /// <summary>
            /// Holds the bitmap so Dispose can release it.
            /// </summary>
            readonly Bitmap image;
            public SelectionGraphics(Bitmap image) : base(new ZuImage(image)) { this.image = image; }
            public void Dispose() { image.Dispose(); }
        }
        #endregion

        /// <summary>The drawing goes onto the next frame too (over what it has), and the play cursor moves there.</summary>
        public void UserCopyDrawingLayerToNextFrame()
        {
            // Nothing happens without an active frame.
            AnimationFrame frame = ActivePlaybackFrame;
            if (frame == null)
                return;
            // The floating image is committed and drawing mode stopped before the undo state is
            // saved, so the saved frames hold them.
            CommitFloatingSelection();
            frame.StopDrawingMode();
            SaveStateForUndo(UndoActionType.EditFrames, LocalizeTools.GetString("Drawing"), null);
            // The play cursor goes to the frame the copy returns.
            GotoFrame(CopyDrawingLayerToNextFrame());
            RefreshFilmView();
        }
    }
}
