using System;
using System.Drawing;

namespace ZuiOSLib
{
    /// <summary>
    /// The title jobs the Titles tab starts. Each asks the GUI, through OpenTitleWindowDialog, to
    /// open the title editor at the current frame; the editor's helper commits the result.
    /// </summary>
    public partial class PrideNixProject
    {
        /// <summary>Raised with the title to edit (null for a new one), the frame, and the job.</summary>
        public event Action<ZuTitle, int, ZuTitle.TitleInitMode> OpenTitleWindowDialog;

        void OpenTitleEditor(ZuTitle title, ZuTitle.TitleInitMode mode)
        {
            if (OpenTitleWindowDialog != null)
                OpenTitleWindowDialog(title, title == null ? CurrentFrameIndex : title.StartFrame, mode);
        }

        public void UserInsertTitleDialog() { OpenTitleEditor(null, ZuTitle.TitleInitMode.InsertTitle); }
        public void UserOverlayTextDialog() { OpenTitleEditor(null, ZuTitle.TitleInitMode.OverlayText); }
        public void UserInsertSubTitles() { OpenTitleEditor(null, ZuTitle.TitleInitMode.SubTitles); }
        public void UserInsertCreditsDialog() { OpenTitleEditor(null, ZuTitle.TitleInitMode.Credits); }
        public void UserOverlaySpeechBubbleDialog() { OpenTitleEditor(null, ZuTitle.TitleInitMode.SpeechBubble); }

        /// <summary>Edits the selected title, else the one showing at the current frame; with neither, nothing opens.</summary>
        public void UserEditTitleDialog()
        {
            ZuTitle title = null;
            foreach (ZuTitle t in Titles)
                if (t.Selected) title = t;
            if (title == null && GetCurrentTitles() != null)
                title = (ZuTitle)GetCurrentTitles()[0];
            if (title != null)
                OpenTitleEditor(title, ZuTitle.TitleInitMode.EditTitle);
        }

        public bool AreTitlesSelected()
        {
            foreach (ZuTitle t in Titles)
                if (t.Selected) return true;
            return false;
        }

        /// <summary>The titles showing at the current frame, or null.</summary>
        public ZuTitleCollection GetCurrentTitles()
        {
            return Titles.GetTitlesAtFrame(CurrentFrameIndex);
        }

        /// <summary>
        /// Puts an edited or new title into the project as one undoable step. A title inserted with
        /// a background pushes the film along: blank frames of its length, generated from the
        /// background, go into the first video track under it, and later titles move along too.
        /// </summary>
        internal void CommitTitle(ZuTitle title, ZuTitle original, int startFrame, bool insert)
        {
            SaveStateForUndo(UndoActionType.EditTitles | UndoActionType.EditClips, LocalizeTools.GetString("_Title"), null);
            if (original != null)
            {
                Titles.Remove(original);
                title.startFrame = original.StartFrame;
                Titles.Add(title);
                Titles.Sort();
            }
            else if (insert && title.BackgroundGenerateInfo != null)
            {
                // The blank frames move the later titles along themselves.
                Image bkImg = ZuVideoClip.CreateBackgroundImage(title.BackgroundGenerateInfo, CaptureFrameSize);
                ZuVideoClip clip = VideoTracks[0].InsertBlankFrames(PreviewFrameSize, startFrame, bkImg, title.Duration);
                clip.AutoGenInfo = Utilities.Clone(title.BackgroundGenerateInfo);
                title.startFrame = startFrame;
                Titles.Add(title);
                Titles.Sort();
            }
            else if (insert)
                Titles.InsertAtFrame(startFrame, title);
            else
            {
                title.startFrame = startFrame;
                Titles.Add(title);
                Titles.Sort();
            }
            UpdateAnimationLength();
        }
    }
}
