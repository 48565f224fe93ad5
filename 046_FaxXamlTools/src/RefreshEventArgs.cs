/*
 * Event arguments carrying a settable collection of sort descriptions.
 */
using System;
using System.ComponentModel;

namespace Fax.XamlTools
{
  public class RefreshEventArgs : EventArgs
  {
    public SortDescriptionCollection SortDescriptions { get; set; }
  }
}
