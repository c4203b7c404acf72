/*
 * Start screen with new, open and exit buttons that have localized captions, plus recent projects
 * shown as clickable summary tiles. The buttons only raise OnNewProject, OnOpenProject or OnExit
 * with null arguments, and a tile click calls the OpenRecentProject delegate with that project's
 * file path, so the hosting window supplies all behavior. The recent list passed to the
 * constructor is turned into tiles when the control raises Loaded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuHomeScreen.xaml
    /// </summary>
    public partial class ZuHomeScreen : UserControl
    {
        public event EventHandler OnNewProject;
        public event EventHandler OnOpenProject;
        public event EventHandler OnExit;
        List<string> recentFiles;
        /// <summary>
        /// Must be assigned before a tile is clicked, because the tile handlers invoke it without a
        /// null check.
        /// </summary>
        public Action<string> OpenRecentProject;

        public ZuHomeScreen(List<string> recentFiles)
        {
            InitializeComponent();
            this.recentFiles = recentFiles;
            Loaded += ZuHomeScreen_Loaded;
            btnNewProject.Content = LocalizeTools.GetString("_New_Project");
            btnExit.Content = LocalizeTools.GetString("Exit");
            btnOpenProject.Content = LocalizeTools.GetString("_Open_Project");
        }

        void ZuHomeScreen_Loaded(object sender, RoutedEventArgs e)
        {
            SetupRecentProjects(recentFiles);
            
        }

        /// <summary>
        /// Rebuilds the bottom bar's outline as a closed rectangle matching plBottomBar's current
        /// render size each time this control's size changes.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            var pa = new ZuPath();
            pa.AddRectangle(new RectangleF(0, 0, plBottomBar.RenderSize.Width, plBottomBar.RenderSize.Height));
            pa.CloseFigure();
            plBottomBar.ControlPath = pa;



            base.OnRenderSizeChanged(sizeInfo);
        }
        private void btnNewProject_Click(object sender, RoutedEventArgs e)
        {
            if (OnNewProject != null)
                OnNewProject(this, null);

        }

        private void btnOpenProject_Click(object sender, RoutedEventArgs e)
        {
            if (OnOpenProject != null)
                OnOpenProject(this, null);
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            if (OnExit != null)
                OnExit(this, null);
        }

        void SetupRecentProjects(List<string> recentFiles)
        {
            foreach(var projectFilename in recentFiles)
            {
                var v = new ZuProjectSummaryDisplay();
                var projectSummary = PrideNixProject.GetProjectSummaryFromProjectFile(projectFilename);
                // Files whose summary comes back null are skipped, with no tile and no message.
                if (projectSummary != null)
                {
                    v.Setup(projectSummary);
                    v.Height = 150;
                    v.Width = 200;
                    v.Margin = new Thickness(3);
                    v.Cursor = Cursors.Hand;
                    // projectSummary is declared inside the loop, so each handler captures its own
                    // tile's project rather than the last one.
                    v.MouseLeftButtonUp += (sender, e) =>
                    {
                        OpenRecentProject(projectSummary.ProjectFileFullPathAndFilename);
                    };
                    scrollRecentProjects.Children.Add(v);
                }
            }
        }

        /// <summary>
        /// Re-enables all three buttons; nothing in this control disables them.
        /// </summary>
        public void EnableButtons()
        {
            btnNewProject.IsEnabled = true;
            btnOpenProject.IsEnabled = true;
            btnExit.IsEnabled = true;
        }
    }
}
