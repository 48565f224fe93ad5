/*
 * Localizes a WinForms control tree by walking Controls and writing localized text back into Text,
 * ToolTipText and tree-node text. The constructor picks a mode for each control type. The base
 * class then calls LocalizeItem or LocalizeContents with a key that GetName and GetRootInfo help
 * build. Tool strips, drop-down menus and tree nodes are walked here by recursion, and each level
 * extends the key with the child's name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Fax.Localization;

namespace Fax.WinForms
{
    public class WindowsFormsLocalizer
        : TreeLocalizer<Control>
    {
        public WindowsFormsLocalizer()
            : this(null)
        {
        }

        public WindowsFormsLocalizer(LocalizationProvider provider)
            : base(provider)
        {
            // By default a control's own text and its child controls are both localized.
            this.DefaultItemMode = TreeLocalizerItemMode.Item | TreeLocalizerItemMode.Children;
            // Panels pass through to their children without their own text being localized.
            this.ItemTypeModes.Add(typeof(Panel), TreeLocalizerItemMode.Children);
            this.ItemTypeModes.Add(typeof(ToolStrip), TreeLocalizerItemMode.Contents);
            // PropertyGrid and UserControl are given mode None.
            this.ItemTypeModes.Add(typeof(PropertyGrid), TreeLocalizerItemMode.None);
            this.ItemTypeModes.Add(typeof(UserControl), TreeLocalizerItemMode.None);
        }

        /// <inheritdoc />
        protected override void LocalizeItem(Control item, TreeLocalizerKey<Control> key)
        {
            this.LocalizeControl(item, key);
        }

        /// <inheritdoc />
        protected override void LocalizeContents(Control item, TreeLocalizerKey<Control> key)
        {
            // Types other than these three get no content handling here.
            if (item is ToolStrip)
            {
                this.LocalizeToolStripContents(item as ToolStrip, key);
            }
            else if (item is ToolStripContainer)
            {
                // The content panel is localized as a subtree under the container's own key.
                this.LocalizeTree((item as ToolStripContainer).ContentPanel, key);
            }
            else if (item is TreeView)
            {
                this.LocalizeTreeView(item as TreeView, key);
            }
        }

        /// <summary>
        /// Localize the given control.
        /// </summary>
        /// <param name="control">Control</param>
        /// <param name="key">Key</param>
        protected void LocalizeControl(Control control, TreeLocalizerKey<Control> key)
        {
            // The result of the lookup on key plus "Text" replaces Text, and the current text is
            // passed in as the second argument.
            control.Text = this.LocalizeText(key + "Text", control.Text);
        }

        /// <summary>
        /// Localize the given tool strip.
        /// </summary>
        /// <param name="control">ToolStrip</param>
        /// <param name="key">Key</param>
        protected void LocalizeToolStripContents(ToolStrip control, TreeLocalizerKey<Control> key)
        {
            foreach (ToolStripItem item in control.Items)
            {
                // Each item's name becomes part of its key, so an unnamed item throws
                // InvalidOperationException instead of being given a key.
                if (string.IsNullOrEmpty(item.Name))
                {
                    throw new System.InvalidOperationException(string.Format("Unable to localize because control of type '{0}' has an empty name.", item.GetType().Name));
                }
                // For example, an item named saveButton under strip key K is looked up as
                // K+saveButton+"ToolTipText" and K+saveButton+"Text".
                this.LocalizeToolStripItem(item, key + item.Name);
            }
        }

        /// <summary>
        /// Localize the given tool-strip item.
        /// </summary>
        /// <param name="item">ToolStripItem</param>
        /// <param name="key">Key</param>
        protected void LocalizeToolStripItem(ToolStripItem item, TreeLocalizerKey<Control> key)
        {
            item.ToolTipText = this.LocalizeText(key + "ToolTipText", item.ToolTipText);
            item.Text = this.LocalizeText(key + "Text", item.Text);
            // Drop-down items recurse through their DropDownItems, so nested menu keys chain every
            // item name along the path.
            if (item is ToolStripDropDownItem)
            {
                this.LocalizeToolStripItemContents(item as ToolStripDropDownItem, key);
            }
        }

        /// <summary>
        /// Localize the given tree view.
        /// </summary>
        /// <param name="item">TreeView</param>
        /// <param name="key">Key</param>
        protected void LocalizeTreeView(TreeView item, TreeLocalizerKey<Control> key)
        {
            this.LocalizeControl(item, key);
            this.LocalizeTreeNodes(item.Nodes, key);
        }

        /// <summary>
        /// Localize the given tool-strip item.
        /// </summary>
        /// <param name="control">ToolStripDropDownItem</param>
        /// <param name="key">Key</param>
        protected void LocalizeToolStripItemContents(ToolStripDropDownItem control, TreeLocalizerKey<Control> key)
        {
            foreach (ToolStripItem item in control.DropDownItems)
            {
                if (string.IsNullOrEmpty(item.Name))
                {
                    // The same rule as for top-level strip items applies: every nested item needs
                    // a name.
                    throw new System.InvalidOperationException(string.Format("Unable to localize because control of type '{0}' has an empty name.", item.GetType().Name));
                }
                this.LocalizeToolStripItem(item, key + item.Name);
            }
        }


        /// <summary>
        /// Localize the given tree nodes.
        /// </summary>
        /// <param name="nodes">Collection of TreeNode</param>
        /// <param name="collectionKey">Key of containing collection</param>
        protected virtual void LocalizeTreeNodes(TreeNodeCollection nodes, TreeLocalizerKey<Control> collectionKey)
        {
            // nodeNum counts every node in this collection, named or not. In the sequence named,
            // unnamed, unnamed, the unnamed nodes become Node1 and Node2.
            var nodeNum = 0;
            foreach (TreeNode item in nodes)
            {
                string name = item.Name;
                if (string.IsNullOrEmpty(name))
                {
                    name = "Node" + nodeNum;
                }
                var key = collectionKey + name;
                nodeNum++;
                item.Text = this.LocalizeText(key + "Text", item.Text);
                // Child nodes are keyed under this node's key, so the numbering restarts at 0 in
                // each child collection.
                this.LocalizeTreeNodes(item.Nodes, key);
            }
        }

        protected override void GetRootInfo(Control root, out string pool, out string key)
        {
            var rootType = root.GetType();
            // The pool comes from the root's runtime type's namespace. The key is the root's Name,
            // or its type name when Name is empty, such as "MainForm".
            pool = rootType.Namespace;
            key = !string.IsNullOrEmpty(root.Name) ? root.Name : rootType.Name;
        }

        public override string GetName(Control item)
        {
            if (item == this.Root)
            {
                return ""; // Since the root is represented by the pool and key, it has an empty name
            }
            else if (string.IsNullOrEmpty(item.Name))
            {
                return null; // This will cause the item to be considered anonymous and skipped.
            }
            else
            {
                return item.Name;
            }
        }

        public override IEnumerable<Control> EnumerateChildren(Control item)
        {
            // Only direct children are returned; any deeper walk is left to the caller.
            return item.Controls.OfType<Control>();
        }
    }
}
