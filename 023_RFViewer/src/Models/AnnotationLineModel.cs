/*
 * Line annotation whose end points are kept inside its bounding rectangle. The base resize sets
 * the rectangle, then the drag direction picks which corners the line joins.
 */
using System.Windows;

namespace RFViewer.Models
{
  public class AnnotationLineModel : AnnotationItemModel
  {
    private double x2;
    private double y2;
    private double x1;
    private double y1;

    public double X1
    {
      get { return x1; }
      set
      {
        x1 = value;
        DoPropertyChanged(() => X1);
      }
    }

    public double Y1
    {
      get { return y1; }
      set
      {
        y1 = value;
        DoPropertyChanged(() => Y1);
      }
    }

    public double X2
    {
      get { return x2; }
      set
      {
        x2 = value;
        DoPropertyChanged(() => X2);
      }
    }

    public double Y2
    {
      get { return y2; }
      set
      {
        y2 = value;
        DoPropertyChanged(() => Y2);
      }
    }

    /// <summary>
    /// Counter-rotation is cleared before the base saves the resize origin, so the line is drawn
    /// unrotated.
    /// </summary>
    public override void ResizeStarted()
    {
      CounterRotation = 0;
      base.ResizeStarted();
    }

    /// <summary>
    /// X1/Y1 stay at the drag start and X2/Y2 follow the pointer. For example, a change of (-40,
    /// 10) gives Width 40, X1=40, X2=0, Y1=0, Y2=10, which is a line from the top right to the
    /// bottom left.
    /// </summary>
    public override void Resize(double horizontalChange, double verticalChange)
    {
      base.Resize(horizontalChange, verticalChange);

      if (horizontalChange >= 0)
      {
        X1 = 0;
        X2 = Width;
      }
      else
      {
        X1 = Width;
        X2 = 0;
      }

      if (verticalChange >= 0)
      {
        Y1 = 0;
        Y2 = Height;
      }
      else
      {
        Y1 = Height;
        Y2 = 0;
      }
    }
  }
}
