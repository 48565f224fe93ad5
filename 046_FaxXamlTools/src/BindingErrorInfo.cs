using System.Windows;
using System.Windows.Data;

namespace Fax.XamlTools
{
    /// <summary>
    /// Contains data describing a binding error.
    /// </summary>
    public class BindingErrorInfo
    {
        /// <summary>
        /// Gets the element causing the error.
        /// </summary>
        /// <value>
        /// The element.
        /// </value>
        public FrameworkElement Element { get; private set; }

        /// <summary>
        /// Gets the binding causing the binding error.
        /// </summary>
        /// <value>
        /// The binding.
        /// </value>
        public Binding Binding { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingErrorInfo"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="binding">The binding.</param>
        public BindingErrorInfo(FrameworkElement element, Binding binding)
        {
            // Both values are fixed at construction, and the private setters keep callers from
            // changing them. Binding is the ParentBinding taken from the failing expression.
            this.Element = element;
            this.Binding = binding;
        }
    }
}
