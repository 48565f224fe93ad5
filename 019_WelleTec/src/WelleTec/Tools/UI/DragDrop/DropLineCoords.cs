/*
 * Holds the left and right edges and the vertical position of a drop indicator line. A -1 in any
 * coordinate means there is no line.
 */
namespace WelleTec.Tools.UI.DragDrop
{
    public class DropLineCoords
    {
        private int _leftEdge;
        private int _rightEdge;
        private int _lineVPosition;

        public int LeftEdge
        {
            get { return _leftEdge; }
            set { _leftEdge = value; }
        }

        public int RightEdge
        {
            get { return _rightEdge; }
            set { _rightEdge = value; }
        }

        public int LineVPosition
        {
            get { return _lineVPosition; }
            set { _lineVPosition = value; }
        }

        public DropLineCoords()
        {
            // All coordinates start at -1, so a default instance reports IsEmpty as true.
            LeftEdge = RightEdge = LineVPosition = -1;
        }

        public DropLineCoords(int leftEdge, int rightEdge, int lineVPosition)
        {
            LeftEdge = leftEdge;
            RightEdge = rightEdge;
            LineVPosition = lineVPosition;
        }

        public bool IsEmpty()
        {
            // One -1 is enough: (0, 120, -1) counts as empty even though both edges are set.
            return LeftEdge == -1 || RightEdge == -1 || LineVPosition == -1;
        }

        public static DropLineCoords Empty
        {
            get
            {
                // Returns a new instance on each call, so test with IsEmpty rather than comparing
                // references.
                return new DropLineCoords();
            }
        }
    }
}
