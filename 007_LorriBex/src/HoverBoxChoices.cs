using System.Windows.Forms;

namespace LorriBex
{
    /// <summary>Popup of the drawing brush button: brush or pencil.</summary>
    public class HoverBoxDrawingBrush : ZuHoverBox
    {
        public HoverBoxDrawingBrush(ZuRoundButton btn, Control owner) : base(btn, owner)
        {
            AddChoice("Brush", DrawingTools.Brush);
            AddChoice("Pencil", DrawingTools.Pencil);
        }
    }

    /// <summary>Popup of the shape button: the shape drawn.</summary>
    public class HoverBoxDrawingShapes : ZuHoverBox
    {
        public HoverBoxDrawingShapes(ZuRoundButton btn, Control owner) : base(btn, owner)
        {
            AddChoice("Square", DrawingTools.Square);
            AddChoice("Circle", DrawingTools.Circle);
            AddChoice("Star", DrawingTools.Star);
            AddChoice("Arrow", DrawingTools.Arrow);
            AddChoice("Lightening", DrawingTools.Lightening);
            AddChoice("Explode", DrawingTools.Explode);
        }
    }

    /// <summary>Popup of the drawing select button: the selection mode.</summary>
    public class HoverBoxDrawingSelectionModes : ZuHoverBox
    {
        public HoverBoxDrawingSelectionModes(ZuRoundButton btn, Control owner) : base(btn, owner)
        {
            AddChoice("Rectangle", DrawingTools.RectangleSelect);
            AddChoice("Lasso", DrawingTools.LassoSelect);
            AddChoice("Magic wand", DrawingTools.MagicWandSelect);
        }
    }

    /// <summary>Popup of the chroma-key select button: the selection mode.</summary>
    public class HoverBoxBlueScreenSelectionModes : ZuHoverBox
    {
        public HoverBoxBlueScreenSelectionModes(ZuRoundButton btn, Control owner) : base(btn, owner)
        {
            AddChoice("Rectangle", ChromaTools.RectangleSelect);
            AddChoice("Lasso", ChromaTools.LassoSelect);
            AddChoice("Magic wand", ChromaTools.MagicWandSelect);
        }
    }
}
