using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Fax.Localization
{
    /// <summary>
    /// Provides localization binding for ASP.NET web controls.
    /// </summary>
    public class AspLocalizer : TreeLocalizer<Control>
    {
        /// <summary>
        /// Instantiates a new <see cref="AspLocalizer"/> class.
        /// </summary>
        public AspLocalizer()
            : this(null)
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="AspLocalizer"/> class with the given provider.
        /// </summary>
        /// <param name="provider">The provider instance to use.</param>
        public AspLocalizer(LocalizationProvider provider)
            : base(provider)
        {
            // Controls default to localizing themselves, their contents and their child controls. A Wizard
            // instead localizes itself plus its contents, so its steps are reached through
            // LocalizeWizardContents and not through its control children.
            this.DefaultItemMode = TreeLocalizerItemMode.Item | TreeLocalizerItemMode.Contents | TreeLocalizerItemMode.Children;
            this.ItemTypeModes.Add(typeof(Wizard), TreeLocalizerItemMode.Item | TreeLocalizerItemMode.Contents);
        }

        /// <summary>
        /// See <see cref="TreeLocalizer{Control}.LocalizeItem"/> for more information.
        /// </summary>
        protected override void LocalizeItem(Control control, TreeLocalizerKey<Control> key)
        {
            // This check sits outside the else-if chain. A page still falls through the chain
            // below, but Page is not a WebControl, so only its title is set.
            if (control is Page)
                LocalizePage(control as Page, key);

            // The first matching type wins, so derived types must come before their bases.
            // BaseValidator derives from Label and must be tested ahead of it, and WebControl has
            // to stay last as the catch-all.
            if (control is BaseValidator)
                LocalizeBaseValidator(control as BaseValidator, key);
            else if (control is Button)
                LocalizeButton(control as Button, key);
            else if (control is CheckBox)
                LocalizeCheckBox(control as CheckBox, key);
            else if (control is HyperLink)
                LocalizeHyperLink(control as HyperLink, key);
            else if (control is Label)
                LocalizeLabel(control as Label, key);
            else if (control is ListControl)
                LocalizeListControl(control as ListControl, key);
            else if (control is TreeView)
                LocalizeTreeView(control as TreeView, key);
            else if (control is GridView)
                LocalizeGridView(control as GridView, key);
            else if (control is Literal)
                LocalizeLiteral(control as Literal, key);
            else if (control is Panel)
                LocalizePanel(control as Panel, key);
            else if (control is ValidationSummary)
                LocalizeValidationSummary(control as ValidationSummary, key);
            else if (control is Wizard)
                LocalizeWizard(control as Wizard, key);
            else if (control is WizardStep)
                LocalizeWizardStepBase(control as WizardStep, key);
            else if (control is WebControl)
                LocalizeWebControl(control as System.Web.UI.WebControls.WebControl, key);
        }

        /// <summary>
        /// See <see cref="TreeLocalizer{Control}.LocalizeContents"/> for more information.
        /// </summary>
        protected override void LocalizeContents(Control control, TreeLocalizerKey<Control> key)
        {
            // Only these three control types have item collections to localize. Any other control
            // contributes no content keys.
            if (control is System.Web.UI.WebControls.ListControl)
                LocalizeListControlContents(control as System.Web.UI.WebControls.ListControl, key);
            else if (control is Wizard)
                LocalizeWizardContents(control as Wizard, key);
            else if (control is System.Web.UI.WebControls.TreeView)
                LocalizeTreeViewContents(control as TreeView, key);
        }

        /// <summary>
        /// Localizes the given <see cref="Page"/>.
        /// </summary>
        /// <param name="page">The page to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizePage(System.Web.UI.Page page, TreeLocalizerKey<Control> key)
        {
            // The sub-key carries its own leading dot, and Resolve adds another. A page key
            // "Default" therefore resolves to "Default..Title", and resource entries must use that
            // form.
            page.Title = LocalizeText(key + ".Title", page.Title);
        }

        /// <summary>
        /// Localizes the given <see cref="TreeView"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeTreeView(TreeView control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
        }

        /// <summary>
        /// Localizes the given <see cref="GridView"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeGridView(System.Web.UI.WebControls.GridView control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);

            // Columns are keyed by position ("HeaderText0", "HeaderText1", ...), so reordering
            // columns changes which text each one receives.
            int i = 0;
            foreach (DataControlField column in control.Columns)
            {
                // The parentheses build "HeaderText" plus the index into one sub-key. Without them
                // the key and the index would be combined as separate parts.
                column.HeaderText = LocalizeText(key + ("HeaderText" + i++), column.HeaderText);
            }
        }

        /// <summary>
        /// Localizes the contents of a <see cref="TreeView"/> control.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeTreeViewContents(TreeView control, TreeLocalizerKey<Control> key)
        {
            LocalizeTreeNodes(control.Nodes, key);
        }

        /// <summary>
        /// Localizes the given tree node collection.
        /// </summary>
        /// <param name="nodes">The collection of nodes to localize.</param>
        /// <param name="collectionKey">The key of the collection.</param>
        protected virtual void LocalizeTreeNodes(System.Web.UI.WebControls.TreeNodeCollection nodes, TreeLocalizerKey<Control> collectionKey)
        {
            int i = 0;
            foreach (System.Web.UI.WebControls.TreeNode node in nodes)
            {
                // A node is keyed by its current, untranslated text. An empty text falls back to
                // its position among its siblings, so the third node with no text becomes "Node2".
                string name = node.Text;
                if (string.IsNullOrEmpty(name))
                    name = "Node" + i;
                TreeLocalizerKey<Control> localKey = collectionKey + name;
                // The counter advances for every node, named or not, so a fallback index always
                // equals the node's sibling position.
                i++;

                node.Text = LocalizeText(localKey + "Text", node.Text);
                node.ToolTip = LocalizeText(localKey + "ToolTip", node.ToolTip);

                // Children are keyed under their parent's key, so a child's key nests beneath the
                // parent's name or fallback.
                LocalizeTreeNodes(node.ChildNodes, localKey);
            }
        }

        /// <summary>
        /// Localizes the given <see cref="BaseValidator"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeBaseValidator(System.Web.UI.WebControls.BaseValidator control, TreeLocalizerKey<Control> key)
        {
            // Through LocalizeLabel a validator gets its tooltip and Text; ErrorMessage is then
            // added under its own sub-key.
            LocalizeLabel(control, key);
            control.ErrorMessage = LocalizeText(key + "ErrorMessage", control.ErrorMessage);
        }

        /// <summary>
        /// Localizes the given <see cref="Button"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeButton(System.Web.UI.WebControls.Button control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        /// <summary>
        /// Localizes the given <see cref="CheckBox"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeCheckBox(System.Web.UI.WebControls.CheckBox control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        /// <summary>
        /// Localizes the given <see cref="HyperLink"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeHyperLink(System.Web.UI.WebControls.HyperLink control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        /// <summary>
        /// Localizes the given <see cref="Label"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeLabel(Label control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        /// <summary>
        /// Localizes the given <see cref="ListControl"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeListControl(ListControl control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
        }

        /// <summary>
        /// Localizes the contents of a <see cref="ListControl"/> control.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeListControlContents(ListControl control, TreeLocalizerKey<Control> key)
        {
            int i = 0;
            foreach (ListItem item in control.Items)
            {
                // "Item" plus the index is one segment and "Text" is another, so the first item
                // resolves as "<key>.Item0.Text". Items are matched by position, not by value.
                item.Text = LocalizeText(key + ("Item" + i) + "Text", item.Text);
                i++;
            }
        }

        /// <summary>
        /// Localizes the given <see cref="Literal"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeLiteral(Literal control, TreeLocalizerKey<Control> key)
        {
            // Literal is not a WebControl, so it has no tooltip step.
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        /// <summary>
        /// Localizes the given <see cref="Panel"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizePanel(Panel control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.GroupingText = LocalizeText(key + "GroupingText", control.GroupingText);
        }

        /// <summary>
        /// Localizes the given <see cref="ValidationSummary"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeValidationSummary(System.Web.UI.WebControls.ValidationSummary control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.HeaderText = LocalizeText(key + "HeaderText", control.HeaderText);
        }

        /// <summary>
        /// Localizes the given <see cref="Wizard"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeWizard(Wizard control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);

            control.CancelButtonText = LocalizeText(key + "CancelButtonText", control.CancelButtonText);
            control.FinishCompleteButtonText = LocalizeText(key + "FinishCompleteButtonText", control.FinishCompleteButtonText);
            control.FinishPreviousButtonText = LocalizeText(key + "FinishPreviousButtonText", control.FinishPreviousButtonText);
            control.HeaderText = LocalizeText(key + "HeaderText", control.HeaderText);
            control.SkipLinkText = LocalizeText(key + "SkipLinkText", control.SkipLinkText);
            control.StartNextButtonText = LocalizeText(key + "StartNextButtonText", control.StartNextButtonText);
            control.StepNextButtonText = LocalizeText(key + "StepNextButtonText", control.StepNextButtonText);
            control.StepPreviousButtonText = LocalizeText(key + "StepPreviousButtonText", control.StepPreviousButtonText);
        }

        /// <summary>
        /// Localizes the contents of a <see cref="Wizard"/> control.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeWizardContents(Wizard control, TreeLocalizerKey<Control> key)
        {
            foreach (WizardStepBase step in control.WizardSteps)
            {
                // Each step is localized as its own subtree, starting from the wizard's key rather
                // than a key that includes the step.
                LocalizeTree(step, key);
            }
        }

        /// <summary>
        /// Localizes the given <see cref="WizardStepBase"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeWizardStepBase(WizardStepBase control, TreeLocalizerKey<Control> key)
        {
            // Uses the same leading-dot sub-key form as the page title, giving "<key>..Title".
            control.Title = LocalizeText(key + ".Title", control.Title);
        }

        /// <summary>
        /// Localizes the given <see cref="WebControl"/>.
        /// </summary>
        /// <param name="control">The control to localize.</param>
        /// <param name="key">The localization key.</param>
        protected virtual void LocalizeWebControl(WebControl control, TreeLocalizerKey<Control> key)
        {
            // The sub-key includes a dot and uses the casing "Tooltip", so the resolved key looks
            // like "<key>..Tooltip".
            control.ToolTip = LocalizeText(key + ".Tooltip", control.ToolTip);
        }

        /// <summary>
        /// Returns an identifier for the given root node.
        /// </summary>
        /// <param name="root">The root node to get the identifier for.</param>
        /// <param name="pool">The identifier's pool</param>
        /// <param name="key">The identifier's key.</param>
        protected override void GetRootInfo(Control root, out string pool, out string key)
        {
            // Only a Page can be a root. The pool is the page type's namespace and the key is its
            // class name, so a type Fax.Web.Default yields pool "Fax.Web" and key "Default".
            var page = root as Page;
            if (page == null)
                throw new InvalidOperationException("The root item must be a Page or derived class.");

            var type = page.GetType();
            pool = type.Namespace;
            key = type.Name;
        }

        /// <summary>
        /// Gets the name of the given control.
        /// </summary>
        /// <param name="item">The control to get the name of.</param>
        public override string GetName(Control item)
        {
            // An empty ID is reported as null, which key resolution treats as an unnamed control.
            if (string.IsNullOrEmpty(item.ID))
                return null;

            return item.ID;
        }

        /// <summary>
        /// Enumerates the children of the given control.
        /// </summary>
        /// <param name="item">The control to retrieve the children of.</param>
        public override IEnumerable<Control> EnumerateChildren(Control item)
        {
            // The non-generic ControlCollection is enumerated as typed controls.
            return item.Controls.OfType<Control>();
        }
    }
}
