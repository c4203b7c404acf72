using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZuiOSLib
{
    /// <summary>
    /// The selection tools' modes. The selection pop-out sends Rectangle, Lasso and MagicWand;
    /// the captured-image tab reads them as Rect, Polygon and MagicWand and the drawing tab as
    /// RectangularSelection and AreaSelectionByColor, so those names share the values.
    /// </summary>
    public enum DrawingSelectionMode
    {
        Rectangle, Lasso, MagicWand, CircularSelection, Unknown,
        Rect = Rectangle, RectangularSelection = Rectangle, Polygon = Lasso, AreaSelectionByColor = MagicWand
    }

    /// <summary>
    /// Shapes drawn with the drawing tab's shape tools stay shapes while the layer is open: the
    /// layer keeps the image they were drawn over and draws them on a copy of it each time one
    /// changes, so the selector can move, size and mirror them. Any other edit of the layer
    /// (FlattenShapes) leaves them as pixels.
    /// </summary>
    public partial class DrawingLayer
    {
        /// <summary>
        /// The drawing tab's fill modes as names for IxbeRix's: Outline draws the line only, Fill
        /// fills only, Both does both.
        /// </summary>
        public enum ShapeFillMode
        {
            NoFill, LineAndFill, NoLine,
            Outline = NoFill, Both = LineAndFill, Fill = NoLine
        }

        /// <summary>The shape the selector pressed on, as it was before the press moved it.</summary>
        public static Shape ClickedShapeBeforeMoving;
        /// <summary>Set when the press was on one of that shape's handles.</summary>
        public static bool clickedOnHandle;

        readonly List<Shape> shapes = new List<Shape>();
        Bitmap shapesBase;

        /// <summary>Bottom first; the last is drawn on top.</summary>
        public List<Shape> Shapes { get { return shapes; } }

        /// <summary>The layer's bitmap as it is now, shapes drawn in.</summary>
        internal Bitmap Image { get { return theImage; } }

        /// <summary>Used for path building and duplicates only: no frame, no image.</summary>
        private DrawingLayer() { }

        public void AddShape(Shape shape)
        {
            lock (ImageLocker)
            {
                if (shapesBase == null)
                    shapesBase = new Bitmap(theImage);
                shapes.Add(shape);
            }
            RenderShapes();
        }

        /// <summary>Draws the shapes, as they are now, over the image they were drawn on.</summary>
        public void RenderShapes()
        {
            lock (ImageLocker)
            {
                if (shapesBase == null || theImage == null)
                    return;
                using (Graphics g = Graphics.FromImage(theImage))
                {
                    g.Clear(Color.Transparent);
                    g.DrawImage(shapesBase, new Rectangle(0, 0, theImage.Width, theImage.Height));
                    foreach (Shape s in shapes)
                        s.Draw(g);
                }
            }
        }

        /// <summary>The shapes stay in the pixels as they are and stop being shapes.</summary>
        public void FlattenShapes()
        {
            lock (ImageLocker)
            {
                shapes.Clear();
                if (shapesBase != null)
                    shapesBase.Dispose();
                shapesBase = null;
            }
        }

        /// <summary>The shapes of the copy, over the image they were drawn on.</summary>
        internal void TakeShapes(DrawingLayer copy)
        {
            lock (ImageLocker)
            {
                shapesBase = new Bitmap(copy.shapesBase);
                shapes.AddRange(copy.shapes.ConvertAll(s => s.Clone()));
            }
            RenderShapes();
        }

        /// <summary>A copy of the layer's image and shapes, on the same frame.</summary>
        public DrawingLayer CreateDuplicate()
        {
            DrawingLayer dupl = new DrawingLayer();
            dupl.ParentFrame = ParentFrame;
            dupl.baseImageSize = baseImageSize;
            lock (ImageLocker)
            {
                dupl.theImage = theImage == null ? null : new Bitmap(theImage);
                dupl.shapesBase = shapesBase == null ? null : new Bitmap(shapesBase);
                dupl.shapes.AddRange(shapes.ConvertAll(s => s.Clone()));
            }
            return dupl;
        }

        /// <summary>
        /// The outline of a shape in the box from start to end. The layer's own six shapes are
        /// drawn by its shape path; the rectangle and oval are its square and circle stretched to
        /// the box, and the triangles stand on the box's base.
        /// </summary>
        public static global::ZuGraphics.ZuPath GetPath(global::ZuGraphics.PointF start, global::ZuGraphics.PointF end, PrideNixProject.DrawingShapes shape)
        {
            PointF a = start, b = end;
            float x = Math.Min(a.X, b.X), y = Math.Min(a.Y, b.Y);
            float w = Math.Abs(b.X - a.X), h = Math.Abs(b.Y - a.Y);
            PointF[] tri = null;
            switch (shape)
            {
                case PrideNixProject.DrawingShapes.RightTriangle:
                    tri = new[] { new PointF(x, y), new PointF(x, y + h), new PointF(x + w, y + h) };
                    break;
                case PrideNixProject.DrawingShapes.IsoscelesTriangle:
                    tri = new[] { new PointF(x + w / 2, y), new PointF(x + w, y + h), new PointF(x, y + h) };
                    break;
                case PrideNixProject.DrawingShapes.EquilateralTriangle:
                    float side = Math.Min(w, h * 2 / (float)Math.Sqrt(3)), th = side * (float)Math.Sqrt(3) / 2;
                    tri = new[] { new PointF(x + w / 2, y + h - th), new PointF(x + (w + side) / 2, y + h), new PointF(x + (w - side) / 2, y + h) };
                    break;
                case PrideNixProject.DrawingShapes.RightIsoscelesTriangle:
                    float leg = Math.Min(w, h);
                    tri = new[] { new PointF(x, y + h - leg), new PointF(x, y + h), new PointF(x + leg, y + h) };
                    break;
            }
            if (tri != null)
            {
                GraphicsPath p = new GraphicsPath();
                p.AddPolygon(tri);
                return p;
            }
            DrawingLayer layer = new DrawingLayer();
            layer.shapeStart = Point.Round(a);
            layer.shapeEnd = Point.Round(b);
            switch (shape)
            {
                case PrideNixProject.DrawingShapes.Rectangle: layer.currentShape = DrawingShapes.Square; break;
                case PrideNixProject.DrawingShapes.Oval: layer.currentShape = DrawingShapes.Circle; break;
                case PrideNixProject.DrawingShapes.Lightning: layer.currentShape = DrawingShapes.Lightening; break;
                default: layer.currentShape = (DrawingShapes)Enum.Parse(typeof(DrawingShapes), shape.ToString()); break;
            }
            return layer.GetShapePath(0);
        }

        /// <summary>One shape on the layer: its kind, box, mirroring and how it is painted.</summary>
        public class Shape
        {
            public Guid ID = Guid.NewGuid();
            public PrideNixProject.DrawingShapes Type;
            public RectangleF Bounds;
            public bool MirroredX, MirroredY;
            public Color LineColour, FillColour;
            public float LineWidth = 1;
            public ShapeFillMode FillMode;
            public bool Selected;

            /// <summary>Same ID, so the copy still names the shape on the layer.</summary>
            public Shape Clone() { return (Shape)MemberwiseClone(); }

            /// <summary>The corners of the box, where the selector's handles are.</summary>
            public PointF[] Handles
            {
                get { return new[] { Bounds.Location, new PointF(Bounds.Right, Bounds.Top), new PointF(Bounds.Right, Bounds.Bottom), new PointF(Bounds.Left, Bounds.Bottom) }; }
            }

            public GraphicsPath GetPath()
            {
                GraphicsPath p = DrawingLayer.GetPath(Bounds.Location, new PointF(Bounds.Right, Bounds.Bottom), Type);
                if (MirroredX || MirroredY)
                {
                    float cx = Bounds.X + Bounds.Width / 2, cy = Bounds.Y + Bounds.Height / 2;
                    using (Matrix m = new Matrix(MirroredX ? -1 : 1, 0, 0, MirroredY ? -1 : 1, MirroredX ? 2 * cx : 0, MirroredY ? 2 * cy : 0))
                        p.Transform(m);
                }
                return p;
            }

            internal void Draw(Graphics g)
            {
                using (GraphicsPath p = GetPath())
                {
                    if (FillMode != ShapeFillMode.NoFill)
                        using (SolidBrush b = new SolidBrush(FillColour))
                            g.FillPath(b, p);
                    if (FillMode != ShapeFillMode.NoLine)
                        using (Pen pen = new Pen(LineColour, LineWidth))
                            g.DrawPath(pen, p);
                }
            }
        }
    }

    /// <summary>FirstShape: only the topmost shape hit is returned.</summary>
    public enum HitTestOptions { FirstShape }

    /// <summary>Any: anywhere in a shape's box. ShapesAndBoundary: on the shape itself or its line.</summary>
    public enum HitTestType { Any, ShapesAndBoundary }

    public static class FindHitTest
    {
        /// <summary>How near, in layer pixels, a press must be to a handle or a line.</summary>
        public const float Tolerance = 6;

        /// <summary>The shapes under the point, topmost first; null when none is hit.</summary>
        public static List<DrawingLayer.Shape> HitShapes(HitTestOptions options, HitTestType type, global::ZuGraphics.PointF point, List<DrawingLayer.Shape> shapes, bool selectedOnly)
        {
            PointF p = point;
            List<DrawingLayer.Shape> hits = new List<DrawingLayer.Shape>();
            for (int i = shapes.Count - 1; i >= 0 && hits.Count == 0; i--)
            {
                DrawingLayer.Shape s = shapes[i];
                if (selectedOnly && !s.Selected)
                    continue;
                RectangleF box = s.Bounds;
                box.Inflate(Tolerance, Tolerance);
                bool hit = box.Contains(p);
                if (hit && type == HitTestType.ShapesAndBoundary)
                    using (GraphicsPath path = s.GetPath())
                    using (Pen pen = new Pen(Color.Black, 2 * Tolerance + s.LineWidth))
                        hit = path.IsVisible(p) || path.IsOutlineVisible(p, pen);
                if (hit)
                    hits.Add(s);
            }
            return hits.Count == 0 ? null : hits;
        }

        /// <summary>The topmost selected shape with a handle at the point, or null.</summary>
        public static DrawingLayer.Shape HitHandle(global::ZuGraphics.PointF point, List<DrawingLayer.Shape> shapes)
        {
            for (int i = shapes.Count - 1; i >= 0; i--)
                if (shapes[i].Selected && NearestHandle(shapes[i], point) >= 0)
                    return shapes[i];
            return null;
        }

        /// <summary>The index of the shape's handle within Tolerance of the point, -1 if none.</summary>
        internal static int NearestHandle(DrawingLayer.Shape shape, PointF p)
        {
            PointF[] h = shape.Handles;
            int best = -1;
            float bestD = Tolerance;
            for (int i = 0; i < h.Length; i++)
            {
                float d = Math.Max(Math.Abs(h[i].X - p.X), Math.Abs(h[i].Y - p.Y));
                if (d <= bestD) { best = i; bestD = d; }
            }
            return best;
        }
    }

    /// <summary>Where the pointer is, in layer pixels.</summary>
    public class AbstractActionInfo
    {
        public PointF Location;
    }

    /// <summary>The program's window services the selector's actions use.</summary>
    public class xOSMain
    {
        static xOSMain instance;

        public static xOSMain GetInstance()
        {
            if (instance == null)
                instance = new xOSMain();
            return instance;
        }

        /// <summary>Asks the film view to show the layer as it is now.</summary>
        public void RefreshFilmView()
        {
            if (PrideNixProject.theProject != null && PrideNixProject.theProject.RefreshPartialFilmView != null)
                PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.FullRefresh);
        }
    }

    /// <summary>One press-drag-lift of the selector on the recorder's layer.</summary>
    public abstract class AbstractAction
    {
        protected readonly PrideNixProject Project;
        protected readonly xOSMain OS;
        protected readonly LayerUndoRecorder Recorder;
        protected PointF Start;

        protected AbstractAction(PrideNixProject project, xOSMain os, LayerUndoRecorder recorder)
        {
            Project = project;
            OS = os;
            Recorder = recorder;
        }

        protected DrawingLayer Layer { get { return Recorder.Layer; } }

        /// <summary>The layer's shape that ClickedShapeBeforeMoving is a copy of.</summary>
        protected DrawingLayer.Shape ClickedShape
        {
            get { return Layer.Shapes.Find(s => DrawingLayer.ClickedShapeBeforeMoving != null && s.ID == DrawingLayer.ClickedShapeBeforeMoving.ID); }
        }

        public virtual void MouseLeftDown(AbstractActionInfo info) { Start = info.Location; }

        public virtual void MouseMove(AbstractActionInfo info)
        {
            Layer.RenderShapes();
            OS.RefreshFilmView();
        }

        public virtual void MouseLeftUp(AbstractActionInfo info)
        {
            MouseMove(info);
            Project.DrawingLayerEdited(Layer);
        }
    }

    /// <summary>
    /// Moves the pressed shape, or all the selected shapes when more than one was selected.
    /// </summary>
    public class MoveShapeAction : AbstractAction
    {
        readonly bool onlySomeShapesSelected;
        readonly Dictionary<DrawingLayer.Shape, PointF> startPlaces = new Dictionary<DrawingLayer.Shape, PointF>();

        public MoveShapeAction(PrideNixProject project, xOSMain os, LayerUndoRecorder recorder, bool onlySomeShapesSelected) : base(project, os, recorder)
        {
            this.onlySomeShapesSelected = onlySomeShapesSelected;
        }

        public override void MouseLeftDown(AbstractActionInfo info)
        {
            base.MouseLeftDown(info);
            DrawingLayer.Shape pressed = ClickedShape;
            foreach (DrawingLayer.Shape s in Layer.Shapes)
            {
                if (!onlySomeShapesSelected || !pressed.Selected)
                    s.Selected = s == pressed;
                if (s.Selected)
                    startPlaces[s] = s.Bounds.Location;
            }
        }

        public override void MouseMove(AbstractActionInfo info)
        {
            foreach (KeyValuePair<DrawingLayer.Shape, PointF> s in startPlaces)
                s.Key.Bounds.Location = new PointF(s.Value.X + info.Location.X - Start.X, s.Value.Y + info.Location.Y - Start.Y);
            base.MouseMove(info);
        }
    }

    /// <summary>
    /// Drags the pressed handle of ClickedShapeBeforeMoving; the opposite corner stays. Dragged
    /// past that corner, the box turns round but the shape keeps its way round.
    /// </summary>
    public class SizeShapeAction : AbstractAction
    {
        protected DrawingLayer.Shape Shape;
        protected PointF Fixed;
        protected RectangleF StartBounds;

        public SizeShapeAction(PrideNixProject project, xOSMain os, LayerUndoRecorder recorder) : base(project, os, recorder) { }

        public override void MouseLeftDown(AbstractActionInfo info)
        {
            base.MouseLeftDown(info);
            Shape = ClickedShape;
            StartBounds = Shape.Bounds;
            Fixed = Shape.Handles[(FindHitTest.NearestHandle(Shape, info.Location) + 2) % 4];
        }

        public override void MouseMove(AbstractActionInfo info)
        {
            PointF to = DraggedCorner(info.Location);
            Shape.Bounds = RectangleF.FromLTRB(Math.Min(Fixed.X, to.X), Math.Min(Fixed.Y, to.Y), Math.Max(Fixed.X, to.X), Math.Max(Fixed.Y, to.Y));
            base.MouseMove(info);
        }

        protected virtual PointF DraggedCorner(PointF p) { return p; }
    }

    /// <summary>Sizing that mirrors the shape on each axis the handle is dragged across the opposite corner.</summary>
    public class MirrorShapeAction : SizeShapeAction
    {
        bool startMirroredX, startMirroredY;

        public MirrorShapeAction(PrideNixProject project, xOSMain os, LayerUndoRecorder recorder) : base(project, os, recorder) { }

        public override void MouseLeftDown(AbstractActionInfo info)
        {
            base.MouseLeftDown(info);
            startMirroredX = Shape.MirroredX;
            startMirroredY = Shape.MirroredY;
        }

        public override void MouseMove(AbstractActionInfo info)
        {
            Shape.MirroredX = startMirroredX ^ ((info.Location.X < Fixed.X) != (Start.X < Fixed.X));
            Shape.MirroredY = startMirroredY ^ ((info.Location.Y < Fixed.Y) != (Start.Y < Fixed.Y));
            base.MouseMove(info);
        }
    }

    /// <summary>Sizing that keeps the shape's width to height.</summary>
    public class AspectAction : SizeShapeAction
    {
        public AspectAction(PrideNixProject project, xOSMain os, LayerUndoRecorder recorder) : base(project, os, recorder) { }

        protected override PointF DraggedCorner(PointF p)
        {
            float dx = p.X - Fixed.X, dy = p.Y - Fixed.Y;
            float scale = Math.Max(Math.Abs(dx) / Math.Max(1, StartBounds.Width), Math.Abs(dy) / Math.Max(1, StartBounds.Height));
            return new PointF(Fixed.X + Math.Sign(dx == 0 ? 1 : dx) * StartBounds.Width * scale, Fixed.Y + Math.Sign(dy == 0 ? 1 : dy) * StartBounds.Height * scale);
        }
    }

    /// <summary>
    /// The rubber band: it is the drawing tab's rectangular selection, and on lift the shapes
    /// inside it are the selected ones.
    /// </summary>
    public class SelectorAction : AbstractAction
    {
        public SelectorAction(PrideNixProject project, xOSMain os, LayerUndoRecorder recorder) : base(project, os, recorder) { }

        public override void MouseLeftDown(AbstractActionInfo info)
        {
            base.MouseLeftDown(info);
            Project.SetSelectionArea(Start, Start);
        }

        public override void MouseMove(AbstractActionInfo info)
        {
            Project.SetSelectionArea(Start, info.Location);
            OS.RefreshFilmView();
        }

        public override void MouseLeftUp(AbstractActionInfo info)
        {
            MouseMove(info);
            RectangleF band = RectangleF.FromLTRB(Math.Min(Start.X, info.Location.X), Math.Min(Start.Y, info.Location.Y), Math.Max(Start.X, info.Location.X), Math.Max(Start.Y, info.Location.Y));
            foreach (DrawingLayer.Shape s in Layer.Shapes)
                s.Selected = band.Contains(s.Bounds);
        }
    }

    /// <summary>
    /// Hands the film view's pointer to its action while plugged into the layer's recorder; the
    /// lift ends it and unplugs it.
    /// </summary>
    public class ActionHandler
    {
        public readonly object Owner;
        public readonly AbstractAction Action;
        protected readonly LayerUndoRecorder Recorder;
        /// <summary>The pointer as the last event left it.</summary>
        public AbstractActionInfo AbstractActionInfo = new AbstractActionInfo();

        public ActionHandler(object owner, AbstractAction action, LayerUndoRecorder recorder)
        {
            Owner = owner;
            Action = action;
            Recorder = recorder;
        }

        public virtual void MouseLeftDown(AbstractActionInfo info)
        {
            AbstractActionInfo.Location = info.Location;
            if (Action != null)
                Action.MouseLeftDown(info);
        }

        public void MouseMove(AbstractActionInfo info)
        {
            AbstractActionInfo.Location = info.Location;
            if (Action != null)
                Action.MouseMove(info);
        }

        public void MouseLeftUp(AbstractActionInfo info)
        {
            AbstractActionInfo.Location = info.Location;
            if (Action != null)
                Action.MouseLeftUp(info);
            Recorder.PlugOut(this);
        }
    }

    public class SizeShapeActionHandler : ActionHandler
    {
        public SizeShapeActionHandler(object owner, AbstractAction action, LayerUndoRecorder recorder) : base(owner, action, recorder) { }
    }

    public class SelectorActionHandler : ActionHandler
    {
        public SelectorActionHandler(object owner, AbstractAction action, LayerUndoRecorder recorder) : base(owner, action, recorder) { }
    }

    /// <summary>The move action is given the press before its handler, so the handler only keeps the place.</summary>
    public class MoveShapeActionHandler : ActionHandler
    {
        public MoveShapeActionHandler(object owner, AbstractAction action, LayerUndoRecorder recorder) : base(owner, action, recorder) { }

        public override void MouseLeftDown(AbstractActionInfo info) { AbstractActionInfo.Location = info.Location; }
    }

    /// <summary>
    /// The active frame's drawing layer as the selector works on it: the handler plugged in gets
    /// the film view's pointer, and edits are pushed to the project's undo first.
    /// </summary>
    public class LayerUndoRecorder
    {
        readonly PrideNixProject project;
        public readonly DrawingLayer Layer;
        /// <summary>The shapes as the last PushDrawingLayerToUndoStack found them.</summary>
        public List<DrawingLayer.Shape> PushedShapes;

        public LayerUndoRecorder(PrideNixProject project, DrawingLayer layer)
        {
            this.project = project;
            Layer = layer;
        }

        public ActionHandler Handler { get; private set; }

        public void PlugIn(ActionHandler handler) { Handler = handler; }

        public void PlugOut(ActionHandler handler)
        {
            if (Handler == handler)
                Handler = null;
        }

        /// <summary>One undo of the project then gives back the layer as it is now.</summary>
        public void PushCurrentLayerToUndoStack()
        {
            project.SaveStateForUndo(UndoActionType.Drawing, LocalizeTools.GetString("Drawing"), null);
        }

        public void PushDrawingLayerToUndoStack(DrawingLayer layer)
        {
            PushedShapes = layer.Shapes.ConvertAll(s => s.Clone());
        }
    }
}
