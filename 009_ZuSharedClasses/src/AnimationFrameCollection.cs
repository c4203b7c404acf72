/*
 * Holds the frames for one animation position, one per video track, and composites them into a
 * single picture. DrawFrameImage walks the tracks from the last index to the first. For each track
 * it asks the shared project whether the track is hidden or reference-only and how transparent it
 * is, then draws each non-empty frame through the project's DrawClipFrame. When an overall
 * transparency below 1 is requested, the tracks are first drawn into an offscreen bitmap and then
 * blended onto the target through an alpha colour matrix. GetOutputProductionFrameBitmap uses the
 * same path to render an export frame onto the default background colour.
 */
using System;
using System.Drawing;
using System.Collections;
using ZuSharedClasses;
using IxbeRix;
using System.Drawing.Imaging;

namespace ZuiOSLib
{
	public partial class AnimationFrameCollection : IEnumerator,IEnumerable
	{
		/// <summary>
		/// The position of a frame in this list is the track index passed to the project's
		/// per-track queries in DrawFrameImage.
		/// </summary>
		private ArrayList theList=new ArrayList();
		public IEnumerator GetEnumerator() 
		{
			return (IEnumerator) theList.GetEnumerator();
		}
		bool IEnumerator.MoveNext() 
		{
			return theList.GetEnumerator().MoveNext();
		}

		void IEnumerator.Reset() 
		{
			theList.GetEnumerator().Reset();
		}
		object IEnumerator.Current 
		{
			get 
			{
				return (object)theList.GetEnumerator().Current;
			}
		}

		/// <summary>
		/// Out-of-range reads return null instead of throwing; the setter has no such check, so
		/// writing at or past Count throws from ArrayList.
		/// </summary>
		public AnimationFrame this[int index]  
		{
            get
            {
                if (theList.Count > index && index>=0)
      			  return (AnimationFrame)theList[index];
                else
                  return null;
			}
			set
			{
				theList[index]=value; 
			}
		}

		public int Count
		{
			get
			{
				return theList.Count;
			}
		}

        /// <summary>
        /// Read from the first frame, so at least one frame must be present; with none the indexer
        /// returns null and reading Index throws.
        /// </summary>
        public int Index 
        {
            get
            {
                return this[0].Index;
          
            }
        }

        /// <summary>
        /// Same first-frame requirement as Index.
        /// </summary>
        public int Position
        {
            get
            {
                return this[0].Position;

            }
        }

        /// <summary>
        /// Null frames are dropped without notice, so a frame added after a null one takes the
        /// lower index and the track numbering shifts.
        /// </summary>
        public void Add(AnimationFrame frame)
        {
           if( frame!=null)
             theList.Add(frame);
        }

