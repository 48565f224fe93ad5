/*
 * Records a freehand stroke while the shape is first dragged out, then turns later resizes into
 * scaling of the finished stroke. The resize calls have to come in order: ResizeStarted, then
 * Resize for each drag step, then ResizeCompleted. Before the first ResizeCompleted, each drag
 * step adds a point in the item's local space and grows the bounds to fit it. If a point falls
 * left of or above the origin, the item's origin moves with it. After completion, the drawn flag
 * routes Resize to the base rectangle logic, and ScaleX and ScaleY are taken relative to the size
 * the stroke had when it was finished.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RFViewer.Models
{
  public class AnnotationFreehandModel : AnnotationItemModel
  {
    /// <summary>
    /// Starts with no points and unit scale, so an unfinished stroke renders at its natural size.
    /// </summary>
    public AnnotationFreehandModel()
    {
      Points = new PointCollection();
      ScaleX = 1;
      ScaleY = 1;
    }

    private PointCollection points;
    /// <summary>
    /// Set by ResizeCompleted; once true, Resize stops adding points and scales instead.
    /// </summary>
    private bool drawn;
    /// <summary>
    /// Accumulated amounts by which the origin has moved left and up during the current drag. They
    /// are added back to later raw changes so earlier points keep their place.
    /// </summary>
    private double horizontalChangeOffset;
    private double verticalChangeOffset;
    /// <summary>
    /// Size captured at completion; the scale factors divide the current size by these.
    /// </summary>
    private double originalHeight;
    private double originalWidth;
    private double scaleX;
    private double scaleY;

    public PointCollection Points
    {
      get { return points; }
      private set
      {
        points = value;
        DoPropertyChanged(() => Points);
      }
    }

    public double ScaleX
    {
      get { return scaleX; }
      set
      {
        scaleX = value;
        DoPropertyChanged(() => ScaleX);
      }
    }

    public double ScaleY
    {
      get { return scaleY; }
      set
      {
        scaleY = value;
        DoPropertyChanged(() => ScaleY);
      }
    }

    /// <summary>
    /// Clears the origin-shift offsets for the new drag. While still drawing it also deselects the
    /// item and drops its counter-rotation.
    /// </summary>
    public override void ResizeStarted()
    {
      base.ResizeStarted();
      horizontalChangeOffset = 0;
      verticalChangeOffset = 0;
      if (!drawn)
      {
        IsSelected = false;
        CounterRotation = 0;
      }
    }

    public override void Resize(double horizontalChange, double verticalChange)
    {
      if (!drawn)
      {
        // The raw change is relative to the drag start, so the offset from earlier origin shifts
        // turns it into a coordinate local to the current origin.
        var absoluteCoordinate = new Point(horizontalChange + horizontalChangeOffset, verticalChange + verticalChangeOffset);
        // Bounds are kept 6 units beyond the furthest point in each direction. For example, a
        // point at (40, 10) grows Width to at least 46 and Height to at least 16.
        var transformed = new Point(absoluteCoordinate.X + 6, absoluteCoordinate.Y + 6);
        if (transformed.X > Width)
        {
          Width = transformed.X;
        }
        if (transformed.Y > Height)
        {
          Height = transformed.Y;
        }

        PointCollection newPoints;
        // A point left of or above the origin means the origin itself has to move by the overshoot
        // so that all local coordinates stay non-negative.
        if (absoluteCoordinate.X < 0 || absoluteCoordinate.Y < 0)
        {
          Points.Add(absoluteCoordinate);
          var newOffsetX = absoluteCoordinate.X < 0 ? -absoluteCoordinate.X : 0;
          var newOffsetY = absoluteCoordinate.Y < 0 ? -absoluteCoordinate.Y : 0;
          newPoints = new PointCollection(Points.Count);
          foreach (Point point in Points)
          {
            point.Offset(newOffsetX, newOffsetY);
            newPoints.Add(point);
          }

          // Moving X and Y back while growing Width and Height by the same amounts keeps the far
          // edges fixed. The offsets remember the shift for later changes in this drag.
          X -= newOffsetX;
          Y -= newOffsetY;
          Width += newOffsetX;
          Height += newOffsetY;
          horizontalChangeOffset += newOffsetX;
          verticalChangeOffset += newOffsetY;
        }
        else
        {
          // Copies the existing points and appends the new one.
          newPoints = new PointCollection(Points) { absoluteCoordinate };
        }

        // A fresh collection is assigned, not the old one mutated, so the Points change
        // notification fires for the binding.
        Points = newPoints;
      }
      else
      {
        // Scale in both directions based on the change.
        base.Resize(horizontalChange, verticalChange);
        // Scale relative to the size at completion. For example, 200 wide when finished and
        // resized to 300 gives ScaleX 1.5.
        ScaleX = Width / originalWidth;
        ScaleY = Height / originalHeight;
      }
    }

    public override void ResizeCompleted()
    {
      base.ResizeCompleted();

      // Pads a stroke that has fewer than two points. An empty stroke gets (0,0) and (1,1); a
      // single-point stroke gets (1,1) added.
      while (Points.Count < 2)
      {
        Points.Add(new Point(Points.Count, Points.Count));
      }
      drawn = true;
      originalWidth = Width;
      originalHeight = Height;
    }
  }
}
