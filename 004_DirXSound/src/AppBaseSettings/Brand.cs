using System.Drawing;

namespace AppBaseSettings.Branding
{
	/// <summary>
	/// Names and art of the brand this build carries.
	/// </summary>
	public static class Brand
	{
		/// <summary>Project file extension, without the dot.</summary>
		public const string ProjectFileExt = "z3dm";
		public const string UnregisteredWatermarkText = "Unregistered Version";

		private static Image unregisteredImage;
		/// <summary>Credits art of an unregistered copy: a blank placeholder.</summary>
		public static Image UnregisteredImage
		{
			get
			{
				if (unregisteredImage == null)
				{
					Bitmap b = new Bitmap(720, 576);
					using (Graphics g = Graphics.FromImage(b))
						g.Clear(Color.Black);
					unregisteredImage = b;
				}
				return unregisteredImage;
			}
		}
	}
}
