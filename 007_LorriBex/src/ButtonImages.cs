/*
 * Gives typed access to bitmaps embedded under the base name LorriBex.ButtonImages in this
 * assembly, each fetched by its key through one shared ResourceManager.
 */
namespace LorriBex
{
    /// <summary>
    /// Strongly typed accessor for the built-in button icons in ButtonImages.resx.
    /// </summary>
    internal class ButtonImages
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on the first access to any image and reused afterwards;
                // the base name must match the embedded resource's full name or no lookup finds
                // anything.
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("LorriBex.ButtonImages", typeof(ButtonImages).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Each property looks its image up by the exact key string; GetObject gives null for an
        /// absent key, and the cast passes that null on.
        /// </summary>
        internal static System.Drawing.Bitmap expand_arrow { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("expand_arrow"); } }
        internal static System.Drawing.Bitmap OK { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("OK"); } }
        internal static System.Drawing.Bitmap Cancel { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Cancel"); } }
        internal static System.Drawing.Bitmap cutClip { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("cutClip"); } }
        internal static System.Drawing.Bitmap joinClips { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("joinClips"); } }
    }
}
