using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;

namespace ZuiOSLib
{
    /// <summary>
    /// Opening, making, saving, copying and closing a project; a project kept on the network is
    /// worked on in a local copy that its syncer copies back. Also the shortcut keys' actions.
    /// </summary>
    public partial class PrideNixProject
    {
        /// <summary>Raised with the project each time one is made or opened, so the views can join it.</summary>
        public static event EventHandler SetProjectDelegates;

        public static bool Exists
        {
            get { return _theProject != null; }
        }

        public InterfaceSettings TheInterfaceSettings
        {
            get { return theInterfaceSettings; }
        }

        public Action OpenNewProjectDialog;
        public Action OpenOpenProjectDialog;
        public Action RequestGUICloseProject;
        /// <summary>Asks the camera for a frame, held for the given number of frames.</summary>
        public event Action<int> RequestFrameCaptured;
        public event Action OpenTimelapseDialog;

        public void UserOpenTimelapseDialog()
        {
            Call(OpenTimelapseDialog);
        }

        /// <summary>A new project, saved at once, that the program then works on.</summary>
        public static PrideNixProject NewProject(string sProjectName, string sProjectPath, InterfaceSettings interfaceSettings, ZuGraphics.ZuColor defaultbkgColour)
        {
            PrideNixProject project = NewProject(sProjectName, sProjectPath, interfaceSettings, (Color)defaultbkgColour);
            project.SaveProject(false);
            ProjectOpened(project);
            return project;
        }

        /// <summary>Makes a project loaded by ZuProjectAsyncOpener the one the program works on.</summary>
        public static void FinishedLoadingAysncProject(PrideNixProject project, InterfaceSettings interfaceSettings)
        {
            _theProject = project;
            project.theInterfaceSettings = interfaceSettings;
            if (project.networkLocation != null)
            {
                ZuProjectSyncer syncer = ZuProjectSyncer.GetCorrectSyncer(project.ProjectPath, project.networkLocation);
                syncer.SyncStarted += (s, e) => { if (project.NetworkSyncStarted != null) project.NetworkSyncStarted(s, e); };
                syncer.SyncFinished += (s, e) => { if (project.NetworkSyncFinished != null) project.NetworkSyncFinished(s, e); };
                syncer.SyncErrorOccured += (s, e) => { if (project.NetworkSyncErrorOccured != null) project.NetworkSyncErrorOccured(s, e); };
                project.TheProjectSyncer = syncer;
            }
            ProjectOpened(project);
        }

        static void ProjectOpened(PrideNixProject project)
        {
            project.lastSave = DateTime.Now;
            project.autosaveTimer = new Timer(s => project.AutoSave(), null, 10000, 10000);
            if (SetProjectDelegates != null)
                SetProjectDelegates(project, EventArgs.Empty);
            ZuLastOpenProjects.AddProjectDetails(project.FullUserProjectPathandFilename);
        }

        Timer autosaveTimer;
        DateTime lastSave;

        /// <summary>Saves a changed project at once, or once the interval has passed, as the settings say.</summary>
        void AutoSave()
        {
            if (_theProject != this)
            {
                autosaveTimer.Dispose();
                return;
            }
            InterfaceSettings s = theInterfaceSettings;
            if (s != null && IsDirty && (s.AutoSaveProjectOnChange || s.AutosaveProjectAtInterval && DateTime.Now - lastSave >= TimeSpan.FromMinutes(s.AutosaveFrequencyMins)))
                SaveProject(true);
        }

        /// <summary>Saves the project; then, if asked and it is kept on the network, copies it there.</summary>
        public void SaveProject(bool syncWithNetwork)
        {
            if (!SaveProject())
                return;
            clearDirty();
            lastSave = DateTime.Now;
            if (syncWithNetwork && TheProjectSyncer != null)
                TheProjectSyncer.SyncAsync();
        }

        string displayName;
        string DisplayNameFile { get { return Path.Combine(DataFolderPath, "DisplayName.txt"); } }

        /// <summary>The film's name as shown; the project's name until it is renamed.</summary>
        public string ProjectDisplayName
        {
            get
            {
                if (displayName == null && projectPath != null && File.Exists(DisplayNameFile))
                    displayName = File.ReadAllText(DisplayNameFile);
                return displayName != null ? displayName : projectName;
            }
            set
            {
                displayName = value;
                File.WriteAllText(DisplayNameFile, value);
            }
        }

