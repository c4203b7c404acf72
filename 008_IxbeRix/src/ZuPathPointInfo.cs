/*
This class is used by IxbeRix to store information about points along a GraphicsPath
The index of the segment in a PathSegment array is stored as well as the index of the point in that array
*/
namespace IxbeRix
{
    /// <summary>
    /// A point along a GraphicsPath
    /// </summary>
    public class ZuPathPointInfo
    {
        /// <summary>
        /// Index of the segment this point belongs to. See ZuPathBuilder
        /// </summary>
        public int SegIndx;

        /// <summary>
        /// Point Index
        /// </summary>
        public int PointIndx;

        /// <summary>
        /// Create a new Path Point Object
        /// </summary>
        /// <param name="pI">Point index</param>
        /// <param name="sI">Segment index</param>
        public ZuPathPointInfo(int pI, int sI)
        {
            // The constructor takes the point index first and the segment index second, the
            // reverse of the field order.
            SegIndx = sI;
            PointIndx = pI;

        }
    }
}
