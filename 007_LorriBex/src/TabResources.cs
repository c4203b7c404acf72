/*
 * Exposes named bitmaps from the assembly's embedded resource set "LorriBex.TabResources" as
 * static properties. Each image getter asks the shared ResourceManager for an object by key under
 * the current Culture and casts the result to Bitmap. The manager is built on first use and then
 * reused by every getter. Setting Culture before reading an image changes which localized set is
 * searched; leaving it null makes the lookup use the thread's current UI culture.
 */
namespace LorriBex
{
	#region Using directives

    using System.Drawing;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Windows.Forms;

    #endregion

	[DebuggerNonUserCode()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class TabResources
	{

		/// <summary>
		/// Cached manager shared by all image getters; null until the ResourceManager property is
		/// first read.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;

		/// <summary>
		/// Culture passed to every GetObject call; null by default, which means the current UI
		/// culture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;

		internal TabResources()
		{
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				// Builds the manager only on the first call, then returns the cached one. The base
				// name must match the embedded resource's qualified name, or lookups throw
				// MissingManifestResourceException when an image is read, not here.
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LorriBex.TabResources", typeof(TabResources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			// The field is static, so setting it changes the culture for every later image read in
			// the application.
			set
			{
				resourceCulture = value;
			}
		}

		internal static global::System.Drawing.Bitmap bluescreen
		{
			get
			{
				// GetObject returns null for an unknown key, and the cast then yields null; an
				// object stored under this key that is not a Bitmap makes the cast throw
				// InvalidCastException.
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("bluescreen", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static global::System.Drawing.Bitmap bluescreen_tab
		{
			get
			{
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("bluescreen_tab", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static global::System.Drawing.Bitmap brush
		{
			get
			{
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("brush", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static global::System.Drawing.Bitmap camera
		{
			get
			{
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("camera", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static global::System.Drawing.Bitmap menu
		{
			get
			{
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("menu", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static global::System.Drawing.Bitmap sound
		{
			get
			{
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("sound", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static global::System.Drawing.Bitmap stickman
		{
			get
			{
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("stickman", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static global::System.Drawing.Bitmap Titles
		{
			get
			{
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("Titles", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		internal static global::System.Drawing.Bitmap vBar
		{
			get
			{
				object obj = global::LorriBex.TabResources.ResourceManager.GetObject("vBar", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
	}
}
