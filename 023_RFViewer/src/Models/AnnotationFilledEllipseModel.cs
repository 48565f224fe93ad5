/*
 * Marker type for a filled ellipse annotation, with all behavior inherited from
 * AnnotationItemModel.
 */
using System.Windows;

namespace RFViewer.Models
{
  public class AnnotationFilledEllipseModel : AnnotationItemModel
  {
  }
}
