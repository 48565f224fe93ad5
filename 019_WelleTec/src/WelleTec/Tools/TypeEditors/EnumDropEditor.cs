/*
 * A WinForms control that shows a tree with one root node per enum type and one child per value,
 * plus a UITypeEditor that hosts it as a property-grid drop-down. EditValue creates the control
 * and sets SupportedTypes and then CurrentValue. It subscribes to the change event and blocks in
 * DropDownControl. A user pick raises the event, which closes the drop-down, and EditValue then
 * reads CurrentValue back. The tree is filled in OnLoad, so a value assigned earlier is only
 * stored and gets selected once the nodes exist.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;

namespace WelleTec.Tools.TypeEditors
{
    /// <summary>
    /// Drop-down control that lets the user pick an enumeration value from a tree.
    /// </summary>
    public class EnumDropEditor : UserControl
    {
        /// <summary>
        /// Inside this class the name EventHandler refers to this delegate, hiding
        /// System.EventHandler.
        /// </summary>
        public delegate void EventHandler(EnumDropEditor editor, Enum value);

        private Enum currentValue;
        private Type[] supportedTypes;

        /// <summary>
        /// Backing delegate for the custom add and remove accessors of OnCurrentValueChanged.
        /// </summary>
        private EnumDropEditor.EventHandler evOnCurrentValueChanged;
        /// <summary>
        /// True while a selection is made from code, so tree_AfterSelect updates the value without
        /// raising the event.
        /// </summary>
        private bool supressCurrentValueChanged;

        #region "Windows Form Designer generated code"
        private System.ComponentModel.IContainer components;
        #endregion

        private System.Windows.Forms.TreeView tree;

        public EnumDropEditor()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #region type management
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // SupportedTypes must be set before the control loads; a null array throws in the
            // loop.
            AddTypes();
        }

        void AddTypes()
        {
            // Cleared first, so a repeated load does not duplicate nodes.
            tree.Nodes.Clear();
            foreach (Type type in supportedTypes)
                AddType(type);
            if (currentValue != null)
                SelectValue(currentValue);
        }

        /// <summary>
        /// The current selected enumeration value
        /// </summary>
        public Enum CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                SelectValue(value);
            }
        }

        /// <summary>
        /// The list of supported enumeration types
        /// </summary>
        public Type[] SupportedTypes
        {
            get
            {
                return supportedTypes;
            }
            set
            {
                supportedTypes = value;
            }
        }

        void AddType(Type type)
        {
            // Root nodes are keyed by the type's simple name and child nodes by the value's
            // ToString. SelectValue relies on both keys, and root nodes get no Tag.
            TreeNode node = tree.Nodes.Add(type.Name, type.Name);
            foreach (Enum val in Enum.GetValues(type))
            {
                TreeNode child = node.Nodes.Add(val.ToString(), val.ToString());
                child.Tag = val;
            }
        }


        void SelectNodeQuietly(TreeNode node)
        {
            // The previous flag is restored in finally, so nested calls and exceptions leave it as
            // it was.
            bool oldValue = supressCurrentValueChanged;
            supressCurrentValueChanged = true;
            try
            {
                tree.SelectedNode = node;
            }
            finally
            {
                supressCurrentValueChanged = oldValue;
            }
        }

        void SelectValue(Enum value)
        {
            if (tree.Nodes.Count > 0 && value != null)
            {
                // If the value's name has no child node, the string indexer yields null and the
                // selection is cleared.
                SelectNodeQuietly(tree.Nodes[value.GetType().Name].Nodes[value.ToString()]);
            }
            else
                SelectNodeQuietly(null);
            // Assigned after the quiet selection, so it holds even when the tree is still empty
            // and nothing could be selected.
            currentValue = value;
        }
        #endregion


        #region event handlers
        private void tree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (tree.SelectedNode != null)
            {
                // Type heading nodes have a null Tag, so selecting one changes nothing and raises
                // nothing.
                if (tree.SelectedNode.Tag != null)
                {
                    currentValue = (Enum)tree.SelectedNode.Tag;
                    FireOnCurrentValueChanged();
                }
            }
            else
                currentValue = null;
        }
        #endregion


        #region events
        /// <summary>
        /// occurs when the user selects a different enumeration value
        /// </summary>
        public event EnumDropEditor.EventHandler OnCurrentValueChanged
        {
            add{ evOnCurrentValueChanged += value; }
            remove{ evOnCurrentValueChanged -= value; }
        }

        void FireOnCurrentValueChanged()
        {
            // Checks the suppression flag, so quiet selections update currentValue but notify no
            // one.
            if ( (evOnCurrentValueChanged != null) && (!supressCurrentValueChanged) )
                evOnCurrentValueChanged(this, currentValue);
        }
        #endregion


        #region "Windows Form Designer generated code"
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tree = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.Location = new System.Drawing.Point(0, 0);
            this.tree.Name = "tree";
            this.tree.Size = new System.Drawing.Size(150, 150);
            this.tree.TabIndex = 0;
            this.tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterSelect);
            // 
            // CriteriaWhatEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tree);
            this.Name = "CriteriaWhatEditor";
            this.ResumeLayout(false);

        }
        #endregion
    }


    /// <summary>
    /// Type editor that shows an EnumDropEditor as a drop-down.
    /// </summary>
    public class EnumTypeEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// Held only for the duration of DropDownControl, so a change event arriving later does not
        /// try to close a drop-down.
        /// </summary>
        System.Windows.Forms.Design.IWindowsFormsEditorService edSvc = null;

        public EnumTypeEditor()
        {
        }

        /// <summary>
        /// The base list is empty, which gives an empty tree; subclasses return the enum types to
        /// offer.
        /// </summary>
        protected virtual Type[] GetSupportedEnumTypes()
        {
            return new Type[0];
        }

        public override bool IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object oValue)
        {
            // Without a context, an instance or a provider, the incoming value is returned
            // unchanged.
            if (context != null && context.Instance != null && provider != null)
            {
                // return the Editor Service
                edSvc = (System.Windows.Forms.Design.IWindowsFormsEditorService)
                   provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

                // if edSvc is still null then we cant continue as we have no WindowsFormsEditorService
                if (edSvc == null)
                    return null;

                // create the drop-down editor, set the property and add an event handler
                EnumDropEditor editor = new EnumDropEditor();
                editor.SupportedTypes = GetSupportedEnumTypes();
                // Set after SupportedTypes; a null value passes the cast and selects nothing.
                editor.CurrentValue = (Enum)oValue;
                editor.OnCurrentValueChanged += new EnumDropEditor.EventHandler(editor_OnCurrentValueChanged);
                // Blocks until the drop-down closes, either from the change handler or from the
                // user dismissing it.
                edSvc.DropDownControl(editor);
                edSvc = null;

                // If the user dismissed the drop-down without choosing, this is still the value
                // passed in.
                oValue = editor.CurrentValue;
            }
            return oValue;
        }

        void editor_OnCurrentValueChanged(EnumDropEditor editor, Enum value)
        {
            if (edSvc != null)
                edSvc.CloseDropDown();
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
                return UITypeEditorEditStyle.DropDown;
            // Without an instance the base style is used, which for UITypeEditor is None.
            return base.GetEditStyle(context);
        }
    }
}
