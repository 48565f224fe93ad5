/*
 * Localizes an ASP.NET control tree rooted at a Page by writing translated strings back into
 * control properties. The TreeLocalizer base calls the overrides here. GetRootInfo derives the
 * pool and root key from the page's type, and GetName and EnumerateChildren supply each control's
 * key segment and its child controls. LocalizeItem dispatches on the control's runtime type to a
 * virtual method for the control's own texts. LocalizeContents handles items that are not child
 * controls: list items, tree nodes and wizard steps. Each setter passes the property's current
 * value along with the key extended by a property suffix.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Fax.Metrics.Performance;

namespace Fax.Localization
{
    public class AspLocalizer : TreeLocalizer<Control>
    {
        public AspLocalizer()
            : this(null)
        {
        }

        public AspLocalizer(LocalizationProvider provider)
            : base(provider)
        {
            // By default a control's own texts, its contents and its child controls are localized. A Wizard
            // instead has its own texts plus its steps, walked through LocalizeContents.
            DefaultItemMode = TreeLocalizerItemMode.Item | TreeLocalizerItemMode.Contents | TreeLocalizerItemMode.Children;
            ItemTypeModes.Add(typeof(Wizard),
                TreeLocalizerItemMode.Item | TreeLocalizerItemMode.Contents);
        }

        /// <summary>
        /// The first matching branch of the else-if chain wins, so a subclass must be tested before
        /// its base type. Every web control type listed must also come before the final WebControl
        /// fallback. A control that matches no branch gets no localization here.
        /// </summary>
        protected override void LocalizeItem(Control control, TreeLocalizerKey<Control> key)
        {
            // Page is tested with a plain if, outside the chain. It matches none of the types
            // below, so only its title is set.
            if (control is Page)
            {
                LocalizePage(control as Page, key);
            }

            // BaseValidator derives from Label, so it has to be tested first. If Label came first,
            // a validator would get its Text and tooltip but never its ErrorMessage.
            if (control is BaseValidator)
            {
                LocalizeBaseValidator(control as BaseValidator, key);
            }
            else if (control is Button)
            {
                LocalizeButton(control as Button, key);
            }
            else if (control is CheckBox)
            {
                LocalizeCheckBox(control as CheckBox, key);
            }
            else if (control is HyperLink)
            {
                LocalizeHyperLink(control as HyperLink, key);
            }
            else if (control is Label)
            {
                LocalizeLabel(control as Label, key);
            }
            else if (control is ListControl)
            {
                LocalizeListControl(control as ListControl, key);
            }
            else if (control is TreeView)
            {
                LocalizeTreeView(control as TreeView, key);
            }
            else if (control is GridView)
            {
                LocalizeGridView(control as GridView, key);
            }
            else if (control is Literal)
            {
                LocalizeLiteral(control as Literal, key);
            }
            else if (control is Panel)
            {
                LocalizePanel(control as Panel, key);
            }
            else if (control is ValidationSummary)
            {
                LocalizeValidationSummary(control as ValidationSummary, key);
            }
            else if (control is Wizard)
            {
                LocalizeWizard(control as Wizard, key);
            }
            else if (control is WizardStep)
            {
                LocalizeWizardStepBase(control as WizardStep, key);
            }
            else if (control is WebControl)
            {
                // Any other web control gets only its tooltip localized.
                LocalizeWebControl(control as WebControl, key);
            }
        }

        /// <summary>
        /// Only these three control types have contents here; any other control passes through
        /// unchanged.
        /// </summary>
        protected override void LocalizeContents(Control control, TreeLocalizerKey<Control> key)
        {
            if (control is ListControl)
            {
                LocalizeListControlContents(control as ListControl, key);
            }
            else if (control is Wizard)
            {
                LocalizeWizardContents(control as Wizard, key);
            }
            else if (control is TreeView)
            {
                LocalizeTreeViewContents(control as TreeView, key);
            }
        }

        protected virtual void LocalizePage(Page page, TreeLocalizerKey<Control> key)
        {
            page.Title = LocalizeText(key + ".Title", page.Title);
        }

        protected virtual void LocalizeTreeView(TreeView control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
        }

        protected virtual void LocalizeGridView(GridView control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            // The index counts every column in order, so the first column's key gets the segment
            // "HeaderText0" and the second "HeaderText1". Inserting or reordering columns shifts
            // the keys of every column after the change.
            var i = 0;
            foreach (DataControlField col in control.Columns)
            {
                col.HeaderText = LocalizeText(key + ("HeaderText" + i++), col.HeaderText);
            }
        }

        protected virtual void LocalizeTreeViewContents(TreeView control, TreeLocalizerKey<Control> key)
        {
            LocalizeTreeNodes(control.Nodes, key);
        }

        /// <summary>
        /// Walks the node hierarchy recursively. Each node's key segment is its own untranslated
        /// Text, or "Node" plus its position among its siblings when the Text is empty. For
        /// example, siblings "Home", "" and "About" get the segments Home, Node1 and About.
        /// Siblings with equal Text share one key.
        /// </summary>
        protected virtual void LocalizeTreeNodes(TreeNodeCollection nodes, TreeLocalizerKey<Control> collectionKey)
        {
            int i = 0;
            foreach (TreeNode node in nodes)
            {
                string name = node.Text;
                if (string.IsNullOrEmpty(name))
                {
                    name = "Node" + i;
                }
                // The key is built before node.Text is replaced, so the lookup uses the text as
                // written in the page.
                TreeLocalizerKey<Control> key = collectionKey + name;
                i++;
                node.Text = LocalizeText(key + "Text", node.Text);
                node.ToolTip = LocalizeText(key + "ToolTip", node.ToolTip);
                // Children extend this node's key, so a nested node resolves to a path such as
                // ...Home.Products.Text.
                LocalizeTreeNodes(node.ChildNodes, key);
            }
        }

        protected virtual void LocalizeBaseValidator(BaseValidator control, TreeLocalizerKey<Control> key)
        {
            // LocalizeLabel covers the validator's tooltip and Text; only ErrorMessage is added
            // here.
            LocalizeLabel(control, key);
            control.ErrorMessage = LocalizeText(key + "ErrorMessage", control.ErrorMessage);
        }

        protected virtual void LocalizeButton(Button control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        protected virtual void LocalizeCheckBox(CheckBox control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        protected virtual void LocalizeHyperLink(HyperLink control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        protected virtual void LocalizeLabel(Label control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        protected virtual void LocalizeListControl(ListControl control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
        }

        /// <summary>
        /// Each item's key has two segments, so item 2 resolves to ...Item2.Text. Only the
        /// displayed Text changes; item.Value is left as it is.
        /// </summary>
        protected virtual void LocalizeListControlContents(ListControl control, TreeLocalizerKey<Control> key)
        {
            int i = 0;
            foreach (ListItem item in control.Items)
            {
                item.Text = LocalizeText(key + ("Item" + i) + "Text", item.Text);
                i++;
            }
        }

        /// <summary>
        /// Literal is not a WebControl and has no tooltip, so only Text is set.
        /// </summary>
        protected virtual void LocalizeLiteral(Literal control, TreeLocalizerKey<Control> key)
        {
            control.Text = LocalizeText(key + "Text", control.Text);
        }

        protected virtual void LocalizePanel(Panel control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.GroupingText = LocalizeText(key + "GroupingText", control.GroupingText);
        }

        protected virtual void LocalizeValidationSummary(ValidationSummary control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.HeaderText = LocalizeText(key + "HeaderText", control.HeaderText);
        }

        protected virtual void LocalizeWizard(Wizard control, TreeLocalizerKey<Control> key)
        {
            LocalizeWebControl(control, key);
            control.CancelButtonText = LocalizeText(key + "CancelButtonText", control.CancelButtonText);
            control.FinishCompleteButtonText = LocalizeText(key + "FinishCompleteButtonText",
                                                                  control.FinishCompleteButtonText);
            control.FinishPreviousButtonText = LocalizeText(key + "FinishPreviousButtonText",
                                                                  control.FinishPreviousButtonText);
            control.HeaderText = LocalizeText(key + "HeaderText", control.HeaderText);
            control.SkipLinkText = LocalizeText(key + "SkipLinkText", control.SkipLinkText);
            control.StartNextButtonText = LocalizeText(key + "StartNextButtonText", control.StartNextButtonText);
            control.StepNextButtonText = LocalizeText(key + "StepNextButtonText", control.StepNextButtonText);
            control.StepPreviousButtonText = LocalizeText(key + "StepPreviousButtonText",
                                                                control.StepPreviousButtonText);
        }

        /// <summary>
        /// The Wizard's item mode excludes Children, so its steps are reached only here. Each step
        /// is localized as its own subtree under the wizard's key.
        /// </summary>
        protected virtual void LocalizeWizardContents(Wizard control, TreeLocalizerKey<Control> key)
        {
            foreach (WizardStepBase step in control.WizardSteps)
            {
                LocalizeTree(step, key);
            }
        }

        /// <summary>
        /// A WizardStepBase that is not a WizardStep matches no branch in LocalizeItem, so its
        /// Title is not localized.
        /// </summary>
        protected virtual void LocalizeWizardStepBase(WizardStepBase control, TreeLocalizerKey<Control> key)
        {
            control.Title = LocalizeText(key + ".Title", control.Title);
        }

        /// <summary>
        /// Every WebControl handler above calls this, directly or through LocalizeLabel, so their
        /// tooltips are localized too.
        /// </summary>
        protected virtual void LocalizeWebControl(WebControl control, TreeLocalizerKey<Control> key)
        {
            control.ToolTip = LocalizeText(key + ".Tooltip", control.ToolTip);
        }

        /// <summary>
        /// A non-Page root throws InvalidOperationException. The pool is the namespace of the
        /// page's runtime type and the key is its name, so pages in one namespace share a pool and
        /// differ by key.
        /// </summary>
        protected override void GetRootInfo(Control root, out string pool, out string key)
        {
            Page page = root as Page;
            if (page == null)
            {
                throw new InvalidOperationException("The root item must be a Page or derived class.");
            }
            Type type = page.GetType();
            pool = type.Namespace;
            key = type.Name;
        }

        /// <summary>
        /// Returns null for a null or empty ID. TreeLocalizerKey then throws, logs, or substitutes
        /// "Unnamed" plus the type name, depending on the error handling mode.
        /// </summary>
        public override string GetName(Control item)
        {
            if (string.IsNullOrEmpty(item.ID))
            {                
                return null;
            }
            return item.ID;
        }

        /// <summary>
        /// ControlCollection is non-generic, so OfType gives a typed sequence. It holds the
        /// immediate children only.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Control> EnumerateChildren(Control item)
        {
            return item.Controls.OfType<Control>();
        }
    }
}
