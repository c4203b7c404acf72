using System.Collections.Generic;
using System.Windows.Input;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix {
	partial class MainWindow {
		/// <summary>
		/// Picks one of three modes from the press point: a handle hit starts size, mirror or
		/// aspect, a shape hit starts a move, and anything else starts a rubber-band selection.
		/// cActiveColor is a by-value parameter, so clearing it below has no effect on the caller.
		/// </summary>
		private void MouseLeftDownForSelector(ZuColor cActiveColor) {

			HitTestResult = ZuiOSLib.FindHitTest.HitShapes(HitTestOptions.FirstShape, HitTestType.Any, new ZuGraphics.PointF(mouseX, mouseY), _DrawingLayer.Shapes, true);
			ZuiOSLib.DrawingLayer.Shape handleClickedOn = FindHitTest.HitHandle(new ZuGraphics.PointF(mouseX, mouseY), _DrawingLayer.Shapes);
			AbstractAction action;
			List<ZuiOSLib.DrawingLayer.Shape> hitTestShapes;
			// Handles are tested before shapes, so a handle lying over a shape always resizes
			// rather than moves.
			if (handleClickedOn != null) {
				// The undo snapshot is pushed before the handler changes anything, so one undo
				// restores the pre-drag layer.
				LayerUndoRecorder.PushCurrentLayerToUndoStack();
				DrawingLayer.ClickedShapeBeforeMoving = handleClickedOn;
				DrawingLayer.clickedOnHandle = true;

				// Ctrl takes precedence over Alt when both are held.
				if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
					action = new MirrorShapeAction(_Project, xOSMain.GetInstance(), LayerUndoRecorder);
				else if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightAlt))
					action = new AspectAction(_Project, xOSMain.GetInstance(), LayerUndoRecorder);
				else
					action = new SizeShapeAction(_Project, xOSMain.GetInstance(), LayerUndoRecorder);

				// Create a duplicated drawing layer, so we can abort the Size/Rotate without mess.
				DuplDrawingLayer = _DrawingLayer.CreateDuplicate();

				// The handler is plugged in and PrideNixAction plugged out before MouseLeftDown,
				// so the first event is recorded by the new handler only.
				ActionHandler = new SizeShapeActionHandler(this, action, LayerUndoRecorder);
				PlugIn(ActionHandler, LayerUndoRecorder);

				// Make sure the PrideNixAction does not record the _DrawingLayer as part of its default "handler".
				// because we want the ActionHandlers to handle it.
				PlugOut(PrideNixAction, LayerUndoRecorder);

				ActionHandler.MouseLeftDown(PrideNixAction.AbstractActionInfo);
				cActiveColor = ZuColor.Empty;
			} else if ((hitTestShapes = ZuiOSLib.FindHitTest.HitShapes(HitTestOptions.FirstShape, HitTestType.ShapesAndBoundary, new ZuGraphics.PointF(mouseX, mouseY), _DrawingLayer.Shapes, false)) != null) {

				LayerUndoRecorder.PushCurrentLayerToUndoStack();
				// A clone is stored so later moves of the live shape do not alter this reference
				// copy.
				DrawingLayer.ClickedShapeBeforeMoving = hitTestShapes[0].Clone();
				bOnlySomeShapesSelected = IsMoreThanOneShapeSelected();
				if (bOnlySomeShapesSelected) {
					// Only when more than one shape is selected is the whole layer pushed and
					// duplicated, so a partial move can be aborted.
					LayerUndoRecorder.PushDrawingLayerToUndoStack(_DrawingLayer);
					// Create a duplicated drawing layer, so we can abort the Size/Rotate without mess.
					DuplDrawingLayer = _DrawingLayer.CreateDuplicate();
				}

				action = new MoveShapeAction(_Project, xOSMain.GetInstance(), LayerUndoRecorder, bOnlySomeShapesSelected);

				ActionHandler = new MoveShapeActionHandler(this, action, LayerUndoRecorder);
				PlugIn(ActionHandler, LayerUndoRecorder);
				// Make sure the PrideNixAction does not record the _DrawingLayer as part of its default "handler".
				// because we want the ActionHandlers to handle it.
				PlugOut(PrideNixAction, LayerUndoRecorder);

				// In the move case the action receives the press itself before its handler does;
				// the other branches call only the handler.
				action.MouseLeftDown(PrideNixAction.AbstractActionInfo);

				ActionHandler.MouseLeftDown(PrideNixAction.AbstractActionInfo);

				cActiveColor = ZuColor.Empty;

			} else {
				action = new SelectorAction(_Project, xOSMain.GetInstance(), LayerUndoRecorder);
				ActionHandler = new SelectorActionHandler(this, action, LayerUndoRecorder);
				PlugIn(ActionHandler, LayerUndoRecorder);
				// Make sure the PrideNixAction does not record the _DrawingLayer as part of its default "handler".
				// because we want the ActionHandlers to handle it.
				PlugOut(PrideNixAction, LayerUndoRecorder);

				ActionHandler.MouseLeftDown(PrideNixAction.AbstractActionInfo);
			}

		}
	}
}
