/*
 * Holds one page being annotated: its bitmap, its rotation angle and the annotation models placed
 * on it. Each setter stores the value and then calls DoPropertyChanged for that property.
 * Replacing Annotations raises that notice, while adding to or removing from the existing
 * collection relies on the ObservableCollection's own change events.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Fax.XamlTools;

namespace OutlookAddInControls.Models
{
    public class AnnotationPageModel : ModelBase
    {
        private BitmapSource imagePage;
        private int rotationAngle;

        private ObservableCollection<AnnotationModel> annotations;

        public AnnotationPageModel()
        {
            // Starts with an empty collection, so Annotations is not null until a caller assigns
            // one.
            Annotations = new ObservableCollection<AnnotationModel>();
        }

        public BitmapSource ImagePage
        {
            get { return imagePage; }
            set
            {
                imagePage = value;

                DoPropertyChanged(() => ImagePage);
            }
        }

        public int RotationAngle
        {
            get { return rotationAngle; }
            set
            {
                rotationAngle = value;

                DoPropertyChanged(() => RotationAngle);
            }
        }

        public ObservableCollection<AnnotationModel> Annotations
        {
            get { return annotations; }
            set
            {
                annotations = value;

                DoPropertyChanged(() => Annotations);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