        /// <summary>
        /// True only when every frame is empty; a collection with no frames also counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (AnimationFrame f in theList)
                    if (f.IsEmpty == false)
                        return false;
                return true;
            }
        }

        /// <summary>
        /// True only when every frame is virtual, and also true when there are no frames.
        /// </summary>
        public bool IsVirtual
        {
            get
            {
                foreach (AnimationFrame f in theList)
                    if (f.IsVirtual == false)
                        return false;
                return true;
            }
        }

        /// <summary>
        /// True as soon as any one frame is selected; false when there are no frames.
        /// </summary>
        public bool Selected
        {
            get
            {
                foreach (AnimationFrame f in theList)
                    if (f.Selected == true)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Same first-frame requirement as Index.
        /// </summary>
        public float LeftEdge
        {
            get
            {
                return this[0].BorderRect.Left;
            }
        }

        /// <summary>
        /// Draws at full opacity with no live image.
        /// </summary>
        public void DrawFrameImage(Graphics g, Rectangle destRect, Rectangle sourceRect, AnimationFrame.FrameImageType imageType)
        {
            DrawFrameImage(g, destRect, sourceRect, imageType, 1.0f, false,false);
        }

        public void DrawFrameImage(Graphics g, Rectangle destRect, Rectangle sourceRect, AnimationFrame.FrameImageType imageType, float trans, bool drawLiveImage, bool applyTransToLiveImage)
        {
            // OutputProduction is not passed on to the frames: it is turned into Production here,
            // and this flag records the switch as false. That false value enables the export-only
            // steps below: grid drawing, skipping reference-only tracks and clearing frame image
            // caches.
            bool useOutputProductionImage = true;
            if (imageType == AnimationFrame.FrameImageType.OutputProduction)
            {
                useOutputProductionImage = false;
                imageType = AnimationFrame.FrameImageType.Production;
            }

            Graphics pbg = null;
            Bitmap bm = null;
            ImageAttributes ia=null;
            // For CreatePreview, trans is ignored and everything is drawn straight onto g.
            if (trans < 1.0f && imageType!=AnimationFrame.FrameImageType.CreatePreview)
            {
                
                  bm = new Bitmap(destRect.Width, destRect.Height, g);

                pbg = Graphics.FromImage(bm);
                
               
                // An identity matrix except for the alpha row, which scales each pixel's alpha by
                // trans. For example, trans 0.4 leaves colours unchanged and makes a fully opaque
                // pixel 40% opaque.
                float[][] matrixItems ={ 
   /* r */       new float[] {1,0,0,0,0},
               /* g */    new float[] {0,1,0,0,0},
                /* b */    new float[] {0,0,1,0,0},
    /* alpha */       new float[] {0, 0, 0, trans,  0},
     /* tmp */      new float[] {0, 0, 0, 0,  1}};

                ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
                ia = new ImageAttributes();
               ia.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            }
            else
                pbg = g;


 
            // n counts every track visited, hidden or not, so at the check for track i it equals
            // Count-1-i. With 3 tracks, track 2 gives n 0 and track 0 gives n 2.
            int n = 0;
            // Highest index first, so lower-indexed tracks are painted later and land on top.
            for (int i = Count-1; i>=0 ; i--)
            {
                // During export DrawGridOnExport is called with each track index before that track
                // is drawn, and once more with -1 after the loop.
                if (useOutputProductionImage == false)
                    PrideNixProject.theProject.DrawGridOnExport(pbg, destRect, i);
                // A hidden track still advances n so that n stays aligned with the track position.
                if (PrideNixProject.theProject.IsVideoTrackHidden(i))
                {
                    n++;
                    continue;
                }

                // Reference-only tracks are left out of exports but drawn in normal display.
                if (!(useOutputProductionImage == false && PrideNixProject.theProject.IsVideoReferenceOnly(i)))
                { // then it is ok to show this
                    float trackTransparency = PrideNixProject.theProject.GetVideoTrackTransparency(i);
                    float frameTransparency = PrideNixProject.theProject.GetFrameTransparencyValue(this[i]);

                    // The two factors multiply: a track at 0.5 and a frame at 0.8 give 0.4.
                    float transparency = trackTransparency * frameTransparency;

                    if (!this[i].IsEmpty)
                    {
                        PrideNixProject.theProject.DrawClipFrame(this[i], pbg, destRect, sourceRect, imageType, transparency);

                        // In export each frame's image caches are cleared right after it is drawn.
                        if (useOutputProductionImage == false)
                            this[i].ClearImageCaches();
                    }


                    // The live image goes onto g, not pbg, so it bypasses the offscreen blend;
                    // applyTransToLiveImage is passed on to it instead.
                    if (drawLiveImage && n == PrideNixProject.theProject.CurrentCaptureTrackIndx)
                        ZuLiveImage.Instance.DrawImage(g, destRect, sourceRect,applyTransToLiveImage);

                }
                n++;
            }
            if (useOutputProductionImage == false)
                PrideNixProject.theProject.DrawGridOnExport(pbg, destRect, -1);

            // Same condition that created bm, pbg and ia, so all three exist here. pbg is disposed
            // before bm is drawn so that drawing into the bitmap is finished first.
            if ( imageType!=AnimationFrame.FrameImageType.CreatePreview && trans < 1.0f)
            {
                pbg.Dispose();
                g.DrawImage(bm, destRect, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, GraphicsUnit.Pixel, ia);
                ia.Dispose();
                bm.Dispose();
            }
	
		}



        /// <summary>
        /// The caller owns the returned bitmap. OutputProduction at full opacity runs the export
        /// steps without the offscreen blend.
        /// </summary>
        internal Bitmap GetOutputProductionFrameBitmap(Size frameSize)
        {
            Image rimg = new Bitmap(frameSize.Width, frameSize.Height);
            Graphics g = Graphics.FromImage(rimg);
            g.Clear(PrideNixProject.theProject.DefaultBackgroundColour);
            DrawFrameImage(g, new Rectangle(0, 0, rimg.Width, rimg.Height), new Rectangle(0, 0, rimg.Width, rimg.Height), AnimationFrame.FrameImageType.OutputProduction);
            g.Dispose();
            return (Bitmap)rimg;
        }

        /// <summary>
        /// Passes desiredSize to every frame in the collection.
        /// </summary>
        public void RecreatePreviewImage(Size desiredSize)
        {
            foreach (AnimationFrame frame in this)
                frame.RecreateCapturePreviewImage(desiredSize);
        }
    }
}
