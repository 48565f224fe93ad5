/*
 * Abstract base for an annotation spanned by two points, deriving its bounding box from them.
 * Changing either point raises a change notification for everything, so bound views re-read Top,
 * Left, Width and Height.
 */
using Fax.XamlTools;
using System;
using System.Windows;

namespace OutlookAddInControls.Models
{
    public abstract class AnnotationModel : ModelBase
    {
        /// <summary>
        /// Starts false through the constructor; each set raises the IsComplete change.
        /// </summary>
        private bool isComplete;

        public bool IsComplete
        {
            get
            {
                return isComplete;
            }
            set
            {
                isComplete = value;
                DoPropertyChanged(() => IsComplete);
            }
        }

        public AnnotationModel()
        {
            IsComplete = false;
        }



        Point startPoint;
        Point endPoint;

        public Point StartPoint
        {
            get { return startPoint; }
            set
            {
                startPoint = value;
                // Top, Left, Height and Width all derive from both points, so a full refresh is
                // raised.
                DoEverythingChanged();
            }
        }

        public Point EndPoint
        {
            get { return endPoint; }
            set
            {
                endPoint = value;
                DoEverythingChanged();
            }
        }

        /// <summary>
        /// Picks the smaller coordinate so the points can come in any order: start (10,40) and end
        /// (30,5) give Top 5, Left 10, Height 35, Width 20.
        /// </summary>
        public virtual double Top
        {
            get
            {
                return StartPoint.Y < EndPoint.Y ? StartPoint.Y : EndPoint.Y;
            }
        }

        public virtual double Left
        {
            get
            {
                return StartPoint.X < EndPoint.X ? StartPoint.X : EndPoint.X;
            }
        }

        /// <summary>
        /// The absolute difference keeps the size non-negative whichever way the drag went.
        /// </summary>
        public double Height
        {
            get
            {
                return Math.Abs(StartPoint.Y - EndPoint.Y);
            }
        }

        public double Width
        {
            get
            {
                return Math.Abs(StartPoint.X - EndPoint.X);
            }
        }


    }
}
