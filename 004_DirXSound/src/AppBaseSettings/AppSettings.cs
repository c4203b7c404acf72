namespace AppBaseSettings
{
	/// <summary>
	/// Build-wide settings: this build is the stand-alone release (not networked, not beta).
	/// </summary>
	public static class AppSettings
	{
		public static bool IsNetworkedVersion { get; set; } = false;
		public static bool IsBeta { get; set; } = false;
	}
}
