namespace DirXSound.Riff
{
	/// <summary>
	/// Summary description for WaveFormatTag.
	/// </summary>
	public enum WaveFormatTag : int
	{
		None = 0,
		/// <summary>
		/// These values are the fmt chunk format codes; the enum is cast to short when written.
		/// </summary>
		Pcm = 1,
		Float = 3,// IEEE Float
	}
} // End namespace DirXSound.Riff
