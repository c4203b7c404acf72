using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using ZuGraphics;
using SizeF = ZuGraphics.SizeF;
using PointF = ZuGraphics.PointF;
using RectangleF = ZuGraphics.RectangleF;

namespace ZuiOSLib
{
	/// <summary>
	/// The title editor's members: how a title was started, its animation kind, effect list and
	/// effect transform, background, and the timeline strip the editor draws.
	/// </summary>
	public partial class ZuTitle
	{
		/// <summary>What the editor was opened to do.</summary>
		public enum TitleInitMode { InsertTitle, EditTitle, OverlayText, SubTitles, Credits, SpeechBubble }

		public enum AnimationType { kZuAnimationNone, kZuAnimationScrolling, kZuAnimationTypeOutHorizontal }

		public class TitleEffectInfo
		{
			public TitleEffects Effect;
			public ZuImage Image;
			public string Name;
		}

		public class BackgroundImageInfo
		{
			public string Name;
			public string SourceImageFilename;
			public ZuImage ThumbnailImage;
		}

		/// <summary>The background of an inserted title; null when it is laid over the film.</summary>
		public AutoGenerateInformation BackgroundGenerateInfo;
		/// <summary>Where a zoom effect centres, as fractions of the frame's width and height.</summary>
		public PointF EntranceZoomCenterPoint = new PointF(0.5, 0.5);
		public PointF ExitZoomCenterPoint = new PointF(0.5, 0.5);
		public bool ShowResizeHandles;

		/// <summary>As ZuTitle(): a title reads the frame size it needs when it is drawn, so it keeps nothing of the project.</summary>
		public ZuTitle(PrideNixProject project) { }

		public int StartFrameIndex { get { return StartFrame; } }

		public bool UsesScrolling
		{
			get
			{
				foreach (TitleTextBox tb in _textBoxes)
					if (tb.Scroll) return true;
				return false;
			}
		}

		void WriteEditorValues(SerializationInfo info)
		{
			info.AddValue("BackgroundGenerateInfo", BackgroundGenerateInfo);
			info.AddValue("ZoomCenters", new double[] { EntranceZoomCenterPoint.X, EntranceZoomCenterPoint.Y, ExitZoomCenterPoint.X, ExitZoomCenterPoint.Y });
		}

		void ReadEditorValues(SerializationInfo info)
		{
			BackgroundGenerateInfo = (AutoGenerateInformation)info.GetValue("BackgroundGenerateInfo", typeof(AutoGenerateInformation));
			double[] z = (double[])info.GetValue("ZoomCenters", typeof(double[]));
			EntranceZoomCenterPoint = new PointF(z[0], z[1]);
			ExitZoomCenterPoint = new PointF(z[2], z[3]);
		}

		/// <summary>Every effect a title can enter or leave with, each with a blank picture.</summary>
		public static List<TitleEffectInfo> GetTitleEntranceExitEffects()
		{
			var list = new List<TitleEffectInfo>();
			foreach (TitleEffects e in new[] { TitleEffects.None, TitleEffects.Fade, TitleEffects.ZoomIn, TitleEffects.ZoomOut,
				TitleEffects.TrackingZoomIn, TitleEffects.TrackingZoomOut, TitleEffects.SpinIn, TitleEffects.SpinOut,
				TitleEffects.SlideUp, TitleEffects.SlideDown, TitleEffects.SlideLeft, TitleEffects.SlideRight,
				TitleEffects.SlideUpLeft, TitleEffects.SlideUpRight, TitleEffects.SlideDownLeft, TitleEffects.SlideDownRight })
				list.Add(new TitleEffectInfo { Effect = e, Name = LocalizeTools.GetString("_" + e), Image = new Bitmap(120, 80) });
			return list;
		}

		/// <summary>The embedded title backgrounds, by name, each with a thumbnail.</summary>
		public static List<BackgroundImageInfo> GetSampleBackgroundImages()
		{
			var list = new List<BackgroundImageInfo>();
			var set = TitleBackgrounds.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);
			foreach (System.Collections.DictionaryEntry d in set)
				if (d.Value is Image)
					list.Add(new BackgroundImageInfo { Name = (string)d.Key, ThumbnailImage = ZuImageTools.ResizeImage(new ZuImage((Image)d.Value), new SizeF(120, 80)) });
			list.Sort((a, b) => string.Compare(a.Name, b.Name));
			return list;
		}

