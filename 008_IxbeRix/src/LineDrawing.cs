/*
 * Defines two serializable drawing records: a Connection that joins an upper LineDrawing node to a
 * lower one, and a FillArea that pairs an outline with a colour. A Connection keeps its attach
 * point in the upper node's coordinates, can convert it into the lower node's space, and Reverse
 * swaps the two ends. Both types write their fields under fixed names through ISerializable. A
 * Connection's identity comes from a Guid that is restored on deserialization.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxbeRix
{
	[Serializable]
	public class Connection : System.Runtime.Serialization.ISerializable
	{
		public LineDrawing upNode;
		public LineDrawing dnNode;
		public PointF attachPoint;
		Guid id;
		
		/// <summary>
		/// attachPoint is stored relative to upNode's position, and this re-bases it onto dnNode:
		/// e.g. attachPoint (5,5), upNode at (10,0) and dnNode at (3,2) give (5+10-3, 5+0-2) =
		/// (12,3).
		/// </summary>
		public PointF GetAttachPointInDnNodeSpace ()
		{
			return new PointF (
				attachPoint.X + upNode.Position.X - dnNode.Position.X,
				attachPoint.Y + upNode.Position.Y - dnNode.Position.Y
			);
		}
		
		public Guid ID {
			get {
				return id;
			}
		}
		
		public Connection ()
		{
			id = Guid.NewGuid ();
		}
		
		#region Custom Serialization
		/// <summary>
		/// Equality and GetHashCode both use only the Guid, which deserialization restores, so a
		/// connection equals its round-tripped copy even though the copy holds different node
		/// objects.
		/// </summary>
		public override bool Equals (object obj)
		{
			Connection otherCon = (Connection) obj;
			return ( this.ID == otherCon.ID );
		}

		public override int GetHashCode ()
		{
			return id.GetHashCode ();
		}
		
		/// <summary>
		/// Returns null when the given node is at neither end.
		/// </summary>
		public LineDrawing OtherNode (LineDrawing node)
		{
			if (upNode == node)
				return dnNode;
			if (dnNode == node)
				return upNode;
			return null;
		}
		
		/// <summary>
		/// Swaps direction while keeping the geometry. upNode's pivot is saved in oldPiv and
		/// replaced by dnNode's pivot, or by dnNode's saved oldPiv if it has one, moved into
		/// upNode's coordinates. attachPoint is re-based onto dnNode before the swap, so afterwards
		/// it is relative to the new upNode.
		/// </summary>
		public void Reverse ()
		{
			upNode.oldPiv = upNode.Pivot;

			// An oldPiv equal to Point.Empty counts as no saved pivot.
			if (dnNode.oldPiv == Point.Empty) {
				upNode.Pivot.X = (dnNode.Pivot.X) + dnNode.Position.X - upNode.Position.X;
				upNode.Pivot.Y = (dnNode.Pivot.Y) + dnNode.Position.Y - upNode.Position.Y;
			}
			else {
				upNode.Pivot.X = (dnNode.oldPiv.X) + dnNode.Position.X - upNode.Position.X;
				upNode.Pivot.Y = (dnNode.oldPiv.Y) + dnNode.Position.Y - upNode.Position.Y;
			}
			
			attachPoint = GetAttachPointInDnNodeSpace ();
			
			LineDrawing temp = upNode;
			
			upNode = dnNode;
			dnNode = temp;
		}
		
		private Connection (
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext ctxt
		) {
			upNode = (LineDrawing) info.GetValue ("upNode", typeof (LineDrawing));
			dnNode = (LineDrawing) info.GetValue ("dnNode", typeof (LineDrawing));
			attachPoint = (PointF) info.GetValue ("attachPoint", typeof (PointF));
			id = (Guid) info.GetValue ("id", typeof (Guid));
		}
		
		public void GetObjectData (
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext ctxt
		) {
			info.AddValue ("upNode", upNode);
			info.AddValue ("dnNode", dnNode);
			info.AddValue ("attachPoint", attachPoint);
			info.AddValue ("id", id);
		}
		#endregion
	}
	
	[Serializable]
	class FillArea : System.Runtime.Serialization.ISerializable
	{
		public List<PointF> FillPath;
		public Color Colour;
		
		public FillArea (List<PointF> fillPath, Color col)
		{
			FillPath = fillPath;
			Colour = col;
		}
		
		/// <summary>
		/// Builds a temporary GraphicsPath from the outline and hit-tests pos against it, disposing
		/// the path on both returns.
		/// </summary>
		public bool ContainsPoint (PointF pos)
		{
			// construct a new graphics path and add our lines to it
			System.Drawing.Drawing2D.GraphicsPath tempPath = new System.Drawing.Drawing2D.GraphicsPath ();
			tempPath.AddLines (FillPath.ToArray ());
			
			// check if the point is in the path
			if (!tempPath.IsVisible (pos)) {
				tempPath.Dispose ();
				return false;
			}
			
			tempPath.Dispose ();
			return true;
		}

		private FillArea (
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext ctxt
		) {
			FillPath = (List<PointF>) info.GetValue ("FillPath", typeof (List<PointF>));
			Colour = (Color) info.GetValue ("Colour", typeof (Color));
		}
		
		public void GetObjectData (
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext ctxt
		) {
			info.AddValue ("FillPath", FillPath);
			info.AddValue ("Colour", Colour);
		}
	}
}
