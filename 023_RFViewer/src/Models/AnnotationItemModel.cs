/*
 * Base model for every annotation shape: bindable position, size, color, selection and
 * counter-rotation, plus Edit and Delete commands and a rubber-band resize. Resize takes the total
 * drag change since ResizeStarted and builds the rectangle from the point saved there, flipping
 * the origin when the drag goes left or up. Subclasses override the resize steps, OnEdit and
 * CanEdit to add their own behavior. Delete needs Surface, which AnnotationSurfaceModel.AddItem
 * assigns.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Fax.XamlTools;

namespace RFViewer.Models
{
  public abstract class AnnotationItemModel : ModelBase
  {
    private double width;
    private double height;
    private double x;
    private double y;
    private bool isSelected;
    private Color color;
    private double counterRotation;
    /// <summary>
    /// Position saved by ResizeStarted. Every Resize call measures its changes from this point.
    /// </summary>
    private Point resizeOrigin;

    protected AnnotationItemModel()
    {
      // The edit command is enabled only when the subclass reports CanEdit.
      EditCommand = new Command(param =>
      {
        Edit();
      }, param => CanEdit);

      DeleteCommand = new Command(param =>
      {
        Delete();
      }, param => true);
    }

    /// <summary>
    /// Removes the item through its owning surface, so that surface also raises AnnotationRemoved.
    /// </summary>
    private void Delete()
    {
      this.Surface.RemoveItem(this);
    }

    public ICommand EditCommand { get; private set; }
    public ICommand DeleteCommand { get; private set; }

    public double CounterRotation
    {
      get { return counterRotation; }
      set
      {
        counterRotation = value;
        DoPropertyChanged(() => CounterRotation);
      }
    }

    public double X
    {
      get { return x; }
      set
      {
        x = value;
        DoPropertyChanged(() => X);
      }
    }

    public double Y
    {
      get { return y; }
      set
      {
        y = value;
        DoPropertyChanged(() => Y);
      }
    }

    public double Width
    {
      get { return width; }
      set
      {
        // Negative or zero sizes are stored as 0.
        if (value <= 0)
        {
          value = 0;
        }
        width = value;
        DoPropertyChanged(() => Width);
      }
    }

    public double Height
    {
      get { return height; }
      set
      {
        if (value <= 0)
        {
          value = 0;
        }
        height = value;
        DoPropertyChanged(() => Height);
      }
    }

    public bool IsSelected
    {
      get { return isSelected; }
      set
      {
        isSelected = value;
        DoPropertyChanged(() => IsSelected);
      }
    }

    public Color Color
    {
      get { return color; }
      set
      {
        color = value;
        DoPropertyChanged(() => Color);
        // Brush is derived from Color, so it is announced here too.
        DoPropertyChanged(() => Brush);
      }
    }

    public Brush Brush
    {
      // A new brush is built on each read from the current Color.
      get { return new SolidColorBrush(Color); }
    }


    public AnnotationSurfaceModel Surface { get; set; }

    public bool Edit()
    {
      return OnEdit();
    }

    protected virtual bool OnEdit()
    {
      return true;
    }

    public virtual bool CanEdit
    {
      get { return false; }
    }

    /// <summary>
    /// Must run before Resize so the drag has a fixed anchor.
    /// </summary>
    public virtual void ResizeStarted()
    {
      resizeOrigin = new Point(X, Y);
    }

    /// <summary>
    /// The changes are totals since the drag started, not per-step deltas. For example, with the
    /// origin at (100, 50), a change of (-30, 20) gives X=70, Width=30, Y=50, Height=20.
    /// </summary>
    public virtual void Resize(double horizontalChange, double verticalChange)
    {
      if (horizontalChange < 0)
      {
        X = resizeOrigin.X + horizontalChange;
        Width = -horizontalChange;
      }
      else
      {
        X = resizeOrigin.X;
        Width = horizontalChange;
      }

      if (verticalChange < 0)
      {
        Y = resizeOrigin.Y + verticalChange;
        Height = -verticalChange;
      }
      else
      {
        Y = resizeOrigin.Y;
        Height = verticalChange;
      }
    }

    public virtual void ResizeCompleted()
    {
    }
  }
}
