namespace IxbeRix
{
	public partial class ZuSpeechBubble
	{
		private float shadowSize = 5;

		/// <summary>
		/// How far the drop shadow falls, in pixels at scale 1; 0 draws none. A bubble read from
		/// storage starts at 5, with the shadow its DropShadow says.
		/// </summary>
		public float ShadowSize
		{
			get { return DropShadow ? shadowSize : 0; }
			set
			{
				DropShadow = value > 0;
				if (DropShadow) shadowSize = value;
				ClearImageCache();
			}
		}
	}
}
