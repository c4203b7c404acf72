namespace ZuiOSLib
{
	public partial class ZuSound
	{
		/// <summary>A sound with no file yet, of no length (PrideNix's test window shows one in a sound panel).</summary>
		public ZuSound()
		{
		}
	}
}
