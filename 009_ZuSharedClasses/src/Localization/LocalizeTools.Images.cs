/*
 * Loads images embedded in this assembly under the Localization.Images resource prefix. They come
 * back either as ZuImage through a System.Drawing bitmap or as a frozen WPF image source. Each
 * named icon property opens the resource and builds a new image on every read, and nothing is
 * cached. LC also adds a short "_Key".gs() form for text lookup.
 */
using System.Globalization;
using System.IO;
using ZuGraphics;

namespace ZuiOSLib
{
	/// <summary>
	/// The program's art by file name, from Localization/Images (blank placeholders until the art
	/// is drawn), and the named icons the views show.
	/// </summary>
	public static partial class LocalizeTools
	{
		/// <summary>The culture the art and text were made for.</summary>
		public static bool IsDefaultCulture
		{
			// The culture name must match exactly, so plain "en" or "en-US" count as not default.
			get { return CultureInfo.CurrentCulture.Name == "en-GB"; }
		}

		static Stream OpenImage(string name)
		{
			// Resource names join namespace, folders and file with dots, so "Circle.png" is looked
			// up as ZuiOSLib.Localization.Images.Circle.png. The result is null when no such
			// resource exists.
			return typeof(LocalizeTools).Assembly.GetManifestResourceStream("ZuiOSLib.Localization.Images." + name);
		}

		/// <summary>Null when there is no image of that name.</summary>
		public static ZuImage GetImage(string name)
		{
			// The null check returns null for an unknown name instead of handing Bitmap a null
			// stream.
			using (Stream s = OpenImage(name))
				return s == null ? null : new ZuImage(new System.Drawing.Bitmap(s));
		}

		/// <summary>
		/// Every read decodes the file again, so a caller that draws an icon often should keep the
		/// result.
		/// </summary>
		public static ZuImage Circle { get { return GetImage("Circle.png"); } }
		public static ZuImage CrossHair { get { return GetImage("CrossHair.png"); } }
		public static ZuImage NoneBlack { get { return GetImage("NoneBlack.png"); } }
		public static ZuImage PauseBtnIcon { get { return GetImage("PauseBtnIcon.png"); } }
		public static ZuImage PlayBtnIcon { get { return GetImage("PlayBtnIcon.png"); } }
		public static ZuImage QMark { get { return GetImage("QMark.png"); } }
		public static ZuImage QMarkFlipped { get { return GetImage("QMarkFlipped.png"); } }
		public static ZuImage RubberTab { get { return GetImage("RubberTab.png"); } }
		public static ZuImage SmallChromaTab { get { return GetImage("SmallChromaTab.png"); } }
		public static ZuImage SoundsLabel { get { return GetImage("SoundsLabel.png"); } }
		public static ZuImage Square { get { return GetImage("Square.png"); } }
		public static ZuImage TitleBackgroundIcon { get { return GetImage("TitleBackgroundIcon.png"); } }
		public static ZuImage TitleColourPaletteIcon { get { return GetImage("TitleColourPaletteIcon.png"); } }
		public static ZuImage TitlePresetStyles { get { return GetImage("TitlePresetStyles.png"); } }
		public static ZuImage TitlesAnimations { get { return GetImage("TitlesAnimations.png"); } }
		public static ZuImage TitlesCustomise { get { return GetImage("TitlesCustomise.png"); } }
		public static ZuImage TitlesFX { get { return GetImage("TitlesFX.png"); } }
		public static ZuImage TitlesSpeechBubble { get { return GetImage("TitlesSpeechBubble.png"); } }

		// WPF member last (see 008's ZuGraphics/Geometry.cs).
		public static T GetImage<T>(string name) where T : System.Windows.Media.ImageSource
		{
			var img = new System.Windows.Media.Imaging.BitmapImage();
			img.BeginInit();
			// OnLoad makes EndInit read the whole stream, so the image no longer needs it
			// afterwards.
			img.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
			img.StreamSource = OpenImage(name);
			img.EndInit();
			// Freezing makes the image read-only so it can be used from threads other than the one
			// that built it.
			img.Freeze();
			// Unlike the ZuImage overload, a missing name leaves StreamSource null and EndInit
			// throws. A T that BitmapImage is not gives null.
			return img as T;
		}
	}

	/// <summary>Short name for LocalizeTools.GetString: LC.gs("_Key") or "_Key".gs().</summary>
	public static partial class LC
	{
		/// <summary>
		/// An extension method, so any string key can call gs() directly.
		/// </summary>
		public static string gs(this string key)
		{
			return LocalizeTools.GetString(key);
		}
	}
}
