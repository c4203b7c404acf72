using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZuiOSLib
{
	/// <summary>
	/// The settings the program keeps between runs: the general, playback and shortcut-key pages,
	/// and their file. Every field is written as it stands, so the members other parts add must
	/// be serializable (or [NonSerialized]).
	/// </summary>
	[Serializable]
	public partial class InterfaceSettings
	{
		public enum AspectRatioModes { AutoDetect, Manual, Automatic = AutoDetect }

		public enum DisplayLiveVideoMode { AtEndOfCaptureTrack, OverTrack, Off }

		/// <summary>The settings file; the folder is the error log's.</summary>
		public static string SettingsFilePath = Path.Combine(Path.GetDirectoryName(ErrorLog.GetLogFilePath()), "InterfaceSettings.bin");

		public static InterfaceSettings TheInterfaceSettings { get; set; }

		/// <summary>Reads the settings file into TheInterfaceSettings; defaults when there is none or it can't be read.</summary>
		public static InterfaceSettings Load()
		{
			InterfaceSettings settings = null;
			if (File.Exists(SettingsFilePath))
			{
				try
				{
					using (Stream s = File.OpenRead(SettingsFilePath))
						settings = (InterfaceSettings)new BinaryFormatter().Deserialize(s);
				}
				catch (Exception e)
				{
					ErrorLog.LogError(e, "Load settings");
				}
			}
			TheInterfaceSettings = settings != null ? settings : new InterfaceSettings();
			return TheInterfaceSettings;
		}

		public void Save()
		{
			try
			{
				using (Stream s = File.Create(SettingsFilePath))
					new BinaryFormatter().Serialize(s, this);
			}
			catch (Exception e)
			{
				ErrorLog.LogError(e, "Save settings");
			}
		}

		public AspectRatioModes AspectRatioMode { get; set; }
		public double AspectRatioWidth { get; private set; } = 4;
		public double AspectRatioHeight { get; private set; } = 3;

		/// <summary>Height over width: 4:3 gives 0.75.</summary>
		public double ProjectFrameRatio
		{
			get { return AspectRatioHeight / AspectRatioWidth; }
		}

		/// <summary>A ratio with a side of zero or less is not taken.</summary>
		public void SetAspectRatio(double width, double height)
		{
			if (width <= 0 || height <= 0)
				return;
			AspectRatioWidth = width;
			AspectRatioHeight = height;
			PrideNixProject.AspectRatioSet(this);
		}

		public Size DrawingFrameSize { get; set; } = new Size(640, 480);

		public bool AutosaveProjectAtInterval { get; set; }
		public bool AutoSaveProjectOnChange { get; set; }
		public double AutosaveFrequencyMins { get; set; } = 5;

		public bool DrawPlayCursorWhilstPlaying { get; set; } = true;
		public bool ScrollTimelineWhilePlaying { get; set; } = true;

		DisplayLiveVideoMode liveVideoMode;
		/// <summary>Turning live video off or on stops or restarts the open project's live view.</summary>
		public DisplayLiveVideoMode LiveVideoMode
		{
			get { return liveVideoMode; }
			set
			{
				bool wasEnabled = LiveVideoEnabled;
				liveVideoMode = value;
				if (wasEnabled != LiveVideoEnabled)
					PrideNixProject.LiveVideoSet(this);
			}
		}

		public bool LiveVideoEnabled
		{
			get { return LiveVideoMode != DisplayLiveVideoMode.Off; }
		}

		public static string LiveVideoModeTostring(DisplayLiveVideoMode mode)
		{
			switch (mode)
			{
				case DisplayLiveVideoMode.AtEndOfCaptureTrack: return LC.gs("_At_the_end_of_the_capture_track");
				case DisplayLiveVideoMode.OverTrack: return LC.gs("_Over_the_capture_track");
				default: return LC.gs("_Off");
			}
		}

		/// <summary>What the green play button plays.</summary>
		public PlayButtonAction GreenPlackBackButtonAction { get; set; } = new PlayButtonAction();
		public bool LoopPlayback { get; set; }
		public int PauseBeforeLoopSeconds { get; set; }

		/// <summary>Where new projects are made; null until one is chosen.</summary>
		public string SaveToLocation { get; set; }

		ZuShortCutKeysList shortCutKeys;

		/// <summary>The keys in use; the standard set until others are chosen.</summary>
		public ZuShortCutKeysList ShortCutKeys
		{
			get
			{
				if (shortCutKeys == null)
				{
					shortCutKeys = new ZuShortCutKeysList();
					shortCutKeys.Init();
				}
				return shortCutKeys;
			}
			set { shortCutKeys = value; }
		}
	}

	public enum PlayAction { PlayAll, PlayPreview }

	/// <summary>Play the whole film, or only the last PreviewFrames frames before the play cursor.</summary>
	[Serializable]
	public class PlayButtonAction
	{
		public PlayAction PlackbackAction { get; set; }
		public int PreviewFrames { get; set; }
	}
}
