using System;
using System.ComponentModel;
using System.Threading;

namespace ZuiOSLib
{
	/// <summary>
	/// What the program's sound library shows and hears of a sound.
	/// </summary>
	public partial class ZuSound
	{
		public delegate void ConvertSoundProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

		/// <summary>
		/// For a sound converted while it is listed. Sounds added through
		/// PrideNixProject.AddNewProjectSound are converted before they are made, so they never raise it.
		/// </summary>
		public event ConvertSoundProgressChangedEventHandler ConvertSoundProgressChanged;

		/// <summary>
		/// Raised, on a timer thread, when a sound started with Play has ended or been stopped.
		/// </summary>
		public event EventHandler SoundPlaybackComplete;

		private Timer playbackWatch;
		private readonly object playbackWatchLock = new object();

		/// <summary>The whole length, e.g. "1:15.5".</summary>
		public string DisplayTime
		{
			get { return TimeSpan.FromSeconds(TotalLengthInSeconds).ToString(@"m\:ss\.f"); }
		}

		private void WatchPlayback()
		{
			lock (playbackWatchLock)
			{
				if (playbackWatch != null)
					playbackWatch.Dispose();
				playbackWatch = new Timer(PlaybackWatchTick, null, 50, 50);
			}
		}

		private void PlaybackWatchTick(object state)
		{
			lock (playbackWatchLock)
			{
				if (playbackWatch == null || Playing)
					return;
				playbackWatch.Dispose();
				playbackWatch = null;
			}
			if (SoundPlaybackComplete != null)
				SoundPlaybackComplete(this, EventArgs.Empty);
		}
	}
}
