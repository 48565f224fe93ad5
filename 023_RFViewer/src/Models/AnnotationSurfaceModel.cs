/*
 * Holds the annotations drawn over one document and the current tool state. CreateAnnotationItem
 * picks a shape type from Mode, then gives it the surface color and the start point and passes it
 * to AddItem. AddItem links the item back to the surface, sets a rotation that offsets the view
 * rotation, and keeps any selection rectangle at the end of Items. Mode, HideSelection and
 * WidgetZoom each raise change notices for the properties derived from them. The drawing color is
 * not stored in a field; it is read from and written to the application settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Fax.XamlTools;
using RFViewer.Properties;

namespace RFViewer.Models
{
  public class AnnotationSurfaceModel : ModelBase
  {
    private ToolMode mode;
    private double widgetZoom;
    private bool hideSelection;

    public ImageDocumentModel Document { get; set; }

    /// <summary>
    /// Raised after a non-selection item is added and after any RemoveItem call.
    /// </summary>
    public event EventHandler AnnotationAdded;
    public event EventHandler AnnotationRemoved;

    protected void OnAnnotationRemoved()
    {
      EventHandler handler = AnnotationRemoved;
      if (handler != null) handler(this, EventArgs.Empty);
    }

    protected void OnAnnotationAdded()
    {
      EventHandler handler = AnnotationAdded;
      if (handler != null) handler(this, EventArgs.Empty);
    }

    public AnnotationSurfaceModel(ImageDocumentModel document)
    {
      Document = document;
      Items = new ObservableCollection<AnnotationItemModel>();
    }

    /// <summary>
    /// Returns null for Pan and Edit, because those tools draw nothing. Any ToolMode not listed
    /// throws.
    /// </summary>
    public AnnotationItemModel CreateAnnotationItem(double x, double y, double currentRotation)
    {
      AnnotationItemModel item;
      switch (Mode)
      {
        case ToolMode.Pan:
          return null;
        case ToolMode.SelectionBox:
          item = new AnnotationSelectionRectangleModel();
          break;
        case ToolMode.Edit:
          return null;
        case ToolMode.Rectangle:
          item = new AnnotationRectangleModel();
          break;
        case ToolMode.SolidRectangle:
          item = new AnnotationFilledRectangleModel();
          break;
        case ToolMode.Ellipse:
          item = new AnnotationEllipseModel();
          break;
        case ToolMode.SolidEllipse:
          item = new AnnotationFilledEllipseModel();
          break;
        case ToolMode.Freehand:
          item = new AnnotationFreehandModel();
          break;
        case ToolMode.Text:
          item = new AnnotationTextModel();
          break;
        case ToolMode.Line:
          item = new AnnotationLineModel();
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      item.Color = Color;
      item.X = x;
      item.Y = y;
      AddItem(item, currentRotation);
      return item;
    }

    /// <summary>
    /// Sets the item's counter-rotation to the negative of the view rotation, so the item is drawn
    /// upright against the rotated view.
    /// </summary>
    public void AddItem(AnnotationItemModel newItem, double currentRotation)
    {
      newItem.Surface = this;
      newItem.CounterRotation = -currentRotation;
      // Removing a missing selection rectangle (null) leaves Items unchanged.
      var selectionRectangle = Items.OfType<AnnotationSelectionRectangleModel>().FirstOrDefault();
      Items.Remove(selectionRectangle);
      Items.Add(newItem);
      // A new selection rectangle takes the place of the old one. Any other item is inserted
      // before the existing selection rectangle, which is re-added last, and AnnotationAdded is
      // raised.
      if (!(newItem is AnnotationSelectionRectangleModel))
      {
        if (selectionRectangle != null)
        {
          Items.Add(selectionRectangle);
        }
        OnAnnotationAdded();
      }
    }

    public void ClearSelection()
    {
      // A snapshot is taken because RemoveItem changes Items during the loop.
      foreach (var existing in Items.OfType<AnnotationSelectionRectangleModel>().ToArray())
      {
        RemoveItem(existing);
      }
    }

    /// <summary>
    /// AnnotationRemoved is raised even if the item was not in Items.
    /// </summary>
    public void RemoveItem(AnnotationItemModel item)
    {
      Items.Remove(item);
      OnAnnotationRemoved();
    }

    public ObservableCollection<AnnotationItemModel> Items { get; private set; }

    public ToolMode Mode
    {
      get { return mode; }
      set
      {
        mode = value;
        DoPropertyChanged(() => Cursor);
        DoPropertyChanged(() => CanEditAnnotations);
        DoPropertyChanged(() => IsNotPanMode);
      }
    }

    public bool IsNotPanMode
    {
      get { return Mode != ToolMode.Pan; }
    }

    /// <summary>
    /// Settings hold the color as a string. A blank setting or a null conversion result gives
    /// black.
    /// </summary>
    public Color Color
    {
      get
      {
        if (string.IsNullOrWhiteSpace(Settings.Default.Color))
        {
          return Colors.Black;
        }

        var color = ColorConverter.ConvertFromString(Settings.Default.Color);
        if (color == null)
        {
          return Colors.Black;
        }

        return (Color) color;
      }
      set
      {
        // Color.ToString writes the #AARRGGBB form, which the getter parses back.
        Settings.Default.Color = value.ToString();
        DoPropertyChanged(() => Color);
      }
    }

    /// <summary>
    /// A hand cursor for panning, an arrow for editing and a crosshair for each drawing tool.
    /// </summary>
    public Cursor Cursor
    {
      get
      {
        switch (Mode)
        {
          case ToolMode.Pan:
            return Cursors.Hand;
          case ToolMode.Edit:
            return Cursors.Arrow;
          case ToolMode.SelectionBox:
          case ToolMode.Rectangle:
          case ToolMode.SolidRectangle:
          case ToolMode.Ellipse:
          case ToolMode.SolidEllipse:
          case ToolMode.Freehand:
          case ToolMode.Text:
          case ToolMode.Line:
            return Cursors.Cross;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// Border values scale with the zoom; for example, a zoom of 1.5 gives a thickness of 3 and a
    /// margin of -7.5.
    /// </summary>
    public double WidgetZoom
    {
      get { return widgetZoom; }
      set
      {
        widgetZoom = value;
        DoPropertyChanged(() => WidgetZoom);
        DoPropertyChanged(() => WidgetBorderThickness);
        DoPropertyChanged(() => WidgetBorderMargin);
      }
    }

    public double WidgetBorderThickness
    {
      get { return 2 * WidgetZoom; }
    }

    public double WidgetBorderMargin
    {
      get { return -5 * WidgetZoom; }
    }

    /// <summary>
    /// Editing is allowed only in Edit mode while the selection is shown.
    /// </summary>
    public bool CanEditAnnotations
    {
      get { return Mode == ToolMode.Edit && !HideSelection; }
    }

    public bool HideSelection
    {
      get { return hideSelection; }
      set
      {
        hideSelection = value;
        DoPropertyChanged(() => HideSelection);
        DoPropertyChanged(() => CanEditAnnotations);
      }
    }
  }
}
