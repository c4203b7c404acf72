/*
 * Holds one stroke of a ZuPathBuilder path: its points, line or curve type, closed flag, curve
 * tension and smoothing distance, all read and updated by ZuPathBuilder. Custom serialization
 * stores values by name, and the private constructor reads them back with the same keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace IxbeRix
{
    [Serializable()]
    class PathSegment : ISerializable
    {
        public bool Closed;
        /// <summary>
        /// RefreshPath draws only the first two points of a Line segment, and a Curve segment needs
        /// at least three.
        /// </summary>
        public List<Point> SegPoints = new List<Point>();
        public SegmentType SegType;

        /// <summary>
        /// IncrementalSmoothSegment smooths with this distance and then adds 3, so repeated calls
        /// use 5, 8, 11.
        /// </summary>
        public int LastSmoothedAmount = 5;
        public float Tension = 0.6f;

        //Constructor
        public PathSegment(SegmentType type)
        {
            SegType = type;
        }

        //Deserialization Constructor.
        private PathSegment(SerializationInfo info, StreamingContext ctxt)
        {
            // Reset the property value using the GetValue method.
            SegPoints = (List<Point>)info.GetValue("SegPoints", typeof(List<Point>));
            Closed = (bool)info.GetValue("Closed", typeof(bool));
            Tension = (float)info.GetValue("Tension", typeof(float));
            SegType = (SegmentType)info.GetValue("SegType", typeof(SegmentType));

        }
        //Serialization function.
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("LastSmoothedAmount", LastSmoothedAmount);
            info.AddValue("Closed", Closed);
            info.AddValue("Tension", Tension);
            info.AddValue("SegPoints", SegPoints);
            info.AddValue("SegType", SegType);

        }
    }
}
