/*
 * Builds a demonstration annotation surface over a SampleImageDocumentModel, holding one item of
 * each of six annotation kinds, each a 100 by 100 box.
 */
using System.Windows.Media;

namespace RFViewer.Models
{
    public class SampleAnnotationSurfaceModel : AnnotationSurfaceModel
    {
        public SampleAnnotationSurfaceModel()
            : base(new SampleImageDocumentModel())
        {
            // Items sit in a two-column grid with a 20 unit gap: columns at X 0 and 120, rows at Y
            // 0, 120 and 240. Only this first rectangle starts selected.
            this.Items.Add(new AnnotationRectangleModel { IsSelected = true, Color = Colors.Red, X = 0, Y = 0, Width = 100, Height = 100 });
            this.Items.Add(new AnnotationFilledRectangleModel { Color = Colors.Green, X = 120, Y = 0, Width = 100, Height = 100 });
            this.Items.Add(new AnnotationFilledEllipseModel { Color = Colors.Blue, X = 0, Y = 120, Width = 100, Height = 100 });
            this.Items.Add(new AnnotationEllipseModel { Color = Colors.Yellow, X = 120, Y = 120, Width = 100, Height = 100 });
            this.Items.Add(new AnnotationTextModel {Text = "Text", Color = Colors.MediumPurple, X = 0, Y = 240, Width = 100, Height = 100 });
            this.Items.Add(new AnnotationLineModel {Color = Colors.SandyBrown, X = 120, Y = 240, Width = 100, Height = 100});
        }
    }
}
