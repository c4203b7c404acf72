using System.Collections.Generic;
using System.Drawing;

namespace CachedImages
{
	/// <summary>
	/// Process-wide store of rendered images by id string. GetImage hands out a copy, because
	/// callers dispose what they get; it returns null for an id that is not held.
	/// </summary>
	public static class CachedImages
	{
		static readonly Dictionary<string, Image> images = new Dictionary<string, Image> ();

		public static Image GetImage (string id)
		{
			lock (images) {
				Image img;
				return images.TryGetValue (id, out img) ? (Image) img.Clone () : null;
			}
		}
	}
}
