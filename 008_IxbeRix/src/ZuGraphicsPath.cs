/*
 * Keeps an ordered path of points plus a set of snapped anchor points. It serializes both lists
 * and transforms them together with one Matrix. Smooth thins the path and keeps a snapped point in
 * preference to a plain neighbour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
namespace IxbeRix {
    [Serializable]
    public class ZuGraphicsPath : ISerializable {
        /// <summary>
        /// PathPointsList returns this same instance, so adding to it changes the path.
        /// </summary>
        private List<PointF> lPathPoints = new List<PointF>();
        public List<PointF> PathPointsList {
            get { return lPathPoints; }
        }

        public List<PointF> SnappedPoints = new List<PointF>();
        public PointF[] PathPoints {
            get { return lPathPoints.ToArray(); }
        }

        public ZuGraphicsPath() {
        }

        /// <summary>
        /// Serialization constructor; its keys must match those written in GetObjectData.
        /// </summary>
        private ZuGraphicsPath(SerializationInfo info, StreamingContext ctxt) {
            lPathPoints = (List<PointF>)info.GetValue("lPathPoints", typeof(List<PointF>));
            SnappedPoints = (List<PointF>)info.GetValue("SnappedPoints", typeof(List<PointF>));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
            info.AddValue("lPathPoints", lPathPoints);

            info.AddValue("SnappedPoints", SnappedPoints);

        }

        public void AddPoint(PointF point) {
            lPathPoints.Add(point);
        }
        /// <summary>
        /// Throws IndexOutOfRangeException on an empty path, as GetFirstPoint does too.
        /// </summary>
        public PointF GetLastPoint() {
            return this.PathPoints[lPathPoints.Count-1];
        }
        public PointF GetFirstPoint() {
            return this.PathPoints[0];
        }
        /// <summary>
        /// Refills the same list objects, so references taken from PathPointsList or SnappedPoints
        /// stay valid.
        /// </summary>
        public void Transform(Matrix trans) {
            if (lPathPoints.Count > 0) {
                PointF[] points = lPathPoints.ToArray();
                trans.TransformPoints(points);
                lPathPoints.Clear();
                lPathPoints.AddRange(points);
            }
            if (SnappedPoints.Count > 0) {
                PointF[] points2 = SnappedPoints.ToArray();
                trans.TransformPoints(points2);
                SnappedPoints.Clear();
                SnappedPoints.AddRange(points2);
            }
        }
        public int PointCount {
            get { return lPathPoints.Count; }
        }
        /// <summary>
        /// Drops one of two neighbours when their squared distance, truncated to int, is below
        /// MaxDist squared. For example, MaxDist 3 gives 9, and (0,0),(2,2) gives 8. After a
        /// removal, i-- re-tests the slot, so runs of close points collapse.
        /// </summary>
        public void Smooth(int MaxDist) {
            int MaxSquare = (int)Math.Pow(MaxDist, 2);
            for (int i = 0; i < lPathPoints.Count - 1; i++) {
                PointF p1 = lPathPoints[i];
                PointF p2 = lPathPoints[i + 1];
                int dist = ((int)(Math.Abs(Math.Pow(p1.X - p2.X, 2)) + Math.Abs(Math.Pow(p1.Y - p2.Y, 2))));
                if (dist < MaxSquare) {
                    int sizeBefore = lPathPoints.Count;
                    // Equal points drop the second one; otherwise the unsnapped one goes, and two
                    // distinct snapped points both stay.
                    if (p2 == p1)
                        lPathPoints.RemoveAt(i + 1);
                    else if (!IsSnappedPoint(p2))
                        lPathPoints.RemoveAt(i + 1);
                    else if (!IsSnappedPoint(p1))
                        lPathPoints.RemoveAt(i);

                    if (sizeBefore != lPathPoints.Count)
                        i--;
                }
            }
        }

        private bool IsSnappedPoint(PointF point) {
            foreach (PointF p in SnappedPoints) {
                if (point.X == p.X && point.Y == p.Y)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false and adds nothing if an equal point is already snapped.
        /// </summary>
        public bool AddSnappedPoint(Point point) {
            if (!IsSnappedPoint(point)) {
                SnappedPoints.Add(point);
                return true;
            }
            return false;
        }
    }
}
