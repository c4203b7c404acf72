/*
 * Renders the current animation frame as a stack of ZuDisplayLayer elements on the contents panel,
 * and turns mouse input on that panel into project calls in image coordinates. SetVideoTrackImages
 * keeps one entry of layers per video track, while SetLiveImage, SetOSImage, SetTitleImages,
 * UpdateSelectionImage and UpdateGridImage fill further layers. Every image placement goes through
 * SetImageToLayer, which builds a fit, crop and transform matrix and stores it on the layer
 * together with its inverse. The mouse handlers undo scroll and zoom with getLocation, then map
 * through the current display layer's InvertedMapping before calling the project. Fields such as
 * lastZoom, renderSizeChanged and lastDrawnFrameIndex are shared between the rendering and input
 * paths, and the project hooks are wired only once the project raises SetProjectDelegates.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using ZuiOSLib;
using ZuGraphics;
using System.Threading.Tasks;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuFilmView.xaml
	/// </summary>
	public partial class ZuFilmView : UserControl
	{
		/// <summary>
		/// Sets up the fixed layers before any track layers exist: dummyLayer and liveViewLayer
		/// start at z index 0 and osImage at 1, and SetVideoTrackImages later moves the live and
		/// osImage layers up beside the capture track.
		/// </summary>
		public ZuFilmView()
		{
			InitializeComponent();
			this.ClipToBounds = true;
			// The event is static, so the hooks on theProject are attached only when the project
			// raises it, not here.
			PrideNixProject.SetProjectDelegates += new EventHandler(PrideNixProject_SetProjectDelegates);
			contents.ClipToBounds = true;
			dummyLayer = AddNewLayer(0);
			liveViewLayer = AddNewLayer(0);
			osImage = AddNewLayer(1);
			contents.MouseMove += new MouseEventHandler(Contents_MouseMove);
			contents.MouseDown += new MouseButtonEventHandler(Contents_MouseDown);
			contents.MouseUp += new MouseButtonEventHandler(Contents_MouseUp);
		}

		/// <summary>
		/// Hands the project a callback that reads RenderSize at the moment it is called, so the
		/// project always gets the current size rather than the size at registration.
		/// </summary>
		void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
		{
			PrideNixProject.theProject.ProjectAspectRatioChanged += new Action(
							() =>
							{
							}
			);

			PrideNixProject.theProject.GetFilmViewWindowSize = new Func<SizeF>(()=> { return (SizeF)this.RenderSize; });							

			PrideNixProject.theProject.DrawingEventStarted += new EventHandler(TheProject_DrawingWithBrushStarted);
		}

		/// <summary>
		/// When drawing starts, the helper's current display layer is pointed straight at the
		/// active frame's drawing image, so strokes show without waiting for SetVideoTrackImages.
		/// </summary>
		void TheProject_DrawingWithBrushStarted(object sender, EventArgs e)
		{
			if (PrideNixProject.theProject.ActivePlaybackFrame != null && PrideNixProject.theProject.ActivePlaybackFrame.ActiveDrawingImage != null)
			{
				Image i = (Image)hlper.CurrentDisplayLayer;
				i.Source = PrideNixProject.theProject.ActivePlaybackFrame.ActiveDrawingImage.Img;
			}
		}


		/// <summary>
		/// These class handlers run after the contents handlers have seen the bubbling event, and
		/// marking it handled stops it from travelling further up the tree.
		/// </summary>
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			e.Handled = true;
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			e.Handled = true;
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			e.Handled = true;
			base.OnMouseUp(e);
		}


		/// <summary>
		/// Holds videoTrackLayers and CurrentDisplayLayer; the mouse handlers map points through
		/// CurrentDisplayLayer, so input goes nowhere while it is null.
		/// </summary>
		ZuFilmViewHelper hlper = new ZuFilmViewHelper();

		ZuDisplayLayer dummyLayer;
		ZuDisplayLayer liveViewLayer;
		ZuDisplayLayer osImage;

		/// <summary>
		/// Static, so all instances share them; each of the 100 slots, chosen by vTIndx in
		/// AsyncImageLoad, has an interlocked busy flag, the tick count when its load began and its
		/// pending task.
		/// </summary>
		static int[] vTlockers = new int[100];
		static long[] lockTickCounter = new long[100];
		static Task[] vTasks = new Task[100];

		/// <summary>
		/// Size of the live image and of the control at the last full layout of liveViewLayer;
		/// SetLiveImage redoes the layout when either differs.
		/// </summary>
		ZuGraphics.Size lastSetLiveImageSize = ZuGraphics.Size.Empty;
		System.Windows.Size lastSetLiveImageFilmViewSize = (System.Windows.Size)ZuGraphics.Size.Empty;

		bool lastLiveImageFlip;
		/// <summary>
		/// Set by UserControl_SizeChanged and cleared at the end of SetVideoTrackImages; while it
		/// is set, the skip for an in-progress stroke is bypassed so layers are refitted.
		/// </summary>
		bool renderSizeChanged;

		/// <summary>
		/// Image-space point of the last press, used by Contents_MouseMove to measure how far the
		/// pointer has travelled.
		/// </summary>
		PointF strLoc;

		/// <summary>
		/// Once set during a press it stays set until the left button is up, and Contents_MouseUp
		/// uses it to choose between a lift-off and a tap.
		/// </summary>
		bool mouseMovedWhilstDown;



		/// <summary>
		/// Created lazily by UpdateSelectionImage just above the title holders.
		/// </summary>
		public ZuDisplayLayer selectionLayer;

		/// <summary>
		/// Created lazily by UpdateGridImage at z 99 and then placed relative to a track.
		/// </summary>
		ZuDisplayLayer gridLayer;


		/// <summary>
		/// Takes one of three paths: a full layout when the layer is empty or the source size,
		/// control size or flip flag changed; a cheap swap of Source and Opacity otherwise; or
		/// clearing the layer when there is no valid image.
		/// </summary>
		public void SetLiveImage()
		{
			ZuImage img = ZuLiveImage.Instance.LiveImageRaw;

			double frameTransparency = 1;

			// Only in OverTrack mode and at or before the last frame of the capture track is the
			// live image faded; for example an alpha of 64 gives an opacity of 1 - 64/255, about
			// 0.75. Otherwise it is fully opaque.
			if (PrideNixProject.theProject.TheInterfaceSettings.LiveVideoMode == InterfaceSettings.DisplayLiveVideoMode.OverTrack && PrideNixProject.theProject.CurrentFrameIndex <= PrideNixProject.theProject.LastFrameOfCaptureTrackIndx)
			{
				frameTransparency = 1.0 - ((double)ZuLiveImage.Instance.LiveImageAlpha / 255.0);

			}

			// An empty layer gets a full layout, so the first valid image after a cleared layer
			// always takes this path.
			if (liveViewLayer.Source == null && img != null && img.isValid)
			{
				SetImageToLayer(new ZuDisplayItem(img), liveViewLayer, frameTransparency, ZuLiveImage.Instance.NeedToFlipY, false);
				lastSetLiveImageSize = img.Size;
				lastSetLiveImageFilmViewSize = this.RenderSize;
			}
			//if we have the same Image and there's been a change in the Image's size

			else if (img != null &&
					img.isValid &&
				(img.Size != lastSetLiveImageSize || lastSetLiveImageFilmViewSize != this.RenderSize || lastLiveImageFlip != ZuLiveImage.Instance.NeedToFlipY))
			{
				// Relaid out because the recorded sizes or flip flag no longer match, so the fit
				// matrix and the inverse used for mouse mapping are rebuilt.
				SetImageToLayer(new ZuDisplayItem(img), liveViewLayer, frameTransparency, ZuLiveImage.Instance.NeedToFlipY, false);
				lastSetLiveImageSize = img.Size;
				lastSetLiveImageFilmViewSize = this.RenderSize;
			}
			else if (img != null && img.isValid)
			{
				// Nothing affecting layout changed, so the existing RenderTransform, Mapping and
				// InvertedMapping are kept and only the pixels and opacity change.
				liveViewLayer.Source = img.Img;
				liveViewLayer.Opacity = frameTransparency;
			}
			else
			{
				// A null source here sends the next valid image down the full layout path.
				liveViewLayer.Source = null;
			}
			// The layer is made visible on every call, even when its source was just cleared;
			// HideLiveImage is the only hiding path.
			liveViewLayer.Visibility = Visibility.Visible;


		}

		public void HideLiveImage()
		{
			liveViewLayer.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// A lastOSID of -1 means no frame is cached, so the next SetOSImage always draws.
		/// </summary>
		int lastOSID = -1;
		byte lastOSTrans = 128;

		/// <summary>
		/// A null frame hides the layer. The same frame id with the same alpha returns early, so
		/// repeated calls per tick are cheap.
		/// </summary>
		public void SetOSImage(AnimationFrame fr)
		{
			try
			{
				if (fr == null)
				{
					HideOSImage();
					return;
				}

				if (fr.FrameID == lastOSID && ZuLiveImage.Instance.LiveImageAlpha == lastOSTrans)
					return;
				// The alpha is recorded before the image is fetched, so a changed alpha counts as
				// drawn even when the image turns out to be invalid.
				lastOSTrans = ZuLiveImage.Instance.LiveImageAlpha;

				ZuImage img;

				// Low-res mode uses the cached preview image, otherwise the full captured image.
				if (PrideNixProject.theProject.ShouldDisplayLowResImages)
				{
					img = fr.CachedPreviewImage;
				}
				else
				{
					img = fr.CachedCapFullImage;
				}

				if (PrideNixProject.theProject.ShouldDisplayLowResImages)
				{
					// Here the opacity is alpha/255, the complement of the live fade in
					// SetLiveImage: an alpha of 64 gives osImage about 0.25 while the live image
					// sits at about 0.75.
					SetImageToLayer(new ZuDisplayItem(img), osImage, ((double)ZuLiveImage.Instance.LiveImageAlpha / 255.0));
				}
				else
				{
					SetImageToLayer(new ZuDisplayItem(img), osImage, ((double)ZuLiveImage.Instance.LiveImageAlpha / 255.0));
				}
				osImage.Visibility = Visibility.Visible;
				// Only a valid image caches the id, so a frame whose image is not ready yet is
				// tried again on the next call.
				if (img != null && img.isValid)
					lastOSID = fr.FrameID;
			}
			catch (Exception e)
			{
				// Any exception is logged and swallowed, and whatever layer state was already set
				// stays as it is.
				ErrorLog.LogError(e, "SetOSImage");
			}
		}

		/// <summary>
		/// Resetting lastOSID makes the next SetOSImage redraw even when it is given the same
		/// frame.
		/// </summary>
		public void HideOSImage()
		{
			osImage.Visibility = Visibility.Hidden;
			lastOSID = -1;
		}


		/// <summary>
		/// Each new layer clips to its bounds and gets its stacking order through Canvas.SetZIndex;
		/// AddNewLayer then puts it into contents.
		/// </summary>
		private ZuDisplayLayer createLayer(int zPosition)
		{
			ZuDisplayLayer newLayer = new ZuDisplayLayer();
			newLayer.IsVisibleChanged += new DependencyPropertyChangedEventHandler(layer_IsVisibleChanged);
			newLayer.ClipToBounds = true;
			Canvas.SetZIndex(newLayer, zPosition);
			return newLayer;
		}

		void layer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		private ZuDisplayLayer AddNewLayer(int zPosition)
		{
			ZuDisplayLayer newLayer = createLayer(zPosition);
			contents.Children.Add(newLayer);
			return newLayer;
		}


		/// <summary>
		/// A slot that already holds a task makes the call return without loading; once 100,000,000
		/// ticks (ten seconds, as a tick is 100 ns) have passed since that load began, the slot is
		/// cleared so a later call can start over. The task runs on the calling thread through
		/// RunSynchronously, and its continuation is queued on the current synchronization context.
		/// </summary>
		private void AsyncImageLoad(Func<ZuImage> loadImgFunc, ZuDisplayLayer layerToSet, double frameTransparency, int vTIndx, Action onComplete)
		{
			ZuImage imgToDisplay = null;

			if(vTasks[vTIndx] != null)
			{
				if (DateTime.Now.Ticks - lockTickCounter[vTIndx] > 100000000)//kill it after a while if it's dead
				{
					vTasks[vTIndx] = null;
				}
				return;
			}

			vTasks[vTIndx] = new Task(() =>
			{
				// The flag moves from 0 to 1 only when it was free; if it was already taken, the
				// body returns and the continuation runs with a null image, which SetImageToLayer
				// ignores.
				if (System.Threading.Interlocked.CompareExchange(ref vTlockers[vTIndx], 1, 0) != 0)
					return;
				lockTickCounter[vTIndx] = DateTime.Now.Ticks;

				try
				{
					imgToDisplay = loadImgFunc();
				}
				catch
				{
					System.Threading.Interlocked.Exchange(ref vTlockers[vTIndx], 0);
				}
				finally
				{
					// The finally resets the flag whether or not the load threw.
					System.Threading.Interlocked.Exchange(ref vTlockers[vTIndx], 0);
				}
			});
			vTasks[vTIndx].ContinueWith(t1 =>
			{
				// Runs on the captured context, so layer properties are set from the thread that
				// owns the layer.
				SetImageToLayer(new ZuDisplayItem(imgToDisplay), layerToSet, frameTransparency);
				// The loaded image is disposed once the layer has been set from it.
				if (imgToDisplay != null)
					imgToDisplay.Dispose();
				imgToDisplay = null;
				if (onComplete != null)
					onComplete();
				// Emptying the slot lets the next call for the same index start a new load.
				vTasks[vTIndx] = null;
			}, TaskScheduler.FromCurrentSynchronizationContext());

			vTasks[vTIndx].RunSynchronously();
		}

		int lastDrawnFrameIndex = -1;
		/// <summary>
		/// True until SetVideoTrackImages records the current frame index at its end.
		/// </summary>
		private bool FrameChanged
		{
			get
			{
				return (lastDrawnFrameIndex != PrideNixProject.theProject.CurrentFrameIndex);
			}
		}

		/// <summary>
		/// Works in two passes: the first makes sure each track index in the collection has a layer
		/// entry with current z positions, and the second fills or hides those layers. With three
		/// tracks, track 0 gets z 30 and 31, track 1 gets 20 and 21, and track 2 gets 10 and 11, so
		/// lower indexes draw on top.
		/// </summary>
		public void SetVideoTrackImages(AnimationFrameCollection fc)
		{
			if (PrideNixProject.theProject == null)
				return;
			// While the left button draws on the active frame and neither the frame nor the size
			// has changed, nothing is redrawn, so the layer under the stroke is not replaced
			// mid-stroke.
			if (PrideNixProject.theProject != null && !FrameChanged && !renderSizeChanged && PrideNixProject.theProject.DrawingOnActiveFrame && Mouse.LeftButton == MouseButtonState.Pressed)
				return;

			contents.Background = ZuGraphics.ZuGraphicsContext.GetBrush(PrideNixProject.theProject.DefaultBackgroundColour);

			// With the film view tool in drawing edit mode, drawing layers are made even for
			// tracks that have no frame, so there is something to draw on.
			bool drawFullDrawingToolFilmView = PrideNixProject.theProject.IsUsingFilmViewTool && PrideNixProject.theProject.CurrentImageEditMode == PrideNixProject.ImageType.DrawingImage;

			//check number of layers exists, add layer if needed
			for (int i = 0; i < fc.Length; i++)
			{
				// Spacing of 10 per track leaves room for the drawing layer at +1, the live and
				// osImage layers at +5 and +6, and grid offsets of ±5.
				int zPosition = (fc.Length - i) * 10;

				// The layer list only grows. A null slot past its end gets an empty entry, or a
				// drawing layer when the drawing tool needs one, so indexes stay aligned with fc.
				if (hlper.videoTrackLayers.Count <= i)
				{
					ZuiOSLib.VideoTrackLayer vtl = new VideoTrackLayer();
					if (fc[i] != null)
					{
						if (fc[i].HasCapturedImage || fc[i].LoadImageFromVideoSource != null)
						{
							vtl.CapturedImageLayer = AddNewLayer(zPosition);
						}
						if (fc[i].HasDrawingImage)
						{
							vtl.DrawingLayer = AddNewLayer(zPosition + 1);
						}
						hlper.videoTrackLayers.Add(vtl);
					}
					else if (drawFullDrawingToolFilmView)//just add drawing layer;
					{
						vtl.DrawingLayer = AddNewLayer(zPosition + 1);
						hlper.videoTrackLayers.Add(vtl);
					}
					else
					{
						hlper.videoTrackLayers.Add(vtl);
					}
				}
				else
				{
					// An existing entry whose frame is null has its captured layer hidden, and its
					// drawing layer is shown only while the drawing tool needs it, being created
					// then if missing.
					if (fc[i] == null)
					{
						if (hlper.videoTrackLayers[i].CapturedImageLayer != null)
						{
							hlper.videoTrackLayers[i].CapturedImageLayer.Hidden = true;
						}
						if (hlper.videoTrackLayers[i].DrawingLayer != null)
						{
							if (!drawFullDrawingToolFilmView)
							{
								hlper.videoTrackLayers[i].DrawingLayer.Hidden = true;
							}
							else
							{
								hlper.videoTrackLayers[i].DrawingLayer.Hidden = false;
							}
						}
						else if (drawFullDrawingToolFilmView)
						{
							//just add a drawing layer
							hlper.videoTrackLayers[i].DrawingLayer = AddNewLayer(zPosition + 1);
						}
						// This skips the capture-track check below, so the live and osImage layers
						// keep their earlier z when this track's frame is null.
						continue;
					}

					if (fc[i].HasCapturedImage || fc[i].LoadImageFromVideoSource != null)
					{
						if (hlper.videoTrackLayers[i].CapturedImageLayer == null)
						{
							hlper.videoTrackLayers[i].CapturedImageLayer = AddNewLayer(zPosition);
						}
						// Z positions are set again on every call, since a change in the
						// collection's length shifts every track's value.
						hlper.videoTrackLayers[i].CapturedImageLayer.ZPosition = zPosition;
					}
					if (fc[i].HasDrawingImage || drawFullDrawingToolFilmView)
					{
						if (hlper.videoTrackLayers[i].DrawingLayer == null)
						{
							hlper.videoTrackLayers[i].DrawingLayer = AddNewLayer(zPosition + 1);
						}
						hlper.videoTrackLayers[i].DrawingLayer.ZPosition = zPosition + 1;
					}
				}

				// Capture track 1 of three puts the live layer at 25 and osImage at 26, above
				// track 1 and below track 0.
				if (i == PrideNixProject.theProject.CaptureTrackIndex)
				{
					liveViewLayer.ZPosition = zPosition + 5;
					osImage.ZPosition = zPosition + 6;
				}
			}

			// layerIndx advances together with i, so both address the same track entry.
			int layerIndx = 0;
			for (int i = 0; i < hlper.videoTrackLayers.Count; i++)
			{
				if (i < fc.Length && fc[i] != null)
				{
					AnimationFrame af = fc[i];
					// FrameTransparency, FrameTransform and cropRect are read by the same track
					// index as the frame.
					double transparency = fc.FrameTransparency[i];

					ZuMatrixData transformData = fc.FrameTransform[i];
					RectangleF cropRect = fc.cropRect[i];
					if (af != null)
					{
						// Low-res mode uses a single layer per track: the captured layer, with the
						// drawing layer hidden, when there is a captured image or video source,
						// and the drawing layer otherwise. It redraws whether or not a stroke is
						// in progress.
						if (PrideNixProject.theProject.ShouldDisplayLowResImages)
						{
							ZuDisplayLayer layerToDisplayOn;
							if (af.HasCapturedImage || af.LoadImageFromVideoSource != null)
							{
								layerToDisplayOn = hlper.videoTrackLayers[layerIndx].CapturedImageLayer;
								if (hlper.videoTrackLayers[layerIndx].DrawingLayer != null)
									hlper.videoTrackLayers[layerIndx].DrawingLayer.Hidden = true;
							}
							else
							{
								layerToDisplayOn = hlper.videoTrackLayers[layerIndx].DrawingLayer;
							}

							if (layerToDisplayOn != null)
							{
								if (af.CachedPreviewImage == null)
								{
									var temp = af.CachedPreviewImage;//trigger getting it
								}
								// If the preview is still null after the read above,
								// SetImageToLayer returns and the layer keeps its previous
								// content.
								SetImageToLayer(new ZuDisplayItem(af.CachedPreviewImage), layerToDisplayOn, transparency, transformData, cropRect);
							}
						}
						else
						{
							// The captured layer is refreshed unless a stroke is in progress on an
							// unchanged frame and size while the drawing image is being edited, so
							// drawing does not reload the photo beneath it.
							if (!PrideNixProject.theProject.DrawingOnActiveFrame || FrameChanged || renderSizeChanged || PrideNixProject.theProject.CurrentImageEditMode == ZuiOSLib.PrideNixProject.ImageType.CapturedImage)
							{
								if (af.HasCapturedImage || af.LoadImageFromVideoSource != null)
								{
									if (hlper.videoTrackLayers[layerIndx].CapturedImageLayer != null)
									{
										var capturedImgLayer = hlper.videoTrackLayers[layerIndx].CapturedImageLayer;

										bool addedByVideoSource = af.IsFromVideoSource;
										SetImageToLayer(new ZuDisplayItem(af.CachedCapFullImage), capturedImgLayer, transparency, transformData, cropRect);
									}
								}
								else
								{
									if (hlper.videoTrackLayers[layerIndx].CapturedImageLayer != null)
										hlper.videoTrackLayers[layerIndx].CapturedImageLayer.Hidden = true;
								}
							}
							if (af.HasDrawingImage)
							{
								// The same rule applies to the drawing layer in reverse: it is
								// left alone during a stroke on an unchanged frame and size while
								// the captured image is being edited.
								if ((!PrideNixProject.theProject.DrawingOnActiveFrame || FrameChanged || renderSizeChanged || PrideNixProject.theProject.CurrentImageEditMode == ZuiOSLib.PrideNixProject.ImageType.DrawingImage)
									&& hlper.videoTrackLayers[layerIndx].DrawingLayer != null)//set new image
								{
									var ds = af.CachedDrawingFullImage;
									// An invalid cached drawing hides the layer rather than
									// leaving the previous frame's drawing visible.
									if (ds != null && ds.isValid)
									{
										hlper.videoTrackLayers[layerIndx].DrawingLayer.Hidden = false;
										SetImageToLayer(new ZuDisplayItem(ds), hlper.videoTrackLayers[layerIndx].DrawingLayer, transparency, transformData, cropRect);
									}
									else
									{
										hlper.videoTrackLayers[layerIndx].DrawingLayer.Hidden = true;
									}
								}
							}
							else
							{
								//hide it since it can't be drawing
								if (hlper.videoTrackLayers[layerIndx].DrawingLayer != null)
									hlper.videoTrackLayers[layerIndx].DrawingLayer.Hidden = true;
							}
						}
					}
				}
				else
				{
					// Entries past the end of the collection, or with a null frame, have both
					// layers hidden but kept for reuse.
					if (hlper.videoTrackLayers[layerIndx].DrawingLayer != null)
						hlper.videoTrackLayers[layerIndx].DrawingLayer.Hidden = true;

					if (hlper.videoTrackLayers[layerIndx].CapturedImageLayer != null)
						hlper.videoTrackLayers[layerIndx].CapturedImageLayer.Hidden = true;
				}
				layerIndx++;
			}

			// Records the frame, so FrameChanged stays false until CurrentFrameIndex moves.
			if (PrideNixProject.Exists)
				lastDrawnFrameIndex = PrideNixProject.theProject.CurrentFrameIndex;

			renderSizeChanged = false;
			// Optimized mode lets the runtime decide whether this generation-0 collection actually
			// runs.
			System.GC.Collect(0, System.GCCollectionMode.Optimized);
		}


		/// <summary>
		/// Mirrors through negative scales, with -1 on a flipped axis and 1 otherwise, and applies
		/// no crop.
		/// </summary>
		private void SetImageToLayer(ZuDisplayItem itemToDisplay, ZuDisplayLayer layerToSet, double frameTransparency, bool flipY, bool flipX)
		{
			ZuMatrixData mData = new ZuMatrixData();
			float flipYs = flipY ? -1f : 1f;
			float flipXs = flipX ? -1f : 1f;
			mData.XScale = flipXs;
			mData.YScale = flipYs;

			SetImageToLayer(itemToDisplay, layerToSet, frameTransparency, mData, default(RectangleF));
		}

		/// <summary>
		/// Composes the layer matrix in a fixed order: the fit scale and centring chosen by
		/// ImageResizeMode, then the crop offset, then transMtrx about the view centre. It then
		/// stores Mapping, InvertedMapping and DisplayScale, which the mouse handlers use to get
		/// back to image coordinates.
		/// </summary>
		private void SetImageToLayer(ZuDisplayItem itemToDisplay, ZuDisplayLayer layerToSet, double frameTransparency, ZuMatrixData transMtrx = null, RectangleF cropRect = default(RectangleF))
		{
			if (!PrideNixProject.Exists)
				return;
			layerToSet.Stretch = System.Windows.Media.Stretch.None;


			// With no valid image and no drawing, the method returns and the layer keeps its old
			// content and matrices.
			if (itemToDisplay == null || ((itemToDisplay.theImage == null || !itemToDisplay.theImage.isValid) && itemToDisplay.drawingGroup == null))
				return;


			//if the image to display is smaller or bigger than the screen
			//then scale and translate it so it's positioned in the middle


			RectangleF viewRect = new RectangleF(0, 0, this.RenderSize.Width, this.RenderSize.Height);



			// For a 640x480 item in a 1280x720 view, hRatio is 1.5 and wRatio is 2.
			double hRatio = viewRect.Height / itemToDisplay.Height;
			double wRatio = viewRect.Width / itemToDisplay.Width;

			ZuMatrix mData = new ZuMatrix();
			double displayScale = 1;

			double xDisplayTranslate = 0;
			double yDisplayTranslate = 0;

			switch (PrideNixProject.theProject.ImageResizeMode)
			{
				// A wide item is fitted by height and centred horizontally: 640x480 scales by 1.5
				// to 960 wide, and xDisplayTranslate is (1280 - 960) / 2 = 160. A tall or square
				// item is fitted by width instead.
				case ZuGraphics.ZuImageTools.ResizeImageMode.StretchImageToFit:
					if (itemToDisplay.Width > itemToDisplay.Height)
					{
						xDisplayTranslate = (this.RenderSize.Width - (itemToDisplay.Width * hRatio)) / 2;


						mData.Scale(hRatio, hRatio);
						mData.Translate(xDisplayTranslate, 0);
						displayScale = hRatio;

					}
					else
					{
						yDisplayTranslate = (this.RenderSize.Height - (itemToDisplay.Height * wRatio)) / 2;

						mData.Scale(wRatio, wRatio);
						mData.Translate(0, yDisplayTranslate);
						displayScale = wRatio;
					}
					break;
				// The axes scale independently, and the reported scale is their mean, for example
				// (2 + 1.5) / 2 = 1.75.
				case ZuGraphics.ZuImageTools.ResizeImageMode.StretchToFit:
					mData.Scale(wRatio, hRatio);

					displayScale = (wRatio + hRatio) / 2;
					break;
				// This is the opposite choice from above: 640x480 scales by wRatio 2 to 960 high,
				// and yDisplayTranslate is (720 - 960) / 2 = -120, so the item overflows equally
				// at top and bottom.
				case ZuGraphics.ZuImageTools.ResizeImageMode.AspectFill:
					if (itemToDisplay.Width < itemToDisplay.Height)
					{
						xDisplayTranslate = (this.RenderSize.Width - (itemToDisplay.Width * hRatio)) / 2;

						mData.Scale(hRatio, hRatio);
						mData.Translate(xDisplayTranslate, 0);
						displayScale = hRatio;
					}
					else
					{
						yDisplayTranslate = (this.RenderSize.Height - (itemToDisplay.Height * wRatio)) / 2;

						mData.Scale(wRatio, wRatio);
						mData.Translate(0, yDisplayTranslate);
						displayScale = wRatio;
					}
					break;
				// Any other mode leaves the matrix as identity and the display scale at 1.
				default:
					break;

			}

			// cropRect is in fractions of the item; a Left of 0.25 in a 1280-wide view adds a 320
			// shift.
			if (cropRect != default(RectangleF))
			{
				mData.Translate(viewRect.Width * cropRect.Left, viewRect.Height * cropRect.Top);
			}

			// The transform is applied about the view centre by moving the centre to the origin,
			// multiplying and moving back. Its scale factors are the view size over 1280 and 720,
			// so a 640x360 view gives 0.5 on both axes.
			if (transMtrx != null)
			{
				double xScaleFactor = viewRect.Width / 1280.0;
				double yScaleFactor = viewRect.Height / 720.0;
				mData.Translate(-viewRect.Width / 2, -viewRect.Height / 2);
				mData.Multiply(transMtrx.ToMatrix(xScaleFactor, yScaleFactor, ZuMatrixData.ComboOrder.TransRotZoom));
				mData.Translate(viewRect.Width / 2, viewRect.Height / 2);
			}


			if (itemToDisplay.theImage != null && itemToDisplay.theImage.isValid)
			{
				// Bitmaps use RenderTransform, which leaves layout alone, while drawings below use
				// LayoutTransform with a Margin.
				layerToSet.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
				layerToSet.VerticalAlignment = System.Windows.VerticalAlignment.Center;
				layerToSet.RenderTransform = mData.BaseTrans;
				if (cropRect == default(RectangleF))
					layerToSet.Source = itemToDisplay.theImage.Img;
				else
				{
					try
					{
						// The fractions become pixels: a Width of 0.5 on a 640-wide item crops 320
						// pixels. Any exception from CroppedBitmap falls back to the whole image.
						layerToSet.Source = new CroppedBitmap(itemToDisplay.theImage.Img, new Int32Rect((int)(itemToDisplay.Width * cropRect.Left), (int)(itemToDisplay.Height * cropRect.Top), (int)(itemToDisplay.Width * cropRect.Width), (int)(itemToDisplay.Height * cropRect.Height)));
					}
					catch
					{
						layerToSet.Source = itemToDisplay.theImage.Img;
					}
				}
				layerToSet.Hidden = false;
				layerToSet.ClipToBounds = true;
				layerToSet.Opacity = (float)(frameTransparency);


			}
			else if (itemToDisplay.drawingGroup != null)
			{
				//drawing

				layerToSet.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				layerToSet.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				layerToSet.LayoutTransform = mData.BaseTrans;

				// Clipping the drawing to the item's rectangle keeps its extent at the item size,
				// whatever the strokes cover.
				DrawingImage dri = new DrawingImage()
				{
					Drawing = new DrawingGroup()
					{
						Children = { itemToDisplay.drawingGroup },
						ClipGeometry = new RectangleGeometry(new Rect(0, 0, itemToDisplay.Width, itemToDisplay.Height))
					}
				};

				// Layout ignores the translation part of a LayoutTransform, so the centring offset
				// is applied as a margin instead.
				layerToSet.Margin = new System.Windows.Thickness(xDisplayTranslate, yDisplayTranslate, 0, 0);
				layerToSet.Source = dri;
				layerToSet.Hidden = false;
				layerToSet.Opacity = (float)(frameTransparency);

				layerToSet.InvalidateVisual();
				itemToDisplay = null;
			}
			else
			{
				layerToSet.Hidden = true;
			}

			// The inverse is what the mouse handlers apply; an identity matrix gets a fresh
			// identity rather than being inverted.
			if (!mData.IsIdentity)
			{
				layerToSet.InvertedMapping = mData.Invert();
			}
			else
			{
				layerToSet.InvertedMapping = new ZuMatrix();
			}
			layerToSet.Mapping = mData;

			// The mouse handlers pass 1 / DisplayScale to the project, so a scale of 1.5 gives
			// about 0.667 image units per view unit.
			layerToSet.DisplayScale = (float)displayScale;

		}

		/// <summary>
		/// Wraps either a ZuImage, whose size is taken from the image, or a DrawingGroup with a
		/// given size; a null image leaves the size at zero.
		/// </summary>
		class ZuDisplayItem
		{
			public ZuImage theImage;
			public DrawingGroup drawingGroup;
			public SizeF displayItemSize;
			public ZuDisplayItem(ZuImage img)
			{
				theImage = img;
				if (img != null)
					displayItemSize = img.Size;
			}

			public ZuDisplayItem(DrawingGroup dg, SizeF size)
			{
				this.drawingGroup = dg;
				displayItemSize = size;
			}

			public double Height
			{
				get
				{
					return displayItemSize.Height;
				}
			}

			public double Width
			{
				get
				{
					return displayItemSize.Width;
				}
			}

		}

		public void HideVideoLayers()
		{
			videoTrackImage.Visibility = System.Windows.Visibility.Hidden;
		}

		/// <summary>
		/// Title holders sit at 999, above every track layer, and the selection layer goes one
		/// above them.
		/// </summary>
		int TitleZPosition = 999;

		List<ZuDisplayLayer> titleImageLayers = new List<ZuDisplayLayer>();


		List<Canvas> titleHolders = new List<Canvas>();

		/// <summary>
		/// Keeps one Canvas holder per title; the list only grows, and holders beyond the title
		/// count are emptied and hidden. Each title's holder children are then made to match the
		/// images from GetUIElementTexboxes at the title's relative tick, for example frame 30 with
		/// a start of 25 gives tick 5.
		/// </summary>
		public void SetTitleImages(ZuTitleCollection titles, ZuGraphics.SizeF displaySize)
		{
			if (titles == null)
				titles = new ZuTitleCollection();

			for (int i = 0; i < titles.Count; i++)
			{
				if (titleHolders.Count <= i)
				{
					Canvas holder = new Canvas();
					Canvas.SetZIndex(holder, TitleZPosition);
					titleHolders.Add(holder);
					contents.Children.Add(holder);
				}
			}

			for (int i = 0; i < titleHolders.Count; i++)
			{
				if (i >= titles.Count)
				{
					titleHolders[i].Children.Clear();
					titleHolders[i].Visibility = Visibility.Hidden;
				}
				else
				{
					titleHolders[i].Visibility = Visibility.Visible;
				}
			}

			int layerIndx = 0;
			foreach (ZuTitle aTitle in titles)
			{
				Canvas holder = titleHolders[layerIndx];
				layerIndx++;

				int relativeTickIndex = PrideNixProject.theProject.CurrentFrameIndex - aTitle.StartFrameIndex;

				var UIElements = aTitle.GetUIElementTexboxes(false, relativeTickIndex, (SizeF)this.RenderSize);

				List<System.Windows.Controls.Image> elementsToRemove = new List<System.Windows.Controls.Image>();

				// Removals are gathered first, so Children is not changed while it is being
				// enumerated.
				foreach (Image di in holder.Children)
				{
					// found stays true only when the child matches none of the title's current
					// images, and such children are removed.
					bool found = true;
					foreach (ZuTitle.TextBoxImageSet dibbs in UIElements.Values)
					{
						if (di == dibbs.GrabLinesImage || di == dibbs.TextImage || di == dibbs.SpeechBubbleImage)
						{
							found = false;
						}
					}
					if (found)
						elementsToRemove.Add(di);
				}

				foreach (Image di in elementsToRemove)
				{
					holder.Children.Remove(di);
				}

				foreach (ZuTitle.TextBoxImageSet elt in UIElements.Values)
				{
					if (elt.SpeechBubbleImage != null && !holder.Children.Contains(elt.SpeechBubbleImage))
					{
						holder.Children.Add(elt.SpeechBubbleImage);
					}
					// The text image is added only when it has no parent, since a WPF element can
					// belong to only one parent.
					if (!holder.Children.Contains(elt.TextImage) && elt.TextImage.Parent == null)
					{
						holder.Children.Add(elt.TextImage);
					}
					if (elt.GrabLinesImage != null && !holder.Children.Contains(elt.GrabLinesImage))
					{
						holder.Children.Add(elt.GrabLinesImage);
					}
				}

				double effectOpacity = 1;
				// effectOpacity starts at 1 and is passed by reference, so the effect can fade the
				// whole holder along with its transform.
				holder.RenderTransform = aTitle.GetEffectMatrixAtTick(relativeTickIndex, (SizeF)this.RenderSize, ref effectOpacity).BaseTrans;
				holder.Opacity = effectOpacity;
			}
		}


		private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
		}

		private void UserControl_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
		}

		private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
		}



		/// <summary>
		/// The point goes from control coordinates, through getLocation to undo scroll and zoom,
		/// then through the current layer's inverse into image space. The screen point is kept
		/// alongside it, and drag tracking starts over on each press.
		/// </summary>
		private void Contents_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (!PrideNixProject.Exists)
				return;

			ZuDisplayLayer currentDispLayer = hlper.CurrentDisplayLayer;

			if (currentDispLayer == null)
				return;

			PointF locationOfUserTouch = (PointF)e.GetPosition(this);
			locationOfUserTouch = getLocation(locationOfUserTouch);
			PointF locationTouchScreen = locationOfUserTouch;

			locationOfUserTouch = currentDispLayer.InvertedMapping.TransformPoint(locationOfUserTouch);



			//Selection tool stuff
			ZuSelectionController.CurrentImageDisplayTransforms = currentDispLayer.InvertedMapping;
			strLoc = locationOfUserTouch;
			mouseMovedWhilstDown = false;




			// Mouse capture is taken only when the project accepts the press.
			if (PrideNixProject.theProject.UserPressOnFilmView(locationOfUserTouch, (SizeF)this.RenderSize, 1 / currentDispLayer.DisplayScale, locationTouchScreen))
			{

				contents.CaptureMouse();  //this will mean contents_MouseMove gets called, not just while pressed.
			}
		}
		/// <summary>
		/// Undoes scrolling and zoom: with a horizontal offset of 100 and zoom 2, a point at x 50
		/// maps to (50 + 100) / 2 = 75.
		/// </summary>
		private PointF getLocation(PointF location)
		{
			location.X = (location.X + scrollHolder.HorizontalOffset) / lastZoom;
			location.Y = (location.Y + scrollHolder.VerticalOffset) / lastZoom;
			return location;
		}

		private void UserControl_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{

		}


		/// <summary>
		/// Builds an unclipped point and one clamped to the control, maps both into image space,
		/// and forwards them either as a drag or as a hover.
		/// </summary>
		private void Contents_MouseMove(object sender, MouseEventArgs e)
		{
			if (!PrideNixProject.Exists)
				return;

			PointF realLocation = (PointF)e.GetPosition(this);
			realLocation = getLocation(realLocation);
			PointF location = ClippedLocation(realLocation);

			ZuDisplayLayer currentDispLayer = hlper.CurrentDisplayLayer;

			if (currentDispLayer == null)
				return;

			if (currentDispLayer.InvertedMapping == null)
				return;

			PointF unProcLoc = realLocation;
			PointF unProcClippedLoc = location;


			realLocation = currentDispLayer.InvertedMapping.TransformPoint(realLocation);
			location = currentDispLayer.InvertedMapping.TransformPoint(location);




			if (e.LeftButton == MouseButtonState.Pressed)
			{
				// A drag begins once either axis moves more than 5 image units from the press, for
				// example (10,10) to (13,17). After that, every move is forwarded, however small.
				if (mouseMovedWhilstDown || Math.Abs(strLoc.X - realLocation.X) > 5 || Math.Abs(strLoc.Y - realLocation.Y) > 5)
				{
					mouseMovedWhilstDown = true;

					bool ctrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

					PrideNixProject.theProject.UserTouchMoveOverFilmView(realLocation, location, unProcLoc, unProcClippedLoc, 1 / currentDispLayer.DisplayScale, ctrlDown);



				}
				else//mouse has moved too little to consider drawing
				{
					Console.WriteLine(Math.Abs(strLoc.X - realLocation.X));
				}
			}
			else//cursor stuff floats over
			{
				// The hover scale also divides by zoom, so a display scale of 2 at zoom 2 gives
				// 0.25.
				PrideNixProject.theProject.UserMoveOverFilmView(realLocation, (1 / currentDispLayer.DisplayScale) * (1 / lastZoom));

			}
		}

		private void UserControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
		}


		/// <summary>
		/// Capture is released before any early return, so it is freed even with no project or no
		/// layer. A move past the threshold makes the release a lift-off; otherwise it counts as a
		/// tap.
		/// </summary>
		private void Contents_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{

			contents.ReleaseMouseCapture();

			if (!PrideNixProject.Exists)
				return;
			PointF phys = (PointF)e.GetPosition(this);
			PointF location = (PointF)e.GetPosition(this);
			location = getLocation(location);

			ZuDisplayLayer currentDispLayer = hlper.CurrentDisplayLayer;

			if (currentDispLayer == null)
				return;


			PointF unConv = location;
			PointF unPhys = phys;

			location = currentDispLayer.InvertedMapping.TransformPoint(location);
			phys = location;
			if (PrideNixProject.theProject != null)
			{
				if (!mouseMovedWhilstDown)
				{
					PrideNixProject.theProject.UserTapOnFilmview(location, unConv, (SizeF)this.RenderSize, 1 / currentDispLayer.DisplayScale);
				}
				else
				{
					PrideNixProject.theProject.UserLiftOffFilmView(location, phys, unConv, unPhys, 1 / currentDispLayer.DisplayScale);
				}
			}
			// The flag is cleared only when the left button is up, so releasing another button
			// during a left drag keeps the drag going.
			if (Mouse.LeftButton != MouseButtonState.Pressed)
			{
				mouseMovedWhilstDown = false;
			}
		}



		/// <summary>
		/// Clamps to the control's bounds: x 900 in an 800.5-wide control becomes 799, and negative
		/// values become 0.
		/// </summary>
		private PointF ClippedLocation(PointF location)
		{
			PointF clippedLocation = location;

			if (clippedLocation.X < 0)
				clippedLocation.X = 0;

			if (clippedLocation.X > RenderSize.Width)
				clippedLocation.X = (int)RenderSize.Width - 1;

			if (clippedLocation.Y > RenderSize.Height)
				clippedLocation.Y = (int)RenderSize.Height - 1;

			if (clippedLocation.Y < 0)
				clippedLocation.Y = 0;

			return clippedLocation;
		}



		private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}

		double lastZoom = 1.0;
		double curScale = 1.0;


		Point zoomCenter = new Point(0, 0);




		public void UpdateZoom(double zoomAmount)
		{
			// dScale is the ratio between zooms: going from 1 to 1.5 gives 1.5, and from 2 to
			// 2.5 gives 1.25.
			double dScale = lastZoom > 0 ? zoomAmount / lastZoom : 1;
			lastZoom = zoomAmount;
			// The new offset scales the old one and adds half the viewport's growth, keeping the
			// centre fixed: offset 0, width 800 and dScale 1.5 give (1200 - 800) / 2 = 200.
			double addX = scrollHolder.HorizontalOffset * dScale + (scrollHolder.ActualWidth * dScale - scrollHolder.ActualWidth) / 2;
			double addY = scrollHolder.VerticalOffset * dScale + (scrollHolder.ActualHeight * dScale - scrollHolder.ActualHeight) / 2;

			// A LayoutTransform changes the measured size, so the scroll holder sees the zoomed
			// extent.
			contents.LayoutTransform = new ScaleTransform(zoomAmount, zoomAmount);
			// The vertical scrollbar is hidden only while the zoom is within 0.1 of 1.
			if (Math.Abs(zoomAmount - 1) < 0.1)
				scrollHolder.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
			else
				scrollHolder.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

			scrollHolder.ScrollToHorizontalOffset(addX);
			scrollHolder.ScrollToVerticalOffset(addY);
		}



		/// <summary>
		/// Creates the selection layer on first use, with a drop shadow, just above the titles, and
		/// draws the project's selection image into it at the active track's transparency. It is
		/// hidden when no selection should be drawn.
		/// </summary>
		public void UpdateSelectionImage()
		{
			if (PrideNixProject.theProject.ShouldDrawFilmViewSelection)
			{
				if (selectionLayer == null)
				{
					selectionLayer = AddNewLayer(TitleZPosition + 1);
					selectionLayer.Effect = new DropShadowEffect();
				}

				SizeF inSizeF = PrideNixProject.theProject.CaptureFrameSize;

				if (hlper.CurrentDisplayLayer != null && hlper.CurrentDisplayLayer.Size != SizeF.Empty)
				{
					inSizeF = hlper.CurrentDisplayLayer.Size;
				}

				inSizeF = (SizeF)this.RenderSize;


				// Without a current display layer an identity mapping is passed.
				var g = PrideNixProject.theProject.GetCurrentSelectionImage(inSizeF, this.RenderSize.Width / 640.0, (PointF)Mouse.GetPosition(this), hlper.CurrentDisplayLayer != null ? hlper.CurrentDisplayLayer.Mapping : new ZuMatrix());

				// A null selection image returns with the layer left as it was.
				if (g == null)
					return;

				// The z position is set back in case it was moved elsewhere.
				if (selectionLayer.ZPosition != TitleZPosition + 1)
					selectionLayer.ZPosition = TitleZPosition + 1;

				ZuDisplayItem i = new ZuDisplayItem(g, inSizeF);

				double transparency = PrideNixProject.theProject.GetVideoTrackTransparency(PrideNixProject.theProject.ActiveVideoTrackIndex);

				SetImageToLayer(i, selectionLayer, transparency);
				g.Dispose();

				selectionLayer.Hidden = false;
			}
			else
			{
				if (selectionLayer != null)
				{
					selectionLayer.Hidden = true;
				}
			}
		}

		/// <summary>
		/// Redraws only when the grid settings are marked as changed, which UserControl_SizeChanged
		/// also sets, and MarkAsDrawn clears the mark afterwards. The grid is hidden when there are
		/// no settings or display is off.
		/// </summary>
		public void UpdateGridImage()
		{
			if (PrideNixProject.theProject == null)
				return;

			if (PrideNixProject.theProject.TheInterfaceSettings.GridSettings == null
				||
				!PrideNixProject.theProject.TheInterfaceSettings.GridSettings.DisplayGrid)
			{
				if (gridLayer != null)
				{
					gridLayer.Hidden = true;
				}
				return;
			}

			if (PrideNixProject.theProject.TheInterfaceSettings.GridSettings.MarkedAsChanged)
			{
				if (gridLayer == null)
					gridLayer = AddNewLayer(99);

				gridLayer.Hidden = false;

				//calc zPosition:
				int zPos = 0;

				int vT = PrideNixProject.theProject.TheInterfaceSettings.GridSettings.VideoTrackIndex;

				// An out-of-range track index leaves the base at 0; otherwise the grid sits 5
				// above or below that track's ZIndex, for example 25 above a track at 20.
				if (vT >= 0 && vT < hlper.videoTrackLayers.Count)
					zPos = hlper.videoTrackLayers[vT].ZIndex;

				if (PrideNixProject.theProject.TheInterfaceSettings.GridSettings.Above)
					gridLayer.ZPosition = zPos + 5;
				else
					gridLayer.ZPosition = zPos - 5;


				ZuGraphics.CachedGraphics cg = PrideNixProject.theProject.GetCurrentGridImage((SizeF)this.RenderSize);

				SetImageToLayer(new ZuDisplayItem(cg, cg.RetinaSize), gridLayer, 1);

				PrideNixProject.theProject.TheInterfaceSettings.GridSettings.MarkAsDrawn();
			}
		}

		private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Stores the scroll offsets as fractions of the viewport: an offset of 200 in an 800
			// viewport gives 0.25.
			double width = e.HorizontalOffset / e.ViewportWidth;
			double height = e.VerticalOffset / e.ViewportHeight;
			zoomCenter = new Point(width, height);
		}

		private void contents_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
		}



		/// <summary>
		/// Sizes contents to the control, marks the grid for redraw, tells the project the previous
		/// and new sizes, and sets renderSizeChanged, so the next SetVideoTrackImages refits the
		/// layers even mid-stroke.
		/// </summary>
		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (contents != null)
			{
				contents.ClipToBounds = false;
				contents.Width = this.ActualWidth;
				contents.Height = this.ActualHeight;

				if(PrideNixProject.Exists)
				{
					if (PrideNixProject.theProject.TheInterfaceSettings.GridSettings != null)
					{
						PrideNixProject.theProject.TheInterfaceSettings.GridSettings.MarkAsChanged();
					}
					PrideNixProject.theProject.FilmViewSizeChanged((SizeF)e.PreviousSize, (SizeF)e.NewSize);
				}

				renderSizeChanged = true;
			}
		}






	}


}
