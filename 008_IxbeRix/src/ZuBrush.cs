using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace IxbeRix
{
    /// <summary>
    /// The brush used in IxbeRix. Uses a magnitude array to make a in image
    /// </summary>
    public class ZuBrush
    {
        #region enums
        /// <summary>
        /// The mode of the brush by default set to normal
        /// </summary>
        public enum BrushMode { 
            /// <summary>
            /// Draws a colored in brush of a certain shape
            /// </summary>
            Normal, 
            /// <summary>
            /// Sets the alpha channel to 0 in areas of the image
            /// </summary>
            Rubber,
            /// <summary>
            /// Replaces a selected color with other selected colors
            /// </summary>
            Replacer,
            /// <summary>
            /// Replaces colors selected with a magicwand on an image with other colors selected at that same point on the image
            /// </summary>
            Magic
        }


        /// <summary>
        /// The shape of the brush by default set to circle
        /// </summary>
        public enum BrushShape { 
            /// <summary>
            /// A Circle
            /// </summary>
            Circle,
            /// <summary>
            /// A rectangle
            /// </summary>
            Square };
        #endregion  
        
        #region privates

        /// <summary>
        /// The brush image itself based on information in the BrushShapeArray and in the Collor
        /// </summary>
        Bitmap brushImage;
        Color _brushColor;
        int _brushRadius;
        double _brushFuzziness;
        bool IsRubber;

        /// <summary>
        /// The source image that the brush looks to to pull colors from. This is only used for the replaceing and magic brushes
        /// </summary>
        Bitmap magicSourceImage;
        /// <summary>
        /// Locked bits from the source for fast reading.
        /// </summary>
        BitmapData magicSourceData;
        #endregion

        #region properties
        /// <summary>
        /// The mode of the brush
        /// </summary>
        public BrushMode Mode;

        /// <summary>
        /// The shape of the brush
        /// </summary>
        public BrushShape Shape;

        /// <summary>
        /// The object representing the bitmap image to be printed to the image
        /// </summary>
        internal Bitmap BrushImage { get { return brushImage; } }

        /// <summary>
        /// The color of the brush. For most circle brushes, this is modified with a custom algorithm
        /// </summary>
        public Color BrushColor
        {
            get
            {
                return _brushColor;
            }
            set
            {
                _brushColor = value;
                if (BrushShapeArray != null || Shape == BrushShape.Square)
                    CreateBrushImage();
            }
        }

        /// <summary>
        /// The radius of the brush. Automatically updates the Bitmap and Magnitude array of the brush
        /// </summary>
        public int BrushRadius { get { return _brushRadius; } set { _brushRadius = value; this.SetupBrush(); } }

        /// <summary>
        /// The set of values storing the numbers that scale the brush's color to a certain size. This are set automatically when the radius or sigma changes.
        /// </summary>
        internal double[] BrushShapeArray;

        /// <summary>
        /// Determines what the amount of fuziness should be in the brush's shape (used to create nonlinear shapes)
        /// </summary>
        ///<remarks>At a larger sigma, the shape will diverge from being a solid circle near the borders to a more gradual, smooth appearance. A large sigma may dramatically modify the magnitude of the outer edges of the shape</remarks>
        public double Fuzziness { get { return _brushFuzziness; } set { _brushFuzziness = value; SetupBrush(); } }
        #endregion

        /// <summary>
        /// Create a new brush with smooth fuziness rather than a regular brush. Used for magic brushes or rubber brushes.
        /// </summary>
        /// <remarks>The brush color is transparent and useful if you want a rubber eraser looking thing</remarks>
        /// <param name="radius">The radius of the brush</param>
        /// <param name="fuzziness">The fuzziness of the brush</param>
        /// <param name="mode">The brush mode (Normal, Rubber, Replacer, Magic)</param>
        /// <param name="shape">The shape of the brush (circle, square)</param>
        public ZuBrush(int radius, double fuzziness, BrushMode mode, BrushShape shape)
        {
            //set the global variables using the provided arguments
            _brushFuzziness = fuzziness;
            _brushRadius = radius;
            _brushColor = Color.Transparent;
            Mode = mode;
            Shape = shape;

            SetupBrush();
            // SetupBrush reads Shape, not Mode, so setting Mode once before it would be enough.
            Mode = mode; //the mode is set more than once to be safe
        }

        /// <summary>
        /// Creates a new brush with smooth fuzziness
        /// </summary>
        /// <remarks>Brush mode is set to BrushMode.Normal by default</remarks>
        /// <param name="radius">The radius of the brush, the diameter will be twice this plus some extra havin to do with the fuzziness</param>
        /// <param name="fuzziness">The amount of fuzziness in the brush (See Fuzziness)</param>
        /// <param name="col">The color of the brush</param>
        /// <param name="shape">The shape of the brush (See BrushShape</param>
        public ZuBrush(int radius, double fuzziness, Color col, BrushShape shape)
        {
            _brushColor = col;
            _brushRadius = radius;
            _brushFuzziness = fuzziness;
            Shape = shape;

            SetupBrush();
            Mode = BrushMode.Normal;
        }


        /// <summary>
        /// Specifies what Bitmap to use as the source image. Used for magic and quick remove, for which must be of brushmode normal
        /// </summary>
        /// <param name="image">The source image (this will not be inadvertently disposed)</param>
        public void SetMagicSourceImage(Bitmap image)
        {
            magicSourceImage = image;
        }

        /// <summary>
        /// Disposes the magic source image
        /// </summary>
        public void ClearMagicSourceImage()
        {
            // Disposes the image and drops the reference, so a later LoadMagicSourceBitmapData
            // returns null until a new source is set.
            if (magicSourceImage != null)
                magicSourceImage.Dispose();
            magicSourceImage = null;
        }

        /// <summary>
        /// Set a new magic source image for use as the source for image and selection from the magic wand
        /// </summary>
        /// <param name="image">The new image to store in the class</param>
        /// <param name="disposeOld">Dispose the old image allready stored in the class?</param>
        public void SetMagicSourceImage(Bitmap image, bool disposeOld)
        {
            if(disposeOld && magicSourceImage != null)
                magicSourceImage.Dispose();
            magicSourceImage = image;
        }

        /// <summary>
        /// Remove all memory from the source image and the brush image.
        /// </summary>
        public void Dispose()
        {
            if (magicSourceImage != null)
                magicSourceImage.Dispose();
            magicSourceImage = null;
            if (BrushImage != null)
                BrushImage.Dispose();
        }

        /// <summary>
        /// Produces the bitmap data to lock the bitmap information to
        /// </summary>
        /// <returns>The generated Bitmap Data for the magic source image in the brush instance if it exists.
        /// Returns null if no image exists</returns>
        internal BitmapData LoadMagicSourceBitmapData() 
        {
            // Locks at most once and caches the data; UnloadMagicSourceData must run before the
            // source is replaced or locked again.
            if (magicSourceImage != null && magicSourceData == null)
            {
                magicSourceData = magicSourceImage.LockBits(new Rectangle(0, 0, magicSourceImage.Width, magicSourceImage.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            }
            return magicSourceData;
        }

        /// <summary>
        /// Removes the Bitmap Data for the source image from the class instance.
        /// </summary>
        internal void UnloadMagicSourceData()
        {
            if (magicSourceData != null && magicSourceImage != null)
            {
                magicSourceImage.UnlockBits(magicSourceData);
                magicSourceData = null;
            }
        }




        private void SetupBrush()
        {
            // A Square brush builds no array here, so BrushShapeArray stays null or keeps its
            // values from a previous circle shape.
            if (Shape == BrushShape.Circle)
            {
                // Half-width of the brush including its fuzzy rim, e.g. radius 10 with fuzziness
                // 0.5 gives 15 and a 30 by 30 array.
                int maxDel = (int)(_brushRadius * (1.0 + _brushFuzziness));

                // One magnitude per pixel in a square of 2*maxDel, stored x-major in the same
                // order as the loops below.
                BrushShapeArray = new double[maxDel * maxDel * 4];

                // Despite its name this is a plain radius, so magnitudes are zero beyond maxDel
                // pixels from the centre.
                double radiusSq = maxDel;
                double fuzzyStart = (1.0 - _brushFuzziness) * _brushRadius; //the begining of the area on the radial coordinate system where there will be fuzzyfuzzyness

                int i = 0;
                for (int xDelVal = -maxDel; xDelVal < maxDel; xDelVal++)
                {
                    for (int yDelVal = -maxDel; yDelVal < maxDel; yDelVal++)
                    {

                        double distfromBrushCenter = System.Math.Sqrt(System.Math.Pow(yDelVal, 2) + System.Math.Pow(xDelVal, 2));
                        double magnitudeScale = 0;
                        if (distfromBrushCenter <= radiusSq)
                        {
                            if (distfromBrushCenter > fuzzyStart)
                            {
                                // Maps the fuzzy band onto 0 to 4.7, and the Gaussian falls from 1
                                // to about e^-11, close to zero, at the edge.
                                double zTran = (distfromBrushCenter - fuzzyStart) / (radiusSq - fuzzyStart) * 4.7;
                                const double A = 1.0;
                                const double Mean = 0.0;
                                magnitudeScale = A * System.Math.Pow(System.Math.E, -.5 * System.Math.Pow((zTran - Mean), 2));
                            }
                            else
                            {
                                magnitudeScale = 1.0;
                            }
                        }

                        if (magnitudeScale > 1.0)
                        {
                            magnitudeScale = 1.0;
                        }

                        BrushShapeArray[i] = magnitudeScale;
                        i += 1;
                    }
                }
            }



            CreateBrushImage();
        }


        /// <summary>
        /// Creates a standard ZuBrush for colored pen brushes (priavate use to copy a ZuBrush object)
        /// </summary>
        private ZuBrush()
        {
        }

        private void CreateBrushImage()
        {

            if (brushImage != null)
            {
                brushImage.Dispose();
                brushImage = null;
            }

            int maxDel = (int)(this._brushRadius * (1.0 + this._brushFuzziness));

            // The image size matches the shape array, 2*maxDel square, with the brush drawn
            // centred at maxDel.
            brushImage = new Bitmap(maxDel * 2, maxDel * 2, PixelFormat.Format32bppArgb);
            BitmapData theData = brushImage.LockBits(new Rectangle(0, 0, brushImage.Width, brushImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);


            ZuPixelWriter.DrawBrush(theData, new Point(maxDel, maxDel), this);

            brushImage.UnlockBits(theData);
        }

        /// <summary>
        /// Makes a copy of the existing brush
        /// </summary>
        /// <returns></returns>
        public ZuBrush CopyBrush()
        {
            ZuBrush brush = new ZuBrush();
            brush._brushRadius = this._brushRadius;
            brush._brushFuzziness = this._brushFuzziness;
            brush._brushColor = this._brushColor;
            brush.Mode = this.Mode;
            brush.Shape = this.Shape;
            // The array is shared, not copied, and the copy gets no brush image until its colour
            // is set.
            brush.BrushShapeArray = this.BrushShapeArray;
            return brush;
        }
    }

}