        #region network projects

        /// <summary>Where local copies of network projects are worked on.</summary>
        public static string PathToLocalTempProjects
        {
            get { return Path.Combine(Path.GetDirectoryName(ErrorLog.GetLogFilePath()), "Network projects"); }
        }

        /// <summary>The project's folder on the network; null for a project kept on this machine.</summary>
        string networkLocation;

        public ZuProjectSyncer TheProjectSyncer { get; private set; }

        public event EventHandler NetworkSyncStarted;
        public event EventHandler NetworkSyncFinished;
        public event EventHandler<SyncErrorEventArgs> NetworkSyncErrorOccured;

        public string[] GetNetworkSyncEventLog()
        {
            return TheProjectSyncer == null ? new string[0] : TheProjectSyncer.GetEventLog();
        }

        /// <summary>The project file where the user keeps it: on the network for a network project.</summary>
        public string FullUserProjectPathandFilename
        {
            get
            {
                if (networkLocation == null)
                    return FullProjectPathandFilename;
                return Path.Combine(networkLocation, Path.GetFileName(FullProjectPathandFilename));
            }
        }

        #endregion

        #region save as

        /// <summary>True when the location (the folder that holds the project's folder) and name are this project's own.</summary>
        public bool CompareSaveLocation(string saveLocation, string projectName)
        {
            string current = Path.GetDirectoryName(Path.GetDirectoryName(FullUserProjectPathandFilename));
            char[] sep = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            return string.Equals(Path.GetFullPath(saveLocation).TrimEnd(sep), Path.GetFullPath(current).TrimEnd(sep), StringComparison.OrdinalIgnoreCase)
                && string.Equals(projectName, ProjectName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A copier of the project's folder to a folder of the new name in the save location, with
        /// the project file and data folder renamed; its SyncAsync(WriteToNetwork) copies.
        /// </summary>
        public static ZuFileCopier SetupToCopyAndRenameProject(string fullPathToCurrentProject, string saveLocation, string projectName, out string fullPathToNewProjectFile)
        {
            string oldName = Path.GetFileNameWithoutExtension(fullPathToCurrentProject);
            string ext = Path.GetExtension(fullPathToCurrentProject);
            string newFolder = Path.Combine(saveLocation, projectName);
            fullPathToNewProjectFile = Path.Combine(newFolder, projectName + ext);
            ZuFileCopier copier = new ZuFileCopier(Path.GetDirectoryName(fullPathToCurrentProject), newFolder);
            copier.Renames[oldName + ext] = projectName + ext;
            copier.Renames[GetSafeDataFolderName(oldName)] = GetSafeDataFolderName(projectName);
            return copier;
        }

        #endregion

        #region summaries

        public class PrideNixProjectSummary
        {
            public string Displayname { get; set; }
            public int FrameCount { get; set; }
            public DateTime DateModified { get; set; }
            public string ProjectFileFullPathAndFilename { get; set; }
            public string ThumbnailFileFullPathAndFilename { get; set; }
        }

        /// <summary>Null when the file is missing or is not a project.</summary>
        public static PrideNixProjectSummary GetProjectSummaryFromProjectFile(string projectFile)
        {
            if (!File.Exists(projectFile))
                return null;
            OpenProjectData data;
            try
            {
                data = GetDataProjectData(projectFile, false);
            }
            catch (Exception e)
            {
                ErrorLog.LogError(e, "Project summary", projectFile);
                return null;
            }
            if (data.previewImage != null)
                data.previewImage.Dispose();
            string dataFolder = Path.Combine(Path.GetDirectoryName(projectFile), GetSafeDataFolderName(Path.GetFileNameWithoutExtension(projectFile)));
            string nameFile = Path.Combine(dataFolder, "DisplayName.txt");
            return new PrideNixProjectSummary
            {
                Displayname = File.Exists(nameFile) ? File.ReadAllText(nameFile) : Path.GetFileNameWithoutExtension(projectFile),
                FrameCount = data.FrameCount,
                DateModified = File.GetLastWriteTime(projectFile),
                ProjectFileFullPathAndFilename = projectFile,
                ThumbnailFileFullPathAndFilename = Path.Combine(dataFolder, ProjectThumbnailFilename)
            };
        }

        #endregion

        /// <summary>Frees the full-size images the frames keep for drawing and the film view; they load again when next drawn.</summary>
        public void ClearMemoryCaches()
        {
            foreach (ZuVideoTrack track in VideoTracks)
                foreach (AnimationFrame frame in track)
                {
                    frame.ClearImageCaches();
                    frame.ClearFilmViewCaches();
                }
        }

        #region shortcut keys

        public ShortCutKeyModes CurrentShortCutKeyMode { get; set; }

        public void CarryOutKeyDownAction(ZuShortCutKey key)
        {
            switch (key.action)
            {
                case ShortCutKeyActions.Capture:
                    if (RequestFrameCaptured != null)
                        RequestFrameCaptured(1);
                    break;
                case ShortCutKeyActions.StepForward: UserStepForward(); break;
                case ShortCutKeyActions.StepBackward: UserStepBackwards(); break;
                case ShortCutKeyActions.GoToFirstFrame: UserStopAtFirstFrame(); break;
                case ShortCutKeyActions.GoToLastFrame: UserStopAtLastFrame(); break;
                case ShortCutKeyActions.DeleteFrame: UserDeleteCurrentFrame(); break;
                case ShortCutKeyActions.Undo: Undo(); break;
                case ShortCutKeyActions.Redo: Redo(); break;
                case ShortCutKeyActions.SaveProject: SaveProject(false); break;
                case ShortCutKeyActions.NewProject: Call(OpenNewProjectDialog); break;
                case ShortCutKeyActions.OpenProject: Call(OpenOpenProjectDialog); break;
                case ShortCutKeyActions.CloseProject: Call(RequestGUICloseProject); break;
            }
        }

        static void Call(Action action)
        {
            if (action != null)
                action();
        }

        #endregion

        /// <summary>
        /// Loads a project file in the background: the project, then its frames' images. A copy
        /// saved under another name takes the name of its file; the first video track is active.
        /// </summary>
        public class ZuProjectAsyncOpener
        {
            public event Action<PrideNixProject> ProjectLoaded;
            public event Action<string> ProjectLoadingFailed;
            public event Action ProjectLoadingCancelled;

            BackgroundWorker worker;

            public void OpenProjectAsync(string filename, string networkLocation = null, string updateProjectDisplayName = null)
            {
                worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                worker.DoWork += (s, e) =>
                {
                    InterfaceSettings settings = InterfaceSettings.TheInterfaceSettings != null ? InterfaceSettings.TheInterfaceSettings : new InterfaceSettings();
                    PrideNixProject project = OpenProject(filename, settings, Color.Black, worker);
                    project.networkLocation = networkLocation;
                    project.ActiveVideoTrackID = project.VideoTracks[0].VideoTrackID;
                    string name = Path.GetFileNameWithoutExtension(filename);
                    if (name != project.projectName)
                    {
                        project.SetProjectPaths(Path.GetDirectoryName(filename), name);
                        if (updateProjectDisplayName == null)
                            updateProjectDisplayName = name;
                    }
                    if (updateProjectDisplayName != null)
                        project.ProjectDisplayName = updateProjectDisplayName;
                    e.Cancel = worker.CancellationPending;
                    if (!e.Cancel)
                        project.LoadProjectFrames(worker, e, settings.PreviewFrameSize);
                    e.Result = project;
                };
                worker.RunWorkerCompleted += (s, e) =>
                {
                    if (e.Error != null || e.Cancelled)
                        Close();
                    if (e.Error != null)
                    {
                        ErrorLog.LogError(e.Error, "Open project", filename);
                        if (ProjectLoadingFailed != null)
                            ProjectLoadingFailed(e.Error.Message);
                    }
                    else if (e.Cancelled)
                    {
                        if (ProjectLoadingCancelled != null)
                            ProjectLoadingCancelled();
                    }
                    else if (ProjectLoaded != null)
                        ProjectLoaded((PrideNixProject)e.Result);
                };
                worker.RunWorkerAsync();
            }

            public void CancelLoadingAsyncProject()
            {
                if (worker != null)
                    worker.CancelAsync();
            }
        }
    }
}
