/*
 * Supplies a parameterless page view model whose page image is loaded from one fixed absolute path
 * to a TIFF file.
 */
using System;

namespace OutlookAddInControls.Models
{
    public class SamplePageViewModel : PageViewModel
    {
        public SamplePageViewModel()
            : base(new AnnotationPageModel() { ImagePage = new System.Windows.Media.Imaging.BitmapImage( new System.Uri(@"C:\rcs\sonorandog\src\Client\Outlook2010\Outlook2010AddIn\OutlookAddInControls\test.tif", UriKind.Absolute)) })
        {
        }
    }
}
