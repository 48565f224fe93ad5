/*
 * Preset filled ellipse that starts selected, 100 by 100 units and green.
 */
using System.Windows.Media;

namespace RFViewer.Models
{
  public class SampleAnnotationItemModel : AnnotationFilledEllipseModel
  {
    public SampleAnnotationItemModel()
    {
      IsSelected = true;
      Width = 100;
      Height = 100;
      Color = Colors.Green;
    }
  }
}
