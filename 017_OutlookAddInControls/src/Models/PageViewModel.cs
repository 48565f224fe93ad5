/*
 * Holds one annotation page for display and derives the scale factors a view applies to it: a user
 * zoom, its inverse and a thumbnail scale. Each Y factor is corrected for pages whose horizontal
 * and vertical DPI differ. Setting the user zoom raises change notices for every value derived
 * from it. The page is disposed with the model unless the model was copied from another one.
 */
using Fax.XamlTools;


namespace OutlookAddInControls.Models
{
    public class PageViewModel : ModelBase
    {
        AnnotationPageModel currentPage;                /// <Summary>Currently selected annotation page</Summary>
        double userScale;                               /// <Summary>User defined scaling factor</Summary>
        bool ownsPage = true;                           /// <Summary>Whether this instance disposes the page</Summary>

        public PageViewModel(AnnotationPageModel page)
        {
            this.CurrentPage = page;
            this.UserScale = 0;

            // Registers both thumbnail scales as depending on CurrentPage.ImagePage.
            this.RegisterPropertyDependency(() => this.ThumbScaleX, this.CurrentPage, () => this.CurrentPage.ImagePage);
            this.RegisterPropertyDependency(() => this.ThumbScaleY, this.CurrentPage, () => this.CurrentPage.ImagePage);
        }

        public PageViewModel(PageViewModel original)
            : this(original.CurrentPage)
        {
            // The copy shares the original's page, so only the original disposes it.
            this.ownsPage = false;
        }

        public AnnotationPageModel CurrentPage
        {
            get { return currentPage; }
            protected set { this.currentPage = value; this.DoPropertyChanged("LastPage"); }
        }

        public double UserScale
        {
            get { return userScale; }

            set
            {
                this.userScale = value;

                this.DoPropertyChanged(() => this.UserScale);
                this.DoPropertyChanged(() => this.UserScaleX);
                this.DoPropertyChanged(() => this.UserScaleY);
                this.DoPropertyChanged(() => this.InverseScaleX);
                this.DoPropertyChanged(() => this.InverseScaleY);
            }
        }

        public bool IsDirty { get; set; }

        public double UserScaleX
        {
            get { return this.UserScale; }
        }

        public double UserScaleY
        {
            // Multiplying by DpiX / DpiY stretches Y for non-square pixels; for example, DpiX 200,
            // DpiY 100 and UserScale 0.5 give UserScaleY 1.0.
            get { return this.UserScale * (this.CurrentPage.ImagePage.DpiX / this.CurrentPage.ImagePage.DpiY); }
        }

        public double ThumbScaleX
        {
            // Fits the page width to 80 units: a 1600-pixel-wide page gives 0.05.
            get { return ((double)80 / (double)currentPage.ImagePage.PixelWidth); }
        }

        public double ThumbScaleY
        {
            get { return this.ThumbScaleX * (this.CurrentPage.ImagePage.DpiX / this.CurrentPage.ImagePage.DpiY); }
        }

        public double InverseScaleX
        {
            get
            {
                // A scale of 0, which the constructor sets, returns 1.0 instead of dividing by
                // zero.
                if (this.UserScale == 0)
                    return 1.0;

                return 1.0 / this.UserScaleX;
            }
        }

        public double InverseScaleY
        {
            get
            {
                if (this.UserScale == 0)
                    return 1.0;

                return 1.0 / this.UserScaleY;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            if (this.ownsPage)
                currentPage.Dispose();
        }
    }
}
