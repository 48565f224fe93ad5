/*
 * Marker type for a filled rectangle annotation, with all behavior inherited from
 * AnnotationItemModel.
 */
using System.Windows;

namespace RFViewer.Models
{
  public class AnnotationFilledRectangleModel : AnnotationItemModel
  {
  }
}
