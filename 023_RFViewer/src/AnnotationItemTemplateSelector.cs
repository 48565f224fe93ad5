/*
 * Chooses the WPF data template for each annotation item by testing the item's runtime model type
 * and returning the matching template property, which must be assigned before use. Items of any
 * other type get the selection template.
 */
using System.Windows.Controls;
using RFViewer.Models;

namespace RFViewer
{
    public class AnnotationItemTemplateSelector : DataTemplateSelector
    {
        public System.Windows.DataTemplate RectangleTemplate { get; set; }
        public System.Windows.DataTemplate EllipseTemplate { get; set; }
        public System.Windows.DataTemplate FilledRectangleTemplate { get; set; }
        public System.Windows.DataTemplate FilledEllipseTemplate { get; set; }
        public System.Windows.DataTemplate TextTemplate { get; set; }
        public System.Windows.DataTemplate LineTemplate { get; set; }
        public System.Windows.DataTemplate ImageTemplate { get; set; }
        public System.Windows.DataTemplate SelectionTemplate { get; set; }
        public System.Windows.DataTemplate FreehandTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Tests run in this order and the first `is` match wins, so if one model type derives
            // from another, the derived type's test has to come first. The filled ellipse test
            // sits ahead of the plain ellipse test.
            if (item is AnnotationRectangleModel)
                return RectangleTemplate;
            if (item is AnnotationFilledRectangleModel)
                return FilledRectangleTemplate;
            if (item is AnnotationFilledEllipseModel)
                return FilledEllipseTemplate;
            if (item is AnnotationEllipseModel)
                return EllipseTemplate;
            if (item is AnnotationTextModel)
                return TextTemplate;
            if (item is AnnotationLineModel)
                return LineTemplate;
            if (item is AnnotationImageModel)                
                return ImageTemplate;
            if (item is AnnotationFreehandModel)                
                return FreehandTemplate;

            // A null item or any unmatched type lands here. Any template property left unset
            // returns null.
            return SelectionTemplate;
        }
    }
}
