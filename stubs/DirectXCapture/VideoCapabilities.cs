// Stand-in for the DirectX.Capture library's VideoCapabilities (what a DirectShow camera reports, not to be had here).
// The stand-in camera offers two colour spaces, each with its own frame sizes; frames always arrive as 24-bit BGR.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DirectX.Capture
{
	public class VideoCapabilities
	{
		public class ColorSpace
		{
			internal ColorSpace(string name, Guid subType, params Size[] sizes) { Name = name; SubTypeID = subType; Sizes = sizes; }
			public string Name { get; }
			public Guid SubTypeID { get; }
			internal Size[] Sizes { get; }
			public override string ToString() { return Name; }
		}

		public class FrameSizeInfo
		{
			internal FrameSizeInfo(Size s) { FrameSize = s; }
			public Size FrameSize { get; }
		}

		public List<ColorSpace> SupportedColorSpace { get; } = new List<ColorSpace>
		{
			new ColorSpace("RGB24", new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770"), new Size(160, 120), new Size(320, 240), new Size(640, 480)),
			new ColorSpace("YUY2", new Guid("32595559-0000-0010-8000-00aa00389b71"), new Size(320, 240), new Size(640, 480), new Size(1280, 720)),
		};

		public Size MaxFrameSize { get { return SupportedColorSpace.SelectMany(c => c.Sizes).OrderBy(s => s.Width * s.Height).Last(); } }
		public Size MinFrameSize { get { return SupportedColorSpace.SelectMany(c => c.Sizes).OrderBy(s => s.Width * s.Height).First(); } }
	}
}
