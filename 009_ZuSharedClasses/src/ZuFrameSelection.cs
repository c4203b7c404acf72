/*
 * Groups a set of animation frames into one timeline object whose start is the lowest valid frame
 * index among them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace ZuiOSLib
{
	public class ZuFrameSelection : TimeLineObject
	{
		private Guid id = Guid.NewGuid();
		internal int startFrame = 1;
		override public System.Object ID
		{
			get
			{
				return id;
			}
		}

		override public int StartFrame
		{
			get
			{
				return startFrame;
			}
		}

		override public RectangleF DisplayRect
		{
			get
			{
				return RectangleF.Empty;
			}
		}

		private List<AnimationFrame> frameList;
		public List<AnimationFrame> FrameList
		{
			get
			{
				return frameList;
			}
		}


		public ZuFrameSelection(List<AnimationFrame> frames)
		{
			// The caller's list is kept by reference, so later changes to it show through
			// FrameList.
			this.frameList = frames;
			int first = Int32.MaxValue;
			foreach (AnimationFrame af in frameList)
				if (af.Index != -1 && af.Index < first)
					first = af.Index;
			startFrame = first;
		}
	}
}
