using System.Collections.Generic;
using ZuiOSLib;

namespace PrideNix {
	/// <summary>
	/// What the selector (MainWindow.cs) reads: the press, the active frame's drawing layer and
	/// the recorder whose plugged-in handler the film view's moves and lift then go to.
	/// </summary>
	partial class MainWindow {
		List<DrawingLayer.Shape> HitTestResult;
		float mouseX, mouseY;
		PrideNixProject _Project;
		DrawingLayer _DrawingLayer;
		DrawingLayer DuplDrawingLayer;
		LayerUndoRecorder LayerUndoRecorder;
		ActionHandler ActionHandler;
		/// <summary>The project's own drawing tools, the handler with no action of its own.</summary>
		ActionHandler PrideNixAction;
		bool bOnlySomeShapesSelected;

		/// <summary>The project hands over the film view's press while the drawing tab's rectangular selection is on.</summary>
		void SelectorPressOnFilmView(ZuGraphics.PointF location) {
			_Project = PrideNixProject.theProject;
			LayerUndoRecorder = _Project.ActiveLayerRecorder;
			_DrawingLayer = LayerUndoRecorder.Layer;
			mouseX = (float)location.X;
			mouseY = (float)location.Y;
			PrideNixAction = new ActionHandler(this, null, LayerUndoRecorder);
			PrideNixAction.AbstractActionInfo.Location = location;
			MouseLeftDownForSelector(_Project.GetBrushForegroundColor != null ? _Project.GetBrushForegroundColor() : ZuGraphics.ZuColor.Empty);
		}

		bool IsMoreThanOneShapeSelected() {
			return _DrawingLayer.Shapes.FindAll(s => s.Selected).Count > 1;
		}

		void PlugIn(ActionHandler handler, LayerUndoRecorder recorder) {
			recorder.PlugIn(handler);
		}

		void PlugOut(ActionHandler handler, LayerUndoRecorder recorder) {
			recorder.PlugOut(handler);
		}
	}
}
