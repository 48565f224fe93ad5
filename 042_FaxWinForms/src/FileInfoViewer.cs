/*
 * Shows a file's properties in the embedded property viewer, with two links below it: one opens
 * the file with the shell, and the other shows it as an image in a dialog. Setting Item passes the
 * file to the property viewer, shows or hides the links, and rewrites their texts with the file
 * name. Each link handler builds a localized failure title and message and runs its action through
 * SafeInteractiveActivity.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Fax.Localization;

namespace Fax.WinForms
{
  public partial class FileInfoViewer : UserControl
  {
    public FileInfoViewer() { InitializeComponent(); }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Localization only runs outside the designer. The launch and view links get mode None
      // because the Item setter sets their texts for each file.
      if(!DesignMode)
      {
        new WindowsFormsLocalizer
        {
          ItemInstanceModes =
          {
            { launch, TreeLocalizerItemMode.None },
            { view, TreeLocalizerItemMode.None },
          }
        }.Localize(this);
      }
    }
    public FileInfo Item
    {
      // Casts back whatever the property viewer holds. A non-FileInfo item placed there directly
      // would throw InvalidCastException.
      get { return (FileInfo) properties.ItemOfInterest; }
      set
      { 
        properties.ItemOfInterest = value; 
        bool hasItem = value != null;
        launch.Visible = hasItem;
        view.Visible = hasItem;
        // When Item is cleared, the hidden links keep their previous texts.
        if(hasItem)
        {
          // For a file named scan.tif this yields "&Open scan.tif", where the ampersand makes O
          // the access key.
          launch.Text = new LocalizedString(GetType(), "LaunchLinkFormat", "&Open {0}", value.Name);
          view.Text = new LocalizedString(GetType(), "ViewLinkFormat", "&View {0}", value.Name);
        }
      }
    }

    private void LaunchLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if(Item != null)
      {
        LocalizedString message = new LocalizedString(GetType(), "LaunchFailureMessageFormat", "Unable to launch {0}:", Item.FullName);
        LocalizedString title = new LocalizedString(GetType(), "LaunchFailureTitleFormat", "Failed to Launch {0}", Item.Name);
        SafeInteractiveActivity activity = new SafeInteractiveActivity(title, message);
        // Process.Start on the full path hands the file to whatever program the shell associates
        // with it.
        activity.Execute(() => Process.Start(Item.FullName));
      }
    }
    private void ViewLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if(Item != null)
      {
        LocalizedString message = new LocalizedString(GetType(), "ViewFailureMessageFormat", "Unable to view {0}:", Item.FullName);
        LocalizedString title = new LocalizedString(GetType(), "ViewFailureTitleFormat", "Failed to View {0}", Item.Name);
        SafeInteractiveActivity activity = new SafeInteractiveActivity(title, message);
        activity.Execute(ShowAsImage);
      }
    }
    /// <summary>
    /// Relies on Item being non-null, which the click handler checks before calling.
    /// </summary>
    private void ShowAsImage()
    {
      ImageViewer viewer = new ImageViewer();
      viewer.LoadImage(Item.FullName);
      new Dialog
      (
        string.Format("{0} {1}", Text, Item.Name),
        viewer,
        new DialogBarClose()
      ).Show(this);
    }
  }
}
