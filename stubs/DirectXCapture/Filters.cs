// Stand-in for the DirectX.Capture library's device list (DirectShow capture devices, not to be had here).
// It lists one video input, the stand-in camera of Capture.cs, and no audio input.
using System.Collections.ObjectModel;

namespace DirectX.Capture
{
	public class Filter
	{
		internal Filter(string name, string moniker) { Name = name; MonikerString = moniker; }
		public string Name { get; }
		public string MonikerString { get; }
	}

	public class Filters
	{
		public ReadOnlyCollection<Filter> VideoInputDevices { get; } =
			new ReadOnlyCollection<Filter>(new[] { new Filter("Stand-in Camera", @"@device:pnp:\\?\standin#camera0") });
		public ReadOnlyCollection<Filter> AudioInputDevices { get; } = new ReadOnlyCollection<Filter>(new Filter[0]);
	}
}
