/* This class is  used to build a path of points that will clip an image when it is colored in.
   Originally written to make a collage program.
   Can be serialized (see below for details)
   Handles nonadjacent lines in the same path! 
*/

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace IxbeRix
{
    /// <summary>
    /// A general data structure for recording the path a user has drawn with the pen tool in a user interface
    /// </summary>
    /// <remarks>
    /// This class is serializable. that is this snippet of code: System.Runtime.Serialization.Formatters.Binary.BinaryFormatter f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
    /// f.Serialize(new FileStream ("path"), ZuPathBuilder myPath);
    /// ZuPathBuilder myPath2 = (ZuPathBuilder)f.Deserialize(new FileStream("path"));
    /// writes the information in ZuPathBuilder to a file.
    /// </remarks>
    [Serializable()]
    public class ZuPathBuilder : ISerializable
    {
        //The varibale I have called "Segments" in the comments is just one PathSegment, the slightly confusinly named ArrayList of Paths
        //contains all of the segments
        List<PathSegment> PathSegments = new List<PathSegment>(); //all of the paths

        /// <summary>
        /// Rebuilt from PathSegments by RefreshPath and not serialized, so a deserialized builder
        /// has an empty path until RefreshPath is called.
        /// </summary>
        GraphicsPath thePath = new GraphicsPath(); //My GraphicsPath combines all of the segments and loads them onto this one path. I probably didnt need to store a different GraphicsPath for each segment

        /// <summary>
        /// Default constructor
        /// </summary>
        public ZuPathBuilder()
        {
        }

        //Deserialization constructor for path builder
        protected ZuPathBuilder(SerializationInfo info, StreamingContext ctxt)
        {
            PathSegments = (List<PathSegment>)info.GetValue("PathSegments", typeof(List<PathSegment>));
        }
        public virtual void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("PathSegments", PathSegments);
        }

        /// <summary>
        /// Get an image capturing the area of the path
        /// </summary>
        /// <returns>A bitmap representing the area of the path drawn</returns>
        //Uses the computed extents of the path and makes and returns an image of the path area.
        public Image GetImage()
        {
            using (Pen p = new Pen(Color.Black, 5))
            {
                RefreshPath();
                // Bounds include the width-5 pen so the stroke is not cropped; the +1 covers
                // truncating the fractional size.
                RectangleF extents = thePath.GetBounds(null, p);
                Bitmap imageOfPath = new Bitmap((int)extents.Width + 1, (int)extents.Height + 1);
                Graphics g = Graphics.FromImage(imageOfPath);
                g.TranslateTransform(-extents.X, -extents.Y);
                g.FillPath(Brushes.White, thePath);
                g.DrawPath(p, thePath);
                g.Dispose();
                return imageOfPath;
            }
        }


        List<Point> CurPointList
        {
            get
            {
                // Throws when there are no segments, so StartNewSegment must be called before
                // points are added.
                return PathSegments[PathSegments.Count - 1].SegPoints;
            }
        }

        /// <summary>
        /// The combined path defined by your points
        /// </summary>
        public GraphicsPath GraphicsPath
        {
            get { return thePath; }
        }

        /// <summary>
        /// The number of segments your path has to it
        /// </summary>
        public int NumberOfSegments
        {
            get { return PathSegments.Count; }
        }


        /// <summary>
        /// Find a point along one of your path segemnts!
        /// </summary>
        /// <param name="e">The point to search</param>
        /// <param name="D">The diameter of your search circle</param>
        /// <returns>A point info object that specifies the segment index and point index of the point that was hit
        /// Returns null if no point was found</returns>
        public ZuPathPointInfo FindPoint(Point e, int D)
        {
            //Loop over all the segments
            for (int i = 0; i < PathSegments.Count; i++)
            {
                //loop over all the points in the current segment
                for (int j = 0; j < PathSegments[i].SegPoints.Count; j++)
                {
                    Point c = PathSegments[i].SegPoints[j]; //point along my enhanced path
                    // This is a square of half-side D, with edges excluded, not a circle; the
                    // first match in segment then point order wins.
                    if (c.X < e.X + D && c.X > e.X - D && c.Y < e.Y + D && c.Y > e.Y - D)
                    {
                        //if the point c falls within the area of a D-diameter circle located at e
                        return new ZuPathPointInfo(j, i);
                    }
                }
            }

            return null; //if there were no points found
        }

        /// <summary>
        /// Gets an XY value from one of your points
        /// </summary>
        /// <param name="inf">Point Info</param>
        /// <returns></returns>
        public Point GetPoint(ZuPathPointInfo inf)
        {
            return PathSegments[inf.SegIndx].SegPoints[inf.PointIndx];
        }


        /// <summary>
        /// Get a list of all of the points in a segment
        /// </summary>
        /// <param name="segIndx"></param>
        /// <returns></returns>
        public List<Point> SegmentPointsList(int segIndx)
        {
            return PathSegments[segIndx].SegPoints;
        }


        /// <summary>
        /// Replaces the point represented by the point info with newPoint
        /// </summary>
        /// <param name="inf"></param>
        /// <param name="newPoint"></param>
        public void UpdatePoint(ZuPathPointInfo inf, Point newPoint)
        {
            PathSegments[inf.SegIndx].SegPoints[inf.PointIndx] = newPoint;
            RefreshPath();
        }


        /// <summary>
        /// Remove a point from the object
        /// </summary>
        /// <param name="inf"></param>
        public void RemovePoint(ZuPathPointInfo inf)
        {
            // A Line segment holds one line, so removing any of its points drops the whole segment
            // and shifts the indices of later segments.
            if (PathSegments[inf.SegIndx].SegType == SegmentType.Line)
                PathSegments.RemoveAt(inf.SegIndx);
            else
                PathSegments[inf.SegIndx].SegPoints.RemoveAt(inf.PointIndx);
            RefreshPath();
        }

        /// <summary>
        /// Start a new segment
        /// </summary>
        /// <param name="type"></param>
        public void StartNewSegment(SegmentType type)
        {
            PathSegments.Add(new PathSegment(type));
        }


        /// <summary>
        /// Adds a new point to the current segment
        /// </summary>
        /// <param name="p">The point to add</param>
        public void AddPointToCurrentSegment(Point p)
        {
            CurPointList.Add(p);
        }

        /// <summary>
        /// Adds a new point to the current segment
        /// </summary>
        /// <param name="p">The point to add</param>
        /// <param name="minDist">The minimum allowable distance between two points in the path</param>
        public void AddPointToCurrentSegment(Point p, int minDist)
        {
            double dx, dy, comp;
            // Needs at least one point in the current segment; the first point must go through the
            // overload without minDist.
            Point c = CurPointList[CurPointList.Count - 1];
            dx = c.X - p.X;
            dy = (CurPointList[CurPointList.Count - 1]).Y - p.Y;
            comp = Math.Sqrt(dx * dx + dy * dy);
            if (comp < minDist)
                return;
            CurPointList.Add(p);
            // Only this overload refreshes the path; the plain overload leaves thePath stale until
            // the next refresh.
            RefreshPath();
        }

        /// <summary>
        /// Updates the GraphicsPath with the lines or curves as defined by the current points in the segments
        /// </summary>
        public virtual void RefreshPath()
        {
            thePath.Dispose();
            thePath = new GraphicsPath();

            //Loop over all segments in the object.
            foreach (PathSegment x in PathSegments)
            {
                if (x.SegType == SegmentType.Line && x.SegPoints.Count > 1)
                {
                    // A Line segment draws only its first two points; any extra points are
                    // ignored.
                    thePath.AddLine(x.SegPoints[0], x.SegPoints[1]);
                }

                // A Curve segment needs three or more points; shorter ones add nothing, though a
                // Closed flag still closes the current figure.
                if (x.SegType == SegmentType.Curve && x.SegPoints.Count > 2)
                {
                    thePath.AddCurve(x.SegPoints.ToArray(), x.Tension);
                }

                if (x.Closed)
                {
                    thePath.CloseFigure();
                }


            }
        }


        /// <summary>
        /// Smooths a segment by removing the n mth points where n is determined by the last amount that has ben smoothed and increments to be greater than that amount
        /// </summary>
        /// <param name="segIndx">The index of the segment to smooth</param>
        public void IncrementalSmoothSegment(int segIndx)
        {
            SmoothSegment(segIndx, PathSegments[segIndx].LastSmoothedAmount);
            PathSegments[segIndx].LastSmoothedAmount += 3;
            RefreshPath();
        }

        /// <summary>
        /// Smoothes a segment by removing points that are to close to each other
        /// </summary>
        /// <param name="SegIndx">Index of the segment to do it on</param>
        /// <param name="MaxDist">The maximum distance allowed between points</param>
        public void SmoothSegment(int SegIndx, int MaxDist)
        {
            // Compares squared distances to avoid Sqrt, for example MaxDist 5 merges neighbours
            // closer than 25 squared.
            int TooSmall = (int)Math.Pow(MaxDist, 2); //squares the maximum distance

            for (int i = 0; i < PathSegments[SegIndx].SegPoints.Count - 1; i++)
            {
                PointF p1 = (PointF)PathSegments[SegIndx].SegPoints[i];
                PointF p2 = (PointF)PathSegments[SegIndx].SegPoints[i + 1];

                // Casting to int truncates, so a squared distance of 24.9 becomes 24.
                int Distance = (int)(Math.Abs(Math.Pow((p1.X - p2.X), 2)) + Math.Abs(Math.Pow(p1.Y - p2.Y, 2)));
                if (Distance < TooSmall)
                {
                    int count = PathSegments[SegIndx].SegPoints.Count;
                    Point MidPoint;
                    MidPoint = new Point((int)((PathSegments[SegIndx].SegPoints[i].X + PathSegments[SegIndx].SegPoints[i + 1].X) / 2), (int)(((PathSegments[SegIndx].SegPoints[i].Y + PathSegments[SegIndx].SegPoints[i + 1].Y) / 2)));
                    PathSegments[SegIndx].SegPoints.RemoveAt(i + 1);
                    PathSegments[SegIndx].SegPoints[i] = MidPoint;
                    // The list always shrinks after a merge, so i steps back and the merged
                    // midpoint is tested again against its next neighbour.
                    if (count != PathSegments[SegIndx].SegPoints.Count)
                    {
                        i--;
                    }
                }

            }
            // IncrementalSmoothSegment adds 3 after this call, so it leaves MaxDist plus 3.
            PathSegments[SegIndx].LastSmoothedAmount = MaxDist;
        }


        /// <summary>
        /// Changes the tension of the curve for one of your segments
        /// </summary>
        /// <param name="tension">The new tension for the curve</param>
        /// <param name="segIndx">The index of the segment that needs to be changed</param>
        public void UpdateSegmentCurveTension(float tension, int segIndx) //works only with curved paths
        {

            PathSegments[segIndx].Tension = tension;
            RefreshPath();
        }

        /// <summary>
        /// Delete all the segments
        /// </summary>
        public void Clear()
        {
            PathSegments.Clear();
            RefreshPath();
        }

        /// <summary>
        /// Deletes one of your segments
        /// </summary>
        /// <param name="segIndx">Index of the segment to delete</param>
        public void DeleteSegment(int segIndx)
        {
            PathSegments.RemoveAt(segIndx);
            RefreshPath();
        }

        /// <summary>
        /// Close one of your segments
        /// </summary>
        /// <param name="segIndx">Index of the segment to close</param>
        public void CloseSegment(int segIndx)
        {
            PathSegments[segIndx].Closed = true;
            RefreshPath();
        }

        /// <summary>
        /// Open one of your segments
        /// </summary>
        /// <param name="segIndx">Index of the segment to open</param>
        public void OpenSegment(int segIndx)
        {
            PathSegments[segIndx].Closed = false;
            RefreshPath();
        }
    }
}
