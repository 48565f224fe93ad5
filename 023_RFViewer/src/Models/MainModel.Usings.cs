using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Fax.Eclipse.Extensions;
using Fax.Eclipse.Model;
using Fax.Shared.Archive;
using Fax.XamlTools;
using Microsoft.Office.Interop.Outlook;
using RFViewer.Converters;
using RFViewer.Core;
using RFViewer.Models.AnnotationItems;
using RFViewer.Views.Helpers;
using WelleTec.Tools.Viewer;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
using Timer = System.Threading.Timer;
using System.Printing;
using WelleTec.Tools.Controls;
using System.Windows.Controls;
using Fax.XamlTools.Dialogs;

namespace RFViewer.Models
{
}
