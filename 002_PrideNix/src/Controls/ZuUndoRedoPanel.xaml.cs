/*
 * Draws a shaped background behind the undo and redo buttons and keeps their enabled state and
 * tooltips in step with the project. The background is a ZuPathPanel inserted as the first child
 * of content, so later children render above it. When a project raises SetProjectDelegates, the
 * handler subscribes to the project's undo and redo update callbacks and moves each change onto
 * the UI thread with Dispatcher.Invoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorriBex;
using ZuGraphics;

namespace PrideNix.Controls {
  /// <summary>
  /// Interaction logic for ZuUndoRedoPanel.xaml
  /// </summary>
  public partial class ZuUndoRedoPanel : UserControl {

    private ZuPathPanel bkgPanel;
    /// <summary>
    /// H is the base height and Y a top offset shared by the coordinates in BackgroundPath.
    /// </summary>
    int H = 40;
    int Y = 5;

    public ZuUndoRedoPanel () {
      InitializeComponent ();
      bkgPanel = new ZuPathPanel ();
      content.Children.Insert (0, bkgPanel);
      bkgPanel.ControlPath = BackgroundPath ();
      bkgPanel.UpdateDisplay ();

      ZuiOSLib.PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;
    }

    void PrideNixProject_SetProjectDelegates (object sender, EventArgs e) {
      ZuiOSLib.PrideNixProject.theProject.UpdateRedoMenuItem += new Action<string, bool> ((tooltipKey, enable) => {
        this.Dispatcher.Invoke (new Action (() => {
          btnRedo.IsEnabled = enable;
          btnRedo.ToolTip = ZuiOSLib.LocalizeTools.GetString ("Undo") + " " + tooltipKey;
        }));
      });
      ZuiOSLib.PrideNixProject.theProject.UpdateUndoMenuItem += new Action<string, bool> ((tooltipKey, enable) => {
        this.Dispatcher.Invoke (new Action (() => {
          btnUndo.IsEnabled = enable;
          btnUndo.ToolTip = ZuiOSLib.LocalizeTools.GetString ("Redo") + " " + tooltipKey;
        }));
      });
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
      base.OnRenderSizeChanged(sizeInfo);
    }

    /// <summary>
    /// Traces the outline: it starts at (0, 45), which is H + Y, runs along the two arcs placed at
    /// y 5, then draws a bottom line at y 60 (40 + 15 + 5) from x 158 to x 0 and closes the figure.
    /// </summary>
    ZuPath BackgroundPath () {
      ZuPath path = new ZuPath (new PointF (0, H + Y));
      path.AddArc (18, 0 + Y, 50, 50, 214.5F, 55.5F);
      path.AddArc (112, 0 + Y, 42, 42, 270, 90);
      path.AddLine (158, H + 15 + Y, 0, H + 15 + Y);
      path.CloseFigure ();
      return path;
    }



    #region event handlers

    private void ZuButton_Click (object sender, RoutedEventArgs e) {
    }

    private void btnUndo_Click (object sender, RoutedEventArgs e) {
      ZuiOSLib.PrideNixProject.theProject.Undo ();
    }

    private void btnRedo_Click (object sender, RoutedEventArgs e) {
      ZuiOSLib.PrideNixProject.theProject.Redo ();
    }

    #endregion

  }
}
