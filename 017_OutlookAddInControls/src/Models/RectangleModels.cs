/*
 * Defines outlined and filled shape models on top of AnnotationModel. RectangleModel carries a
 * border brush and thickness, RectangleFilledModel carries a fill brush, and the two ellipse types
 * reuse these unchanged. Both brushes start as black, and each setter stores its value and then
 * calls DoPropertyChanged.
 */
using System.Windows.Media;
using Fax.Localization;
using Fax.XamlTools;

namespace OutlookAddInControls.Models
{
    public class RectangleModel : AnnotationModel
    {
        private Brush borderBrush;
        /// <summary>
        /// Not set in the constructor, so the thickness stays 0 until a value is assigned.
        /// </summary>
        private int borderThickness;

        public RectangleModel()
        {
            BorderBrush = Brushes.Black;
        }

        public Brush BorderBrush
        {
            get { return borderBrush; }
            set
            {
                borderBrush = value;

                DoPropertyChanged(() => BorderBrush);
            }
        }

        public int BorderThickness
        {
            get { return borderThickness; }
            set
            {
                borderThickness = value;

                DoPropertyChanged(() => BorderThickness);
            }
        }
    }

    public class RectangleFilledModel : AnnotationModel
    {
        private Brush fillBrush;

        public RectangleFilledModel()
        {
            FillBrush = Brushes.Black;
        }

        public Brush FillBrush
        {
            get { return fillBrush; }
            set
            {
                fillBrush = value;

                DoPropertyChanged(() => FillBrush);
            }
        }
    }

    public class EllipseModel : RectangleModel
    {
    }

    public class EllipseFilledModel : RectangleFilledModel
    {
    }
}
