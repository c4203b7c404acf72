/*
 * Scores how far a pixel lies from a key colour by multiplying the straight RGB distance to the
 * key by the mean of the hue, saturation and lightness differences, and tests that score against
 * Tolerance. Setting KeyColour caches the key's channels, its HSL and its dominant channel, so
 * KeyColour must be set, directly or through deserialization, before any distance is asked for.
 * Custom ISerializable members write and read the key, Tolerance, Preserve, Maximum and ID.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace IxbeRix
{
    /// <summary>
    /// colour key that tells how close a pixel is to a key colour
    /// </summary>
    [Serializable]
    public class ChromaKey : ISerializable
    {
        /// <summary>
        /// general weighting
        /// </summary>
        public int Tolerance = 100;
        /// <summary>
        /// when keys are being applied..if we dont want to apply this key dont apply..
        /// </summary>
        public bool Enabled = true;
        /// <summary>
        /// when applying this chromakey the scale and hslshift values will be used..
        /// </summary>
        public bool UseScalers = true;
        /// <summary>
        /// color difference between pixels counts for more...
        /// </summary>
        public int Maximum = 450;
        /// <summary>
        /// if the color is within a region but actually should be PRESERVED..invert this
        /// </summary>
        public bool Preserve;

        /// <summary>
        /// Dominant channel of keyColour, refreshed only by the KeyColour setter.
        /// </summary>
        Color keyBaseColour;
        Color keyColour;
        /// <summary>
        /// Made fresh on construction; the deserialization constructor overwrites it with the
        /// stored ID when one is present.
        /// </summary>
        Guid id = Guid.NewGuid();
        public ChromaKey()
        {
        }
        ChromaKey(SerializationInfo info, StreamingContext ctxt)
        {
            // Goes through the KeyColour property rather than the field so the cached channels and
            // HSL are rebuilt.
            KeyColour = (Color)info.GetValue("keyColour", typeof(Color));
            Tolerance = (int)info.GetValue("Tolerance", typeof(int));
            Preserve = (bool)info.GetValue("Preserve", typeof(bool));
            // Maximum and ID share one try block: if the stream lacks Maximum, ID is not read
            // either, and both keep their initializer values (450 and a new Guid).
            try
            {
                Maximum = (int)info.GetValue("Maximum", typeof(int));
                id = (Guid)info.GetValue("ID", typeof(Guid));
            }
            catch { }
        }
        /// <summary>
        /// Enabled and UseScalers are not written here, so a deserialized key gets their
        /// initializer value true.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("keyColour", keyColour);            
            info.AddValue("Tolerance", Tolerance);
            info.AddValue("Preserve", Preserve);
            info.AddValue("Maximum", Maximum);
            info.AddValue("ID", ID);
        }
        public Color KeyColour
        {
            get { return keyColour; }
            set
            {
                keyColour = value;
                Color bd = keyColour;
                // Ties go to Green: for (200, 200, 50) red is not greater than green and blue is
                // not the largest, so the base is Green; a grey key also gives Green.
                if (bd.R > bd.B && bd.R > bd.G)
                {
                    keyBaseColour = Color.Red;
                }
                else if (bd.B > bd.R && bd.B > bd.G)
                {
                    keyBaseColour = Color.Blue;
                }
                else
                {
                    keyBaseColour = Color.Green;
                }
                // kR, kG, kB and thisHSL are the cached key values read by GetColourDistance;
                // until this setter runs thisHSL stays null and GetColourDistance throws a
                // NullReferenceException.
                kR = keyColour.R;
                kG = keyColour.G;
                kB = keyColour.B;
                thisHSL = GetHSL(keyColour);
            }
        }
        public Color KeyBaseColour
        {
            get { return keyBaseColour; }
        }
        /// <summary>
        /// unique..use this to seperate data
        /// </summary>
        public Guid ID
        {
            get
            {
                return id;
            }
        }
        #region HSL
        public class HSL
        {
            public double H;
            public double S;
            public double L;
        }
        public static HSL GetHSL(Color col)
        {
            return GetHSL(col.R, col.G, col.B);
        }
        /// <summary>
        /// RGB-to-HSL conversion with S and L in 0..1 and H in degrees.
        /// </summary>
        public static HSL GetHSL(byte r, byte g, byte b)
        {
            HSL ret = new HSL();
            double red = r / 255.0;
            double grn = g / 255.0;
            double blu = b / 255.0;
            double high = Math.Max(Math.Max(red, grn), blu);
            double low = Math.Min(Math.Min(red, grn), blu);
            ret.L = (high + low) / 2;
            // A grey pixel, with all channels equal, gets S and H of 0.
            if (high == low)
            {
                ret.S = 0;
            }
            else if (ret.L < 0.5)
                ret.S = (high - low) / (high + low);
            else if (ret.L >= 0.5)
                ret.S = (high - low) / (2 - high - low);
            if (high == low)
            {
                ret.H = 0;
            }
            else
            {
                // When two channels tie for the maximum the later test wins, so blue beats green
                // and green beats red. H is not wrapped into 0..360: (255, 0, 128) gives about
                // -30, so H spans -60 to 300.
                if (red == high) ret.H = (grn - blu) / (high - low);
                if (grn == high) ret.H = 2 + (blu - red) / (high - low);
                if (blu == high) ret.H = 4 + (red - grn) / (high - low);
            }
            ret.H = ret.H * 60;
            return ret;
        }
        HSL thisHSL;
        #endregion

        byte kR, kG, kB;

        /// <summary>
        /// Strict comparison: a distance equal to Tolerance counts as outside.
        /// </summary>
        public bool ColorWithInToleranceOfKey(byte R, byte G, byte B)
        {
            return GetColourDistance(R, G, B) < Tolerance;
        }

        public int GetColourDistance(byte R, byte G, byte B)
        {
                HSL isHSL = GetHSL(R, G, B);

                // Hue difference is truncated to whole degrees, folded the short way round the
                // colour wheel and scaled to 0..1; the folding also copes with the -60..300 hue
                // range from GetHSL.
                double colorDiffCoeff = (int)(thisHSL.H - isHSL.H);
                if (colorDiffCoeff > 180) colorDiffCoeff = 360 - colorDiffCoeff;
                if (colorDiffCoeff < -180) colorDiffCoeff = 360 + colorDiffCoeff;
                if (colorDiffCoeff < 0) colorDiffCoeff *= -1;
                colorDiffCoeff /= 180;

                double lumaDiffCoeff = thisHSL.L - isHSL.L;
                if (lumaDiffCoeff < 0) lumaDiffCoeff *= -1;

                double saturationDiffCoeff = thisHSL.S - isHSL.S;
                if (saturationDiffCoeff < 0) saturationDiffCoeff *= -1;

                double DeltaP;
                // DeltaP is the mean of three 0..1 differences, so it also lies in 0..1 and an
                // exact key match gives 0.
                DeltaP = (saturationDiffCoeff + colorDiffCoeff + lumaDiffCoeff) / 3;

                int redDiff = 0;
                if (R > kR)
                    redDiff = R - kR;
                else
                    redDiff = kR - R;

                redDiff *= redDiff;

                int blueDiff = 0;
                if (B > kB)
                    blueDiff = B - kB;
                else
                    blueDiff = kB - B;

                blueDiff *= blueDiff;

                int greenDiff = 0;
                if (G > kG)
                    greenDiff = G - kG;
                else
                    greenDiff = kG - G;

                greenDiff *= greenDiff;

                // The largest possible result is 441, sqrt(3*255²) with DeltaP 1. With a pure
                // green key, pure blue (0,0,255) gives a hue term of 120/180, S and L terms of 0,
                // DeltaP about 0.222 and an RGB distance of about 360.6, so the result is 80,
                // under the default Tolerance of 100.
                int rgbdiff = (int)(Math.Sqrt(redDiff + greenDiff + blueDiff) * DeltaP) ;

                return rgbdiff;
        }
    }
}
