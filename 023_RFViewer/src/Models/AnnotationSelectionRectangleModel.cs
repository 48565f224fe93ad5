using System.Windows;

namespace RFViewer.Models
{
  public class AnnotationSelectionRectangleModel : AnnotationItemModel
  {
  }
}
