namespace ZuiOSLib
{
    public partial class AnimationFrameCollection
    {
        /// <summary>The number of tracks' frames held, as the film view counts them.</summary>
        public int Length { get { return Count; } }
    }
}
