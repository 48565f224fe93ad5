using Fax.XamlTools;

namespace RFViewer.Models
{
    /// <summary>The main window's configuration (MainModel.Config); nothing in the checkout reads or sets a member of it.</summary>
    public class MainConfigModel : ModelBase
    {
    }
}
