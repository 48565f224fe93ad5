/*
 * Marker type for an ellipse annotation, with all geometry, color and resize behavior inherited
 * from AnnotationItemModel.
 */
using System.Windows;

namespace RFViewer.Models
{
  public class AnnotationEllipseModel : AnnotationItemModel
  {
  }
}
