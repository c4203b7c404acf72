namespace ZuiOSLib
{
	public partial class PrideNixProject
	{
		/// <summary>
		/// Clips drawn from a video source at the film view's size would be redrawn at the new size.
		/// Every clip of this core holds its frames as images (see UserConvertCurrentDervivedClipToFrames),
		/// so there is none to redraw.
		/// </summary>
		public void UpdateDerivedVideoClipSizes(ZuGraphics.Size filmViewSize)
		{
		}
	}
}
