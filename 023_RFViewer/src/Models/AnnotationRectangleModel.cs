using System.Windows;

namespace RFViewer.Models
{
  public class AnnotationRectangleModel : AnnotationItemModel
  {
  }
}
