using Fax.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Fax.WinForms
{
  /// <summary>
  /// Localizes a Windows Forms control tree through the TreeLocalizer base. The base walks controls
  /// with EnumerateChildren and picks a mode for each type. Overrides here localize a control's
  /// Text, and for tool strips, tool strip containers and tree views, their items or nodes. Keys
  /// are built by appending names to the parent key and then a property name such as "Text" or
  /// "ToolTipText". The root sets the pool and the starting key.
  /// </summary>
  public class WindowsFormsLocalizer : TreeLocalizer<Control>
  {
    public WindowsFormsLocalizer()
      : this((LocalizationProvider)null)
    {
    }

    public WindowsFormsLocalizer(LocalizationProvider provider)
      : base(provider)
    {
      // By default a control is localized itself and its children are walked. Panels only pass
      // through to their children. Tool strips go through LocalizeContents. Property grids and
      // user controls are skipped entirely.
      DefaultItemMode = TreeLocalizerItemMode.Item | TreeLocalizerItemMode.Children;

      ItemTypeModes.Add(typeof(Panel), TreeLocalizerItemMode.Children);
      ItemTypeModes.Add(typeof(ToolStrip), TreeLocalizerItemMode.Contents);
      ItemTypeModes.Add(typeof(PropertyGrid), TreeLocalizerItemMode.None);
      ItemTypeModes.Add(typeof(UserControl), TreeLocalizerItemMode.None);
    }

    protected override void LocalizeItem(Control item, TreeLocalizerKey<Control> key)
    {
      LocalizeControl(item, key);
    }

    /// <summary>
    /// For a ToolStripContainer, only its ContentPanel is localized as a subtree, under the
    /// container's own key. Other control types have no contents to localize here.
    /// </summary>
    protected override void LocalizeContents(Control item, TreeLocalizerKey<Control> key)
    {
      if (item is ToolStrip)
      {
        LocalizeToolStripContents(item as ToolStrip, key);
      }
      else if (item is ToolStripContainer)
      {
        LocalizeTree((item as ToolStripContainer).ContentPanel, key);
      }
      else if (item is TreeView)
      {
        LocalizeTreeView(item as TreeView, key);
      }
    }

    protected void LocalizeControl(Control control, TreeLocalizerKey<Control> key)
    {
      control.Text = LocalizeText(key + "Text", control.Text);
    }

    protected void LocalizeToolStripContents(ToolStrip control, TreeLocalizerKey<Control> key)
    {
      foreach (ToolStripItem item in control.Items)
      {
        // Every tool strip item needs a Name, because the name forms its key. An unnamed item
        // stops localization with InvalidOperationException.
        if (String.IsNullOrEmpty(item.Name))
        {
          throw new System.InvalidOperationException(String.Format("Unable to localize because control of type '{0}' has an empty name.", item.GetType().Name));
        }

        LocalizeToolStripItem(item, key + item.Name);
      }
    }

    protected void LocalizeToolStripItem(ToolStripItem item, TreeLocalizerKey<Control> key)
    {
      item.ToolTipText = LocalizeText(key + "ToolTipText", item.ToolTipText);
      item.Text = LocalizeText(key + "Text", item.Text);

      // Drop-down items recurse into their DropDownItems, so menu keys nest: the parent item's key
      // plus the child's name.
      if (item is ToolStripDropDownItem)
      {
        LocalizeToolStripItemContents((ToolStripDropDownItem)item, key);
      }
    }

    protected void LocalizeTreeView(TreeView item, TreeLocalizerKey<Control> key)
    {
      LocalizeControl(item, key);
      LocalizeTreeNodes(item.Nodes, key);
    }

    protected void LocalizeToolStripItemContents(ToolStripDropDownItem control, TreeLocalizerKey<Control> key)
    {
      foreach (ToolStripItem item in control.DropDownItems)
      {
        if (String.IsNullOrEmpty(item.Name))
        {
          throw new System.InvalidOperationException(String.Format("Unable to localize because control of type '{0}' has an empty name.", item.GetType().Name));
        }

        LocalizeToolStripItem(item, key + item.Name);
      }
    }

    protected virtual void LocalizeTreeNodes(TreeNodeCollection nodes, TreeLocalizerKey<Control> collectionKey)
    {
      int i = 0;
      foreach (TreeNode node in nodes)
      {
        String nodeName = node.Name;
        
        if (String.IsNullOrEmpty(nodeName))
        {
          // An unnamed node gets a key from its position among its siblings, counting named nodes
          // too. For example, an unnamed third node is keyed "Node2". Child nodes nest under the
          // parent node's key.
          nodeName = "Node" + i;
        }
        
        TreeLocalizerKey<Control> key = collectionKey+ nodeName;
        ++i;

        node.Text = LocalizeText(key + "Text", node.Text);

        LocalizeTreeNodes(node.Nodes, key);
      }
    }


    /// <summary>
    /// The pool is the root type's namespace. The key is the root's Name, or its type name when
    /// Name is empty.
    /// </summary>
    protected override void GetRootInfo(Control root, out String pool, out String key)
    {
      Type rootType = root.GetType();

      pool = rootType.Namespace;
      key = !String.IsNullOrEmpty(root.Name) ? root.Name : rootType.Name;
    }

    /// <summary>
    /// The root returns an empty name, so keys below it start from the root key. An unnamed
    /// non-root control returns null.
    /// </summary>
    public override String GetName(Control item)
    {
      if (item == Root)
      {
        return "";
      }

      if (String.IsNullOrEmpty(item.Name))
      {
        return null;
      }

      return item.Name;
    }

    public override IEnumerable<Control> EnumerateChildren(Control item)
    {
      return item.Controls.OfType<Control>();
    }
  }
}
