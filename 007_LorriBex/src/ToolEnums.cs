namespace LorriBex
{
    /// <summary>Tools of the chroma-key palette (ZuBlueScreenControls).</summary>
    public enum ChromaTools { None, ChromaKey, Replacer, Rubber, RectangleSelect, LassoSelect, MagicWandSelect, ZoomIn, ZoomOut }

    /// <summary>Tools of the drawing palette (ZuPaintControls) and the zoom control.</summary>
    public enum DrawingTools { None, Brush, Pencil, Fill, Rubber, Star, Square, Lightening, Circle, Arrow, Explode, ZoomIn, ZoomOut, RectangleSelect, MagicWandSelect, LassoSelect, EyeDropper, ImportSprite }

    /// <summary>Groups of DrawingTools that share a button (ZuPaintControls.GetDrawingToolGroup).</summary>
    public enum DrawingToolGroup { Shapes, Zoom, Select, Other }

    /// <summary>Modes of the capture-home switch (ZuCaptureHomeCtrls).</summary>
    public enum CaptureHomeModes { Capture, Timelapse, Export }

    /// <summary>Choice of HoverBoxCutJoinTimeline.</summary>
    public enum SplitJoinMode { Split, Join }
}
