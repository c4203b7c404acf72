/*
 * Traces the outline of a region of pixels that match a given colour in a locked bitmap and
 * returns it as a GraphicsPath, with holes as extra figures. GetCompletePath first traces the
 * outer boundary with a wall-following walker (Start, Run, InWall and the turn and move helpers),
 * retrying further left when the traced loop does not enclose the start point. It then repeatedly
 * asks FindHoleSeed for a non-matching pixel inside the path so far and traces that hole with the
 * match test inverted. The walker's position, heading and start point are instance fields shared
 * by every walk, so one instance must not run two traces at once.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Drawing.Drawing2D;


namespace IxbeRix
{
    /// <summary>
    /// Uses a Border to flood fill a colour.
    /// </summary>
    class ZuFiller
    {
        /// <summary>
        /// North adds 1 to Y, which is one row down the bitmap; TurnRight steps forward through
        /// this order and TurnLeft backwards, each wrapping at the ends.
        /// </summary>
        enum Direction { North, East, South, West }
        public enum FillType { Positive, Negative }
        /// <summary>
        /// Start does not reset the heading, so each walk begins on the heading the previous one
        /// ended with.
        /// </summary>
        Direction curDirection = Direction.West;

        byte threshold = 200;
        BitmapData bitmapData;
        Color oldColour;
        Point StartPoint, CurrentPosition;
        public GraphicsPath CompletePath;

        public ZuFiller(BitmapData bmd, Color oc, byte thres)
        {
            bitmapData = bmd;
            oldColour = oc;
            threshold = thres;
        }
        /// <summary>
        /// Looks for the first pixel after lastFinishPoint that does not match oldColour in the source
        /// and lies inside CompletePath, so it is a hole pixel not yet traced. Returns Point.Empty when
        /// none is left.
        /// </summary>
        unsafe Point FindHoleSeed(Point lastFinishPoint)
        {
            // Four bytes per pixel is used for both the source and the mask (a new Bitmap is 32bpp
            // ARGB by default), so the source data must also be four bytes per pixel for the cX
            // offsets to line up.
            int scanLength = 4;
            int w = bitmapData.Width * scanLength;
            Bitmap pathBitmpa = new Bitmap(bitmapData.Width, bitmapData.Height);
            Graphics g = Graphics.FromImage(pathBitmpa);
            // The mask is black inside CompletePath and white elsewhere; the 4-pixel white stroke
            // clears pixels on and next to the outline so they are not taken as holes.
            // GraphicsPath fills with the alternate rule by default, so holes already added as
            // figures come out white and are not found again.
            g.Clear(Color.White);
            g.CompositingMode = CompositingMode.SourceCopy;
            g.FillPath(Brushes.Black, CompletePath);
            using (Pen p = new Pen(Color.White, 4))
                g.DrawPath(p, CompletePath);
            g.Dispose();

            BitmapData pathData = pathBitmpa.LockBits(new Rectangle(0, 0, pathBitmpa.Width, pathBitmpa.Height),
                    ImageLockMode.ReadOnly, pathBitmpa.PixelFormat);

            Point foundPoint = Point.Empty;
            for (int Y = 0; Y < bitmapData.Height; Y++)
            {
                byte* pW = (byte*)(void*)bitmapData.Scan0 + (Y * bitmapData.Stride);
                byte* pP = (byte*)(void*)pathData.Scan0 + (Y * pathData.Stride);
                // Rows above the last seed are skipped, and on the seed's own row only X greater
                // than lastFinishPoint.X is tested. Later rows are tested in full.
                if (Y >= lastFinishPoint.Y)
                {
                    for (int cX = 0; cX < w; cX += scanLength)
                    {
                        Point cP = new Point(cX / scanLength, Y);
                        if ((Y > lastFinishPoint.Y || cP.X > lastFinishPoint.X) &&
                            !ZuPixelWriter.FuzzyPixelCompare(pW + cX, oldColour, threshold) &&
                            ZuPixelWriter.FuzzyPixelCompare(pP + cX, Color.Black, threshold))
                        {
                            foundPoint = cP;
                            break;
                        }
                    }
                }
                // Point.Empty, (0,0), doubles as the nothing-found result and as the first
                // lastFinishPoint.
                if (foundPoint != Point.Empty) break;
            }
            pathBitmpa.UnlockBits(pathData);
            pathBitmpa.Dispose();
            return foundPoint;
        }
        void FindOuterBoundary(Point start)
        {
            // Traced with Positive, so the walk follows pixels that match oldColour.
            CompletePath = new GraphicsPath();
            List<PointF> externalPath = new List<PointF>();
            Start(start, ref externalPath, FillType.Positive);
            // Fewer than two points cannot form a figure, and CompletePath is left empty.
            if (externalPath.Count < 2) return;
            CompletePath.AddLines(externalPath.ToArray());
            CompletePath.CloseFigure();
            // If the loop does not contain the start pixel, the walk went round some other
            // boundary; the trace is retried from one pixel left of the loop's leftmost point, so
            // the new start lies outside what was just traced. The recursion ends once a loop
            // contains its start or a trace yields fewer than two points.
            if (!CompletePath.IsVisible(start))
            {
                int minX = int.MaxValue;
                Point nextPoint = new Point(-1, -1);
                foreach (PointF p in CompletePath.PathPoints)
                {
                    if (p.X < minX)
                    {
                        nextPoint = new Point((int)p.X, (int)p.Y);
                        minX = (int)p.X;
                    }
                }
                if (nextPoint != new Point(-1, -1))
                {
                    CompletePath.Dispose();
                    FindOuterBoundary(new Point(nextPoint.X - 1, nextPoint.Y));
                }
            }
        }

        public GraphicsPath GetCompletePath(Point start)
        {
            FindOuterBoundary(start);
            Point seedPoint = Point.Empty;
            do
            {
                // Each hole is traced with Negative, so the walker follows non-matching pixels; it
                // is added only with more than two points, and the seed is passed back so the next
                // scan resumes after it.
                seedPoint = FindHoleSeed(seedPoint);
                if (seedPoint == Point.Empty)
                    break;
                List<PointF> externalPath = new List<PointF>();
                Start(seedPoint, ref externalPath, FillType.Negative);
                if (externalPath.Count > 2)
                {
                    CompletePath.AddLines(externalPath.ToArray());
                    CompletePath.CloseFigure();
                }
            } while (seedPoint != Point.Empty) ;
            return CompletePath;
        }
        unsafe public bool PixComp(int x, int y, Color oldcolor, byte threshold, FillType filltype)
        {
            // Uses the oldColour field; Positive is true where the pixel matches and Negative
            // where it does not.
            bool v = ZuPixelWriter.FuzzyPixelCompare(ZuPixelWriter.GetPixel(bitmapData, x, y), oldColour, threshold);
            switch (filltype)
            {
                case FillType.Positive:
                    return v;
                case FillType.Negative:
                    return !v;
            }
            return !v;
        }
        /// <summary>
        /// some times there are small isolated pixels surrounding the pixel we want to clip..
        /// check if this pixel has any neigbours like that too...because if it does we need to add a long path around these pixels..as well
        /// this should each for isolated pixels and chains of isolated pixels to work
        /// </summary>
        /// <returns>returns true and adds the paths to the correct path array if we find an isolated pixel else returns false</returns>
        bool CheckForIsolatedPixel(Point start, ref List<PointF> fillPath, FillType fillType)
        {
            // Only the four direct neighbours are tested, not the start pixel itself; when all
            // fail, a diamond through those neighbours is added in place of a walk.
            if (PixComp(start.X, start.Y - 1, oldColour, threshold, fillType) == false &&
                PixComp(start.X + 1, start.Y, oldColour, threshold, fillType) == false &&
                PixComp(start.X, start.Y + 1, oldColour, threshold, fillType) == false &&
                PixComp(start.X - 1, start.Y, oldColour, threshold, fillType) == false)
            {
                fillPath.Add(new PointF(start.X, start.Y - 1));
                fillPath.Add(new PointF(start.X + 1, start.Y));
                fillPath.Add(new PointF(start.X, start.Y + 1));
                fillPath.Add(new PointF(start.X - 1, start.Y));
                return true;
            }
            return false;
        }
        public bool Start(Point start, ref List<PointF> fillPath, FillType fillType)
        {
            int x = start.X;
            int y = start.Y;

            // Column 0 and row 0 are rejected as well as anything past the far edges.
            if (x <= 0 || x >= bitmapData.Width ||
                y <= 0 || y >= bitmapData.Height) return false;
            if (CheckForIsolatedPixel(start, ref fillPath, fillType)) return true;

            // Scans left to the first pixel of the run: with start x = 5, pixels 2..5 passing and
            // 1 failing, n stops at 1 and becomes 2. If the start pixel fails but its left
            // neighbour passes, the walk begins on that neighbour's run; if neither passes, n
            // returns to x and the check below returns false.
            int n = x;
            do n--; while (n >= 0 && PixComp(n, y, oldColour, threshold, fillType));
            n++;
            if (PixComp(n, y, oldColour, threshold, fillType) == false) return false;
            StartPoint = new Point(n, y);
            CurrentPosition = StartPoint;
            // The start pixel is the first path point and the position at which Run stops.
            fillPath.Add(StartPoint);
            Run(ref fillPath, fillType);
            return true;
        }

        bool InWall(FillType fillType)
        {
            // Edge column 0 and row 0 count as wall, like positions past the far edges, so the
            // walk never reads pixels there.
            if (CurrentPosition.X <= 0 || CurrentPosition.X >= bitmapData.Width ||
                CurrentPosition.Y <= 0 || CurrentPosition.Y >= bitmapData.Height)
                return true;
            else
                return !PixComp(CurrentPosition.X, CurrentPosition.Y, oldColour, threshold, fillType);
        }
        /// <summary>
        /// Wall-following walk with one loop iteration per step. It stops only when the walker
        /// lands back on StartPoint.
        /// </summary>
        void Run(ref List<PointF> fillPath, FillType filltype)
        {            
            while (true)
            {
                MoveForward();
                if(CurrentPosition==StartPoint)
                    return;

                // Stepping into a wall records that wall cell once, steps back and turns left;
                // stepping onto a region pixel turns right. The recorded points are the wall cells
                // next to the region, so the path runs one pixel outside it.
                if (InWall(filltype))
                {
                    if (fillPath.Contains(CurrentPosition) == false) fillPath.Add(CurrentPosition);
                    MoveBackwards(); TurnLeft();
                }
                else{
                    TurnRight();
                }
            }
        }

        void TurnLeft()
        {
            if (curDirection == Direction.North)
            curDirection = Direction.West ;
            else               
            curDirection--;
        }
        void TurnRight()
        {
            if (curDirection == Direction.West)
                curDirection = Direction.North;
            else
                curDirection++;
        }
        void MoveForward()
        {
            switch (curDirection)
            {
                case Direction.North: CurrentPosition.Y++; break;
                case Direction.East: CurrentPosition.X++; break;
                case Direction.South: CurrentPosition.Y--; break;
                case Direction.West: CurrentPosition.X--; break;
            }
        }
        void MoveBackwards()
        {
            // Undoes MoveForward for the same heading, used after stepping into a wall so the
            // walker stands on the region again.
            switch (curDirection)
            {
                case Direction.North: CurrentPosition.Y--; break;
                case Direction.East: CurrentPosition.X--; break;
                case Direction.South: CurrentPosition.Y++; break;
                case Direction.West: CurrentPosition.X++; break;
            }
        }
        
    }
}