		/// <summary>
		/// The entrance or exit effect at this tick as a transform of the whole title over a view of
		/// this size, with the title's opacity in alpha. The phases are those the output frames use:
		/// the entrance runs for FadeInFrameCount ticks from 0, the exit over the last
		/// FadeOutFrameCount ticks; in between the matrix is the identity.
		/// </summary>
		public ZuMatrix GetEffectMatrixAtTick(int tick, SizeF size, ref double alpha)
		{
			var m = new Matrix();
			alpha = 1;
			TitleEffects effect;
			double p;
			bool entering = EntranceEffect != TitleEffects.None && tick < FadeInFrameCount;
			if (entering)
			{
				effect = EntranceEffect;
				p = Math.Max(0, (double)tick / FadeInFrameCount);
			}
			else if (ExitEffect != TitleEffects.None && tick > Duration - FadeOutFrameCount)
			{
				effect = ExitEffect;
				p = Math.Max(0, (double)(Duration - tick) / FadeOutFrameCount);
			}
			else
				return m;

			PointF c = entering ? EntranceZoomCenterPoint : ExitZoomCenterPoint;
			float cx = (float)(size.Width * c.X), cy = (float)(size.Height * c.Y);
			float w = (float)size.Width, h = (float)size.Height, q = (float)(1 - p);
			switch (effect)
			{
				case TitleEffects.Fade:
					alpha = p;
					break;
				case TitleEffects.ZoomIn:
					ScaleAbout(m, (float)p, cx, cy);
					break;
				case TitleEffects.ZoomOut:
					ScaleAbout(m, (float)(12 - 11 * p), cx, cy);
					break;
				case TitleEffects.TrackingZoomIn:
					// The title grows out of the chosen point while moving to its place.
					m.Translate(cx * q, cy * q);
					m.Scale((float)p, (float)p);
					break;
				case TitleEffects.TrackingZoomOut:
					ScaleAbout(m, (float)(1 + 11 * q), cx, cy);
					alpha = p;
					break;
				case TitleEffects.SpinIn:
				case TitleEffects.SpinOut:
					m.RotateAt((float)(540 * q), new System.Drawing.PointF(w / 2, h / 2));
					ScaleAbout(m, effect == TitleEffects.SpinIn ? (float)p : (float)(12 - 11 * p), w / 2, h / 2);
					break;
				default:
					// A slide comes in from, or leaves towards, the side its name points away from.
					string n = effect.ToString();
					float dx = n.Contains("Left") ? w : n.Contains("Right") ? -w : 0;
					float dy = n.Contains("Up") ? h : n.Contains("Down") ? -h : 0;
					if (!entering) { dx = -dx; dy = -dy; }
					m.Translate(dx * q, dy * q);
					break;
			}
			return m;
		}

		static void ScaleAbout(Matrix m, float s, float x, float y)
		{
			m.Translate(x, y);
			m.Scale(s, s);
			m.Translate(-x, -y);
		}

		/// <summary>
		/// The title's block on the editor's strip, with a red line at the ticker's frame.
		/// </summary>
		public void DrawDummyTitleOnTimeline(ZuGraphicsContext ctx, RectangleF rect, int ticker, double top, double height, double pixelsPerFrame)
		{
			ctx.FillRectangle(Color.FromArgb(150, 144, 0, 255), new RectangleF(rect.X, top, rect.Width, height));
			double x = ticker * pixelsPerFrame;
			ctx.DrawLine(Color.Red, 2, new PointF(x, top), new PointF(x, top + height));
		}

		/// <summary>
		/// The entrance and exit ramps over the frames from startFrame to endFrame, each a
		/// triangle as long as its effect's frames, drawn for the effects that are set.
		/// </summary>
		public void DrawFades(ZuGraphicsContext ctx, int startFrame, int endFrame, double top, double height, double trackHeight, double pixelsPerFrame, int firstVisibleFrame, int lastVisibleFrame)
		{
			double left = (startFrame - firstVisibleFrame) * pixelsPerFrame, right = (endFrame - firstVisibleFrame) * pixelsPerFrame;
			ZuColor ramp = Color.FromArgb(120, 255, 255, 255);
			if (EntranceEffect != TitleEffects.None)
			{
				var path = new ZuPath(new PointF(left, top + height));
				path.AddLine(left + FadeInFrameCount * pixelsPerFrame, top);
				path.AddLine(left, top);
				path.CloseFigure();
				ctx.FillPath(ramp, path);
			}
			if (ExitEffect != TitleEffects.None)
			{
				var path = new ZuPath(new PointF(right, top + height));
				path.AddLine(right - FadeOutFrameCount * pixelsPerFrame, top);
				path.AddLine(right, top);
				path.CloseFigure();
				ctx.FillPath(ramp, path);
			}
		}
	}
}
