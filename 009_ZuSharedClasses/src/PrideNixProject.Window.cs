using System;

namespace ZuiOSLib
{
    /// <summary>What the main window hands the project when it joins it (MainWindow's PrideNixProject_SetProjectDelegates).</summary>
    public partial class PrideNixProject
    {
        /// <summary>Runs an action on the window's thread; the window hands it on to its dispatcher.</summary>
        public event Action<Action> InvokeOnMainThread;

        /// <summary>Raised when the open project's frame aspect ratio is set, so the views lay the frame out again.</summary>
        public event Action ProjectAspectRatioChanged;

        /// <summary>Shows the window's help overlay.</summary>
        public Action RequestGUIHelp;

        internal static void AspectRatioSet(InterfaceSettings settings)
        {
            if (Exists && theProject.TheInterfaceSettings == settings && theProject.ProjectAspectRatioChanged != null)
                theProject.ProjectAspectRatioChanged();
        }

        internal static void LiveVideoSet(InterfaceSettings settings)
        {
            if (!Exists || theProject.TheInterfaceSettings != settings)
                return;
            Action action = !settings.LiveVideoEnabled ? theProject.StopLiveView : theProject.DrawLiveImage ? theProject.StartLiveView : null;
            if (action != null)
                action();
        }
    }
}
